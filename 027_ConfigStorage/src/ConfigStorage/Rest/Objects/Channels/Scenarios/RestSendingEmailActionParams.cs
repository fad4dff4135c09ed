/*
 * REST parameters for a scenario action that sends email. ToAction copies each field onto a
 * SendEmailAction, renaming sender, recipient and body to AdressFrom, AdressTo and MailMessage.
 */
using System;
using Gardalor;
using Gardalor.Action_;
using ConfigStorage.Rest.Objects;
namespace ConfigStorage.Rest.Objects.Channels.Scenarios {
	[Serializable]
	class RestSendingEmailActionParams : RestActionParams {
		public int    EmailServerIndex;
		public string EmailFrom;
		public string EmailTo;
		public string EmailBody;
		/// <summary>
		/// Maps to AttachFrame on the built action.
		/// </summary>
		public bool   FrameAttachmentEnabled;

		public override RestScenarioActionType GetScenarioActionType() {
			return RestScenarioActionType.SendingEmail;
		}
		public override IAction ToAction() {
			return new SendEmailAction() { 
				ServerIndex = EmailServerIndex,
				AdressFrom  = EmailFrom,
				AdressTo    = EmailTo,
				MailMessage = EmailBody,
				AttachFrame = FrameAttachmentEnabled
			};
		}
	}
}
