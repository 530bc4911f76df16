// Stand-in for the mapper's persistent objects and the small parts around the facade (outside
// code): called members only.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Ojb.Net.Facade.Persist;
using Ojb.Net.Framework.Po;

namespace Ojb.Net.Facade.Po
{
    /// <summary>
    /// Base of the persistent classes: the primary key (null until the object is stored) and
    /// whether it is edited or marked for deletion. Serialization saves and restores every field
    /// of the derived classes too.
    /// </summary>
    [Serializable]
    public abstract class EditableObject : IPersistable, ISerializable
    {
        private object[] primaryKey;
        private bool isEdited;
        private bool isDeleted;
        [NonSerialized]
        private object[] storedValues;

        protected EditableObject()
        {
        }

        protected EditableObject(int primaryKey)
        {
            this.primaryKey = new object[] { primaryKey };
        }

        protected EditableObject(SerializationInfo info, StreamingContext context)
        {
            foreach (FieldInfo field in GetSerializedFields())
                field.SetValue(this, info.GetValue(field.DeclaringType.Name + "." + field.Name, field.FieldType));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (FieldInfo field in GetSerializedFields())
                info.AddValue(field.DeclaringType.Name + "." + field.Name, field.GetValue(this), field.FieldType);
        }

        private ArrayList GetSerializedFields()
        {
            ArrayList fields = new ArrayList();
            for (Type t = GetType(); t != typeof(object); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                        fields.Add(field);
            return fields;
        }

        public object[] PrimaryKey
        {
            get { return primaryKey; }
            set { primaryKey = value; }
        }

        /// <summary>
        /// Whether the object is to be written: so set, or a property marked [Mutator] changed
        /// since the object was loaded or stored.
        /// </summary>
        public bool IsEdited
        {
            get { return isEdited || storedValues != null && !storedValues.SequenceEqual(MutatorValues()); }
            set
            {
                isEdited = value;
                storedValues = value ? null : MutatorValues();
            }
        }

        private object[] MutatorValues()
        {
            return GetType().GetProperties().Where(p => p.IsDefined(typeof(MutatorAttribute), true)).Select(p => p.GetValue(this, null)).ToArray();
        }

        public bool IsDeleted
        {
            get { return isDeleted; }
        }

        /// <summary>Marks the object for deletion when it is next persisted.</summary>
        public void Delete()
        {
            isDeleted = true;
        }
    }
}

namespace Ojb.Net.Facade.Persist
{
    /// <summary>Marks a member that changes the object; a change of such a property marks it edited.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public class MutatorAttribute : Attribute
    {
    }

    public enum TransactionOption
    {
        Required,
        RequiresNew
    }

    /// <summary>The transaction a facade's calls run in; every Persist runs in one transaction.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionOption option)
        {
        }
    }
}

namespace Ojb.Net.Core.Cache
{
    /// <summary>The objects loaded in this application domain, by class and primary key.</summary>
    public class ObjectCache
    {
        private readonly Hashtable objects = Hashtable.Synchronized(new Hashtable());

        public object Get(string key)
        {
            return objects[key];
        }

        public void Put(string key, object obj)
        {
            objects[key] = obj;
        }

        public void Remove(string key)
        {
            objects.Remove(key);
        }

        public void Clear()
        {
            objects.Clear();
        }
    }

    public sealed class ObjectCacheFactory
    {
        private static readonly ObjectCache cache = new ObjectCache();

        private ObjectCacheFactory()
        {
        }

        public static ObjectCache ObjectCache
        {
            get { return cache; }
        }
    }
}

namespace Ojb.Net.Core.Proxy
{
    public sealed class ProxyServices
    {
        private ProxyServices()
        {
        }

        /// <summary>
        /// The object behind a proxy. This replacement loads references and collections when it
        /// loads an object, so it hands out no proxies and every object is already the real one.
        /// </summary>
        public static object GetRealObject(object obj)
        {
            return obj;
        }
    }
}

namespace Ojb.Net.Core.Transaction
{
    public sealed class CallContext
    {
        private CallContext()
        {
        }

        /// <summary>
        /// Clears the data kept for the current call context. This replacement keeps its loaded
        /// objects in the application domain's cache only, so there is nothing to clear here.
        /// </summary>
        public static void ClearContextCache()
        {
        }
    }
}
