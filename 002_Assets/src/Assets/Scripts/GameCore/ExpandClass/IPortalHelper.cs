/*
 * Contract exposing the Renderer used to draw a portal.
 */
using UnityEngine;

namespace ARunGame
{
    public interface IPortalHelper
    {
        Renderer GetPortalRenderer();
    }
}
