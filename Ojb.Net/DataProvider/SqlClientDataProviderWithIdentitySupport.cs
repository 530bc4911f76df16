using System;
using Ojb.Net.Framework.Accesslayer.DataProvider;
using Ojb.Net.Framework.Accesslayer.Sql;
using Ojb.Net.Core.Accesslayer.Sql;
using System.Data.SqlClient;

namespace Ojb.Net.Core.Accesslayer.DataProvider
{
    /// <summary>
    /// Represents the MS Sql Server .Net data provider that supports identity columns
    /// i.e. classes that belong to the Namespace System.Data.SqlClient
    /// </summary>
    internal sealed class SqlClientDataProviderWithIdentitySupport : SqlClientDataProvider
    {
        private class IdentitySqlGenerator : SqlGenerator
        {
            public override string GetPreparedInsertStatement(Type persistableObjectType)
            {
                // Appending SCOPE_IDENTITY() makes the insert batch return the identity value
                // generated in the same scope, so the caller can read the new key as a scalar
                // result.
                return base.GetPreparedInsertStatement (persistableObjectType) + ";select SCOPE_IDENTITY()";
            }
        }
        public override ISqlGenerator GetSqlGenerator()
        {
            return new IdentitySqlGenerator();
        }

        /// <summary>
        /// This must stay in step with IdentitySqlGenerator: reporting true promises that insert
        /// statements return the generated key.
        /// </summary>
        public override bool SupportsIdentityColumns
        {
            get
            {
                return true;
            }
        }
    }
}
