/*
 * Reports an assert by logging it as an error and then calling the callback straight away, so
 * every assert is acknowledged before ShowAssertBox returns.
 */
using System;
using UnityEngine;

namespace U3DTools.LoggerSystem
{
    class AssertMessageBox
    {
        private static AssertMessageBox m_instance = null;
        internal static AssertMessageBox instance {
            get {
                if (m_instance == null)
                    m_instance = new AssertMessageBox();

                return m_instance;
            }
        }

        private AssertMessageBox() { }

        public void ShowAssertBox(string context, Action _callback)
        {
            Debug.LogErrorFormat("Assert : {0}", context);
            _callback();
        }
    }
}
