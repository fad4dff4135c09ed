/*
 * View model for one recognized-plate entry in a scrollable car list. The constructor copies data
 * from a PlateRecognizedEvent and, when present, the matching car database record; without a
 * record only an empty group brush is set. Setting CarPanelAdditionalInfoType composes the
 * VisibleTableInfo line from those values, and the tooltip is rebuilt from them on demand. Equals
 * and CompareTo give list identity by time and channel, and order items newest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using AutoVPRSPlugin;
using GUISDK;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;
using PlateRecognition.Client.Common;
using PlateRecognition.Client.Report;
using PlateRecognition.Common;

namespace PlateRecognition.Client.Visualizing {
  class CarViewerPanelItemVm : BaseViewModel, IScrollableListViewItem {
    /// <summary>
    /// Converted from the stored event time on every read.
    /// </summary>
    public DateTime DateTimeLocal => DateTime.ToLocalTime();
    public DateTime DateTime { get; }
    public bool ShowAdditionalInfo {
      get => NotifyPropertyGet(() => ShowAdditionalInfo);
      set => NotifyPropertySet(() => ShowAdditionalInfo, value);
    }
    public double AdditionalInfoWidth {
      get => NotifyPropertyGet(() => AdditionalInfoWidth);
      set => NotifyPropertySet(() => AdditionalInfoWidth, value);
    }
    public double ItemWidth {
      get => NotifyPropertyGet(() => ItemWidth);
      set => NotifyPropertySet(() => ItemWidth, value);
    }
    public double ItemHeight {
      get => NotifyPropertyGet(() => ItemHeight);
      set => NotifyPropertySet(() => ItemHeight, value);
    }
    /// <summary>
    /// Write-only: each assignment recomputes VisibleTableInfo for the chosen mode. Values outside
    /// the three cases leave it unchanged.
    /// </summary>
    public CarPanelAdditionalInfoTypes CarPanelAdditionalInfoType {
      set {
        var info = string.Empty;
        switch (value) {
          // Joins the non-empty values of additional info, colour and model with ", "; for
          // example, empty info, colour "red" and model "sedan" give "red, sedan".
          case CarPanelAdditionalInfoTypes.AdditionalInfo:

            info += AdditionalInfo;
            if (!string.IsNullOrEmpty(CarColor)) {
              if (!string.IsNullOrEmpty(info))
                info += ", ";
              info += CarColor;
            }
            if (!string.IsNullOrEmpty(CarModel)) {
              if (!string.IsNullOrEmpty(info))
                info += ", ";
              info += CarModel;
            }
            VisibleTableInfo = info;
            break;
          // Long time pattern ("T") of the local time, a comma, then the direction text.
          case CarPanelAdditionalInfoTypes.TimeAndDirectionInfo:
            info += $"{DateTimeLocal.ToString("T")}, ";
            info += $"{CarUtils.GetDirectionStr(Direction)}";

            VisibleTableInfo = info;
            break;
          case CarPanelAdditionalInfoTypes.OwnerInfo:
            info += CarOwner;
            VisibleTableInfo = info;
            break;
        }
      }
    }
    public string VisibleTableInfo {
      get => NotifyPropertyGet(() => VisibleTableInfo);
      set => NotifyPropertySet(() => VisibleTableInfo, value);
    }
    public Guid ChannelId {
      get => NotifyPropertyGet(() => ChannelId);
      set => NotifyPropertySet(() => ChannelId, value);
    }
    public System.Windows.Input.ICommand DoubleClickCommand { get; set; }

    public string PlateStr {
      get => NotifyPropertyGet(() => PlateStr);
      set => NotifyPropertySet(() => PlateStr, value);
    }
    public string PlateStrWithSpaces {
      get => NotifyPropertyGet(() => PlateStrWithSpaces);
      set => NotifyPropertySet(() => PlateStrWithSpaces, value);
    }
    public DrawingBrush GroupsBrush {
      get => NotifyPropertyGet(() => GroupsBrush);
      set => NotifyPropertySet(() => GroupsBrush, value);
    }
    public bool HasInCarDatabase {
      get => NotifyPropertyGet(() => HasInCarDatabase);
      set => NotifyPropertySet(() => HasInCarDatabase, value);
    }
    public bool IsEditCatalogDisabled {
      get => NotifyPropertyGet(() => IsEditCatalogDisabled);
      set => NotifyPropertySet(() => IsEditCatalogDisabled, value);
    }
    public int Direction {
      get => NotifyPropertyGet(() => Direction);
      set => NotifyPropertySet(() => Direction, value);
    }
    public string CarModel {
      get => NotifyPropertyGet(() => CarModel);
      set => NotifyPropertySet(() => CarModel, value);
    }
    public string CarColor {
      get => NotifyPropertyGet(() => CarColor);
      set => NotifyPropertySet(() => CarColor, value);
    }
    public string AdditionalInfo {
      get => NotifyPropertyGet(() => AdditionalInfo);
      set => NotifyPropertySet(() => AdditionalInfo, value);
    }
    public string CarOwner {
      get => NotifyPropertyGet(() => CarOwner);
      set => NotifyPropertySet(() => CarOwner, value);
    }
    public string GroupsStr {
      get => NotifyPropertyGet(() => GroupsStr);
      set => NotifyPropertySet(() => GroupsStr, value);
    }
    public string ChannelName {
      get => NotifyPropertyGet(() => ChannelName);
      set => NotifyPropertySet(() => ChannelName, value);
    }
    public bool IsAlarm {
      get => NotifyPropertyGet(() => IsAlarm);
      set => NotifyPropertySet(() => IsAlarm, value);
    }
    /// <summary>
    /// The getter always rebuilds the text from the current fields; the setter only hands the value
    /// to NotifyPropertySet, which is what SetToolTip uses.
    /// </summary>
    public string TooltipText { get => GetTooltipTStr(); set => NotifyPropertySet(()=>TooltipText,value); }

    /// <summary>
    /// False for events flagged as unrecognized plates; fixed at construction.
    /// </summary>
    public bool IsRecognized { get; }


    /// <summary>
    /// nullableRecord may be null. It decides HasInCarDatabase and whether groups, model, colour,
    /// additional info and owner are filled.
    /// </summary>
    public CarViewerPanelItemVm(PlateRecognizedEvent ev, Guid channelId, CarRecord nullableRecord, IPluginClientToolSet pluginToolSet, bool isAlarm) {
      IsAlarm = isAlarm;
      DateTime = ev.EventTime;

      HasInCarDatabase = nullableRecord != null;

      // Editing is disabled whenever the tool set denies access to editing analyst plugins.
      IsEditCatalogDisabled = !pluginToolSet.CanAccessEditingAnalystPluginsInClient;

      ChannelId = channelId;

      Guid eventId = new Guid("C9D6D086-C965-4CF8-AEF6-85B3894E3A4A");
      IToStringConverter toStringConverter = pluginToolSet.ToStringConverter;

      string eventName;
      toStringConverter.TryConvertToEventName(eventId, out eventName);

      string channelName;
      toStringConverter.TryConvertToChannelName(channelId, out channelName);

      if (nullableRecord != null) {
        var colors = nullableRecord.Groups
          .Select(group => BrushColorIntConverterHelper.GetColorFromInt(group.Color))
          .ToList();
        GroupsBrush = BrushColorIntConverterHelper.GetBrushFromColor(colors);
        CarModel = nullableRecord.CarModel;
        CarColor = nullableRecord.CarColor;
        AdditionalInfo = nullableRecord.AdditionalInfo;
        // Owner is second, first and third name joined by spaces. Because the spaces are always
        // there, the string is never empty when a record exists, so the tooltip then always shows
        // the name line.
        CarOwner = $"{nullableRecord.CarOwnerSecondName} {nullableRecord.CarOwnerFirstName} {nullableRecord.CarOwnerThirdName}";

        // Group names joined with ", ", for example "Staff, Guests"; empty when the record has no
        // groups.
        var groupsStr = string.Empty;
        foreach (var group in nullableRecord.Groups) {
          if (!string.IsNullOrEmpty(groupsStr))
            groupsStr += ", ";
          groupsStr += group.Name;
        }
        GroupsStr = groupsStr;
      } else {
        GroupsBrush = BrushColorIntConverterHelper.GetBrushFromColor(new List<Color>());
      }

      // PlateStrWithSpaces holds the grouped display form from PlateNumberHelper, and PlateStr
      // holds the raw recognized text.
      var formattedPlateString = PlateNumberHelper.GetFormattedPlateString(ev.PlateText, ev.PlateTextFormat);
      PlateStrWithSpaces = formattedPlateString;
      PlateStr = ev.PlateText;
      Direction = ev.Direction;
      IsRecognized = !ev.IsUnrecognizedPlateEvent;
      ChannelName = channelName;
    }

    /// <summary>
    /// Pushes a freshly built tooltip through the TooltipText setter.
    /// </summary>
    public void SetToolTip() {
      TooltipText = GetTooltipTStr();
    }


    /// <summary>
    /// Items match when event time and channel are equal; plate text is not compared.
    /// </summary>
    public bool Equals(IScrollableListViewItem newScrollableListViewItem) {
      var other = newScrollableListViewItem as CarViewerPanelItemVm;
      return other != null &&
             this.DateTime == other.DateTime && this.ChannelId == other.ChannelId;
    }

    /// <summary>
    /// Negated comparisons put newer items first: an item at 10:00 against one at 09:00 gets -1 and
    /// sorts ahead. Equal times fall back to a reversed ordinal plate comparison. An argument that
    /// is not an IScrollableListViewItem yields -1.
    /// </summary>
    public int CompareTo(object obj) {
      var iScrollableListViewItem = obj as IScrollableListViewItem;
      if (iScrollableListViewItem == null)
        return -1;
      var compareTo = -this.DateTime.CompareTo(iScrollableListViewItem.DateTime);
      if (compareTo != 0)
        return compareTo;
      return -string.Compare(this.PlateStr, (iScrollableListViewItem as CarViewerPanelItemVm).PlateStr, StringComparison.Ordinal);
    }

    /// <summary>
    /// The date and direction lines are always present. Alarm, owner, groups, model, colour and
    /// additional info lines are added only when set, each as a label followed by a newline and a
    /// tab-indented value.
    /// </summary>
    private string GetTooltipTStr() {
      var tHint = $"{Strings.AutoVPRSPlugin.Reports.DateTime}:\n\t{DateTimeLocal}";
      if (IsAlarm)
        tHint += $"\n{Strings.AutoVPRSPlugin.Reports.AlarmTooltip}";
      if (!string.IsNullOrEmpty(CarOwner))
        tHint += $"\n{Strings.AutoVPRSPlugin.Reports.FullName}:\n\t{CarOwner}";
      if (!string.IsNullOrEmpty(GroupsStr))
        tHint += $"\n{Strings.AutoVPRSPlugin.Reports.Groups}:\n\t{GroupsStr}";
      if (!string.IsNullOrEmpty(CarModel))
        tHint += $"\n{Strings.AutoVPRSPlugin.Reports.Model}:\n\t{CarModel}";
      if (!string.IsNullOrEmpty(CarColor))
        tHint += $"\n{Strings.AutoVPRSPlugin.Reports.Color}:\n\t{CarColor}";
      if (!string.IsNullOrEmpty(AdditionalInfo))
        tHint += $"\n{Strings.AutoVPRSPlugin.Reports.AdditionalINfo}:\n\t{AdditionalInfo}";
      tHint += $"\n{Strings.AutoVPRSPlugin.Reports.Direction}:\n\t{CarUtils.GetDirectionStr(Direction)}";
      return tHint;
    }
  }
}
