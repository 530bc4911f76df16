using System;
using Ojb.Net.Framework.Accesslayer.DataProvider;
using Ojb.Net.Framework.Accesslayer.Sql;
using Ojb.Net.Core.Accesslayer.Sql;
using System.Data;
using System.Data.OracleClient;

namespace Ojb.Net.Core.Accesslayer.DataProvider
{
    /// <summary>
    /// Represents the Oracle .Net data provider i.e. classes that belong to the Namespace System.Data.OracleClient
    /// </summary>
    internal sealed class OracleClientDataProvider : IDataProvider
    {
        #region IDataProvider Members

        public IDbConnection GetNewConnection(string connectionString)
        {
            return new OracleConnection(connectionString);
        }

        public ISqlGenerator GetSqlGenerator()
        {
            return new SqlGenerator();
        }

        /// <summary>
        /// Oracle has no identity columns here, so keys must be supplied before the insert rather
        /// than read back from it.
        /// </summary>
        public bool SupportsIdentityColumns
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        ///  For Oracle Client : parameter name must look like :p1.
        /// </summary>
        /// <param name="parameterIndex"></param>
        /// <returns></returns>
        public string GenerateParameterName(int parameterIndex)
        {
            // Indexes come from SqlStatement.GetNewParameter and start at 1, so the first
            // parameter is :p1, then :p2, and so on.
            return ":p" + parameterIndex.ToString().Trim();
        }

        #endregion
    }
}
