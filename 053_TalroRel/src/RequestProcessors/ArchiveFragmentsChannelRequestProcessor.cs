/*
 * Handles the authenticated "archivefragments" request: it parses the channel, device, auth info
 * and a fromtime/totime range from the query, then fetches the recorded fragments in that range
 * and writes them back as a serialized list. The processor owns one ArchiveFragmentsParameters,
 * which ParseInputParameters fills and ProcessRequest reads, so parsing must succeed before
 * GetFragmentsList runs. Any parse failure writes its message to the response and ends the
 * request. XmlFragmentsList and XmlFragment define the shape of the reply.
 */
namespace TalroRel.RequestProcessors
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Gardalor.Archiving;
    using Gardalor.ClientServer;
    using Gardalor.ClientServer.RawProcessors;
    using Gardalor.Config;

    internal class ArchiveFragmentsParameters : CommonChannelRequestParameters
    {
        /// <summary>
        /// Set through ref by ParseTime and read only after ParseTime has returned true.
        /// </summary>
        public DateTime FromTime;
        public DateTime ToTime;

        public ArchiveFragmentsParameters(IChannelsConfigReader channelsConfigReader) : base(channelsConfigReader)
        {
        }

        /// <summary>
        /// Parses fromtime before totime, so a failing fromtime leaves totime unparsed; on failure
        /// it writes the exception text to the response and returns false, leaving the caller only
        /// to stop.
        /// </summary>
        public bool ParseTime(Dictionary<string, string> parsedQueryParams, Action<string> writeTextToBrowser)
        {
            try
            {
                ParseDateTimeParam(parsedQueryParams, "fromtime", ref FromTime);
                ParseDateTimeParam(parsedQueryParams, "totime", ref ToTime);
            }
            catch (ParameterParseException ex)
            {
                writeTextToBrowser(ex.Message);
                return false;
            }

            return true;
        }
    }

    [RawRequestProcessorRegInfo(NeedAuth = true, RequestName = "archivefragments", RequestProcessorType = typeof(ArchiveFragmentsChannelRequestProcessor))]
    public class ArchiveFragmentsChannelRequestProcessor : RawRequestProcessor
    {
        private readonly ArchiveFragmentsParameters _archiveFragmentsParameters;
        private readonly ArchiveFramesReceiverFabric _frameReceiverFabric;

        public ArchiveFragmentsChannelRequestProcessor(RequestValidator requestValidator, IAuthorizator authorizator, IChannelsConfigReader channelsConfigReader, ArchiveFramesReceiverFabric archiveFramesReceiverFabric) : base(requestValidator, authorizator, channelsConfigReader)
        {
            _frameReceiverFabric = archiveFramesReceiverFabric;
            _archiveFragmentsParameters = new ArchiveFragmentsParameters(channelsConfigReader);
        }

        protected override void AfterConstruct()
        {
            // Together these headers keep browsers and proxies from caching the list;
            // ProcessRequest later replaces this content type with the serializer's.
            ResponseStream.ContentType = "text/xml";
            ResponseStream.AddHeader("Cache-Control", "no-cache,no-store,max-age=0,must-revalidate");
            ResponseStream.AddHeader("Pragma", "no-cache");
            ResponseStream.AddHeader("Expires", "Sat, 26 Jul 1997 05:00:00 GMT");
        }

        /// <summary>
        /// Steps run in a fixed order and stop at the first one that returns false, so the time
        /// range is parsed only after the channel, device and auth info.
        /// </summary>
        private bool ParseInputParameters()
        {
            if (!ParseParameterChannelId())
            {
                return false;
            }

            if (!ParseDeviceName())
            {
                return false;
            }

            if (!ParseAuthInfo())
            {
                return false;
            }

            return _archiveFragmentsParameters.ParseTime(ParsedQueryParams, WriteTextToBrowser);
        }

        public override void ProcessRequest()
        {
            Statistic.MethodCalled("ArchiveFragments");
            // The request body is never read, because all input comes from the query parameters.
            Request.InputStream.Close();
            // This catches ParameterParseException from the base parse methods as well, since
            // ParseTime only catches the exceptions from its own two calls.
            try
            {
                if (!ParseInputParameters())
                {
                    return;
                }
            }
            catch (ParameterParseException ex)
            {
                WriteTextToBrowser(ex.Message);
                return;
            }
            
            var xmlFragmentsList = GetFragmentsList(_archiveFragmentsParameters.FromTime, _archiveFragmentsParameters.ToTime);
            // The serializer is chosen from the query parameters and headers, and its ContentType
            // overrides the text/xml set in AfterConstruct.
            var seriailzeHelper = ResponseSerializer.Create(ParsedQueryParams, Request.Headers, true);
            var bytesResponse = SerializeXml(xmlFragmentsList, seriailzeHelper);
            ResponseStream.ContentType = seriailzeHelper.ContentType;
            // The length is taken from the fully built buffer before anything is written.
            ResponseStream.ContentLength64 = bytesResponse.Length;
            ResponseStream.OutputStream.Write(bytesResponse, 0, bytesResponse.Length);
        }

        /// <summary>
        /// A receiver is created on each call with the current user's auth info. A null result
        /// yields an empty list. Each fragment gets a new Guid, so the same fragment has a
        /// different Id in every response.
        /// </summary>
        protected virtual XmlFragmentsList GetFragmentsList(DateTime fromTime, DateTime toTime)
        {
            var authInfo = CurrentUser.GetAuthInfo();
            var archiveFragmentsReceiver = _frameReceiverFabric.CreateFragmentsReceiver(authInfo);
            var fragments = archiveFragmentsReceiver.GetOriginalFragments(ChannelId, fromTime, toTime, 50000, authInfo);
            var originalList = new XmlFragmentsList();
            if(fragments != null)
            {
                foreach (VideoFragment fragment in fragments)
                {
                    originalList.Fragments.Add(new XmlFragment
                    {
                        Id = Guid.NewGuid(),
                        FromTime = fragment.begLink.timestmp,
                        ToTime = fragment.endLink.timestmp
                    });
                }
            }
            return originalList;
        }
    }

    [Serializable]
    [XmlType("ArchiveFragmentsList")]
    public class XmlFragmentsList
    {
        [XmlArray]
        public List<XmlFragment> Fragments = new List<XmlFragment>();
    }

    [Serializable]
    [XmlType("ArchiveFragment")]
    public class XmlFragment
    {
        public Guid Id;
        public DateTime FromTime;
        public DateTime ToTime;
    }
}
