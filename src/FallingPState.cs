/*
 * Airborne player state. Each frame it first sends the cat to Struggle if it is caught. Otherwise
 * it lands in Idle once the controller's predicted ground distance is within _contactDistance,
 * playing the landing dust first. Each physics step it turns the cat and pushes it through the
 * controller.
 */
using UnityEngine;

namespace CatGame
{
    /// <summary>
    /// Airborne state. Lands in Idle when the ground is predicted within _contactDistance.
    /// </summary>
    public class FallingPState : PStateBase
    {
        /// <summary>
        /// This is smaller than the 0.5 that Idle and Walking use to start falling, and it is
        /// compared with a predicted distance rather than a measured one.
        /// </summary>
        [SerializeField]
        private float  _contactDistance = 0.2f;

        public override void Init()
        {
            Player = PlayerController.Instance;
            Owner  = PStateMachine.Instance;
            State  = PStateType.Falling;

            _properties = new StateProperties();
        }

        public override void EnterState()
        {
            Player.SetProperties(_bodyProps, _physicsMaterialProps);

            Player.CatAnimator.SetBool("onGround", false);
        }

        public override void ExecuteState()
        {
            // This is checked before landing, so a catch in the same frame wins.
            if (Player.Caught)
            {
                bool success = Owner.ChangeState(PStateType.Struggle);

                if (!success)
                {
                    Debug.LogError("Couldn't change Player State from '" + State + "' to '" + PStateType.Struggle + "'.");
                }

                return;
            }

            // Example: a prediction of 0.15 lands the cat, while 0.25 keeps it falling.
            if (Player.PredictedDistanceFrmGrd <= _contactDistance)
            {
                Player.LandingEmitter.Play();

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
            // forceForward keeps the flight's momentum when there is no steering input.
            Player.MoveCat(_acceleration, false, true);
        }
    }
}
