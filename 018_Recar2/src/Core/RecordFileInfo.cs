/*
 * Immutable description of a found recording file: its name, camera number and covered time span,
 * with a ToString for display.
 */
#region Using Directives

using System;
using Recar2.Shared;

#endregion

namespace Recar2.Core
{
    /// <summary>
    /// Класс-обертка для найденного файла. Используется при поиске. 
    /// Структура: Recar_2_432_12-30-16_05.03.2015.avi &lt;camera&gt;_&lt;HH-mm-ss&gt;_&lt;dd.MM.yyyy&gt;.avi
    /// </summary>
    internal class RecordFileinfo
    {
        /// <summary>Создать по fileInfo</summary>
        public RecordFileinfo(string fname, DateTime start, DateTime end, int camera)
        {
            Fname = fname;
            Start = start;
            End = end;
            Camera = camera;
        }

        public string Fname { get; }

        public int Camera { get; }

        public DateTime Start { get; }

        public DateTime End { get; }

        public override string ToString()
        {
            // When start and end are equal only the start is printed; otherwise both ends are
            // printed, each in the HH-mm-ss dd.MM.yyyy format.
            if (End != Start)
                return $"Кам {Camera} c {Start:HH-mm-ss dd.MM.yyyy} по {End:HH-mm-ss dd.MM.yyyy}";
            return $"Кам {Camera} c {Start:HH-mm-ss dd.MM.yyyy}";
        }
    }
}
