// Stand-in for Steamworks.NET: the stats and achievements Steam keeps for the signed-in account, stored
// (StoreStats) in a file of its own under the game's data folder and read back as a session starts.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Steamworks
{
    public static partial class SteamUserStats
    {
        private class Kept
        {
            public Dictionary<string, bool> achievements { get; set; }
            public Dictionary<string, int> stats { get; set; }
        }

        private static string KeptPath => Path.Combine(Application.persistentDataPath, "SteamUserStats", SteamUser.AccountId + ".json");

        internal static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(KeptPath));
            File.WriteAllText(KeptPath, JsonSerializer.Serialize(new Kept { achievements = achievements, stats = stats }));
        }

        internal static void Load()
        {
            if (!File.Exists(KeptPath)) return;
            Kept kept = JsonSerializer.Deserialize<Kept>(File.ReadAllText(KeptPath));
            foreach (var a in kept.achievements) achievements[a.Key] = a.Value;
            foreach (var s in kept.stats) stats[s.Key] = s.Value;
        }
    }
}
