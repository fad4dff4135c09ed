namespace Gardalor.Action_
{
    /// <summary>
    /// An action of the program's own that uses the client's tool set; the client hands it over after it makes
    /// the action (the configurator's ActionDependencyInjector).
    /// </summary>
    [System.Serializable]
    public abstract class InternalAction : ServerAction
    {
        [System.NonSerialized]
        private IPluginClientToolSet _clientToolSet;

        public IPluginClientToolSet ClientToolSet
        {
            get { return _clientToolSet; }
            set { _clientToolSet = value; }
        }
    }
}
