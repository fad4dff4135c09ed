/*
 * Provides a set of translated labels and messages and a long run of numbered Event properties,
 * all as read-only static properties. Each getter passes a literal two-segment key, the class name
 * and then the property name, to LocalizationManager.Instance.Translate and returns the result
 * without storing it. The numbered properties follow the same pattern, so Event17 reads
 * "OrionPlugin.Event17". The numbers appear only inside names and keys, and nothing here looks
 * text up by an integer. Properties can be read in any order.
 */
namespace Localization.Strings
{
    /// <summary>
    /// Static, with no fields and no nested classes, so every key here has exactly two segments.
    /// </summary>
    public static class OrionPlugin
    {
        /// <summary>
        /// Event, with no number, is its own key "OrionPlugin.Event", and is a different literal
        /// from "OrionPlugin.Event1" below; each is passed whole to Translate.
        /// </summary>
        public static string Event
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event");
            }
        }
		/// <summary>
		/// EventGenerator and Event are unrelated literals even though one name begins with the
		/// other.
		/// </summary>
		public static string EventGenerator
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.EventGenerator");
            }
        }
		/// <summary>
		/// ID and IDComp are separate literals; each is passed to Translate as a complete string.
		/// </summary>
		public static string ID
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.ID");
            }
        }
		public static string Server
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Server");
            }
        }
		/// <summary>
		/// Server, BD, User and Password are four independent keys; this class supplies only their
		/// text and holds no values for them.
		/// </summary>
		public static string BD
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.BD");
            }
        }
		public static string User
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.User");
            }
        }
		public static string Password
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Password");
            }
        }
		/// <summary>
		/// Settings and Apply are separate from properties with similar names in other classes; the
		/// "OrionPlugin." prefix keeps the keys apart.
		/// </summary>
		public static string Settings
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Settings");
            }
        }
		public static string Apply
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Apply");
            }
        }
		/// <summary>
		/// Returns label text only; no zone value is passed in or stored.
		/// </summary>
		public static string Zone
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Zone");
            }
        }
		/// <summary>
		/// Par1 through Par4 are not grouped together, because Zone, IDComp, DoorIndex and others
		/// sit between Par1 and Par2; placement does not matter, since each key is a full literal.
		/// </summary>
		public static string Par1
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Par1");
            }
        }
		public static string IDComp
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.IDComp");
            }
        }
		/// <summary>
		/// DoorIndex, RazdIndex and ReaderIndex return only label text; no index value is passed to
		/// Translate.
		/// </summary>
		public static string DoorIndex
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.DoorIndex");
            }
        }
		public static string RazdIndex
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.RazdIndex");
            }
        }
		/// <summary>
		/// HozOrgan and HozGuest are two independent keys, taken as spelled; a change to either
		/// literal must be matched in the language data.
		/// </summary>
		public static string HozOrgan
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.HozOrgan");
            }
        }
		public static string HozGuest
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.HozGuest");
            }
        }
		/// <summary>
		/// Par2, Par3 and Par4 are declared together here, after Par1 was declared earlier; all
		/// four are independent keys.
		/// </summary>
		public static string Par2
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Par2");
            }
        }
		public static string Par3
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Par3");
            }
        }
		public static string Par4
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Par4");
            }
        }
		public static string Mode
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Mode");
            }
        }
		public static string ReaderIndex
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.ReaderIndex");
            }
        }
		/// <summary>
		/// ComeIn and ComeOut are a pair of keys with no direction argument, so the caller reads
		/// the one it needs.
		/// </summary>
		public static string ComeIn
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.ComeIn");
            }
        }
		public static string ComeOut
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.ComeOut");
            }
        }
		/// <summary>
		/// Event1 begins the numbered run; each number is written by hand into both the property
		/// name and the literal, so a property and its key must be edited together, as with Event1
		/// and "OrionPlugin.Event1".
		/// </summary>
		public static string Event1
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event1");
            }
        }
		public static string Event2
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event2");
            }
        }
		public static string Event3
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event3");
            }
        }
		/// <summary>
		/// The run skips numbers: after Event3 the next property is Event17, and no property exists
		/// for 4 through 16. No method here takes a number, so each event text is reached only
		/// through its named property.
		/// </summary>
		public static string Event17
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event17");
            }
        }
		/// <summary>
		/// Event23 through Event33 are consecutive; Event34 has no property, so the run resumes at
		/// Event35.
		/// </summary>
		public static string Event23
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event23");
            }
        }
		public static string Event24
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event24");
            }
        }
		public static string Event25
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event25");
            }
        }
		public static string Event26
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event26");
            }
        }
		public static string Event27
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event27");
            }
        }
		public static string Event28
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event28");
            }
        }
		public static string Event29
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event29");
            }
        }
		public static string Event30
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event30");
            }
        }
		public static string Event31
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event31");
            }
        }
		public static string Event32
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event32");
            }
        }
		public static string Event33
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event33");
            }
        }
		/// <summary>
		/// Event35, Event36 and Event37 close the block that began at Event23; Event38 to Event40
		/// have no properties.
		/// </summary>
		public static string Event35
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event35");
            }
        }
		public static string Event36
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event36");
            }
        }
		public static string Event37
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event37");
            }
        }
		/// <summary>
		/// Event41, Event44, Event45 and Event47 are the only properties between 40 and 50.
		/// </summary>
		public static string Event41
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event41");
            }
        }
		public static string Event44
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event44");
            }
        }
		public static string Event45
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event45");
            }
        }
		public static string Event47
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event47");
            }
        }
		/// <summary>
		/// From Event67 the gaps widen: the properties are 67, 69, 70, 73, 76 and 78, and then 109
		/// and 110.
		/// </summary>
		public static string Event67
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event67");
            }
        }
		public static string Event69
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event69");
            }
        }
		public static string Event70
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event70");
            }
        }
		public static string Event73
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event73");
            }
        }
		public static string Event76
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event76");
            }
        }
		public static string Event78
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event78");
            }
        }
		/// <summary>
		/// Event109 and Event110 stand as a consecutive pair between Event78 and Event117.
		/// </summary>
		public static string Event109
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event109");
            }
        }
		public static string Event110
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event110");
            }
        }
		/// <summary>
		/// Event117, Event118 and Event119 are consecutive, then Event121 to Event123 follow, with
		/// no property for 120.
		/// </summary>
		public static string Event117
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event117");
            }
        }
		public static string Event118
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event118");
            }
        }
		public static string Event119
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event119");
            }
        }
		public static string Event121
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event121");
            }
        }
		public static string Event122
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event122");
            }
        }
		public static string Event123
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event123");
            }
        }
		/// <summary>
		/// Event126 and Event127 are followed by the single numbers 149, 152, 158 and 165 before
		/// the next consecutive block, which starts at 187.
		/// </summary>
		public static string Event126
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event126");
            }
        }
		public static string Event127
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event127");
            }
        }
		/// <summary>
		/// Event149, Event152, Event158 and Event165 each stand alone, with no property one number
		/// above or below.
		/// </summary>
		public static string Event149
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event149");
            }
        }
		public static string Event152
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event152");
            }
        }
		public static string Event158
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event158");
            }
        }
		public static string Event165
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event165");
            }
        }
		/// <summary>
		/// Event187 to Event191 form a consecutive block of five.
		/// </summary>
		public static string Event187
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event187");
            }
        }
		public static string Event188
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event188");
            }
        }
		public static string Event189
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event189");
            }
        }
		public static string Event190
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event190");
            }
        }
		public static string Event191
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event191");
            }
        }
		/// <summary>
		/// Event201 stands alone; the next block runs from Event214 to Event219 and is followed by
		/// Event222.
		/// </summary>
		public static string Event201
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event201");
            }
        }
		public static string Event214
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event214");
            }
        }
		public static string Event215
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event215");
            }
        }
		public static string Event216
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event216");
            }
        }
		public static string Event217
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event217");
            }
        }
		public static string Event218
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event218");
            }
        }
		public static string Event219
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event219");
            }
        }
		/// <summary>
		/// Event222 is isolated; the next property, Event238, starts another consecutive block.
		/// </summary>
		public static string Event222
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event222");
            }
        }
		/// <summary>
		/// Event238 to Event242 are consecutive, then Event250 and Event251 follow.
		/// </summary>
		public static string Event238
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event238");
            }
        }
		public static string Event239
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event239");
            }
        }
		public static string Event240
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event240");
            }
        }
		public static string Event241
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event241");
            }
        }
		public static string Event242
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event242");
            }
        }
		/// <summary>
		/// Event250 and Event251 form a pair; Event252 to Event264 have no properties.
		/// </summary>
		public static string Event250
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event250");
            }
        }
		public static string Event251
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event251");
            }
        }
		/// <summary>
		/// Event265 is followed by Event270 to Event274 and then by Event280 and Event281.
		/// </summary>
		public static string Event265
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event265");
            }
        }
		public static string Event270
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event270");
            }
        }
		public static string Event271
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event271");
            }
        }
		public static string Event272
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event272");
            }
        }
		public static string Event273
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event273");
            }
        }
		public static string Event274
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event274");
            }
        }
		/// <summary>
		/// Event280 and Event281 are the last properties below one thousand.
		/// </summary>
		public static string Event280
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event280");
            }
        }
		public static string Event281
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event281");
            }
        }
		/// <summary>
		/// Event1035 opens the four-digit numbers; there are no properties between Event281 and
		/// Event1035.
		/// </summary>
		public static string Event1035
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event1035");
            }
        }
		/// <summary>
		/// Event1133 and Event1136 are the only properties between 1100 and 1200.
		/// </summary>
		public static string Event1133
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event1133");
            }
        }
		public static string Event1136
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event1136");
            }
        }
		/// <summary>
		/// Event1204 and Event1205 are consecutive; Event1211 and Event1212 are declared further
		/// down, after the connection messages, which has no effect on their lookup.
		/// </summary>
		public static string Event1204
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event1204");
            }
        }
		public static string Event1205
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event1205");
            }
        }
		/// <summary>
		/// Event1531 to Event1533 are consecutive and are the highest numbers in the class.
		/// </summary>
		public static string Event1531
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event1531");
            }
        }
		public static string Event1532
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event1532");
            }
        }
		public static string Event1533
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event1533");
            }
        }
		/// <summary>
		/// TestConnection, TryConnect, SuccessConnect and FailedConnect are four independent keys;
		/// this class does not connect to anything or choose a message by result, and returns only
		/// the text for the property read.
		/// </summary>
		public static string TestConnection
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.TestConnection");
            }
        }
		public static string SuccessConnect
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.SuccessConnect");
            }
        }
		public static string FailedConnect
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.FailedConnect");
            }
        }
		public static string TryConnect
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.TryConnect");
            }
        }
		/// <summary>
		/// The property name and the literal are spelled identically; changing either one alone
		/// makes them diverge, and a changed literal means a different key is looked up.
		/// </summary>
		public static string NullFileds
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.NullFileds");
            }
        }
		/// <summary>
		/// Adding an event text means adding a new property whose literal is "OrionPlugin.Event"
		/// followed by its number, plus an entry in the language data.
		/// </summary>
		public static string Event1211
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event1211");
            }
        }
		/// <summary>
		/// Like every getter here, it returns the Translate result directly, with no check or
		/// fallback in this class; how a key with no entry is handled depends on
		/// LocalizationManager.
		/// </summary>
		public static string Event1212
        {
            get
            {
                return LocalizationManager.Instance.Translate("OrionPlugin.Event1212");
            }
        }
    }
}
