using System;
using System.Reflection;

namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// Gets and sets the value of one attribute on objects of a class, through its property.
	/// </summary>
	public class PersistentField
	{
		private PropertyInfo _property;

		public PersistentField(Type type, string propertyName)
		{
			_property = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);
			if (_property == null)
				throw new ArgumentException("No property " + propertyName + " in " + type.FullName);
		}

		public Type PropertyType
		{
			get { return _property.PropertyType; }
		}

		public object GetValue(object target)
		{
			return _property.GetValue(target, null);
		}

		public void SetValue(object target, object value)
		{
			_property.SetValue(target, value, null);
		}
	}
}
