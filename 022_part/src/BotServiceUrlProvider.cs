/// <summary>
/// Resolves the bot service URL lazily and caches it in a field. A non-empty cached or assigned
/// value is returned as is. Otherwise the whole BotUrl file in the data folder is read, untrimmed,
/// as the URL. A missing file, or a read that throws (which is logged), falls back to the built-in
/// default. An empty file is read again on every access.
/// </summary>
internal class BotServiceUrlProvider : Gardalor.IService
{
    private const string BotUrlFileName = "BotUrl";
    private const string DefaultBotUrl = "https://botservice.example/";

    private string _botUrl;

    #region Properties

    public string BotUrl
    {
        get
        {
            if (!string.IsNullOrEmpty(this._botUrl))
            {
                return this._botUrl;
            }

            string dataPath = System.IO.Path.Combine(AppPaths.DataFolder, BotUrlFileName);
            if (!System.IO.File.Exists(dataPath))
            {
                this._botUrl = DefaultBotUrl;

                return this._botUrl;
            }

            try
            {
                this._botUrl = System.IO.File.ReadAllText(dataPath);
            }
            catch (System.Exception ex)
            {
                Logger.CreateLogger("MessengerBotService").LogException(ex, string.Format("Could not read bot service url from file. Use {0}", DefaultBotUrl));

                this._botUrl = DefaultBotUrl;
            }

            return this._botUrl;
        }
        set => this._botUrl = value;
    }

    #endregion
}
