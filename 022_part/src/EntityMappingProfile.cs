/// <summary>
/// Registers ten source-to-transfer-object mappings on the model builder during configuration, one
/// CreateMap call per source type. The pre-processing hook leaves the context and scope untouched.
/// </summary>
internal class EntityMappingProfile : MappingProfileBase
{
	public override void OnPreProcess(ProcessingContext context, RequestScope scope)
	{
	}

	public override void OnConfigure(ModelBuilder builder, RequestScope scope)
	{
		builder.CreateMap<ServerSource, ServerDto>();
		builder.CreateMap<ChannelSource, ChannelDto>();
		builder.CreateMap<UserSource, UserDto>();
		builder.CreateMap<UserGroupSource, UserDto>();
		builder.CreateMap<ArchiveSource, ArchiveDto>();
		builder.CreateMap<SettingsSource, SettingsDto>();
		builder.CreateMap<PlanSource, PlanDto>();
		builder.CreateMap<SearchSource, SearchDto>();
		builder.CreateMap<BotServiceBase, BotServiceDto>();
		builder.CreateMap<VideoWallSource, VideoWallDto>();
	}
}
