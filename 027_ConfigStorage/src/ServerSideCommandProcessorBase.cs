/*
 * Common base for server-side commands. It requires authentication and reports ready by default,
 * and its sealed Execute checks that the context also implements ICommandContext before passing it
 * to the subclass's Process.
 */
using Gardalor;
using Gardalor.ClientServer.RemoteClientControl.Processors;
using Gardalor.Config;

public abstract class ServerSideCommandProcessorBase : CommandProcessorBase
{
	protected abstract object Process(ICommandContext context);

	public override bool RequiresAuthentication()
	{
		return true;
	}

	protected ICommonConfigReader CommonConfigReader { get; }

	protected ServerSideCommandProcessorBase(ICommonConfigReader commonConfigReader)
	{
		CommonConfigReader = commonConfigReader;
	}

	public override bool IsReady()
	{
		return true;
	}

	public sealed override object Execute(CommandContext context)
	{
		ICommandContext commandContext = context as ICommandContext;
		// A context that is not an ICommandContext throws GardalorException instead of reaching
		// Process.
		if (commandContext == null)
		{
			throw new GardalorException("Не верный формат контектса исполнения клиентской команды.");
		}

		return Process(commandContext);
	}
}
