// Stand-in for the Unity engine: Transform and RectTransform, the position, rotation and scale hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's transform hierarchy. Each Transform keeps its local position, rotation and
    /// scale along with its parent and child links, and world values are found by walking up
    /// through the parents. Reparenting saves the world values, restores them under the new parent
    /// and reports the change in activity to Engine. MakeRect replaces a game object's Transform
    /// with a RectTransform in place.
    /// </summary>
    public class Transform : Component
    {
        internal Vector3 localPos = Vector3.zero;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 position
        {
            get { return HasParent ? parentTransform.PointToWorld(localPos) : localPos; }
            set { localPos = HasParent ? parentTransform.PointFromWorld(value) : value; }
        }

        public Quaternion rotation
        {
            get { return HasParent ? parentTransform.rotation * localRot : localRot; }
            set { localRot = HasParent ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.Forward; }
            set { rotation = Quaternion.LookRotation(value, Vector3.up); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        // Setting the parent keeps the world position, rotation and (as far as it can) scale.
        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        private bool HasParent
        {
            get { return !ReferenceEquals(parentTransform, null); }
        }

        internal Vector3 LossyScale
        {
            get { return HasParent ? Vector3.Scale(parentTransform.LossyScale, localScl) : localScl; }
        }

        internal Vector3 PointToWorld(Vector3 local)
        {
            Vector3 p = localPos + localRot * Vector3.Scale(localScl, local);
            return HasParent ? parentTransform.PointToWorld(p) : p;
        }

        internal Vector3 PointFromWorld(Vector3 world)
        {
            Vector3 p = HasParent ? parentTransform.PointFromWorld(world) : world;
            return Vector3.Divide(Quaternion.Inverse(localRot) * (p - localPos), localScl);
        }

        internal void SetParent(Transform newParent, bool keepWorld)
        {
            if (ReferenceEquals(newParent, parentTransform))
            {
                return;
            }
            for (Transform t = newParent; !ReferenceEquals(t, null); t = t.parentTransform)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Can't parent '" + name + "' under itself or one of its children");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = LossyScale;
            bool wasActive = owner.activeInHierarchy;
            Attach(newParent);
            if (keepWorld)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScl = HasParent ? Vector3.Divide(worldScale, parentTransform.LossyScale) : worldScale;
            }
            Engine.ActivityChanged(owner, wasActive);
        }

        // Links into the hierarchy without touching local values or sending messages.
        internal void Attach(Transform newParent)
        {
            if (HasParent)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (HasParent)
            {
                newParent.children.Add(this);
            }
        }

        // Unity turns the Transform into a RectTransform when a UI component is added.
        internal static RectTransform MakeRect(GameObject go)
        {
            Transform old = go.transform;
            if (old is RectTransform existing)
            {
                return existing;
            }
            RectTransform rect = new RectTransform();
            rect.owner = go;
            rect.localPos = old.localPos;
            rect.localRot = old.localRot;
            rect.localScl = old.localScl;
            rect.parentTransform = old.parentTransform;
            if (!ReferenceEquals(old.parentTransform, null))
            {
                List<Transform> siblings = old.parentTransform.children;
                siblings[siblings.IndexOf(old)] = rect;
            }
            foreach (Transform child in old.children)
            {
                child.parentTransform = rect;
                rect.children.Add(child);
            }
            old.children.Clear();
            old.parentTransform = null;
            old.destroyed = true;
            go.components[0] = rect;
            return rect;
        }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        // The stand-in keeps anchors at the pivot, so the anchored position is the local x and y.
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPos.x, localPos.y); }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }

        /// <summary>
        /// Here the value is only stored and nothing is resized, while in Unity setting it changes
        /// the rect's size relative to its anchors.
        /// </summary>
        public Vector2 sizeDelta { get; set; }
    }
}
