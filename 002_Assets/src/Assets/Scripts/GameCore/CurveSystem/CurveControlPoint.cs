/*
 * Serializable sample on a curve: only a position and a rotation.
 */
using System;
using UnityEngine;

namespace ARunGame.CurveSystem
{
    [System.Serializable]
    public class CurveControlPoint
    {
        public Vector3 position;
        public Quaternion rotation;
        public CurveControlPoint() { }
    }
}
