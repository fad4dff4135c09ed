/*
 * Holds one licence option row, with its name, its licensed value and its used count, and flags
 * the row when usage exceeds the licence.
 */
using Convert = System.Convert;
using GUISDK.Helpers;

namespace Configurator.TabServers.OneServerInfo
{
    internal class LicParamsItemVm : BaseViewModel
    {
        /// <summary>
        /// An empty usedCount skips the check and leaves IsCountLicensesExceeded false. Otherwise
        /// both strings are parsed as Int32: used "12" against value "10" sets the flag. A null
        /// string parses as 0, and non-numeric text throws FormatException.
        /// </summary>
        public LicParamsItemVm(string optionName, string optionValue, string usedCount)
        {
            OptionName = optionName;
            OptionValue = optionValue;
            UsedCount = usedCount;
            if (UsedCount == string.Empty)
                return;
            IsCountLicensesExceeded = Convert.ToInt32(UsedCount) > Convert.ToInt32(OptionValue);
        }

        public string OptionName
        {
            get { return NotifyPropertyGet(() => OptionName); }
            private set { NotifyPropertySet(() => OptionName, value); }
        }

        public string UsedCount
        {
            get { return NotifyPropertyGet(() => UsedCount); }
            set { NotifyPropertySet(() => UsedCount, value); }
        }

        public string OptionValue
        {
            get { return NotifyPropertyGet(() => OptionValue); }
            set { NotifyPropertySet(() => OptionValue, value); }
        }

        public bool IsCountLicensesExceeded
        {
            get { return NotifyPropertyGet(() => IsCountLicensesExceeded); }
            set { NotifyPropertySet(() => IsCountLicensesExceeded, value); }
        }


    }
}
