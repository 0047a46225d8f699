namespace IAPModule
{
    /// <summary>
    /// What a failed purchase reports.
    /// </summary>
    public interface IAPFailResult
    {
        string GetReason();
    }
}
