/*
 * Placeholder IStandaloneInfo whose flags are all false, whose strings are empty and whose port is
 * 8080. StandaloneInfoUpdater holds it until its first timer tick replaces it with a
 * StandaloneInfo.
 */
namespace DordeTec
{
    public class StandaloneInfoEmpty : IStandaloneInfo
    {
        #region Implementation of IStandaloneInfo

        public string ServerStateString
        {
            get { return string.Empty; }
        }

        public bool IsStatusCorrect
        {
            // Returns false, so a consumer sees a not-correct status until real server info
            // arrives.
            get { return false; }
        }

        public string BallonServerState
        {
            get { return string.Empty; }
        }

        public int ServerPort
        {
            // Matches the 8080 fallback that StandaloneInfo uses when its ServerInfo is null.
            get { return 8080; }
        }

        public bool IsServerActive
        {
            get { return false; }
        }

        public bool IsServerNotConfigured
        {
            get { return false; }
        }

        public bool IsCanConfigureServer
        {
            get { return false; }
        }

        public bool IsInvalidServer
        {
            get { return false; }
        }

        public bool IsAnyChannelExist
        {
            get { return false; }
        }

        public bool IsLicenceCorrect
        {
            get { return false; }
        }

        public string GetStandaloneInfoString()
        {
            return string.Empty;
        }

        #endregion
    }
}
