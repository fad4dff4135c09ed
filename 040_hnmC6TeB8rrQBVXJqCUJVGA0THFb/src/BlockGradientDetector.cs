using System;
using Gardalor.Analysis;
using Tampering.Common;

public class BlockGradientDetector : TamperDetectorBase
{
    private int счётчик;

    public BlockGradientDetector()
    {
        this.счётчик = 0;
    }

    protected override TamperDetectorBase.DetectionResultBase ComputeAnalysis(byte[] ЭлементImage, BackgroundImage фонImage)
    {
        byte[] image = GetBackgroundGray(фонImage);

        bool[] маска = backgroundMask;
        MotionSample[] блокиЭлемента =
            РазбитьНаБлоки(ЭлементImage, маска, фонImage.IsBackground);
        MotionSample[] блокиФона =
            РазбитьНаБлоки(image, маска, фонImage.IsBackground);

        return new BlockGradientResult(блокиЭлемента, блокиФона, 0f);
    }

    protected override bool IsTampered(TamperDetectorBase.DetectionResultBase результат)
    {
        BlockGradientResult curRes = (BlockGradientResult)результат;
        if (curRes == null)
            return false;
        MotionSample[] блокиЭлемента = curRes.FrameBlocks;
        MotionSample[] блокиФона = curRes.BackgroundBlocks;

        int num = 0;
        int num2 = 0;
        for (int i = 0; i < 16; i++)
        {
            // A block counts as covered when all three hold: its edge sum has dropped below 40% of
            // the background's, the background block has real edges (mean step of at least 32),
            // and fewer than 20% of its pixels are set in the mask.
            bool flag = блокиЭлемента[i].Gradient < 0.4f * блокиФона[i].Gradient;
            bool flag2 = блокиФона[i].AverageGradient >= 32f;
            bool flag3 = блокиЭлемента[i].HitRatio < 0.2f;
            if (flag && flag3 && flag2)
            {
                num++;
            }

            if (flag2)
            {
                num2++;
            }
        }

        // At least 3 textured blocks are needed, since an integer count of at least 2.88 means 3
        // or more. Also, at least 60% of those blocks must have lost their edges. The num2 check
        // comes first, so the division never sees zero.
        return num2 >= 2.88f && (float)num / (float)num2 >= 0.6f;
    }

    protected override Tampering.Common.TamperingType ToTamperingType(bool b)
    {
        if (!b)
            return Tampering.Common.TamperingType.None;
        return Tampering.Common.TamperingType.Defocusing;
    }

    private MotionSample[] РазбитьНаБлоки(byte[] dataImg, bool[] маска, bool[] фоновые)
    {
        MotionSample[] array = new MotionSample[16];
        int num = 0;
        // The image is split into a 4x4 grid of 16 blocks in row-major order. Remainder pixels
        // past Width / 4 * 4 and Height / 4 * 4 are never examined.
        int num2 = Width / 4;
        int num3 = Height / 4;
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                array[num] = АнализБлока(маска, dataImg, j, i, num2, num3, фоновые);
                num++;
            }
        }
        return array;
    }

    private MotionSample АнализБлока(bool[] маска, byte[] dataImg, int xPart, int yPart, int xWight, int yWight, bool[] фоновые)
    {
        float num = 0f;
        int num2 = 0;
        int num3 = 0;
        int num4 = 0;
        int num5 = Width * yPart * yWight + xPart * xWight;
        // The last row and column of each block are skipped, so the right and down neighbours stay
        // inside the block.
        for (int i = 0; i < yWight-1; i++)
        {
            int num6 = i * Width + num5;
            for (int j = 0; j < xWight-1; j++)
            {
                if (фоновые[num6] && фоновые[num6 + 1] && фоновые[num6 + Width])
                {
                    float num7 = Math.Max(Math.Abs(dataImg[num6] - dataImg[num6 + 1]), Math.Abs(dataImg[num6] - dataImg[num6 + Width]));
                    // Only steps larger than 32 grey levels count as edges. The average is taken
                    // over those steps alone, and is 0 when there are none.
                    if (num7 > 32f)
                    {
                        num += num7;
                        num4++;
                    }
                }
                num2++;
                if (маска[num6])
                {
                    num3++;
                }
                num6++;
            }
        }
        float num8 = ((num4 > 0) ? (num / (float)num4) : 0f);
        return new MotionSample(num, num8, num3, num2);
    }
}
