/*
 * Holds an inspector field with the pooled death resource that OnDeathAnimate spawns when it is
 * nonzero.
 */
using UnityEngine;

namespace ARunGame
{
    public class TargetAbleDeathHelper : MonoBehaviour
    {
        public uint deathResourceID;

    }
}
