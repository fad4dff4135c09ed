/*
 * Serializable record of one recognized plate prepared for export. It carries the time, the plate
 * text and format, the owner's name parts, groups, reliability, speed, car brand and colour,
 * channels and direction. Every property only reads and writes its private backing field, so what
 * gets serialized is exactly this set of fields. Nothing here validates or converts values;
 * callers fill the record and readers take it as is.
 */
using System;
using System.Runtime.Serialization;

namespace AutoVPRSPlugin
{
  [Serializable]
  public class AutoVPRSExportResult
  {
    /// <summary>
    /// Only the name marks this as UTC; the setter stores whatever DateTime it is given without
    /// converting it.
    /// </summary>
    private DateTime _timeUtc;
    private string _plateText;
    private string _lastName;
    private string _firstName;
    private string _patronymic;
    private string _groups;
    private string _plateTextFormat;
    private double _reliability;
    private double _speed;
    private string _carBrand;
    private string _carColor;
    private string _channels;
    private string _direction;
    /// <summary>
    /// OptionalField lets data serialized before this field existed still deserialize; the field is
    /// then left null.
    /// </summary>
    [OptionalField]
    private string _additionalInfo;

    public DateTime TimeUtc
    {
      get { return _timeUtc; }
      set { _timeUtc = value; }
    }

    public string PlateText
    {
      get { return _plateText; }
      set { _plateText = value; }
    }

    public string LastName
    {
      get { return _lastName; }
      set { _lastName = value; }
    }

    public string FirstName
    {
      get { return _firstName; }
      set { _firstName = value; }
    }

    public string Patronymic
    {
      get { return _patronymic; }
      set { _patronymic = value; }
    }

    public string Groups
    {
      get { return _groups; }
      set { _groups = value; }
    }

    public string PlateTextFormat
    {
      get { return _plateTextFormat; }
      set { _plateTextFormat = value; }
    }

    public double Reliability
    {
      get { return _reliability; }
      set { _reliability = value; }
    }

    public double Speed
    {
      get { return _speed; }
      set { _speed = value; }
    }

    public string CarBrand
    {
      get { return _carBrand; }
      set { _carBrand = value; }
    }

    public string CarColor
    {
      get { return _carColor; }
      set { _carColor = value; }
    }

    public string Channels
    {
      get { return _channels; }
      set { _channels = value; }
    }

    public string Direction
    {
      get { return _direction; }
      set { _direction = value; }
    }

    public string AdditionalInfo
    {
      get { return _additionalInfo; }
      set { _additionalInfo = value; }
    }
  }
}
