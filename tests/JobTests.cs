/*
 * Drives the example level through input lines and checks each change of the cat's state machine
 * by the transition text that Play returns, along with the body, effects and UI that go with it.
 * Every test starts from the level that LevelTest's constructor loads, so tweaks to a state's
 * _bodyProps or to the scene hold only for that test. Charge leaves the cat in a held charge, and
 * later lines release it, walk, jump or wait. PlayUntil steps single frames until a given state is
 * reached.
 */
using CatGame.Example;
using UnityEngine;
using Xunit;

namespace CatGame.Tests
{
    /// <summary>One test a job of the design, through the example's level and the engine loop.</summary>
    public class JobTests : LevelTest
    {
        [Fact]
        public void StartWakesTheRigAndAReleasedChargeLaunchesWithThePredictedVelocity()
        {
            Play("1 0 0");

            Assert.Equal(PStateType.Idle, State);
            Assert.NotNull(InputBuffer.Instance);
            Assert.NotNull(UI.Instance);
            Assert.Equal("Spot(Clone)", Player.SpotEmitter.gameObject.name);

            // With the LungeAct state's mass changed to 2 before the release, the launch below
            // must still come out at 8 and 30 degrees: y = 8·sin 30° = 4 and z = 8·cos 30° ≈
            // 6.928.
            PStateMachine.Instance.GetStateByType(PStateType.LungeAct)._bodyProps._mass = 2f;
            Assert.Contains("Idle -> LungePrepare", Charge());
            Assert.Contains("LungePrepare -> LungeAct", Play("2 0 0"));
            Assert.Equal(8f * Mathf.Sin(30f * Mathf.Deg2Rad), Player.Velocity.y, 3);
            Assert.Equal(8f * Mathf.Cos(30f * Mathf.Deg2Rad), Player.Velocity.z, 3);
        }

        [Fact]
        public void AHangingCatStaysPut()
        {
            Charge();
            Assert.Contains("LungeAct -> Hanging", Play("20 0 0"));
            Vector3 hanging = Player.transform.position;

            // Ten more frames while hanging must leave the position exactly as recorded and the
            // velocity zero.
            Play("10 0 0");

            Assert.Equal(hanging, Player.transform.position);
            Assert.Equal(Vector3.zero, Player.Velocity);
        }

        [Fact]
        public void WalkMovesAndTurnsTheCatRelativeToTheCamera()
        {
            Assert.Contains("Idle -> Walking", Play("look 90 0", "40 0 1"));

            Assert.True(Player.Velocity.x > 2.5f);
            Assert.True(Player.transform.forward.x > 0.99f);
            Assert.True(Player.MoveEmitter.isPlaying);
            Assert.Contains("Walking -> Idle", Play("2 0 0"));
        }

        /// <summary>
        /// Looking down 20 degrees must launch at 60 degrees with the landing spot near z 5.6.
        /// Looking up 30 degrees must launch at 10 degrees with the spot near z 2. The angle is
        /// checked as tan(angle) = vy/vz, e.g. tan 60° ≈ 1.732.
        /// </summary>
        [Theory]
        [InlineData(-20f, 60f, 5.6f)]
        [InlineData(30f, 10f, 2f)]
        public void ChargeAimsTheArcWithTheCamera(float pitch, float angle, float spotZ)
        {
            Play("look 0 " + pitch);
            Charge();

            Assert.False(UI.Instance.transform.Find("SuperJumpLoad").gameObject.activeSelf);
            Assert.True(Player.Line.enabled);
            Assert.Equal(spotZ, Player.SpotEmitter.transform.position.z, 1);
            Play("2 0 0");
            Assert.Equal(System.Math.Tan(angle * Mathf.Deg2Rad), Player.Velocity.y / Player.Velocity.z, 3);
        }

        [Fact]
        public void LungeFallsWhenDroppingFastAndLandsInIdle()
        {
            Play("look 180 0");
            Charge();
            PlayUntil(PStateType.Falling);

            Assert.True(Player.Velocity.y <= -3f);
            Assert.False(UI.Instance.transform.Find("SuperJumpRelease").gameObject.activeSelf);
            PlayUntil(PStateType.Idle);
            Assert.True(Player.LandingEmitter.isPlaying);
        }

        [Fact]
        public void LedgeGrabFacesTheLedgeAndJumpLetsGo()
        {
            Play("look 20 0");
            Charge();
            Assert.Contains("LungeAct -> Hanging", Play("30 0 0"));

            Assert.True(Player.Hanged);
            Assert.True(Player.CatAnimator.GetFloat("hangDistance") > 0f);
            Assert.True(Player.transform.forward.z > 0.99f);
            Assert.Contains("Hanging -> Falling", Play("2 0 0 Jump"));
        }

