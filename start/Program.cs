using System;

namespace Start
{
    /// <summary>The console start: does the engine's part of starting the game.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("Solvenex start: started");
            return 0;
        }
    }
}
