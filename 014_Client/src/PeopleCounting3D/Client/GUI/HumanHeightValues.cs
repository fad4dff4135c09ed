using System.ComponentModel;

namespace PeopleCounting3D.Client.GUI
{
    
    /// <summary>
    /// The possible used human height values
    /// </summary>
    internal enum HumanHeightValues
    {
        /// <summary>
        /// 1 m
        /// </summary>
        [Description("Plugins.PeopleCounting3D.H100cm")]
        H100Cm = 100,
        /// <summary>
        /// 1.1 m
        /// </summary>
        [Description("Plugins.PeopleCounting3D.H110cm")]
        H110Cm = 110,
        /// <summary>
        /// 1.2 m
        /// </summary>
        [Description("Plugins.PeopleCounting3D.H120cm")]
        H120Cm = 120,
        /// <summary>
        /// 1.3 m
        /// </summary>
        [Description("Plugins.PeopleCounting3D.H130cm")]
        H130Cm = 130,
        /// <summary>
        /// 1.4 m
        /// </summary>
        [Description("Plugins.PeopleCounting3D.H140cm")]
        H140Cm = 140,
        /// <summary>
        /// 1.5 m
        /// </summary>
        [Description("Plugins.PeopleCounting3D.H150cm")]
        H150Cm = 150,
        /// <summary>
        /// 1.6 m
        /// </summary>
        [Description("Plugins.PeopleCounting3D.H160cm")]
        H160Cm = 160,
        /// <summary>
        /// 1.7 m
        /// </summary>
        [Description("Plugins.PeopleCounting3D.H170cm")]
        H170Cm = 170
    }
}
