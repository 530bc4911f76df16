using Ojb.Net.Core.Accesslayer.DataProvider;

namespace Ojb.Net.Core.Accesslayer.Sql
{
    /// <summary>
    /// Base class for the SQL statement classes
    /// </summary>
    public abstract class SqlStatement
    {
        #region Declarations
        /// <summary>
        /// Number of added parameters to the SQL statement.
        /// </summary>
        private int _parameterIndex;
        #endregion

        #region Methods

        /// <summary>
        /// Returns the statement as a string
        /// </summary>
        public abstract string GetStatement();

        /// <summary>
        /// Returns the name of the next parameter in the style of the configured DataProvider.
        /// </summary>
        protected string GetNewParameter()
        {
            return DataProviderFactory.Instance.GenerateParameterName(++_parameterIndex);
        }

        #endregion
    }
}
