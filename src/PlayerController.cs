/*
 * Holds the single player instance and the physics, input and animation helpers that the state
 * classes call. UpdateValues reads input, turns the stick into a camera-relative DesiredDirection,
 * switches collision detection for fast falls, measures ground distance with two sphere casts and
 * drives the run-dust emitter. TurnCat and MoveCat then rotate the Rigidbody and accelerate it
 * toward that direction. Prepare derives a launch velocity from the camera pitch, simulates the
 * arc into a fixed 75-point buffer shown on the LineRenderer, and moves a landing marker. Init
 * must run first, as it finds the camera, body, colliders, animators and emitters the rest relies
 * on.
 */
using System;

using UnityEngine;

namespace CatGame
{
    /// <summary>
    /// Friction and bounciness that SetProperties copies onto the capsule collider's material when
    /// a state is entered.
    /// </summary>
    [Serializable]
    public class PhysMatProperties
    {
        [SerializeField, Range(0f, 100f)]
        public float _dynamicFriction = 0.2f;

        [SerializeField, Range(0f, 100f)]
        public float _staticFriction = 0.2f;

        [SerializeField, Range(0f, 1f)]
        public float _bounciness = 0.3f;
    }

    /// <summary>
    /// Rigidbody mass, drag and angular drag that SetProperties copies onto the body.
    /// </summary>
    [Serializable]
    public class BodyProperties
    {
        [SerializeField]
        public float _mass = 1f;

        [SerializeField]
        public float _drag = 0f;

        [SerializeField]
        public float _angularDrag = 0.05f;
    }

    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake. Any later PlayerController destroys its own GameObject.
        /// </summary>
        public static PlayerController _instance;

        private Camera      _camera;
        [SerializeField]
        private Animator    _animator;
        [SerializeField]
        private Animator    _pawAnimator;
        private Rigidbody   _body;
        private LineRenderer _line;

        [SerializeField]
        private GameObject  _spotPrefab;
        private GameObject  _spot;

        private ParticleSystem _spotEmitter;
        private ParticleSystem _landingEmitter;
        private ParticleSystem _moveEmitter;
        private PhysicMaterial _physMaterial;

        /// <summary>
        /// Init looks this path up with GameObject.Find and reads a Camera from it, so a missing
        /// object throws there.
        /// </summary>
        [SerializeField]
        private string _cameraPath = "Camera Pivot/Camera Offset/Main Camera";

        /// <summary>
        /// Degrees added to the camera-derived launch angle in Prepare.
        /// </summary>
        [SerializeField]
        private float _additionalAngle    = 30f;

        /// <summary>
        /// Launch speed used by Prepare, split into horizontal and vertical parts by the flight
        /// angle.
        /// </summary>
        [SerializeField]
        private float _superJumpVelocity = 8.0f;
        private float _flightAngle;
        /// <summary>
        /// Fixed 75-slot buffer reused by CalculateFlightPath. The line shows only the first
        /// pointCount entries, so stale later entries are ignored.
        /// </summary>
        private Vector3[] _flightPath;

        private CapsuleCollider _ccCollider;
        private ExtendedColliders3D _ecCollider;

        /// <summary>
        /// Horizontal speed stored by each MoveCat call.
        /// </summary>
        [SerializeField, Range(0, 5)]
        private float _speedOMeter;

        [SerializeField]
        private float _fallMultiplier;

        [SerializeField]
        private float _lowJumpMultiplier;

        [SerializeField]
        private Vector3 _forwardCast = new Vector3(0f, 0f, 0.27f);

        [SerializeField]
        private Vector3 _frontCast = new Vector3(0f, 0.1f, 0.25f);

        [SerializeField]
        private Vector3 _backCast = new Vector3(0f, 0.1f, -0.2f);

        [SerializeField]
        private Vector3 _desiredDirection = Vector3.zero;

        [SerializeField]
        private bool _jump;
        private bool _hanged;
        [SerializeField]
        private bool _canMove;
        [SerializeField]
        private bool _caught;

        public  bool Prep;

        [SerializeField, Tooltip("Additional turning speed while stationary.")]
        [Range(0f, 5f)]
        private float _stationaryTurning = 1f;

        [SerializeField, Tooltip("Maximum difference between movement & cat directions.")]
        [Range(0f, 180f)]
        private float _moonWalkAngle = 90f;

        [SerializeField, Range(0f, 5f)]
        private float _maxSpeed = 3f;

