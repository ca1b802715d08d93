using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in keeps one world in static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    static class TestSetup
    {
        /// <summary>Saves go to a folder of this run, never to the user's own.</summary>
        [ModuleInitializer]
        internal static void UseTemporaryDataFolder()
        {
            if (Environment.GetEnvironmentVariable("GAME_DATA_DIR") == null)
                Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "solvenex-tests-" + Environment.ProcessId));
        }
    }
}
