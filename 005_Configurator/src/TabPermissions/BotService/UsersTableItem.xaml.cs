/*
 * Holds one messenger row of a user table, keeping IsActive in step with State. Setting State to
 * any value other than Inactive marks the row active. Every IsActive assignment invokes
 * ActiveChanged, so each State change notifies the listener once, even when IsActive keeps its
 * value.
 */
using System;
using System.Windows.Controls;
using Gardalor.Config;
using Gardalor.GUI;
using GUISDK.Helpers;
using Gardalor.MessengerBotIntegration.DataTransferObject;

namespace Configurator.TabPermissions.BotService
{
    public class UsersTableItem : BaseViewModel
    {
        public Action ActiveChanged;

        public MessengersChannelType MessengerType
        {
            get => NotifyPropertyGet(() => MessengerType);
            set => NotifyPropertySet(() => MessengerType, value);
        }

        public MessengerState State
        {
            get => NotifyPropertyGet(() => State);
            set
            {
                NotifyPropertySet(() => State, value);
                IsActive = value != MessengerState.Inactive;
            }
        }

        public bool IsActive
        {
            get => NotifyPropertyGet(() => IsActive);
            set
            {
                NotifyPropertySet(() => IsActive, value);
                ActiveChanged?.Invoke();
            }
        }
    }
}
