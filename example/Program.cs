// The host program: plays Unity's part. It builds the game's data and boot scene, then reads commands, one a line.
using System;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Boot.Start();
            Host.Frames(1);
            string line;
            while (!Host.Quit && (line = Console.ReadLine()) != null)
                Host.Execute(line, Console.Out);
        }
    }
}
