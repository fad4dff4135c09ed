/*
 * Draws date or time labels along a TickBar track. OnRender finds the nearest visual ancestor of
 * type DateAxisProvider and reads its Dates strings. It works out the tick count, the pixel
 * spacing between ticks and how many ticks to skip so labels sit about 75 pixels apart, then
 * passes these to Render. The mode depends on the span between the first two dates: under one day
 * gives time-of-day labels, otherwise dd.MM.yy. Render draws one label at x = 0 for one hour or
 * one day before the first date, then a label at each tick the skip count lets through.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using GUISDK.Helpers;
using GUISDK.Themes;

/// <summary>
/// DateTickBar.
/// </summary>
public class DateTickBar : TickBar
{
    /// <summary>
    /// Константа для расчета горизонтальной позиции, совпадающей с интервалом и с шириной одной метки
    /// </summary>
    private const int TICK_BORDER_WIDTH = 75;

    /// <summary>
    /// Перегруженный метод для начала отрисовки TimeLine
    /// </summary>
    /// <param name="dc">Контекст рисования</param>
    protected override void OnRender(DrawingContext dc)
    {
        // If the control has no DateAxisProvider above it in the visual tree, nothing is drawn.
        DateAxisProvider heatMapRngExcData = AncestorHelper.FindVisualParent<DateAxisProvider>(this);
        if (heatMapRngExcData == null)
        {
            return;
        }

        List<string> parameterStrings = heatMapRngExcData.Dates;
        // Both the first and second entries are read below, so fewer than two dates draws nothing.
        if (parameterStrings.Count == 0 || parameterStrings.Count == 1)
        {
            return;
        }

        string strStartDT = parameterStrings[0];
        string strFinishDT = parameterStrings[1];

        System.DateTime startDT;
        // A string that fails to parse leaves the value at DateTime.MinValue, so two unparsable
        // dates give a span of zero and select time mode.
        System.DateTime.TryParse(strStartDT, out startDT);

        System.DateTime finishDT;
        System.DateTime.TryParse(strFinishDT, out finishDT);

        // Tick spacing is computed over ActualWidth minus 20, while the label count below uses the
        // full ActualWidth.
        Size actualSize = new Size(this.ActualWidth - 20, this.ActualHeight);

        // Example: Minimum 0, Maximum 23 and TickFrequency 1 give 24 ticks. With ActualWidth 500,
        // the spacing is 480 * 1 / 24 = 20 pixels.
        int numberOfTicks = (int)((this.Maximum - this.Minimum) / this.TickFrequency) + 1;
        double horizontalTickSpacing = actualSize.Width * this.TickFrequency / numberOfTicks;

        /// 75 – преимущественное расстояние между подписями
        int propSignsNumber = (int)(this.ActualWidth / 75);

        /// Отбрасывание дробной части
        int spacingSignsNumber = propSignsNumber > 0 ? (numberOfTicks / propSignsNumber) - 1 : 0;
        // Example: ActualWidth 500 fits 500 / 75 = 6 labels, and 24 / 6 - 1 = 3 ticks are skipped
        // between labels. If 6 labels fit but there are only 4 ticks, the result is -1, which is
        // clamped to 0 so every tick gets a label.
        if (spacingSignsNumber <= 0)
        {
            spacingSignsNumber = 0;
        }

        bool timeLineMode = ((finishDT - startDT).TotalDays < 1);

        Render(dc, parameterStrings, numberOfTicks, horizontalTickSpacing, spacingSignsNumber, timeLineMode);
    }

    /// <summary>
    /// Рисование TimeLine
    /// </summary>
    /// <param name="dc">Контекст рисования</param>
    /// <param name="parameterStrings">Стоки с параметрами TimeLine</param>
    /// <param name="numberOfTicks">Количество подписей TimeLine</param>
    /// <param name="horizontalTickSpacing">Горищонтальный интервал между подписями</param>
    /// <param name="spacingSignsNumber">Количество подписей, после которых нужно рисовать следующую</param>
    /// <param name="isMaskTimeModes">Признак режима TimeLine.
    /// False - DateLine mode: interval of one day or more
    /// True - TimeLine mode: interval under one day</param>
    private void Render(DrawingContext dc, List<string> parameterStrings, int numberOfTicks, double horizontalTickSpacing, int spacingSignsNumber, bool isMaskTimeModes)
    {
        // Counts the ticks skipped since the last drawn label.
        int curShortLineNumber = 0;

        /// Для первой подписи
        System.DateTime startSignDateTime;
        // The extra leading label is shifted back one step from the first date, one hour in time
        // mode or one day in date mode.
        System.DateTime.TryParse(parameterStrings[0], out startSignDateTime);

        FormattedText startSignText;
        if (isMaskTimeModes)
        {
            startSignDateTime = startSignDateTime.AddHours(-1);
            // ToShortTimeString formats with the thread's current culture; the en-us culture given
            // to FormattedText does not change the label string.
            startSignText = new FormattedText(startSignDateTime.ToShortTimeString(), CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(StyleDictionary.RegularFontFamily.ToString()), 12, StyleDictionary.DarkGrayBrush);
        }
        else
        {
            startSignDateTime = startSignDateTime.AddDays(-1);
            startSignText = new FormattedText(startSignDateTime.ToString("dd.MM.yy"), CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(StyleDictionary.RegularFontFamily.ToString()), 12, StyleDictionary.DarkGrayBrush);
        }

        dc.DrawText(startSignText, new Point(0, 0));

        /// Для всех остальных подписей
        for (int i = 1; i <= numberOfTicks; i++)
        {
            if (spacingSignsNumber > 0)
            {
                // Example with spacingSignsNumber 3: ticks 1 to 3 only raise the counter, tick 4
                // resets it and is drawn, then tick 8 is drawn, and so on.
                if (curShortLineNumber < spacingSignsNumber)
                {
                    curShortLineNumber++;
                    continue;
                }
                else
                {
                    curShortLineNumber = 0;
                }
            }

            // Maps a tick to a Dates entry. With Minimum 0 and TickFrequency 1, tick 4 reads
            // Dates[3] and tick 24 reads Dates[23].
            int index = System.Convert.ToInt32(Minimum + (TickFrequency * i) - 1);
            System.DateTime curDateTime;
            System.DateTime.TryParse(parameterStrings[index], out curDateTime);

            FormattedText formattedText;
            if (isMaskTimeModes)
            {
                formattedText = new FormattedText(curDateTime.ToShortTimeString(), CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(StyleDictionary.RegularFontFamily.ToString()), 12, StyleDictionary.DarkGrayBrush);
            }
            else
            {
                formattedText = new FormattedText(curDateTime.ToString("dd.MM.yy"), CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(StyleDictionary.RegularFontFamily.ToString()), 12, StyleDictionary.DarkGrayBrush);
            }

            // The text's top-left corner goes at tick i times the spacing, so with 20-pixel
            // spacing tick 4 is drawn at x = 80.
            dc.DrawText(formattedText, new Point(horizontalTickSpacing * i, 0));
        }
    }
}