        [SerializeField, Range(0.2f, 1.8f)]
        private float _animationSpeedScaling = 1f;

        [SerializeField]
        private bool _runningAnimation = true;

        private bool _moveVelocity = false;
        private Vector3 _targetVelocity;
        private Quaternion _targetRotation;

        [SerializeField, Tooltip("Specify which layers count as solid for raycasts.")]
        private LayerMask _floor;

        /// <summary>
        /// Length of the forward wall ray in MoveCat.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float _fwdCastDistance = 0.5f;

        /// <summary>
        /// Results of the front and back floor casts. OnDrawGizmos also reads them, so they keep
        /// the last frame's values.
        /// </summary>
        private RaycastHit _frontFloorHit;
        private RaycastHit _backFloorHit;
        private bool _frontResult;
        private bool _backResult;
        private RaycastHit _frontReverseHit;
        private RaycastHit _backReverseHit;
        private bool _frontReverse;
        private bool _backReverse;

        [SerializeField]
        private LayerMask _forwardMask;

        public static PlayerController Instance
        {
            get { return _instance; }
        }

        public Animator CatAnimator
        {
            get { return _animator; }
        }

        public Animator PawAnimator
        {
            get { return _pawAnimator; }
        }

        public Rigidbody Body
        {
            get { return _body; }
        }

        public LineRenderer Line
        {
            get { return _line; }
        }

        public ParticleSystem SpotEmitter
        {
            get { return _spotEmitter; }
        }

        public ParticleSystem LandingEmitter
        {
            get { return _landingEmitter; }
        }

        public ParticleSystem MoveEmitter
        {
            get { return _moveEmitter; }
        }

        public float SpeedOMeter
        {
            get { return _speedOMeter; }
        }

        /// <summary>
        /// Only the z (forward) and y (up) parts of the offset are used; x is ignored. BackCast and
        /// ForwardCast work the same way.
        /// </summary>
        public Vector3 FrontCast
        {
            get { return transform.position + transform.forward * _frontCast.z + transform.up * _frontCast.y; }
        }

        public Vector3 BackCast
        {
            get { return transform.position + transform.forward * _backCast.z + transform.up * _backCast.y; }
        }

        public Vector3 ForwardCast
        {
            get { return transform.position + transform.forward * _forwardCast.z + transform.up * _forwardCast.y; }
        }

        /// <summary>
        /// The smaller of the front and back cast distances. It keeps its old value whenever either
        /// cast misses.
        /// </summary>
        public float DistanceFromGround { get; private set; }

        public float LastDistanceFromGround { get; private set; }
        
        /// <summary>
        /// Linear extrapolation one update ahead. Example: last 1.0 and now 0.8 give 0.6.
        /// </summary>
        public float PredictedDistanceFrmGrd { get; private set; }

        public Vector3 Velocity
        {
            get { return _body.velocity; }
        }

        public Vector3 DesiredDirection
        {
            get { return _desiredDirection; }
            private set { _desiredDirection = value; }
        }

        public InputBuffer.Buttons Inputs { get; private set; }

        public bool Jump
        {
            get { return _jump; }
            set { _jump = value; }
        }

        public bool Hanged
        {
            get { return _hanged; }
            set { _hanged = value; }
        }

        public bool CanMove
        {
            get { return _canMove; }
            set { _canMove = value; }
        }

        public bool Caught
        {
            get { return _caught; }
            set { _caught = value; }
        }

        public bool MoveVelocity
        {
            get { return _moveVelocity; }
            set { _moveVelocity = value; }
        }

        /// <summary>
        /// The setter clamps x and z to ±10 and y to -50..10, so (12, -60, 3) becomes (10, -50, 3).
        /// UpdateValues writes the field directly and skips this clamp.
        /// </summary>
        public Vector3 TargetVelocity
        {
            get { return _targetVelocity; }
            set
            {
                _targetVelocity = new Vector3(
                    Mathf.Clamp(value.x, -10f, 10f),
                    Mathf.Clamp(value.y, -50f, 10f),
                    Mathf.Clamp(value.z, -10f, 10f)
                );
            }
        }

        public Quaternion TargetRotation
        {
            get { return _targetRotation; }
            set { _targetRotation = value; }
        }

