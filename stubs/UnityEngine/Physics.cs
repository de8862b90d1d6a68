// Stand-in for Unity's physics: a plain stand-in, not a rebuilt engine. A collider is a sphere
// around its object's position plus center; casts find the nearest one. Contacts are not computed:
// the host delivers OnTriggerEnter/Stay/Exit and OnCollisionEnter with SendMessage.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class BoxCollider : Collider { }

    public class CapsuleCollider : Collider { }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit)
        {
            return Cast(start, end - start, Vector3.Distance(start, end), 0, out hit);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            return Cast(origin, direction, maxDistance, radius, out hit);
        }

        /// <summary>
        /// The nearest enabled non-trigger collider of an active object that a sphere of the given
        /// radius, swept from origin, meets; a collider that holds the origin is skipped.
        /// </summary>
        static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, float radius, out RaycastHit hit)
        {
            hit = new RaycastHit();
            direction = direction.normalized;
            foreach (Collider c in Host.scene.SelectMany(g => g.components.OfType<Collider>()))
            {
                Vector3 toCenter = c.transform.position + c.center - origin;
                float along = Vector3.Dot(toCenter, direction);
                float reach = c.radius + radius;
                float halfChordSquared = reach * reach - (Vector3.Dot(toCenter, toCenter) - along * along);
                if (!c.enabled || c.isTrigger || !c.gameObject.activeInHierarchy || toCenter.magnitude <= c.radius || halfChordSquared < 0)
                {
                    continue;
                }
                float halfChord = MathF.Sqrt(halfChordSquared);
                float distance = Math.Max(0, along - halfChord);
                if (along + halfChord >= 0 && distance <= maxDistance && (hit.collider == null || distance < hit.distance))
                {
                    hit = new RaycastHit { collider = c, point = origin + direction * distance, distance = distance };
                }
            }
            return hit.collider != null;
        }
    }
}
