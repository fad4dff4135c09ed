using System;
using System.Collections.Generic;
using System.IO;
using Gardalor;
using Ltv.Gorizont.Sdk.PlugIns.Math.Metrics.Grayscale;

/// <summary>
/// Представляет оценку чего угодно, оперирующая пикселями
/// </summary>
public class FireState
{
	/// <summary>
	/// матрица распределения плотности вероятности принадлежности цвета классу "Пламя"
	/// </summary>
	private double[,] flameDensity;

	/// <summary>
	/// Матрица распределения плотности вероятности принадлежности цвета классу "Дым"
	/// </summary>
	private double[,] smokeDensity;

	/// <summary>
	/// Матрица распределения плотности вероятности принадлежности цвета классу "Ничего". То есть вероятности
	/// этого цвета нигде не встречаются (вроде ценников, листовок в руках)
	/// </summary>
	private double[,] otherDensity;

	/// <summary>
	/// Количество зон дискретизации в обоих цветовых осях
	/// </summary>
	public static int GridSize = 24;

	/// <summary>
	/// Верхняя граница первой оси
	/// </summary>
	public static double MaxX = 110;

	/// <summary>
	/// Нижняя граница первой оси
	/// </summary>
	public static double MinX = -110;

	/// <summary>
	/// Верхняя граница второй оси
	/// </summary>
	public static double MaxY = 100;

	/// <summary>
	/// Нижняя граница второй оси
	/// </summary>
	public static double MinY = 0;

	/// <summary>
	/// Длина одной зоны дискретизации в первой оси
	/// </summary>
	public static double CellWidth = ( MaxX - MinX ) /
	                                 GridSize;

	/// <summary>
	/// Длина одной зоны дискретизации во второй оси
	/// </summary>
	public static double CellHeight = ( MaxY - MinY ) /
	                                  GridSize;

	/// <summary>
	/// Создаёт объект без матриц
	/// </summary>
	public FireState()
	{
	}

	/// <summary>
	/// Builds the state from three grids used as the flame, smoke and "other" densities, in that
	/// order. Each grid must be exactly GridSize by GridSize (24 x 24 by default).
	/// </summary>
	public FireState( double[,] f, double[,] g, double[,] h )
	{
		if( f.GetLength( 0 ) != GridSize || f.GetLength( 1 ) != GridSize ||
		    g.GetLength( 0 ) != GridSize || g.GetLength( 1 ) != GridSize ||
		    h.GetLength( 0 ) != GridSize || h.GetLength( 1 ) != GridSize )
		{
			// On a size mismatch the constructor returns without storing anything, so all three
			// grids stay null and Save later returns false.
			return;
		}
		flameDensity = f;
		smokeDensity = g;
		otherDensity = h;
	}

	/// <summary>
	/// Матрица распределения плотности вероятности принадлежности цвета классу "Пламя"
	/// </summary>
	public double[,] Temperature
	{
		get { return flameDensity; }
	}

	/// <summary>
	/// Матрица распределения плотности вероятности принадлежности цвета классу "Дым"
	/// </summary>
	public double[,] Density
	{
		get { return smokeDensity; }
	}

	/// <summary>
	/// Матрица распределения плотности вероятности принадлежности цвета классу "Ничего". То есть вероятности
	/// этого цвета нигде не встречаются (вроде ценников, листовок в руках)
	/// </summary>
	public double[,] Fuel
	{
		get { return otherDensity; }
	}

	/// <summary>
	/// Записывает матрицы в файл
	/// </summary>
	public bool Save( string f )
	{
		// Saving is refused unless all three grids are present, so a file never holds a partial
		// set.
		if( flameDensity == null || smokeDensity == null ||
		    otherDensity == null )
		{
			return false;
		}
		byte[] data;
		using( var buffer = new MemoryStream() )
		{
			using( var writer = new BinaryWriter( buffer ) )
			{
				// The file layout is flame, then smoke, then other, each row by row, as 8-byte
				// doubles with no header. With GridSize 24 that is 3 * 576 * 8 = 13824 bytes, and
				// Load must read in the same order.
				for( int j = 0; j < GridSize; j++ )
				{
					for( int k = 0; k < GridSize; k++ )
					{
						writer.Write( flameDensity[j, k] );
					}
				}
				for( int l = 0; l < GridSize; l++ )
				{
					for( int m = 0; m < GridSize; m++ )
					{
						writer.Write( smokeDensity[l, m] );
					}
				}
				for( int n = 0; n < GridSize; n++ )
				{
					for( int o = 0; o < GridSize; o++ )
					{
						writer.Write( otherDensity[n, o] );
					}
				}
			}
			buffer.Flush();
			// The data is first collected in memory, so a write error in the loops cannot leave a
			// half-written file behind.
			data = buffer.ToArray();
		}
		try
		{
			// OpenOrCreate does not truncate, so if the existing file is longer than the new data,
			// its trailing bytes stay after the written ones.
			using( var file = new FileStream( f, FileMode.OpenOrCreate ) )
			{
				using( var fileWriter = new BinaryWriter( file ) )
				{
					fileWriter.Write( data );
				}
			}
			return true;
		}
		catch( Exception )
		{
			return false;
		}
	}

