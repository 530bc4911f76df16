// Stand-in for the object-relational mapper's query and access layer interfaces (outside code
// that no registry serves): only the members that this project calls.
using System;
using System.Collections;
using System.Data;

namespace Ojb.Net.Facade.Query
{
    /// <summary>
    /// Conditions on attributes, joined by AND, and the order of the result.
    /// </summary>
    [Serializable]
    public class Criteria
    {
        /// <summary>One condition: an attribute (or reference.attribute), its operator and value.</summary>
        [Serializable]
        public class Condition
        {
            public string Attribute;
            public string Operator;
            public object Value;

            /// <summary>Whether the condition takes its value as a parameter.</summary>
            public bool HasValue
            {
                get { return Operator == "="; }
            }
        }

        /// <summary>One ordering attribute.</summary>
        [Serializable]
        public class Order
        {
            public string Attribute;
            public bool Ascending;
        }

        private ArrayList conditions = new ArrayList();
        private ArrayList orders = new ArrayList();

        public IList Conditions
        {
            get { return conditions; }
        }

        public IList Orders
        {
            get { return orders; }
        }

        public void AddEqualTo(string attribute, object value)
        {
            Condition c = new Condition();
            c.Attribute = attribute;
            c.Operator = "=";
            c.Value = value;
            conditions.Add(c);
        }

        public void AddNotNull(string attribute)
        {
            Condition c = new Condition();
            c.Attribute = attribute;
            c.Operator = "IS NOT NULL";
            conditions.Add(c);
        }

        public void AddOrderBy(string attribute)
        {
            AddOrderBy(attribute, true);
        }

        public void AddOrderBy(string attribute, bool ascending)
        {
            Order o = new Order();
            o.Attribute = attribute;
            o.Ascending = ascending;
            orders.Add(o);
        }

        /// <summary>The parameter values, in the order of the conditions that take one.</summary>
        public ArrayList GetParameterValues()
        {
            ArrayList values = new ArrayList();
            foreach (Condition c in conditions)
                if (c.HasValue)
                    values.Add(c.Value);
            return values;
        }
    }
}

namespace Ojb.Net.Framework.Query
{
    using Ojb.Net.Facade.Query;

    /// <summary>A query for objects of a class.</summary>
    public interface IQuery
    {
        Criteria Criteria { get; }
    }
}

namespace Ojb.Net.Core.Query
{
    using Ojb.Net.Facade.Query;
    using Ojb.Net.Framework.Query;

    /// <summary>The objects that meet the criteria.</summary>
    public class QueryByCriteria : IQuery
    {
        private Criteria criteria;

        public QueryByCriteria(Criteria criteria)
        {
            this.criteria = criteria ?? new Criteria();
        }

        public Criteria Criteria
        {
            get { return criteria; }
        }
    }

    /// <summary>Selected columns, such as aggregates, of the rows that meet the criteria.</summary>
    public class ReportQueryByCriteria : QueryByCriteria
    {
        private string[] columns;

        public ReportQueryByCriteria(Criteria criteria, string[] columns) : base(criteria)
        {
            this.columns = columns;
        }

        public string[] GetColumns()
        {
            return columns;
        }
    }

    /// <summary>One page (numbered from 1) of the rows that meet the criteria.</summary>
    public class PagingQueryByCriteria : QueryByCriteria
    {
        private string[] columns;

        public PagingQueryByCriteria(Criteria criteria, string[] columns, int pageSize, int pageNumber, int totalCount) : base(criteria)
        {
            this.columns = columns;
            PageSize = pageSize;
            PageNumber = pageNumber;
            TotalCount = totalCount;
        }

        public int PageSize { get; private set; }

        public int PageNumber { get; private set; }

        public int TotalCount { get; private set; }

        public string[] GetExplicitSelectFieldList()
        {
            return columns;
        }
    }
}

namespace Ojb.Net.Framework.Accesslayer.Sql
{
    using Ojb.Net.Framework.Query;

    /// <summary>Makes the prepared statements of a class.</summary>
    public interface ISqlGenerator
    {
        string GetPreparedDeleteStatement(Type persistableObjectType);
        string GetPreparedInsertStatement(Type persistableObjectType);
        string GetPreparedSelectByPkStatement(Type persistableObjectType);
        string GetPreparedSelectStatement(IQuery query, Type persistableObjectType);
        string GetPreparedCountStatement(IQuery query, Type persistableObjectType);
        string GetPreparedUpdateStatement(Type persistableObjectType);
    }
}

namespace Ojb.Net.Framework.Accesslayer.DataProvider
{
    using Ojb.Net.Framework.Accesslayer.Sql;

    /// <summary>A database client library.</summary>
    public interface IDataProvider
    {
        IDbConnection GetNewConnection(string connectionString);
        ISqlGenerator GetSqlGenerator();
        /// <summary>Whether an insert statement returns the key the database gave the row.</summary>
        bool SupportsIdentityColumns { get; }
        string GenerateParameterName(int parameterIndex);
    }
}

namespace Ojb.Net.Framework.Po
{
    /// <summary>An object with a primary key.</summary>
    public interface IPersistable
    {
        object[] PrimaryKey { get; }
    }
}

namespace Ojb.Net.Common.Exceptions
{
    /// <summary>A failure of the mapper.</summary>
    public class OjbException : Exception
    {
        public OjbException(string message) : base(message)
        {
        }
    }
}

namespace Ojb.Net.Framework.Metadata
{
    using Ojb.Net.Common.Exceptions;

    /// <summary>The mapping metadata lacks what a statement needs.</summary>
    public class MetadataException : OjbException
    {
        public MetadataException(string message) : base(message)
        {
        }
    }
}

namespace Ojb.Net.Common.Resources
{
    /// <summary>Message texts.</summary>
    public sealed class Messages
    {
        public const string NoClassDescriptor = "No class descriptor for {0}";
        public const string NoAttribute = "No attribute {0} is mapped in {1}";

        private Messages()
        {
        }
    }
}
