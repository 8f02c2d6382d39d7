namespace U3DTools.Utility
{
    /// <summary>
    /// Reports that a mission began, completed, or failed with a cause, keyed by mission id.
    /// </summary>
    public interface ITalkingDataMission
    {
        void OnBegin(string missionId);

        void OnCompleted(string missionId);

        void OnFailed(string missionId, string failedCause);
    }
}
