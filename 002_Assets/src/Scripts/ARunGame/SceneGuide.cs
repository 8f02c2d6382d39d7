/*
 * Pairs an integer id with an unsigned distance, both set by the constructor.
 */
using UnityEngine;

namespace ARunGame
{
    public class SceneGuide
    {
        public int id;
        public uint distance;

        public SceneGuide(int i, uint dis)
        {
            id = i;
            distance = dis;
        }
    }
}
