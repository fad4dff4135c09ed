/*
 * Sets up an installation by adding the server module set as a child module and registering a
 * fixed InstallationTypeSetting instance whose value is NvrHardDrive.
 */
using Gardalor;
using Gardalor.ClientServer.ServerUpdate;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Server;

public class InstallationModuleRegistrar : ModuleRegistrarBase
{
public override void RegisterModules( ModuleBuilder builder,  ModuleContext context)
								{
									builder. AddModule<ServerModuleRegistrar>();
								}
							
							public override void RegisterServices( ConfigBuilder builder,  ModuleContext context)
								{
										// This registers a ready-made instance rather than a type,
										// so every consumer of the setting gets this one value.
										builder. RegisterInstance<InstallationTypeSetting>(new InstallationTypeValue(Gardalor.Server.InstallationTypes.NvrHardDrive));
										}
									}
