using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// The mapping metadata of all persistent classes, read from an XML file.
	/// </summary>
	[XmlRoot("DescriptorRepository")]
	public class DescriptorRepository
	{
		private static DescriptorRepository _instance;
		private ClassDescriptor[] _classDescriptors = new ClassDescriptor[0];

		/// <summary>
		/// The repository in use.
		/// </summary>
		public static DescriptorRepository Instance
		{
			get { return _instance; }
			set { _instance = value; }
		}

		[XmlElement("ClassDescriptor")]
		public ClassDescriptor[] ClassDescriptors
		{
			get { return _classDescriptors; }
			set { _classDescriptors = value; }
		}

		public static DescriptorRepository Load(string fileName)
		{
			using (Stream stream = File.OpenRead(fileName))
			{
				DescriptorRepository repository = (DescriptorRepository) new XmlSerializer(typeof(DescriptorRepository)).Deserialize(stream);
				repository.Initialize();
				return repository;
			}
		}

		/// <summary>
		/// Ties every class descriptor to this repository and initializes it; overrides are set up
		/// last, once the descriptors they override are ready.
		/// </summary>
		public void Initialize()
		{
			foreach (ClassDescriptor cd in _classDescriptors)
				cd.DescriptorRepository = this;
			foreach (ClassDescriptor cd in _classDescriptors.OrderBy(c => ValidationUtil.IsNullOrEmpty(c.BaseClassDescriptorId) ? 0 : 1))
				cd.Initialize();
		}

		public ClassDescriptor GetClassDescriptorById(string id)
		{
			return _classDescriptors.FirstOrDefault(c => c.Id == id);
		}

		/// <summary>
		/// The type described by the class descriptor of the given id.
		/// </summary>
		public Type GetType(string name)
		{
			return GetClassDescriptorById(name).GetClassType();
		}

		/// <summary>
		/// The descriptor of the type; for an interface or base type, the descriptor of a class that
		/// implements or extends it.
		/// </summary>
		public ClassDescriptor GetDescriptorFor(Type type)
		{
			return _classDescriptors.FirstOrDefault(c => c.GetClassType() == type)
				?? _classDescriptors.FirstOrDefault(c => type.IsAssignableFrom(c.GetClassType()));
		}
	}
}
