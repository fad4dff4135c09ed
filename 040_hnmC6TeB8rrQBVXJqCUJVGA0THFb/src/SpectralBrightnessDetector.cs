/*
 * Detects defocusing by comparing how much fine detail the frame keeps against the background gray
 * image along five evenly spaced columns and five rows. Each sampled line goes through a direct
 * discrete Fourier transform. Its power is then summed with a weight that suppresses the lowest
 * frequencies, so the sum follows detail rather than mean brightness. IsTampered reports
 * Defocusing when enough frame lines are usable and the frame's mean detail falls below 60% of the
 * background's. TrackBrightnessState separately passes the frame's mean detail through
 * ComputeExtrapolation across calls.
 */
using System;
using Gardalor.Analysis;

public class SpectralBrightnessDetector : TamperDetectorBase
{
    private const int DifferenceBinCount = 6;
    private const float DifferenceScoreThreshold = 0.7f;
    private const int VerticalLineCount = 5;
    private const int HorizontalLineCount = 5;
    private const float FrequencyCutoff = 20f;
    private const float CountRatio = 0.5f;
    private const float ContrastLimit = 0.5f;
    private const float BrightnessRatioLimit = 0.6f;
    private const float DriftLimit = -0.6f;
    /// <summary>
    /// Extrapolation state carried between TrackBrightnessState calls; both states start with every
    /// field at zero.
    /// </summary>
    private TamperDetectorBase.ExtrapolationState текущееСостояние;
    private TamperDetectorBase.ExtrapolationState прогнозСостояния;
    public SpectralBrightnessDetector()
    {
        текущееСостояние = new TamperDetectorBase.ExtrapolationState() { Current = 0f, Previous = 0f, Step = 0f, Curvature = 0f };
        прогнозСостояния = new TamperDetectorBase.ExtrapolationState() { Current = 0f, Previous = 0f, Step = 0f, Curvature = 0f };
    }
    protected override TamperDetectorBase.DetectionResultBase ComputeAnalysis(byte[] ЭлементImage, BackgroundImage фонImage)
    {
        bool[] разрешённыеКадры = backgroundMask;
        byte[] image = GetBackgroundGray(фонImage);
        SpectralBrightnessDetector.РезультатАнализаИзображения суммы = АнализЯркости(ЭлементImage, image, разрешённыеКадры);
        float доляФона = ComputeBackgroundRatio(разрешённыеКадры);
        // The absolute frame-versus-background difference is binned into 51 bins by the base-class
        // helpers and averaged over the first 6.
        int[] гистограмма = BuildHistogram(ComputeAbsDifference(ЭлементImage, image), "Difference", 51, PixelCount);
        float средняяРазница = ComputeAverageBefore(гистограмма, 6, PixelCount);
        return new SpectralBrightnessDetector.BrightnessResult()
        {
            Sums = суммы,
            ContrastScore = доляФона,
            DifferenceScore = средняяРазница
        };
    }
    protected override bool IsTampered(TamperDetectorBase.DetectionResultBase результат)
    {
        bool defocused = false;
        SpectralBrightnessDetector.BrightnessResult текущий = результат as SpectralBrightnessDetector.BrightnessResult;
        if (текущий != null)
        {
            SpectralBrightnessDetector.РезультатАнализаИзображения суммы = текущий.Sums;
            float доляФона = текущий.ContrastScore;
            float средняяРазница = текущий.DifferenceScore;
            float backgroundDetail = 0f;
            // Back.Count is always 10 because background lines are never skipped, so the first
            // test needs at least 6 usable frame lines. All three tests must pass before the
            // detail ratio is computed.
            if (суммы.Front.Count > 0.5f * суммы.Back.Count && доляФона < 0.5f && средняяРазница > DifferenceScoreThreshold)
            {
                // Front.Count is above 5 here, so neither division is by zero. Example:
                // frameDetail 50 against backgroundDetail 100 is below 0.6 * 100 = 60 and reports
                // defocusing.
                float frameDetail = суммы.Front.Total / суммы.Front.Count;
                backgroundDetail = суммы.Back.Total / суммы.Back.Count;
                if (frameDetail < BrightnessRatioLimit * backgroundDetail)
                {
                    defocused = true;
                }
            }
        }

        return defocused;
    }

    protected override Tampering.Common.TamperingType ToTamperingType(bool b)
    {
        if (!b)
            return Tampering.Common.TamperingType.None;
        return Tampering.Common.TamperingType.Defocusing;
    }

