/*
 * Formats the active Guardant dongle for display: ToText requires the protection object, its
 * active dongle and its dongle information to be non-null, then joins the dongle id in hex with
 * owner and firmware version.
 */
using System;
using Dalledor.AppUtility;
using Dalledor.Verify;


namespace Recar2.Protection
{
    internal static class ProtectionExtensions
    {
        /// <summary>
        /// Получить текстовое описание данных ключа защиты.
        /// </summary>
        public static String ToText(this GuardantProtection gp)
        {
            Argument.IsNotNull(gp, nameof(gp));
            Argument.IsNotNull(gp.ActiveDongle, nameof(gp.ActiveDongle));
            Argument.IsNotNull(gp.DongleInformation, nameof(gp.DongleInformation));

            return $"id: {gp.ActiveDongle.Id:X}, owner: {gp.DongleInformation.Owner}, firmware: {gp.DongleInformation.FirmwareVersion}";
        }
    }
}
