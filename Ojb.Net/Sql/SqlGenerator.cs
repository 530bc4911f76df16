/*
 * Turns a persistable type or a query into SQL text by building a new statement object on each
 * call and returning its GetStatement result. The generator holds no state between calls. The
 * ISqlGenerator methods cover basic CRUD and criteria queries. The m:n methods cover the
 * intermediate table of a many-to-many relation. Every method is virtual, so a subclass such as
 * the identity-aware generator can change one statement and inherit the rest.
 */
using System;
using System.Collections;
using Ojb.Net.Framework.Metadata;
using Ojb.Net.Framework.Accesslayer.Sql;
using Ojb.Net.Mapping.Metadata;
using Ojb.Net.Framework.Query;
using Ojb.Net.Core.Query;
using Ojb.Net.Core.Accesslayer.DataProvider;

namespace Ojb.Net.Core.Accesslayer.Sql
{
    /// <summary>
    /// NOT LIKE THE OJB.Java SQLGenerator!
    /// Returns prepared statements for making basic crud operations:
    /// delete by primary key, insert, select by primary key and update.
    /// </summary>
    public class SqlGenerator : ISqlGenerator
    {
        public SqlGenerator()
        {
        }

        #region ISqlGenerator

        public virtual string GetPreparedDeleteStatement(Type persistableObjectType)
        {
            return new SqlDeleteByPkStatement(persistableObjectType).GetStatement();
        }

        public virtual string GetPreparedInsertStatement(Type persistableObjectType)
        {
            return new SqlInsertStatement(persistableObjectType).GetStatement();
        }

        public virtual string GetPreparedSelectByPkStatement(Type persistableObjectType)
        {
            return new SqlSelectByPkStatement(persistableObjectType).GetStatement();
        }

        /// <summary>
        /// Picks the statement class by query type and passes the explicit column list, if any, to
        /// it.
        /// </summary>
        public virtual string GetPreparedSelectStatement(IQuery query, Type persistableObjectType)
        {
            //explicit select field list for report queries
            string[] reportQueryColumnNames = null;
            
            SqlStatement sqlSelectStatement;
            // The report test comes first, so a query that is a ReportQueryByCriteria takes the
            // report path even if it would also match the paging test.
            if (query is ReportQueryByCriteria)
            {
                reportQueryColumnNames = ((ReportQueryByCriteria)query).GetColumns();

                sqlSelectStatement = new SqlSelectStatement(persistableObjectType, reportQueryColumnNames, query);
            }
            else if (query is PagingQueryByCriteria)
            {
                // Paging statements get the total row count, the page size and the page number as
                // read from the query.
                int pageSize = ((PagingQueryByCriteria)query).PageSize;
                int pageNumber = ((PagingQueryByCriteria)query).PageNumber;
                int totalCount = ((PagingQueryByCriteria)query).TotalCount;

                // Paging queries supply their own explicit field list. Every other query that is
                // not a report query gets a null column list.
                reportQueryColumnNames = ((PagingQueryByCriteria)query).GetExplicitSelectFieldList();

                sqlSelectStatement = new SqlPagingSelectStatement(persistableObjectType, reportQueryColumnNames, query,
                                                                  totalCount, pageSize, pageNumber);
            }
            else
                sqlSelectStatement = new SqlSelectStatement(persistableObjectType, reportQueryColumnNames, query);

            return sqlSelectStatement.GetStatement();
        }

        public virtual string GetPreparedCountStatement(IQuery query, Type persistableObjectType)
        {
            // Count statements never receive an explicit column list.
            return new SqlCountStatement(persistableObjectType, null, query).GetStatement();
        }

        public virtual string GetPreparedUpdateStatement(Type persistableObjectType)
        {
            return new SqlUpdateStatement(persistableObjectType).GetStatement();
        }

        #endregion

