/*
 * Instantiates a prefab component and places it under a parent, either by local position
 * (InstantiateLocal) or by world position (InstantiateGlobal), optionally setting scale and
 * rotation. Shorter overloads forward to the four-argument ones with unit scale and, when no
 * position is given, the zero vector. Every variant parents before positioning, so local values
 * are relative to the parent.
 */
using UnityEngine;

namespace com.evnetec.infra.util
{
    public static class PrefabUtil
    {
        public static T InstantiateLocal<T>( T prefab, Transform parent, Vector3 localPosition, Vector3 scale, Vector3 eulerAngles ) where T : Component
        {
            T newObject = Object.Instantiate( prefab );
            Transform t = newObject.transform;
            // Passing false keeps the prefab's local values instead of preserving its world pose,
            // so the position and scale set next apply relative to parent.
            t.SetParent( parent, false );
            t.localPosition = localPosition;
            t.localScale = scale;
            // eulerAngles is the world rotation, not the local one, so the given angles ignore the
            // parent's rotation.
            t.eulerAngles = eulerAngles;
            return newObject;
        }

        public static T InstantiateLocal<T>( T prefab, Transform parent, Vector3 localPosition, Vector3 scale ) where T : Component
        {
            T newObject = Object.Instantiate( prefab );
            Transform t = newObject.transform;
            t.SetParent( parent, false );
            t.localPosition = localPosition;
            // Rotation stays as in the prefab, now relative to the parent.
            t.localScale = scale;
            return newObject;
        }

        public static T InstantiateLocal<T>( T prefab, Transform parent, Vector3 localPosition ) where T : Component
        {
            return InstantiateLocal( prefab, parent, localPosition, Vector3.one );
        }

        public static T InstantiateLocal<T>( T prefab, Transform parent ) where T : Component
        {
            return InstantiateLocal( prefab, parent, Vector3.zero, Vector3.one );
        }

        public static T InstantiateGlobal<T>( T prefab, Transform parent, Vector3 globalPosition, Vector3 scale, Vector3 eulerAngles ) where T : Component
        {
            T newObject = Object.Instantiate( prefab );
            Transform t = newObject.transform;
            t.SetParent( parent, false );
            // Setting position after parenting puts the object at that world point whatever the
            // parent's transform; scale stays local.
            t.position = globalPosition;
            t.localScale = scale;
            t.eulerAngles = eulerAngles;
            return newObject;
        }

        public static T InstantiateGlobal<T>( T prefab, Transform parent, Vector3 globalPosition, Vector3 scale ) where T : Component
        {
            T newObject = Object.Instantiate( prefab );
            Transform t = newObject.transform;
            t.SetParent( parent, false );
            t.position = globalPosition;
            t.localScale = scale;
            return newObject;
        }

        public static T InstantiateGlobal<T>( T prefab, Transform parent, Vector3 globalPosition ) where T : Component
        {
            return InstantiateGlobal( prefab, parent, globalPosition, Vector3.one );
        }

        public static T InstantiateGlobal<T>( T prefab, Transform parent ) where T : Component
        {
            return InstantiateGlobal( prefab, parent, Vector3.zero, Vector3.one );
        }
    }
}
