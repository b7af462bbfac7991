/*
 * Runs the player's lunge flight. On entry it loads this state's body and material settings,
 * zeroes velocity and applies an impulse along the direction passed in through SetProperties,
 * which the Prepare state fills from PlayerController.Prepare. Each Update, once upward speed is 2
 * or less and the player is not hanging, it probes for a ledge ahead and switches to Hanging;
 * otherwise it switches to Falling when falling fast or nearly stopped. FixedUpdate steers and
 * moves the player and, when _showFlightPath is set, records positions that ExitState draws with a
 * LineRenderer.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CatGame
{
    public class LungePState : PStateBase
    {
        /// <summary>
        /// Positions sampled each FixedUpdate; created in Init only when _showFlightPath is set, so
        /// every use is guarded by that flag.
        /// </summary>
        private List<Vector3> _flightPath;

        [SerializeField]
        private bool _showFlightPath;

        private LineRenderer _line;

        /// <summary>
        /// Local offset (x forward, y up) where the clearance probe starts; ToLedgeOffset turns it
        /// into a world point.
        /// </summary>
        [SerializeField]
        private Vector2 _toRayOffset;

        /// <summary>
        /// Local offset where the downward ledge ray starts; it is also the end point of the
        /// clearance probe.
        /// </summary>
        [SerializeField]
        private Vector2 _rayOffset;

        private bool _hitLedge = false;
        private Ray  _ray;
        private RaycastHit _hit;

        [SerializeField]
        private LayerMask _ledgeMask;

        [SerializeField]
        private float _maxDownwardsVelocity = 3.0f;

        [SerializeField]
        private float _rayDistance = 1.0f;

        /// <summary>
        /// Example: with _toRayOffset (0.5, 1) and the cat at the origin facing +z, this gives (0,
        /// 1, 0.5).
        /// </summary>
        public Vector3 ToLedgeOffset
        {
            get { return transform.position + transform.forward * _toRayOffset.x + transform.up * _toRayOffset.y; }
        }

        public Vector3 LedgeOffset
        {
            get { return transform.position + transform.forward * _rayOffset.x + transform.up * _rayOffset.y; }
        }

        /// <summary>
        /// Only identifiers and an empty StateProperties are set here. The launch direction arrives
        /// later through SetProperties.
        /// </summary>
        public override void Init()
        {
            Player = PlayerController.Instance;
            Owner  = PStateMachine.Instance;
            State  = PStateType.LungeAct;

            _properties = new StateProperties();

            // The LineRenderer is added at runtime only when the path display is on.
            if (_showFlightPath)
            {
                _line            = gameObject.AddComponent<LineRenderer>();
                _line.startWidth = 0.2f;
                _line.endWidth   = 0.2f;
                _flightPath      = new List<Vector3>();
            }
        }

        public override void EnterState()
        {
            UI.Instance.Prompts.SuperJumpReleaseUsed();

            Player.SetProperties(_bodyProps, _physicsMaterialProps);

            // Velocity is zeroed before the impulse so the launch speed is exactly
            // _properties.direction, whatever the earlier motion was. The impulse is scaled by the
            // mass from the properties set just above.
            Player.Body.velocity = Vector3.zero;
            Player.Body.AddForce(_properties.direction * Player.Body.mass, ForceMode.Impulse);
            Player.CatAnimator.SetBool("move", false);
            Player.CatAnimator.SetBool("jump", false);

            // Clears the previous lunge's samples so the line drawn on exit covers only this
            // flight.
            if (_showFlightPath)
            {
                _flightPath.Clear();
            }
        }

        /// <summary>
        /// The checks run in priority order: caught, then ledge grab, then falling. Each transition
        /// returns, so at most one change happens per frame.
        /// </summary>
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


            // The ledge test starts only near or past the top of the arc (vertical speed 2 or
            // less).
            if(Player.Velocity.y <= 2f && !Player.Hanged)
            {
                // Clearance probe from ToLedgeOffset to LedgeOffset. If it hits the ledge mask,
                // something blocks the space in front and no grab is tried.
                Vector3    hangDir  = (LedgeOffset - ToLedgeOffset).normalized;
                float      rayDist = Vector3.Distance(ToLedgeOffset, LedgeOffset);

                Ray        testRay = new Ray(ToLedgeOffset, hangDir);
                Debug.DrawLine(testRay.origin, testRay.origin + testRay.direction * rayDist, Color.magenta, 5f);

                if(!Physics.Raycast(testRay, rayDist, _ledgeMask))
                {
                    // With the space clear, this casts down _rayDistance from LedgeOffset to find
                    // the ledge top. Hits tagged "Camera Ignore" are rejected.
                    _ray = new Ray(LedgeOffset, Vector3.down);
                    Debug.DrawLine(_ray.origin, _ray.origin + _ray.direction * _rayDistance, Color.magenta, 5f);

                    if (Physics.Raycast(_ray, out _hit, _rayDistance, _ledgeMask) && _hit.transform.tag != "Camera Ignore")
                    {
                        // Points from the player to the nearest point on the hit collider and
                        // passes that to Hanging through this state's properties object.
                        _properties.direction = (_hit.collider.ClosestPoint(Player.transform.position) - Player.transform.position).normalized;
                        Player.CatAnimator.SetFloat("hangDistance", _hit.distance);
                        Owner.GetStateByType(PStateType.Hanging).SetProperties(_properties);
                        bool success = Owner.ChangeState(PStateType.Hanging);

                        if (!success)
                        {
                            Debug.LogError("Couldn't change Player State from '" + State + "' to '" + PStateType.Hanging + "'.");
                        }

                        return;
                    }
                }
            }

            // Example with the default 3: a vertical speed of -3 or lower, or total speed under 1,
            // ends the lunge in Falling.
            if (Player.Velocity.y <= -_maxDownwardsVelocity || Player.Velocity.magnitude < 1f)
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
            Player.CatAnimator.SetBool("jump", false);

            // The recorded path is drawn only at exit, so the line shows the completed flight.
            if (_showFlightPath)
            {
                _line.positionCount = _flightPath.Count;
                _line.SetPositions(_flightPath.ToArray());
            }
        }

        /// <summary>
        /// Copies only the direction into this state's own object; the caller's object is not kept.
        /// </summary>
        public override void SetProperties(StateProperties properties)
        {
            _properties.direction = properties.direction;
        }

        public override void AnimEnded()
        {
        }

        /// <summary>
        /// forceForward makes MoveCat start from the current velocity, so without stick input the
        /// lunge keeps its horizontal speed. MoveCat also skips its wall slow-down while LungeAct
        /// is current.
        /// </summary>
        public override void FixedExecuteState()
        {
            Player.TurnCat(_turningSpeed);
            Player.MoveCat(_acceleration, false, true);

            if (_showFlightPath)
            {
                _flightPath.Add(Player.transform.position);
            }
        }
    }
}
