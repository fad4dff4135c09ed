/// <summary>
/// Supplies an item collection as the primary layer and an image buffer as the secondary one.
/// </summary>
public interface ILayerSource
{
	IItemCollection GetPrimaryLayer();
	IImageBuffer GetSecondaryLayer();
}
