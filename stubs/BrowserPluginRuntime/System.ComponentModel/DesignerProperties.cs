// Stand-in for the browser plug-in runtime's System.ComponentModel.DesignerProperties (WPF's
// class of that name has no IsInDesignTool). No designer tool hosts this build.
namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool
        {
            get { return false; }
        }
    }
}
