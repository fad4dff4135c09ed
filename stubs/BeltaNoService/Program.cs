// Stand-in for the third-party access-control service (its "LNetworkService") that 061_CalraTec's event
// processor polls: a plain HTTP listener on loopback that answers the SOAP 1.1 envelopes the plug-in's client
// sends, for the operations it calls (GetLastEvent, GetEvents, GetLogMessageTypes, GetLogMessageSubtypes).
// It signs in users with HTTP basic authentication against the one user it is started with.
//
// Its event log is a text file, read again on every call, one entry a line, tab-separated:
//   Id, time (ISO 8601), type, subtype (the service's names, e.g. Alarm, ControllerTamperAlarm), driver, message,
//   details, employee first, second and last name, employee group, group full name, operator full name and login.
// Empty lines and lines starting with '#' are skipped. The types and subtypes it lists are those that its log holds.
//
//   mono BeltaNoService.exe <log file> <port, 0 for any> <user> <password>
// It prints "Listening <port>" when it is ready, and serves at http://127.0.0.1:<port>/LNetworkService; then the name
// of each operation it has answered, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace BeltaNoService
{
    internal static class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly XNamespace Service = "http://www.beltanosecurity.ru";
        private static readonly XNamespace EventNs = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Event";
        private static readonly XNamespace LogNs = "http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Log";

        private static readonly string[] Fields =
        {
            "Id", "DateTime", "LogMessageType", "LogMessageSubType", "DriverName", "Message", "Details", "EmployeeFirstName",
            "EmployeeSecondName", "EmployeeLastName", "EmployeeGroupName", "EmployeeGroupFullName", "OperatorFullName", "OperatorLogin"
        };

        private static string _logFile;
        private static string _user;
        private static string _password;

        private static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: BeltaNoService.exe <log file> <port, 0 for any> <user> <password>");
                return 2;
            }
            _logFile = args[0];
            _user = args[2];
            _password = args[3];
            int port = int.Parse(args[1], CultureInfo.InvariantCulture);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var listener = new HttpListener { AuthenticationSchemes = AuthenticationSchemes.Basic, Realm = "LNetworkService" };
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Listening " + port);
            Console.Out.Flush();
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            var identity = context.User?.Identity as HttpListenerBasicIdentity;
            if (identity == null || identity.Name != _user || identity.Password != _password)
            {
                context.Response.StatusCode = 401;
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"LNetworkService\"");
                return;
            }
            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath.TrimEnd('/') != "/LNetworkService")
            {
                context.Response.StatusCode = 404;
                return;
            }
            XElement call;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                call = XDocument.Load(reader).Root?.Element(Soap + "Body")?.Elements().FirstOrDefault();
            XElement result;
            int status = 200;
            try
            {
                result = Call(call);
                Console.WriteLine(call.Name.LocalName);
                Console.Out.Flush();
            }
            catch (Exception e)
            {
                status = 500;
                result = new XElement(Soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", e.Message));
            }
            var envelope = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap),
                new XElement(Soap + "Body", new XAttribute(XNamespace.Xmlns + "xsi", Xsi), result)));
            var bytes = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static XElement Call(XElement call)
        {
            string operation = call?.Name.LocalName;
            switch (operation)
            {
                case "GetLastEvent":
                    var last = Filter(ReadLog(), call).OrderBy(e => long.Parse(e["Id"], CultureInfo.InvariantCulture)).LastOrDefault();
                    return Response(operation, last == null
                        ? new XElement(Service + "GetLastEventResult", new XAttribute(Xsi + "nil", true))
                        : new XElement(Service + "GetLastEventResult", new XElement(EventNs + "Id", last["Id"])));
                case "GetEvents":
                    return Response(operation, new XElement(Service + "GetEventsResult",
                        new XElement(EventNs + "Messages", Page(Filter(ReadLog(), call), call).Select(Message))));
                case "GetLogMessageTypes":
                    return Response(operation, new XElement(Service + "GetLogMessageTypesResult",
                        ReadLog().Select(e => e["LogMessageType"]).Distinct().Select(type =>
                            new XElement(LogNs + "LogMessageTypeSlimInfo", new XElement(LogNs + "Id", type), new XElement(LogNs + "Name", type)))));
                case "GetLogMessageSubtypes":
                    return Response(operation, new XElement(Service + "GetLogMessageSubtypesResult",
                        ReadLog().Select(e => Tuple.Create(e["LogMessageSubType"], e["LogMessageType"])).Distinct().Select(sub =>
                            new XElement(LogNs + "LogMessageSubtypeSlimInfo", new XElement(LogNs + "Id", sub.Item1),
                                new XElement(LogNs + "Type", sub.Item2), new XElement(LogNs + "Name", sub.Item1)))));
                default:
                    throw new InvalidOperationException("The service has no operation " + operation);
            }
        }

        private static XElement Response(string operation, XElement result)
        {
            return new XElement(Service + (operation + "Response"), result);
        }

        private static List<Dictionary<string, string>> ReadLog()
        {
            var entries = new List<Dictionary<string, string>>();
            using (var stream = new FileStream(_logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0 || line.StartsWith("#"))
                        continue;
                    var values = line.Split('\t');
                    var entry = new Dictionary<string, string>();
                    for (int i = 0; i < Fields.Length; i++)
                        entry[Fields[i]] = i < values.Length ? values[i] : "";
                    entries.Add(entry);
                }
            }
            return entries;
        }

        private static List<string> Values(XElement call, string name)
        {
            var list = call.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return list == null || (string)list.Attribute(Xsi + "nil") == "true" ? new List<string>() : list.Elements().Select(e => e.Value).ToList();
        }

        private static string Value(XElement call, string name, string otherwise)
        {
            return call.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value ?? otherwise;
        }

        /// <summary>The entries of the listed types and subtypes (all of them where none are listed), from the message id and within the times asked.</summary>
        private static IEnumerable<Dictionary<string, string>> Filter(IEnumerable<Dictionary<string, string>> entries, XElement call)
        {
            var types = Values(call, "msgTypes");
            var subTypes = Values(call, "msgSubTypes");
            long fromId = long.Parse(Value(call, "fromMessageId", "0"), CultureInfo.InvariantCulture);
            DateTime from = Time(Value(call, "fromDateTime", "0001-01-01T00:00:00"));
            DateTime to = Time(Value(call, "toDateTime", "9999-12-31T23:59:59"));
            return entries.Where(e => (types.Count == 0 || types.Contains(e["LogMessageType"]))
                                      && (subTypes.Count == 0 || subTypes.Contains(e["LogMessageSubType"]))
                                      && long.Parse(e["Id"], CultureInfo.InvariantCulture) >= fromId
                                      && Time(e["DateTime"]) >= from && Time(e["DateTime"]) <= to);
        }

        private static DateTime Time(string text)
        {
            return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Unspecified);
        }

        /// <summary>Sorted by id or time, ascending or descending; page numbers count from 1.</summary>
        private static IEnumerable<Dictionary<string, string>> Page(IEnumerable<Dictionary<string, string>> entries, XElement call)
        {
            var sorted = Value(call, "sortedColumn", "Id") == "DateTime"
                ? entries.OrderBy(e => Time(e["DateTime"])).ThenBy(e => long.Parse(e["Id"], CultureInfo.InvariantCulture))
                : entries.OrderBy(e => long.Parse(e["Id"], CultureInfo.InvariantCulture));
            var ordered = Value(call, "sortOrder", "Ascending") == "Descending" ? sorted.Reverse() : sorted;
            int page = Math.Max(1, int.Parse(Value(call, "pageNumber", "1"), CultureInfo.InvariantCulture));
            int size = int.Parse(Value(call, "pageSize", "100"), CultureInfo.InvariantCulture);
            return ordered.Skip((page - 1) * size).Take(size);
        }

        private static XElement Message(Dictionary<string, string> entry)
        {
            return new XElement(EventNs + "LogMessage", Fields.Where(f => f != "DateTime").Select(f => new XElement(LogNs + f, entry[f])));
        }
    }
}
