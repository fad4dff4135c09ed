using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Gardalor.Config;

namespace Gardalor.ClientServer.RawProcessors
{
    /// <summary>
    /// A raw HTTP processor of one channel's request (channelid): its parameters, the channel as the configuration
    /// holds it, and a text answer. PrepareResponse sets up the response, then Process answers.
    /// </summary>
    internal abstract class RequestProcessorBase : AuthenticatedRequestProcessor
    {
        protected RequestProcessorBase(IRequestValidator requestValidator, IAuthorizator authorizator, IChannelsConfigReader channelsConfigReader)
            : base(requestValidator, authorizator, channelsConfigReader)
        {
        }

        /// <summary>The request's parameters, names without case.</summary>
        protected Dictionary<string, string> HttpRequestFilePartParameters
        {
            get { return GetQueryString(); }
        }

        /// <summary>The requested channel (channelid); Guid.Empty when it is missing or malformed.</summary>
        protected Guid ChannelId
        {
            get
            {
                string channelIdText;
                Guid channelId;
                return HttpRequestFilePartParameters.TryGetValue("channelid", out channelIdText) && Guid.TryParse(channelIdText, out channelId) ? channelId : Guid.Empty;
            }
        }

        /// <summary>The requested channel as the configuration holds it, once ValidateChannel found it.</summary>
        protected SecChannel SecChannel { get; set; }

        protected HttpListenerContext HttpContext
        {
            get { return GetContext(); }
        }

        protected HttpListenerRequest HttpRequest
        {
            get { return GetRequest(); }
        }

        protected HttpListenerResponse HttpResponse
        {
            get { return GetResponse(); }
        }

        public sealed override void ProcessRequest()
        {
            PrepareResponse();
            Process();
        }

        protected virtual void PrepareResponse()
        {
            SetResponseHeaders();
        }

        /// <summary>The headers of every answer: it is not cached.</summary>
        protected void SetResponseHeaders()
        {
            HttpResponse.AddHeader("Cache-Control", "no-cache");
        }

        public abstract void Process();

        /// <summary>Finds the requested channel (SecChannel); false, with an error answer, when it is not there.</summary>
        protected virtual bool ValidateChannel()
        {
            var channel = ChannelsConfigReader.FindChannelConfig(ChannelId);
            if (channel == null)
            {
                WriteError("Channel is not found");
                return false;
            }
            SecChannel = channel.ChDef;
            return true;
        }

        /// <summary>Answers with the text (an error, or "OK" for a command that was carried out).</summary>
        protected void WriteError(string message)
        {
            Log(message);
            var bytes = Encoding.UTF8.GetBytes(message);
            HttpResponse.ContentType = "text/plain; charset=utf-8";
            HttpResponse.ContentLength64 = bytes.Length;
            HttpResponse.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The object in the answer's format; null, with the failure logged, when it cannot be written so.</summary>
        protected byte[] ProcessingDataObjToBytesWithParsingError(object value, ResponseSerializer format)
        {
            try
            {
                return SerializeXml(value, format);
            }
            catch (Exception e)
            {
                Log(e, "The answer cannot be written as " + format.ContentType);
                return null;
            }
        }
    }

    /// <summary>Checks the parameters of a channel request before it is served.</summary>
    internal static class RequestParameterParser
    {
        /// <summary>The channel (channelid) must be there and be a Guid; ParameterParseException otherwise.</summary>
        public static void Validate(Dictionary<string, string> parameters)
        {
            string channelIdText;
            if (!parameters.TryGetValue("channelid", out channelIdText) || string.IsNullOrEmpty(channelIdText))
                throw new ParameterParseException("Parameter \"ChannelId\" is absent");
            Guid channelId;
            if (!Guid.TryParse(channelIdText, out channelId))
                throw new ParameterParseException("Parsing \"ChannelId\" parameter is failed");
        }
    }
}