        /// <summary>
        /// Same as GetDesiredMovementDirection except forward always has weight 1, so stick y has
        /// no effect. Example: x = 1 gives length about 1.41, which is normalized to a diagonal.
        /// </summary>
        private Vector3 GetCameraForwardDirection(Vector3 axises)
        {
            Vector3 forwardTilt = _camera.transform.forward;
            Vector3 fwdRight    = _camera.transform.right;
            
            forwardTilt.y   = 0;
            fwdRight.y      = 0;

            forwardTilt.Normalize();
            fwdRight.Normalize();

            Vector3 tiltedForward = forwardTilt * 1f + fwdRight * axises.x;

            if (tiltedForward.magnitude > 1f)
            {
                tiltedForward.Normalize();
            }

            return tiltedForward;
        }

        /// <summary>
        /// Flattens the camera's forward and right onto the ground plane and mixes them by stick y
        /// and x. Length is capped at 1, so stick (1, 1) becomes a unit diagonal while a half tilt
        /// keeps a shorter vector.
        /// </summary>
        private Vector3 GetDesiredMovementDirection(Vector3 axises)
        {
            Vector3 forwardTilt = _camera.transform.forward;
            Vector3 fwdRight    = _camera.transform.right;

            forwardTilt.y   = 0;
            fwdRight.y      = 0;

            forwardTilt.Normalize();
            fwdRight.Normalize();

            Vector3 tiltedForward = forwardTilt * axises.y + fwdRight * axises.x;

            if (tiltedForward.magnitude > 1f)
            {
                tiltedForward.Normalize();
            }

            return tiltedForward;
        }

        private void Awake()
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible   = false;

            // Only the first instance survives. Later ones destroy their GameObject and return
            // before the Init call below.
            if (_instance == null)
            {
                _instance = this;
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Init();
        }

        /// <summary>
        /// Needs children named "Cat" (with "Paw" under it) and "Effects" (with "Landdust" and
        /// "Rundust"); if any is missing, the Find chain throws here. The state machine is
        /// initialised before the remaining references are found.
        /// </summary>
        public void Init()
        {
            Transform catTransform = transform.Find("Cat");
            Transform EffectsTransform = transform.Find("Effects");
            Transform pawTransform = catTransform.Find("Paw");

            PStateMachine psm = catTransform.GetComponent<PStateMachine>();
            psm.Init();

            _camera = GameObject.Find(_cameraPath).GetComponent<Camera>();
            _body = GetComponent<Rigidbody>();
            _line = GetComponent<LineRenderer>();
            _flightPath = new Vector3[75];

            // These null checks let references assigned in the inspector win. Otherwise the first
            // matching component in the children is used.
            if (_ccCollider == null)
            {
                _ccCollider = GetComponentInChildren<CapsuleCollider>();
            }

            if (_ecCollider == null)
            {
                _ecCollider = GetComponentInChildren<ExtendedColliders3D>();
            }

            if (_animator == null)
            {
                _animator = catTransform.GetComponent<Animator>();
            }

            if (_pawAnimator == null)
            {
                _pawAnimator = pawTransform.GetComponent<Animator>();
            }

            // Kept so SetProperties can change friction and bounciness when a state changes.
            _physMaterial = _ccCollider.material;

            // Before the first ground cast, the world height serves as the ground distance.
            DistanceFromGround      = transform.position.y;
            LastDistanceFromGround  = DistanceFromGround;

            // The landing marker is spawned once; CalculateFlightPath moves it each time the arc
            // is computed.
            _spot = Instantiate(_spotPrefab, transform.position, _spotPrefab.transform.rotation);

            _spotEmitter = _spot.GetComponent<ParticleSystem>();
            _landingEmitter = EffectsTransform.Find("Landdust").GetComponent<ParticleSystem>();
            _moveEmitter = EffectsTransform.Find("Rundust").GetComponent<ParticleSystem>();

        }

