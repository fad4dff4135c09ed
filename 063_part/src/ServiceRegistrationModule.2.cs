/// <summary>
/// Binds three contracts to concrete classes during Configure: UpdateSettingsBase to
/// RegistryUpdateSettings, IFeatureFlags to FeatureFlags, IVersionInfo to VersionInfo; Shutdown
/// does no cleanup.
/// </summary>
internal class ServiceRegistrationModule : ModuleBase {
    public ServiceRegistrationModule() {
    }

    public override void Shutdown(ShutdownContext context, HostContext host) {
    }

    public override void Configure(ConfigurationContext context, HostContext host) {
        context.Register<UpdateSettingsBase, RegistryUpdateSettings>();
        context.Register<IFeatureFlags, FeatureFlags>();
        context.Register<IVersionInfo, VersionInfo>();
    }
}
