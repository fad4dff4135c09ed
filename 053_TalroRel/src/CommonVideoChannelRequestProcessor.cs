/*
 * Serves as the shared base for authenticated raw requests that stream a video channel. It parses
 * the request parameters into protected fields that subclasses read: archive mode, start time,
 * speed, direction, sound and local flag. It also refuses requests when memory is low or the
 * user's group lacks access. ParseArchiveMode must run before CheckAccess, because the access
 * check branches on _isArchiveMode. A failed check has already sent a bad response and finished
 * the request, so callers only need to stop when a method returns false.
 */
using System;
using System.Globalization;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using MelneDorSDK.CaptureDevice;
using TalroRel.Utils;

namespace TalroRel
{
    [RawRequestProcessorRegInfo(RequestName = "test", RequestProcessorType = typeof(CommonVideoChannelRequestProcessor),
        NeedAuth = true)]
    abstract class CommonVideoChannelRequestProcessor : RawRequestProcessor
    {
        protected const int MaxVideoQueueSize = 20;
        protected const int MaxSoundQueueSize = 300;
        protected int _fps;
        protected int _requestedResolutionX;
        protected int _requestedResolutionY;
        protected RotationModes _rotationMode;
        protected bool _isArchiveMode;
        protected DateTime _archiveStartTime;
        protected double _archiveSpeed;
        protected bool _isForward;
        protected bool _oneFrameOnly;
        private bool _isSoundRequested;
        protected readonly Guid FramesQueueId = Guid.NewGuid();
        protected bool IsLocalRequest = false;

        public CommonVideoChannelRequestProcessor(IRequestValidator requestValidator, IAuthorizator authorizator,
            IChannelsConfigReader channelsConfigReader) : base(requestValidator, authorizator, channelsConfigReader)
        {
        }

        /// <summary>
        /// True only when all three hold: sound was requested through ParseSound, the channel has
        /// sound on, and the user's group may receive sound.
        /// </summary>
        protected bool NeedPlaySound
        {
            get { return _isSoundRequested && SecChannel.IsSoundOn && CurrentUser.Group.CanReceiveSound; }
        }

        /// <summary>
        /// Integer division truncates twice, so 1,572,864 bytes gives 1 MB.
        /// </summary>
        private int ToMegabytes(long byteSize)
        {
            return (int)((byteSize / 1024) / 1024);
        }

        /// <summary>
        /// Rejects the request when free system RAM is under 5% of total. It also rejects when a
        /// forced RAM limit is configured (not -1) and this process uses more than 85% of it. For
        /// example, 400 MB available of 10000 MB gives 400*100/10000 = 4, which is rejected. With a
        /// 2000 MB limit and 1800 MB used, 1800*100/2000 = 90, which is also rejected.
        /// </summary>
        protected bool CheckRam()
        {
            var forcedRamSetInMb = Common.TotalRAMLimitMegaBytes;
            var processInfo = PlatformServicesProvider.PerformanceCountersHandler.GetProcessInfo();
            var performanceCounters = processInfo.PerformanceCounters;
            var availableRam = ToMegabytes(performanceCounters.AvailableRam);
            var totalRam = ToMegabytes(performanceCounters.TotalRam);
            var processPhysicalUsage = ResourceUsageHolder.Instance.GetGroupUsage(processInfo).MelneDorRam;
            // Counters that came back negative or with zero available RAM skip the check, and the
            // request is allowed.
            if (totalRam >= 0 && availableRam > 0 && processPhysicalUsage >= 0)
            {
                if ((availableRam * 100) / totalRam < 5
                    || (forcedRamSetInMb != -1 && (processPhysicalUsage * 100) / forcedRamSetInMb > 85))
                {
                    // When a forced limit is set, the message reports the limit and this process's
                    // usage in the places labelled total and available RAM.
                    SendBadResponseAndFinish(string.Format(
                        "There is not enough memory (total RAM - {0} mb, available RAM - {1} mb).",
                        (forcedRamSetInMb != -1) ? forcedRamSetInMb :totalRam,
                        (forcedRamSetInMb != -1) ? processPhysicalUsage : availableRam));
                    Logger.MCLogger().LogInfo(string.Format("Отклоняем запрос {0}, т.к. недостаточно оперативной памяти",
                        Client.GetHttpContext().Request.RawUrl));
                    return false;
                }
            }
            return true;
        }

        protected void ParseArchiveMode()
        {
            // The value must be "archive" in any letter case; otherwise the flag keeps its current
            // value.
            if (Parameters.ContainsKey("mode") &&
                string.Compare(Parameters["mode"], "archive", StringComparison.OrdinalIgnoreCase) == 0)
            {
                _isArchiveMode = true;
            }
        }

        /// <summary>
        /// Only ever sets the flag to true, for "on" in any case; any other value leaves it as it
        /// was.
        /// </summary>
        protected void ParseSound()
        {
            var sound = false;
            if (Parameters.ContainsKey("sound"))
            {
                sound = string.Compare(Parameters["sound"], "on", StringComparison.OrdinalIgnoreCase) == 0;
            }
            if (sound)
            {
                _isSoundRequested = true;
            }
        }

        /// <summary>
        /// Fills the archive playback fields and returns false after sending a bad response when a
        /// value can't be parsed.
        /// </summary>
        protected bool ParseArchiveParams()
        {
            _archiveSpeed = 1;
            if (Parameters.ContainsKey("speed"))
            {
                try
                {
                    // The en-US culture makes a decimal point mandatory, so "1.5" parses on any
                    // server locale.
                    _archiveSpeed = double.Parse(Parameters["speed"], CultureInfo.GetCultureInfo("en-US"));
                }
                catch
                {
                    SendBadResponseAndFinish("Parsing \"Speed\" parameter is failed");
                    return false;
                }
            }
            // Clamps speed to the range 0.1 to 20, so "50" becomes 20 and "0.05" becomes 0.1.
            if (_archiveSpeed > 20)
            {
                _archiveSpeed = 20;
            }
            else if (_archiveSpeed < 0.1)
            {
                _archiveSpeed = 0.1;
            }
            // A false result from the start-time check ends parsing here, before the direction is
            // read.
            if (!CheckDateTimeParameter("starttime", ref _archiveStartTime))
            {
                return false;
            }
            // Direction defaults to forward when "isforward" is absent; bool.TryParse accepts
            // "true" or "false" in any case.
            _isForward = true;
            if (Parameters.ContainsKey("isforward"))
            {
                if (!bool.TryParse(Parameters["isforward"], out _isForward))
                {
                    SendBadResponseAndFinish("Parsing \"IsForward\" parameter is failed");
                    return false;
                }
            }
            // Converted to UTC only after every parameter has passed.
            _archiveStartTime = _archiveStartTime.ToUniversalTime();
            return true;
        }

        protected bool CheckAccess()
        {
            // Debug mode skips the group permission and the per-channel checks entirely.
            if (ServerEnvironment.DebugModeActivated)
            {
                return true;
            }
            if (!CurrentUser.Group.CanGetTranscodedVideoFromMobileServer)
            {
                SendBadResponseAndFinish("Access to MelneDor Gateway denied for this usergroup");
                return false;
            }
            if (_isArchiveMode)
            {
                return CheckIfChannelIsAllowedToBeArchived();
            }
            return CheckIfChannelIsAllowedToBeSeen();
        }

        protected void ParseIsLocalRequest()
        {
            // Matched case-sensitively, so only the exact string "true" marks the request as
            // local.
            if (Parameters.ContainsKey("localrequest") && Parameters["localrequest"] == "true")
            {
                IsLocalRequest = true;
            }
        }
    }
}
