/*
 * Runs the player's states, which are found as components on its own object. Update calls the
 * current state's ExecuteState and then the controller's UpdateValues; FixedUpdate calls
 * FixedExecuteState and then FixedAdjustFallVelocity. Init must run before Start, because Init
 * picks Idle as Current and Start then enters it.
 */
using UnityEngine;

namespace CatGame
{
    public enum PStateType
    {
        Idle,
        Walking,
        Falling,
        LungePrepare,
        LungeAct,
        Hanging,
        Struggle
    }

    /// <summary>
    /// Player state machine on "Cat", beside its states. PlayerController.Init calls Init; the
    /// first state is entered in Start, once the body is ready.
    /// </summary>
    public class PStateMachine : MonoBehaviour
    {
        private PStateBase[] _states;

        public static PStateMachine Instance { get; private set; }

        public PStateBase Current { get; private set; }

        public void Init()
        {
            Instance = this;
            // Instance is set before the states' Init, because each state reads
            // PStateMachine.Instance for its Owner.
            _states = GetComponents<PStateBase>();

            foreach (PStateBase state in _states)
            {
                state.Init();
            }

            Current = GetStateByType(PStateType.Idle);
        }

        private void Start()
        {
            Current.EnterState();
        }

        private void Update()
        {
            Current.ExecuteState();
            PlayerController.Instance.UpdateValues();
        }

        private void FixedUpdate()
        {
            Current.FixedExecuteState();
            PlayerController.Instance.FixedAdjustFallVelocity();
        }

        public PStateBase GetStateByType(PStateType type)
        {
            foreach (PStateBase state in _states)
            {
                if (state.State == type)
                {
                    return state;
                }
            }

            return null;
        }

        public bool ChangeState(PStateType type)
        {
            // An unknown type returns false and leaves the current state untouched. Asking for the
            // current type exits that state and enters it again.
            PStateBase next = GetStateByType(type);

            if (next == null)
            {
                return false;
            }

            // Exit runs before Enter, so Hanging, for example, restores gravity before the next
            // state sets its properties.
            Current.ExitState();
            Current = next;
            Current.EnterState();

            return true;
        }
    }
}
