using System;

using UnityEngine;

namespace CatGame
{
    /// <summary>
    /// Input singleton. Reads the engine's "Jump" and "Prepare" buttons and the movement axes, and
    /// keeps which buttons went down since the call before.
    /// </summary>
    public class InputBuffer : MonoBehaviour
    {
        [Flags]
        public enum Buttons
        {
            None    = 0,
            Jump    = 1,
            Prepare = 2
        }

        private Buttons _held;

        public static InputBuffer Instance { get; private set; }

        public Buttons Pressed { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public Buttons GatherInputs()
        {
            Buttons held = Buttons.None;

            if (Input.GetButton("Jump"))
            {
                held |= Buttons.Jump;
            }

            if (Input.GetButton("Prepare"))
            {
                held |= Buttons.Prepare;
            }

            Pressed = held & ~_held;
            _held = held;

            return held;
        }

        /// <summary>
        /// x is sideways and y forward, as PlayerController.GetDesiredMovementDirection reads them.
        /// </summary>
        public Vector3 ReadMovementAxises()
        {
            return new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), 0f);
        }
    }
}