        /// <summary>
        /// Creates the INSERT statement for intermediate table of an m:n relation.
        /// </summary>
        /// <param name="fullTableName"></param>
        /// <param name="pkColumns1"></param>
        /// <param name="primaryKey1"></param>
        /// <param name="pkColumns2"></param>
        /// <param name="primaryKey2"></param>
        /// <returns></returns>
        public virtual String GetInsertStatement(string fullTableName, object[] pkColumns1, ArrayList primaryKey1, object[] pkColumns2, ArrayList primaryKey2)
        {
            // Columns are laid out as pkColumns1 then pkColumns2, and values as primaryKey1 then
            // primaryKey2, so the two lists pair up by position. For example, pkColumns1 {A} with
            // primaryKey1 {1}, and pkColumns2 {B, C} with primaryKey2 {2, 3}, give columns [A, B,
            // C] and values [1, 2, 3]. Each key list's count must equal its column count. A longer
            // list makes Array.Copy throw, and a shorter one leaves null values.
            string[] columns = new string[pkColumns1.Length + pkColumns2.Length];
            object[] values = new object[pkColumns1.Length + pkColumns2.Length];
            // Every element of pkColumns1 and pkColumns2 must be a string, or copying into the
            // string array throws.
            Array.Copy(pkColumns1, 0, columns, 0, pkColumns1.Length);
            Array.Copy(primaryKey1.ToArray(), 0, values, 0, primaryKey1.Count);
            Array.Copy(pkColumns2, 0, columns, pkColumns1.Length, pkColumns2.Length);
            Array.Copy(primaryKey2.ToArray(), 0, values, primaryKey1.Count, primaryKey2.Count);
            return new SqlInsertMNStatement(fullTableName, columns, values).GetStatement();
        }

        /// <summary>
        /// Create String for intermediate table query. This intermediate table
        /// stores the primary key fields values of both classes mapped by MN.
        /// </summary>
        /// <param name="fullTableName"></param>
        /// <param name="selectColumns"></param>
        /// <param name="columns"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public virtual String GetSelectStatement(
             string fullTableName,
             object[] selectColumns,
            object[] columns, 
            object[] values)
        {
            // The copies turn the object arrays into string arrays, which needs every element to
            // be a string. The values are passed on unchanged.
            string[] cols = new string[columns.Length];
            string[] sels = new string[selectColumns.Length];

            Array.Copy(columns, 0, cols, 0, cols.Length);
            Array.Copy(selectColumns, 0, sels, 0, sels.Length);

            return new SqlSelectMNStatement(fullTableName, sels, cols, values).GetStatement();
        }

        /// <summary>
        /// Creates the DELETE statement for intermediate table of an m:n relation.
        /// </summary>
        /// <param name="fullTableName"></param>
        /// <param name="pkColumns1"></param>
        /// <param name="primaryKey1"></param>
        /// <param name="pkColumns2"></param>
        /// <param name="primaryKey2"></param>
        /// <returns></returns>
        public virtual String GetDeleteStatement(string fullTableName, object[] pkColumns1, ArrayList primaryKey1, object[] pkColumns2, ArrayList primaryKey2)
        {
            // With primaryKey2 null, only the first key is matched and pkColumns2 is ignored. The
            // DELETE then covers every link row of the first object, rather than a single pair.
            int length = pkColumns1.Length;
            if (primaryKey2 != null)
            {
                length += pkColumns2.Length;
            }

            string[] columns = new string[length];
            object[] values = new object[length];
            Array.Copy(pkColumns1, 0, columns, 0, pkColumns1.Length);
            Array.Copy(primaryKey1.ToArray(), 0, values, 0, primaryKey1.Count);
            if (primaryKey2 != null)
            {
                Array.Copy(pkColumns2, 0, columns, pkColumns1.Length, pkColumns2.Length);
                Array.Copy(primaryKey2.ToArray(), 0, values, primaryKey1.Count, primaryKey2.Count);
            }
            return new SqlDeleteMNStatement(fullTableName, columns, values).GetStatement();
        }

        /// <summary>
        /// Unlike GetPreparedSelectStatement, paging queries get no special handling here. Only
        /// report queries add an explicit column list.
        /// </summary>
        public  virtual string GetSelectStatement(IQuery query, Type persistableObjectType)
        {

            //explicit select field list for report queries
            string[] reportQueryColumnNames = null;
            if (query is ReportQueryByCriteria)
                reportQueryColumnNames = ((ReportQueryByCriteria)query).GetColumns();

            return new SqlSelectStatement(persistableObjectType, reportQueryColumnNames, query).GetStatement();
        }
        public virtual string GetPreparedDeleteStatement(IQuery query, Type persistableObjectType)
        {
            // Deletes the rows matched by the query instead of a single row by primary key.
            return new SqlDeleteByQuery(persistableObjectType, query).GetStatement();
        }
    }
}
