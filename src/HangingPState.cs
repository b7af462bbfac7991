/*
 * Ledge-hanging state. Entering sets Hanged, zeroes the velocity and turns gravity off, so the
 * physics step leaves the body where it is; leaving clears Hanged and restores gravity. Each frame
 * a catch sends the cat to Struggle and a fresh Jump press sends it to Falling. Each physics step
 * turns the cat toward the stored ledge direction.
 */
using UnityEngine;

namespace CatGame
{
    /// <summary>
    /// Hanging from a ledge. SetProperties receives the direction to the ledge, which the cat turns
    /// to face; a Jump press lets go.
    /// </summary>
    public class HangingPState : PStateBase
    {
        public override void Init()
        {
            Player = PlayerController.Instance;
            Owner  = PStateMachine.Instance;
            State  = PStateType.Hanging;

            _properties = new StateProperties();
        }

        public override void EnterState()
        {
            Player.SetProperties(_bodyProps, _physicsMaterialProps);

            Player.Hanged = true;
            Player.Body.velocity = Vector3.zero;
            Player.Body.useGravity = false;
        }

        public override void ExecuteState()
        {
            if (Player.Caught)
            {
                bool success = Owner.ChangeState(PStateType.Struggle);

                if (!success)
                {
                    Debug.LogError("Couldn't change Player State from '" + State + "' to '" + PStateType.Struggle + "'.");
                }

                return;
            }

            // Pressed holds only buttons that were not held at the previous GatherInputs, so a
            // Jump held down since before the cat began hanging does not make it let go.
            if ((InputBuffer.Instance.Pressed & InputBuffer.Buttons.Jump) != 0)
            {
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
            // ChangeState calls this before the next state's EnterState, so gravity is already
            // back on when Falling starts.
            Player.Hanged = false;
            Player.Body.useGravity = true;
        }

        public override void SetProperties(StateProperties properties)
        {
            // Only the direction is copied; the other fields of the passed properties are ignored.
            _properties.direction = properties.direction;
        }

        public override void AnimEnded()
        {
        }

        public override void FixedExecuteState()
        {
            Player.TurnCat(_turningSpeed, _properties.direction);
        }
    }
}
