/*
 * Record of one detected abandoned object: its bounding rectangle, its start time in ticks and its
 * identifiers. Both constructors leave ReferenceId, Label and State at their defaults, so callers
 * set them afterwards.
 */
using Gardalor;
using System;
using System.Windows;

public class AbandonedObjectRecord
{
    private Rect _rect; //координаты

    public long Ticks; //начало появления
    public Guid AbandonedId; //Id хозяйничающего
    public Guid ReferenceId; //Id вероятного хозяина
    public string Label; //имя
    public AbandonedObject.Common.AbanState State; //Статус

    public Rect Rect
    {
        get
        {
            return _rect;
        }
        // The private setter means only the constructors assign the rectangle.
        private set
        {
            _rect = value;
        }
    }
    /// <summary>
    /// Rect widens the integer coordinates to double and then forwards to the Rect constructor.
    /// </summary>
    public AbandonedObjectRecord(int x, int y, int width, int height, long startTime, Guid abandonedId)
        : this(new Rect(x, y, width, height), startTime, abandonedId)
    { }

    public AbandonedObjectRecord(Rect rect, long startTime, Guid abandonedId)
    {
        Rect = rect;
        Ticks = startTime;
        AbandonedId = abandonedId;
    }

    /// <summary>
    /// Reads Ticks as DateTime ticks with Kind unspecified. A negative or too-large value makes
    /// this throw.
    /// </summary>
    public DateTime ToDateTime()
    {
        return new DateTime(this.Ticks);
    }

}
