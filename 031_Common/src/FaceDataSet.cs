/*
 * Holds three lists of face groups, records and binary data together and returns the same list
 * objects it was given, so edits made through any property change those shared lists.
 */
using System.Collections.Generic;
using FaceRecognition.Common;

internal class FaceDataSet
{
  private readonly List<FaceGroup> _groups;
  private readonly List<FaceRecord> _records;
  private readonly List<FaceRecordBinaryData> _binaryData;

  public List<FaceGroup> Groups
  {
    get
    {
      return this._groups;
    }
  }

  public List<FaceRecord> Records
  {
    get
    {
      return this._records;
    }
  }

  public List<FaceRecordBinaryData> BinaryData
  {
    get
    {
      return this._binaryData;
    }
  }

  /// <summary>
  /// Stores the arguments without copying or null checks, so a property returns null if null was
  /// passed.
  /// </summary>
  public FaceDataSet(
    List<FaceGroup> groups,
    List<FaceRecord> records,
    List<FaceRecordBinaryData> binaryData)
  {
    this._groups = groups;
    this._records = records;
    this._binaryData = binaryData;
  }
}
