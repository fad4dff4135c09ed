namespace Gardalor.ClientServer
{
    /// <summary>The editions of the server's product (the MelneDor ones are the maker's video recorders).</summary>
    public enum MelneDorEditions
    {
        Standard,
        EditionLt,
        EditionLt1,
        MelneDor100,
        MelneDor100Pos,
        MelneDor4ch0
    }

    /// <summary>
    /// What the server settings editor offers for an edition: the recorders' own functions (their update, network
    /// adapters, drives, clock) belong to the recorder editions; the logs, additional settings, network drives and
    /// the SSL port to every edition.
    /// </summary>
    public static class MelneDorEditionCapabilities
    {
        public static bool IsRecorder(MelneDorEditions edition)
        {
            return edition == MelneDorEditions.MelneDor100 || edition == MelneDorEditions.MelneDor100Pos || edition == MelneDorEditions.MelneDor4ch0;
        }

        public static bool IsSslPortAdjustingAvailable(MelneDorEditions edition)
        {
            return true;
        }

        public static bool IsSupportNetworkSharing(MelneDorEditions edition)
        {
            return true;
        }

        public static bool IsSupportUpdate(MelneDorEditions edition)
        {
            return IsRecorder(edition);
        }

        public static bool IsSupportNetworkInterfaces(MelneDorEditions edition)
        {
            return IsRecorder(edition);
        }

        public static bool IsSupportDriveHadwareInfo(MelneDorEditions edition)
        {
            return IsRecorder(edition);
        }

        public static bool IsSupportGetLogs(MelneDorEditions edition)
        {
            return true;
        }

        public static bool IsSupportAdditionalSettings(MelneDorEditions edition)
        {
            return true;
        }

        public static bool IsSupportSetTime(MelneDorEditions edition)
        {
            return IsRecorder(edition);
        }
    }
}
