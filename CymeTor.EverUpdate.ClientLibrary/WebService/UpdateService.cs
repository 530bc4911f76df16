/*
 * Client proxy and data types for the update web service. UpdateService sends three SOAP
 * document-literal operations (update check, update list, item file) through
 * SoapHttpClientProtocol. Each has a blocking method and a Begin/End pair that share one request
 * shape. ManifestItem, Company, Application and Manifest are public-field classes that
 * XmlSerializer fills from the responses; a Manifest holds its ManifestItems and links to its
 * Application and Company. Manifest orders itself by Version, then FinalVersion, so sorting
 * manifests puts the lowest version first.
 */
namespace CymeTor.EverUpdate.Client.WebService {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UpdateServiceSoap", Namespace="http://updates.example/everupdate/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Manifest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(object[]))]
    public class UpdateService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public UpdateService() {
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://updates.example/everupdate/IsUpdateAvailable", RequestNamespace="http://updates.example/everupdate/", ResponseNamespace="http://updates.example/everupdate/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsUpdateAvailable(string vendor, string app, string version) {
            // Invoke builds the request from this method's SOAP attributes, so the name string
            // must match the method name and the arguments must follow its parameter order; the
            // call blocks until the response is parsed.
            object[] results = this.Invoke("IsUpdateAvailable", new object[] {
                        vendor,
                        app,
                        version});
            // The wrapped response carries one value, which is placed at index 0; a missing or
            // non-boolean value makes this cast throw.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginIsUpdateAvailable(string vendor, string app, string version, System.AsyncCallback callback, object asyncState) {
            // Starts the same request without blocking; the callback gets the IAsyncResult, which
            // must be passed to EndIsUpdateAvailable to get the answer or any SOAP fault.
            return this.BeginInvoke("IsUpdateAvailable", new object[] {
                        vendor,
                        app,
                        version}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndIsUpdateAvailable(System.IAsyncResult asyncResult) {
            // EndInvoke waits if the request has not finished yet and rethrows any error raised
            // while it ran.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://updates.example/everupdate/GetUpdateList", RequestNamespace="http://updates.example/everupdate/", ResponseNamespace="http://updates.example/everupdate/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public object[] GetUpdateList(string vendor, string app, string version) {
            // Same request shape as IsUpdateAvailable; only the operation name and the result type
            // differ.
            object[] results = this.Invoke("GetUpdateList", new object[] {
                        vendor,
                        app,
                        version});
            // The list comes back untyped; the class-level XmlInclude for Manifest lets its
            // elements deserialize as Manifest objects, so callers cast each element.
            return ((object[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginGetUpdateList(string vendor, string app, string version, System.AsyncCallback callback, object asyncState) {
            // Asynchronous form of GetUpdateList; pass the returned IAsyncResult to
            // EndGetUpdateList.
            return this.BeginInvoke("GetUpdateList", new object[] {
                        vendor,
                        app,
                        version}, callback, asyncState);
        }
        
        /// <remarks/>
        public object[] EndGetUpdateList(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // Same cast as the blocking call, applied after EndInvoke has waited for the response.
            return ((object[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://updates.example/everupdate/GetManifestItemFile", RequestNamespace="http://updates.example/everupdate/", ResponseNamespace="http://updates.example/everupdate/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void GetManifestItemFile(int manifestItemId, string vendor, string app, string version) {
            // No result is taken from the SOAP body; BaseFunctions calls this operation through
            // UpdateServiceWse and reads the file from the response attachments instead. The item
            // id goes first, ahead of the vendor, app and version strings.
            this.Invoke("GetManifestItemFile", new object[] {
                        manifestItemId,
                        vendor,
                        app,
                        version});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetManifestItemFile(int manifestItemId, string vendor, string app, string version, System.AsyncCallback callback, object asyncState) {
            // Argument order matches the blocking call: item id, then vendor, app and version.
            return this.BeginInvoke("GetManifestItemFile", new object[] {
                        manifestItemId,
                        vendor,
                        app,
                        version}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndGetManifestItemFile(System.IAsyncResult asyncResult) {
            // Only completes the call and surfaces errors; there is no return value to read.
            this.EndInvoke(asyncResult);
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://updates.example/everupdate/")]
    public class ManifestItem {
        /// <remarks/>
        public int Id;
        
        /// <remarks/>
        public int CompanyId;
        
        /// <remarks/>
        public string Name;

        /// <remarks/>
        public string Action;

        /// <remarks/>
        public ItemType Type;
        
        /// <remarks/>
        public int Sequence;
        
        /// <remarks/>
        public string Version;
        
        /// <remarks/>
        public string SCMVersion;

        /// <remarks/>
        public string RegistryTarget;
        
        /// <remarks/>
        public long FileSize;
        
        /// <remarks/>
        public string FileName;
        
        /// <remarks/>
        public string TargetPath;
        
        /// <remarks/>
        public string Args;
        
        /// <remarks/>
        public System.DateTime CreateDate;
        
        /// <remarks/>
        public System.DateTime LastUpdate;
    }


    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://updates.example/everupdate/")]
    public class Company {
        /// <remarks/>
        public string Name;

        /// <remarks/>
        public string ContactInfo;
        
        /// <remarks/>
        public System.DateTime CreateDate;
        
        /// <remarks/>
        public System.DateTime LastUpdate;
    }


    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://updates.example/everupdate/")]
    public class Application {
        /// <remarks/>
        public int CompanyId;
        
        /// <remarks/>
        public string Name;
        
        /// <remarks/>
        public string Description;
        
        /// <remarks/>
        public Company Company;
        
        /// <remarks/>
        public System.DateTime CreateDate;
        
        /// <remarks/>
        public System.DateTime LastUpdate;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://updates.example/everupdate/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManifestItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Manifest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Application))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Company))]
    public class Manifest : System.IComparable {
        /// <remarks/>
        public int Id;
        
        /// <remarks/>
        public int CompanyId;
        
        /// <remarks/>
        public int AppId;
        
        /// <remarks/>
        public string Version;
        
        /// <remarks/>
        public string FinalVersion;
        
        /// <remarks/>
        public string Name;
        
        /// <remarks/>
        public string Description;
        
        /// <remarks/>
        public long PackageSize;
        
        /// <remarks/>
        public string SCMVersion;
        
        /// <remarks/>
        public bool RebootRequired;
        
        public bool BackupFiles;

        /// <remarks/>
        public Application Application;
        
        /// <remarks/>
        public Company Company;
        
        /// <remarks/>
        public System.DateTime CreateDate;
        
        /// <remarks/>
        public System.DateTime LastUpdate;
        
        /// <remarks/>
        public ManifestItem[] ManifestItems;

        /// <summary>
        /// Orders manifests by Version, then by FinalVersion, lowest first, so Array.Sort on
        /// Manifest objects puts older packages ahead. Each pair is compared as decimal numbers
        /// when both parse, otherwise as strings.
        /// </summary>
        public int CompareTo(object obj)
        {
            // obj must be a Manifest; any other type throws InvalidCastException here.
            Manifest pack = (Manifest)obj;

            // Both must be numbers to be compared.
            decimal thisVer,thatVer;
            
            // A FormatException from either value, such as "1.2.3" with its two dots, sends both
            // Versions to string comparison, even if one of them parsed.
            try
            {
                // Versions are read with the invariant culture, so "1.5" is one and a half
                // wherever the client runs.
                thisVer = Convert.ToDecimal(this.Version, System.Globalization.CultureInfo.InvariantCulture);
                // Convert.ToDecimal turns a null string into 0, and a number beyond decimal range
                // throws OverflowException, which the catch below does not handle.
                thatVer = Convert.ToDecimal(pack.Version, System.Globalization.CultureInfo.InvariantCulture);
                
                // Numerically equal versions such as "2" and "2.0" fall through to the
                // FinalVersion comparison.
                if( thisVer != thatVer )
                {
                    // Example: this "1.5", other "1.10" gives 1.10 - 1.5 = -0.4, so this returns 1
                    // and "1.5" sorts after "1.10".
                    if(thatVer - thisVer > 0)
                        return -1;
                    else if(thatVer - thisVer < 0)
                        return 1;
                    else
                        return 0;
                }
            }
            catch(FormatException)
            {
                // Compare the two as strings
                if(!this.Version.Equals(pack.Version))
                {
                    // String.CompareTo uses the current culture, not numeric value: "1.2.3"
                    // against "1.10.0" compares '2' with '1' and returns 1, so "1.2.3" sorts after
                    // "1.10.0".
                    if ( this.Version.CompareTo( pack.Version
                        ) < 0 )
                        return -1;
                    else if(this.Version.CompareTo(pack.Version
                        ) > 0 )
                        return 1;
                    else
                        return 0;
                }
            }

            // Compare FinalVersions
            decimal thisFinVer, thatFinVer;

            // Reached only when the Versions match, as numbers or as identical strings.
            try
            {
                thisFinVer = Convert.ToDecimal(this.FinalVersion, System.Globalization.CultureInfo.InvariantCulture);
                // Same parsing rules as for Version: null reads as 0, and unparsable input falls
                // to the string branch.
                thatFinVer = Convert.ToDecimal(pack.FinalVersion, System.Globalization.CultureInfo.InvariantCulture);
                
                // Equal values skip to the final return of 0; for example "3" and "3.00" tie.
                if( thisFinVer != thatFinVer )
                {
                    // A positive difference means the other manifest's final version is higher, so
                    // this one sorts first.
                    if(thatFinVer - thisFinVer > 0)
                        return -1;
                    else if(thatFinVer - thisFinVer < 0)
                        return 1;
                    else
                        return 0;
                }
            }
            catch(FormatException)
            {
                // Compare the two as strings
                if(this.FinalVersion.CompareTo(pack.FinalVersion) < 0)
                    return -1;
                else if(this.FinalVersion.CompareTo(pack.FinalVersion
                    ) > 0 )
                    return 1;
                else
                    return 0;

            }
            
            // They are exactly the same.
            return 0;
        }
    }
}
