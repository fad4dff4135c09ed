using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Frames.Video;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Scenario;
using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.Common;
using Gardalor.ScheduledReports.ReportResults;
using Gardalor.Util;
using ChannelStreamTypes = Gardalor.IpDevices.ChannelStreamTypes;

/// <summary>
/// The server's side of the channels' automation, made by the channel manager, which hands it to each channel with its
/// scenarios: it runs the actions of the channels' scenarios (when the channel's event comes) and of their scheduled
/// tasks (it asks every channel each second, RealTimeCameraChannel.RunScheduledTasks), each on a pool thread, on the
/// server's services: recording on and off (the channel analyser's archive controller), e-mail through the mail servers
/// of the server's settings, a camera output (the channel's command), the events log (the server's archive of events),
/// an alarm (the channel's event queues), an analyst's scheduled report (the analysers' report engine) sent as the
/// e-mail is, and the plug-ins' external actions (their own Run).
/// </summary>
internal class ScenarioRunner
{
    private const int FrameWaitMs = 5000;

    private readonly RealTimeChannelsManager _channels;
    private readonly ChannelAnalysersController _analysers;
    private readonly Timer _schedule;
    private readonly Dictionary<Guid, object> _objects = new Dictionary<Guid, object>();
    private readonly ConditionalWeakTable<ExternalAction, object> _initialized = new ConditionalWeakTable<ExternalAction, object>();
    private readonly Dictionary<Guid, DateTime> _recordingUntil = new Dictionary<Guid, DateTime>();

    public ScenarioRunner(RealTimeChannelsManager channels, ChannelAnalysersController analysers)
    {
        _channels = channels;
        _analysers = analysers;
        _schedule = new Timer(state => RunSchedules(), null, 1000, 1000);
    }

    /// <summary>Runs the action on a pool thread (the channels' RealTimeCameraChannel.ScenarioActionRunner).</summary>
    public void Run(RealTimeCameraChannel owner, ScenarioAction scenarioAction, RawEvent rawEvent)
    {
        ThreadPool.QueueUserWorkItem(state => RunNow(owner, scenarioAction, rawEvent));
    }

    private void RunSchedules()
    {
        var now = DateTime.Now;
        foreach (var channel in _channels.GetAllRealTimeCameraChannels())
        {
            try
            {
                channel.RunScheduledTasks(now);
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Scheduled tasks of channel " + channel.ChannelId);
            }
        }
    }

    /// <summary>A channel-independent action runs once, another on each of the scenario's channels (all with UseBroadcast, the event's own when none is listed).</summary>
    private void RunNow(RealTimeCameraChannel owner, ScenarioAction scenarioAction, RawEvent rawEvent)
    {
        var action = scenarioAction.Action;
        if (!action.IsConfigurated)
        {
            Logger.LogError("Channel " + owner.ChannelId + ": action " + action.GetType().Name + " is not configured");
            return;
        }
        IEnumerable<RealTimeCameraChannel> targets = new[] { owner };
        if (!action.IsChannelIndependent && scenarioAction.UseBroadcast)
            targets = _channels.GetAllRealTimeCameraChannels();
        else if (!action.IsChannelIndependent && scenarioAction.ChannelIdList != null && scenarioAction.ChannelIdList.Count > 0)
            targets = scenarioAction.ChannelIdList.Select(id => id == owner.ChannelId ? owner : _channels.GetRealTimeCameraChannel(id)).Where(c => c != null).ToList();
        foreach (var target in targets)
        {
            try
            {
                Execute(action, owner, target, rawEvent);
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Channel " + target.ChannelId + ": action " + action.GetType().Name);
            }
        }
    }

