/*
 * Lazily finds one scene object by name and caches five interface components from it, each exposed
 * as a read-only property.
 */
using UnityEngine;

namespace U3DTools.Utility
{
    public class TalkingDataHelper
    {
        public static TalkingDataHelper instance
        {
            get 
            {
                if(m_instance == null)m_instance = new TalkingDataHelper ();
                return m_instance;
            }
        }
        private TalkingDataHelper()
        {
            // The object must already exist when instance is first read. Otherwise the assert does
            // not stop execution, and the next line throws NullReferenceException.
            m_objHelper = GameObject.Find("TalkingDataHelper");
            Debug.Assert(m_objHelper != null,"Cant find TalkingDataHelper!");
            // GetComponent returns null for an interface the object lacks, so each property can be
            // null on its own.
            talkingData = m_objHelper.GetComponent<ITalkingData>();
            talkingDataAccount = m_objHelper.GetComponent<ITalkingDataAccount> ();
            talkingDataItem = m_objHelper.GetComponent<ITalkingDataItem> ();
            talkingDataMission = m_objHelper.GetComponent<ITalkingDataMission> ();
            talkingDataVirtualCurrency = m_objHelper.GetComponent<ITalkingDataVirtualCurrency> ();
        }

        public ITalkingData talkingData{ get; private set;}
        public ITalkingDataAccount talkingDataAccount{ get; private set;}
        public ITalkingDataItem talkingDataItem{ get; private set;}
        public ITalkingDataMission talkingDataMission{ get; private set;}
        public ITalkingDataVirtualCurrency talkingDataVirtualCurrency{ get; private set;}


        private static TalkingDataHelper m_instance = null;
        private GameObject m_objHelper;
    }
}
