using System;
using System.ServiceModel;
using System.Xml.Serialization;

// ONVIF media service (trt) contract and the tt: schema types that OnvifMediaService and OnvifProfileGenerator fill,
// written from their callers: only the members that they set or read are declared.
namespace Gardalor.ClientServer.Onvif.ServiceReferences.Media
{
	[ServiceContract(Namespace = OnvifXmlNamespaces.Media, Name = "Media", ConfigurationName = "Media")]
	internal interface IMedia
	{
		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoSources")]
		[XmlSerializerFormat]
		GetVideoSourcesResponse GetVideoSources(GetVideoSourcesRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetAudioSources")]
		[XmlSerializerFormat]
		GetAudioSourcesResponse GetAudioSources(GetAudioSourcesRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetProfiles")]
		[XmlSerializerFormat]
		GetProfilesResponse GetProfiles(GetProfilesRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetProfile")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Profile")]
		Profile GetProfile(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfiguration")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Configuration")]
		VideoSourceConfiguration GetVideoSourceConfiguration(string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfiguration")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Configuration")]
		VideoEncoderConfiguration GetVideoEncoderConfiguration(string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfiguration")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Configuration")]
		AudioSourceConfiguration GetAudioSourceConfiguration(string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfiguration")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Configuration")]
		AudioEncoderConfiguration GetAudioEncoderConfiguration(string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetStreamUri")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "MediaUri")]
		MediaUri GetStreamUri(StreamSetup StreamSetup, string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetServiceCapabilities")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Capabilities")]
		Capabilities GetServiceCapabilities();

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetAudioOutputs")]
		[XmlSerializerFormat]
		GetAudioOutputsResponse GetAudioOutputs(GetAudioOutputsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/CreateProfile")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Profile")]
		Profile CreateProfile(string Name, string Token);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/AddVideoEncoderConfiguration")]
		[XmlSerializerFormat]
		void AddVideoEncoderConfiguration(string ProfileToken, string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/RemoveVideoEncoderConfiguration")]
		[XmlSerializerFormat]
		void RemoveVideoEncoderConfiguration(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/AddVideoSourceConfiguration")]
		[XmlSerializerFormat]
		void AddVideoSourceConfiguration(string ProfileToken, string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/RemoveVideoSourceConfiguration")]
		[XmlSerializerFormat]
		void RemoveVideoSourceConfiguration(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/AddAudioEncoderConfiguration")]
		[XmlSerializerFormat]
		void AddAudioEncoderConfiguration(string ProfileToken, string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/RemoveAudioEncoderConfiguration")]
		[XmlSerializerFormat]
		void RemoveAudioEncoderConfiguration(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/AddAudioSourceConfiguration")]
		[XmlSerializerFormat]
		void AddAudioSourceConfiguration(string ProfileToken, string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/RemoveAudioSourceConfiguration")]
		[XmlSerializerFormat]
		void RemoveAudioSourceConfiguration(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/AddPTZConfiguration")]
		[XmlSerializerFormat]
		void AddPTZConfiguration(string ProfileToken, string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/RemovePTZConfiguration")]
		[XmlSerializerFormat]
		void RemovePTZConfiguration(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/AddVideoAnalyticsConfiguration")]
		[XmlSerializerFormat]
		void AddVideoAnalyticsConfiguration(string ProfileToken, string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/RemoveVideoAnalyticsConfiguration")]
		[XmlSerializerFormat]
		void RemoveVideoAnalyticsConfiguration(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/AddMetadataConfiguration")]
		[XmlSerializerFormat]
		void AddMetadataConfiguration(string ProfileToken, string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/RemoveMetadataConfiguration")]
		[XmlSerializerFormat]
		void RemoveMetadataConfiguration(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/AddAudioOutputConfiguration")]
		[XmlSerializerFormat]
		void AddAudioOutputConfiguration(string ProfileToken, string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/RemoveAudioOutputConfiguration")]
		[XmlSerializerFormat]
		void RemoveAudioOutputConfiguration(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/AddAudioDecoderConfiguration")]
		[XmlSerializerFormat]
		void AddAudioDecoderConfiguration(string ProfileToken, string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/RemoveAudioDecoderConfiguration")]
		[XmlSerializerFormat]
		void RemoveAudioDecoderConfiguration(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/DeleteProfile")]
		[XmlSerializerFormat]
		void DeleteProfile(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurations")]
		[XmlSerializerFormat]
		GetVideoSourceConfigurationsResponse GetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurations")]
		[XmlSerializerFormat]
		GetVideoEncoderConfigurationsResponse GetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfigurations")]
		[XmlSerializerFormat]
		GetAudioSourceConfigurationsResponse GetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfigurations")]
		[XmlSerializerFormat]
		GetAudioEncoderConfigurationsResponse GetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfigurations")]
		[XmlSerializerFormat]
		GetVideoAnalyticsConfigurationsResponse GetVideoAnalyticsConfigurations(GetVideoAnalyticsConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetMetadataConfigurations")]
		[XmlSerializerFormat]
		GetMetadataConfigurationsResponse GetMetadataConfigurations(GetMetadataConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfigurations")]
		[XmlSerializerFormat]
		GetAudioOutputConfigurationsResponse GetAudioOutputConfigurations(GetAudioOutputConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfigurations")]
		[XmlSerializerFormat]
		GetAudioDecoderConfigurationsResponse GetAudioDecoderConfigurations(GetAudioDecoderConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfiguration")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Configuration")]
		AnalyticsDevice.VideoAnalyticsConfiguration GetVideoAnalyticsConfiguration(string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetMetadataConfiguration")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Configuration")]
		MetadataConfiguration GetMetadataConfiguration(string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfiguration")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Configuration")]
		AudioOutputConfiguration GetAudioOutputConfiguration(string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfiguration")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Configuration")]
		AudioDecoderConfiguration GetAudioDecoderConfiguration(string ConfigurationToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoEncoderConfigurations")]
		[XmlSerializerFormat]
		GetCompatibleVideoEncoderConfigurationsResponse GetCompatibleVideoEncoderConfigurations(GetCompatibleVideoEncoderConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoSourceConfigurations")]
		[XmlSerializerFormat]
		GetCompatibleVideoSourceConfigurationsResponse GetCompatibleVideoSourceConfigurations(GetCompatibleVideoSourceConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioEncoderConfigurations")]
		[XmlSerializerFormat]
		GetCompatibleAudioEncoderConfigurationsResponse GetCompatibleAudioEncoderConfigurations(GetCompatibleAudioEncoderConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioSourceConfigurations")]
		[XmlSerializerFormat]
		GetCompatibleAudioSourceConfigurationsResponse GetCompatibleAudioSourceConfigurations(GetCompatibleAudioSourceConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoAnalyticsConfigurations")]
		[XmlSerializerFormat]
		GetCompatibleVideoAnalyticsConfigurationsResponse GetCompatibleVideoAnalyticsConfigurations(GetCompatibleVideoAnalyticsConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetCompatibleMetadataConfigurations")]
		[XmlSerializerFormat]
		GetCompatibleMetadataConfigurationsResponse GetCompatibleMetadataConfigurations(GetCompatibleMetadataConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioOutputConfigurations")]
		[XmlSerializerFormat]
		GetCompatibleAudioOutputConfigurationsResponse GetCompatibleAudioOutputConfigurations(GetCompatibleAudioOutputConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioDecoderConfigurations")]
		[XmlSerializerFormat]
		GetCompatibleAudioDecoderConfigurationsResponse GetCompatibleAudioDecoderConfigurations(GetCompatibleAudioDecoderConfigurationsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/SetVideoSourceConfiguration")]
		[XmlSerializerFormat]
		void SetVideoSourceConfiguration(VideoSourceConfiguration Configuration, bool ForcePersistence);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/SetVideoEncoderConfiguration")]
		[XmlSerializerFormat]
		void SetVideoEncoderConfiguration(VideoEncoderConfiguration Configuration, bool ForcePersistence);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/SetAudioSourceConfiguration")]
		[XmlSerializerFormat]
		void SetAudioSourceConfiguration(AudioSourceConfiguration Configuration, bool ForcePersistence);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/SetAudioEncoderConfiguration")]
		[XmlSerializerFormat]
		void SetAudioEncoderConfiguration(AudioEncoderConfiguration Configuration, bool ForcePersistence);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/SetVideoAnalyticsConfiguration")]
		[XmlSerializerFormat]
		void SetVideoAnalyticsConfiguration(AnalyticsDevice.VideoAnalyticsConfiguration Configuration, bool ForcePersistence);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/SetMetadataConfiguration")]
		[XmlSerializerFormat]
		void SetMetadataConfiguration(MetadataConfiguration Configuration, bool ForcePersistence);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/SetAudioOutputConfiguration")]
		[XmlSerializerFormat]
		void SetAudioOutputConfiguration(AudioOutputConfiguration Configuration, bool ForcePersistence);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/SetAudioDecoderConfiguration")]
		[XmlSerializerFormat]
		void SetAudioDecoderConfiguration(AudioDecoderConfiguration Configuration, bool ForcePersistence);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurationOptions")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Options")]
		VideoSourceConfigurationOptions GetVideoSourceConfigurationOptions(string ConfigurationToken, string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurationOptions")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Options")]
		VideoEncoderConfigurationOptions GetVideoEncoderConfigurationOptions(string ConfigurationToken, string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfigurationOptions")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Options")]
		AudioSourceConfigurationOptions GetAudioSourceConfigurationOptions(string ConfigurationToken, string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfigurationOptions")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Options")]
		AudioEncoderConfigurationOptions GetAudioEncoderConfigurationOptions(string ConfigurationToken, string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetMetadataConfigurationOptions")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Options")]
		MetadataConfigurationOptions GetMetadataConfigurationOptions(string ConfigurationToken, string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfigurationOptions")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Options")]
		AudioOutputConfigurationOptions GetAudioOutputConfigurationOptions(string ConfigurationToken, string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfigurationOptions")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Options")]
		AudioDecoderConfigurationOptions GetAudioDecoderConfigurationOptions(string ConfigurationToken, string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetGuaranteedNumberOfVideoEncoderInstances")]
		[XmlSerializerFormat]
		GetGuaranteedNumberOfVideoEncoderInstancesResponse GetGuaranteedNumberOfVideoEncoderInstances(GetGuaranteedNumberOfVideoEncoderInstancesRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/StartMulticastStreaming")]
		[XmlSerializerFormat]
		void StartMulticastStreaming(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/StopMulticastStreaming")]
		[XmlSerializerFormat]
		void StopMulticastStreaming(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/SetSynchronizationPoint")]
		[XmlSerializerFormat]
		void SetSynchronizationPoint(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetSnapshotUri")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "MediaUri")]
		MediaUri GetSnapshotUri(string ProfileToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetVideoSourceModes")]
		[XmlSerializerFormat]
		GetVideoSourceModesResponse GetVideoSourceModes(GetVideoSourceModesRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/SetVideoSourceMode")]
		[XmlSerializerFormat]
		[return: MessageParameter(Name = "Reboot")]
		bool SetVideoSourceMode(string VideoSourceToken, string VideoSourceModeToken);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetOSDs")]
		[XmlSerializerFormat]
		GetOSDsResponse GetOSDs(GetOSDsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetOSD")]
		[XmlSerializerFormat]
		GetOSDResponse GetOSD(GetOSDRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/GetOSDOptions")]
		[XmlSerializerFormat]
		GetOSDOptionsResponse GetOSDOptions(GetOSDOptionsRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/SetOSD")]
		[XmlSerializerFormat]
		SetOSDResponse SetOSD(SetOSDRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/CreateOSD")]
		[XmlSerializerFormat]
		CreateOSDResponse CreateOSD(CreateOSDRequest request);

		[OperationContract(Action = "http://www.onvif.org/ver10/media/wsdl/DeleteOSD")]
		[XmlSerializerFormat]
		DeleteOSDResponse DeleteOSD(DeleteOSDRequest request);	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Media)]
	public class Capabilities { }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public enum AudioEncoding { G711, G726, AAC }

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class VideoResolution
	{
		public int Width { get; set; }
		public int Height { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class IntRectangle
	{
		[XmlAttribute] public int x { get; set; }
		[XmlAttribute] public int y { get; set; }
		[XmlAttribute] public int width { get; set; }
		[XmlAttribute] public int height { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class VideoSource
	{
		public float Framerate { get; set; }
		public VideoResolution Resolution { get; set; }
		[XmlAttribute] public string token { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class AudioSource
	{
		public int Channels { get; set; }
		[XmlAttribute] public string token { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class ConfigurationEntity
	{
		public string Name { get; set; }
		public int UseCount { get; set; }
		[XmlAttribute] public string token { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class VideoSourceConfiguration : ConfigurationEntity
	{
		public string SourceToken { get; set; }
		public IntRectangle Bounds { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class VideoRateControl
	{
		public int FrameRateLimit { get; set; }
		public int EncodingInterval { get; set; }
		public int BitrateLimit { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class H264Configuration
	{
		public int GovLength { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class VideoEncoderConfiguration : ConfigurationEntity
	{
		public VideoEncoding Encoding { get; set; }
		public VideoResolution Resolution { get; set; }
		public float Quality { get; set; }
		public VideoRateControl RateControl { get; set; }
		public H264Configuration H264 { get; set; }
		[XmlElement(DataType = "duration")]
		public string SessionTimeout { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class AudioSourceConfiguration : ConfigurationEntity
	{
		public string SourceToken { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class AudioEncoderConfiguration : ConfigurationEntity
	{
		public AudioEncoding Encoding { get; set; }
		public int Bitrate { get; set; }
		public int SampleRate { get; set; }
		[XmlElement(DataType = "duration")]
		public string SessionTimeout { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class Profile
	{
		public string Name { get; set; }
		public VideoSourceConfiguration VideoSourceConfiguration { get; set; }
		public AudioSourceConfiguration AudioSourceConfiguration { get; set; }
		public VideoEncoderConfiguration VideoEncoderConfiguration { get; set; }
		public AudioEncoderConfiguration AudioEncoderConfiguration { get; set; }
		[XmlAttribute] public string token { get; set; }
		[XmlAttribute] public bool @fixed { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class Transport
	{
		public TransportProtocol Protocol { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class StreamSetup
	{
		public StreamType Stream { get; set; }
		public Transport Transport { get; set; }
	}

	[Serializable]
	[XmlType(Namespace = OnvifXmlNamespaces.Schema)]
	public class MediaUri
	{
		[XmlElement(DataType = "anyURI")]
		public string Uri { get; set; }
		[XmlElement(DataType = "duration")]
		public string Timeout { get; set; }
	}

	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class MetadataConfiguration : ConfigurationEntity { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class AudioOutputConfiguration : ConfigurationEntity { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class AudioDecoderConfiguration : ConfigurationEntity { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class VideoSourceConfigurationOptions { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class VideoEncoderConfigurationOptions { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class AudioSourceConfigurationOptions { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class AudioEncoderConfigurationOptions { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class MetadataConfigurationOptions { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class AudioOutputConfigurationOptions { }
	[Serializable] [XmlType(Namespace = OnvifXmlNamespaces.Schema)] public class AudioDecoderConfigurationOptions { }

	[MessageContract(WrapperName = "GetVideoSources", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetVideoSourcesRequest { }

	[MessageContract(WrapperName = "GetVideoSourcesResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetVideoSourcesResponse
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.Media, Order = 0)]
		[XmlElement("VideoSources")]
		public VideoSource[] VideoSources;
	}

	[MessageContract(WrapperName = "GetAudioSources", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetAudioSourcesRequest { }

	[MessageContract(WrapperName = "GetAudioSourcesResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetAudioSourcesResponse
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.Media, Order = 0)]
		[XmlElement("AudioSources")]
		public AudioSource[] AudioSources;
	}

	[MessageContract(WrapperName = "GetProfiles", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetProfilesRequest { }

	[MessageContract(WrapperName = "GetProfilesResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetProfilesResponse
	{
		[MessageBodyMember(Namespace = OnvifXmlNamespaces.Media, Order = 0)]
		[XmlElement("Profiles")]
		public Profile[] Profiles;
	}

	// Operations that OnvifMediaService refuses: their messages carry nothing that the service reads or writes.

	[MessageContract(WrapperName = "GetAudioOutputs", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetAudioOutputsRequest { }

	[MessageContract(WrapperName = "GetAudioOutputsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetAudioOutputsResponse { }

	[MessageContract(WrapperName = "GetVideoSourceConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetVideoSourceConfigurationsRequest { }

	[MessageContract(WrapperName = "GetVideoSourceConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetVideoSourceConfigurationsResponse { }

	[MessageContract(WrapperName = "GetVideoEncoderConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetVideoEncoderConfigurationsRequest { }

	[MessageContract(WrapperName = "GetVideoEncoderConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetVideoEncoderConfigurationsResponse { }

	[MessageContract(WrapperName = "GetAudioSourceConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetAudioSourceConfigurationsRequest { }

	[MessageContract(WrapperName = "GetAudioSourceConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetAudioSourceConfigurationsResponse { }

	[MessageContract(WrapperName = "GetAudioEncoderConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetAudioEncoderConfigurationsRequest { }

	[MessageContract(WrapperName = "GetAudioEncoderConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetAudioEncoderConfigurationsResponse { }

	[MessageContract(WrapperName = "GetVideoAnalyticsConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetVideoAnalyticsConfigurationsRequest { }

	[MessageContract(WrapperName = "GetVideoAnalyticsConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetVideoAnalyticsConfigurationsResponse { }

	[MessageContract(WrapperName = "GetMetadataConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetMetadataConfigurationsRequest { }

	[MessageContract(WrapperName = "GetMetadataConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetMetadataConfigurationsResponse { }

	[MessageContract(WrapperName = "GetAudioOutputConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetAudioOutputConfigurationsRequest { }

	[MessageContract(WrapperName = "GetAudioOutputConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetAudioOutputConfigurationsResponse { }

	[MessageContract(WrapperName = "GetAudioDecoderConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetAudioDecoderConfigurationsRequest { }

	[MessageContract(WrapperName = "GetAudioDecoderConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetAudioDecoderConfigurationsResponse { }

	[MessageContract(WrapperName = "GetCompatibleVideoEncoderConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleVideoEncoderConfigurationsRequest { }

	[MessageContract(WrapperName = "GetCompatibleVideoEncoderConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleVideoEncoderConfigurationsResponse { }

	[MessageContract(WrapperName = "GetCompatibleVideoSourceConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleVideoSourceConfigurationsRequest { }

	[MessageContract(WrapperName = "GetCompatibleVideoSourceConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleVideoSourceConfigurationsResponse { }

	[MessageContract(WrapperName = "GetCompatibleAudioEncoderConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleAudioEncoderConfigurationsRequest { }

	[MessageContract(WrapperName = "GetCompatibleAudioEncoderConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleAudioEncoderConfigurationsResponse { }

	[MessageContract(WrapperName = "GetCompatibleAudioSourceConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleAudioSourceConfigurationsRequest { }

	[MessageContract(WrapperName = "GetCompatibleAudioSourceConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleAudioSourceConfigurationsResponse { }

	[MessageContract(WrapperName = "GetCompatibleVideoAnalyticsConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleVideoAnalyticsConfigurationsRequest { }

	[MessageContract(WrapperName = "GetCompatibleVideoAnalyticsConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleVideoAnalyticsConfigurationsResponse { }

	[MessageContract(WrapperName = "GetCompatibleMetadataConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleMetadataConfigurationsRequest { }

	[MessageContract(WrapperName = "GetCompatibleMetadataConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleMetadataConfigurationsResponse { }

	[MessageContract(WrapperName = "GetCompatibleAudioOutputConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleAudioOutputConfigurationsRequest { }

	[MessageContract(WrapperName = "GetCompatibleAudioOutputConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleAudioOutputConfigurationsResponse { }

	[MessageContract(WrapperName = "GetCompatibleAudioDecoderConfigurations", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleAudioDecoderConfigurationsRequest { }

	[MessageContract(WrapperName = "GetCompatibleAudioDecoderConfigurationsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetCompatibleAudioDecoderConfigurationsResponse { }

	[MessageContract(WrapperName = "GetGuaranteedNumberOfVideoEncoderInstances", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetGuaranteedNumberOfVideoEncoderInstancesRequest { }

	[MessageContract(WrapperName = "GetGuaranteedNumberOfVideoEncoderInstancesResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetGuaranteedNumberOfVideoEncoderInstancesResponse { }

	[MessageContract(WrapperName = "GetVideoSourceModes", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetVideoSourceModesRequest { }

	[MessageContract(WrapperName = "GetVideoSourceModesResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetVideoSourceModesResponse { }

	[MessageContract(WrapperName = "GetOSDs", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetOSDsRequest { }

	[MessageContract(WrapperName = "GetOSDsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetOSDsResponse { }

	[MessageContract(WrapperName = "GetOSD", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetOSDRequest { }

	[MessageContract(WrapperName = "GetOSDResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetOSDResponse { }

	[MessageContract(WrapperName = "GetOSDOptions", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetOSDOptionsRequest { }

	[MessageContract(WrapperName = "GetOSDOptionsResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class GetOSDOptionsResponse { }

	[MessageContract(WrapperName = "SetOSD", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class SetOSDRequest { }

	[MessageContract(WrapperName = "SetOSDResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class SetOSDResponse { }

	[MessageContract(WrapperName = "CreateOSD", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class CreateOSDRequest { }

	[MessageContract(WrapperName = "CreateOSDResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class CreateOSDResponse { }

	[MessageContract(WrapperName = "DeleteOSD", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class DeleteOSDRequest { }

	[MessageContract(WrapperName = "DeleteOSDResponse", WrapperNamespace = OnvifXmlNamespaces.Media, IsWrapped = true)]
	public class DeleteOSDResponse { }
}
