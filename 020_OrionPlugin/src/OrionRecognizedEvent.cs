/*
 * Event raised by OrionEventProcessor for each new database row. The class attributes register it
 * with the host's event system, its HTTP API and a special save mode keyed orionproevents, and
 * each of the 13 public int fields carries a localized name, an HTTP API flag and a save or
 * scenario index. The constructor fills the fields from positional arguments, and GetDescription
 * turns them into localized text for display.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;



namespace OrionPlugin
{
    [Serializable]
    [EventLocalizedName("OrionPlugin.Event")]
    [Guid("17EE3457-8FC2-4C0F-B133-EF11D0C4F38C")]
    [EventIsUsedInHttpApi]
    [EventSaveable(EventSaveMode.Special, "orionproevents")]
    [EventTreePath("EventTree.Server", "EventTree.ServerEvents")]
    public class OrionRecognizedEvent : RawEvent
    {
        /// <summary>
        /// The save or scenario indices run from 0 to 12, each used once, but follow a different
        /// order from the declarations: Par1 is 2 and IDComp is 3. ID's value is also looked up in
        /// OrionEventIDs for its description.
        /// </summary>
        [EventFieldLocalizedName("OrionPlugin.ID")]
        [EventEnumDescriptionForIntField(typeof(OrionEventIDs))]
        [EventFieldSaveableOrScenariesUsable(0, false)]
        [EventFieldIsUsedInHttpApi]
        public int ID;
        
        /// <summary>
        /// Every field except ID holds -1 when its database column was NULL or not an integer,
        /// because OrionEventProcessor converts those columns with FromBDToInt.
        /// </summary>
        [EventFieldLocalizedName("OrionPlugin.Zone")]
        [EventFieldSaveableOrScenariesUsable(1, false)]
        [EventFieldIsUsedInHttpApi]
        public int Zone;
        
        [EventFieldSaveableOrScenariesUsable(2, false)]
        [EventFieldLocalizedName("OrionPlugin.Par1")]
        [EventFieldIsUsedInHttpApi]
        public int Par1;
        
        [EventFieldLocalizedName("OrionPlugin.IDComp")]
        [EventFieldIsUsedInHttpApi]
        [EventFieldSaveableOrScenariesUsable(3, false)]
        public int IDComp;
        
        [EventFieldSaveableOrScenariesUsable(4, false)]
        [EventFieldLocalizedName("OrionPlugin.DoorIndex")]
        [EventFieldIsUsedInHttpApi]
        public int DoorIndex;
        
        [EventFieldIsUsedInHttpApi]
        [EventFieldLocalizedName("OrionPlugin.RazdIndex")]
        [EventFieldSaveableOrScenariesUsable(5, false)]
        public int RazdIndex;
        
        [EventFieldLocalizedName("OrionPlugin.HozOrgan")]
        [EventFieldIsUsedInHttpApi]
        [EventFieldSaveableOrScenariesUsable(6, false)]
        public int HozOrgan;
        
        [EventFieldSaveableOrScenariesUsable(7, false)]
        [EventFieldIsUsedInHttpApi]
        [EventFieldLocalizedName("OrionPlugin.HozGuest")]
        public int HozGuest;
        
        [EventFieldLocalizedName("OrionPlugin.Par2")]
        [EventFieldSaveableOrScenariesUsable(8, false)]
        [EventFieldIsUsedInHttpApi]
        public int Par2;
        
        [EventFieldSaveableOrScenariesUsable(9, false)]
        [EventFieldLocalizedName("OrionPlugin.Par3")]
        [EventFieldIsUsedInHttpApi]
        public int Par3;

        [EventFieldIsUsedInHttpApi]
        [EventFieldSaveableOrScenariesUsable(10, false)]
        [EventFieldLocalizedName("OrionPlugin.Par4")]
        public int Par4;
        
        [EventFieldSaveableOrScenariesUsable(11, false)]
        [EventFieldLocalizedName("OrionPlugin.Mode")]
        [EventFieldIsUsedInHttpApi]
        public int Mode;
        
        [EventFieldLocalizedName("OrionPlugin.ReaderIndex")]
        [EventFieldSaveableOrScenariesUsable(12, false)]
        [EventFieldIsUsedInHttpApi]
        public int ReaderIndex;

        /// <summary>
        /// Parameters come as id, zone, idcomp, par1 to par4, doorindex, razdindex, hozorgan,
        /// hozguest, mode, readerindex, matching neither the declaration order nor the index order;
        /// all are int, so a swapped argument still compiles.
        /// </summary>
        public OrionRecognizedEvent(int id, int zone, int idcomp, int par1, int par2, int par3, int par4, int doorindex, int razdindex, int hozorgan, int hozguest, int mode, int readerindex)
        {
            this.ID = id;
            this.Zone = zone;
            this.IDComp = idcomp;
            this.DoorIndex = doorindex;
            this.RazdIndex = razdindex;
            this.HozOrgan = hozorgan;
            this.HozGuest = hozguest;
            this.Par1 = par1;
            this.Par2 = par2;
            this.Par3 = par3;
            this.Par4 = par4;
            this.Mode = mode;
            this.ReaderIndex = readerindex;
        }

        /// <summary>
        /// Builds a header from the localized format filled with ID, adds the OrionEventIDs
        /// description in parentheses only when it is non-empty, then starts a new line with twelve
        /// Label:value pairs separated by commas.
        /// </summary>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            var eventIdInfo = EnumDescriptionUtils.GetEnumDescriptionFromIntValue(typeof(OrionEventIDs), this.ID, Localization.LocalizationManager.Instance);

            string infoText = string.Format(Localization.Strings.UnifiedLog.EventDescriptions.OrionRecognizedDescription, this.ID);
            if (eventIdInfo.Description != string.Empty)
                infoText += $" ({eventIdInfo})";
            infoText += Environment.NewLine;
            // With Zone 3 and IDComp -1, for example, the second line begins with the Zone label
            // and :3, then the IDComp label and :-1.
            infoText += $"{Localization.Strings.OrionPlugin.Zone}:{Zone}, " +
                        $"{Localization.Strings.OrionPlugin.IDComp}:{IDComp}, " +
                        $"{Localization.Strings.OrionPlugin.Par1}:{Par1}, " +
                        $"{Localization.Strings.OrionPlugin.Par2}:{Par2}, " +
                        $"{Localization.Strings.OrionPlugin.Par3}:{Par3}, " +
                        $"{Localization.Strings.OrionPlugin.Par4}:{Par4}, " +
                        $"{Localization.Strings.OrionPlugin.DoorIndex}:{DoorIndex}, " +
                        $"{Localization.Strings.OrionPlugin.RazdIndex}:{RazdIndex}, " +
                        $"{Localization.Strings.OrionPlugin.HozOrgan}:{HozOrgan}, " +
                        $"{Localization.Strings.OrionPlugin.HozGuest}:{HozGuest}, " +
                        $"{Localization.Strings.OrionPlugin.Mode}:{Mode}, " +
                        $"{Localization.Strings.OrionPlugin.ReaderIndex}:{ReaderIndex}";

            return new EventTextDescription(infoText);
        }
    }
}
