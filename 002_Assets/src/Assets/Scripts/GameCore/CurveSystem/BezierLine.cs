/*
 * Turns a chain of control points into a sampled cubic Bezier path and finds poses along it by
 * distance. CalculateCurveLine must run again after any control point changes. It fills three
 * results in step: the sampled points, the length of the step leading into each sample, and the
 * total length. GetCurrentPoint walks those step lengths, blends the two neighbouring samples, and
 * maps the pose from local to world space through the object's transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ARunGame.CurveSystem
{
    public class BezierLine : MonoBehaviour
    {
        /// <summary>
        /// Samples per segment: n control points yield (n-1)*20+1 samples, e.g. 41 for three
        /// points.
        /// </summary>
        const int SMOOTH_STR = 20;
        [SerializeField]
        public List<BezierControlPoint> m_lstCtrlPoints = new List<BezierControlPoint>();

        [SerializeField]
        public List<CurveControlPoint> m_lstCurvePoints = new List<CurveControlPoint>();

        [SerializeField]
        public List<float> m_lstDistance = new List<float>();

        //Cache transform
        Transform m_trans;
        Transform Trans
        {
            get 
            {
                if (m_trans == null)
                    m_trans = transform;
                return m_trans;
            }
        }

        /// <summary>
        /// A new point copies the last point's pose, so it sits on top of it until moved.
        /// </summary>
        public void AddCtrlPoint()
        {
            if (m_lstCtrlPoints.Count == 0)
                m_lstCtrlPoints.Add(new BezierControlPoint());
            else
                m_lstCtrlPoints.Add(new BezierControlPoint(m_lstCtrlPoints[m_lstCtrlPoints.Count - 1]));
        }

        /// <summary>
        /// Refuses an out-of-range index, and any removal while two or fewer points remain, so this
        /// method never leaves fewer than two.
        /// </summary>
        public bool RemoveCtrlPoint(int index)
        {
            if (m_lstCtrlPoints.Count <= 2)
                return false;
            if (index < 0 || index >= m_lstCtrlPoints.Count)
                return false;
            m_lstCtrlPoints.RemoveAt(index);
            return true;
        }

        [SerializeField]
        public float m_fTotalDistance = 0;

        void ResetResult()
        {
            m_lstCurvePoints.Clear();
            m_lstDistance.Clear();
            m_fTotalDistance = 0;
        }

        public void CalculateCurveLine()
        {
            ResetResult();
            // The first sample is the first control point with a step length of zero, which keeps
            // sample k and m_lstDistance[k] aligned.
            CurveControlPoint newPoint = new CurveControlPoint();
            newPoint.position = m_lstCtrlPoints[0].position;
            newPoint.rotation = m_lstCtrlPoints[0].rotation;
            m_lstCurvePoints.Add(newPoint);
            m_lstDistance.Add(0);
            int i = 0;
            int j;
            CurveControlPoint sPoint;
            float dis;
            for (; i < m_lstCtrlPoints.Count - 1; i++)
            {
                for (j = 1; j <= SMOOTH_STR; j++)
                {
                    sPoint = new CurveControlPoint();
                    // The start point's backPos and the end point's frontPos become the two inner
                    // Bezier points; j starts at 1 so a segment's start is not sampled twice.
                    sPoint.position = CalculateBezier(m_lstCtrlPoints[i].position, m_lstCtrlPoints[i].position +
                        m_lstCtrlPoints[i].backPos, m_lstCtrlPoints[i + 1].frontPos + m_lstCtrlPoints[i + 1].position, m_lstCtrlPoints[i + 1].position, j / (float)SMOOTH_STR);
                    dis = Vector3.Distance(sPoint.position, m_lstCurvePoints[m_lstCurvePoints.Count - 1].position);
                    m_fTotalDistance += dis;
                    m_lstDistance.Add(dis);
                    m_lstCurvePoints.Add(sPoint);
                }
            }
            // Segment i owns samples i*20+1 to (i+1)*20; a zero-length segment is skipped and
            // keeps default rotations.
            for (i = 0; i < m_lstCtrlPoints.Count - 1; i++)
            {
                float startToEnd = 0;
                for (j = 1; j <= SMOOTH_STR; j++)
                {
                    startToEnd += m_lstDistance[i * SMOOTH_STR + j];
                }
                if (startToEnd == 0)
                    continue;
                float startTo = 0;
                for (j = 1; j <= SMOOTH_STR; j++)
                {
                    startTo += m_lstDistance[i * SMOOTH_STR + j];
                    // Rotation follows arc length, not the curve parameter: if a segment's steps
                    // sum to 10 and 2.5 have been walked, the rotation is 25% of the way to the
                    // next point's.
                    m_lstCurvePoints[i * SMOOTH_STR + j].rotation = Quaternion.Slerp(
                        m_lstCtrlPoints[i].rotation,
                        m_lstCtrlPoints[i + 1].rotation, startTo / startToEnd);
                }
            }
        }

        /// <summary>
        /// Cubic Bezier with f clamped to 0..1; at f = 0.5 the weights are 0.125, 0.375, 0.375 and
        /// 0.125.
        /// </summary>
        Vector3 CalculateBezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float f)
        {
            if (f < 0)
                f = 0;
            if (f > 1)
                f = 1;
            float nf = 1 - f;
            return p0 * (nf * nf * nf) + 3 * p1 * f * nf * nf + 3 * p2 * f * f * nf + p3 * f * f * f;
        }

        /// <summary>
        /// dis is in local units; at or beyond the total length the last sample is returned, and at
        /// zero the first.
        /// </summary>
        public CurveControlPoint GetCurrentPoint(float dis)
        {
            Matrix4x4 mat = Matrix4x4.TRS(Trans.position, Trans.rotation, Trans.lossyScale);
            if (dis >= m_fTotalDistance)
            {
                CurveControlPoint ccp = new CurveControlPoint();
                ccp.position = mat.MultiplyPoint3x4(m_lstCurvePoints[m_lstCurvePoints.Count - 1].position);
                ccp.rotation = Trans.rotation * m_lstCurvePoints[m_lstCurvePoints.Count - 1].rotation;
                return ccp;
            }
            else if (dis == 0)
            {
                CurveControlPoint ccp = new CurveControlPoint();
                ccp.position = mat.MultiplyPoint3x4(m_lstCurvePoints[0].position);
                ccp.rotation = transform.rotation * m_lstCurvePoints[0].rotation;
                return ccp;
            }
            else
            {
                // Subtracts step lengths until the remainder fits a step, then blends the previous
                // sample with this one by the fraction left, e.g. 1 left in a step of 4 gives 25%.
                for (int i = 0; i < m_lstDistance.Count; i++)
                {
                    if (dis > m_lstDistance[i])
                        dis -= m_lstDistance[i];
                    else
                    {
                        float per = dis / m_lstDistance[i];
                        CurveControlPoint ccp = new CurveControlPoint();
                        ccp.position = Vector3.Lerp(m_lstCurvePoints[i - 1].position, m_lstCurvePoints[i].position, per);
                        ccp.rotation = Quaternion.Slerp(m_lstCurvePoints[i - 1].rotation, m_lstCurvePoints[i].rotation, per);
                        ccp.position = mat.MultiplyPoint3x4(ccp.position);
                        ccp.rotation = transform.rotation * ccp.rotation;
                        return ccp;
                    }
                }
            }
            // Null when the walk passes the last step without a match.
            return null;
        }
    }
}
