/*
 * Defines the event that commands a barrier to open. It is saved to the special and unified logs
 * and exposed in the HTTP API. It carries the sender name as a char array and a flag for automatic
 * generation. Its description picks the automatic or the manual localized text from that flag.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;
using Localization.Strings.UnifiedLog;

namespace AutoVPRSPlugin
{
  [Serializable]
  [EventSaveable(EventSaveMode.SpecialAndUnifiedLog, "cmdUpBarrier", EventGenerationFrequency.Low)]
  [EventIsUsedInHttpApi]
  [EventLocalizedName("AutoVPRSPlugin.Messages.BarrierNeedOpened")]
  [EventSource("5E779E1C-6AC9-4561-A004-1F4B11760B31")]
  [EventSource("b102c212-4e53-3ba0-83a3-e761274bcba9")]
  [Guid("99FFF35A-0902-4AB3-A6CF-74CEA73DFFD6")]
  [EventTreePath(new string[] { "EventTree.Analysers", "EventTree.AutoVPRSPlugin" })]
  public class CmdUpBarrierEvent : CmdBarrierEvent
  {
    [EventFieldSaveableOrScenariesUsable(1, true)]
    [EventFieldIsUsedInHttpApi]
    public char[] senderName;

    [EventFieldSaveableOrScenariesUsable(0, true, true)]
    [EventFieldIsUsedInHttpApi]
    public bool IsGeneratedAutomatic;

    public CmdUpBarrierEvent()
      : base()
    {
      // An empty array keeps senderName non-null for an event built without arguments.
      senderName = string.Empty.ToCharArray();
      IsGeneratedAutomatic = false;
    }

    public CmdUpBarrierEvent(string senderName, bool isGeneratedAutomatic)
      : base()
    {
      // this. is needed because the parameter shadows the field. A null senderName throws
      // NullReferenceException.
      this.senderName = senderName.ToCharArray();
      this.IsGeneratedAutomatic = isGeneratedAutomatic;
    }

    #region Содержание события

    // The converter is not used; the text depends only on IsGeneratedAutomatic.
    public override Gardalor.Events.EventTextDescription GetDescription(Gardalor.RealTimeFrameProviding.IToStringConverter converter)
    {
      return new Gardalor.Events.EventTextDescription(IsGeneratedAutomatic
        ? EventDescriptions.CmdUpBarrierAutomaticDescription
        : EventDescriptions.CmdUpBarrierManualDescription);
    }
    #endregion
  }
}
