/*
 * Keeps one shared factory object that builds a new SQL generator on each request.
 */
using Ojb.Net.Common.Exceptions;
using Ojb.Net.Common.Resources;
using Ojb.Net.Framework.Accesslayer.Sql;

namespace Ojb.Net.Core.Accesslayer.Sql
{
	/// <summary>
	/// Summary description for SqlGeneratorFactory.
	/// </summary>
	public class SqlGeneratorFactory
	{
		
        #region Attributes

		private static SqlGeneratorFactory _instance;

        #endregion

        #region Properties

        protected virtual string ConfigurationKey
        {
            get { return "SqlGeneratorClass"; }
        }

        public static SqlGeneratorFactory Instance
		{
			get 
			{
				// The factory is created on first access and the same object is returned
				// afterwards.
				if ( _instance == null)
				{ 
					_instance = new SqlGeneratorFactory();
				}
                return _instance;
			}
		}
        #endregion

        /// <summary>
        /// Each call returns a new generator, and subclasses may override this.
        /// </summary>
        public virtual ISqlGenerator CreateSqlGenerator()
        {
            return new SqlGenerator();
        }
	}

}