        /// <summary>
        /// Resets the target velocity and rotation to the body's current values, then refreshes
        /// input, desired direction and ground distance. States read these as left by the most
        /// recent call.
        /// </summary>
        public void UpdateValues()
        {
            _targetVelocity = _body.velocity;
            _targetRotation = transform.rotation;

            _animator.SetFloat("verticalSpeed", _body.velocity.y);

            Inputs = InputBuffer.Instance.GatherInputs();
            Vector3 inputMovement = InputBuffer.Instance.ReadMovementAxises();
            DesiredDirection = GetDesiredMovementDirection(inputMovement);

            // Continuous dynamic detection is used only when falling faster than 10 units per
            // second, so fast falls are less likely to pass through thin floors. Discrete
            // detection is used otherwise.
            if (Velocity.y < -10f )
            {
                Body.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            }
            else
            {
                Body.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }
            UpdateDistanceFromGround();
            // Run dust plays only when the animator reports ground contact and speed is above 0.1.
            if (CatAnimator.GetBool("onGround"))
            {
                if(Velocity.magnitude > 0.1f)
                {
                    MoveEmitter.Play();
                }
                else
                {
                    MoveEmitter.Stop();
                }
            }
            else
            {
                MoveEmitter.Stop();
            }

        }

        /// <summary>
        /// Two sphere casts of radius 0.1 go straight down with unlimited range. If either misses,
        /// DistanceFromGround stays as it was, so the last and current values match and the
        /// prediction equals the current value.
        /// </summary>
        private void UpdateDistanceFromGround()
        {
            _frontResult = Physics.SphereCast(FrontCast, 0.1f, Vector3.down, out _frontFloorHit, Mathf.Infinity, _floor);
            _backResult = Physics.SphereCast(BackCast, 0.1f, Vector3.down, out _backFloorHit, Mathf.Infinity, _floor);
            LastDistanceFromGround = DistanceFromGround;
            if (_frontResult && _backResult)
            {
                DistanceFromGround = Math.Min(Vector3.Distance(FrontCast, _frontFloorHit.point), Vector3.Distance(BackCast, _backFloorHit.point));
            }
            
            PredictedDistanceFrmGrd = DistanceFromGround - (LastDistanceFromGround - DistanceFromGround);

            if (!_frontResult)
            {
                Debug.DrawRay(FrontCast, Vector3.down, Color.red);
            }
            else
            {
                // Debug line from 0.15 above the hit point, with length equal to the hit distance
                // minus the cast radius.
                Vector3 start = _frontFloorHit.point + 0.15f * Vector3.up;
                Debug.DrawLine(start, start + (_frontFloorHit.distance - 0.1f) * Vector3.up, Color.white);
            }

            if (!_backResult)
            {
                Debug.DrawRay(BackCast, Vector3.down, Color.red);
            }
            else
            {
                Vector3 start = _backFloorHit.point + 0.15f * Vector3.up;
                Debug.DrawLine(start, start + (_backFloorHit.distance - 0.1f) * Vector3.up, Color.white);
            }
        }


        /// <summary>
        /// Example: a camera pitched up 20° (forward.y ≈ 0.342) gives 20·1.5 + 30 = 60°, so speed 8
        /// launches with about 4 horizontal and 6.93 up. Pitching down 20° gives 0°, which is
        /// raised to 10°.
        /// </summary>
        public Vector3 Prepare()
        {
            // The flattened camera facing also becomes DesiredDirection, so TurnCat turns the cat
            // toward the aim.
            Vector3 desiredVelocity = new Vector3(_camera.transform.forward.x, 0f, _camera.transform.forward.z);
            desiredVelocity.Normalize();

            DesiredDirection = desiredVelocity;

            _flightAngle = Mathf.Asin(_camera.transform.forward.y) * Mathf.Rad2Deg * 1.5f + _additionalAngle;

            if(_flightAngle < 10f)
            {
                _flightAngle = 10f;
            }

            desiredVelocity *= _superJumpVelocity * Mathf.Cos(_flightAngle * Mathf.Deg2Rad);

            Vector3 newVel = desiredVelocity + Vector3.up * Mathf.Sin(_flightAngle * Mathf.Deg2Rad) * _superJumpVelocity;
            int pointCount = CalculateFlightPath(newVel);

            // The line is enabled and sized to the simulated points each time Prepare runs.
            _line.enabled = true;
            _line.positionCount = pointCount;
            _line.SetPositions(_flightPath);

            return newVel;
        }

