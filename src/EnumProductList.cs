/// <summary>
/// Store products; ToString() is the store product id.
/// </summary>
public enum EnumProductList
{
    jewel_60,
    jewel_150,
    jewel_500,
    jewel_1300,
}