        [Fact]
        public void ChargeCancels()
        {
            Charge();
            // Prepare held with forward input for 45 frames makes no change yet; holding it 10
            // frames more turns the charge into a walk.
            Assert.Empty(Play("45 0 1 Prepare"));
            Assert.Contains("LungePrepare -> Walking", Play("10 0 1 Prepare"));

            Assert.Contains("Idle -> LungePrepare", Play("2 0 0", "2 0 0 Prepare"));
            Assert.Contains("LungePrepare -> Idle", Play("2 0 0 Jump Prepare"));
            Assert.Empty(Play("5 0 0 Prepare"));

            Assert.Contains("Idle -> LungePrepare", Play("2 0 0", "2 0 0 Prepare"));
            // Lifting the cat 2 units mid-charge must end the charge in Falling rather than Idle.
            Player.SetPosition(new Vector3(0f, 2f, 0f));
            Assert.Contains("LungePrepare -> Falling", Play("2 0 0 Prepare"));
        }

        [Fact]
        public void CaughtCatStrugglesAtTheCatcherUntilAJumpPress()
        {
            Assert.Contains("Walking -> Struggle", Play("5 0 1", "catch", "3 0 1"));

            Assert.True(Vector3.Distance(GameObject.Find("Catcher").transform.position, Player.transform.position) < 0.1f);
            Assert.Contains("Struggle -> Falling", Play("2 0 0 Jump"));
            Assert.False(Player.Caught);
            Assert.True(Player.Body.useGravity);
        }

        [Fact]
        public void JumpGravityDependsOnRisingFallingAndJump()
        {
            Play("look 180 0");
            Charge();
            Play("2 0 0 Jump");

            Assert.Equal(1f, GravityScale("1 0 0 Jump"), 3);
            Assert.False(UI.Instance.transform.Find("HighNormalJump").gameObject.activeSelf);
            Play("1 0 0");
            Assert.Equal(2f, GravityScale("1 0 0"), 3);
            Play("10 0 0");
            Assert.Equal(2.5f, GravityScale("1 0 0"), 3);
        }

        /// <summary>
        /// Gravity scale is the change in y velocity over the line divided by one fixed step of
        /// gravity, so it is only right for one-frame lines. For example, a change of -0.3924
        /// divided by -9.81 · 0.02 = -0.1962 gives 2.
        /// </summary>
        private static float GravityScale(string line)
        {
            float before = Player.Velocity.y;
            Play(line);
            return (Player.Velocity.y - before) / (Physics.gravity.y * Time.fixedDeltaTime);
        }

        [Fact]
        public void GroundDistanceIsSensedAndPredicted()
        {
            Player.SetPosition(new Vector3(0f, 6f, 0f));
            Play("2 0 0");

            Assert.Equal(6.1f, Player.DistanceFromGround, 1);
            // The prediction is a linear extrapolation of the last two readings: with 6.1 now and
            // 6.2 before, 2 · 6.1 − 6.2 = 6.0.
            Assert.Equal(2f * Player.DistanceFromGround - Player.LastDistanceFromGround, Player.PredictedDistanceFrmGrd, 4);
            Play("20 0 0");
            Assert.Equal(CollisionDetectionMode.ContinuousDynamic, Player.Body.collisionDetectionMode);
            Play("40 0 0");
            Assert.Equal(CollisionDetectionMode.Discrete, Player.Body.collisionDetectionMode);
        }

        [Fact]
        public void FlownPathIsDrawnAndThePredictedArcKeptThreeSeconds()
        {
            Charge();
            Play("20 0 0");

            Assert.True(PStateMachine.Instance.GetComponent<LineRenderer>().positionCount > 5);
            Assert.True(Player.Line.enabled);
            // 150 frames at 0.02 s make the 3 seconds after which the drawn arc must be hidden.
            Play("150 0 0");
            Assert.False(Player.Line.enabled);
        }

        [Fact]
        public void EachStateAppliesItsBodySettingsOnEntry()
        {
            PStateBase hanging = PStateMachine.Instance.GetStateByType(PStateType.Hanging);
            hanging._bodyProps._mass = 2f;
            hanging._physicsMaterialProps._bounciness = 0f;
            Charge();
            Play("20 0 0");

            Assert.Equal(2f, Player.Body.mass);
            Assert.Equal(0f, Player.GetComponent<CapsuleCollider>().material.bounciness);
            Play("2 0 0 Jump");
            // After Hanging is left for Falling, the mass must be back to 1, so the next state
            // applies its own settings on entry.
            Assert.Equal(1f, Player.Body.mass);
        }
    }
}
