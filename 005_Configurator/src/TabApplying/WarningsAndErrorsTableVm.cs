/*
 * Holds notifications for a warnings-and-errors table, with errors placed ahead of other types.
 * When a description is 600 characters or longer, it is shortened in place before the item is
 * stored. It is cut at the last comma that leaves room for the localized "and others" postfix, or,
 * if there is no such comma, truncated with an ellipsis.
 */
using System;
using System.Collections.ObjectModel;
using Gardalor.ClientServer.Config;
using GUISDK.Helpers;

namespace Configurator.TabApplying
{
    class WarningsAndErrorsTableVm : BaseViewModel
    {
        public WarningsAndErrorsTableVm()
        {
            Notifications = new ObservableCollection<NotificationItem>();
        }

        public ObservableCollection<NotificationItem> Notifications
        {
            get => NotifyPropertyGet(() => Notifications);
            private set => NotifyPropertySet(() => Notifications, value);
        }

        const int _maxLetterCountInTooltip = 600;

        public void Clear()
        {
            Notifications.Clear();
        }

        public void AddNotificationErrorsFirst(NotificationItem notificationItem)
        {
            notificationItem.Description = TrimDescriptionIfBigEnough(notificationItem.Description);

            if (notificationItem.Type == NotificationType.Error)
            {
                // Errors go to the front, so the newest error shows first; other types are
                // appended in arrival order.
                Notifications.Insert(0, notificationItem);
            }
            else
            {
                Notifications.Add(notificationItem);
            }
        }

        private string TrimDescriptionIfBigEnough(string notificationDescription)
        {
            var notificationDescriptionCopy = notificationDescription;

            // Lengths of 600 and above are trimmed; anything 599 characters or shorter passes
            // unchanged.
            if (notificationDescriptionCopy.Length < _maxLetterCountInTooltip)
                return notificationDescriptionCopy;

            string postfix = $" {Localization.Strings.Configurator.GeneralEditor.AndOthers}";

            // Starting the search at 600 minus the postfix length keeps prefix plus postfix within
            // the limit; for example, a 10-character postfix starts the backward search at index
            // 590.
            int indexOfCommaBeforeMaxLetters = FindCommaIndexNearIndex(notificationDescriptionCopy, _maxLetterCountInTooltip - postfix.Length);

            string newDescription;
            if (indexOfCommaBeforeMaxLetters == -1)
            {
                // With no comma, the first 597 characters plus "..." give exactly 600 characters.
                newDescription = notificationDescriptionCopy.Substring(0, _maxLetterCountInTooltip - "...".Length) + "...";
            }
            else
            {
                newDescription = notificationDescriptionCopy.Substring(0, indexOfCommaBeforeMaxLetters) + postfix;
            }

            return newDescription;
        }

        private int FindCommaIndexNearIndex(string description, int maxLettersCountInDescription)
        {
            // LastIndexOf searches backward from the given start index toward index 0 and returns
            // -1 if no comma lies in that range.
            return description.LastIndexOf(",", maxLettersCountInDescription, StringComparison.Ordinal);
        }
    }
}
