using System;
using Ojb.Net.Framework.Accesslayer.DataProvider;
using Ojb.Net.Framework.Accesslayer.Sql;
using Ojb.Net.Core.Accesslayer.Sql;
using System.Data;
using System.Data.SqlClient;


namespace Ojb.Net.Core.Accesslayer.DataProvider
{
    /// <summary>
    /// Represents the MS Sql Server .Net data provider i.e. classes that belong to the Namespace System.Data.SqlClient
    /// </summary>
    internal class SqlClientDataProvider : IDataProvider
    {
        #region IDataProvider Members

        public IDbConnection GetNewConnection(string connectionString)
        {
            return new SqlConnection(connectionString);
        }

        /// <summary>
        /// Virtual so a subclass can supply a generator that appends to the insert SQL.
        /// </summary>
        public virtual ISqlGenerator GetSqlGenerator()
        {
            return new SqlGenerator();
        }

        /// <summary>
        /// Virtual so the identity-supporting subclass can report true without repeating the rest
        /// of this provider.
        /// </summary>
        public virtual bool SupportsIdentityColumns
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// For SQL Server : parameter name must look like @p1
        /// </summary>
        /// <param name="parameterIndex"></param>
        /// <returns></returns>
        public string GenerateParameterName(int parameterIndex)
        {
            // The first parameter of a statement is @p1, because SqlStatement pre-increments its
            // counter from 0.
            return "@p" + parameterIndex.ToString().Trim();
        }

        #endregion
    }
}
