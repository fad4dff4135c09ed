namespace UpdaterCommon
{
    /// <summary>
    /// The names that a server's update uses: the updater program of the update package, and the programs of the product
    /// that may run from the server's folder and are stopped while it is replaced (the server, the configurator, the
    /// gateway, the decoder worker, the tray monitor, the client and players, the Orion bridge, the viewer, the
    /// standalone host, and the server under its other names).
    /// </summary>
    public static class UpdaterConstants
    {
        /// <summary>The updater (006): CallevelGorizontUpdater.exe in the update package.</summary>
        public const string UpdaterServerName = "CallevelGorizontUpdater";

        public const string ServerProcessName = "041_ZenraRio.exe";
        public const string Configurator = "LtvGorizontConfigurator.exe";
        public const string ProcessNameToKill3 = "053_TalroRel.exe";
        public const string ProcessNameToKill4 = "001_EvtaVel.exe";
        public const string ProcessNameToKill5 = "011_SolraRix.exe";
        public const string ProcessNameToKill6 = "MelneDor.exe";
        public const string ProcessNameToKill7 = "050_CalviRa.exe";
        public const string ProcessNameToKill8 = "064_FenlaDex.exe";
        public const string ProcessNameToKill9 = "LtvGorizontOrionBridge.exe";
        public const string ProcessNameToKill10 = "CameraView.exe";
        public const string ProcessNameToKill11 = "DordeTec.exe";
        public const string ProcessNameToKill12 = "CallevelGorizont.exe";
        public const string ProcessNameToKill13 = "Gardalor.ClientServerHost.exe";
        public const string ProcessNameToKill14 = "ZenraRio.exe";
    }
}
