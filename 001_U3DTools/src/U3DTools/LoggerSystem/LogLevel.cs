namespace U3DTools.LoggerSystem
{
    /// <summary>
    /// LoggerManager.Init的日志等级: 每一级显示它及之前各级的日志.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Non suppresses everything, including in-memory recording. Each higher level also shows
        /// the levels below it.
        /// </summary>
        LogLevel_Non = 0,
        LogLevel_Error,
        LogLevel_Warning,
        LogLevel_Log,
    }
}
