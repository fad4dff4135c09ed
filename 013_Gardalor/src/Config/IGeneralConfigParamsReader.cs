namespace Gardalor.Config
{
    /// <summary>The general facts of the server's configuration.</summary>
    public interface IGeneralConfigParamsReader
    {
        /// <summary>True once the server has a configuration.</summary>
        bool ConfigExists { get; }

        /// <summary>The configuration's name.</summary>
        string Name { get; }

        System.Guid Id { get; }

        /// <summary>The revision of the configuration.</summary>
        System.Guid RevId { get; }

        System.DateTime TimeStamp { get; }
    }
}
