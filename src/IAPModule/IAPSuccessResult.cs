namespace IAPModule
{
    /// <summary>
    /// What a paid purchase reports, whatever store made it.
    /// </summary>
    public interface IAPSuccessResult
    {
        string GetReceipt();
        string GetIsoCurrencyCode();
        decimal GetLocalizedPrice();
        string GetProductID();
    }
}
