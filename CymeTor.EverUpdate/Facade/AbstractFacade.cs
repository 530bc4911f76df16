using System;
using System.Collections;
using System.Data;
using CymeTor.EverUpdate.DAO;

using Ojb.Net.Facade.Query;
using Ojb.Net.Facade.Po;
using Ojb.Net.Facade.Persist;
using Ojb.Net.Core.Transaction;
using Ojb.Net.Core.Cache;
using Ojb.Net.Core.Proxy;

namespace CymeTor.EverUpdate.Facade
{
	/// <summary>
	/// Each facade call runs in a transaction, joining the caller's transaction if one exists;
	/// ContextBoundObject lets the context interception apply.
	/// </summary>
	[Transaction(TransactionOption.Required)]
	public abstract class AbstractFacade : System.ContextBoundObject
	{
        protected internal AbstractFacade()
		{}

        /// <summary>Finds an object by primary key.</summary>
        /// <param name="type">The type of the Business Object to look up.</param>
        /// <param name="primaryKey">The primary key to search for.</param>
        /// <returns>An instance of the specified BO or null if there wasn't one.</returns>
        protected internal object _FindByPK(Type type, int primaryKey)
        {
            return QueryFacade.FindObject(type, new int[] { primaryKey });
        }

        /// <summary>Finds a single object with a criteria.</summary>
        /// <param name="type">The type of (or a type that inherits from the type of) Business Object to look up.</param>
        /// <param name="criteria">Search criteria.</param>
        /// <returns>An instance of the specified BO or null if there wasn't one.</returns>
        protected internal object _FindObject(Type type, Criteria criteria)
        {
            return QueryFacade.FindObject(type, criteria);
        }

        /// <summary>Finds a collection of BOs with a criteria.</summary>
        /// <param name="type">The type of (or a type that inherits from the type of) Business Object to look up.</param>
        /// <param name="criteria">Search criteria.</param>
        /// <returns>A collection of objects that match the criteria.</returns>
        protected internal IList _FindByCriteria(Type type, Criteria criteria)
        {
            return QueryFacade.FindObjectSet(type, criteria);
        }

        /// <summary>Finds a collection of BOs with raw SQL.</summary>
        /// <param name="type">The type of (or a type that inherits from the type of) Business Object to look up.</param>
        /// <param name="sql">A custom SQL statement.</param>
        /// <returns>A collection of objects that match the criteria or an empty list.</returns>
        protected internal IList _FindByCriteria(Type type, string sql)
        {
            return QueryFacade.FindObjectSet(type, sql);
        }

        /// <summary>Finds all objects of the specified type.</summary>
        /// <param name="type">The type of (or a type that inherits from the type of) Business Object to look up.</param>
        /// <returns>A collection of objects that match the criteria or an empty list.</returns>
        protected internal IList _FindAll(Type type)
        {
            return _FindAll(type, new Criteria());
        }

        /// <summary>Finds all objects of the specified type.</summary>
        /// <param name="type">The type of (or a type that inherits from the type of) Business Object to look up.</param>
        /// <param name="crit">A <see cref="Criteria"/> to filter the results.</param>
        /// <returns>A collection of objects that match the criteria or an empty list.</returns>
        protected internal IList _FindAll(Type type, Criteria crit)
        {
            // This mutates the caller's Criteria, so reusing it adds the id condition again.
            crit.AddNotNull("id");
            return QueryFacade.FindObjectSet(type, crit);
        }

        /// <summary>Finds a collection of business objects of the specified type.</summary>
        /// <param name="type">The type of business object to look up.</param>
        /// <param name="criteria">Search criteria.</param>
        /// <param name="distinct">Not used.</param>
        /// <returns>A collection of business objects that match the criteria.</returns>
        protected internal IList _FindDistinctByCriteria(Type type, Criteria criteria, bool distinct)
        {
            return QueryFacade.FindObjectSet(type, criteria);
        }

