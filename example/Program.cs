using System;

namespace CatGame.Example
{
    /// <summary>
    /// The start: loads the level, then plays the input lines read from stdin.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Level.Load();

            string line;

            while ((line = Console.ReadLine()) != null)
            {
                Level.Play(line, Console.Out);
                Console.WriteLine(Level.Status());
            }
        }
    }
}
