/*
 * Declares the server's module set, its service bindings and one server-update processor, each
 * through the builder passed to the matching override. RegisterModules adds thirteen modules,
 * RegisterServices binds fourteen service types to implementations, and
 * RegisterServerUpdateProcessors adds a single processor. Several implementations are bound under
 * more than one service type, and one implementation also parameterizes a module, so these
 * registrations depend on one another.
 */
using Gardalor;
using Gardalor.ClientServer.ServerUpdate;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Server;

public class ServerModuleRegistrar : ModuleRegistrarBase
{
	public override void RegisterModules( ModuleBuilder builder,  ModuleContext context)
		{
			builder. AddModule<_Lp4IPHx79hvBy0auyKKa4AFsDto>();
			builder. AddModule<_jG8yfLeyxlYJIjreXy8imncTLKe>();
			builder. AddModule<_U47ZKf6tNr5EnOVovY4CYppmaUj>();
			builder. AddModule<_acOKqxkxSflofhXPe4EtpFLr79C>();
			builder. AddModule<_UlkHI5rWVkhCrIKPJNCk0reQTIA>();
			builder. AddModule<_v6HIuOAAbFVK2VSJwDJHLAO7M2T>();
			builder. AddModule<_7qdEMLIOGixCkztTFlEHjEXEVL0>();
			builder. AddModule<_bX6P3qyKNLFrBKZIn2VVx87oftK>();
			builder. AddModule<_Mp4X2zqRro2OFL7T8xJ8L8C008c>();
			builder. AddModule<Gardalor.ConfigStorageModule>();
			builder. AddModule<_bJYcGZxVO1UaY1o3LxUoHNd0qooA>();
			// This type argument is the same type bound to ICommonConfigController below, so
			// changing one without the other leaves the module and that binding on different
			// types.
			builder. AddModule<Gardalor.Config.CommonConfigModule<_v818bzubVvfRcB2JIsmyH3GDjkJ>>();
			builder. AddModule<_7gDRxdTUgBbmENxBPQffnzDAW4t>();
		}
	
	public override void RegisterServices( ConfigBuilder builder,  ModuleContext context)
		{
			builder.	Register<_lTCY4ROBVyBoesZoiAUbOvBmGQ1, _ytoB9fOqy7BFZx06Z5c0K23FoIB>();
			// This implementation is bound under two service types here. Whether both resolve to
			// one shared instance depends on the container's lifetime rules, not on these lines.
			builder.	Register<_uzUoovVimgdFJRgkqj38ZUxc7cd, _q9eoDZOa3Duqk9CtZMJkdaO88Dk>();
			builder.	Register<_qNDEOCprtXXQJcaNJemWj0IT5lE, _q9eoDZOa3Duqk9CtZMJkdaO88Dk>();
			builder.	Register<_LCqSsKbbMwWu82jJtUclylB0fKQ, _7LJKLi9DsmS3pD7Q1MTSdPJtqge>();
			builder.	Register<_gMnk9fxDJ9pQv9ejtkhAZVoyn4c, _FuDnLzFxJUOg7rn56gHfRXOCEjh>();
			builder.	Register<_2j3SYbcNZH8JlwWZvNkfTOJ7mJe, _FuDnLzFxJUOg7rn56gHfRXOCEjh>();
			builder.	Register<_ipuY3XSzhYE2chHUdbm7BZaDYon, _3F5K4WMscds0elCHHNNbGNaInOQ>();
			builder.	Register<Gardalor.Config.IServerReserving, _S7HfUuMBedknLSlOdMw0EjbJrrXA>();
			// The provider and controller interfaces share one implementation, so any change to
			// that type affects both bindings.
			builder.	Register<Gardalor.RealTimeFrameProviding.IRtChannelsProvider, _ptO2MVLcwOl5cjYRV0P3XBfxSAi>();
			builder.	Register<Gardalor.RealTimeFrameProviding.IRtChannelsController, _ptO2MVLcwOl5cjYRV0P3XBfxSAi>();
			builder.	Register<Gardalor.Config.ICommonConfigController, _v818bzubVvfRcB2JIsmyH3GDjkJ>();
			builder.	Register<_ldh8bhXgUVcUtzasZRMmSIbJyXC, _FRbXpns9MPcdt2zYj9OZKl1hkMK>();
			builder.	Register<_Jcmbg2RcLVonzva7MhqQ7aeOPpIB, _VUL6aPXPdYVcjb4ighOgrtA5s4H>();
			builder.	Register<_AfKrc3dInOJ25JU1HJCxqT7jDkd, _SYyeAsmEUnfCb9f17EsWG8dtGaW>();
		}
	
	public override void RegisterServerUpdateProcessors( ClientServerBuilder builder,  ModuleContext context)
		{
				builder. AddProcessor<Gardalor.ClientServer.ServerUpdate.PushServerUpdatePacketRequestProcessor>();
				}
	}
