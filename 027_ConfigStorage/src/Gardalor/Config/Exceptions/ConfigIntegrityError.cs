namespace Gardalor.Config.Exceptions
{
    /// <summary>A fault that the integrity check found in a configuration.</summary>
    internal class ConfigIntegrityError
    {
        private readonly string _description;

        public ConfigIntegrityError(string description)
        {
            _description = description;
        }

        public string GetDescription()
        {
            return _description;
        }
    }
}
