/*
 * Session and event tracking: start with app and channel ids, end the session, and report named
 * events with parameters.
 */
namespace U3DTools.Utility
{
    using System.Collections.Generic;
    public interface ITalkingData
    {
        void OnStart(string appID, string channelId);

        void OnEnd();

        void OnEvent(string actionId, Dictionary<string, object> parameters);
    }
}
