/*
 * Declares plain value types whose field order is fixed by sequential layout packed to at most 8
 * bytes, so each type's memory shape follows declaration order and can be read through the
 * pointers several of them carry. Types nest one another by value, for instance IndexedEntry
 * inside WeightedItem and ValueRef, and PixelBuffer inside many records, so changing an inner type
 * shifts the offsets of every record that embeds it. None has methods or constructors: callers
 * fill every field, and nothing here allocates, copies or frees the memory behind a pointer field.
 * Flags only groups int constants, and PointTime carries no layout attribute.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using Analysis.Bricks;

#region cv structures

/// <summary>
/// Begins with the same CoreRef then PixelBuffer pair as IntRange, TypedPair and PairRef, so all
/// four share offsets up to the end of Body.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct ExtendedRecord
{
    public CoreRef Inner;
    public PixelBuffer Body;
    public ShortPoint Tag;
    public ShortPair Mode;
    public double Scale;
}

/// <summary>
/// Has no instance fields; its const values are compiled into each use site, so a changed value
/// reaches other assemblies only after they are rebuilt.
/// </summary>
public struct Flags
{
    public const int DefaultCapacity = 128; // 1 << 7;

    public const int DefaultTimeout = 120; // 15 << 3;

    public const int NibbleMask = 252645135; // (i32) 0b0000_1111_0000_1111_0000_1111_0000_1111;

    public const int HashKey = 284225776;

    public const int FlagsMask = 536805376;
}

/// <summary>
/// Same 8-byte shape as Vector2f, FloatPoint, FloatPair and FloatVector, with X at offset 0 and Y
/// at 4; they remain distinct types, so values move between them field by field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct SingleVector
{
    public float X;
    public float Y;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct WeightedItem
{
    public IndexedEntry Header;
    public float Weight;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct BoundedEntry
{
    public IndexedEntry Header;
    public float Left;
    public float Right;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct IntRange
{
    public CoreRef Inner;
    public PixelBuffer Body;
    public int Start;
    public int End;
}

/// <summary>
/// BufferHandle has the identical field list, so the two lay out alike.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct HandlePointer
{
    public HandleWrapper Inner;
    public PixelBuffer* Body;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct ReferenceRecord
{
    public HandleWrapper Inner;
    public MatrixRecord* Reference;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct BitmapRecord
{
    public StepHandle Header;
    public IndexedPoint* Points;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct CountedHandle2
{
    public HandleWrapper Inner;
    public int Count;
    public WeightedValue* Owner;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct Vector2f
{
    public float X;
    public float Y;
}

/// <summary>
/// In a 64-bit process Row sits at 0, Column at 4 and Points at 8, giving 16 bytes with no padding;
/// MatrixRecord has the same offsets.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct IndexedPoint
{
    public int Row;
    public int Column;
    public FloatVector* Points;
}

/// <summary>
/// In a 64-bit process Count at 0 is followed by 4 padding bytes so Items aligns at 8, making the
/// struct 16 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct CountedPointer
{
    public int Count;
    public GradientSample* Items;
}

/// <summary>
/// Two 8-byte float pairs, Gradient at offset 0 and Offset at 8, embedded by value in ComplexRecord
/// and MultiBufferRecord.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct GradientSample
{
    public FloatPoint Gradient;
    public SingleVector Offset;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct DescriptorRecord
{
    public IndexHolder Header;
    public MatrixRecord Body;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct PairRecord
{
    public IndexHolder Header;
    public PixelBuffer Body;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct StepBuffer
{
    public StepHandle Header;
    public byte* Data;
    public PixelBuffer* Start;
    public PixelBuffer* End;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct DoubleRecord
{
    public CoreRef Inner;
    public EdgeSegment Minimum;
    public EdgeSegment Maximum;
    public ShortPair Kind;
    public double Lower;
    public double Upper;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct FloatPoint
{
    public float X;
    public float Y;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct FloatPair
{
    public float X;
    public float Y;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct ProcessorRecord
{
    public StepHandle Header;
    public LabelledPoint* Sources;
    public int Count;
    public RawBuffer* Target;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct PointerRecord
{
    public HandleWrapper Core;
    public float* Values;
    public int Count;
}

/// <summary>
/// Needs no unsafe modifier because its only pointer lies inside the embedded BitmapRecord; Flags
/// here is an int field, not the Flags struct.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct RegionRecord
{
    public CoreRef Origin;
    public BitmapRecord Min;
    public FloatPoint Max;
    public FloatPoint Extent;
    public int Flags;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct TripleRecord
{
    public CoreRef Inner;
    public EdgeSegment First;
    public EdgeSegment Second;
}

/// <summary>
/// Holds two Index ints: Header.Header.Index from the nested IndexedEntry, then its own Index after
/// it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct IndexedValue
{
    public ValueRef Header;
    public int Index;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct ValueRef
{
    public IndexedEntry Header;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct HandleWrapper
{
    public OpaqueHandle Inner;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct TypedPair
{
    public CoreRef Inner;
    public PixelBuffer Body;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct ComplexRecord
{
    public CoreRef Inner;
    public RawBuffer Descriptor;
    public GradientSample Pair;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct MultiBufferRecord
{
    public CoreRef Inner;
    public PixelBuffer First;
    public PixelBuffer Second;
    public GradientSample Pair;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct CountedIdentity
{
    public HandleWrapper Inner;
    public int Count;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct MatrixRecord
{
    public int Row;
    public int Column;
    public float* Values;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct ShortPoint
{
    public short X;
    public short Y;
}

/// <summary>
/// IndexWrapper and CoreWrapper wrap the same single ScoredIndex field and share this layout.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct IdentityHolder
{
    public ScoredIndex Inner;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct FlaggedIndex
{
    public ScoredIndex Inner;
    public byte Flag;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct PairRef
{
    public CoreRef Inner;
    public PixelBuffer Body;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct ScoredRef
{
    public ScoredIndex Inner;
    public float Score;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct BufferHandle
{
    public HandleWrapper Inner;
    public PixelBuffer* Buffer;
}

/// <summary>
/// Method is stored in the enum's int underlying type, Correll as 0 through CosDistOfAvgChannelVals
/// as 4, so reordering ComparisonMethod changes the stored numbers.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct MethodRecord
{
    public ScoredIndex Inner;
    public ComparisonMethod Method;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct PointerPoint
{
    public EdgeSegment* Pixels;
    public FloatPoint Origin;
}

/// <summary>
/// Without a layout attribute a C# struct still gets sequential layout by default; Position is a
/// System.Windows.Point made of two doubles.
/// </summary>
public struct PointTime
{
    public Point Position;
    public double Time;
}

/// <summary>
/// In a 64-bit process Data is at 0, Width 4 bytes later at 8, Height at 12, Stride at 16, then 4
/// padding bytes so the UInt64 Length aligns at 24, for 32 bytes total.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public unsafe struct PixelBuffer
{
    public byte* Data;
    public int Width;
    public int Height;
    public int Stride;
    public UInt64 Length;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct IndexWrapper
{
    public ScoredIndex Inner;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct CoreWrapper
{
    public ScoredIndex Inner;
}

/// <summary>
/// First member of many records above, so each of those begins with RecordId's layout.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct CoreRef
{
    public RecordId Core;
}

/// <summary>
/// Embedded as Header in WeightedItem, BoundedEntry and ValueRef, so its Index precedes their own
/// fields.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct IndexedEntry
{
    public ScoredIndex Inner;
    public int Index;
}
#endregion

#region Analysis.Bricks structures

/// <summary>
/// Pointed to by IndexedPoint.Points; same two-float layout as SingleVector.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct FloatVector
{
    public float X;  // x
    public float Y; // y
}

#endregion
