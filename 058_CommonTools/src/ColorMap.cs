/*
 * Holds a map's bounds, step and ten flags, and stores lists of maps in a fixed binary layout: a
 * four-byte count, then one 34-byte record per map. Records carry no field tags, so WriteTo and
 * Deserialize must keep the same field order. SerializeList and SaveListToFile write a list.
 * LoadListFromFile reads the whole file and passes it to DeserializeList, which cuts it into
 * records for Deserialize. Read failures come back as a new Exception with the cause as its inner
 * exception.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class ColorMap
{
	public double LowerBound;

	public double UpperBound;

	public double Step;

	public bool IsInverted;

	public bool IsSmooth;

	public bool IsLocked;

	public bool IsVisible;

	public bool IsClamped;

	public bool IsAligned;

	public bool IsMirrored;

	public bool IsFixed;

	public bool IsEnabled;

	public bool IsHighlighted;

	/// <summary>
	/// Three doubles of 8 bytes plus ten booleans of 1 byte give 34, the record length WriteTo
	/// produces and DeserializeList reads.
	/// </summary>
	private const int RecordSize = 34;

	public bool IsCompatibleWith(ColorMap other)
	{
		// True when at least one of the six flags from IsClamped to IsHighlighted is set on both
		// maps. Bounds, step and the first four flags play no part, and two maps with all six
		// flags false are never compatible.
		return (this.IsClamped && other.IsClamped) || (this.IsAligned && other.IsAligned) || (this.IsMirrored && other.IsMirrored) || (this.IsFixed && other.IsFixed) || (this.IsEnabled && other.IsEnabled) || (this.IsHighlighted && other.IsHighlighted);
	}

	public void WriteTo(BinaryWriter writer)
	{
		// Adding a field here changes the 34-byte record size that DeserializeList hard-codes.
		writer.Write(this.LowerBound);
		writer.Write(this.UpperBound);
		writer.Write(this.Step);
		writer.Write(this.IsInverted);
		writer.Write(this.IsSmooth);
		writer.Write(this.IsLocked);
		writer.Write(this.IsVisible);
		writer.Write(this.IsClamped);
		writer.Write(this.IsAligned);
		writer.Write(this.IsMirrored);
		writer.Write(this.IsFixed);
		writer.Write(this.IsEnabled);
		writer.Write(this.IsHighlighted);
	}

	/// <summary>
	/// An empty list yields a four-byte zero count, so a file saved from an empty list reads back
	/// as an empty list in DeserializeList.
	/// </summary>
	public static byte[] SerializeList(List<ColorMap> list)
	{
		byte[] result;
		if (list.Count == 0)
		{
			result = new byte[4];
		}
		else
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
				{
					// Example: two maps give 4 + 2 × 34 = 72 bytes.
					binaryWriter.Write(list.Count);
					foreach (ColorMap colorMap in list)
					{
						colorMap.WriteTo(binaryWriter);
					}
					result = memoryStream.ToArray();
				}
			}
		}
		return result;
	}

	public static void SaveListToFile(List<ColorMap> list, string path)
	{
		byte[] buffer = ColorMap.SerializeList(list);
		FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
		fileStream.Write(buffer, 0, buffer.Length);
		fileStream.Close();
	}

	public void Deserialize(byte[] data)
	{
		try
		{
			using (MemoryStream memoryStream = new MemoryStream(data))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
					this.LowerBound = binaryReader.ReadDouble();
					this.UpperBound = binaryReader.ReadDouble();
					this.Step = binaryReader.ReadDouble();
					this.IsInverted = binaryReader.ReadBoolean();
					this.IsSmooth = binaryReader.ReadBoolean();
					this.IsLocked = binaryReader.ReadBoolean();
					this.IsVisible = binaryReader.ReadBoolean();
					this.IsClamped = binaryReader.ReadBoolean();
					this.IsAligned = binaryReader.ReadBoolean();
					this.IsMirrored = binaryReader.ReadBoolean();
					this.IsFixed = binaryReader.ReadBoolean();
					this.IsEnabled = binaryReader.ReadBoolean();
					this.IsHighlighted = binaryReader.ReadBoolean();
				}
			}
		}
		catch (Exception innerException)
		{
			// A failed read leaves no partly filled map: every field is reset before the wrapped
			// exception is thrown.
			this.IsHighlighted = (this.IsEnabled = (this.IsFixed = (this.IsMirrored = (this.IsAligned = (this.IsClamped = (this.IsVisible = (this.IsLocked = (this.IsSmooth = (this.IsInverted = false)))))))));
			this.Step = (this.UpperBound = (this.LowerBound = 0.0));
			throw new Exception("Ошибка при десериализации ColorMap", innerException);
		}
	}

	public static List<ColorMap> DeserializeList(byte[] data)
	{
		List<ColorMap> colorMaps = new List<ColorMap>();
		try
		{
			using (MemoryStream memoryStream = new MemoryStream(data))
			{
				using (BinaryReader binaryReader = new BinaryReader(memoryStream))
				{
					// A negative count skips the loop and yields an empty list.
					int count = binaryReader.ReadInt32();
					for (int j = 0; j < count; j++)
					{
						ColorMap colorMap = new ColorMap();
						// At the end of the data ReadBytes returns fewer than 34 bytes, so a
						// truncated list fails inside Deserialize rather than here.
						byte[] record = binaryReader.ReadBytes(34);
						colorMap.Deserialize(record);
						colorMaps.Add(colorMap);
					}
				}
			}
		}
		catch (Exception innerException)
		{
			throw new Exception("Ошибка при десериализации ColorMapList", innerException);
		}
		return colorMaps;
	}

	public static List<ColorMap> LoadListFromFile(string path)
	{
		int attempt = 0;
		while (attempt < 3)
		{
			List<ColorMap> result;
			try
			{
				// FileShare.ReadWrite lets the file be read while another handle still has it open
				// for writing.
				using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					byte[] fileBytes = new byte[fileStream.Length];
					fileStream.Read(fileBytes, 0, (int)fileStream.Length);
					result = ColorMap.DeserializeList(fileBytes);
				}
			}
			catch (Exception innerException)
			{
				throw new Exception(string.Format("Ошибка при десериализации ColorMapList. Попытка номер - {0}", attempt), innerException);
			}
			return result;
		}
		return null;
	}
}
