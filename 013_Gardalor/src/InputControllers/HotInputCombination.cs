/*
 * Serializable input binding made of up to two button codes and an axis with a sign, all nullable
 * so unset parts stay null. The constructors fill either the axis pair or one or two buttons,
 * Clear resets all four parts, and Equals compares the parts by value.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.InputControllers
{
    [Serializable]
    public class HotInputCombination
    {

        /// <summary>
        /// OptionalField lets data serialized without these fields still load, leaving the missing
        /// ones null.
        /// </summary>
        [OptionalField]
        public int? PrimaryButton;
        [OptionalField]
        public int? SecondaryButton;
        [OptionalField]
        public InputControllerAxis? Axis;
        [OptionalField]
        public AxisValueSign? AxisValueSign;

        /// <summary>
        /// Nullable comparisons treat null as equal to null but never to a value, so all four parts
        /// must match.
        /// </summary>
        protected bool Equals(HotInputCombination other)
        {
            return PrimaryButton == other.PrimaryButton && SecondaryButton == other.SecondaryButton && Axis == other.Axis && AxisValueSign == other.AxisValueSign;
        }
        public override int GetHashCode()
        {
            return 0U.GetHashCode();
        }

        public HotInputCombination()
        {
        }

        public HotInputCombination(InputControllerAxis axis, AxisValueSign axisValueSign)
        {
            Axis = axis;
            AxisValueSign = axisValueSign;
        }

        public HotInputCombination(int buttonCode)
        {
            PrimaryButton = buttonCode;
        }

        public HotInputCombination(int primaryButtonCode, int secondaryButtonCode)
        {
            PrimaryButton = primaryButtonCode;
            SecondaryButton = secondaryButtonCode;
        }

        /// <summary>
        /// AxisValueSign is not checked here, so an instance with only a sign set still counts as
        /// empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return (!PrimaryButton.HasValue && !SecondaryButton.HasValue && !Axis.HasValue); }
        }

        public void Clear()
        {
            Axis = null;
            AxisValueSign = null;
            PrimaryButton = null;
            SecondaryButton = null;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((HotInputCombination)obj);
        }

        
    }
}
