namespace ObroVik.AddIns.Common
{
    /// <summary>The product code each add-in passes with its licence properties.</summary>
    public enum AblebitsAddinBuyNowUrlCode
    {
        XLConsolidate,
    }
}
