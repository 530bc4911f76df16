/*
 * Kinds of manifest item, serialized as XML under the service namespace; members take values from
 * zero in declaration order.
 */
namespace CymeTor.EverUpdate.Client.WebService {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://updates.example/everupdate/")]
    public enum ItemType {
        
        /// <remarks/>
        File,
        
        /// <remarks/>
        RegistryEntry,
        Assembly,
        Run,
        LockedFile,
    }
}