        /// <summary>
        /// A non-zero forceTurn replaces DesiredDirection. Below 0.05 the cat slerps toward a
        /// rotation facing its own forward with world up, which levels any tilt.
        /// </summary>
        public void TurnCat(float turningSpeed, Vector3 forceTurn = default(Vector3))
        {
            Vector3 desiredDirection = DesiredDirection;

            if (forceTurn != Vector3.zero)
            {
                desiredDirection = forceTurn;
            }

            Debug.DrawRay(transform.position, desiredDirection, Color.blue);
            Debug.DrawRay(transform.position, transform.forward, Color.red);

            Quaternion startRotation = transform.rotation;

            if (desiredDirection.magnitude >= 0.05f)
            {
                Quaternion endRotation = Quaternion.LookRotation(desiredDirection, Vector3.up);
                // The slerp factor grows with stick length and turningSpeed; the speed term
                // doubles it at rest and is 1 at horizontal speed 4. Example: step 0.02, stick 1,
                // speed 5 gives 0.1, and 0.2 at rest. Quaternion.Slerp clamps t to 0..1, so from
                // speed 8 up no turning happens.
                float t = Time.fixedDeltaTime * desiredDirection.magnitude * turningSpeed;

                Vector2 vel = new Vector2(Body.velocity.x, Body.velocity.z);

                t *= (1f + (4f - vel.magnitude) / 4f) * _stationaryTurning;

                transform.rotation = Quaternion.Slerp(startRotation, endRotation, t);
            }
            else
            {
                Quaternion endRotation = Quaternion.LookRotation(transform.forward, Vector3.up);
                float t = Time.fixedDeltaTime * turningSpeed * 10f;
                transform.rotation = Quaternion.Slerp(startRotation, endRotation, t);
            }
        }

        /// <summary>
        /// Steps the launch forward by fixedDeltaTime with constant horizontal velocity and gravity
        /// on y, storing each start position. It returns how many points were stored (at most 75)
        /// and leaves the marker at the floor hit or at the last simulated position.
        /// </summary>
        public int CalculateFlightPath(Vector3 velocity)
        {
            int points = 0;

            Vector3 position = transform.position;

            Vector3 horizontalVelocity = new Vector3(velocity.x, 0, velocity.z);

            float yVel = velocity.y;
            float gravity = Physics.gravity.y;
            float time = Time.fixedDeltaTime;

            // Gravity is applied once before the first step, so every step moves with a velocity
            // already advanced by one tick.
            yVel = yVel + gravity * time;

            for (int i = 0; i < _flightPath.Length; i++)
            {
                points++;
                Vector3 curPos = position;

                _flightPath[i] = position;
                position = position + horizontalVelocity * time;
                position = position + Vector3.up * yVel * time;

                // A sphere of radius 0.2 is cast 0.2 ahead from the new position along the step
                // direction. The first floor hit ends the path.
                bool result = Physics.SphereCast(position, 0.2f, (position - curPos).normalized, out RaycastHit hit, 0.2f, _floor);

                if (result)
                {
                    _spot.transform.position = hit.point;
                    return points;
                }
                else
                {
                    _spot.transform.position = position;
                }

                yVel = yVel + gravity * time;
            }

            return points;
        }

        /// <summary>
        /// Blends horizontal velocity toward a target built from DesiredDirection; vertical
        /// velocity is always kept. Within _moonWalkAngle the strength falls linearly from 1 when
        /// facing the input to 0 at the limit: 45° off with limit 90 gives 0.5, so the target is
        /// 0.5 · 3 = 1.5. Beyond the limit the target stays zero, or the current velocity with
        /// forceForward.
        /// </summary>
        public void MoveCat(float acceleration, bool changeAnimSpeed, bool forceForward = false)
        {
            Vector2 vel = new Vector2(Body.velocity.x, Body.velocity.z);

            _speedOMeter = vel.magnitude;

            if (_runningAnimation)
            {
                // The speed parameter is horizontal speed divided by 2.5.
                CatAnimator.SetFloat("TEST-SPEED", vel.magnitude / 2.5f);
            }
            else
            {
                CatAnimator.SetFloat("TEST-SPEED", 0);
            }

            if (changeAnimSpeed)
            {
                _animator.speed = (_speedOMeter / 1.0f) * _animationSpeedScaling;
            }
            else
            {
                _animator.speed = 1.0f;
            }

            Vector3 catForward = transform.forward;
            Vector3 desiredMoveDir = Vector3.zero;

            if (forceForward)
            {
                desiredMoveDir = Body.velocity;
            }

            if (DesiredDirection.magnitude > 0.05f)
            {
                float catDir = Mathf.Atan2(catForward.z, catForward.x) * Mathf.Rad2Deg;
                float moveDir = Mathf.Atan2(DesiredDirection.z, DesiredDirection.x) * Mathf.Rad2Deg;
                float dir = Mathf.DeltaAngle(catDir, moveDir);

                if (Mathf.Abs(dir) < _moonWalkAngle)
                {
                    float str = (_moonWalkAngle - Mathf.Abs(dir)) / _moonWalkAngle;

                    // The parameter is -dir/45, so a 45° difference gives magnitude 1.
                    CatAnimator.SetFloat("TEST-VELOCITYX", (-dir/45));

                    desiredMoveDir = DesiredDirection * str * _maxSpeed;
                    desiredMoveDir.y = 0f;
                }
            }

            // Outside the lunge, a forward ray hitting anything on _forwardMask not tagged "Slope"
            // cuts the target to 7.5%.
            if (PStateMachine.Instance.Current.State != PStateType.LungeAct)
            {
                bool result = Physics.Raycast(ForwardCast, transform.forward, out RaycastHit hit, _fwdCastDistance, _forwardMask);

                if (result && !hit.collider.CompareTag("Slope"))
                {
                    desiredMoveDir = Vector3.Lerp(Vector3.zero, desiredMoveDir, 0.075f);
                    desiredMoveDir.y = 0f;
                }
            }

            // The blend covers deltaTime · acceleration of the gap per call. Example: 0.02 with
            // acceleration 5 moves 10% toward the target.
            Vector3 desiredTargetVel = Vector3.Lerp(Body.velocity, desiredMoveDir, Time.deltaTime * acceleration);

            desiredTargetVel.y = Body.velocity.y;

            Body.velocity = desiredTargetVel;
        }

