/// <summary>
/// What the people counter's analyst tells its engine: the channel and settings it analyses, and whether it runs as
/// the configurator's preview.
/// </summary>
public partial class PeopleCountingPlugin
{
	private bool _configuratorMode;

	private PeopleCountingAnalysis CurrentAnalysis => new PeopleCountingAnalysis(ChannelId, _channelSettings);

	private PeopleCountingAnalysis GetAnalysis() => CurrentAnalysis;

	private bool IsConfiguratorMode() => _configuratorMode;

	/// <summary>The configurator runs the analyst as a preview (true): it counts without keeping anything.</summary>
	public void SetHost(bool configuratorMode)
	{
		_configuratorMode = configuratorMode;
	}
}
