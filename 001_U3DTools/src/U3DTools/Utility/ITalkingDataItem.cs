namespace U3DTools.Utility
{
    /// <summary>
    /// Reports item purchases priced in virtual currency, and item use, each with a count.
    /// </summary>
    public interface ITalkingDataItem
    {
        void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency);

        void OnUse(string item, int itemNumber);
    }
}
