/*
 * Builds a small level in code: floor and ledge boxes, a catcher marker, a camera rig, the UI
 * prompts, an input buffer and a player whose "Cat" child carries the state machine and the
 * states. It then fills private serialized fields by reflection. Load builds the level and then
 * calls Engine.Load, which runs Awake and then Start. Play and Status read singletons such as
 * UI.Instance that are set during that load, so they belong after Load. Play finds objects again
 * by name, so "Catcher" and "Camera Pivot" must keep their names.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

using UnityEngine;

namespace CatGame.Example
{
    /// <summary>
    /// Does the engine's part: builds the level a scene would hold, plays input lines frame by
    /// frame and reports what happens.
    /// </summary>
    public static class Level
    {
        public const int GroundLayer = 8;
        public const int LedgeLayer = 9;

        /// <summary>Builds the level; Engine.Load then wakes it.</summary>
        public static GameObject Build()
        {
            // Destroys whatever an earlier build left and resets time and pending coroutines, so a
            // second Build does not leave two players or two sets of singleton objects.
            Engine.Unload();

            Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f));
            // The ledge spans x -2..2, y 0..0.5 and z 2..4, so its top is 0.5 above the floor's
            // top at y 0. Moving it to LedgeLayer lets the lunge's ledge mask see it, while the
            // ground mask still counts it as floor.
            Box("Ledge", new Vector3(0f, 0.25f, 3f), new Vector3(4f, 0.5f, 2f)).layer = LedgeLayer;
            new GameObject("Catcher").transform.position = new Vector3(-3f, 1.5f, 0f);

            // The "look" command finds this pivot by name and rotates it; the camera hangs 3 units
            // behind it on the offset's local z.
            Transform pivot = new GameObject("Camera Pivot").transform;
            pivot.position = new Vector3(0f, 1f, 0f);
            Transform offset = Child(pivot, "Camera Offset");
            offset.localPosition = new Vector3(0f, 0f, -3f);
            Child(offset, "Main Camera").gameObject.AddComponent<Camera>();

            // These child names are the ones Prompts hides and Status lists.
            Transform ui = new GameObject("UI").AddComponent<UI>().transform;
            Child(ui, "SuperJumpLoad");
            Child(ui, "SuperJumpRelease");
            Child(ui, "HighNormalJump");
            new GameObject("InputBuffer").AddComponent<InputBuffer>();

            GameObject spot = new GameObject("Spot");
            spot.AddComponent<ParticleSystem>();

            GameObject player = new GameObject("Player");
            player.AddComponent<Rigidbody>();
            player.AddComponent<LineRenderer>();
            PlayerController controller = player.AddComponent<PlayerController>();
            player.AddComponent<CapsuleCollider>();

            // The states go on the same object as PStateMachine because its Init gathers them with
            // GetComponents<PStateBase>().
            GameObject cat = Child(player.transform, "Cat").gameObject;
            cat.AddComponent<Animator>();
            cat.AddComponent<PStateMachine>();
            cat.AddComponent<IdlePState>();
            cat.AddComponent<WalkingPState>();
            cat.AddComponent<FallingPState>();
            PreparePState prepare = cat.AddComponent<PreparePState>();
            LungePState lunge = cat.AddComponent<LungePState>();
            cat.AddComponent<HangingPState>();
            cat.AddComponent<StrugglePState>();
            Child(cat.transform, "Paw").gameObject.AddComponent<Animator>();
            Transform effects = Child(player.transform, "Effects");
            Child(effects, "Landdust").gameObject.AddComponent<ParticleSystem>();
            Child(effects, "Rundust").gameObject.AddComponent<ParticleSystem>();

            // One bit per layer: 1 << 8 | 1 << 9 = 256 + 512 = 768, so the floor and forward
            // checks hit both boxes, while the ledge mask below is 512 alone.
            LayerMask ground = 1 << GroundLayer | 1 << LedgeLayer;
            Serialize(controller, "_floor", ground);
            Serialize(controller, "_forwardMask", ground);
            Serialize(controller, "_fallMultiplier", 2.5f);
            Serialize(controller, "_lowJumpMultiplier", 2f);
            Serialize(controller, "_spotPrefab", spot);
            // The cast keeps the boxed value a LayerMask, since FieldInfo.SetValue applies no
            // user-defined conversion from int.
            Serialize(lunge, "_ledgeMask", (LayerMask)(1 << LedgeLayer));
            Serialize(lunge, "_toRayOffset", new Vector2(0f, 0.3f));
            Serialize(lunge, "_rayOffset", new Vector2(0.5f, 0.3f));
            Serialize(lunge, "_showFlightPath", true);
            Serialize(prepare, "_showFlightPath", true);

            return player;
        }

        public static void Load()
        {
            Build();
            Engine.Load();
        }

        /// <summary>A solid axis-aligned box on the ground layer.</summary>
        public static GameObject Box(string name, Vector3 center, Vector3 size)
        {
            GameObject box = new GameObject(name);
            box.layer = GroundLayer;
            box.transform.position = center;
            box.AddComponent<BoxCollider>().size = size;
            return box;
        }

        private static Transform Child(Transform parent, string name)
        {
            Transform child = new GameObject(name).transform;
            child.parent = parent;
            return child;
        }

        /// <summary>Sets a serialized field as the engine would from the scene.</summary>
        private static void Serialize(Component component, string field, object value)
        {
            // Private fields of base classes are not returned by this lookup, so the field must be
            // declared on the component's own runtime type. An unknown name gives null, and
            // SetValue then throws NullReferenceException.
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
        }

        /// <summary>
        /// Plays one input line: "&lt;frames&gt; &lt;h&gt; &lt;v&gt; [Jump] [Prepare]", "look &lt;yaw&gt; &lt;pitch&gt;"
        /// or "catch". Writes each state change; a line it cannot read is reported and skipped.
        /// </summary>
        public static void Play(string line, TextWriter output)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // There is one entry per word, with NaN where a word is not a float in invariant
            // culture. The checks below add two entries and test for NaN, since NaN plus anything
            // is NaN, so one test rejects either bad number.
            float[] numbers = words.Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();

            if (words.Length == 1 && words[0] == "catch")
            {
                PlayerController.Instance.GetCaught(GameObject.Find("Catcher").transform);
            }
            else if (words.Length == 3 && words[0] == "look" && !float.IsNaN(numbers[1] + numbers[2]))
            {
                // For "look 90 -10" this is Euler(-10, 90, 0): a pitch of -10 degrees about x and
                // a yaw of 90 degrees about y.
                GameObject.Find("Camera Pivot").transform.rotation = Quaternion.Euler(numbers[2], numbers[1], 0f);
            }
            else if (words.Length >= 3 && int.TryParse(words[0], out int frames) && !float.IsNaN(numbers[1] + numbers[2])
                && words.Skip(3).All(w => w == "Jump" || w == "Prepare"))
            {
                // For "50 0 1 Jump" the axes are (0, 1) and Jump stays held for all 50 frames. The
                // frame count is parsed in the current culture, and a zero or negative count runs
                // no frames and writes nothing.
                Input.SetAxis("Horizontal", numbers[1]);
                Input.SetAxis("Vertical", numbers[2]);
                // InputBuffer counts a button as pressed only when it was not held at its previous
                // read, so a Jump kept on in two lines in a row does not press twice.
                Input.SetButton("Jump", words.Contains("Jump"));
                Input.SetButton("Prepare", words.Contains("Prepare"));

                for (int i = 0; i < frames; i++)
                {
                    // Only the states at the two ends of each frame are compared, so a change that
                    // returns to the same state within one frame is not written.
                    PStateType before = PStateMachine.Instance.Current.State;
                    Engine.Frame();
                    PStateType after = PStateMachine.Instance.Current.State;

                    if (after != before)
                    {
                        output.WriteLine(Format("t={0:F2} {1} -> {2}", Time.time, before, after));
                    }
                }
            }
            else
            {
                output.WriteLine("cannot read: " + line);
            }
        }

        /// <summary>The status line written after each input line.</summary>
        public static string Status()
        {
            PlayerController player = PlayerController.Instance;
            string[] prompts = UI.Instance.transform.Cast<Transform>().Where(p => p.gameObject.activeSelf).Select(p => p.gameObject.name).ToArray();

            return Format("t={0:F2} state={1} pos={2} vel={3} ground={4:F2} spot={5} arc={6} hanged={7} caught={8} prompts={9}",
                Time.time, PStateMachine.Instance.Current.State, player.transform.position, player.Velocity, player.DistanceFromGround,
                player.SpotEmitter.transform.position, player.Line.enabled ? player.Line.positionCount : 0,
                player.Hanged, player.Caught, prompts.Length == 0 ? "none" : string.Join(",", prompts));
        }

        private static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
