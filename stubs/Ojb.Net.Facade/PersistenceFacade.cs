// Stand-in for the mapper's persistence facade (outside code): stores objects through the
// project's SqlGenerator, DataProviderFactory and mapping descriptors.
using System;
using System.Collections;
using System.Data;
using Ojb.Net.Core.Accesslayer.Sql;
using Ojb.Net.Core.Cache;
using Ojb.Net.Facade.Po;
using Ojb.Net.Mapping.Metadata;

namespace Ojb.Net.Facade.Persist
{
    public sealed class PersistenceFacade
    {
        private PersistenceFacade()
        {
        }

        /// <summary>
        /// Stores the object in one database transaction: a new one (no primary key) is inserted
        /// and gets the key the database gave it, an edited one is updated, one marked deleted is
        /// deleted. Foreign keys are set from the referenced objects; referenced and collected
        /// objects are stored where the descriptor says CascadeStore (new ones always), and the
        /// link rows of m:n collections are written anew.
        /// </summary>
        public static void Persist(EditableObject obj)
        {
            using (Broker broker = new Broker(true))
            {
                Store(broker, obj, new Hashtable());
                broker.Commit();
            }
        }

        private static void Execute(Broker broker, string sql, IList values)
        {
            using (IDbCommand command = broker.Command(sql, values))
                command.ExecuteNonQuery();
        }

        /// <summary>Deletes the object's link rows of an m:n collection.</summary>
        private static void DeleteLinks(Broker broker, SqlGenerator generator, CollectionDescriptor collection, EditableObject obj)
        {
            Execute(broker, generator.GetDeleteStatement(collection.IndirectionTable, new object[] { collection.FkToThisClass }, new ArrayList(obj.PrimaryKey), null, null), obj.PrimaryKey);
        }

        /// <summary>
        /// Writes the link row of the object and the item once: a link reached from both of its
        /// sides replaces the row written from the other side.
        /// </summary>
        private static void WriteLink(Broker broker, SqlGenerator generator, CollectionDescriptor collection, EditableObject obj, EditableObject item)
        {
            object[] thisColumns = { collection.FkToThisClass }, itemColumns = { collection.FkToItemClass };
            ArrayList values = new ArrayList(obj.PrimaryKey);
            values.AddRange(item.PrimaryKey);
            Execute(broker, generator.GetDeleteStatement(collection.IndirectionTable, thisColumns, new ArrayList(obj.PrimaryKey), itemColumns, new ArrayList(item.PrimaryKey)), values);
            Execute(broker, generator.GetInsertStatement(collection.IndirectionTable, thisColumns, new ArrayList(obj.PrimaryKey), itemColumns, new ArrayList(item.PrimaryKey)), values);
        }

        private static void Store(Broker broker, EditableObject obj, Hashtable visited)
        {
            if (visited.Contains(obj))
                return;
            visited[obj] = obj;
            ClassDescriptor cd = Broker.Descriptor(obj.GetType());
            SqlGenerator generator = (SqlGenerator)broker.Generator;

            if (obj.IsDeleted)
            {
                foreach (CollectionDescriptor collection in cd.CollectionDescriptors)
                    if (collection.IsMtoN)
                        DeleteLinks(broker, generator, collection, obj);
                Execute(broker, generator.GetPreparedDeleteStatement(obj.GetType()), obj.PrimaryKey);
                ObjectCacheFactory.ObjectCache.Remove(Broker.CacheKey(cd, obj.PrimaryKey[0]));
                return;
            }

            foreach (IReferenceDescriptor reference in cd.ReferenceDescriptors)
            {
                EditableObject related = reference.PersistentField.GetValue(obj) as EditableObject;
                if (related == null)
                    continue;
                if (reference.CascadeStore || related.PrimaryKey == null)
                    Store(broker, related, visited);
                PersistentField fk = reference.GetForeignKeyFieldDescriptor()[0].PersistentField;
                fk.SetValue(obj, Broker.FromDb(related.PrimaryKey[0], fk.PropertyType));
            }

            if (obj.PrimaryKey == null)
            {
                ArrayList values = new ArrayList();
                foreach (FieldDescriptor field in SqlInsertStatement.GetInsertFields(cd))
                    values.Add(field.PrimaryKey ? null : field.PersistentField.GetValue(obj));
                using (IDbCommand command = broker.Command(generator.GetPreparedInsertStatement(obj.GetType()), values))
                    obj.PrimaryKey = new object[] { Convert.ToInt32(command.ExecuteScalar()) };
            }
            else if (obj.IsEdited)
            {
                ArrayList values = new ArrayList();
                foreach (FieldDescriptor field in cd.GetFieldDescriptors(false, true))
                    values.Add(field.PersistentField.GetValue(obj));
                values.AddRange(obj.PrimaryKey);
                Execute(broker, generator.GetPreparedUpdateStatement(obj.GetType()), values);
            }
            obj.IsEdited = false;
            ObjectCacheFactory.ObjectCache.Put(Broker.CacheKey(cd, obj.PrimaryKey[0]), obj);

            foreach (CollectionDescriptor collection in cd.CollectionDescriptors)
            {
                IList items = collection.PersistentField.GetValue(obj) as IList;
                if (items == null)
                    continue;
                if (collection.IsMtoN)
                {
                    DeleteLinks(broker, generator, collection, obj);
                    foreach (EditableObject item in items)
                    {
                        if (collection.CascadeStore || item.PrimaryKey == null)
                            Store(broker, item, visited);
                        WriteLink(broker, generator, collection, obj, item);
                    }
                }
                else
                {
                    PersistentField fk = collection.GetForeignKeyFieldDescriptor().PersistentField;
                    foreach (EditableObject item in items)
                    {
                        object key = Broker.FromDb(obj.PrimaryKey[0], fk.PropertyType);
                        if (!key.Equals(fk.GetValue(item)))
                        {
                            fk.SetValue(item, key);
                            item.IsEdited = true;
                        }
                        if (collection.CascadeStore || item.PrimaryKey == null || item.IsEdited)
                            Store(broker, item, visited);
                    }
                }
            }
        }
    }
}
