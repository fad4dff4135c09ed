/*
 * Wraps a CarGroup for display. The constructor copies the group's name, id, Intercept and
 * OpenBarrier flags and colour into bindable properties, and keeps the source object in CarGroup.
 * Setting ArgbColor also rebuilds GroupsBrush from that colour.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using GUISDK.Helpers;
using PlateRecognition.Client.Common;
using PlateRecognition.Common;

namespace PlateRecognition.Client.CarDatabase
{
  internal class CarDatabaseGroupVm : BaseViewModel
  {
    private int _argbColor;

    public int ArgbColor
    {
      get => _argbColor;
      // A value of -1 means no colour and gives a transparent brush. Any other value is turned
      // into a Color by BrushColorIntConverterHelper. That single colour is then wrapped in a
      // one-item list to build GroupsBrush.
      set
      {
        _argbColor = value;
        Color cheapColor = _argbColor == -1 ? Colors.Transparent : BrushColorIntConverterHelper.GetColorFromInt(ArgbColor);
        GroupsBrush = BrushColorIntConverterHelper.GetBrushFromColor(new List<Color> { cheapColor });
      }
    }

    public Guid Id { get; }

    public string Name
    {
      get => NotifyPropertyGet(() => Name);
      set => NotifyPropertySet(() => Name, value);
    }

    public DrawingBrush GroupsBrush
    {
      get => NotifyPropertyGet(() => GroupsBrush);
      set => NotifyPropertySet(() => GroupsBrush, value);
    }

    public bool IsBarrierAccess
    {
      get => NotifyPropertyGet(() => IsBarrierAccess);
      set => NotifyPropertySet(() => IsBarrierAccess, value);
    }

    public bool IsAlarm
    {
      get => NotifyPropertyGet(() => IsAlarm);
      set => NotifyPropertySet(() => IsAlarm, value);
    }

    public ICommand DoubleClickCommand
    {
      get => NotifyPropertyGet(() => DoubleClickCommand);
      set => NotifyPropertySet(() => DoubleClickCommand, value);
    }

    public CarGroup CarGroup { get; private set; }

    public CarDatabaseGroupVm(CarGroup carGroup)
    {
      CarGroup = carGroup;
      Name = carGroup.Name;
      Id = carGroup.Id;
      IsAlarm = carGroup.Intercept;
      IsBarrierAccess = carGroup.OpenBarrier;
      // Assigning through the property rather than the field means GroupsBrush is built during
      // construction.
      ArgbColor = carGroup.Color;
    }
  }
}
