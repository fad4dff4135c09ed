/*
 * Detects defocusing by comparing edge strength in the current frame against the background gray
 * image over a 4 by 4 grid of blocks. Both images are split with the same mask and background
 * flags, so block i in each array covers the same pixels and can be compared index by index.
 * IsTampered counts blocks that are textured in the background but have lost most of their edges
 * in the frame. ToTamperingType maps a positive verdict to Defocusing.
 */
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

        int blurredBlocks = 0;
        int texturedBlocks = 0;
        // Sixteen is fixed because РазбитьНаБлоки always returns exactly 16 blocks in row-major
        // order.
        for (int i = 0; i < 16; i++)
        {
            // Example: a background block with Gradient 1000 and a frame block with 350 counts as
            // edges lost, since 350 is below 0.4 * 1000 = 400.
            bool edgesLost = блокиЭлемента[i].Gradient < 0.4f * блокиФона[i].Gradient;
            bool textured = блокиФона[i].AverageGradient >= 32f;
            bool fewHits = блокиЭлемента[i].HitRatio < 0.2f;
            if (edgesLost && fewHits && textured)
            {
                blurredBlocks++;
            }

            if (textured)
            {
                texturedBlocks++;
            }
        }

        // At least 3 textured blocks are needed, since an integer count of at least 2.88 means 3
        // or more. Also, at least 60% of those blocks must have lost their edges. The texturedBlocks check
        // comes first, so the division never sees zero.
        return texturedBlocks >= 2.88f && (float)blurredBlocks / (float)texturedBlocks >= 0.6f;
    }

    protected override Tampering.Common.TamperingType ToTamperingType(bool b)
    {
        if (!b)
            return Tampering.Common.TamperingType.None;
        return Tampering.Common.TamperingType.Defocusing;
    }

    private MotionSample[] РазбитьНаБлоки(byte[] dataImg, bool[] маска, bool[] фоновые)
    {
        MotionSample[] blocks = new MotionSample[16];
        int blockIndex = 0;
        // Integer division drops any remainder, so with Width 322 each block is 80 pixels wide and
        // the last two columns belong to no block.
        int blockWidth = Width / 4;
        int blockHeight = Height / 4;
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                blocks[blockIndex] = АнализБлока(маска, dataImg, j, i, blockWidth, blockHeight, фоновые);
                blockIndex++;
            }
        }
        return blocks;
    }

    private MotionSample АнализБлока(bool[] маска, byte[] dataImg, int xPart, int yPart, int xWight, int yWight, bool[] фоновые)
    {
        float gradientSum = 0f;
        int sampleCount = 0;
        int hitCount = 0;
        int edgeCount = 0;
        // Index of the block's top-left pixel. Example: Width 320, Height 240, xPart 2 and yPart 1
        // give 320 * 1 * 60 + 2 * 80 = 19360.
        int blockStart = Width * yPart * yWight + xPart * xWight;
        // Both loops stop one short of the block size, so the right and lower neighbours read
        // below always lie inside the block and inside the image.
        for (int i = 0; i < yWight-1; i++)
        {
            int pixel = i * Width + blockStart;
            for (int j = 0; j < xWight-1; j++)
            {
                if (фоновые[pixel] && фоновые[pixel + 1] && фоновые[pixel + Width])
                {
                    // The step is the larger of the horizontal and vertical differences, and only
                    // steps above 32 count as edges. Example: 100 with 60 to the right and 90
                    // below gives max(40, 10) = 40, which counts.
                    float step = Math.Max(Math.Abs(dataImg[pixel] - dataImg[pixel + 1]), Math.Abs(dataImg[pixel] - dataImg[pixel + Width]));
                    if (step > 32f)
                    {
                        gradientSum += step;
                        edgeCount++;
                    }
                }
                // Every visited pixel counts as a sample whether or not it is background.
                sampleCount++;
                if (маска[pixel])
                {
                    hitCount++;
                }
                pixel++;
            }
        }
        // Averages over edge pixels only, and yields 0 when the block has none.
        float averageGradient = ((edgeCount > 0) ? (gradientSum / (float)edgeCount) : 0f);
        return new MotionSample(gradientSum, averageGradient, hitCount, sampleCount);
    }
}