        /// <summary>Resolves the total number of objects in the database that matched the criteria.</summary>
        /// <param name="type">The type of (or a type that inherits from the type of) Business Object to look up.</param>
        /// <param name="criteria">Search criteria.</param>
        /// <returns>The total number of objects that match the criteria.</returns>
        /// <seealso cref="Criteria"/>
        protected internal int _GetCount(Type type, Criteria criteria)
        {
            // This also mutates the criteria passed in, so a Criteria shared with a later find
            // will carry the id filter.
            criteria.AddNotNull("id");
            return QueryFacade.GetCount(type, criteria, true);
        }

        /// <summary>Searches for an qbject or set of objects based on the filter and
        /// returns the data as a <see cref="DataSet"/>.</summary>
        /// <param name="type">The type of business object to look up.</param>
        /// <param name="criteria">Search criteria.</param>
        /// <returns>A collection of objects in a <see cref="DataSet"/> that match the criteria.</returns>
        protected internal DataSet _ReportByCriteria(Type type, Criteria criteria)
        {
            return this._ReportByCriteria(type, criteria, false);
        }

        /// <summary>Searches for an qbject or set of objects based on the filter and
        /// returns the data as a <see cref="DataSet"/>.</summary>
        /// <param name="type">The type of business object to look up.</param>
        /// <param name="criteria">Search criteria.</param>
        /// <param name="distinct">Not used.</param>
        /// <returns>A collection of objects in a <see cref="DataSet"/> that match the criteria.</returns>
        protected internal DataSet _ReportByCriteria(Type type, Criteria criteria, bool distinct)
        {
            // An empty column array is passed in, and the distinct flag is ignored.
            return QueryFacade.FindDataSet(type, criteria, new string[0]);
        }

        #region CRUD Methods
        /// <summary>Marks an <see cref="EditableObject"/> as deleted.</summary>
        /// <param name="obj">Any instance of <see cref="EditableObject"/>.</param>
        /// <remarks>
        ///		<para>Call PersistenceFacade.Persist to synchronize changes with persistent storage.</para>
        ///	</remarks>
        protected internal void _Delete(EditableObject obj)
        {
            // Only marks the object; nothing changes in storage until it is persisted. A null
            // object is ignored.
            if (obj != null)
                obj.Delete();
        }

        /// <summary>Marks an <see cref="EditableObject"/> as edited and persists it.</summary>
        /// <param name="obj">Any instance of <see cref="EditableObject"/>.</param>
        protected internal void _Update(EditableObject obj)
        {
            if (obj != null)
            {
                // The flag is set before Persist so the persistence layer writes the object even
                // when no Mutator property changed.
                obj.IsEdited = true;
                PersistenceFacade.Persist(obj);
            }
        }
        #endregion

        /// <summary>Returns the original business object behind a proxy.</summary>
        public static object GetRealObject(object obj)
        {
            return ProxyServices.GetRealObject(obj);
        }

        /// <summary>Clears all Marshall-bys-value object cache for the current Appdomain.</summary>
        /// <remarks>MOTIVATION FOR USE: The current facility for caching can occasionaly become stale with respect to
        /// the actual values in the database.If you think your cache became stale, call this method and all
        /// non-cached items that match future calls will be freshly instantiated.</remarks>
        public void ClearAppDomainCache()
        {
            ObjectCacheFactory.ObjectCache.Clear();
        }

        /// <summary>Clears all Marshall-bys-value object cache and also the data stored inthe current
        /// context.</summary>
        /// <remarks>MOTIVATION FOR USE: Your reporting requires that you leave no information in the cache
        /// either at the appdomain or context level.</remarks>
        public void ClearAppDomainAndContextCache()
        {
            this.ClearAppDomainCache();
            this.ClearContextCache();
        }

        /// <summary>Clears all data stored in the current context.</summary>
        /// <remarks>MOTIVATION FOR USE: Your reporting requires that you leave no information in the context level.</remarks>
        public void ClearContextCache()
        {
            CallContext.ClearContextCache();
        }
	}
}
