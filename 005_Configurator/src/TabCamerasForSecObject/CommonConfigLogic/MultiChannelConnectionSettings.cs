/*
 * Lets one editor drive connection options for a whole set of security-object channels at once.
 * Most tri-state or format setters store the value picked and, unless it is null or NotSelected,
 * write it into each SecChannel in the shared list, asking IOneChannelConnectionFeatures first
 * where a format or stream must be supported. Login and password setters only store text, which
 * reaches the channels when ApplyTextSettings is called. The GetCountOf… methods read the channels
 * back, so a caller can compare a count with the channel total to show all, some or none. The
 * camera-feature and general sub-settings are built over the same list, so they act on the same
 * channel objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
    internal class MultiChannelConnectionSettings : IChannelConnectionSettings
    {
        /// <summary>
        /// Same list instance that the constructor hands to the camera-feature and general
        /// sub-settings; assigning a new list here later would leave those sub-settings working on
        /// the old one.
        /// </summary>
        public List<SecChannel> SecChannels;

        private readonly IOneChannelConnectionFeatures _channelConnectionFeatures;
        private string _login;
        private string _password;

        private VideoStreamFormats _mainStreamFormat;
        private VideoStreamFormats _altStreamFormat;

        /// <summary>
        /// Null means no value has been chosen for the group, and the matching setter then leaves
        /// every channel as it is.
        /// </summary>
        private bool? _isNarrow;
        private bool? _isProxyActive;
        private bool? _isUseAlternativeDecoder;
        private bool? _isUseDXVA;

        public MultiChannelConnectionSettings(List<SecChannel> secChannels, IOneChannelConnectionFeatures channelConnectionFeatures)
        {
            // Both sub-settings receive the caller's list reference, not a copy, so their edits
            // and the setters below touch the same SecChannel objects.
            CameraFeaturesSettings = new MultiChannelCameraFeaturesSettings(secChannels, channelConnectionFeatures);
            ChannelGeneralSettings = new MultiChannelGeneralSettings(secChannels);
            SecChannels = secChannels;

            // Everything starts unchosen so that nothing is pushed to the channels until a setter
            // receives a real value; _isUseAlternativeDecoder and _isUseDXVA start as null by
            // field default.
            _isNarrow = null;
            _isProxyActive = null;
            _login = null;
            _password = null;
            _mainStreamFormat = VideoStreamFormats.NotSelected;
            _altStreamFormat = VideoStreamFormats.NotSelected;

            _channelConnectionFeatures = channelConnectionFeatures;
        }

        public IChannelCameraFeaturesSettings CameraFeaturesSettings { get; }

        public IChannelGeneralSettings ChannelGeneralSettings { get; }

        public Guid DevTypeId
        {
            set { throw new NotImplementedException(); }
        }

        public string AddressPoint
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// A new object tagged as the main stream is built on every read, so changes made to the
        /// returned value are not kept by this class.
        /// </summary>
        public SubStreamParameters MainStreamSettings
        {
            get { return new SubStreamParameters(StreamTypes.MainStream); }
        }

        public SubStreamParameters AlternativeStreamSettings
        {
            get { return new SubStreamParameters(StreamTypes.AlternativeStream); }
        }

        public string Ip
        {
            // Reports an empty string rather than any one channel's address.
            get { return string.Empty; }
            set { throw new NotImplementedException(); }
        }

        public OnvifSettings OnvifSettings
        {
            get { return null; }
            set { throw new NotImplementedException(); }
        }

        public Dictionary<int, ExternalNetworkPortInfo> ExternalNetworkPorts { get; set; }

        public RotationModes MainStreamRotationMode
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public RotationModes AltStreamRotationMode
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public bool IsMultiChannelServer
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public int ChannelNum
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public bool IsIpv6Active { get; set; }
        public string Login
        {
            get { return _login; }
            set { _login = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
        
        /// <summary>
        /// Channels whose features reject the format keep their own format. Example: with three
        /// channels of which two support format F, setting F updates those two and leaves the third
        /// alone.
        /// </summary>
        public VideoStreamFormats MainStreamFormat
        {
            get { return _mainStreamFormat; }
            set
            {
                // Stored before the NotSelected check, so the getter reports NotSelected even
                // though the channels keep their previous formats.
                _mainStreamFormat = value;
                if (_mainStreamFormat == VideoStreamFormats.NotSelected)
                {
                    return;
                }
                foreach (var channel in SecChannels)
                {
                    if (_channelConnectionFeatures.IsMainStreamFormatSupported(channel, _mainStreamFormat))
                    {
                        channel.MainStreamSettings.StreamFormat = _mainStreamFormat;
                    }
                }
            }
        }

        public VideoStreamFormats AltStreamFormat
        {
            get { return _altStreamFormat; }
            set
            {
                _altStreamFormat = value;
                if (_altStreamFormat == VideoStreamFormats.NotSelected)
                {
                    return;
                }
                foreach (var channel in SecChannels)
                {
                    var isNewStreamFormatSupportedForCamera = _channelConnectionFeatures.IsAltStreamFormatSupported(channel, _altStreamFormat);
                    var useAlternativeStreamIsActive = channel.UseAlternativeStream;
                    // Both checks must pass: a channel that supports the format but has its
                    // alternative stream switched off keeps its old alternative format.
                    if (isNewStreamFormatSupportedForCamera && useAlternativeStreamIsActive)
                    {
                        channel.AlternativeStreamSettings.StreamFormat = _altStreamFormat;
                    }
                }
            }
        }

        public bool? IsNarrow
        {
            get { return _isNarrow; }
            set
            {
                _isNarrow = value;
                if (_isNarrow == null)
                {
                    return;
                }
                foreach (var channel in SecChannels)
                {
                    channel.IsNarrow = _isNarrow.Value;
                }
            }
        }

        public bool? IsProxyActive
        {
            get { return _isProxyActive; }
            set
            {
                _isProxyActive = value;
                if (_isProxyActive == null)
                {
                    return;
                }
                foreach (var channel in SecChannels)
                {
                    // Turning proxy off skips doorphone channels, which keep their current proxy
                    // state; turning it on enables proxy on every channel, doorphones included.
                    if (!_isProxyActive.Value)
                    {
                        if (!channel.IsDoorphone)
                        {
                            channel.IsProxyEnabled = false;
                        }
                    }
                    else
                    {
                        channel.IsProxyEnabled = true;
                    }
                }
            }
        }

        public bool? IsUseAlternativeDecoder
        {
            get { return _isUseAlternativeDecoder; }
            set
            {
                _isUseAlternativeDecoder = value;
                if (_isUseAlternativeDecoder == null)
                {
                    return;
                }
                foreach (var channel in SecChannels)
                {
                    if (!_isUseAlternativeDecoder.Value)
                    {
                        channel.IsUseAlternativeDecoder = false;
                    }
                    else
                    {
                        channel.IsUseAlternativeDecoder = true;
                    }
                }
                // Keeps the alternative decoder and DXVA mutually exclusive. Setting this to true
                // runs IsUseDXVA = false, which clears DXVA on each channel; that setter's own
                // check only reacts to true, so the calls do not bounce back and forth.
                if (IsUseAlternativeDecoder == true)
                {
                    IsUseDXVA = false;
                }
            }
        }

        public bool? IsUseDXVA
        {
            get { return _isUseDXVA; }
            set
            {
                _isUseDXVA = value;
                if (_isUseDXVA == null)
                {
                    return;
                }
                foreach (var channel in SecChannels)
                {
                    if (!_isUseDXVA.Value)
                    {
                        channel.IsUseDXVA = false;
                    }
                    else
                    {
                        channel.IsUseDXVA = true;
                    }
                }
                // Mirror of the rule in IsUseAlternativeDecoder: choosing DXVA clears the
                // alternative decoder on the group and on each channel.
                if (IsUseDXVA == true)
                {
                    IsUseAlternativeDecoder = false;
                }
            }
        }

        /// <summary>
        /// Call after the user edits login or password; the setters alone do not touch the
        /// channels.
        /// </summary>
        public void ApplyTextSettings()
        {
            ApplyLogin();
            ApplyPassword();
        }

        public int GetCountOfChannelsWithSelectedMainStreamFormat(VideoStreamFormats selectedStreamFormat)
        {
            return SecChannels.Count(channel => channel.MainStreamSettings.StreamFormat == selectedStreamFormat);
        }

        public int GetCountOfChannelsWithSelectedAltStreamFormat(VideoStreamFormats selectedStreamFormat)
        {
            // Counts only channels with the alternative stream in use, matching the condition the
            // AltStreamFormat setter applies.
            return SecChannels.Count(channel => channel.AlternativeStreamSettings.StreamFormat == selectedStreamFormat && channel.UseAlternativeStream);
        }

        public int GetCountOfChannelsWithAltStreamIsActive()
        {
            return SecChannels.Count(channel => channel.UseAlternativeStream);
        }

        public int GetCountOfChannelsWithProxyIsActive()
        {
            return SecChannels.Count(channel => channel.IsProxyEnabled);
        }

        public int GetCountOfChannelsWithAltDecoderIsActive()
        {
            return SecChannels.Count(channel => channel.IsUseAlternativeDecoder == true);
        }

        public int GetCountOfChannelsWithDxvaIsActive()
        {
            return SecChannels.Count(channel => channel.IsUseDXVA == true);
        }

        public ConnectionParameters ExtractConnectionParameters()
        {
            throw new NotImplementedException();
        }

        public SubStreamParameters[] ExtractSubStreamParameters()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A null or empty login is skipped, so a blank field never wipes the credentials already
        /// stored on each channel; ApplyPassword follows the same rule.
        /// </summary>
        private void ApplyLogin()
        {
            if (string.IsNullOrEmpty(_login))
            {
                return;
            }
            foreach (var channel in SecChannels)
            {
                channel.Login = _login;
            }
        }

        private void ApplyPassword()
        {
            if (string.IsNullOrEmpty(_password))
            {
                return;
            }
            foreach (var channel in SecChannels)
            {
                channel.Password = _password;
            }
        }
    }
}
