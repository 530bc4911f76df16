using System;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;

namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// Describes how a class is mapped: its table, its fields, its references and its collections.
	/// </summary>
	public class ClassDescriptor
	{
		private string _id;
		private string _className;
		private string _tableName;
		private string _baseClassDescriptorId;
		private FieldDescriptor[] _fieldDescriptors = new FieldDescriptor[0];
		private ArrayList _referenceDescriptors = new ArrayList();
		private CollectionDescriptor[] _collectionDescriptors = new CollectionDescriptor[0];
		private DescriptorRepository _descriptorRepository;

		[XmlAttribute(DataType="ID")]
		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// The assembly-qualified name of the described class.
		/// </summary>
		[XmlAttribute()]
		public string ClassName
		{
			get { return _className; }
			set { _className = value; }
		}

		[XmlAttribute()]
		public string TableName
		{
			get { return _tableName; }
			set { _tableName = value; }
		}

		/// <summary>
		/// The id of the class descriptor whose attributes the overrides here override.
		/// </summary>
		[XmlAttribute(DataType="IDREF")]
		public string BaseClassDescriptorId
		{
			get { return _baseClassDescriptorId; }
			set { _baseClassDescriptorId = value; }
		}

		[XmlElement("FieldDescriptor")]
		public FieldDescriptor[] FieldDescriptors
		{
			get { return _fieldDescriptors ?? new FieldDescriptor[0]; }
			set { _fieldDescriptors = value; }
		}

		/// <summary>
		/// ReferenceDescriptor and ReferenceDescriptorOverride elements, as IReferenceDescriptor.
		/// </summary>
		[XmlElement("ReferenceDescriptor", typeof(ReferenceDescriptor))]
		[XmlElement("ReferenceDescriptorOverride", typeof(ReferenceDescriptorOverride))]
		public ArrayList ReferenceDescriptors
		{
			get { return _referenceDescriptors ?? new ArrayList(); }
			set { _referenceDescriptors = value; }
		}

		[XmlElement("CollectionDescriptor")]
		public CollectionDescriptor[] CollectionDescriptors
		{
			get { return _collectionDescriptors ?? new CollectionDescriptor[0]; }
			set { _collectionDescriptors = value; }
		}

		[XmlIgnore()]
		public DescriptorRepository DescriptorRepository
		{
			get { return _descriptorRepository; }
			set { _descriptorRepository = value; }
		}

		public Type GetClassType()
		{
			return Type.GetType(_className, true);
		}

		public ClassDescriptor GetBaseClassDescriptor()
		{
			return _descriptorRepository.GetClassDescriptorById(_baseClassDescriptorId);
		}

		public FieldDescriptor GetFieldDescriptorById(string id)
		{
			return FieldDescriptors.FirstOrDefault(f => f.Id == id);
		}

		public IAttributeDescriptor GetAttributeDescriptorById(string id)
		{
			return GetAttributeDescriptors().FirstOrDefault(a => a.Id == id);
		}

		/// <summary>
		/// The field whose name, property or column is the given attribute name, whatever its case.
		/// </summary>
		public FieldDescriptor GetFieldDescriptorByName(string name)
		{
			return FieldDescriptors.FirstOrDefault(f => Matches(f, name) || string.Equals(f.ColumnName, name, StringComparison.OrdinalIgnoreCase));
		}

		public IReferenceDescriptor GetReferenceDescriptorByName(string name)
		{
			return ReferenceDescriptors.Cast<IReferenceDescriptor>().FirstOrDefault(r => Matches(r, name));
		}

		public FieldDescriptor[] GetPrimaryKeyFieldDescriptors()
		{
			return FieldDescriptors.Where(f => f.PrimaryKey).ToArray();
		}

		/// <summary>
		/// The fields in the repository's order, without the primary key fields when they are not
		/// wanted and without the identity fields when the database fills them.
		/// </summary>
		public FieldDescriptor[] GetFieldDescriptors(bool withPrimaryKey, bool withIdentity)
		{
			return FieldDescriptors.Where(f => (withPrimaryKey || !f.PrimaryKey) && (withIdentity || !f.Identity)).ToArray();
		}

		public IAttributeDescriptor[] GetAttributeDescriptors()
		{
			return FieldDescriptors.Cast<IAttributeDescriptor>().Concat(ReferenceDescriptors.Cast<IAttributeDescriptor>()).Concat(CollectionDescriptors).ToArray();
		}

		/// <summary>
		/// Ties each attribute to this descriptor and sets it up.
		/// </summary>
		public void Initialize()
		{
			foreach (IAttributeDescriptor attribute in GetAttributeDescriptors())
			{
				attribute.ClassDescriptor = this;
				attribute.Initialize();
			}
		}

		private static bool Matches(IAttributeDescriptor attribute, string name)
		{
			return string.Equals(attribute.FieldName, name, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(attribute.PropertyName, name, StringComparison.OrdinalIgnoreCase);
		}
	}
}
