using System;
using System.Threading;
using Gardalor;
using Gardalor.Config;

/// <summary>One user's wait for its configuration (SingleUserConfigCache): set when the configuration or the failure is there.</summary>
internal class ConfigRequest
{
    public ConfigRequest(AuthInfo authInfo, string serverUrl)
    {
        AuthInfo = authInfo;
        ServerUrl = serverUrl;
        ReceiveTime = DateTime.UtcNow;
        WaitHandle = new ManualResetEvent(false);
    }

    public AuthInfo AuthInfo { get; private set; }

    public string ServerUrl { get; private set; }

    public DateTime ReceiveTime { get; private set; }

    public ManualResetEvent WaitHandle { get; private set; }

    public CommonConfig Config { get; private set; }

    public Exception Exception { get; set; }

    public void SetCommonConfig(CommonConfig config)
    {
        Config = config;
        WaitHandle.Set();
    }
}
