namespace Ltv.Gorizont.Sdk.PlugIns.Math.Metrics.Grayscale
{
    /// <summary>
    /// A rule that tells how much a colour looks like flame.
    /// </summary>
    public abstract class FireRule
    {
        /// <summary>Whether the rule judges single pixels.</summary>
        public abstract bool IsPixelRule();

        /// <summary>Flame score of a pixel given as red, green and blue: 0 (not flame) up to 1.</summary>
        public abstract double GetFireScore(byte red, byte green, byte blue);
    }
}
