using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// "configex": the configuration as the browser client (036's ConfigLoader) reads it: the channels that the user may
    /// watch live (ChannelInfo with its streams), the tree of security objects with their channels, and the user's
    /// group. Wrong credentials are answered with the text "Incorrect login", which the client tells from a failure.
    /// </summary>
    [RawRequestProcessorRegInfo(NeedAuth = false, RequestName = "configex", RequestProcessorType = typeof(ConfigExRequestProcessor))]
    public class ConfigExRequestProcessor : RequestProcessorBase
    {
        private readonly IAuthorizator _authorizator;
        private readonly ICommonConfigReader _configReader;

        public ConfigExRequestProcessor(IAuthorizator authorizator, ICommonConfigReader configReader)
        {
            _authorizator = authorizator;
            _configReader = configReader;
        }

        public override void ProcessRequest()
        {
            var authInfo = GetCredentials();
            var config = _configReader.GetCommonConfig();
            bool superUser = authInfo != null && _authorizator.AuthenticateSuperUser(authInfo);
            var user = authInfo == null || superUser ? null : _authorizator.TryGetAuthenticatedUser(authInfo);
            if (!superUser && user == null)
            {
                TrySetResult(HttpStatusCode.OK, "Incorrect login");
                return;
            }
            if (config == null)
            {
                TrySetResult(HttpStatusCode.ServiceUnavailable, "The server has no configuration");
                return;
            }
            Func<Guid, bool> granted = id => superUser || _authorizator.IsGrantedRtForUser(user, id);
            var text = new StringWriter();
            using (var xml = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
            {
                xml.WriteStartElement("Configuration");
                xml.WriteStartElement("Channels");
                foreach (var channel in config.ChannelsConfig.SecChannels.Where(c => granted(c.Id)))
                    WriteChannel(xml, config, channel, superUser || _authorizator.IsGrantedArchiveForUser(user, channel.Id));
                xml.WriteEndElement();
                xml.WriteStartElement("RootSecurityObject");
                WriteSecObject(xml, config.ChannelsConfig.RootSecObject, granted);
                xml.WriteEndElement();
                if (user != null && user.Group != null)
                    WriteUserGroup(xml, user.Group);
                xml.WriteEndElement();
            }
            var bytes = Encoding.UTF8.GetBytes(text.ToString());
            Response.ContentType = "text/xml; charset=utf-8";
            Response.ContentLength64 = bytes.Length;
            Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteChannel(XmlWriter xml, CommonConfig config, SecChannel channel, bool archiveGranted)
        {
            var server = config.GetServer(channel.ServerId);
            xml.WriteStartElement("ChannelInfo");
            xml.WriteAttributeString("Id", channel.Id.ToString());
            xml.WriteAttributeString("Name", channel.Name);
            xml.WriteAttributeString("DeviceInfo", channel.Ip);
            xml.WriteAttributeString("AttachedToServer", server == null ? string.Empty : server.Name);
            xml.WriteAttributeString("AllowedArchive", XmlConvert.ToString(archiveGranted));
            xml.WriteAttributeString("IsArchivingEnabled", XmlConvert.ToString(channel.ArchiveEnabled));
            xml.WriteAttributeString("IsSoundOn", XmlConvert.ToString(channel.IsSoundOn));
            xml.WriteAttributeString("IsSoundArchivingEnabled", XmlConvert.ToString(channel.IsSoundRecOn));
            xml.WriteAttributeString("IsDisabled", XmlConvert.ToString(channel.IsDisabled));
            xml.WriteStartElement("Streams");
            WriteStream(xml, "Main", channel.MainStreamSettings, channel.MainStreamRotationMode);
            if (channel.UseAlternativeStream)
                WriteStream(xml, "Alternative", channel.AlternativeStreamSettings, channel.AltStreamRotationMode);
            xml.WriteEndElement();
            xml.WriteEndElement();
        }

        private static void WriteStream(XmlWriter xml, string streamType, Gardalor.RealTimeFrameProviding.SubStreamParameters stream, RotationModes rotationMode)
        {
            xml.WriteStartElement("StreamInfo");
            xml.WriteAttributeString("StreamType", streamType);
            if (stream != null)
                xml.WriteAttributeString("StreamFormat", stream.StreamFormat.ToString());
            xml.WriteAttributeString("RotationMode", rotationMode.ToString());
            xml.WriteEndElement();
        }

        private static void WriteSecObject(XmlWriter xml, SecObject secObject, Func<Guid, bool> granted)
        {
            xml.WriteAttributeString("Name", secObject.Name);
            xml.WriteAttributeString("Id", secObject.Id.ToString());
            xml.WriteStartElement("ChildSecurityObjects");
            foreach (var child in secObject.childObjects)
            {
                xml.WriteStartElement("SecObjectInfo");
                WriteSecObject(xml, child, granted);
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
            xml.WriteStartElement("ChildChannels");
            foreach (var channel in secObject.channels.Where(c => granted(c.Id)))
                xml.WriteElementString("ChannelId", channel.Id.ToString());
            xml.WriteEndElement();
        }

        /// <summary>The group's name and the rights that the client reads (its UserGroup, in the vendor's namespace).</summary>
        private static void WriteUserGroup(XmlWriter xml, UserGroup group)
        {
            const string ns = "http://www.vendor.example";
            xml.WriteStartElement("UserGroup", ns);
            xml.WriteElementString("Id", ns, group.Id.ToString());
            xml.WriteElementString("Name", ns, group.Name);
            xml.WriteElementString("CanConfigure", ns, XmlConvert.ToString(group.CanConfigure));
            xml.WriteElementString("CanShutdown", ns, XmlConvert.ToString(group.CanShutdown));
            xml.WriteElementString("CanChangeChannelMode", ns, XmlConvert.ToString(group.CanChangeChannelMode));
            xml.WriteElementString("CanManageRec", ns, XmlConvert.ToString(group.CanManageRec));
            xml.WriteElementString("CanPTZ", ns, XmlConvert.ToString(group.CanPTZ));
            xml.WriteElementString("CanReceiveSound", ns, XmlConvert.ToString(group.CanReceiveSound));
            xml.WriteElementString("CanTransmitSound", ns, XmlConvert.ToString(group.CanTransmitSound));
            xml.WriteEndElement();
        }
    }
}