    private SpectralBrightnessDetector.РезультатАнализаИзображения АнализЯркости(byte[] img, byte[] импФона, bool[] разрешённыкКадры)
    {
        // Usability flags come from the mask alone; they choose which frame lines are measured,
        // while background lines are all measured regardless.
        bool[] столбцы = ВырезатьГоризонтали(5, разрешённыкКадры, 0.5f);
        bool[] строки = РазвернутьГоризонтали(5, разрешённыкКадры, 0.5f);
        SpectralBrightnessDetector.BrightnessSum frameColumns = ПолучитьСреднеквадратичное(img, 5, столбцы, "Brightness", 20f);
        SpectralBrightnessDetector.BrightnessSum frameRows = ПолучитьСреднеквадратичноеПоСтрокам(img, 5, строки, "Brightness", 20f);
        SpectralBrightnessDetector.BrightnessSum backgroundColumns = ПолучитьСреднеквадратичное(импФона, 5, столбцы, "Background", 20f);
        SpectralBrightnessDetector.BrightnessSum backgroundRows = ПолучитьСреднеквадратичноеПоСтрокам(импФона, 5, строки, "Background", 20f);
        return new SpectralBrightnessDetector.РезультатАнализаИзображения
        {
            Front = new SpectralBrightnessDetector.BrightnessSum
            {
                Total = frameColumns.Total + frameRows.Total,
                Count = frameColumns.Count + frameRows.Count
            },
            Back = new SpectralBrightnessDetector.BrightnessSum
            {
                Total = backgroundColumns.Total + backgroundRows.Total,
                Count = backgroundColumns.Count + backgroundRows.Count
            }
        };
    }

    private bool[] ВырезатьГоризонтали(int space, bool[] маска, float percent)
    {
        bool[] usableColumns = new bool[space];
        // Spacing that places `space` sample columns evenly inside the width, at (i + 1) * columnSpacing,
        // never on column 0. Example: Width 320, space 5 gives columnSpacing 53 and columns 53, 106, 159,
        // 212, 265.
        int columnSpacing = (Width - 1) / (space + 1);
        for (int i = 0; i < space; i++)
        {
            int maskedCount = 0;
            usableColumns[i] = true;
            for (int j = 0; j < Height; j++)
            {
                if (маска[j * Width + (i + 1) * columnSpacing])
                {
                    maskedCount++;
                }
            }
            // A column is unusable when more than percent of its pixels are true in the mask; with
            // Height 240 and percent 0.5 that means more than 120.
            if ((float)maskedCount > percent * Height)
            {
                usableColumns[i] = false;
            }
        }
        return usableColumns;
    }

    private bool[] РазвернутьГоризонтали(int space, bool[] маска, float percent)
    {
        bool[] usableRows = new bool[space];
        // Same even spacing as for columns, applied to the height. Example: Height 240 and space 5
        // give rowSpacing 39 and rows 39, 78, 117, 156, 195.
        int rowSpacing = (Height - 1) / (space + 1);
        for (int i = 0; i < space; i++)
        {
            int maskedCount = 0;
            usableRows[i] = true;
            for (int j = 0; j < Width; j++)
            {
                if (маска[(i + 1) * rowSpacing * Width + j])
                {
                    maskedCount++;
                }
            }
            if ((float)maskedCount > percent * Width)
            {
                usableRows[i] = false;
            }
        }
        return usableRows;
    }
    /// <summary>
    /// Direct discrete Fourier transform evaluated for the first DataSize / 2 frequency bins,
    /// costing DataSize * DataSize / 2 steps per line. Each bin's power is the squared magnitude
    /// divided by DataSize squared, so a constant line of value c has power c² in bin 0 and about 0
    /// elsewhere.
    /// </summary>
    private float[] Преобразование(float[] nunbers, int DataSize)
    {
        int binCount = DataSize / 2;
        float[] real = new float[binCount];
        float[] imaginary = new float[binCount];
        float[] power = new float[binCount];
        for (int i = 0; i < binCount; i++)
        {
            real[i] = 0f;
            imaginary[i] = 0f;
            int sampleCount = 0;
            for (int j = 0; j < DataSize; j++)
            {
                float angle = -6.2831855f * (j * i) / DataSize;
                real[i] += nunbers[j] * (float)Math.Cos(angle);
                imaginary[i] += nunbers[j] * (float)Math.Sin(angle);
                sampleCount++;
            }
            power[i] = ((float)Math.Pow(real[i], 2.0) + (float)Math.Pow(imaginary[i], 2.0)) / (float)Math.Pow(sampleCount, 2.0);
        }
        return power;
    }
    /// <summary>
    /// Weights each bin i by 1 - exp(-i² / (2 sigma²)) with sigma = Count / valueOfHZ, which
    /// removes bin 0 and damps the low bins. Example: Count 120 and valueOfHZ 20 give sigma 6, so
    /// bin 0 gets weight 0, bin 6 about 0.39 and bin 18 about 0.99.
    /// </summary>
    private float Основное(float[] visG, int Count, float valueOfHZ)
    {
        float weightedPower = 0f;
        float sigma = (float)Count / valueOfHZ;
        float gaussianFactor = (float)(0.5 / (float)Math.Pow(sigma, 2.0));
        for (int i = 0; i < Count; i++)
        {
            weightedPower += visG[i] * (1f - (float)Math.Exp(-gaussianFactor * (float)Math.Pow(i, 2.0)));
        }
        return weightedPower;
    }
    /// <summary>
    /// Samples columns at the same positions as ВырезатьГоризонтали, so buff[i] refers to the same
    /// column. A line is measured when it is usable or when Img is "Background". Count is the
    /// number of lines measured and Total is the sum of their weighted power.
    /// </summary>
    private SpectralBrightnessDetector.BrightnessSum ПолучитьСреднеквадратичное(byte[] dataImg, int spaceCount, bool[] buff, string Img, float percent)
    {
        SpectralBrightnessDetector.BrightnessSum result;
        float[] line = new float[Height];
        int lineCount = 0;
        float total = 0f;
        int columnSpacing = (Width - 1) / (spaceCount + 1);
        // The number of bins weighed equals half the line length, matching the length of the array
        // returned by Преобразование.
        int valueOfHZ = Height / 2;
        for (int i = 0; i < spaceCount; i++)
        {
            if (buff[i] || Img == "Background")
            {
                for (int j = 0; j < Height; j++)
                {
                    line[j] = (float)dataImg[j * Width + (i + 1) * columnSpacing];
                }
                float[] спектр = Преобразование(line, Height);
                float detail = Основное(спектр, valueOfHZ, percent);
                total += detail;
                lineCount++;
            }
        }
        result.Total = total;
        result.Count = lineCount;
        return result;
    }
    /// <summary>
    /// Row counterpart of the column method, following the same rules, with lines taken along the
    /// width at the positions used by РазвернутьГоризонтали.
    /// </summary>
    private SpectralBrightnessDetector.BrightnessSum ПолучитьСреднеквадратичноеПоСтрокам(byte[] dataImg, int spaceCount, bool[] buff, string Img, float percent)
    {
        SpectralBrightnessDetector.BrightnessSum result;
        float[] line = new float[Width];
        int lineCount = 0;
        float total = 0f;
        int rowSpacing = (Height - 1) / (spaceCount + 1);
        int valueOfHZ = Width / 2;
        for (int i = 0; i < spaceCount; i++)
        {
            if (buff[i] || Img == "Background")
            {
                for (int j = 0; j < Width; j++)
                {
                    line[j] = (float)dataImg[(i + 1) * rowSpacing * Width + j];
                }
                float[] спектр = Преобразование(line, Width);
                float detail = Основное(спектр, valueOfHZ, percent);
                total += detail;
                lineCount++;
            }
        }
        result.Total = total;
        result.Count = lineCount;
        return result;
    }
    protected bool IsBelowDriftLimit(TamperDetectorBase.DetectionResultBase результат)
    {
        // DriftScore is set only by TrackBrightnessState; results from ComputeAnalysis leave it at
        // 0, which is not below -0.6.
        return (результат as SpectralBrightnessDetector.BrightnessResult).DriftScore < -0.6f;
    }

