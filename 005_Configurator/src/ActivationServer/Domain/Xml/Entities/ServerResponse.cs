/*
 * Server reply as a ServerResponse root: the command's id and name, an integer error code, a
 * message, and two timestamps kept as strings.
 */
using System;
using System.Xml.Serialization;

namespace ActivationServer.Domain.Xml.Entities
{
    [XmlRoot("ServerResponse")]
    public class ServerResponse
    {
        public Guid CommandId { get; set; }
        public string CommandName { get; set; }
        public int ErrorCode { get; set; }
        public string Message { get; set; } 
        public string Timestamp { get; set; }
        public string UtcTimestamp { get; set; }
    }
}
