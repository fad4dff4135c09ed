/*
 * Holds one model's StageParameters, its decrypted classifier byte arrays and the name taken from
 * its directory, all set once; the list is stored as passed.
 */
using System.Collections.Generic;

internal sealed class ClassifierModel
{
    private readonly IReadOnlyList<byte[]> _stageData;
    private readonly StageParameters _parameters;
    private readonly string _name;

    public IReadOnlyList<byte[]> StageData => _stageData;

    public StageParameters Parameters => _parameters;

    public string Name => _name;

    public ClassifierModel(StageParameters parameters, IReadOnlyList<byte[]> stageData, string name)
    {
        _stageData = stageData;
        _parameters = parameters;
        _name = name;
    }
}
