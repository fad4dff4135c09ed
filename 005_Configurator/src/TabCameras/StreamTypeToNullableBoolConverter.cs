/*
 * Binds a nullable stream type to a check state; the parameter true means the control stands for
 * Main and false means Alternative. Example: Alternative with false gives true. ConvertBack
 * reverses this, and null passes through both ways because AllowNullValue is true.
 */
using System;
using Gardalor;
using GUISDK;

namespace Configurator.TabCameras
{
    class StreamTypeToNullableBoolConverter : ValueConverter<StreamTypes?, bool?, bool>
    {
        protected override bool AllowNullValue => true;

        protected override bool? Convert(StreamTypes? selectedValue, bool neededStreamType)
        {
            if (selectedValue == null)
            {
                return null;
            }

            var isMainStreamSelected = selectedValue == StreamTypes.Main;
            if (!neededStreamType)
            {
                isMainStreamSelected = !isMainStreamSelected;
            }

            return isMainStreamSelected;
        }

        protected override StreamTypes? ConvertBack(bool? value, bool main)
        {
            if (value == null)
            {
                return null;
            }

            if (!main)
            {
                value = !value;
            }

            return value != null && (bool)value ? StreamTypes.Main : StreamTypes.Alternative;
        }
    }
}
