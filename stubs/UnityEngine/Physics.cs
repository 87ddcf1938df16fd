// Stand-in for the Unity engine: rays, layer masks, colliders and a Physics.Raycast that hits what the host points at.
namespace UnityEngine
{
    public struct Ray
    {
        internal Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        internal Vector3 origin { get; }

        internal Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        internal RaycastHit(Collider collider)
        {
            this.collider = collider;
        }

        public Collider collider { get; }
    }

    public struct LayerMask
    {
        internal int value { get; set; }

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    // Unity's concrete colliders (box, mesh, ...) are one class here.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal override void CopyStateFrom(Component original)
        {
            enabled = ((Collider)original).enabled;
        }
    }

    public static class Physics
    {
        // No physics: the ray hits Host.Pointer if it is a live scene object with an enabled collider
        // on a layer of the mask; the distance is ignored.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            GameObject target = Host.Pointer;
            if (ReferenceEquals(target, null) || target.destroyed || target.isPrefab || !target.activeInHierarchy)
            {
                return false;
            }
            if ((layerMask & (1 << target.layer)) == 0)
            {
                return false;
            }
            foreach (Component c in target.components)
            {
                if (c is Collider collider && collider.enabled)
                {
                    hitInfo = new RaycastHit(collider);
                    return true;
                }
            }
            return false;
        }
    }
}
