/*
 * Caught player state. Entering zeroes the velocity and turns gravity off. The physics step
 * applies nothing, so the body holds still. A fresh Jump press clears Caught, calls CatEscaped and
 * then changes to Falling, in that order.
 */
using UnityEngine;

namespace CatGame
{
    /// <summary>
    /// Held by a catcher. The body is stopped and weightless until a Jump press escapes.
    /// </summary>
    public class StrugglePState : PStateBase
    {
        public override void Init()
        {
            Player = PlayerController.Instance;
            Owner  = PStateMachine.Instance;
            State  = PStateType.Struggle;

            _properties = new StateProperties();
        }

        public override void EnterState()
        {
            Player.SetProperties(_bodyProps, _physicsMaterialProps);

            // CatEscaped turns gravity back on.
            Player.Body.velocity = Vector3.zero;
            Player.Body.useGravity = false;
        }

        public override void ExecuteState()
        {
            if ((InputBuffer.Instance.Pressed & InputBuffer.Buttons.Jump) != 0)
            {
                // Caught is cleared first because Falling checks Caught before anything else and
                // would otherwise send the cat straight back to Struggle.
                Player.Caught = false;
                Player.CatEscaped();

                bool success = Owner.ChangeState(PStateType.Falling);

                if (!success)
                {
                    Debug.LogError("Couldn't change Player State from '" + State + "' to '" + PStateType.Falling + "'.");
                }

                return;
            }
        }

        public override void ExitState()
        {
        }

        public override void SetProperties(StateProperties properties)
        {
        }

        public override void AnimEnded()
        {
        }

        public override void FixedExecuteState()
        {
        }
    }
}
