// Stand-in for the Unity engine: bodies, box colliders and the ray casts that the game's scripts call.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    /// <summary>
    /// Collision carries no data in this stub. Unity's holds the contacts, the other collider and
    /// the relative velocity.
    /// </summary>
    public class Collision { }

    public class PhysicMaterial
    {
        public float dynamicFriction = 0.6f, staticFriction = 0.6f, bounciness;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true;
        public CollisionDetectionMode collisionDetectionMode;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            // Velocity changes at the moment of the call here. Unity accumulates the force and
            // applies it at the next physics step.
            velocity += mode == ForceMode.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }
    }

    public class Collider : Component
    {
        public PhysicMaterial material = new PhysicMaterial();

        /// <summary>
        /// The base collider, and so CapsuleCollider, returns the position unchanged. Unity returns
        /// the closest point on the collider, giving back the position itself only when it lies
        /// inside.
        /// </summary>
        public virtual Vector3 ClosestPoint(Vector3 position) => position;
    }

    public class CapsuleCollider : Collider { }

    /// <summary>An axis-aligned box around its transform's position (rotation and scale are not applied).</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        private Vector3 Min => transform.position + center - size / 2f;
        private Vector3 Max => transform.position + center + size / 2f;

        public override Vector3 ClosestPoint(Vector3 position)
        {
            for (int i = 0; i < 3; i++)
            {
                position[i] = Mathf.Clamp(position[i], Min[i], Max[i]);
            }
            return position;
        }

        /// <summary>Where a ray that starts outside the box enters it.</summary>
        internal bool Raycast(Vector3 origin, Vector3 direction, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (direction[i] == 0f)
                {
                    if (origin[i] < Min[i] || origin[i] > Max[i])
                    {
                        far = float.NegativeInfinity;
                        break;
                    }
                    continue;
                }
                float t1 = (Min[i] - origin[i]) / direction[i], t2 = (Max[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near >= 0f && near <= far;
        }

        /// <summary>Pushes a point inside the box out through the nearest face; it loses its speed into that face.</summary>
        internal void PushOut(Rigidbody body)
        {
            Vector3 p = body.transform.position, min = Min, max = Max;
            int axis = -1;
            float depth = float.PositiveInfinity, exit = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (p[i] <= min[i] || p[i] >= max[i])
                {
                    return;
                }
                if (p[i] - min[i] < depth) { depth = p[i] - min[i]; axis = i; exit = min[i]; }
                if (max[i] - p[i] < depth) { depth = max[i] - p[i]; axis = i; exit = max[i]; }
            }
            p[axis] = exit;
            body.transform.position = p;
            Vector3 v = body.velocity;
            if (v[axis] * (exit == max[axis] ? 1f : -1f) < 0f)
            {
                v[axis] = 0f;
                body.velocity = v;
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;

        public Transform transform => collider.transform;
    }

    /// <summary>Casts hit the active BoxColliders on the mask's layers; a sphere cast is a ray of the same length.</summary>
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            direction = direction.normalized;
            foreach (BoxCollider box in Engine.All<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) != 0
                    && box.Raycast(origin, direction, out float distance) && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hitInfo = new RaycastHit { point = origin + direction * distance, distance = distance, collider = box };
                }
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out RaycastHit hit, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, layerMask);
        }
    }
}
