using System.Collections;
using System.Xml.Serialization;
using CymeTor.EverUpdate.Client.WebService;

namespace CymeTor.EverUpdate.Client.Internal
{
	/// <summary>
	/// The downloaded manifests, as ClientUtils writes them to and reads them from manifest.xml.
	/// </summary>
	public class ManifestListWrapper
	{
		[XmlArrayItem(typeof(Manifest))]
		public ArrayList ManifestList = new ArrayList();

		public ManifestListWrapper()
		{
		}

		public ManifestListWrapper(Manifest[] manifests)
		{
			ManifestList.AddRange(manifests);
		}
	}
}
