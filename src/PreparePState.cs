/*
 * Charge-up state for the lunge. On entry it applies its body settings, starts the power-jump
 * animation and the marker emitter, and runs a timer that shows the aim line. After
 * _allowMovementTimer it allows a lunge, and after another interval it allows walking. Each Update
 * checks in order for being caught, being airborne and not rising, releasing Prepare, stick
 * movement and Jump. Otherwise it recomputes the launch velocity through Player.Prepare and turns
 * the cat. That velocity is stored in _properties and handed to LungeAct just before switching.
 */
using System.Collections;

using UnityEngine;

namespace CatGame
{
    public class PreparePState : PStateBase
    {
        /// <summary>
        /// When set, the aim line stays visible for 3 seconds after exit instead of hiding at once.
        /// </summary>
        [SerializeField]
        private bool   _showFlightPath;
        private bool   _allowMovement;
        private bool   _allowLunge;

        /// <summary>
        /// Used for both waits. With 1.0, lunging unlocks about 1.01 s after entry and walking
        /// about 2.01 s after.
        /// </summary>
        [SerializeField]
        private float  _allowMovementTimer = 1.0f;

        /// <summary>
        /// Ground distance above which a player who is not rising drops into Falling.
        /// </summary>
        [SerializeField]
        private float  _contactDistance = 0.5f;

        public override void Init()
        {
            Player = PlayerController.Instance;
            Owner = PStateMachine.Instance;
            State = PStateType.LungePrepare;

            _properties = new StateProperties();
        }

        private IEnumerator NoExit()
        {
            yield return new WaitForSeconds(0.01f);

            Player.Line.enabled = true;

            yield return new WaitForSeconds(_allowMovementTimer);

            _allowLunge = true;

            yield return new WaitForSeconds(_allowMovementTimer);

            _allowMovement = true;
        }

        public override void EnterState()
        {
            UI.Instance.Prompts.SuperJumpLoadUsed();

            Player.SetProperties(_bodyProps, _physicsMaterialProps);

            Player.CatAnimator.SetBool("move", false);
            Player.CatAnimator.SetBool("powerJump", true);

            Player.SpotEmitter.Play();

            // Reset on each entry so a previous charge's flags don't carry over. StopAllCoroutines
            // also cancels an old timer or a pending line hide.
            _allowLunge = false;
            _allowMovement = false;

            StopAllCoroutines();
            StartCoroutine(NoExit());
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

            if (Player.DistanceFromGround > _contactDistance)
            {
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

            if(_allowLunge)
            {
                // Releasing Prepare lunges only after _allowLunge is set. An earlier release
                // changes nothing here, and the state stays until another rule applies.
                if((Player.Inputs & InputBuffer.Buttons.Prepare) == 0)
                {
                    // Properties are passed before ChangeState so LungeAct's EnterState already
                    // has the launch direction.
                    Owner.GetStateByType(PStateType.LungeAct).SetProperties(_properties);
                    bool success = Owner.ChangeState(PStateType.LungeAct);

                    if (!success)
                    {
                        Debug.LogError("Couldn't change Player State from '" + State + "' to '" + PStateType.LungeAct + "'.");
                    }

                    return;
                }
            }


            if (_allowMovement && InputBuffer.Instance.ReadMovementAxises() != Vector3.zero)
            {
                bool success = Owner.ChangeState(PStateType.Walking);

                if (!success)
                {
                    Debug.LogError("Couldn't change Player State from '" + State + "' to '" + PStateType.Walking + "'.");
                }

                return;
            }

            // Jump cancels the charge and returns to Idle.
            if ((Player.Inputs & InputBuffer.Buttons.Jump) != 0)
            {
                bool success = Owner.ChangeState(PStateType.Idle);

                if (!success)
                {
                    Debug.LogError("Couldn't change Player State from '" + State + "' to '" + PStateType.Idle + "'.");
                }

                return;
            }

            // Recomputed every frame while charging, so the aim follows the camera. The last value
            // is the one the lunge uses.
            _properties.direction = Player.Prepare();
            Player.TurnCat(_turningSpeed);
        }

        public override void ExitState()
        {
            Player.CatAnimator.SetBool("powerJump", false);
            Player.SpotEmitter.Stop();
            // Timers stop before the hide coroutine starts, so only that coroutine survives the
            // exit.
            StopAllCoroutines();

            if (!_showFlightPath)
            {
                Player.Line.enabled = false;
            }
            else
            {
                StartCoroutine(ShowFlightPath());
            }
        }

        /// <summary>
        /// Hides the line after 3 seconds unless EnterState stops this coroutine first.
        /// </summary>
        private IEnumerator ShowFlightPath()
        {
            yield return new WaitForSeconds(3f);

            Player.Line.enabled = false;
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
