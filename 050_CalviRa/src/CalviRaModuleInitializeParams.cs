using Gardalor;

namespace CalviRa
{
    /// <summary>What the MCM player is started with: its command line (an .mcm file to open).</summary>
    internal class CalviRaModuleInitializeParams : ModuleInitializeParams
    {
        public CalviRaModuleInitializeParams(string[] args, bool isGuiApplication)
            : base(args, isGuiApplication)
        {
        }
    }
}
