/*
 * Keeps the settings of the two archive thinning layers consistent with each other after one
 * editor changes. The FPS routine parses both layers' rate text. When the second layer's rate is
 * higher than the first, it copies the changed editor's rate into the other editor. The deepness
 * routine clamps storage times so that minimum ≤ first layer ≤ second layer while the first layer
 * is enabled, and minimum ≤ maximum otherwise. The editor that raised the change keeps its value
 * and the others are moved to fit it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace Configurator.TabCameras.TabArchive
{
    internal static class NormalizingArchiveThinningSettingsHelper
    {
        /// <summary>
        /// Normalizes FPS settings for 2 Archive thishnings layers.
        /// </summary>
        /// <param name="sender">Changed FPS settings editor.</param>
        /// <param name="firstEditor">The first FPS settings editor.</param>
        /// <param name="secondEditor">The second FPS settings editor.</param>
        public static void NormalizeArchiveThinningFpsSettings(
            object sender,
            ArchiveThinningLayerSettingsEditor firstEditor,
            ArchiveThinningLayerSettingsEditor secondEditor)
        {
            var firstLayerFps = AdjustFpsProperty(firstEditor);
            var secondLayerFps = AdjustFpsProperty(secondEditor);
            
            // Any sender other than the first editor, including one that matches neither editor,
            // is treated as the second editor.
            ArchiveThinningLayerSettingsEditor eventInitiator, property1;
            if (sender.Equals(firstEditor))
            {
                eventInitiator = firstEditor;
                property1 = secondEditor;
            }
            else
            {
                eventInitiator = secondEditor;
                property1 = firstEditor;
            }
            // The rule kept is that the second layer's FPS must not exceed the first's. E.g. first
            // 10, second edited to 15: the first becomes 15. First edited to 5 while the second is
            // 10: the second becomes 5. Equal rates leave both unchanged.
            if (secondLayerFps > firstLayerFps)
            {
                // The initiator's text is parsed again here. So unparseable input is written back
                // as 0.001, and a comma decimal comes back with a dot.
                property1.FpsText.Text = AdjustFpsProperty(eventInitiator).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Normalizes archive deepness for 2 Archive thishnings layers.
        /// </summary>
        /// <param name="sender">Changed deepness.</param>
        /// <param name="minDeepnessEditor">Min archive storing time.</param>
        /// <param name="maxDeepnessEditor">Max archive storing time (without thining).</param>
        /// <param name="firstLayerEditor">Deepness editor for the first layer.</param>
        /// <param name="secondLayerEditor">Deepness editor for the second layer.</param>
        public static void NormalizeArchiveThinningDeepnessSettings(
            object sender,
            DayAndHourSetter minDeepnessEditor,
            DayAndHourSetter maxDeepnessEditor,
            ArchiveThinningLayerSettingsEditor firstLayerEditor,
            ArchiveThinningLayerSettingsEditor secondLayerEditor)
        {
            if (sender == null)
            {
                return;
            }
            // A first-layer checkbox that is null or unchecked counts as thinning off, so only the
            // minimum and maximum storage times are reconciled.
            if (firstLayerEditor.CheckBoxLayerEnabled.IsChecked != true)
            {
                NormalizeArcheveDeepnessWithoutThining(
                    sender,
                    minDeepnessEditor,
                    maxDeepnessEditor);
                return;
            }
            NormalizeArcheveDeepnessWithThining(
                sender,
                minDeepnessEditor,
                firstLayerEditor,
                secondLayerEditor);
        }

        private static void NormalizeArcheveDeepnessWithThining(
            Object sender,
            DayAndHourSetter minDeepnessEditor,
            ArchiveThinningLayerSettingsEditor firstLayerEditor,
            ArchiveThinningLayerSettingsEditor secondLayerEditor)
        {
            // These checks compare the sender with the layer editors themselves, not with their
            // DeepnessEditor children. A sender that matches none of them changes nothing.
            if (sender.Equals(minDeepnessEditor))
            {
                // E.g. minimum raised to 5 with layers at 3 and 8: the first layer becomes 5 and
                // the second stays 8.
                firstLayerEditor.DeepnessEditor.Current = Math.Max(firstLayerEditor.DeepnessEditor.Current, minDeepnessEditor.Current);
                secondLayerEditor.DeepnessEditor.Current = Math.Max(secondLayerEditor.DeepnessEditor.Current, minDeepnessEditor.Current);
            }
            if (sender.Equals(firstLayerEditor))
            {
                minDeepnessEditor.Current = Math.Min(minDeepnessEditor.Current, firstLayerEditor.DeepnessEditor.Current);
                // Editing the first layer pulls the minimum down to it and pushes the second layer
                // up to it, so the first layer's new value sits between them.
                secondLayerEditor.DeepnessEditor.Current = Math.Max(firstLayerEditor.DeepnessEditor.Current, secondLayerEditor.DeepnessEditor.Current);
            }
            if (sender.Equals(secondLayerEditor))
            {
                minDeepnessEditor.Current = Math.Min(minDeepnessEditor.Current, secondLayerEditor.DeepnessEditor.Current);
                firstLayerEditor.DeepnessEditor.Current = Math.Min(firstLayerEditor.DeepnessEditor.Current, secondLayerEditor.DeepnessEditor.Current);
            }
        }

        private static void NormalizeArcheveDeepnessWithoutThining(Object sender, DayAndHourSetter minDeepnessEditor, DayAndHourSetter maxDeepnessEditor)
        {
            if (sender.Equals(minDeepnessEditor))
            {
                // Raising the minimum above the maximum drags the maximum up: min 10 with max 7
                // gives max 10.
                maxDeepnessEditor.Current = Math.Max(maxDeepnessEditor.Current, minDeepnessEditor.Current);
                return;
            }
            // Any sender other than the minimum editor, such as the maximum, pulls the minimum
            // down to it: max 4 with min 6 gives min 4.
            minDeepnessEditor.Current = Math.Min(maxDeepnessEditor.Current, minDeepnessEditor.Current);
        }

        private static double AdjustFpsProperty(ArchiveThinningLayerSettingsEditor settingsEditor)
        {
            double adjustedFps;
            // Commas become dots, so "2,5" parses as 2.5 under the invariant culture.
            // NumberStyles.Float accepts a sign, an exponent and surrounding spaces, but no
            // thousands separators.
            if (!double.TryParse(settingsEditor.FpsText.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out adjustedFps))
            {
                // Empty or unparseable text falls back to 0.001 instead of failing.
                adjustedFps = 0.001;
            }
            return adjustedFps;
        }
    }
}
