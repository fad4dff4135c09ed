/*
 * Defines the event raised when a plate is read. It is saved to the special and unified logs at
 * high frequency and exposed in the HTTP API and ONVIF. Text values are stored as char arrays
 * behind string properties. Setters keep null as a null array, and getters turn a null array back
 * into an empty string, because new string(null) yields "". Plate text has its own rule: empty
 * input is stored as null and read back as the localized unrecognized-plate text. For that reason
 * IsUnrecognizedPlateEvent and GetDescription check the stored array to tell an unread plate from
 * a real one.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;
using AutoVPRSPlugin.Core;
using AutoVPRSPlugin.Core.Events;
using Localization.Strings.AutoVPRSPlugin;
using Localization.Strings.UnifiedLog;
using PlateRecognition.Common;

namespace AutoVPRSPlugin
{
  [Serializable]
  [EventSaveable(EventSaveMode.SpecialAndUnifiedLog, "plates", EventGenerationFrequency.High)]
  [EventIsUsedInHttpApi]
  [EventIsUsedInOnvif("tns1:VideoAnalytics/NumberPlateRecognized", "apkbg:Analytics/NumberPlateRecognized")]
  [EventLocalizedName("AutoVPRSPlugin.PlateEvent.Recognized")]
  [EventSource("5E779E1C-6AC9-4561-A004-1F4B11760B31")]
  [EventSource("b102c212-4e53-3ba0-83a3-e761274bcba9")]
  [Guid("C9D6D086-C965-4CF8-AEF6-85B3894E3A4A")]
  [EventTreePath(new string[] { "EventTree.Analysers", "EventTree.AutoVPRSPlugin" })]
  public class PlateRecognizedEvent : RawEvent
  {
    // Across the fields, the first attribute argument runs from 0 to 16 with no gaps or repeats.
    [EventFieldSaveableOrScenariesUsable(0, false)]
    [EventFieldIsUsedInOnvif]
    [EventFieldIsUsedInHttpApi]
    [EventFieldLocalizedName("AutoVPRSPlugin.PlateEvent.IsIdentified")]
    public bool IsIdentified;

    // Unlike the fields around it, this one has no save or HTTP API attribute.
    public Guid CatalogId;

    // Null when the plate text is null or empty (see the PlateText setter).
    [EventFieldSaveableOrScenariesUsable(1, true, true)]
    [EventFieldIsUsedInOnvif]
    [EventFieldIsUsedInHttpApi]
    [EventFieldLocalizedName("AutoVPRSPlugin.PlateEvent.PlateText")]
    private char[] plateText;

    [EventFieldSaveableOrScenariesUsable(2, true)]
    private char[] plateTextFormat;

    [EventFieldSaveableOrScenariesUsable(3, false)]
    [EventFieldIsUsedInHttpApi]
    public double Speed;

    [EventFieldSaveableOrScenariesUsable(4, false)]
    [EventFieldIsUsedInOnvif]
    [EventFieldIsUsedInHttpApi]
    [EventFieldLocalizedName("AutoVPRSPlugin.PlateEvent.Realibility")]
    public double Reliability;

    [EventFieldSaveableOrScenariesUsable(5, false)]
    public double L;

    [EventFieldSaveableOrScenariesUsable(6, false)]
    public double T;

    [EventFieldSaveableOrScenariesUsable(7, false)]
    public double R;

    [EventFieldSaveableOrScenariesUsable(8, false)]
    public double B;

    [EventFieldSaveableOrScenariesUsable(9, true)]
    [EventFieldLocalizedName("AutoVPRSPlugin.PlateEvent.LastName")]
    [EventFieldIsUsedInHttpApi]
    private char[] lastName;

    [EventFieldSaveableOrScenariesUsable(10, true)]
    [EventFieldLocalizedName("AutoVPRSPlugin.PlateEvent.FirstName")]
    [EventFieldIsUsedInHttpApi]
    private char[] firstName;

    [EventFieldSaveableOrScenariesUsable(11, true)]
    [EventFieldLocalizedName("AutoVPRSPlugin.PlateEvent.Patronymic")]
    [EventFieldIsUsedInHttpApi]
    private char[] patronymic;

    [EventFieldSaveableOrScenariesUsable(12, true)]
    [EventFieldLocalizedName("AutoVPRSPlugin.PlateEvent.Brand")]
    [EventFieldIsUsedInHttpApi]
    private char[] carbrand;

    [EventFieldSaveableOrScenariesUsable(13, true)]
    [EventFieldLocalizedName("AutoVPRSPlugin.PlateEvent.Color")]
    [EventFieldIsUsedInHttpApi]
    private char[] carcolor;

    [EventFieldSaveableOrScenariesUsable(14, true)]
    [EventFieldLocalizedName("AutoVPRSPlugin.PlateEvent.AdditionalInfo")]
    [EventFieldIsUsedInHttpApi]
    private char[] additionalInfo;

    [EventFieldSaveableOrScenariesUsable(15, true)]
    [EventFieldLocalizedName("AutoVPRSPlugin.PlateEvent.Group")]
    [EventFieldIsUsedInHttpApi]
    private char[] groups;

    [EventFieldSaveableOrScenariesUsable(16, true)]
    [EventFieldLocalizedName("AutoVPRSPlugin.PlateEvent.Direction")]
    [EventFieldIsUsedInHttpApi]
    [EventEnumDescriptionForIntField(typeof(Directions))]
    private int direction;

    // Reading back after setting "" or null gives PlateEvent.UnrecognizedPlateText, not an empty
    // string, so this property never returns "".
    public string PlateText
    {
      get
      {
        var fromStr = new string(plateText);
        if (fromStr == "")
          return PlateEvent.UnrecognizedPlateText;

        return fromStr;
      }
      set
      {
        // Empty input is collapsed to null, so the stored array is either null or non-empty.
        plateText = !string.IsNullOrEmpty(value) ? value.ToCharArray() : null;
      }
    }

    public string PlateTextFormat
    {
      get
      {
        // Returns "" when the format was set to null or empty.
        return new string(plateTextFormat);
      }
      set
      {
        plateTextFormat = !string.IsNullOrEmpty(value) ? value.ToCharArray() : null;
      }
    }

    public string LastName
    {
      get
      {
        return new string(lastName);
      }
      set
      {
        // Unlike the plate text, "" is kept as an empty array; the getter returns "" for both null
        // and empty input.
        lastName = value?.ToCharArray();
      }
    }

    public string FirstName
    {
      get
      {
        return new string(firstName);
      }
      set
      {
        firstName = value?.ToCharArray();
      }
    }

    public string Patronymic
    {
      get
      {
        return new string(patronymic);
      }
      set
      {
        patronymic = value?.ToCharArray();
      }
    }

    public string CarBrand
    {
      get
      {
        return new string(carbrand);
      }
      set
      {
        carbrand = value?.ToCharArray();
      }
    }

    public string CarColor
    {
      get
      {
        return new string(carcolor);
      }
      set
      {
        carcolor = value?.ToCharArray();
      }
    }

    public string AdditionalInfo
    {
      get
      {
        return new string(additionalInfo);
      }
      set
      {
        additionalInfo = value?.ToCharArray();
      }
    }

    public string Groups
    {
      get
      {
        return new string(groups);
      }
      set
      {
        groups = value?.ToCharArray();
      }
    }

    // Stored as a plain int; the attribute on the backing field ties its saved description to the
    // Directions enum.
    public int Direction
    {
      get
      {
        return direction;
      }
      set
      {
        direction = value;
      }
    }

    /// <summary>
    /// Проверка на неопознанный номер
    /// </summary>
    public bool IsUnrecognizedPlateEvent
    {
      // This checks the raw array rather than PlateText, because PlateText substitutes placeholder
      // text and would never read as empty.
      get
      {
        return string.IsNullOrEmpty(new string(plateText));
      }
    }

    #region Конструкторы
    // Assigns through the property setters, so an empty plateText is stored as null. Comment,
    // however, receives the raw argument, which may be null or "". For example, plateText "" gives
    // PlateText = the unrecognized text and IsUnrecognizedPlateEvent = true.
    public PlateRecognizedEvent(string plateText, string plateTextFormat, DateTime time, double l, double t, double r, double b, double speed, double reliability, int direction)
      : base()
    {
      PlateText = plateText;
      PlateTextFormat = plateTextFormat;
      Comment = plateText;
      EventTime = time;
      L = l;
      T = t;
      R = r;
      B = b;
      Speed = speed;
      Reliability = reliability;
      Direction = direction;
    }
    #endregion

    #region Содержание события

    // For an unread plate, the description is just the placeholder text. For a read plate, the
    // text is inserted into the localized PlateRecognizedDescription format.
    public override Gardalor.Events.EventTextDescription GetDescription(Gardalor.RealTimeFrameProviding.IToStringConverter converter)
    {
      string description;
      if (IsUnrecognizedPlateEvent)
        description = PlateText;
      else
        description = string.Format(EventDescriptions.PlateRecognizedDescription,
          PlateText);

      return new Gardalor.Events.EventTextDescription(description);
    }
    #endregion
  }
}
