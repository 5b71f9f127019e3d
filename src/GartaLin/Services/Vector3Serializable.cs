/*
 * Serializable copy of a Vector3's three components, used by DebugService to save and load
 * recorded positions.
 */
using System;
using UnityEngine;

namespace GartaLin.Services
{
    /// <summary>
    /// The attribute lets BinarySerializer write arrays of this struct.
    /// </summary>
    [Serializable]
    public struct Vector3Serializable
    {
        public float x;
        public float y;
        public float z;

        public Vector3Serializable(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }

        public static Vector3Serializable FromVector3(Vector3 vec)
        {
            return new Vector3Serializable(vec.x, vec.y, vec.z);
        }
    }
}
