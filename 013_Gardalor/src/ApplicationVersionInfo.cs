/// <summary>The version of the running program, under the name the configurator's validators ask it by.</summary>
public static class ApplicationVersionInfo
{
    public static ClientInfo GetInstance()
    {
        return ApplicationInfo.GetVersionInfo();
    }
}
