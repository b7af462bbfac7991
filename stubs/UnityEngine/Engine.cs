// Stand-in for the Unity engine: the player loop that runs a loaded level's behaviours, physics and coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Load runs Awake on every behaviour, then Start, as at a scene load. Each Frame is 0.02 s:
    /// FixedUpdate, the physics step, Update, then the coroutines that are due. Unload destroys
    /// the level's objects.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();

        private static readonly List<(MonoBehaviour owner, IEnumerator routine, float due)> _routines =
            new List<(MonoBehaviour, IEnumerator, float)>();
        private static int _frames;

        internal static T[] All<T>() where T : class => Objects.Where(o => o.activeSelf).SelectMany(o => o.GetComponents<T>()).ToArray();

        public static void Load()
        {
            MonoBehaviour[] behaviours = All<MonoBehaviour>();
            Call(behaviours, "Awake");
            Call(behaviours, "Start");
        }

        public static void Frame()
        {
            // Exactly one FixedUpdate runs per frame and time moves by the fixed step, whereas
            // Unity may run zero or several FixedUpdates per rendered frame with a variable frame
            // time.
            Time.time = ++_frames * Time.fixedDeltaTime;
            Call(All<MonoBehaviour>(), "FixedUpdate");
            // Physics here is only gravity, a position step and each box's PushOut. Unity also
            // applies drag, friction and rotation and collides bodies with each other.
            foreach (Rigidbody body in All<Rigidbody>())
            {
                if (body.useGravity)
                {
                    body.velocity += Physics.gravity * Time.fixedDeltaTime;
                }
                body.transform.position += body.velocity * Time.fixedDeltaTime;
                foreach (BoxCollider box in All<BoxCollider>())
                {
                    box.PushOut(body);
                }
            }
            Call(All<MonoBehaviour>(), "Update");
            foreach (var r in _routines.ToArray())
            {
                if (r.due <= Time.time + 0.001f && _routines.Remove(r) && r.owner != null)
                {
                    Run(r.owner, r.routine);
                }
            }
        }

        public static void Unload()
        {
            foreach (GameObject o in Objects.ToArray())
            {
                Object.Destroy(o);
            }
            _routines.Clear();
            _frames = 0;
            Time.time = 0f;
        }

        internal static void Run(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                float wait = routine.Current is WaitForSeconds w ? w.seconds : 0f;
                _routines.Add((owner, routine, Time.time + wait));
            }
        }

        internal static void Stop(MonoBehaviour owner)
        {
            _routines.RemoveAll(r => ReferenceEquals(r.owner, owner));
        }

        private static void Call(MonoBehaviour[] behaviours, string message)
        {
            foreach (MonoBehaviour b in behaviours.Where(b => b != null))
            {
                b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }
}
