/*
 * Lazily created holder of three delegates supplied from elsewhere. One turns a numeric id into a
 * name, and the other two return arrays of ids related to a given id. Each getter asserts that its
 * delegate was set, and an unset one comes back null, so invoking it throws.
 */
using System;
using UnityEngine;

namespace U3DTools.Utility
{
    public class StaticDataHelp
    {
        public delegate UInt32[]  DelegateGetDepend(UInt32 id);
        public delegate string    DelegateID2Name(UInt32 id);

        public static StaticDataHelp instance
        {
            get 
            {
                if(m_instance == null)m_instance = new StaticDataHelp ();
                return m_instance;
            }
        }

        private StaticDataHelp()
        {
            
        }

        public DelegateID2Name ID2Name
        {
            get 
            {
                Debug.Assert(m_deleID2Name != null, "Set delegate first!");
                return m_deleID2Name;
            }
            set 
            {
                m_deleID2Name = value;
            }
        }

        /// <summary>
        /// GetDependency and GetDependent share a signature but are separate slots; setting one
        /// leaves the other unset.
        /// </summary>
        public DelegateGetDepend GetDependency
        {
            get 
            {
                Debug.Assert(m_deleGetDependency != null, "Set delegate first!");
                return m_deleGetDependency;
            }
            set 
            {
                m_deleGetDependency = value;
            }
        }

        public DelegateGetDepend GetDependent
        {
            get 
            {
                Debug.Assert(m_deleGetDependent != null, "Set delegate first!");
                return m_deleGetDependent;
            }
            set 
            {
                m_deleGetDependent = value;
            }
        }

        private static StaticDataHelp m_instance = null;
        private DelegateID2Name m_deleID2Name;
        private DelegateGetDepend m_deleGetDependency;
        private DelegateGetDepend m_deleGetDependent;
    }
}