	/// <summary>
	/// Загружает матрицы из файла
	/// </summary>
	public bool Load( string f )
	{

		// The grids are replaced before reading. If the file is short, ReadDouble throws and the
		// state is left with partly filled grids.
		flameDensity = new double[GridSize, GridSize];
		smokeDensity = new double[GridSize, GridSize];
		otherDensity = new double[GridSize, GridSize];
		// Unlike Save, I/O errors here are not caught and reach the caller. The method returns
		// true only when all three grids were read.
		using( var file = new FileStream( f, FileMode.Open ) )
		{
			using( var reader = new BinaryReader( file ) )
			{
				for( int i = 0; i < GridSize; i++ )
				{
					for( int j = 0; j < GridSize; j++ )
					{
						flameDensity[i, j] = reader.ReadDouble();
					}
				}
				for( int k = 0; k < GridSize; k++ )
				{
					for( int l = 0; l < GridSize; l++ )
					{
						smokeDensity[k, l] = reader.ReadDouble();
					}
				}
				for( int m = 0; m < GridSize; m++ )
				{
					for( int n = 0; n < GridSize; n++ )
					{
						otherDensity[m, n] = reader.ReadDouble();
					}
				}
			}
		}
		return true;
	}
}

/// <summary>
/// Информация об цвете пикселя
/// </summary>
public class RgbPixel
{
	/// <summary>
	/// Красный цвет
	/// </summary>
	public byte Red;

	/// <summary>
	/// Зелёный цвет
	/// </summary>
	public byte Green;

	/// <summary>
	/// Синий цвет
	/// </summary>
	public byte Blue;

	/// <summary>
	/// Величина по первой оси в цветовом пространстве (симметричная проекция треугольника hsv)
	/// </summary>
	public double Hue;

	/// <summary>
	/// Величина по второй оси в цветовом пространстве (симметричная проекция треугольника hsv)
	/// </summary>
	public double Saturation;

	/// <summary>
	/// Reads one pixel per line as "R G B" separated by single spaces. Only Red, Green and Blue are
	/// filled; Hue and Saturation keep their default of zero.
	/// </summary>
	public static bool LoadFromFile( string f, out List<RgbPixel> g )
	{
		g = null;
		// A missing file is logged and reported as false, with the output list left null.
		if( !File.Exists( f ) )
		{
			SmokeFireDetectorPlugin.logManager.LogError( string.Format( "Не существует файла c Rgb компонентами пикселей огня: {0}",
			                                                            f ) );
			return false;
		}
		g = new List<RgbPixel>();
		using( StreamReader reader = new StreamReader( f ) )
		{
			try
			{
				while( !reader.EndOfStream )
				{
					string line = reader.ReadLine();
					if( line != null )
					{
						// Any extra fields after the third are ignored. A line with fewer than
						// three fields makes fields[n] throw IndexOutOfRangeException, which neither
						// catch below handles.
						string[] fields = line.Split( new[]{' '} );
						byte red = byte.Parse( fields[0] );
						byte green = byte.Parse( fields[1] );
						byte blue = byte.Parse( fields[2] );
						g.Add( new RgbPixel(){
                            Red = red,
                            Green = green,
                            Blue = blue
                        } );
					}
				}
			}
			catch( IOException ex )
			{
				SmokeFireDetectorPlugin.logManager.LogException( ex,
				                                                 "Ошибка при чтении Rgb-компонентов пикселей огня" );
				// On a read or parse failure the list stays assigned but holds only the pixels
				// read so far, so the caller must check the return value.
				return false;
			}
			catch( FormatException ex )
			{
				SmokeFireDetectorPlugin.logManager.LogException( ex,
				                                                 "Ошибка при чтении Rgb-компонентов пикселей огня" );
				return false;
			}
			finally
			{
				reader.Close();
			}
		}
		return true;
	}
}

/// <summary>
/// Определяет зоны цвета пламени как пиксели оранжевого и красного цвета, зоны цвета дыма -- как серые пиксели
/// </summary>
public class RgbFireRule : FireRule
{
	/// <summary>
	/// Этот детектор используется для однопиксельных прямоугольников
	/// </summary>
	public override bool IsPixelRule()
	{
		return true;
	}

	/// <summary>
	/// Вычисляет меру оранжевости пиксела
	/// </summary>
	public override double GetFireScore( byte f, byte g, byte h )
	{
		double i, j, k;
		// Note the argument order: blue, green and red are passed here, the reverse of the order
		// in which GetFireScore receives them.
		ColorConverter.Convert( h, g, f, out i, out j, out k );
		// The ratio is checked only after both components are confirmed to be at least 5, so a
		// zero j never decides the result.
		double l = k/j;
		// The score is binary. For example j = 20 and k = 30 gives a ratio of 1.5, which is inside
		// the range (1, 1.8) and scores 1.
		if( j >= 5 && j <= 40 && k >= 5 && k <= 60 && l > 1 && l < 1.8 )
		{
			return 1;
		}
		return 0;
	}
}
