/*
 * Holds the editing state of one camera channel: a baseline SecChannel set by Reset, flags for
 * whether the main and alternative streams were tested, stream sizes and flags for showing a
 * warning. IsModified compares a current SecChannel with that baseline field by field and returns
 * true at the first difference it finds, so the order of checks only affects which check exits
 * first. Call Reset before IsModified, because with no baseline, and again after Dispose, every
 * check reports a change.
 */
using System;
using System.Collections.Generic;
using Gardalor.Common;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

namespace Configurator
{
    public class SecChannelState : IDisposable
    {
        #region Private fields

        /// <summary>
        /// Baseline for IsModified; Reset sets it and Dispose clears it, and while it is null
        /// IsModified returns true.
        /// </summary>
        private SecChannel _initialChDef;
        /// <summary>
        /// The test and warning flags are cleared together by Reset, so a new baseline starts with
        /// nothing tested and no warning shown.
        /// </summary>
        private bool _isTestedMain;
        private bool _isTestedAlternative;
        private bool _isShowedWarning;

        #endregion

        #region Properties

        /// <summary>
        /// <value>Признак того, что альтернативное разрешение больше основного.</value>
        /// </summary>
        public bool IsAltResolutionBiggerThanMain { get; set; }
        /// <summary>
        /// <value>Не показываем MessageBox при событии DevicesGridControl.CellIsActivated,
        /// до тех пор, пока <see cref="IsAltResolutionBiggerThanMainShowed"/> равно false.</value>
        /// </summary>
        public bool IsAltResolutionBiggerThanMainCanShow { get; set; }
        /// <summary>
        /// <value>Флаг, который хранит информацию если для текущей камеры было уже показано
        /// именно это сообщение.</value>
        /// </summary>
        public bool IsAltResolutionBiggerThanMainShowed { get; set; }

        /// <summary>
        /// Replaces the baseline with the result of DeepCopyHelper.DeepCopy on the given channel
        /// and clears the test and warning flags.
        /// </summary>
        public void Reset(SecChannel initialChDef)
        {
            _initialChDef = DeepCopyHelper.DeepCopy(initialChDef);

            _isTestedMain = false;
            _isTestedAlternative = false;
            _isShowedWarning = false;
            // Of the public auto-properties only this one is cleared;
            // IsAltResolutionBiggerThanMainCanShow, IsAltResolutionBiggerThanMainShowed and the
            // stream widths and heights keep their values across Reset.
            IsAltResolutionBiggerThanMain = false;
        }

        public bool IsTestedMain
        {
            get { return _isTestedMain; }
            set { _isTestedMain = value; }
        }

        /// <summary>
        /// Callers write and read these sizes; no member of this class uses them.
        /// </summary>
        public int MainStreamWidth { get; set; }
        public int MainStreamHeight { get; set; }

        public bool IsTestedAlternative
        {
            get { return _isTestedAlternative; }
            set { _isTestedAlternative = value; }
        }

        public int AlternativeStreamWidth { get; set; }
        public int AlternativeStreamHeight { get; set; }

