using Ojb.Net.Framework.Accesslayer.DataProvider;
using Ojb.Net.Framework.Accesslayer.Sql;
using Ojb.Net.Core.Accesslayer.Sql;
using System.Data;
using System.Data.OleDb;


namespace Ojb.Net.Core.Accesslayer.DataProvider
{
    /// <summary>
    /// Represents the MS OLEDB .Net data provider i.e. classes that belong to the Namespace System.Data.OleDb
    /// </summary>
    internal sealed class SqlOleDbDataProvider : IDataProvider
    {
        #region IDataProvider Members

        public IDbConnection GetNewConnection(string connectionString)
        {
            return new OleDbConnection(connectionString);
        }

        public ISqlGenerator GetSqlGenerator()
        {
            return new SqlGenerator();
        }

        /// <summary>
        /// Without identity support, keys must be known before the insert.
        /// </summary>
        public bool SupportsIdentityColumns
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// For OLEDB: parameter name may only be a ? (question mark).
        /// </summary>
        public string GenerateParameterName(int parameterIndex)
        {
            // OLE DB parameters are positional, so every name is "?" and parameters must be added
            // in the same order they appear in the SQL.
            return "?";
        }
        #endregion
    }
}
