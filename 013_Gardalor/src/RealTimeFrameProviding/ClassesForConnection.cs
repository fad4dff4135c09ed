using System;
using System.Collections.Generic;
using Gardalor.Config;
using System.Runtime.Serialization;
using Gardalor.IpDevices.Util;
using Gardalor.Util;

namespace Gardalor.RealTimeFrameProviding
{
	#region classes

	/// <summary>
	/// Параметры субпотока
	/// </summary>
	[Serializable]
	public class SubStreamParameters
	{
		#region fields

		private StreamTypes streamType;
		private VideoStreamFormats streamFormat;

		private bool isUsingCamFrameRateSetting = true;
		private int liveFrameRate = 10;

		private bool isUsingCamResolutionSetting = true;
		/// <summary>
		/// OptionalField lets older saved settings without this field still deserialize; it then
		/// arrives null and OnDeserializingMethod fills it in.
		/// </summary>
		[OptionalField]
		private Resolution _videoResoultion = new Resolution(640, 480);
		[Obsolete("VideoResolutions is deprecated in 04.07.2014")]
		[OptionalField]
		private VideoResolutions videoResolution;
		
		private bool isUsingCamProfileSetting = true;
		private string profile = "";
		
		private bool isUsingCamCompressionSetting = true;
		private int compressionLevel = 5;
		//всегда будет устанавливаться, когда поток начнется.
		[NonSerialized]
		private CompressionRangeValues compressionRange = new CompressionRangeValues();

		private string additionalParams = null;
		private OnvifSubParameters _onvifSubParameters = null;
		#endregion

		#region properties

		public SubStreamParameters(StreamTypes streamType)
		{
			this.streamType = streamType;
		}

		/// <summary>
		/// Тип субпотока
		/// </summary>
		public StreamTypes StreamType
		{
			get { return streamType; } 
			set { streamType = value; }
		}
		/// <summary>
		/// Формат субпотока
		/// </summary>
		public VideoStreamFormats StreamFormat
		{
			get { return streamFormat; }
			set { streamFormat = value; }
		}
		public bool IsUsingCamFrameRateSetting
		{
			get { return isUsingCamFrameRateSetting; }
			set { isUsingCamFrameRateSetting = value; }
		}
		public int LiveFrameRate
		{
			get { return liveFrameRate; }
			set { liveFrameRate = value; }
		}
		public bool IsUsingCamResolutionSetting
		{
			get { return isUsingCamResolutionSetting; }
			set { isUsingCamResolutionSetting = value; }
		}
		/// <summary>
		/// Пользовательское разрешение видеоканала..
		/// </summary>
		public Resolution VideoResolution
		{
			get { return _videoResoultion; }
			set { _videoResoultion = value; }
		}
		public bool IsUsingCamProfileSetting
		{
			get { return isUsingCamProfileSetting; }
			set { isUsingCamProfileSetting = value; }
		}
		public string Profile
		{
			get { return profile; }
			set { profile = value; }
		}
		public bool IsUsingCamCompressionSetting
		{
			get { return isUsingCamCompressionSetting; }
			set { isUsingCamCompressionSetting = value; }
		}
		public int CompressionLevel
		{
			get { return compressionLevel; }
			set { compressionLevel = value; }
		}
		public CompressionRangeValues CompressionRange
		{
			get { return compressionRange; }
		}
		public string AdditionalParams
		{
			get
			{
				return additionalParams;
			}
			set
			{
				additionalParams = value;
			}
		}

		public OnvifSubParameters OnvifSubParameters
		{
			get { return _onvifSubParameters; }
			set { _onvifSubParameters = value; }
		}
		#endregion

		/// <summary>
		/// Метод, вызывающийся после десериализации.
		/// </summary>
		/// <param name="context">Контекст.</param>
		[OnDeserialized]
		void OnDeserializingMethod(StreamingContext context)
		{
			// Инициализируем поля, которые могут отсутствовать в сериализованном файле и быть проинциализированы в конструкторе по умолчанию.
			// Гарантируем возникшую валидность данных, которые могли быть загружены из старого файла.
			compressionRange = new CompressionRangeValues();
			// Custom resolution was selected but no Resolution object was loaded, so the old enum
			// name is parsed, for example a name containing "1280x720" gives width 1280 and height
			// 720.
			if (!isUsingCamResolutionSetting && VideoResolution == null)
			{
				#pragma warning disable 612,618
				var match = System.Text.RegularExpressions.Regex.Match(videoResolution.ToString(), @"(?<w>\d+)x(?<h>\d+)", System.Text.RegularExpressions.RegexOptions.Compiled);
				#pragma warning restore 612,618
				if (match.Success)
				{
					VideoResolution = new Resolution(int.Parse(match.Groups["w"].Value), int.Parse(match.Groups["h"].Value));
				}
				else
				{
					// The old value holds no WxH pattern, so the channel falls back to the
					// camera's own resolution.
					isUsingCamResolutionSetting = true;
				}
			}
			// Every object leaves deserialization with a non-null VideoResolution, 640x480 if
			// nothing else was found.
			if (VideoResolution == null)
			{
				VideoResolution = new Resolution(640, 480);
			}
			// A missing profile forces use of the camera's profile so an empty custom profile is
			// never applied.
			if (Profile == null)
			{
				isUsingCamProfileSetting = true;
			}
		}
	}

	/// <summary>
	/// Параметры видеопотока для архива
	/// </summary>
	public class ArchiveSubStreamParameters
	{
		public DateTime StartTime;
		public double Speed;
		/// <remarks>
		/// Причина, по которой здесь используется {bool?} - неопределенности некоторых серверов со вторым байтом комманды подструктуры 3f (чтобы не дублировать код, это же используется и в команде 45).
		/// </remarks>
		public bool? Forward;
		/// <summary>
		/// Режим работы потока под управлением устройства (отображение архивной записи с динамической загрузкой данных или показ по одному кадру).
		/// </summary>
		public DvrSearchMode DvrSearchMode;

		public ArchiveSubStreamParameters(DateTime startTime, DvrSearchMode dvrSearchMode, bool? forward, double speed)
		{
			StartTime = startTime;
			Forward = forward;
			Speed = speed;
			DvrSearchMode = dvrSearchMode;
		}
	}

	/// <summary>
	/// Defaults give a compression range of 0 to 10.
	/// </summary>
	public class CompressionRangeValues
	{
		public int MinValue;
		public int MaxValue = 10;
	}

	#endregion


	[Serializable]
	public class OnvifVideoConfiguration
	{
		// Диапазон значений для FPS is in ONVIF Rec.
		public IntRange FrameRateRange;
		// Диапазон значений для GovLength is in ONVIF Rec.
		public IntRange GovLengthRange;
		// Мапа с опознанием необхоимых пар
		public Dictionary<string, List<OnvifVideoSourceResolution>> VideoEncoderResolutionsMap = new Dictionary<string, List<OnvifVideoSourceResolution>>();
	}

	[Serializable]
	public class OnvifVideoSourceResolution
	{
		/// <summary>
		/// The property name Wdith is part of the serialized form, so renaming it can break reading
		/// saved data.
		/// </summary>
		public int Wdith { get; set; }
		public int Height { get; set; }

		public OnvifVideoSourceResolution(int width, int height)
		{
			Wdith = width;
			Height = height;
		}

		public override string ToString()
		{
			return string.Format("{0} x {1}", Wdith, Height);
		}
	}

}
