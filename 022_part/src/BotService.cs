/*
 * Supplies the bot service address, read on first access from a file in the session's SOAP config
 * folder, or a built-in default when that file is missing or unreadable. The result is cached, so
 * later reads skip the file, and the setter replaces it.
 */
using System;
using System.IO;

internal class BotService : BotServiceBase, Gardalor.IService
{
    private const string UrlFileName = "BotUrl";
    private const string DefaultUrl = @"https://bot.example/";
    private string _url;
    public string Url
    {
        get
        {
            // An empty value also counts as unset, so an empty file gives an empty address and the
            // file is read again on each access.
            if (string.IsNullOrEmpty(_url))
            {
                if(!File.Exists(Path.Combine(SessionData.SoapConfigPath, UrlFileName)))
                {
                    _url = DefaultUrl;
                }
                else
                {
                    try
                    {
                        _url = File.ReadAllText(Path.Combine(SessionData.SoapConfigPath,
                            UrlFileName));
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged with the default it falls back to.
                        Log.GetLogger("MessengerBotService").LogException(ex,
                                                                          string.Format("Could not read bot service url from file. Use {0}",
                                                                                        DefaultUrl));
                        _url = DefaultUrl;
                    }
                }
            }
    
            return _url;
        }
    
        set
        {
            _url = value;
        }
    
    }

    public BotService()
    {
    }
}
