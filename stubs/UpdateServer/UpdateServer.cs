// Stand-in for the update web service (a server that cannot be had here): a console program on
// HttpListener, bound to loopback on the port it is given, that answers the client's SOAP 1.1
// document/literal calls (IsUpdateAvailable, GetUpdateList, GetManifestItemFile) from a data
// folder: manifests.xml (the manifests with their items, in the wire types) and files/ (the
// payload files, by item file name), all in the service namespace. A file comes back as a DIME attachment.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using CymeTor.EverUpdate.DAO.Lightweights;

namespace UpdateServer
{
    /// <summary>
    /// Answers SOAP calls on loopback from a data folder: Start runs a background thread that
    /// passes each request to Answer, and any exception there becomes a SOAP fault with status 500.
    /// Answer returns 404 for any other path, reads vendor, app and version from the first element
    /// in the SOAP body, and re-reads manifests.xml on every call. A manifest counts as needed when
    /// its FinalVersion is above the client's version, and a version without a dot gets ".0" added,
    /// so "3" compares as 3.0. An item's file comes back as two DIME records: the envelope first,
    /// then the file bytes.
    /// </summary>
    public class Program
    {
        public const string Namespace = "http://updates.example/everupdate/";
        public const string DefaultPath = "/EverUpdateWebService/EverUpdate.asmx";

        /// <summary>UpdateServer.exe PORT DATAFOLDER [PATH]</summary>
        public static void Main(string[] args)
        {
            HttpListener listener = Start(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : DefaultPath);
            Console.WriteLine("Update server at " + listener.Prefixes.First() + " (Ctrl+C ends it)");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Serves the data folder on the path until the listener is stopped.</summary>
        public static HttpListener Start(int port, string dataFolder, string path)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Thread thread = new Thread(delegate()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    try { Answer(context, dataFolder, path); }
                    catch (Exception e)
                    {
                        // Any failure of a handler is answered with a SOAP fault.
                        Console.Error.WriteLine(e);
                        try { Fault(context, e.Message); }
                        catch (Exception) { }
                    }
                    finally { context.Response.Close(); }
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context, string dataFolder, string path)
        {
            if (!string.Equals(context.Request.Url.AbsolutePath, path, StringComparison.OrdinalIgnoreCase))
            {
                context.Response.StatusCode = 404;
                return;
            }
            XmlDocument request = new XmlDocument();
            request.Load(context.Request.InputStream);
            XmlElement call = (XmlElement)request.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].FirstChild;
            string vendor = Arg(call, "vendor"), app = Arg(call, "app"), version = Arg(call, "version");
            Manifest[] needed = Needed(dataFolder, vendor, app, version);

            switch (call.LocalName)
            {
                case "IsUpdateAvailable":
                    Write(context, "text/xml; charset=utf-8", Envelope("<IsUpdateAvailableResponse xmlns=\"" + Namespace + "\"><IsUpdateAvailableResult>" + (needed.Length > 0 ? "true" : "false") + "</IsUpdateAvailableResult></IsUpdateAvailableResponse>"));
                    break;
                case "GetUpdateList":
                    Write(context, "text/xml; charset=utf-8", Envelope(UpdateList(needed)));
                    break;
                case "GetManifestItemFile":
                    int id = int.Parse(Arg(call, "manifestItemId"));
                    ManifestItem item = Manifests(dataFolder).Where(m => Is(m, vendor, app)).SelectMany(m => m.ManifestItems ?? new ManifestItem[0]).FirstOrDefault(i => i.Id == id);
                    string file = item == null || item.FileName == null ? null : Path.Combine(Path.Combine(dataFolder, "files"), Path.GetFileName(item.FileName));
                    if (file == null || !File.Exists(file))
                    {
                        Fault(context, "No file for manifest item " + id);
                        return;
                    }
                    byte[] envelope = Envelope("<GetManifestItemFileResponse xmlns=\"" + Namespace + "\" />");
                    Write(context, "application/dime", Dime(envelope, File.ReadAllBytes(file)));
                    break;
                default:
                    Fault(context, "Unknown method " + call.LocalName);
                    break;
            }
        }

