// Stand-in for the mapper's query and persistence facades (outside code): it loads and stores
// objects through the project's SqlGenerator, DataProviderFactory and mapping descriptors.
// App settings: Ojb.Net.ConnectionString and Ojb.Net.Repository (the mapping file).
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;
using Ojb.Net.Core.Accesslayer.DataProvider;
using Ojb.Net.Core.Accesslayer.Sql;
using Ojb.Net.Core.Cache;
using Ojb.Net.Core.Query;
using Ojb.Net.Facade.NullableTypes;
using Ojb.Net.Facade.Po;
using Ojb.Net.Facade.Query;
using Ojb.Net.Framework.Accesslayer.DataProvider;
using Ojb.Net.Framework.Accesslayer.Sql;
using Ojb.Net.Mapping.Metadata;

namespace Ojb.Net.Facade
{
    /// <summary>
    /// The database stand-in: SQLite, whose insert statement returns the new row's key as
    /// SqlClientDataProviderWithIdentitySupport does with SCOPE_IDENTITY().
    /// </summary>
    public sealed class SqliteDataProvider : IDataProvider
    {
        private class IdentityGenerator : SqlGenerator
        {
            public override string GetPreparedInsertStatement(Type persistableObjectType)
            {
                return base.GetPreparedInsertStatement(persistableObjectType) + ";select last_insert_rowid()";
            }
        }

        public IDbConnection GetNewConnection(string connectionString)
        {
            return new SqliteConnection(connectionString);
        }

        public ISqlGenerator GetSqlGenerator()
        {
            return new IdentityGenerator();
        }

        public bool SupportsIdentityColumns
        {
            get { return true; }
        }

        public string GenerateParameterName(int parameterIndex)
        {
            return "@p" + parameterIndex;
        }
    }

    /// <summary>
    /// Runs statements on one connection, and turns rows into objects and objects into values.
    /// </summary>
    internal sealed class Broker : IDisposable
    {
        private readonly IDataProvider provider = DataProviderFactory.Instance;
        private readonly IDbConnection connection;
        private IDbTransaction transaction;
        private readonly Hashtable loaded = new Hashtable();

        internal Broker(bool transactional)
        {
            Repository();
            connection = provider.GetNewConnection(ConfigurationSettings.AppSettings["Ojb.Net.ConnectionString"]);
            connection.Open();
            if (transactional)
                transaction = connection.BeginTransaction();
        }

        /// <summary>The mapping in use, read from the Ojb.Net.Repository file when none is set.</summary>
        internal static DescriptorRepository Repository()
        {
            if (DescriptorRepository.Instance == null)
            {
                string file = ConfigurationSettings.AppSettings["Ojb.Net.Repository"];
                DescriptorRepository.Instance = DescriptorRepository.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
            }
            return DescriptorRepository.Instance;
        }

        internal static ClassDescriptor Descriptor(Type type)
        {
            return SqlQueryStatement.GetClassDescriptor(type);
        }

        internal ISqlGenerator Generator
        {
            get { return provider.GetSqlGenerator(); }
        }

        internal IDbCommand Command(string sql, IList values)
        {
            IDbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            for (int i = 0; values != null && i < values.Count; i++)
            {
                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = provider.GenerateParameterName(i + 1);
                parameter.Value = ToDb(values[i]);
                command.Parameters.Add(parameter);
            }
            return command;
        }

