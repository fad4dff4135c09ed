/*
 * Fetches a configuration document from a server over HTTP without blocking and parses its
 * channels, security object tree and user group. GetConfigAsync builds the request and starts it,
 * and ConfigRespCallback ends it and begins the first read. ConfigReadCallBack then decodes each
 * chunk into the shared RequestState and re-arms itself until a read returns zero bytes, after
 * which ProcessConfigResp parses the text. RequestState is the only state carried between these
 * callbacks, one instance per request. The per-call handler hears Ok, IncorrectLogin or Fail,
 * while the static ConfigLoaded event fires only after a successful parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SolveTro
{
	public class ConfigLoader
	{
		/// <summary>
		/// Travels as the AsyncState of every Begin call, so each callback recovers the same
		/// request, buffers, decoder and output targets from it.
		/// </summary>
		private class RequestState
		{
			// This class stores the State of the request
			public readonly StringBuilder RequestData;
			/// <summary>
			/// One buffer is reused for every read; each chunk is decoded before the next BeginRead
			/// is issued, so a read never overwrites undecoded bytes.
			/// </summary>
			public readonly byte[] BufferRead;
			public WebRequest Request;
			public Stream ResponseStream;
			public ConfigLoadedEventHandler ConfigLoadedEvent;
			/// <summary>
			/// The caller's list; ReadChannels appends enabled channels to it without clearing it
			/// first.
			/// </summary>
			public List<ChannelDescription> AvailableChannelIds;
			/// <summary>
			/// A stateful UTF-8 decoder holds the bytes of a character split across two chunks and
			/// completes it on the next call, which is why one decoder lives for the whole request.
			/// </summary>
			public readonly Decoder StreamDecode = Encoding.UTF8.GetDecoder();
			/// <summary>
			/// Filled in place by ReadSecObjects with the parsed security object tree.
			/// </summary>
			public XmlSecObjectInfo RootSecurityObject;
			public UserGroup UserGroup;


			public RequestState()
			{
					BufferRead = new byte[BufferSize];
					RequestData = new StringBuilder(string.Empty);
					Request = null;
					ResponseStream = null;
			}
		}

		/// <summary>
		/// 51,200 bytes per read; also the length of the char array each chunk is decoded into.
		/// </summary>
		private const int BufferSize = 1024 * 50;

		/// <summary>
		/// Raised after the per-call handler for every successful load, with the same sender and
		/// arguments.
		/// </summary>
		static public event ConfigLoadedEventHandler ConfigLoaded;

		static public void GetConfigAsync(string serveraddress, string port, string username, string password, ConfigLoadedEventHandler configLoadedEvent, List<ChannelDescription> availableChannels, XmlSecObjectInfo rootSecObject, UserGroup userGroup)
		{
			try
			{
				// Both prefixes are registered again on each call so plain http requests go
				// through the client HTTP stack.
				WebRequest.RegisterPrefix("http://", System.Net.Browser.WebRequestCreator.ClientHttp);
				WebRequest.RegisterPrefix("http:", System.Net.Browser.WebRequestCreator.ClientHttp); //for emulator launch
				string url = string.Format("http://{0}:{1}", serveraddress, port);
                // Credentials are URI-escaped, with null sent as empty, and a fresh GUID makes
                // every request URL distinct.
                string fullcmd = string.Format("{0}/configex?login={1}&password={2}&random={3}", url, Uri.EscapeDataString(username ?? string.Empty), Uri.EscapeDataString(password ?? string.Empty), Guid.NewGuid().ToString());
	   			Uri addr = new Uri(fullcmd);
		   		HttpWebRequest req = (HttpWebRequest)WebRequest.Create(addr);
				RequestState reqState = new RequestState { Request = req, ConfigLoadedEvent = configLoadedEvent, AvailableChannelIds = availableChannels, RootSecurityObject = rootSecObject, UserGroup = userGroup};
				// A null request starts nothing, so no callback and no handler call follow.
				if(req != null) req.BeginGetResponse(new AsyncCallback(ConfigRespCallback), reqState);
			}
			catch (Exception ex)
			{
				// Errors raised while building or starting the request are reported here,
				// synchronously on the caller's thread and with a null sender.
				SLogger.LogException(ex);
				if (configLoadedEvent != null)
					configLoadedEvent(null, new ConfigLoadedEventArgs { Result = ConfigLoadedEventArgs.StatusResult.Fail });
			}
		}

		/// <summary>
		/// Completes the response and starts the read loop; only failure is reported here, success
		/// comes later from ProcessConfigResp.
		/// </summary>
		static private void ConfigRespCallback(IAsyncResult ar)
		{
			RequestState rs = (RequestState)(ar.AsyncState);
			try
			{
				WebRequest req = rs.Request;
				var wr = req.EndGetResponse(ar);
				Stream responseStream = wr.GetResponseStream();
				rs.ResponseStream = responseStream;
				// A null stream ends the chain: no read starts and the handler is not called.
				if(responseStream != null)
					responseStream.BeginRead(rs.BufferRead, 0, BufferSize, new AsyncCallback(ConfigReadCallBack), rs);
			}
			catch (Exception ex)
			{
				var args = new ConfigLoadedEventArgs { Result = ConfigLoadedEventArgs.StatusResult.Fail };
				// Failures such as an HTTP error status, which EndGetResponse throws as a
				// WebException, are reported as Fail with the state as sender.
				rs.ConfigLoadedEvent(rs, args);
				SLogger.LogException(ex);
			}
		}

		/// <summary>
		/// Handles one finished read: appends the decoded text and requests the next chunk, or on a
		/// zero-byte read treats the body as complete and parses it.
		/// </summary>
		static private void ConfigReadCallBack(IAsyncResult asyncResult)
		{
			try
			{
				RequestState rs = (RequestState)asyncResult.AsyncState;
				Stream responseStream = rs.ResponseStream;
				//Read the Response
			   	int read = responseStream.EndRead(asyncResult);
				if (read > 0)
				{
					Char[] charBuffer = new Char[BufferSize];
					if (rs.StreamDecode != null)
					{
						// Convert byte stream to Char array and then to String.
						// len contains the number of characters decoded.
						int len = rs.StreamDecode.GetChars(rs.BufferRead, 0, read, charBuffer, 0);
						// Only the len decoded chars are appended; bytes of an unfinished
						// character wait inside the decoder for the next chunk.
						rs.RequestData.Append(charBuffer, 0, len);
					}
					if (rs.BufferRead != null)
					{
						responseStream.BeginRead(rs.BufferRead, 0, BufferSize, new AsyncCallback(ConfigReadCallBack), rs);
					}
				}
				else
				{
					// An empty body skips parsing, so neither the handler nor ConfigLoaded is
					// called.
					if (rs.RequestData.Length > 0)
					{
					    ProcessConfigResp(rs);
					}
					// The stream is closed only after parsing has finished.
					responseStream.Close();
				}
			}
			catch (Exception ex)
			{
				SLogger.LogException(ex);
				Console.WriteLine(ex);
				// The state is read again from asyncResult because rs is scoped to the try block.
				RequestState failedState = (RequestState)asyncResult.AsyncState;
				if (failedState.ResponseStream != null)
					failedState.ResponseStream.Close();
				failedState.ConfigLoadedEvent(failedState, new ConfigLoadedEventArgs { Result = ConfigLoadedEventArgs.StatusResult.Fail });
			}
		}

		/// <summary>
		/// Cuts the text at the first &lt;Configuration tag, matched case-insensitively, then walks
		/// one forward-only reader through channels, security objects and user group before
		/// reporting Ok.
		/// </summary>
		static private void ProcessConfigResp(RequestState rs)
		{
			try
			{
				var args = new ConfigLoadedEventArgs { Result = ConfigLoadedEventArgs.StatusResult.Ok };

			    var strResp = rs.RequestData.ToString();
                int start = strResp.IndexOf("<Configuration", StringComparison.OrdinalIgnoreCase);

				// Without a configuration element, a body mentioning Incorrect login becomes
				// IncorrectLogin and anything else becomes Fail; ConfigLoaded is not raised.
				if (start < 0)
				{
				    var shortRespStr = rs.RequestData.ToString();
                    var statusResult = shortRespStr.IndexOf("Incorrect login", StringComparison.OrdinalIgnoreCase) > -1
                        ? new ConfigLoadedEventArgs { Result = ConfigLoadedEventArgs.StatusResult.IncorrectLogin }
                        : new ConfigLoadedEventArgs { Result = ConfigLoadedEventArgs.StatusResult.Fail };

					rs.ConfigLoadedEvent(rs, statusResult);
					return;
				}

			    // Anything before the tag, such as an XML declaration or leading text, is dropped
			    // so the reader starts at the root element.
			    var confStr = rs.RequestData.ToString().Substring(start);

			    var confReader = XmlReader.Create(new StringReader(confStr));
                // The three readers share confReader and only move forward, so this order matters:
                // each starts where the previous stopped, and the security and user group sections
                // are looked for only among the following siblings.
                ReadChannels(rs, confReader);

                ReadSecObjects(confReader, rs.RootSecurityObject);

                // Null when no usable UserGroup element follows the security section.
                args.UserGroup = ReadUserGroup(confReader);

                confReader.Close();
			    
			    // If this handler throws, the catch below calls it a second time with Fail.
			    rs.ConfigLoadedEvent(rs, args);
				if(ConfigLoaded != null)
					ConfigLoaded(rs, args);
			}
			catch (Exception ex)
			{
				SLogger.LogException(ex);
				Console.WriteLine(ex);
				rs.ConfigLoadedEvent(rs, new ConfigLoadedEventArgs { Result = ConfigLoadedEventArgs.StatusResult.Fail });
			}
		}

        /// <summary>
        /// Fills rootSecObject depth-first from the RootSecurityObject element, using stacks
        /// instead of recursion.
        /// </summary>
        private static void ReadSecObjects(XmlReader confReader, XmlSecObjectInfo rootSecObject)
        {
            if(rootSecObject == null) rootSecObject = new XmlSecObjectInfo();

            if(IsAt(confReader, "RootSecurityObject") || confReader.ReadToNextSibling("RootSecurityObject"))
            {
                // Copying the subtree out as a string also moves confReader past it, ready for
                // ReadUserGroup; only spaces and newlines are trimmed.
                var secObjsInfoStr = confReader.ReadOuterXml().Trim(new char[] { ' ', '\n' });
                // The two stacks move in lockstep: each XML fragment is pushed together with the
                // object it will fill, so every pop yields a matching pair.
                var strInfosStack = new Stack<string>();
                strInfosStack.Push(secObjsInfoStr);
                var secObjectsStack = new Stack<XmlSecObjectInfo>();

                secObjectsStack.Push(rootSecObject);
                //В цикле извлекаем объекты безопасности из стека. На каждой операции добавляем дочерние объекты в стек и заполняем их информацией из подающегося XML.
                //Цикл повторяется до тех пор, пока стек не опустеет
                while (strInfosStack.Count > 0)
                {
                    ReadNextSecObject(strInfosStack, secObjectsStack);
                }
            }
        }

        /// <summary>
        /// Pops one pair, creates and stacks an object for every SecObjectInfo in the fragment's
        /// ChildSecurityObjects, then adds the Guids from its ChildChannels.
        /// </summary>
        private static void ReadNextSecObject(Stack<string> strInfos, Stack<XmlSecObjectInfo> objects)
        {
            var curObj = objects.Pop();
            var curInfoStr = strInfos.Pop();

            var curInfoReader = XmlReader.Create(new StringReader(curInfoStr));
            // ReadToFollowing finds the first ChildSecurityObjects in document order, which is the
            // current object's own list because nested lists sit inside its children.
            if (curInfoReader.ReadToFollowing("ChildSecurityObjects"))
            {
                var childSecObjStr = curInfoReader.ReadOuterXml().Trim(new char[] { ' ', '\n' });
                var childSecObjReader = XmlReader.Create(new StringReader(childSecObjStr));

                while (IsAt(childSecObjReader, "SecObjectInfo") || childSecObjReader.ReadToFollowing("SecObjectInfo"))
                {
                    var childSecObject = new XmlSecObjectInfo();
                    // Children are attached at once, so ChildSecObjects keeps document order even
                    // though the stack handles them last-first.
                    curObj.ChildSecObjects.Add(childSecObject);

                    childSecObject.Name = childSecObjReader.GetAttribute("Name");
                    Guid childSecObjId;
                    // A missing or malformed Id leaves Guid.Empty.
                    Guid.TryParse(childSecObjReader.GetAttribute("Id"), out childSecObjId);

                    childSecObject.Id = childSecObjId;

                    // ReadOuterXml also moves the reader past this child, which advances the loop;
                    // the child's own children are handled when its fragment is popped.
                    var childSecObjInfoStr = childSecObjReader.ReadOuterXml();

                    objects.Push(childSecObject);
                    strInfos.Push(childSecObjInfoStr);
                }
            }

            // The fragment must hold ChildSecurityObjects ahead of ChildChannels: the reader only
            // moves forward, and a failed search above leaves it at the end of input.
            if (IsAt(curInfoReader, "ChildChannels") || curInfoReader.ReadToFollowing("ChildChannels"))
            {
                var childChannelsStr = curInfoReader.ReadOuterXml().Trim(new char[] { ' ', '\n' });
                var childChannelsReader = XmlReader.Create(new StringReader(childChannelsStr));

                while (IsAt(childChannelsReader, "ChannelId") || childChannelsReader.ReadToFollowing("ChannelId"))
                {
                    Guid channelId;
                    var channelIdStr = childChannelsReader.ReadElementContentAsString();
                    // An unparsable id is still added, as Guid.Empty.
                    Guid.TryParse(channelIdStr, out channelId);
                    curObj.ChildChannels.Add(channelId);
                }
            }
        }

        /// <summary>
        /// Deserializes the UserGroup element that follows as a sibling; returns null when it is
        /// missing or its root doesn't match what the serializer expects.
        /// </summary>
        private static UserGroup ReadUserGroup(XmlReader confReader)
	    {
            UserGroup userGroup = null;

            if (IsAt(confReader, "UserGroup") || confReader.ReadToNextSibling("UserGroup"))
	        {
	            var userGroupStr = confReader.ReadOuterXml().Trim(new char[] { ' ', '\n' });

	            // The serializer expects the default XML namespace given here, so CanDeserialize
	            // accepts the element only in that namespace.
	            var serializer = new XmlSerializer(typeof (UserGroup), null, null, null, "http://www.vendor.example");

	            var stringReader = XmlReader.Create(new StringReader(userGroupStr));
                if (serializer.CanDeserialize(stringReader))
                {
                    object deserialized = serializer.Deserialize(stringReader);
                    userGroup = deserialized as UserGroup;
                }
	        }

	        return userGroup;
	    }

        /// <summary>
        /// True when the reader already sits on the element, as it does after reading the element
        /// just before it with no whitespace between; the searches would read past it.
        /// </summary>
        private static bool IsAt(XmlReader reader, string name)
        {
            return reader.NodeType == XmlNodeType.Element && reader.Name == name;
        }

        /// <summary>
        /// Searches the whole document for the first Channels element and turns every enabled
        /// ChannelInfo inside it into a ChannelDescription.
        /// </summary>
        static private void ReadChannels(RequestState rs, XmlReader confReader)
        {
            if (confReader.ReadToFollowing("Channels"))
            {
                // Copying Channels out moves confReader to the node after it, where ReadSecObjects
                // begins.
                var channelsStr = confReader.ReadOuterXml();
                var rdr = XmlReader.Create(new StringReader(channelsStr));
                while (IsAt(rdr, "ChannelInfo") || rdr.ReadToFollowing("ChannelInfo"))
                {
                    // Only channels whose IsDisabled is exactly "false" are kept; a missing
                    // attribute or any other spelling skips the channel, and Skip moves past it.
                    if (rdr.GetAttribute("IsDisabled") != "false")
                    {
                        rdr.Skip();
                        continue;
                    }
                    var chIdStr = rdr.GetAttribute("Id");
                    // Guid.Parse throws on a missing or malformed Id, failing the whole load
                    // through ProcessConfigResp's catch; each flag is true only for the exact
                    // lowercase text "true".
                    var chDesr = new ChannelDescription
                                     {
                                         Id = Guid.Parse(chIdStr),
                                         Name = rdr.GetAttribute("Name"),
                                         DeviceInfo = rdr.GetAttribute("DeviceInfo"),
                                         AttachedToServer = rdr.GetAttribute("AttachedToServer"),
                                         AllowedArchive = rdr.GetAttribute("AllowedArchive") == "true",
                                         IsArchivingEnabled = rdr.GetAttribute("IsArchivingEnabled") == "true",
                                         IsSoundOn = rdr.GetAttribute("IsSoundOn") == "true",
                                         IsSoundArchivingEnabled = rdr.GetAttribute("IsSoundArchivingEnabled") == "true",
                                     };
                    // ReadInnerXml also moves rdr to the next node, which advances the ChannelInfo
                    // loop.
                    var chSI = rdr.ReadInnerXml().Trim(new char[] { ' ', '\n' });
                    var streamInfoReader = XmlReader.Create(new StringReader(chSI));
                    while(streamInfoReader.ReadToFollowing("StreamInfo"))
                    {
                        var streamType = streamInfoReader.GetAttribute("StreamType");
                        var fmtAttr = streamInfoReader.GetAttribute("StreamFormat");
                        VideoStreamFormats videoStreamFormats;
                        if(Enum.TryParse(fmtAttr, out videoStreamFormats))
                        {
                            // StreamType Main sets the main stream and any other value, or none,
                            // sets the alternative one; a format or rotation mode that doesn't
                            // parse leaves the field unchanged.
                            if(streamType == "Main")
                                chDesr.MainStreamFormat = videoStreamFormats;
                            else
                                chDesr.AlternativetreamFormat = videoStreamFormats;
                        }

                        var rotModeAttr = streamInfoReader.GetAttribute("RotationMode");
                        RotationModes rotModes;
                        if(Enum.TryParse(rotModeAttr, out rotModes))
                        {
                            if(streamType == "Main")
                                chDesr.MainStreamRotationMode = rotModes;
                            else
                                chDesr.AltStreamRotationMode = rotModes;
                        }
                    }

                    // Appended from the callback thread into the caller's list.
                    rs.AvailableChannelIds.Add(chDesr);
                }
            }
        }
    }

    public partial class ConfigLoadedEventArgs : EventArgs
    {
        /// <summary>
        /// Ok only when the configuration was parsed; IncorrectLogin only when the body had no
        /// configuration element but mentioned Incorrect login.
        /// </summary>
        public StatusResult Result;
        /// <summary>
        /// Set only on the Ok path, and null even there if the document had no usable UserGroup.
        /// </summary>
        public UserGroup UserGroup;

        public enum StatusResult
        {
            Ok,
            Fail,
            IncorrectLogin
        }
    }

    /// <summary>
    /// The serialization attributes describe the layout ReadNextSecObject walks by hand: Id and
    /// Name attributes, a ChildSecurityObjects list of nested SecObjectInfo and a ChildChannels
    /// list of ChannelId Guids.
    /// </summary>
    [XmlType(TypeName = "SecObjectInfo")]
    public class XmlSecObjectInfo
    {
        [XmlAttribute("Id")]
        public Guid Id
        {
            get;
            set;
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Formats as "Name : Id"; a null Name leaves just " : " before the Guid.
            return Name + " : " + Id.ToString();
        }

        /// <summary>
        /// Created along with the object so the parser can add children without null checks.
        /// </summary>
        [XmlArray("ChildSecurityObjects")]
        public List<XmlSecObjectInfo> ChildSecObjects = new List<XmlSecObjectInfo>();

        [XmlArray("ChildChannels")]
        [XmlArrayItem(Type = typeof(Guid), ElementName = "ChannelId")]
        public List<Guid> ChildChannels = new List<Guid>();
    }
}
