// Stand-in for the WSE 2 client (outside code that no registry serves): a SOAP client whose
// ResponseSoapContext.Attachments holds the attachments of the last response. A response with
// attachments travels as a DIME message whose first record is the SOAP envelope.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;

namespace Microsoft.Web.Services2
{
    public class WebServicesClientProtocol : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        private SoapContext responseSoapContext = new SoapContext();

        /// <summary>
        /// Only the response context is kept here; the WSE client also has a RequestSoapContext for
        /// sending attachments, which this stub lacks, so every request goes out as plain SOAP.
        /// </summary>
        public SoapContext ResponseSoapContext
        {
            get { return responseSoapContext; }
        }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            responseSoapContext = new SoapContext();
            WebResponse response = base.GetWebResponse(request);
            if (response.ContentType == null || !response.ContentType.StartsWith("application/dime"))
                return response;

            ArrayList records = Dime.ReadRecords(response.GetResponseStream());
            response.Close();
            for (int i = 1; i < records.Count; i++)
                responseSoapContext.Attachments.Add(new Attachment(new MemoryStream((byte[])records[i])));
            return new EnvelopeResponse((byte[])records[0], response.Headers);
        }

        /// <summary>The SOAP envelope of a DIME response, as the SOAP client reads it.</summary>
        private class EnvelopeResponse : WebResponse
        {
            private readonly byte[] envelope;
            private readonly WebHeaderCollection headers;

            public EnvelopeResponse(byte[] envelope, WebHeaderCollection headers)
            {
                this.envelope = envelope;
                this.headers = headers;
            }

            public override string ContentType
            {
                get { return "text/xml; charset=utf-8"; }
                set { }
            }

            public override long ContentLength
            {
                get { return envelope.Length; }
                set { }
            }

            public override WebHeaderCollection Headers
            {
                get { return headers; }
            }

            public override Stream GetResponseStream()
            {
                return new MemoryStream(envelope);
            }
        }
    }

    public class SoapContext
    {
        private readonly AttachmentCollection attachments = new AttachmentCollection();

        public AttachmentCollection Attachments
        {
            get { return attachments; }
        }
    }

    public class AttachmentCollection : CollectionBase
    {
        public Attachment this[int index]
        {
            get { return (Attachment)List[index]; }
        }

        public void Add(Attachment attachment)
        {
            List.Add(attachment);
        }
    }

    public class Attachment
    {
        private readonly Stream stream;

        public Attachment(Stream stream)
        {
            this.stream = stream;
        }

        public Stream Stream
        {
            get { return stream; }
        }
    }

    /// <summary>Reads the records of a DIME message, joining chunked records.</summary>
    internal static class Dime
    {
        public static ArrayList ReadRecords(Stream stream)
        {
            ArrayList records = new ArrayList();
            MemoryStream current = new MemoryStream();
            bool messageEnd = false;
            while (!messageEnd)
            {
                byte[] header = Read(stream, 12);
                messageEnd = (header[0] & 0x02) != 0;
                bool chunked = (header[0] & 0x01) != 0;
                int optionsLength = (header[2] << 8) | header[3];
                int idLength = (header[4] << 8) | header[5];
                int typeLength = (header[6] << 8) | header[7];
                int dataLength = (header[8] << 24) | (header[9] << 16) | (header[10] << 8) | header[11];
                // Only the data of each record is kept: the options, id and type fields are read
                // past and dropped, so an attachment here carries just a stream, unlike the DIME
                // attachments of WSE, which also carry an id and a type.
                Read(stream, Padded(optionsLength) + Padded(idLength) + Padded(typeLength));
                byte[] data = Read(stream, Padded(dataLength));
                current.Write(data, 0, dataLength);
                if (!chunked)
                {
                    records.Add(current.ToArray());
                    current = new MemoryStream();
                }
            }
            return records;
        }

        private static int Padded(int length)
        {
            return (length + 3) & ~3;
        }

        private static byte[] Read(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    throw new IOException("The DIME message ends early");
                read += n;
            }
            return buffer;
        }
    }
}
