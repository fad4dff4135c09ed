/// <summary>
/// Holds a rectangular zone in normalized coordinates with an index, a selection flag and a
/// sensitivity. The parameterized constructor divides x values by the horizontal scale and y values
/// by the vertical scale: with scale 640, left 160 and right 480 give 0.25 and 0.75, and Width 0.5.
/// With isSize set, right and bottom are taken as the size, so Width is the normalized right
/// itself. A zero scale gives infinity or NaN, not an exception. The default constructor yields the
/// unit rectangle with sensitivity 50. Equals compares every property, and GetHashCode returns 1,
/// so equal zones always hash alike.
/// </summary>
public class DetectionZone
{
    public bool IsSelected { get; set; }
    public int Index { get; protected set; }
    public double Left { get; protected set; }
    public double Right { get; protected set; }
    public double Top { get; protected set; }
    public double Bottom { get; protected set; }
    public double Width { get; protected set; }
    public double Height { get; protected set; }
    public double VerticalScale { get; protected set; }
    public double HorizontalScale { get; protected set; }
    public double Sensitivity { get; protected set; }

    public DetectionZone()
    {
        Index = 0;
        IsSelected = false;
        Left = 0d;
        Top = 0d;
        Width = Right = 1d;
        Height = Bottom = 1d;
        Sensitivity = 50d;
    }

    public DetectionZone(int index, double left, double top, double right, double bottom, int horizontalScale, int verticalScale, int sensitivity = 50, bool isSize = false)
    {
        Index = index;
        IsSelected = false;
        HorizontalScale = horizontalScale;
        VerticalScale = verticalScale;
        Left = NormalizeX(left);
        Top = NormalizeY(top);
        Right = NormalizeX(right);
        Bottom = NormalizeY(bottom);
        Sensitivity = sensitivity;
        if (isSize)
        {
            Width = Right;
            Height = Bottom;
        }
        else
        {
            Width = Right - Left;
            Height = Bottom - Top;
        }
    }

    public double NormalizeX(double value)
    {
        return value / HorizontalScale;
    }

    public double NormalizeY(double value)
    {
        return value / VerticalScale;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        var other = obj as DetectionZone;
        return other != null && EqualsDetectionZone(other);
    }

    public override int GetHashCode()
    {
        return 1;
    }

    protected bool EqualsDetectionZone(DetectionZone other)
    {
        return IsSelected == other.IsSelected
               && Index == other.Index
               && Left.Equals(other.Left)
               && Right.Equals(other.Right)
               && Top.Equals(other.Top)
               && Bottom.Equals(other.Bottom)
               && Width.Equals(other.Width)
               && Height.Equals(other.Height)
               && VerticalScale.Equals(other.VerticalScale)
               && HorizontalScale.Equals(other.HorizontalScale)
               && Sensitivity.Equals(other.Sensitivity);
    }
}