        public void FixedAdjustFallVelocity()
        {
            // Extra gravity when falling (_fallMultiplier) and when rising without Jump held
            // (_lowJumpMultiplier), which gives short hops on a tap. Between -0.1 and 0.1 nothing
            // is added.
            if (Body.velocity.y < -0.1f)
            {
                // With _fallMultiplier 2, this adds one extra gravity per tick and doubles the
                // fall acceleration; a value of 1 adds nothing.
                _body.velocity += Vector3.up * Physics.gravity.y * (_fallMultiplier - 1) * Time.fixedDeltaTime;
            }
            else if (Body.velocity.y > 0.1f)
            {
                if ((Inputs & InputBuffer.Buttons.Jump) == 0)
                {
                    _body.velocity += Vector3.up * Physics.gravity.y * (_lowJumpMultiplier - 1) * Time.fixedDeltaTime;
                }
                else 
                {
                    // While rising with Jump held, no extra gravity is added; only the UI prompt
                    // is reported.
                    UI.Instance.Prompts.HighNormalJumpUsed();
                }
            }
        }

        /// <summary>
        /// States call this on entry, so each state brings its own mass, drag and friction to the
        /// shared body and material.
        /// </summary>
        public void SetProperties(BodyProperties body, PhysMatProperties physMat)
        {
            _body.mass = body._mass;
            _body.drag = body._drag;
            _body.angularDrag = body._angularDrag;

            _physMaterial.dynamicFriction = physMat._dynamicFriction;
            _physMaterial.staticFriction = physMat._staticFriction;
            _physMaterial.bounciness = physMat._bounciness;
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;

            if (_backResult)
            {
                Gizmos.DrawSphere(_backFloorHit.point, 0.1f);
            }

            if (_frontResult)
            {
                Gizmos.DrawSphere(_frontFloorHit.point, 0.1f);
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            
        }

        /// <summary>
        /// Unsigned angle from 0 to 180 between the two vectors projected onto the ground plane,
        /// with y dropped.
        /// </summary>
        public float V3ToV2Angle(Vector3 from, Vector3 to)
        {
            Vector2 from2 = new Vector2(from.x, from.z);
            Vector2 to2 = new Vector2(to.x, to.z);

            return Vector2.Angle(from2, to2);
        }

        /// <summary>
        /// Sets Caught, which the state ExecuteState methods check to switch to Struggle. It snaps
        /// to the holder's position without parenting.
        /// </summary>
        public void GetCaught(Transform newParent)
        {
            Caught = true;
            SetPosition(newParent.position);
        }

        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        /// <summary>
        /// Only gravity is re-enabled here.
        /// </summary>
        public void CatEscaped()
        {
            Body.useGravity = true;
        }

        public void SetStruggleRotation(Vector3 holdDirection)
        {

            transform.rotation = Quaternion.LookRotation(holdDirection, Vector3.up);
        }
    }
}
