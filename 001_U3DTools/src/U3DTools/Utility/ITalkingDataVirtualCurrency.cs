namespace U3DTools.Utility
{
    /// <summary>
    /// Reports a charge request with its order, amounts and payment type, its success by order id,
    /// and virtual-currency rewards with a reason.
    /// </summary>
    public interface ITalkingDataVirtualCurrency
    {
        void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType);

        void OnChargeSuccess(string orderId);

        void OnReward(double virtualCurrencyAmount, string reason);
    }
}
