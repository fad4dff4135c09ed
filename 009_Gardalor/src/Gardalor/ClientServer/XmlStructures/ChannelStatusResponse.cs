/*
 * XML-serializable response that holds an error code and a list of channel statuses, each written
 * as an element with its values as attributes.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System;

// ReSharper disable once CheckNamespace
namespace Gardalor.ClientServer.XmlStructures
{
	[Serializable]
	public class ChannelStatusResponse
	{
		/// <summary>
		/// Defaults to 1, so Empty and any newly built response carry code 1 with an empty list
		/// until changed.
		/// </summary>
		public int ErrorCode = 1;

		/// <summary>
		/// The list is written as a Statuses element that wraps ChannelStatus items.
		/// </summary>
		[XmlArray( "Statuses" )]
		public List< ChannelStatus > Statuses = new List< ChannelStatus >();

		public static ChannelStatusResponse Empty
		{
			get
			{
				return new ChannelStatusResponse();
			}
		}
	}

	[Serializable()]
	[XmlType( TypeName = "ChannelStatus" )]
	public class ChannelStatus
	{
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor, which leaves every field at its
		/// default.
		/// </summary>
		public ChannelStatus()
		{
		}

		/// <summary>
		/// status becomes IsRecording. isExist defaults to true, so only missing channels need to
		/// pass false.
		/// </summary>
		public ChannelStatus( Guid channelId, bool status, bool isConError, bool isExist = true )
		{
			_id = channelId;
			_isRecording = status;
			_isConError = isConError;
			_isExist = isExist;
		}

		[XmlAttribute( "ChannelId" )]
		public Guid ChannelId
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}
		[XmlAttribute( "IsRecording" )]
		public bool IsRecording
		{
			get
			{
				return _isRecording;
			}
			set
			{
				_isRecording = value;
			}
		}
		[XmlAttribute( "IsExist" )]
		public bool IsExist
		{
			get
			{
				return _isExist;
			}
			set
			{
				_isExist = value;
			}
		}
		[XmlAttribute( "IsConError" )]
		public bool IsConError
		{
			get
			{
				return _isConError;
			}
			set
			{
				_isConError = value;
			}
		}
		private bool _isRecording;
		private Guid _id;
		private bool _isExist;
		private bool _isConError;
	}
}
