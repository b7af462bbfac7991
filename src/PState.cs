using UnityEngine;

namespace CatGame
{
    /// <summary>
    /// Data handed from one state to the next through SetProperties. Here direction holds either a
    /// launch velocity or a hang direction.
    /// </summary>
    [System.Serializable]
    public class StateProperties
    {
        public Vector3 direction;
    }

    /// <summary>
    /// Base for player states. Each subclass sets State, Owner and Player in Init and must apply
    /// its own _bodyProps and _physicsMaterialProps on entry.
    /// </summary>
    public abstract class PStateBase : MonoBehaviour
    {
        /// <summary>
        /// Identifier of State Type (initially set in Init(), useful for conditional checks)
        /// </summary>
        public PStateType State { get; protected set; }

        /// <summary>
        /// Reference to State Machine containing this State
        /// </summary>
        public PStateMachine Owner { get; protected set; }

        /// <summary>
        /// Rerference to Player Controller
        /// </summary>
        public PlayerController Player { get; protected set; }
        
        /// <summary>
        /// Contains information changing one States Execution to another. (Set mainly before calling ChangeState())
        /// </summary>
        protected StateProperties _properties;

        /// <summary>
        /// Per-state rigidbody and friction settings, applied through
        /// PlayerController.SetProperties, usually in EnterState.
        /// </summary>
        public BodyProperties _bodyProps;
        public PhysMatProperties _physicsMaterialProps;

        /// <summary>
        /// Initializing reference pointers and variables of child, used before EnterState() throughout entire program, Executed on Awake()
        /// </summary>
        public abstract void Init();
        
        /// <summary>
        /// Executed directly upon Enter. Gets executed before ChangeState() ends.
        /// </summary>
        public abstract void EnterState();

        /// <summary>
        /// Called within Update Method, before Player.UpdateValues() & anything related to State Execution.
        /// </summary>
        public abstract void ExecuteState();

        /// <summary>
        /// Called within FixedUpdate Method, before Player.FixedAdjustFallVelocity() & anything related to State Execution.
        /// </summary>
        public abstract void FixedExecuteState();

        /// <summary>
        /// Executed direcly upon Exit. Gets executed before ChangeState() ends.
        /// </summary>
        public abstract void ExitState();

        /// <summary>
        /// Pass StateProperties to transfer information from one State to the upcoming. (Raycast hit information, for example)
        /// </summary>
        public abstract void SetProperties(StateProperties properties);

        /// <summary>
        /// Called through PStateMachine or corresponding Animator when Animation has ended.
        /// </summary>
        public abstract void AnimEnded();

        /// <summary>
        /// Used as a lerp rate multiplied by deltaTime in MoveCat. The default of 5 closes about 8%
        /// of the gap per frame at 60 fps.
        /// </summary>
        [SerializeField]
        protected float _acceleration = 5f;

        [SerializeField]
        protected float _turningSpeed = 5f;
    }
}
