/*
 * Once Init runs, replaces Unity's default log handler with itself. Each message is recorded as a
 * LogRecord and passed to the original handler only when the configured level allows its type.
 * Assert messages are queued instead and shown one at a time through AssertMessageBox, whose
 * callback removes the shown entry and shows the next. Exception messages, logged as text or as
 * objects, are also raised through OnExceptionOut.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace U3DTools.LoggerSystem
{
    public class LoggerManager : ILogHandler
    {
        private class LogRecord
        {
            public LogType m_type;
            public string m_szContext;

            public LogRecord(LogType _type, string _context)
            {
                m_type = _type;
                m_szContext = _context;
            }
        }
        private static LoggerManager m_instance = null;
        public static LoggerManager instance { get {
            if (m_instance == null)
                m_instance = new LoggerManager();
            return m_instance;
        } }

        private ILogHandler m_defaultHandler = null;
        private ILogger m_logger = null;
        private bool m_bInited = false;

        private int m_iLogLevel = 0;
        private List<LogRecord> m_lstLogs = null;
        private List<string> m_lstAsserts = null;
        private bool m_bIsShowAssert = false;

        private LoggerManager()
        {
            m_lstLogs = new List<LogRecord>();
            m_lstAsserts = new List<string>();

            m_logger = Debug.logger;
            m_defaultHandler = m_logger.logHandler;
        }

        public event Action<string> OnExceptionOut;

        /// <summary>
        /// Takes effect only once; later calls return false.
        /// </summary>
        public bool Init(int logLevel = (int)LogLevel.LogLevel_Log)
        {
            if (m_bInited)
                return false;

            m_iLogLevel = logLevel;
            
            m_logger.logHandler = this;
            m_bInited = true;
            return true;
        }

        public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
        {
            // At LogLevel_Non nothing is recorded, forwarded or raised.
            if (m_iLogLevel == (int)LogLevel.LogLevel_Non)
                return;

            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("On Object : {0} \n", context == null ? "null" : context.name);
            builder.AppendFormat(format, args);

            m_lstLogs.Add(new LogRecord(logType, builder.ToString()));


            // Asserts go only to the queue. AssertMessageBox then logs them as errors, which come
            // back through this method as LogType.Error.
            if(logType == LogType.Assert)
                AddAssert(string.Format(format, args));
            else if(CheckCanShowLog(logType))
                m_defaultHandler.LogFormat(logType, context, format, args);

            if (logType == LogType.Exception && OnExceptionOut != null)
                OnExceptionOut(string.Format(format, args));
        }
        private void AddAssert(string context)
        {
            m_lstAsserts.Add(context);
            OnShowNextAssert();
        }

        /// <summary>
        /// Some msg box self yanzheng already!
        /// </summary>
        private void OnMsgBoxPass()
        {
            m_bIsShowAssert = false;
            m_lstAsserts.RemoveAt(0);
            if (m_lstAsserts.Count == 0)
                return;
            OnShowNextAssert();
        }

        /// <summary>
        /// The flag stops a second assert from showing while one is open. AssertMessageBox calls
        /// back synchronously, so OnMsgBoxPass clears the flag and the queue drains before
        /// ShowAssertBox returns.
        /// </summary>
        private void OnShowNextAssert()
        {
            if (m_bIsShowAssert)
                return;
            m_bIsShowAssert = true;
            AssertMessageBox.instance.ShowAssertBox(m_lstAsserts[0], OnMsgBoxPass);
        }

        /// <summary>
        /// A type passes when the configured level is at least that type's LogLevel value; any
        /// other type returns false.
        /// </summary>
        private bool CheckCanShowLog(LogType logType)
        {
            if (logType == LogType.Error || logType == LogType.Exception)
                return m_iLogLevel >= (int)LogLevel.LogLevel_Error;
            if (logType == LogType.Warning)
                return m_iLogLevel >= (int)LogLevel.LogLevel_Warning;
            if (logType == LogType.Log)
                return m_iLogLevel >= (int)LogLevel.LogLevel_Log;

            return false;
        }

        /// <summary>
        /// Exception objects are forwarded whatever the level, after OnExceptionOut receives their
        /// message.
        /// </summary>
        public void LogException(Exception exception, UnityEngine.Object context)
        {
            if (OnExceptionOut != null)
                OnExceptionOut(exception.Message);
            m_defaultHandler.LogException(exception, context);
        }
    }
}
