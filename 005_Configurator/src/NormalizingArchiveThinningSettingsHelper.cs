/*
 * Keeps the archive thinning inputs consistent after the user edits one of them. The FPS method
 * parses both layer editors' text and, when the second layer's rate exceeds the first, copies the
 * edited editor's rate into the other one. The depth method picks a rule by whether the first
 * thinning layer is enabled: without it, only the minimum and maximum depth are kept in order;
 * with it, the minimum and both layer depths are. The sender argument decides which editor's value
 * wins.
 */
using System;
using System.Globalization;
using Gardalor.GUI;

namespace Configurator
{
     public static class NormalizingArchiveThinningSettingsHelper 
    {
        public static void NormalizeArchiveThinningFpsSettings(
            object sender,
            ArchiveThinningLayerSettingsEditor firstEditor,
            ArchiveThinningLayerSettingsEditor secondEditor)
        {
            double firstLayerFps = AdjustFpsProperty(firstEditor);
            double secondLayerFps = AdjustFpsProperty(secondEditor);
            var miniSender = firstEditor;
            var otherEditor = secondEditor;
            // Sender is compared by Equals against the first editor; any other sender is treated
            // as the second one.
            if (!sender.Equals(firstEditor))
            {
                miniSender = secondEditor;
                otherEditor = firstEditor;
            }
            // Example: first 10, second 25; if the first was edited the second text becomes "10",
            // and if the second was edited the first becomes "25".
            if (secondLayerFps > firstLayerFps)
            {
                // The written value uses the invariant culture, so it contains a dot. The next
                // parse reads it with the invariant culture as well.
                otherEditor.FpsText.Text = AdjustFpsProperty(miniSender).ToString(CultureInfo.InvariantCulture);
            }
        }       

        private static double AdjustFpsProperty(ArchiveThinningLayerSettingsEditor settingsEditor)
        {
            double layerFps;
            // Commas are turned into dots before parsing with the invariant culture. Text that
            // cannot be parsed becomes 0.001 rather than failing.
            if (!Double.TryParse(settingsEditor.FpsText.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out layerFps))
            {
                layerFps = 0.001;
            }
            return layerFps;
        }

        public static void NormalizeArchiveThinningDeepnessSettings(
            object sender, 
            TabCameras.TabArchive.DayAndHourSetter minDeepnessEditor,
            TabCameras.TabArchive.DayAndHourSetter maxDeepnessEditor,
            ArchiveThinningLayerSettingsEditor firstLayerEditor,
            ArchiveThinningLayerSettingsEditor secondLayerEditor)
        {
            if (sender == null)
            {
                return;
            }
            // Only the first layer's checkbox selects the rule; a null checkbox state counts as
            // unchecked.
            bool isFirstLayerEnabled = firstLayerEditor.CheckBoxLayerEnabled.IsChecked.GetValueOrDefault();
            bool isSecondLayerEnabled = secondLayerEditor.CheckBoxLayerEnabled.IsChecked.GetValueOrDefault();
            if (!isFirstLayerEnabled)
            {
                NormalizeArcheveDeepnessWithoutThining(sender, minDeepnessEditor, maxDeepnessEditor);
                return;
            }
            NormalizeArcheveDeepnessWithThining(sender, minDeepnessEditor, firstLayerEditor, secondLayerEditor);
        }

        private static void NormalizeArcheveDeepnessWithThining(
            object sender,
            TabCameras.TabArchive.DayAndHourSetter minDeepnessEditor,
            ArchiveThinningLayerSettingsEditor firstLayerEditor, ArchiveThinningLayerSettingsEditor secondLayerEditor)
        {
            // Keeps minimum, first layer and second layer in non-decreasing order by moving the
            // other values, never the sender's; for example, min 3, first 5, second 7 with the
            // first set to 9 gives second 9 while min stays 3.
            if (sender.Equals(minDeepnessEditor))
            {
                firstLayerEditor.DeepnessEditor.Current = Math.Max(firstLayerEditor.DeepnessEditor.Current, minDeepnessEditor.Current);
                secondLayerEditor.DeepnessEditor.Current = Math.Max(secondLayerEditor.DeepnessEditor.Current, minDeepnessEditor.Current);
            }
            if (sender.Equals(firstLayerEditor))
            {
                minDeepnessEditor.Current = Math.Min(minDeepnessEditor.Current, firstLayerEditor.DeepnessEditor.Current);
                secondLayerEditor.DeepnessEditor.Current = Math.Max(firstLayerEditor.DeepnessEditor.Current, secondLayerEditor.DeepnessEditor.Current);
            }
            if (sender.Equals(secondLayerEditor))
            {
                minDeepnessEditor.Current = Math.Min(minDeepnessEditor.Current, secondLayerEditor.DeepnessEditor.Current);
                firstLayerEditor.DeepnessEditor.Current = Math.Min(firstLayerEditor.DeepnessEditor.Current, secondLayerEditor.DeepnessEditor.Current);
            }
        }

        private static void NormalizeArcheveDeepnessWithoutThining(object sender, TabCameras.TabArchive.DayAndHourSetter minDeepnessEditor, TabCameras.TabArchive.DayAndHourSetter maxDeepnessEditor)
        {
            // Example: min 4, max 2; if min was edited, max rises to 4, and any other sender
            // lowers min to 2.
            if (sender.Equals(minDeepnessEditor))
            {
                maxDeepnessEditor.Current = Math.Max(maxDeepnessEditor.Current, minDeepnessEditor.Current);
                return;
            }
            minDeepnessEditor.Current = Math.Min(maxDeepnessEditor.Current, minDeepnessEditor.Current);
        }

        /// <summary>
        /// True when the value is within 0.01 of -1.
        /// </summary>
        private static bool IsDependencyPropertyInitialValue(double dependencyPropValue)
        {
            return Math.Abs(dependencyPropValue - -1) < 0.01;
        }

        /// <summary>
        /// Returns the smaller of the two values, for example (5, 3) gives 3.
        /// </summary>
        public static double CutByBoundIfLess(double cuttingValue, double bound)
        {
            return bound > cuttingValue ? cuttingValue : bound;
        }

        /// <summary>
        /// Returns the larger of the two values, for example (5, 3) gives 5.
        /// </summary>
        public static double CutByBoundIfMore(double cuttingValue, double bound)
        {
            return bound < cuttingValue ? cuttingValue : bound;
        }
    }
}
