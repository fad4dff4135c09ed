namespace HardHatDetection.Common
{
    /// <summary>
    /// What the detector made of a person.
    /// </summary>
    public enum DetectionResultType
    {
        /// <summary>A head was found but the classifier could not tell.</summary>
        Undefined,
        HumanNoHead,
        HumanWrongHead,
        HumanInHardHat,
        HumanWithoutHardHat
    }
}
