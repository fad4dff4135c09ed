/*
 * Holds a multi-value converter that reports whether two bound values are equal as
 * case-insensitive strings, and the code-behind of the channel analysis settings control, which
 * only loads its markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Localization;
using Color = System.Windows.Media.Color;
using Line = System.Windows.Shapes.Line;
using MessageBox = System.Windows.MessageBox;

namespace Configurator.TabCameras.TabAnalyze
{
    internal class StringEqualityToBoolConverter : System.Windows.Data.IMultiValueConverter
    {
        #region Converter

        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Both values are turned into strings and lowered with the invariant culture, so
            // "Motion" and "MOTION" give true. A null in either slot throws on ToString.
            string lowerString = values[0].ToString().ToLowerInvariant();
            if (values[1].ToString().ToLowerInvariant() == lowerString)
                return true;
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The converter works one way only; the target can never write back.
            throw new NotSupportedException();
        }

        #endregion
    }

    public partial class ChannelAnalyzeSettings : UserControl
    {
        public ChannelAnalyzeSettings()
        {
            InitializeComponent();
        }
    }
}