    /// <summary>
    /// All five columns and rows are forced usable here, so the divisor below is always 10 and the
    /// frame's mean detail is taken without the mask.
    /// </summary>
    protected TamperDetectorBase.DetectionResultBase TrackBrightnessState(byte[] ЭлементImage, float[] вHistogram, BackgroundImage фонImage)
    {
        bool[] allColumns = new bool[5];
        bool[] allRows = new bool[5];
        for (int i = 0; i < 5; i++)
        {
            allColumns[i] = true;
        }
        for (int j = 0; j < 5; j++)
        {
            allRows[j] = true;
        }
        SpectralBrightnessDetector.BrightnessSum columnSums = ПолучитьСреднеквадратичное(ЭлементImage, 5, allColumns, "Brightness", 20f);
        SpectralBrightnessDetector.BrightnessSum rowSums = ПолучитьСреднеквадратичноеПоСтрокам(ЭлементImage, 5, allRows, "Brightness", 20f);
        this.текущееСостояние.Current = (columnSums.Total + rowSums.Total) / (columnSums.Count + rowSums.Count);
        // The extrapolated state replaces the current one, so the next call starts from it with
        // only Current overwritten; its Curvature becomes the DriftScore.
        this.прогнозСостояния = ComputeExtrapolation(this.текущееСостояние);
        this.текущееСостояние = this.прогнозСостояния;
        return new SpectralBrightnessDetector.BrightnessResult
        {
            DriftScore = this.текущееСостояние.Curvature
        };
    }
    public struct BrightnessSum
    {
        public float Total;
        public int Count;
    }
    public struct РезультатАнализаИзображения
    {
        public SpectralBrightnessDetector.BrightnessSum Front;
        public SpectralBrightnessDetector.BrightnessSum Back;
    }
    /// <summary>
    /// ContrastScore holds the mask ratio from ComputeBackgroundRatio and DifferenceScore the
    /// histogram average; DriftScore is filled only by TrackBrightnessState and Sums only by
    /// ComputeAnalysis.
    /// </summary>
    public class BrightnessResult : TamperDetectorBase.DetectionResultBase
    {
        public float DriftScore;
        public SpectralBrightnessDetector.РезультатАнализаИзображения Sums;
        public float ContrastScore;
        public float DifferenceScore;
    }
}
