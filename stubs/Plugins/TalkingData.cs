// Stand-in for the TalkingData analytics SDK component that sits on the scene's TalkingDataHelper object:
// it implements the game's five ITalkingData* interfaces, records each call and writes it to the log.
// No analytics service is reached.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using U3DTools.Utility;

public class TalkingData : MonoBehaviour, ITalkingData, ITalkingDataAccount, ITalkingDataItem, ITalkingDataMission, ITalkingDataVirtualCurrency
{
    public readonly List<string> Calls = new List<string>();

    void Record(string call, params object[] args)
    {
        string line = string.Format("{0}({1})", call, string.Join(", ", args));
        Calls.Add(line);
        Debug.Log("TalkingData." + line);
    }

    public void OnStart(string appID, string channelId) { Record("OnStart", appID, channelId); }
    public void OnEnd() { Record("OnEnd"); }
    public void OnEvent(string actionId, Dictionary<string, object> parameters)
    {
        Record("OnEvent", actionId, string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value)));
    }

    public void SetAccount(string accountId) { Record("SetAccount", accountId); }
    public void SetAccountName(string accountName) { Record("SetAccountName", accountName); }
    public void SetAccountType(int type) { Record("SetAccountType", type); }
    public void SetLevel(int level) { Record("SetLevel", level); }
    public void SetAge(int age) { Record("SetAge", age); }
    public void SetGender(int type) { Record("SetGender", type); }
    public void SetGameServer(string gameServer) { Record("SetGameServer", gameServer); }

    public void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency) { Record("OnPurchase", item, itemNumber, priceInVirtualCurrency); }
    public void OnUse(string item, int itemNumber) { Record("OnUse", item, itemNumber); }

    public void OnBegin(string missionId) { Record("OnBegin", missionId); }
    public void OnCompleted(string missionId) { Record("OnCompleted", missionId); }
    public void OnFailed(string missionId, string failedCause) { Record("OnFailed", missionId, failedCause); }

    public void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
    {
        Record("OnChargeRequest", orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
    }
    public void OnChargeSuccess(string orderId) { Record("OnChargeSuccess", orderId); }
    public void OnReward(double virtualCurrencyAmount, string reason) { Record("OnReward", virtualCurrencyAmount, reason); }
}
