/*
 * Answers a POST whose JSON body lists channel GUIDs with one status entry per listed id, looked
 * up for the current user. Any other HTTP method gets ChannelStatusResponse.Empty. For a POST,
 * GetChannelIdsFromRequest reads the body and GetChannelStatuses looks up each id among the
 * gateway's real-time channels. SendResponse then serializes the result in a format chosen from
 * the query values and headers. An unreadable body or an empty list also yields the empty
 * response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.XmlStructures;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using TalroRel.RequestProcessors;
using UidList = System.Collections.Generic.List<System.Guid>;

namespace TalroRel.RequestProcessors
{
    [RawRequestProcessorRegInfo(
        NeedAuth = true,
        RequestName = "channelstatus",
        RequestProcessorType = typeof(HttpChannelStatusOnGatewayRequestProcessor)
    )]
    internal class HttpChannelStatusOnGatewayRequestProcessor : AuthenticatedRequestProcessor
    {
        private readonly GatewayRtChannelProvider _gatewayRtChannelProvider;

        public HttpChannelStatusOnGatewayRequestProcessor(
            IRequestValidator requestValidator,
            IAuthorizator authorizator,
            IChannelsConfigReader channelsConfigReader, 
            GatewayRtChannelProvider gatewayRtChannelProvider)
            : base(requestValidator, authorizator, channelsConfigReader)
        {
            _gatewayRtChannelProvider = gatewayRtChannelProvider;
        }

        public override void ProcessRequest()
        {
            // Upper-casing makes the check case-insensitive, so "post" also passes.
            if (Request.HttpMethod.ToUpperInvariant() != "POST")
            {
                SendResponse(ChannelStatusResponse.Empty);
                return;
            }

            var channelStatusResponse = GetChannelStatusResponse();

            SendResponse(channelStatusResponse);
        }

        private ChannelStatusResponse GetChannelStatusResponse()
        {
            var ids = GetChannelIdsFromRequest();

            // An empty list, including the one returned after a body error, gives the same empty
            // response as a non-POST call.
            if (ids.Count == 0)
                return ChannelStatusResponse.Empty;

            return new ChannelStatusResponse
            {
                ErrorCode = 0,
                Statuses = GetChannelStatuses(ids)
            };
        }

        private List<ChannelStatus> GetChannelStatuses(UidList ids)
        {
            var statuses = new List<ChannelStatus>();

            foreach (var id in ids)
            {
                // A null result is reported with a fixed status whose fourth argument is false,
                // while found channels get true there.
                var channel = _gatewayRtChannelProvider.FindRealTimeCameraChannelForUser(id, CurrentUser);

                if (channel == null)
                {
                    statuses.Add(new ChannelStatus(id, false, true, false));
                    continue;
                }

                var state = channel.State;
                // Because && binds tighter than ||, a channel is busy when one stream is Active
                // and the other is not NoConnection. For example, main Active with alternative
                // NoConnection gives false, while both Active gives true.
                var isBusy = state.GetStreamState(ChannelStreamTypes.MainVideo) == StreamState.Active &&
                             state.GetStreamState(ChannelStreamTypes.AlternativeVideo) != StreamState.NoConnection
                             ||
                             state.GetStreamState(ChannelStreamTypes.AlternativeVideo) == StreamState.Active &&
                             state.GetStreamState(ChannelStreamTypes.MainVideo) != StreamState.NoConnection;
                statuses.Add(new ChannelStatus(id,
                    channel.State.ArchiveRec, isBusy, true));
            }

            return statuses;
        }

        private void SendResponse(ChannelStatusResponse result)
        {
            // The serialized text is encoded as UTF-8 so that ContentLength64 matches exactly the
            // bytes written.
            var format = ResponseSerializer.Create(ParseValues, Request.Headers, false);
            var serialized = format.Serialize(result);
            var bytes = System.Text.Encoding.UTF8.GetBytes(serialized);
            Response.ContentType = format.ContentType;
            Response.ContentLength64 = bytes.Length;
            Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private UidList GetChannelIdsFromRequest()
        {
            try
            {
                // The body is read with the request's declared encoding, and both the stream and
                // the reader are disposed afterwards.
                using (var stream = Request.InputStream)
                using (var reader = new StreamReader(stream, Request.ContentEncoding))
                {
                    var content = reader.ReadToEnd();
                    var result = JsonHelper.Deserialize<UidList>(content);

                    // A null result is turned into an exception so that the catch handles it like
                    // malformed input.
                    if (result == null)
                        throw new ArgumentException("Передан некорректный список каналов");

                    return result;
                }
            }
            catch (Exception exception)
            {
                // Every read or parse failure is logged and swallowed here, and an empty list is
                // returned.
                this.LogException(exception, "Не удалось получить список каналов.");
                return new UidList();
            }
        }
    }
}