        private static string Arg(XmlElement call, string name)
        {
            foreach (XmlNode node in call.ChildNodes)
                if (node.LocalName == name)
                    return node.InnerText;
            return null;
        }

        private static Manifest[] Manifests(string dataFolder)
        {
            using (Stream stream = File.OpenRead(Path.Combine(dataFolder, "manifests.xml")))
                return (Manifest[])new XmlSerializer(typeof(Manifest[]), null, new Type[0], new XmlRootAttribute("ManifestList") { Namespace = Namespace }, Namespace).Deserialize(stream);
        }

        private static bool Is(Manifest m, string vendor, string app)
        {
            return m.Company != null && m.Company.Name == vendor && m.Application != null && m.Application.Name == app;
        }

        /// <summary>The manifests of the company and application that lead past the client's version.</summary>
        private static Manifest[] Needed(string dataFolder, string vendor, string app, string version)
        {
            return Manifests(dataFolder).Where(m => Is(m, vendor, app) && version != null && AsVersion(m.FinalVersion) > AsVersion(version)).ToArray();
        }

        private static Version AsVersion(string text)
        {
            return new Version(text.IndexOf('.') < 0 ? text + ".0" : text);
        }

        public class GetUpdateListResponse
        {
            [XmlArrayItem(typeof(object))]
            public object[] GetUpdateListResult;
        }

        private static string UpdateList(Manifest[] manifests)
        {
            GetUpdateListResponse response = new GetUpdateListResponse();
            response.GetUpdateListResult = manifests;
            XmlSerializer serializer = new XmlSerializer(typeof(GetUpdateListResponse), null, new Type[] { typeof(Manifest) }, new XmlRootAttribute("GetUpdateListResponse") { Namespace = Namespace }, Namespace);
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                serializer.Serialize(writer, response);
            return text.ToString();
        }

        private static byte[] Envelope(string body)
        {
            return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
        }

        private static void Fault(HttpListenerContext context, string message)
        {
            context.Response.StatusCode = 500;
            Write(context, "text/xml; charset=utf-8", Envelope("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + System.Security.SecurityElement.Escape(message) + "</faultstring><detail /></soap:Fault>"));
        }

        private static void Write(HttpListenerContext context, string contentType, byte[] body)
        {
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>A DIME message: the SOAP envelope, then the file.</summary>
        private static byte[] Dime(byte[] envelope, byte[] file)
        {
            MemoryStream message = new MemoryStream();
            DimeRecord(message, true, false, 2, "", "http://schemas.xmlsoap.org/soap/envelope/", envelope);
            DimeRecord(message, false, true, 1, "uuid:" + Guid.NewGuid(), "application/octet-stream", file);
            return message.ToArray();
        }

        private static void DimeRecord(Stream stream, bool first, bool last, int typeFormat, string id, string type, byte[] data)
        {
            byte[] idBytes = Encoding.ASCII.GetBytes(id), typeBytes = Encoding.ASCII.GetBytes(type);
            byte[] header = new byte[12];
            header[0] = (byte)(0x08 | (first ? 0x04 : 0) | (last ? 0x02 : 0));
            header[1] = (byte)(typeFormat << 4);
            header[4] = (byte)(idBytes.Length >> 8); header[5] = (byte)idBytes.Length;
            header[6] = (byte)(typeBytes.Length >> 8); header[7] = (byte)typeBytes.Length;
            header[8] = (byte)(data.Length >> 24); header[9] = (byte)(data.Length >> 16); header[10] = (byte)(data.Length >> 8); header[11] = (byte)data.Length;
            stream.Write(header, 0, 12);
            foreach (byte[] part in new[] { idBytes, typeBytes, data })
            {
                stream.Write(part, 0, part.Length);
                stream.Write(new byte[3], 0, (4 - part.Length % 4) % 4);
            }
        }
    }
}
