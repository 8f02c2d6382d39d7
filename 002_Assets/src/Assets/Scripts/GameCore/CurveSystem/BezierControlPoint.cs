/*
 * Serializable editor data for one point of a Bezier path: a position, a rotation, and two handle
 * offsets measured from that position.
 */
using System;
using UnityEngine;

namespace ARunGame.CurveSystem
{
    [System.Serializable]
    public class BezierControlPoint
    {
        public Vector3 position;        //控制点的位置
        public Quaternion rotation;     //控制点的旋转参数
        
        public Vector3 frontPos;        //前置贝塞尔点位置
        public Vector3 backPos;         //后置贝塞尔点位置

        public BezierControlPoint()
        {
            rotation = Quaternion.identity;
        }

        /// <summary>
        /// Copies only position and rotation; the handles restart at one unit left and one unit
        /// right.
        /// </summary>
        public BezierControlPoint(BezierControlPoint p)
        {
            position = p.position;
            rotation = p.rotation;
            frontPos = Vector3.left;
            backPos = Vector3.right;
        }

    }
}
