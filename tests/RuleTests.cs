/*
 * Checks single rules of the cat's movement and state machine on the freshly loaded example level,
 * often by changing the scene first. The changes include adding a box with Level.Box, retagging or
 * re-layering an object, moving the player, or rebuilding the level without one state. Theories
 * run the same steps against two inputs or scene variants.
 */
using System;
using System.IO;

using CatGame.Example;
using UnityEngine;
using Xunit;

namespace CatGame.Tests
{
    /// <summary>The rules and branches that the jobs rest on.</summary>
    public class RuleTests : LevelTest
    {
        [Theory]
        [InlineData(1f, true)]
        [InlineData(-1f, false)]
        public void InputBeyondTheMoonWalkAngleTurnsTheCatBeforeItMoves(float forward, bool moves)
        {
            // After 4 frames, backward input must leave the cat still while forward input already
            // moves it.
            Play("4 0 " + forward);

            Assert.Equal(moves, Player.Velocity.magnitude > 0f);
        }

        [Theory]
        [InlineData("Untagged", 0f, 0.3f)]
        [InlineData("Slope", 1.5f, 3f)]
        public void AWallAheadSlowsTheCatUnlessItIsASlope(string tag, float min, float max)
        {
            Level.Box("Wall", new Vector3(0f, 0.5f, 1f), Vector3.one).tag = tag;
            Play("12 0 1");

            Assert.InRange(Player.Velocity.magnitude, min, max);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void NoGrabOfACameraIgnoreLedgeOrBehindAWallAtHeadHeight(bool wall)
        {
            if (wall)
            {
                Level.Box("Wall", new Vector3(0f, 0.85f, 1.65f), new Vector3(4f, 1.3f, 0.3f)).layer = Level.LedgeLayer;
            }
            else
            {
                GameObject.Find("Ledge").tag = "Camera Ignore";
            }
            Charge();

            Assert.DoesNotContain("Hanging", Play("40 0 0"));
        }

        [Fact]
        public void ALungeThatStallsFalls()
        {
            Play("look 0 -40");
            Charge();
            PlayUntil(PStateType.Falling);

            Assert.True(Player.Velocity.magnitude < 1f);
        }

        [Fact]
        public void AChangeToAStateTheMachineLacksFailsAndIsLogged()
        {
            // The Struggle state is removed from the built cat before Engine.Load. Standard error
            // is captured because Debug.LogError writes there. The catch must then fail, leave the
            // state Idle and log the failed change.
            UnityEngine.Object.Destroy(Level.Build().transform.Find("Cat").GetComponent<StrugglePState>());
            Engine.Load();
            StringWriter errors = new StringWriter();
            Console.SetError(errors);
            Play("catch", "2 0 0");

            Assert.Equal(PStateType.Idle, State);
            Assert.Contains("Couldn't change Player State from 'Idle' to 'Struggle'.", errors.ToString());
        }

        [Fact]
        public void GroundDistanceIsKeptWhileOneCastMisses()
        {
            Play("1 0 0");
            // Placed 1 unit up at z -10.1, the cat must sink below y 1 over 5 frames while the
            // ground distance reads 0.1.
            Player.SetPosition(new Vector3(0f, 1f, -10.1f));
            Play("5 0 0");

            Assert.True(Player.transform.position.y < 1f);
            Assert.Equal(0.1f, Player.DistanceFromGround, 3);
        }
    }
}
