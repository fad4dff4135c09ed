/*
 * Builds the item lists for the device-selection combo boxes: brand names with a fixed set of top
 * brands first, the device types one brand offers, and the models of one brand for one chosen
 * type. GetAllSortedBrands sorts the brand names with BrandNameComparer. AddTopBrandsItems then
 * takes the leading run of top brands off the sorted list, and AddOtherBrands takes what remains,
 * so these two must run in that order on the same list. GetDevicesTypesWithNameForSelectedBrand
 * and GetSelectedSortedModels both classify each model of a brand through IDeviceInfoProvider as
 * DVR, video server or doorphone. The type labels come from DeviceTypes by fixed index. The
 * remaining helpers look up an item by type, or infer a type from a channel's settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Gardalor.Config;
using Gardalor.IpDevices.Registration;
using Configurator.Common;
using Localization.Strings.Configurator;

namespace Configurator.TabCameras.TabConnection
{
  // The editor's strings (the view Configurator.TabCameras.ChannelSettingsEditor would take the name first).
  using ChannelSettingsEditor = Localization.Strings.Configurator.ChannelSettingsEditor;

  /// <summary>
  /// Orders brand names so that those in TopBrandNames precede all others, using a case-insensitive
  /// invariant-culture comparison inside each group.
  /// </summary>
  internal class BrandNameComparer : IComparer<string>
  {
    /// <summary>
    /// Registration info keyed by device type id; when it is null, TopBrandNames stays empty and
    /// Compare reduces to a plain case-insensitive comparison.
    /// </summary>
    private readonly Dictionary<Guid, DevType_RegInfo> _allModels;


    public readonly List<string> TopBrandNames;


    public BrandNameComparer(Dictionary<Guid, DevType_RegInfo> allModels)
    {
      _allModels = allModels;
      // Built once here, so later changes to the dictionary do not change which brands count as
      // top brands.
      TopBrandNames = GetTopBrands();
    }


    private List<string> GetTopBrands()
    {
      var topBrandsModelsGuids = new List<Guid>
                                 {
                                   DeviceHelper.PerseeDeviceGuid, DeviceHelper.HttpDeviceGuid,
                                   DeviceHelper.OnvifDeviceGuid, DeviceHelper.PsiaDeviceGuid,
                                   DeviceHelper.RtpDeviceGuid
                                 };
      var topBrandsList = new List<string>();
      if (_allModels == null)
      {
        return topBrandsList;
      }
      // Guids missing from the map are skipped, so the list can hold fewer than five names or
      // none; its order follows the guid list.
      foreach (var topBrandId in topBrandsModelsGuids)
      {
        if (_allModels.ContainsKey(topBrandId))
        {
          topBrandsList.Add(_allModels[topBrandId].DevTypeBrandName);
        }
      }
      return topBrandsList;
    }


    /// <summary>
    ///   Compare two Brand Names in this comparer.
    /// </summary>
    /// <returns> returns the result of comparing the input </returns>
    public int Compare(string brandName1, string brandName2)
    {
      // Identical strings, including two nulls, return 0 before any membership test. For a top
      // brand A and a non-top brand B the result is -1 even when B is alphabetically earlier.
      if (brandName1 == brandName2)
      {
        return 0;
      }

      if (TopBrandNames.Contains(brandName1) &&
          TopBrandNames.Contains(brandName2))
      {
        return String.Compare(brandName1, brandName2, StringComparison.InvariantCultureIgnoreCase);
      }
      if (TopBrandNames.Contains(brandName1))
      {
        return -1;
      }

      if (TopBrandNames.Contains(brandName2))
      {
        return 1;
      }

      return String.Compare(brandName1, brandName2, StringComparison.InvariantCultureIgnoreCase);
    }
  }


  internal static class DeviceItemsBuilder
  {
    /// <summary>
    /// Maps each item type to the index of its label in DeviceTypes; both collections use the same
    /// order.
    /// </summary>
    public static Dictionary<DeviceItemType, int> DeviceTypeDictionary = new Dictionary<DeviceItemType, int>
                                                                                  {
                                                                                    { DeviceItemType.Camera, 0 },
                                                                                    { DeviceItemType.VideoServer, 1 },
                                                                                    { DeviceItemType.Recorder, 2 },
                                                                                    { DeviceItemType.Doorphone, 3 }
                                                                                  };


    /// <summary>
    /// Labels are read from the resources once, when the type is initialized. Index 0..3 means
    /// Camera, VideoServer, Recorder, Doorphone, and GetDevicesTypesWithNameForSelectedBrand
    /// indexes them directly, so reordering this list pairs labels with the wrong types.
    /// </summary>
    public static List<string> DeviceTypes { get; } = new List<string>
                                                      {
                                                        ChannelSettingsEditor.Camera,
                                                        ChannelSettingsEditor.Videoserver,
                                                        ChannelSettingsEditor.VideoRegistratorWithLicense,
                                                        ChannelSettingsEditor.Doorphone
                                                      };


    /// <summary>
    /// Returns an empty list when the provider gives null or no brand names.
    /// </summary>
    public static List<ComboboxDeviceItem> GetAllSortedBrands(IAllDevicesInfo allDevicesInfo)
    {
      var brandNamesList = new List<ComboboxDeviceItem>();
      var tempList = allDevicesInfo.GetDevBrandNames();
      if (tempList == null)
      {
        return brandNamesList;
      }

      var brandNamesComparer = new BrandNameComparer(allDevicesInfo.GetDevModelReferences());

      // Sorts the list from GetDevBrandNames in place; the helpers below also remove entries from
      // it. The comparer puts all top brands in one leading run, which AddTopBrandsItems relies
      // on.
      tempList.Sort(brandNamesComparer);
      if (tempList.Count == 0)
      {
        return new List<ComboboxDeviceItem>();
      }

      // AddTopBrandsItems removes the names it adds, so AddOtherBrands sees only the rest and no
      // brand is added twice.
      AddTopBrandsItems(brandNamesComparer, tempList, brandNamesList);
      AddOtherBrands(tempList, brandNamesList);


      return brandNamesList;
    }


    /// <summary>
    /// Returns label-to-type pairs for the brand, or an empty map when it has no models. Camera is
    /// added for any brand with models. For example, a brand whose only model is a DVR yields
    /// Camera, VideoServer and Recorder.
    /// </summary>
    public static Dictionary<string, DeviceItemType> GetDevicesTypesWithNameForSelectedBrand
      (string selectedBrandName, IDeviceInfoProvider deviceInfoProvider, IAllDevicesInfo allDevicesInfo)
    {
      var deviceTypesList = new Dictionary<string, DeviceItemType>(DeviceTypes.Count);
      var anyVideoServers = false;
      var anyLicenceRecorders = false;
      var anyDoorphone = false;
      var devModelRefs = allDevicesInfo.GetModelsList(selectedBrandName);

      foreach (var devTypeId in devModelRefs)
      {
        var deviceIsDvr = deviceInfoProvider.DeviceIsDvr(devTypeId);
        // A DVR also counts as a video server, so Recorder never appears without VideoServer.
        var someVideoServers = deviceInfoProvider.DeviceIsVideoServer(devTypeId) || deviceIsDvr;
        var deviceIsDoorphone = deviceInfoProvider.DeviceIsDoorphone(devTypeId);

        if (someVideoServers)
        {
          anyVideoServers = true;
        }

        if (deviceIsDvr)
        {
          anyLicenceRecorders = true;
        }

        if (deviceIsDoorphone)
        {
          anyDoorphone = true;
        }
      }

      if (devModelRefs.Count != 0)
      {
        deviceTypesList.Add(DeviceTypes[0], DeviceItemType.Camera);
        if (anyVideoServers)
        {
          deviceTypesList.Add(DeviceTypes[1], DeviceItemType.VideoServer);
        }

        if (anyLicenceRecorders)
        {
          deviceTypesList.Add(DeviceTypes[2], DeviceItemType.Recorder);
        }

        if (anyDoorphone)
        {
          deviceTypesList.Add(DeviceTypes[3], DeviceItemType.Doorphone);
        }
      }

      return deviceTypesList;
    }


    /// <summary>
    /// Linear search for the first non-null item whose TypeId and ItemType both match; returns null
    /// when none does, so callers must handle null.
    /// </summary>
    public static ComboboxDeviceItem GetDeviceItemFromModelsByItemType(List<ComboboxDeviceItem> cameraModelsList,
      DeviceItemType selectedItemType, Guid devTypeId)
    {
      foreach (var comboBoxItem in cameraModelsList)
      {
        if ((comboBoxItem != null) &&
            (devTypeId == comboBoxItem.TypeId) &&
            (comboBoxItem.ItemType == selectedItemType))
        {
          return comboBoxItem;
        }
      }

      return null;
    }


    public static ComboboxDeviceItem GetSelectedDeviceItemTypeByItemType(ObservableCollection<ComboboxDeviceItem> deviceTypesList, DeviceItemType selectedItemType)
    {
      // Yields the first non-null item of the given type, or null.
      return deviceTypesList.Where(comboBoxItem => comboBoxItem != null).FirstOrDefault(comboBoxItem => selectedItemType == comboBoxItem.ItemType);
    }

    /// <summary>
    /// Infers the item type from saved channel settings.
    /// </summary>
    public static DeviceItemType GetDeviceItemFromModelsBySecChannel(IChannelConnectionSettings chDef,
      BasicCameraSettingsVm basicCameraSettingsVm)
    {
      // Only a true doorphone flag short-circuits; null and false both fall through to the server
      // and license checks.
      if (basicCameraSettingsVm.IsDoorphone != null)
      {
        if (basicCameraSettingsVm.IsDoorphone == true)
        {
          return DeviceItemType.Doorphone;
        }
      }
      // Neither multi-channel nor licensed gives Camera, multi-channel only gives VideoServer, and
      // licensed only gives Recorder.
      if (!chDef.IsMultiChannelServer && !chDef.ChannelGeneralSettings.IsSpecialRecorderLicenseActive)
      {
        return DeviceItemType.Camera;
      }
      if (chDef.IsMultiChannelServer && !chDef.ChannelGeneralSettings.IsSpecialRecorderLicenseActive)
      {
        return DeviceItemType.VideoServer;
      }
      if (!chDef.IsMultiChannelServer && chDef.ChannelGeneralSettings.IsSpecialRecorderLicenseActive)
      {
        return DeviceItemType.Recorder;
      }
      // Reached when the channel is both multi-channel and licensed.
      return DeviceItemType.None;
    }


    /// <summary>
    /// Creates one item per model of the brand that matches the selected type, sorted by name.
    /// </summary>
    public static List<ComboboxDeviceItem> GetSelectedSortedModels(string selectedBrandName,
      DeviceItemType selectedTypeDevice, IDeviceInfoProvider deviceInfoProvider, IAllDevicesInfo allDevicesInfo)
    {
      var devModelRefs = allDevicesInfo.GetModelsList(selectedBrandName);
      var resultedList = new List<ComboboxDeviceItem>(devModelRefs.Count);
      var tempList = new List<ComboboxDeviceItem>(devModelRefs.Count);
      var anyVideoServers = false;
      var anyLicenceRecorders = false;
      var anyDoorphone = false;
      foreach (var devTypeId in devModelRefs)
      {
        var deviceIsDvr = deviceInfoProvider.DeviceIsDvr(devTypeId);
        // Same classification as GetDevicesTypesWithNameForSelectedBrand: DVRs count as video
        // servers.
        var someVideoServers = deviceInfoProvider.DeviceIsVideoServer(devTypeId) || deviceInfoProvider.DeviceIsDvr(devTypeId);
        var deviceIsDoorphone = deviceInfoProvider.DeviceIsDoorphone(devTypeId);
        var devTypeName = deviceInfoProvider.GetDeviceModelName(devTypeId);
        // With Camera selected, every model of the brand becomes a Camera item, whatever its kind.
        if (selectedTypeDevice == DeviceItemType.Camera)
        {
          var comboBoxCameraModelItem = ComboboxDeviceItem.CreateDeviceItem(devTypeId, devTypeName, DeviceItemType.Camera);
          tempList.Add(comboBoxCameraModelItem);
        }

        if (someVideoServers && (selectedTypeDevice == DeviceItemType.VideoServer))
        {
          var comboBoxVideoSrvModelItem = ComboboxDeviceItem.CreateDeviceItem(devTypeId, devTypeName, DeviceItemType.VideoServer);
          tempList.Add(comboBoxVideoSrvModelItem);
          anyVideoServers = true;
        }

        if (deviceIsDvr && (selectedTypeDevice == DeviceItemType.Recorder))
        {
          var comboBoxDvrModelItem = ComboboxDeviceItem.CreateDeviceItem(devTypeId, devTypeName, DeviceItemType.Recorder);
          tempList.Add(comboBoxDvrModelItem);
          anyLicenceRecorders = true;
        }

        if (deviceIsDoorphone && (selectedTypeDevice == DeviceItemType.Doorphone))
        {
          var comboBoxDoorphoneModelItem = ComboboxDeviceItem.CreateDeviceItem(devTypeId, devTypeName, DeviceItemType.Doorphone);
          tempList.Add(comboBoxDoorphoneModelItem);
          anyDoorphone = true;
        }

      }

      // Ordinal comparison is case-sensitive and culture-independent, so "Z100" sorts before
      // "a200"; brand names above are compared ignoring case.
      tempList.Sort((cbi1, cbi2) => String.CompareOrdinal(cbi1.Name, cbi2.Name));

      // Only one branch runs for a given selection, and tempList holds only items of that type.
      if (selectedTypeDevice == DeviceItemType.Camera)
      {
        AddAllCameras(tempList, resultedList);
      }

      if (selectedTypeDevice == DeviceItemType.VideoServer)
      {
        AddAllVideoServers(anyVideoServers, resultedList, tempList);
      }

      if (selectedTypeDevice == DeviceItemType.Recorder)
      {
        AddAllLicenseRecorders(anyLicenceRecorders, resultedList, tempList);
      }

      if (selectedTypeDevice == DeviceItemType.Doorphone)
      {
        AddAllDoorphones(anyDoorphone, resultedList, tempList);
      }

      return resultedList;
    }


    /// <summary>
    /// The flag is true exactly when at least one Recorder item was created, so this adds either
    /// all recorder items or nothing.
    /// </summary>
    private static void AddAllLicenseRecorders(bool anyOnlyRecorderLicense, List<ComboboxDeviceItem> resultedList,
      List<ComboboxDeviceItem> tempList)
    {
      if (!anyOnlyRecorderLicense)
      {
        return;
      }

      resultedList.AddRange(tempList.Where(comboBoxItem => comboBoxItem.ItemType == DeviceItemType.Recorder));
    }


    /// <summary>
    /// Same pattern as AddAllLicenseRecorders, for video server items.
    /// </summary>
    private static void AddAllVideoServers(bool anyVideoServers, List<ComboboxDeviceItem> resultedList,
      List<ComboboxDeviceItem> tempList)
    {
      if (!anyVideoServers)
      {
        return;
      }

      resultedList.AddRange(tempList.Where(comboBoxItem => comboBoxItem.ItemType == DeviceItemType.VideoServer));
    }


    /// <summary>
    /// Camera items have no flag, so an empty tempList is the only early exit.
    /// </summary>
    private static void AddAllCameras(List<ComboboxDeviceItem> tempList, List<ComboboxDeviceItem> resultedList)
    {
      if (!tempList.Any())
      {
        return;
      }

      resultedList.AddRange(tempList.Where(comboBoxItem => comboBoxItem.ItemType == DeviceItemType.Camera));
    }


    /// <summary>
    /// Same pattern, for doorphone items.
    /// </summary>
    private static void AddAllDoorphones(bool anyDoorphone, List<ComboboxDeviceItem> resultedList, List<ComboboxDeviceItem> tempList)
    {
      if (!anyDoorphone)
      {
        return;
      }

      resultedList.AddRange(tempList.Where(comboBoxItem => comboBoxItem.ItemType == DeviceItemType.Doorphone));
    }


    /// <summary>
    /// Appends the leading run of names that start with a digit, removes them from tempList, then
    /// appends the remaining names, keeping the sorted order.
    /// </summary>
    private static void AddOtherBrands(List<string> tempList, List<ComboboxDeviceItem> brandNamesList)
    {
      if (!tempList.Any())
      {
        return;
      }

      var digits = @"0123456789";
      var iterIndex = 0;
      foreach (var brandName in tempList)
      {
        // Indexing by iterIndex reads the same element as brandName, because the list is not
        // changed until the loop ends.
        var firstChar = tempList[iterIndex].First();
        if (!digits.Contains(firstChar))
        {
          // Stops at the first name not led by a digit; any later digit-led names are added in the
          // final step.
          break;
        }

        var comboBoxItem = ComboboxDeviceItem.CreateBrandItem(brandName);
        brandNamesList.Add(comboBoxItem);
        iterIndex++;
      }

      if (iterIndex >= 0)
      {
        tempList.RemoveRange(0, iterIndex);
      }

      // Whatever is left is appended in its sorted order.
      var otherModelItems = tempList.Select(ComboboxDeviceItem.CreateBrandItem);
      brandNamesList.AddRange(otherModelItems);
    }


    /// <summary>
    /// Appends the leading run of top brand names, which is contiguous only because tempList was
    /// sorted with the same comparer. Makes no change when either list is empty.
    /// </summary>
    private static void AddTopBrandsItems(BrandNameComparer brandNamesComparer, List<string> tempList, List<ComboboxDeviceItem> brandNamesList)
    {
      if (!tempList.Any())
      {
        return;
      }

      if (!brandNamesComparer.TopBrandNames.Any())
      {
        return;
      }

      var iterIndex = 0;
      foreach (var modelName in tempList)
      {
        if (!brandNamesComparer.TopBrandNames.Contains(modelName))
        {
          // The first non-top name ends the run.
          break;
        }

        var comboBoxItem = ComboboxDeviceItem.CreateBrandItem(modelName);
        brandNamesList.Add(comboBoxItem);
        iterIndex++;
      }

      if (iterIndex >= 0)
      {
        // Removes exactly the names added above, leaving the rest for AddOtherBrands.
        tempList.RemoveRange(0, iterIndex);
      }
    }
  }
}
