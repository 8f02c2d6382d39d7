/*
 * Contract that changes a curve from an x and a y value.
 */
using UnityEngine;

namespace ARunGame
{
    public interface ICurveHelper
    {
        void ChangeCurve(float x, float y);
    }
}
