/*
 * Updates three chained background models at different rates, driven by a count of evaluated
 * frames. The fixed model gets the current image on every call, the lowering model gets the fixed
 * model's result on even frames, and the increasing model gets the lowering model's result on
 * every fourth frame. Result fields for skipped stages keep their defaults.
 */
using Analysis.Bricks;

internal class CountingUpdateStrategy : UpdateStrategy
{
    private int _frameCounter;

    public CountingUpdateStrategy()
    {
        _frameCounter = 0;
    }

    public override StrategyResult Evaluate(SafeImage currentImage, Background backgroundFixed, Background backgroundWithLoweringPercent, Background backgroundWithIncreasedPercent)
    {
        _frameCounter++;

        var updateInfo = new StrategyResult { IsUpdatedFixed = false, IsUpdatedWithLowering = false, IsUpdatedWithIncreased = false };

        // CheckUpdating always returns true, so this early return is never taken.
        if (!CheckUpdating()) { return updateInfo; }
        
        var backgroundSafeData1 = new SafeBackgroundData(currentImage);
        backgroundFixed.Update(backgroundSafeData1);

        var updatedFixed = backgroundFixed.GetState() == UpdateState.Ready;

        updateInfo.IsUpdatedFixed = updatedFixed;

        if (!CheckWithLowering()) { return updateInfo; }

        var result0 = (SafeBackgroundResult)backgroundFixed.GetResult();
        
        // WithLowering holds the fixed model's result, and WithIncreased below holds the lowering
        // model's, the same mapping as in WithoutDelays.
        updateInfo.WithLowering = result0;
        
        var backgroundSafeData2 = new SafeBackgroundData(result0.Background);
        backgroundWithLoweringPercent.Update(backgroundSafeData2);
        var updatedWithLower = backgroundWithLoweringPercent.GetState() == UpdateState.Ready;
        updateInfo.IsUpdatedWithLowering = updatedWithLower;

        // Example: on frame 4 all three stages run, but on frame 6 only the first two run, because
        // 6 % 4 is 2.
        if (!CheckWithIncreasing()) { return updateInfo; }
        
        var result1 = (SafeBackgroundResult)backgroundWithLoweringPercent.GetResult();
        updateInfo.WithIncreased = result1;

        var backgroundSafeData3 = new SafeBackgroundData(result1.Background);
        backgroundWithIncreasedPercent.Update(backgroundSafeData3);
        var updatedWithHigherPercentage = backgroundWithIncreasedPercent.GetState() == UpdateState.Ready;
        var result2 = (SafeBackgroundResult)backgroundWithIncreasedPercent.GetResult();
        updateInfo.IsUpdatedWithIncreased = updatedWithHigherPercentage;
        updateInfo.Fixed = result2;
                                
        return updateInfo;
    }

    private static bool CheckUpdating()
    {
        return true;
    }

    private bool CheckWithLowering()
    {
        return _frameCounter % 2 == 0;
    }

    private bool CheckWithIncreasing()
    {
        return _frameCounter % 4 == 0;
    }
}