        internal ArrayList Rows(string sql, IList values)
        {
            ArrayList rows = new ArrayList();
            using (IDbCommand command = Command(sql, values))
            using (IDataReader reader = command.ExecuteReader())
                while (reader.Read())
                {
                    Hashtable row = new Hashtable(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[reader.GetName(i)] = reader.GetValue(i);
                    rows.Add(row);
                }
            return rows;
        }

        internal void Commit()
        {
            transaction.Commit();
            transaction = null;
        }

        public void Dispose()
        {
            if (transaction != null)
                transaction.Rollback();
            connection.Close();
        }

        internal static object ToDb(object value)
        {
            if (value is NullableBase)
                value = ((NullableBase)value).BoxedValue;
            if (value is bool)
                value = (bool)value ? 1 : 0;
            return value ?? DBNull.Value;
        }

        internal static object FromDb(object value, Type type)
        {
            if (value == null || value is DBNull)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (typeof(NullableBase).IsAssignableFrom(type))
            {
                ConstructorInfo ctor = type.GetConstructors().First(c => c.GetParameters().Length == 1);
                return ctor.Invoke(new object[] { FromDb(value, ctor.GetParameters()[0].ParameterType) });
            }
            if (type == typeof(DateTime) && value is string)
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        internal static string CacheKey(ClassDescriptor cd, object key)
        {
            return cd.Id + ":" + key;
        }

        /// <summary>
        /// The object of a row: from the cache while it is there, else made through its
        /// constructor that takes the primary key and the fields in the repository's order, then
        /// given its references. Either way its collections are read from the database.
        /// </summary>
        internal object Materialize(ClassDescriptor cd, Hashtable row)
        {
            int key = Convert.ToInt32(row[cd.GetPrimaryKeyFieldDescriptors()[0].ColumnName]);
            string cacheKey = CacheKey(cd, key);
            object obj = ObjectCacheFactory.ObjectCache.Get(cacheKey);
            if (obj != null)
                return LoadCollections(cd, obj, key);

            FieldDescriptor[] fields = cd.GetFieldDescriptors(false, true).Where(f => !f.ExcludeFromFactoryConstructor).ToArray();
            ConstructorInfo ctor = cd.GetClassType().GetConstructors().First(c => c.GetParameters().Length == fields.Length + 1 && c.GetParameters()[0].ParameterType == typeof(int));
            ParameterInfo[] parameters = ctor.GetParameters();
            object[] args = new object[parameters.Length];
            args[0] = key;
            for (int i = 0; i < fields.Length; i++)
                args[i + 1] = FromDb(row[fields[i].ColumnName], parameters[i + 1].ParameterType);
            obj = ctor.Invoke(args);
            ObjectCacheFactory.ObjectCache.Put(cacheKey, obj);

            foreach (IReferenceDescriptor reference in cd.ReferenceDescriptors)
            {
                object fk = reference.GetForeignKeyFieldDescriptor()[0].PersistentField.GetValue(obj);
                if (fk != null)
                    reference.PersistentField.SetValue(obj, FindByKey(reference.GetRelatedType(), Convert.ToInt32(fk)));
            }
            LoadCollections(cd, obj, key);
            ((EditableObject)obj).IsEdited = false;
            return obj;
        }

        /// <summary>
        /// Fills the object's collections as the database holds them, once for each broker; a
        /// list already there keeps its identity.
        /// </summary>
        private object LoadCollections(ClassDescriptor cd, object obj, int key)
        {
            if (loaded.Contains(obj))
                return obj;
            loaded[obj] = obj;
            foreach (CollectionDescriptor collection in cd.CollectionDescriptors)
            {
                ArrayList items = new ArrayList();
                if (collection.IsMtoN)
                {
                    string sql = ((SqlGenerator)Generator).GetSelectStatement(collection.IndirectionTable, new object[] { collection.FkToItemClass }, new object[] { collection.FkToThisClass }, new object[] { key });
                    foreach (Hashtable link in Rows(sql, new object[] { key }))
                    {
                        object item = FindByKey(collection.GetRelatedType(), Convert.ToInt32(link[collection.FkToItemClass]));
                        if (item != null)
                            items.Add(item);
                    }
                }
                else
                {
                    Criteria criteria = new Criteria();
                    criteria.AddEqualTo(collection.GetForeignKeyFieldDescriptor().ColumnName, key);
                    items = FindSet(collection.GetRelatedType(), criteria);
                }
                IList current = collection.PersistentField.GetValue(obj) as IList;
                if (current == null)
                    collection.PersistentField.SetValue(obj, items);
                else
                {
                    current.Clear();
                    foreach (object item in items)
                        current.Add(item);
                }
            }
            return obj;
        }

        internal object FindByKey(Type type, int key)
        {
            ClassDescriptor cd = Descriptor(type);
            object cached = ObjectCacheFactory.ObjectCache.Get(CacheKey(cd, key));
            if (cached != null)
                return LoadCollections(cd, cached, key);
            ArrayList rows = Rows(Generator.GetPreparedSelectByPkStatement(type), new object[] { key });
            return rows.Count == 0 ? null : Materialize(cd, (Hashtable)rows[0]);
        }

        internal ArrayList FindSet(Type type, Criteria criteria)
        {
            return Materialize(type, Rows(Generator.GetPreparedSelectStatement(new QueryByCriteria(criteria), type), criteria.GetParameterValues()));
        }

        internal ArrayList Materialize(Type type, ArrayList rows)
        {
            ClassDescriptor cd = Descriptor(type);
            ArrayList objects = new ArrayList();
            foreach (Hashtable row in rows)
                objects.Add(Materialize(cd, row));
            return objects;
        }
    }
}

namespace Ojb.Net.Facade.Query
{
    /// <summary>Loads objects and reports.</summary>
    public sealed class QueryFacade
    {
        private QueryFacade()
        {
        }

        public static object FindObject(Type type, int[] primaryKey)
        {
            using (Broker broker = new Broker(false))
                return broker.FindByKey(type, primaryKey[0]);
        }

        public static object FindObject(Type type, Criteria criteria)
        {
            IList set = FindObjectSet(type, criteria);
            return set.Count == 0 ? null : set[0];
        }

        public static IList FindObjectSet(Type type, Criteria criteria)
        {
            using (Broker broker = new Broker(false))
                return broker.FindSet(type, criteria);
        }

        /// <summary>The objects of the rows the given SQL selects; it runs as it is.</summary>
        public static IList FindObjectSet(Type type, string sql)
        {
            using (Broker broker = new Broker(false))
                return broker.Materialize(type, broker.Rows(sql, null));
        }

        public static int GetCount(Type type, Criteria criteria, bool distinct)
        {
            using (Broker broker = new Broker(false))
            using (IDbCommand command = broker.Command(broker.Generator.GetPreparedCountStatement(new QueryByCriteria(criteria), type), criteria.GetParameterValues()))
                return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>The given columns (the class's when none are given) of the rows that meet the criteria.</summary>
        public static DataSet FindDataSet(Type type, Criteria criteria, string[] columns)
        {
            using (Broker broker = new Broker(false))
            using (IDbCommand command = broker.Command(broker.Generator.GetPreparedSelectStatement(new ReportQueryByCriteria(criteria, columns), type), criteria.GetParameterValues()))
            using (IDataReader reader = command.ExecuteReader())
            {
                DataSet set = new DataSet();
                DataTable table = new DataTable();
                table.Load(reader);
                set.Tables.Add(table);
                return set;
            }
        }
    }
}
