using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using Backend.Tests.Analysts14;
using Backend.Tests.MainServer041;
using Backend.Tests.PeopleCounting044;
using CommonTools.ScheduledReports;
using CrowdCounter.Common;
using Gardalor;
using Gardalor.Action_;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Scenario;
using Gardalor.Schedule;
using Gardalor.ScheduledReports;
using Gardalor.Util;
using PeopleCounting.Common;
using Xunit;

namespace Backend.Tests.Automation041
{
    /// <summary>
    /// The channels' scenarios, scheduled tasks and scheduled reports run by the main server (behind its licence check,
    /// MainServer041's LicensedServer) on channels of the stand-in camera; the mails go to a mail server of the test.
    /// </summary>
    public class AutomationHostTests
    {
        private static readonly Guid CrowdAnalyst = new Guid("65051ABD-6493-4078-A187-628A1E04FCEF");
        private static readonly Guid PeopleCounter = new Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C");

        [Fact]
        public void A_crowd_alert_runs_its_scenario_an_events_log_entry_and_an_output_on_another_channel()
        {
            using (var folder = new ServerFolder())
            {
                folder.AddPlugin("CrowdCounter.Common.dll");
                folder.AddPlugin("007_part.dll");
                var crowd = folder.AddChannel(string.Empty, CrowdAnalyst);
                crowd.AnalystsSettings[CrowdAnalyst] = SerializationHelper.Serialize(new CrowdCounterSettings
                {
                    DetectionAreas = new List<DetectZoneDef> { new DetectZoneDef { Name = "all", Zone = new Rect(0, 0, 1, 1), CntMed = 0, CntMax = 0 } }
                });
                var gate = folder.AddChannel("cover");
                gate.IsIOProcessingOn = true;
                crowd.EventHandlers[typeof(CrowdCountAlertEvent).GUID] = new List<ScenarioAction>
                {
                    On(gate, new AddToEventsLogAction()),
                    On(gate, new SetCameraOutputAction { PortID = 1, Value = 1 }),
                };
                using (var server = new LicensedServer(folder))
                {
                    Assert.True(HostRun.WaitForEvent(server, gate.Id, "CrowdCountAlertEvent", 40));
                    Assert.True(HostRun.WaitForEvent(server, gate.Id, "DeviceOutputSignalLevelChangedEvent"));
                }
            }
        }

        [Fact]
        public void A_camera_s_input_runs_its_scenario_its_output_does_not_and_clients_read_the_recording_that_tasks_and_scenarios_switch()
        {
            using (var folder = new ServerFolder())
            {
                var camera = folder.AddChannel("cover");
                camera.IsIOProcessingOn = true;
                var log = folder.AddChannel("cover");
                var output = new ScheduledByIntervalTask("output", "output on") { Unit = ScheduledByIntervalTask.IntervalUnit.Second, Interval = 1 };
                output.Actions.Add(new SetCameraOutputAction { PortID = 1, Value = 1 });
                var stop = new ScheduledOnceOnlyTask("stop", "recording off") { LocalStartDateTime = DateTime.Now.AddSeconds(20) };
                stop.Actions.Add(new DisableRecAction());
                camera.SheduledTasksList.AddRange(new ScheduledTask[] { output, stop });
                camera.EventHandlers[typeof(DeviceInputSignalLevelChangedEvent).GUID] = new List<ScenarioAction>
                {
                    On(log, new AddToEventsLogAction()),
                    On(camera, new EnableRecAction { TimeInterval = 2000 }),
                };
                using (var server = new LicensedServer(folder))
                using (var info = new ServerRequestClient(new InfoChannelRequest(server.ServerUrl, new AuthInfo("admin", MD5Helper.MD5HashWithCheckEmpty("admin")))) { TimeoutMs = 30000 })
                {
                    // What the server's clients (the gateway) read of the camera: its events and whether it records.
                    var events = info.ReadAnswers().OfType<InfoChannelEvent>().Where(e => e.ChannelId == camera.Id).GetEnumerator();
                    Assert.True(Next(events, e => e.GetRawEvent() is DeviceOutputSignalLevelChangedEvent));
                    Assert.True(Next(events, e => !e.ArchiveRec));
                    server.Server.SetCameraInput(camera.Id, 0, true);
                    Assert.True(Next(events, e => e.GetRawEvent() is DeviceInputSignalLevelChangedEvent));
                    Assert.True(Next(events, e => e.ArchiveRec));
                    Assert.True(Next(events, e => !e.ArchiveRec));
                    Assert.True(HostRun.WaitForEvent(server, log.Id, "DeviceInputSignalLevelChangedEvent"));
                    Assert.DoesNotContain("DeviceOutputSignalLevelChangedEvent", server.Server.ArchivedEvents(log.Id));
                }
            }
        }