    private void Execute(IAction action, RealTimeCameraChannel owner, RealTimeCameraChannel target, RawEvent rawEvent)
    {
        if (action is EnableRecAction enable)
            SetRecording(target, true, enable.TimeInterval);
        else if (action is DisableRecAction)
            SetRecording(target, false, 0);
        else if (action is SendScheduledReportAction report)
            SendReport(report, target);
        else if (action is SendEmailAction mail)
            SendMail(mail, target.Name + ": " + (rawEvent == null ? mail.Description : rawEvent.GetType().Name), false,
                string.Join(Environment.NewLine, new[] { mail.MailMessage, rawEvent == null ? null : rawEvent.GetType().Name + ", " + rawEvent.EventTime.ToLocalTime() }
                    .Where(line => !string.IsNullOrEmpty(line))),
                mail.AttachFrame ? TakeFrame(target) : null);
        else if (action is SetCameraOutputAction output)
            target.ExecCommand(new RawSetDigitalOutputCommand(output.PortID, output.Value), true);
        else if (action is AddToEventsLogAction)
        {
            // The event's own channel has logged it already (its events go to the archive of events).
            if (rawEvent != null && target != owner)
                ServerEventArchive.Instance?.Add(new CoreEvent(target.ChannelId, rawEvent, EventCategories.Info, target.State.Clone()));
        }
        else if (action is GenerateAlarmAction)
            target.RaiseAlarm(rawEvent ?? new ShowInAlarmMonitorEvent(target.ChannelId, target.Name));
        else if (action is ExternalAction external)
            RunExternal(external, target, rawEvent);
        else
            Logger.LogInfo("Channel " + target.ChannelId + ": the server does not run " + action.GetType().Name);
    }

    /// <summary>
    /// Recording on (for intervalMs when it is given: it stops then, unless the channel recorded already or a later
    /// action took it further) or off.
    /// </summary>
    private void SetRecording(RealTimeCameraChannel channel, bool on, int intervalMs)
    {
        var archive = channel.ArchiveConroller as ChannelArchiveController;
        if (archive == null)
            return;
        lock (_recordingUntil)
        {
            DateTime until;
            bool timed = _recordingUntil.TryGetValue(channel.ChannelId, out until);
            if (!on || intervalMs <= 0)
            {
                _recordingUntil.Remove(channel.ChannelId);
                archive.IsRecording = on;
                channel.State.ArchiveRec = on && channel.ChDef.ArchiveEnabled;
                return;
            }
            if (archive.IsRecording && !timed)
                return;
            var end = DateTime.UtcNow.AddMilliseconds(intervalMs);
            _recordingUntil[channel.ChannelId] = timed && until > end ? until : end;
            archive.IsRecording = true;
            channel.State.ArchiveRec = channel.ChDef.ArchiveEnabled;
        }
        Task.Delay(intervalMs).ContinueWith(task =>
        {
            lock (_recordingUntil)
            {
                DateTime until;
                if (_recordingUntil.TryGetValue(channel.ChannelId, out until) && until <= DateTime.UtcNow)
                {
                    _recordingUntil.Remove(channel.ChannelId);
                    archive.IsRecording = channel.State.ArchiveRec = false;
                }
            }
        });
    }

    /// <summary>Sends the mail through the mail server of the action's index in the server's settings.</summary>
    private static void SendMail(SendEmailAction action, string subject, bool isHtml, string body, Attachment attachment)
    {
        var servers = ServerContext.ServerSettings == null ? null : ServerContext.ServerSettings.MailServers;
        if (servers == null || action.ServerIndex < 0 || action.ServerIndex >= servers.Count)
            throw new GardalorException("The server's settings have no mail server " + action.ServerIndex);
        var server = servers[action.ServerIndex];
        using (var message = new MailMessage { From = new MailAddress(action.AdressFrom), Subject = subject, Body = body, IsBodyHtml = isHtml })
        using (var client = new SmtpClient(server.Host, server.Port) { EnableSsl = server.EnableSsl })
        {
            message.To.Add(action.AdressTo.Replace(';', ','));
            if (attachment != null)
                message.Attachments.Add(attachment);
            if (!string.IsNullOrEmpty(server.UserName))
                client.Credentials = new NetworkCredential(server.UserName, server.Password);
            client.Send(message);
        }
    }

    /// <summary>The channel's next frame of its main stream, as a JPEG attachment; null when none comes or it is not a JPEG.</summary>
    private static Attachment TakeFrame(RealTimeCameraChannel channel)
    {
        var queueId = Guid.NewGuid();
        using (var queue = new DataQueue<FrameRef>(1))
        {
            channel.AttachFrameQueue(ChannelStreamTypes.MainVideo, queueId, queue);
            try
            {
                using (var frame = queue.Dequeue(FrameWaitMs))
                {
                    var bytes = frame == null || !(frame.FrameWrapper.Frame is RawMJPEGFrame) ? null : frame.FrameWrapper.UndecodedRefData;
                    if (bytes == null)
                        return null;
                    var jpeg = new byte[bytes.Length];
                    Buffer.BlockCopy(bytes.Buffer, bytes.Offset, jpeg, 0, bytes.Length);
                    return new Attachment(new MemoryStream(jpeg), "frame.jpg", "image/jpeg");
                }
            }
            finally
            {
                channel.DetachFrameQueue(ChannelStreamTypes.MainVideo, queueId);
            }
        }
    }

