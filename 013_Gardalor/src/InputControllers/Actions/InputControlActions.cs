/*
 * Defines input-controller actions as serializable ActionTypeBase subclasses. Each class carries a
 * localization key and an ActionGUIPriority number; the numbers used are 23, 9, 14, 16, 4 and 5.
 * SetTourActionType is the only one holding data. The two zoom actions override IsContinious to
 * return true, and the rest keep the base behaviour.
 */
using Gardalor.Action_;

namespace Gardalor.InputControllers.Actions
{
    [System.Serializable]
    [ActionGUILocalizedName("Common.JoystickDefinitions.SetTourJoystickAction")]
    [ActionGUIPriority(23)]
    public class SetTourActionType : ActionTypeBase
    {
        /// <summary>
        /// Stored exactly as given. Neither the constructor nor the setter checks its range.
        /// </summary>
        private int _tourOrderNum;

        public int TourOrderNum
        {
            get
            {
                return _tourOrderNum;
            }
            set
            {
                _tourOrderNum = value;
            }
        }

        /// <summary>
        /// The base constructor runs first, then the order number is stored.
        /// </summary>
        public SetTourActionType(int tourOrderNum)
            : base()
        {
            _tourOrderNum = tourOrderNum;
        }
    }

    [System.Serializable]
    [ActionGUILocalizedName("Common.JoystickDefinitions.SwitchChannelModeJoystickAction")]
    [ActionGUIPriority(9)]
    public class SwitchChannelModeActionType : ActionTypeBase
    {
        public SwitchChannelModeActionType()
            : base()
        {
        }
    }

    [System.Serializable]
    [ActionGUILocalizedName("Common.JoystickDefinitions.SwitchManualRecordJoystickAction")]
    [ActionGUIPriority(14)]
    public class SwitchManualRecordActionType : ActionTypeBase
    {
        public SwitchManualRecordActionType()
            : base()
        {
        }
    }

    [System.Serializable]
    [ActionGUILocalizedName("Common.JoystickDefinitions.SwitchModeJoystickAction")]
    [ActionGUIPriority(16)]
    public class SwitchToExpertModeActionType : ActionTypeBase
    {
        public SwitchToExpertModeActionType()
            : base()
        {
        }
    }

    [System.Serializable]
    [ActionGUILocalizedName("Common.JoystickDefinitions.ZoomInJoystickAction")]
    [ActionGUIPriority(4)]
    public class ZoomInActionType : ActionTypeBase
    {
        /// <summary>
        /// Returning true sets zoom-in apart from the non-zoom actions here, which do not override
        /// IsContinious.
        /// </summary>
        public override bool IsContinious
        {
            get
            {
                return true;
            }
        }

        public ZoomInActionType()
            : base()
        {
        }
    }

    [System.Serializable]
    [ActionGUILocalizedName("Common.JoystickDefinitions.ZoomOutJoystickAction")]
    [ActionGUIPriority(5)]
    public class ZoomOutActionType : ActionTypeBase
    {
        /// <summary>
        /// Returns true, matching ZoomInActionType, so zoom in and zoom out behave alike in this
        /// respect.
        /// </summary>
        public override bool IsContinious
        {
            get
            {
                return true;
            }
        }

        public ZoomOutActionType()
            : base()
        {
        }
    }
}
