using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;
using Xunit.Sdk;

// The engine stand-in keeps one world in static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: Game.Tests.EndRunAfterTest]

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
            // Steam's lobbies too: never the folder the starts on this machine share.
            Environment.SetEnvironmentVariable("STEAM_LOBBY_DIR", Path.Combine(Path.GetTempPath(), "solvenex-tests-lobbies-" + Environment.ProcessId));
        }

        /// <summary>The online tests play on a Photon server of this run.</summary>
        [ModuleInitializer]
        internal static void StartPhotonServer() => TestServer.Start();
    }

    /// <summary>A test's run ends with the test, saving into that test's own folder, not into the
    /// next test's.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    sealed class EndRunAfterTestAttribute : BeforeAfterTestAttribute
    {
        public override void After(MethodInfo methodUnderTest) => Start.Program.Shutdown();
    }
}