    /// <summary>
    /// The channel's report of the action's analyst for the period that ends now, sent as its mail: the summary (and a
    /// table) in the text, a CSV file or a chart's picture attached.
    /// </summary>
    private void SendReport(SendScheduledReportAction action, RealTimeCameraChannel channel)
    {
        var settings = (IScheduledReportSettings)SerializationHelper.Deserialize(SerializationHelper.Serialize(action.ReportSettings));
        settings.Period = new ReportPeriod(DateTime.UtcNow, PeriodHelper.ScaleTimeSpan((uint)action.PeriodCount, PeriodHelper.GetPeriodLength(action.PeriodType)));
        if (!settings.IsValid())
            throw new GardalorException("The report's settings do not fit its period");
        var result = _analysers.GetChannelAnalyser(channel.ChannelId).ScheduledReportEngine
            .GenerateReportAsync(channel.ChannelId, action.AnalystId, settings, CancellationToken.None).Result;
        var text = WebUtility.HtmlEncode(action.MailMessage ?? string.Empty) + "<br>" + (result.ResultSummary ?? string.Empty).Replace("\n", "<br>");
        Attachment attachment = null;
        if (result is HtmlTableReportResult table)
            text += table.Html;
        else if (result is CsvReportResult csv)
            attachment = Attachment.CreateAttachmentFromString(csv.Csv, "report.csv", System.Text.Encoding.UTF8, "text/csv");
        else if (result is ChartReportResult chart)
            attachment = new Attachment(ToPng(chart), "report.png", "image/png");
        SendMail(action, channel.Name + ": " + action.Description, true, text, attachment);
    }

    private static Stream ToPng(ChartReportResult chart)
    {
        var pinned = GCHandle.Alloc(chart.Data, GCHandleType.Pinned);
        try
        {
            using (var bitmap = new Bitmap(chart.Size.Width, chart.Size.Height, chart.Stride, PixelFormat.Format24bppRgb, pinned.AddrOfPinnedObject()))
            {
                var png = new MemoryStream();
                bitmap.Save(png, ImageFormat.Png);
                png.Position = 0;
                return png;
            }
        }
        finally
        {
            pinned.Free();
        }
    }

    /// <summary>The plug-in's action, initialized once with its channel, its commands and events going to the channel.</summary>
    private void RunExternal(ExternalAction action, RealTimeCameraChannel channel, RawEvent rawEvent)
    {
        lock (_initialized)
        {
            object initialized;
            if (!_initialized.TryGetValue(action, out initialized))
            {
                action.Initialize(new ActionHost(this, channel));
                _initialized.Add(action, this);
            }
        }
        action.ExecuteCommand = command => channel.ExecCommand(command, true);
        action.GenerateEvent = (generated, alarm) =>
        {
            if (alarm)
                channel.RaiseAlarm(generated);
            else
                channel.EventReceiver?.ReceiveEvent(generated);
        };
        action.Run(rawEvent);
    }

    /// <summary>An external action's host: its channel, and the store of its objects (kept while the server runs).</summary>
    private sealed class ActionHost : IActionHost
    {
        private readonly ScenarioRunner _runner;
        private readonly RealTimeCameraChannel _channel;

        public ActionHost(ScenarioRunner runner, RealTimeCameraChannel channel)
        {
            _runner = runner;
            _channel = channel;
        }

        public RawChannelInfo GetChannelInfo() => new RawChannelInfo(_channel.ChannelId, _channel.Name, _channel.ChDef == null ? null : _channel.ChDef.Ip);

        public void SaveObject(Guid id, object obj)
        {
            lock (_runner._objects)
                _runner._objects[id] = obj;
        }

        public object GetObject(Guid id)
        {
            lock (_runner._objects)
            {
                object obj;
                return _runner._objects.TryGetValue(id, out obj) ? obj : null;
            }
        }
    }
}
