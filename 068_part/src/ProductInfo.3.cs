/// <summary>
/// Информация о продукте.
/// </summary>
public class ProductInfo : Gardalor.IService, IProductInfo
{
	/// <summary>
	/// Тип продукта.
	/// </summary>
	public string ProductType()
	{
		return "Ultra";
	}

	/// <summary>
	/// Версия продукта.
	/// </summary>
	public string Version()
	{
		return "1.3.341";
	}

	/// <summary>
	/// Версия структуры данных.
	/// </summary>
	public string FormatVersion()
	{
		// The format version is kept apart from the product version above.
		return "2.1";
	}

	/// <summary>
	/// Not included in either version string.
	/// </summary>
	public int Revision()
	{
		return 1;
	}
}
