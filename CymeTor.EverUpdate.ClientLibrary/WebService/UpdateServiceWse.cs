/*
 * WSE-enabled copy of the UpdateService proxy. It has the same three operations with the same SOAP
 * names and argument order, but it is built on WebServicesClientProtocol, which keeps SOAP
 * contexts for requests and responses. BaseFunctions uses this class so it can read file
 * attachments from ResponseSoapContext after GetManifestItemFile. The Manifest types it
 * deserializes into are the ones declared beside UpdateService in this namespace.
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
    public class UpdateServiceWse : Microsoft.Web.Services2.WebServicesClientProtocol {
        /// <remarks/>
        public UpdateServiceWse() {
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://updates.example/everupdate/IsUpdateAvailable", RequestNamespace="http://updates.example/everupdate/", ResponseNamespace="http://updates.example/everupdate/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsUpdateAvailable(string vendor, string app, string version) {
            // The operation name and argument order mirror UpdateService; Invoke uses the name to
            // find this method's SOAP attributes.
            object[] results = this.Invoke("IsUpdateAvailable", new object[] {
                        vendor,
                        app,
                        version});
            // The single wrapped return value sits at index 0.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginIsUpdateAvailable(string vendor, string app, string version, System.AsyncCallback callback, object asyncState) {
            // Non-blocking form; the callback's IAsyncResult goes to EndIsUpdateAvailable.
            return this.BeginInvoke("IsUpdateAvailable", new object[] {
                        vendor,
                        app,
                        version}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndIsUpdateAvailable(System.IAsyncResult asyncResult) {
            // Waits for completion if needed and rethrows any error from the request.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://updates.example/everupdate/GetUpdateList", RequestNamespace="http://updates.example/everupdate/", ResponseNamespace="http://updates.example/everupdate/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public object[] GetUpdateList(string vendor, string app, string version) {
            // The request shape matches IsUpdateAvailable; only the operation name and the result
            // type differ.
            object[] results = this.Invoke("GetUpdateList", new object[] {
                        vendor,
                        app,
                        version});
            // Elements deserialize as Manifest because of the class-level XmlInclude; callers cast
            // each one.
            return ((object[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetUpdateList(string vendor, string app, string version, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetUpdateList", new object[] {
                        vendor,
                        app,
                        version}, callback, asyncState);
        }
        
        /// <remarks/>
        public object[] EndGetUpdateList(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // Same cast as GetUpdateList, applied after EndInvoke has waited for the response.
            return ((object[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://updates.example/everupdate/GetManifestItemFile", RequestNamespace="http://updates.example/everupdate/", ResponseNamespace="http://updates.example/everupdate/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void GetManifestItemFile(int manifestItemId, string vendor, string app, string version) {
            // The body carries no result; the file comes back as a WSE attachment, which
            // BaseFunctions reads from ResponseSoapContext.Attachments right after this call
            // returns.
            this.Invoke("GetManifestItemFile", new object[] {
                        manifestItemId,
                        vendor,
                        app,
                        version});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetManifestItemFile(int manifestItemId, string vendor, string app, string version, System.AsyncCallback callback, object asyncState) {
            // Item id first, then vendor, app and version, matching the blocking call.
            return this.BeginInvoke("GetManifestItemFile", new object[] {
                        manifestItemId,
                        vendor,
                        app,
                        version}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndGetManifestItemFile(System.IAsyncResult asyncResult) {
            // Completes the call and surfaces errors; nothing is returned.
            this.EndInvoke(asyncResult);
        }
    }
}
