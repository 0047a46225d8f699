using UnityEngine;

namespace SRDebugger.Util
{
    /// <summary>
    /// Wrapper for Unity's instantiate to prevent name collisions with generics and to add shorter extension methods.
    /// </summary>
    public static class SRInstantiate
    {
        /// <summary>
        /// The cast holds because Object.Instantiate returns a clone of the same type as the
        /// prefab.
        /// </summary>
        public static T Instantiate<T>(T prefab) where T : Component
        {
            return (T) Object.Instantiate(prefab);
        }

        public static GameObject Instantiate(GameObject prefab)
        {
            return (GameObject)Object.Instantiate(prefab);
        }

        /// <summary>
        /// Position and rotation are applied to the clone at creation.
        /// </summary>
        public static T Instantiate<T>(T prefab, Vector3 position, Quaternion rotation) where T: Component
        {
            return (T) Object.Instantiate(prefab, position, rotation);
        }
    }
}
