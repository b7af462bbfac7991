using System.IO;

using CatGame.Example;
using Xunit;

// The game's singletons are static: one level at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CatGame.Tests
{
    /// <summary>Each test starts on a freshly loaded example level.</summary>
    public abstract class LevelTest
    {
        protected LevelTest()
        {
            Level.Load();
        }

        protected static PlayerController Player => PlayerController.Instance;

        protected static PStateType State => PStateMachine.Instance.Current.State;

        /// <summary>Plays input lines as the example does; returns what it wrote.</summary>
        protected static string Play(params string[] lines)
        {
            StringWriter output = new StringWriter();
            foreach (string line in lines)
            {
                Level.Play(line, output);
            }
            return output.ToString();
        }

        /// <summary>Plays single frames of the line until the state is reached, at most 200.</summary>
        protected static void PlayUntil(PStateType state, string line = "1 0 0")
        {
            for (int i = 0; i < 200 && State != state; i++)
            {
                Play(line);
            }
        }

        /// <summary>A charge held past the release gate.</summary>
        protected static string Charge(string held = "")
        {
            return Play("2 0 0", "55 0 0 Prepare " + held);
        }
    }
}