        [Fact]
        public void A_scheduled_task_sends_its_mail_through_the_server_s_mail_server_at_its_time()
        {
            using (var smtp = new SmtpListener())
            using (var folder = new ServerFolder())
            {
                folder.Settings.MailServers.Add(new MailServerSettings { Host = "127.0.0.1", Port = smtp.Port });
                var channel = folder.AddChannel(string.Empty);
                var start = DateTime.Now.AddSeconds(20);
                var task = new ScheduledOnceOnlyTask("gate", "check the gate") { LocalStartDateTime = start };
                task.Actions.Add(new SendEmailAction { AdressFrom = "server@example.com", AdressTo = "guard@example.com", MailMessage = "Check the gate" });
                channel.SheduledTasksList.Add(task);
                using (new LicensedServer(folder))
                {
                    var mail = smtp.WaitForMail(text => text.Contains("Check the gate"), 90);
                    Assert.NotNull(mail);
                    Assert.True(mail.Item1 >= start.AddMilliseconds(-100), "sent at " + mail.Item1.ToString("O") + ", due at " + start.ToString("O"));
                    Assert.Contains("To: guard@example.com", mail.Item2);
                    Assert.Contains("Subject: " + channel.Name + ": Send e-mail", mail.Item2);
                }
            }
        }

        [Fact]
        public void A_scheduled_report_of_the_people_counter_is_made_from_the_archive_and_mailed()
        {
            using (var smtp = new SmtpListener())
            using (var folder = new ServerFolder())
            {
                foreach (var file in new[] { "003_part.dll", "044_part.dll", "PeopleCounting.Common.dll", "002_part.dll", "002_part.dll.config", "libTracker64.so",
                             "047_Bricks.dll", "047_Bricks.dll.config", "libBricksInvokators64.so", "062_part.dll", "GUI.dll" })
                    folder.AddPlugin(file);
                var channel = folder.AddChannel(string.Empty, PeopleCounter);
                channel.AnalystsSettings[PeopleCounter] = SerializationHelper.Serialize(LineCrossingTests.Settings());
                folder.Settings.MailServers.Add(new MailServerSettings { Host = "127.0.0.1", Port = smtp.Port });
                var task = new ScheduledByIntervalTask("people", "the last hour's count") { Unit = ScheduledByIntervalTask.IntervalUnit.Second, Interval = 5 };
                task.Actions.Add(new SendScheduledReportAction
                {
                    AnalystId = PeopleCounter,
                    ReportSettings = new PeopleCountingScheduledReportSettings(TimeSpan.FromMinutes(1)) { ScheduledReportType = ScheduledReportType.Csv },
                    PeriodCount = 1,
                    PeriodType = PeriodType.Hour,
                    AdressFrom = "server@example.com",
                    AdressTo = "manager@example.com",
                });
                channel.SheduledTasksList.Add(task);
                using (new LicensedServer(folder))
                {
                    var mail = smtp.WaitForMail(text => text.Contains("report.csv"), 90);
                    Assert.NotNull(mail);
                    Assert.Contains("Subject: " + channel.Name + ": Send report", mail.Item2);
                    // The archive's counts of the hour that ended when the task ran, a row a minute.
                    var rows = ReportRows(mail.Item2);
                    Assert.Equal("From;To;In;Out", rows[0]);
                    Assert.Equal(61, rows.Length);
                }
            }
        }

        private static ScenarioAction On(SecChannel channel, IAction action)
        {
            var scenarioAction = new ScenarioAction { Action = action };
            scenarioAction.ChannelIdList.Add(channel.Id);
            return scenarioAction;
        }

        /// <summary>Reads the events until one fits; false when none does within 40 seconds.</summary>
        private static bool Next(IEnumerator<InfoChannelEvent> events, Func<InfoChannelEvent, bool> fits)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(40) && events.MoveNext())
            {
                if (fits(events.Current))
                    return true;
            }
            return false;
        }

        /// <summary>The rows of the mail's CSV report (its base64 attachment report.csv).</summary>
        private static string[] ReportRows(string mail)
        {
            var attachment = Regex.Match(mail, "name=\"?report\\.csv\"?.*?\\r?\\n\\r?\\n([A-Za-z0-9+/=\\r\\n]+)", RegexOptions.Singleline);
            Assert.True(attachment.Success, mail);
            var csv = Encoding.UTF8.GetString(Convert.FromBase64String(attachment.Groups[1].Value.Replace("\r", "").Replace("\n", "")));
            return csv.TrimStart((char)0xFEFF).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
