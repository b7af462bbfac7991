/*
 * Moving player state. Each frame it tests, in order, a catch (to Struggle), being well off the
 * ground while not rising (to Falling), a fresh Prepare press (to LungePrepare) and zero movement
 * input (to Idle). The first test that holds decides the change. Each physics step turns the cat
 * and moves it, passing true as MoveCat's second argument where Idle passes false.
 */
using UnityEngine;

namespace CatGame
{
    /// <summary>
    /// Walking state. The same changes as Idle, but with no movement input it goes back to Idle.
    /// </summary>
    public class WalkingPState : PStateBase
    {
        /// <summary>
        /// This is 0.5, the same as Idle, so switching between the two never changes the height at
        /// which falling starts.
        /// </summary>
        [SerializeField]
        private float  _contactDistance = 0.5f;

        public override void Init()
        {
            Player = PlayerController.Instance;
            Owner  = PStateMachine.Instance;
            State  = PStateType.Walking;

            _properties = new StateProperties();
        }

        public override void EnterState()
        {
            Player.SetProperties(_bodyProps, _physicsMaterialProps);

            Player.CatAnimator.SetBool("move", true);
            Player.CatAnimator.SetBool("onGround", true);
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

            // Falling is entered only when clearly off the ground and not rising.
            if (Player.DistanceFromGround > _contactDistance)
            {
                // Example: 0.6 above the ground with a y velocity of -1 leads to Falling. With +2
                // the cat stays here and the checks below still run.
                if (Player.Velocity.y <= 0f)
                {
                    bool success = Owner.ChangeState(PStateType.Falling);

                    if (!success)
                    {
                        Debug.LogError("Couldn't change Player State from '" + State + "' to '" + PStateType.Falling + "'.");
                    }

                    return;
                }
            }

            // The check is edge-only, as in Idle, so a Prepare kept held does not fire again.
            if ((InputBuffer.Instance.Pressed & InputBuffer.Buttons.Prepare) != 0)
            {
                bool success = Owner.ChangeState(PStateType.LungePrepare);

                if (!success)
                {
                    Debug.LogError("Couldn't change Player State from '" + State + "' to '" + PStateType.LungePrepare + "'.");
                }

                return;
            }

            // Vector3 == allows a 1e-5 difference, the exact opposite of Idle's != test, so on any
            // input exactly one of the two states wants to move.
            if (InputBuffer.Instance.ReadMovementAxises() == Vector3.zero)
            {
                bool success = Owner.ChangeState(PStateType.Idle);

                if (!success)
                {
                    Debug.LogError("Couldn't change Player State from '" + State + "' to '" + PStateType.Idle + "'.");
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
            Player.TurnCat(_turningSpeed);
            Player.MoveCat(_acceleration, true);
        }
    }
}
