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

            Play("10 0 0");

            Assert.Equal(hanging, Player.transform.position);
            Assert.Equal(Vector3.zero, Player.Velocity);
        }
    }
}
