namespace U3DTools.Utility
{
    /// <summary>
    /// Sets attributes of the current account for tracking: id, name, type, level, age, gender and
    /// game server.
    /// </summary>
    public interface ITalkingDataAccount
    {
        void SetAccount(string accountId);

        void SetAccountName(string accountName);

        void SetAccountType(int type);

        void SetLevel(int level);

        void SetAge(int age);

        void SetGender(int type);

        void SetGameServer(string gameServer);
    }
}
