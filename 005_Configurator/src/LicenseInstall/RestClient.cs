/*
 * Sends GET and POST requests to one base address with fixed credentials and timeout, and
 * deserializes each XML response into the requested type with XmlSerializer. The request URL is
 * the base address and the relative path joined as strings. POST bodies are serialized from the
 * request object to XML without a declaration or namespace attributes before being sent. Network
 * and HTTP errors reach the caller as exceptions from WebRequest.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Gardalor;

namespace Configurator.LicenseInstall
{
    /// <summary>
    ///     Клиент для сервера активации ключей Горизонт.
    /// </summary>
    public class RestClient
    {
        private readonly string _serverUri;
        private readonly NetworkCredential _credentials;
        /// <summary>
        /// Used for both Timeout and ReadWriteTimeout, in milliseconds.
        /// </summary>
        private readonly int _timeoutMs;

        public RestClient(string serverUri, NetworkCredential credentials, int timeoutMs)
        {
            if (serverUri == null) throw new ArgumentNullException("serverUri");
            if (credentials == null) throw new ArgumentNullException("credentials");
            _serverUri = serverUri;
            _credentials = credentials;
            _timeoutMs = timeoutMs;
        }

        public TResp SendGetQuery<TResp>(string uri) where TResp : class
        {
            if (uri == null) throw new ArgumentNullException("uri");
            if (uri.Length == 0) throw new ArgumentException("uri");

            // No separator is inserted, so either the base address or the path must supply the
            // slash between them.
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(_serverUri + uri);
            httpWebRequest.Credentials = _credentials;
            httpWebRequest.Method = "GET";
            // A null Proxy sends the request directly and bypasses the system proxy settings.
            httpWebRequest.Proxy = null;
            httpWebRequest.ReadWriteTimeout = _timeoutMs;
            httpWebRequest.Timeout = _timeoutMs;

            // GetResponse throws WebException for error statuses and timeouts, so only a
            // successful response reaches deserialization.
            using (var responseStream = httpWebRequest.GetResponse().GetResponseStream())            
            {
                var serializerResp = new XmlSerializer(typeof(TResp));
                return (TResp)serializerResp.Deserialize(responseStream);                
            }            
        }

        public TResp SendPostQuery<TReq, TResp>(string uri, TReq body) where TResp : class
        {
            if (uri == null) throw new ArgumentNullException("uri");
            if (uri.Length == 0) throw new ArgumentException("uri");
            if (body == null) throw new ArgumentNullException("body");

            var serializer = new XmlSerializer(typeof(TReq));
            var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
            using (var stringWriter = new StringWriter())
            using (var writer = XmlWriter.Create(stringWriter, settings))
            {
                // An empty namespace set keeps XmlSerializer from adding the xsi and xsd
                // declarations to the root element.
                var emptyNs = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
                serializer.Serialize(writer, body, emptyNs);

                byte[] buffer;
                using (var stream = new MemoryStream())
                {
                    // Re-encoding through StreamWriter with Encoding.UTF8 adds the byte order
                    // mark, so the sent body is those three bytes plus the XML, and ContentLength
                    // below counts them.
                    using (var output = new StreamWriter(stream, Encoding.UTF8))
                    {
                        var stringToWrite = stringWriter.ToString();
                        output.Write(stringToWrite);
                    }

                    buffer = stream.ToArray();
                }

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(_serverUri + uri);
                httpWebRequest.Credentials = _credentials;
                httpWebRequest.Method = "POST";
                httpWebRequest.Proxy = null;
                httpWebRequest.ReadWriteTimeout = _timeoutMs;
                httpWebRequest.Timeout = _timeoutMs;
                // ContentLength must exactly match the bytes written to the request stream, or
                // writing or sending the request fails.
                httpWebRequest.ContentLength = buffer.Length;
                httpWebRequest.ContentType = "application/xml";

                using (var requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(buffer, 0, buffer.Length);
                }

                using (var httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                using (var responseStream = httpWebResponse.GetResponseStream())
                {
                    var serializerResp = new XmlSerializer(typeof(TResp));
                    return (TResp)serializerResp.Deserialize(responseStream);
                }
            }
        }
    }
}
