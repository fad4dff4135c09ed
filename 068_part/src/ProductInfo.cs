/*
 * Supplies fixed product details: the Ultra edition name, a version string, a compatible version
 * and revision 1, all as constants.
 */
using Microsoft.Win32;
using System.Windows;

public class ProductInfo : Gardalor.IService, IProductInfo
{
    #region members
    public string ProductEdition { get { return "Ultra"; } }
    public string ProductVersion { get { return "1.3.341"; } }
    public string CompatibleVersion { get { return "2.1"; } }
    public int Revision { get { return 1; } }
    #endregion members
}
