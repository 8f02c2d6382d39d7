/*
 * Joins BezierLine objects end to end on one running distance, keeping each line's start and a
 * caller-given length in parallel lists. A lookup finds the covering line and passes it the local
 * remainder.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ARunGame.CurveSystem
{
    public class CurveSystem
    {
        /// <summary>
        /// Maps a local offset through a position and rotation at unit scale.
        /// </summary>
        public static Vector3 PositionTransfrom(Vector3 pos, Quaternion rot, Vector3 localPos)
        {
            return Matrix4x4.TRS(pos, rot, Vector3.one).MultiplyPoint3x4(localPos);
        }
        List<float> m_lstLineStart = new List<float>();
        List<float> m_lstLineLength = new List<float>();
        List<BezierLine> m_lstLines = new List<BezierLine>();
        public CurveSystem() { }

        /// <summary>
        /// Each start is the previous start plus its length: lengths 100 and 50 give starts 0 and
        /// 100.
        /// </summary>
        public void AddLine(BezierLine line, float len)
        {
            if (m_lstLineStart.Count == 0)
                m_lstLineStart.Add(0);
            else
                m_lstLineStart.Add(m_lstLineStart[m_lstLineStart.Count - 1] + m_lstLineLength[m_lstLineLength.Count - 1]);
            m_lstLineLength.Add(len);
            m_lstLines.Add(line);
        }

        /// <summary>
        /// Drops only the first line, once z is over 1000 past its end; later starts are not
        /// shifted.
        /// </summary>
        public void DeleteOldLine(float z)
        {
            if (m_lstLineStart.Count == 0)
                return;
            if (m_lstLineStart[0] + m_lstLineLength[0] + 1000 < z)
            {
                m_lstLineLength.RemoveAt(0);
                m_lstLineStart.RemoveAt(0);
                m_lstLines.RemoveAt(0);
            }
        }

        public CurveControlPoint GetEndPoint()
        {
            if (m_lstLineStart.Count == 0)
                return null;
            return m_lstLines[m_lstLines.Count - 1].GetCurrentPoint(m_lstLineLength[m_lstLineLength.Count - 1]);
        }

        public CurveControlPoint GetCurrentPoint(float dis)
        {
            if (dis < 0)
                dis = 0;
            for (int i = 0; i < m_lstLineStart.Count; i++)
            {
                // Bounds are inclusive, so a shared boundary goes to the earlier line; distances
                // outside every kept line give null.
                if (dis >= m_lstLineStart[i] && dis <= m_lstLineStart[i] + m_lstLineLength[i])
                {
                    dis -= m_lstLineStart[i];
                    return m_lstLines[i].GetCurrentPoint(dis);
                }
            }
            return null;
        }
    }
}
