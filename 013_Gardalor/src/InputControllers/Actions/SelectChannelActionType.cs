/*
 * Abstract base for channel-selection actions; IsContinious comes from the constructor argument
 * and stays fixed because the field is readonly.
 */
using System;
namespace Gardalor.InputControllers.Actions
{
	[Serializable]
	public abstract class SelectChannelActionType : ActionTypeBase
	{
		private readonly bool _isContinious;
		public override bool IsContinious
		{
			get { return _isContinious; }
		}

		protected SelectChannelActionType(bool isContinious) { _isContinious = isContinious; }
	}
}