        public bool IsShowedWarning
        {
            get { return _isShowedWarning; }
            set { _isShowedWarning = value; }
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Содержит ли <param name="currentChDef">текущее состояние объекта настроек камеры</param>
        /// изменения, сделанные до открытия окна <see cref="AddEditDevWindow"/>
        /// </summary>
        public bool IsModified(SecChannel currentChDef)
        {
            // With no baseline or no current object there is nothing to compare, so the channel
            // counts as modified.
            if (_initialChDef == null || currentChDef == null)
            {
                return true;
            }

            // The address is compared without regard to case, so "CAM.local" and "cam.local" count
            // as equal, while null against "" gives a nonzero result and counts as a change.
            if (string.Compare(_initialChDef.Ip, currentChDef.Ip, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                return true;
            }

            // Login differences are ignored when both values are null or empty, so null against ""
            // is not a change, but null against "admin" is.
            if (string.Compare(_initialChDef.Login, currentChDef.Login, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                if (!string.IsNullOrEmpty(_initialChDef.Login)
                    || !string.IsNullOrEmpty(currentChDef.Login))
                {
                    return true;
                }
            }

            // Password uses the same rule as Login and also ignores case, so "Secret" and "secret"
            // count as unchanged.
            if (string.Compare(_initialChDef.Password, currentChDef.Password, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                if (!string.IsNullOrEmpty(_initialChDef.Password)
                    || !string.IsNullOrEmpty(currentChDef.Password))
                {
                    return true;
                }
            }

            if (_initialChDef.ChannelNum != currentChDef.ChannelNum)
            {
                return true;
            }

            if (_initialChDef.DevModelName != currentChDef.DevModelName)
            {
                return true;
            }

            if (_initialChDef.DevTypeId != currentChDef.DevTypeId)
            {
                return true;
            }

            if (_initialChDef.IsIOProcessingOn != currentChDef.IsIOProcessingOn)
            {
                return true;
            }

            if (_initialChDef.IsMultiChannelServer != currentChDef.IsMultiChannelServer)
            {
                return true;
            }

            if (_initialChDef.IsProxyEnabled != currentChDef.IsProxyEnabled)
            {
                return true;
            }

            if (_initialChDef.IsPTZ != currentChDef.IsPTZ)
            {
                return true;
            }

            if (_initialChDef.IsSoundOn != currentChDef.IsSoundOn)
            {
                return true;
            }

            if (_initialChDef.IsTransmitSoundOn != currentChDef.IsTransmitSoundOn)
            {
                return true;
            }

            if (_initialChDef.UseAlternativeStream != currentChDef.UseAlternativeStream)
            {
                return true;
            }

            if (_initialChDef.IsNarrow != currentChDef.IsNarrow)
            {
                return true;
            }

            // Only a change from disabled to enabled counts here; a channel that goes from enabled
            // to disabled is not reported by this check.
            if (_initialChDef.IsDisabled && !currentChDef.IsDisabled)
            {
                return true;
            }

            if (_initialChDef.IsUseDeviceArchive != currentChDef.IsUseDeviceArchive)
            {
                return true;
            }

            if (_initialChDef.IsOnlyRegistratorChannel != currentChDef.IsOnlyRegistratorChannel)
            {
                return true;
            }

            {
                // Both the value and its presence are compared, so null against false is a change:
                // GetValueOrDefault gives false for both, but HasValue differs. Null against null
                // is not a change.
                bool? isInitUseDXVA = _initialChDef.IsUseDXVA, isCurUseDXVA = currentChDef.IsUseDXVA;
                if (isInitUseDXVA.GetValueOrDefault() != isCurUseDXVA.GetValueOrDefault()
                    || isInitUseDXVA.HasValue != isCurUseDXVA.HasValue)
                {
                    return true;
                }

                bool? isInitUseAltDecoder = _initialChDef.IsUseAlternativeDecoder, isCurUseAltDecoder = currentChDef.IsUseAlternativeDecoder;
                if (isInitUseAltDecoder.GetValueOrDefault() != isCurUseAltDecoder.GetValueOrDefault()
                    || isInitUseAltDecoder.HasValue != isCurUseAltDecoder.HasValue)
                {
                    return true;
                }
            }

            if (_initialChDef.UseDeinterlacing != currentChDef.UseDeinterlacing)
            {
                return true;
            }

            if (_initialChDef.IsCamMDEnabled != currentChDef.IsCamMDEnabled)
            {
                return true;
            }

            if (_initialChDef.IsTransmitSoundOn != currentChDef.IsTransmitSoundOn)
            {
                return true;
            }

            // The main stream settings are always compared.
            var subStreamsList = new List<Tuple<SubStreamParameters, SubStreamParameters>>
            {
                new Tuple<SubStreamParameters, SubStreamParameters>(_initialChDef.MainStreamSettings,
                    currentChDef.MainStreamSettings)
            };
            // The alternative stream is added only when the current channel uses it; the earlier
            // UseAlternativeStream check has already returned on any mismatch, so both sides agree
            // on this flag here.
            if (currentChDef.UseAlternativeStream)
            {
                subStreamsList.Add(new Tuple<SubStreamParameters, SubStreamParameters>(
                    _initialChDef.AlternativeStreamSettings, currentChDef.AlternativeStreamSettings));
            }
            foreach (var item in subStreamsList)
            {
                // Extra stream parameters follow the same rule as Login: a difference in case
                // only, or null against "", does not count.
                if (AreStringsNotEqualsAndNotEmpty(item.Item1.AdditionalParams, item.Item2.AdditionalParams))
                {
                    return true;
                }

                if (item.Item1.CompressionLevel != item.Item2.CompressionLevel)
                {
                    return true;
                }

                // The range is compared only when both sides have one, so a range that is added or
                // removed does not count as a change by itself.
                if (item.Item1.CompressionRange != null && item.Item2.CompressionRange != null)
                {
                    if (item.Item1.CompressionRange.MinValue != item.Item2.CompressionRange.MinValue
                        || item.Item1.CompressionRange.MaxValue != item.Item2.CompressionRange.MaxValue)
                    {
                        return true;
                    }
                }

                if (item.Item1.IsUsingCamCompressionSetting != item.Item2.IsUsingCamCompressionSetting)
                {
                    return true;
                }

                if (item.Item1.IsUsingCamFrameRateSetting != item.Item2.IsUsingCamFrameRateSetting)
                {
                    return true;
                }

                if (item.Item1.IsUsingCamResolutionSetting != item.Item2.IsUsingCamResolutionSetting)
                {
                    return true;
                }

                if (item.Item1.IsUsingCamProfileSetting != item.Item2.IsUsingCamProfileSetting)
                {
                    return true;
                }

                if (item.Item1.LiveFrameRate != item.Item2.LiveFrameRate)
                {
                    return true;
                }

                if (item.Item1.StreamFormat != item.Item2.StreamFormat)
                {
                    return true;
                }

                // Resolution equality is whatever the resolution type's Equals defines.
                if (!item.Item1.VideoResolution.Equals(item.Item2.VideoResolution))
                {
                    return true;
                }
            }

            // Reached only when every check above has passed, meaning the current settings match
            // the baseline.
            return false;
        }

        /// <summary>
        /// Returns true only if the strings compare as unequal and at least one is non-empty.
        /// Examples with the default ignoreCase of true: "abc" against "ABC" gives false, null
        /// against "" gives false, and "" against "x" gives true. The comparison uses
        /// string.Compare with the current culture.
        /// </summary>
        public static bool AreStringsNotEqualsAndNotEmpty(string str1, string str2, bool ignoreCase = true)
        {
            return string.Compare(str1, str2, ignoreCase) != 0 &&
                   (!string.IsNullOrEmpty(str1) || !string.IsNullOrEmpty(str2));
        }

        public void Dispose()
        {
            // Only the baseline is dropped; the flags and sizes stay readable, and IsModified
            // returns true until Reset is called again.
            _initialChDef = null;
        }

        #endregion
    }
}
