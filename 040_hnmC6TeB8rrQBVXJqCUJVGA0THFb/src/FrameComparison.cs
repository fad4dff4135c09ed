 /*
  * Holds a reference block array, a current block array and a float difference, all fixed at
  * construction.
  */
 using Tampering.Detection;

internal sealed class FrameComparison : Tampering.Detection._iGUAkit0CYumUaNZckfXsFkzOon {
    private readonly _C6vXQpUiJJPLBioTkCfbitKu5nd[] _currentBlocks;
    private readonly _C6vXQpUiJJPLBioTkCfbitKu5nd[] _referenceBlocks;
    private readonly float _difference;

    /// <summary>
    /// Takes the reference array before the current one. The arrays are stored by reference, so
    /// later changes to their elements show through the properties.
    /// </summary>
    public FrameComparison(_C6vXQpUiJJPLBioTkCfbitKu5nd[] referenceBlocks, _C6vXQpUiJJPLBioTkCfbitKu5nd[] currentBlocks, float difference) {
        _currentBlocks = currentBlocks;
        _referenceBlocks = referenceBlocks;
        _difference = difference;
    }

    public _C6vXQpUiJJPLBioTkCfbitKu5nd[] CurrentBlocks {
        get { return _currentBlocks; }
    }

    public _C6vXQpUiJJPLBioTkCfbitKu5nd[] ReferenceBlocks {
        get { return _referenceBlocks; }
    }

    /// <summary>
    /// Returns the float exactly as passed in; nothing here computes or checks it.
    /// </summary>
    public float Difference {
        get { return _difference; }
    }
}
