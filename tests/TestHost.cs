// Starts a scene for a test as the program does, with its own save folder and, when asked, its own data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
    /// <summary>
    /// Tests run one at a time, since these statics and environment variables are shared.
    /// </summary>
    public static class TestHost {
        public static string Shipped { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        static string TempDir() {
            string d = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>A copy of the shipped data folder, to add a test's own files to.</summary>
        public static string CopyData() {
            string d = TempDir();
            // Copies every shipped file, keeping its relative path, into a new empty folder.
            foreach (string f in Directory.GetFiles(Shipped, "*", SearchOption.AllDirectories)) {
                string to = Path.Combine(d, Path.GetRelativePath(Shipped, f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            return d;
        }

        /// <summary>Starts the scene with a new save folder, as a first run; the game's statics as at a start.</summary>
        public static void Start(string _scene, string _data = null, string _saves = null) {
            PlayerLoop.Reset(); // what the last test left ends before the folders change
            // Read as the streaming assets folder. Null means the shipped data.
            Environment.SetEnvironmentVariable("STREAMING_ASSETS_PATH", _data ?? Shipped);
            // Read as the persistent data folder. Null means a new empty folder, as on a first
            // run.
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", _saves ?? TempDir());
            Reg.PreCache = false;
            Loc.StringId = null;
            // the player's data as at a new start (SaveData's constructor clears Reg's levels, times, help, areas)
            new SaveData();
            // Resets the statics that tests change, so none carries over into the next scene.
            Reg.PlayerData = null; Reg.PlayerName = "Cheater"; Reg.PlayerNum = 0; Reg.ScenePrev = null;
            Reg.IsFree = false; Reg.MasterCheat = Reg.MasterEdit = false;
            Reg.Coins = Vector2.zero; Reg.Upgrades = new int[30]; Reg.Trophies = new int[12];
            Reg.Items = new List<int>(); Reg.CachedIcons = Reg.CachedMap = Reg.CachedDecorIcons = null;
            Host.Start(_scene);
        }
    }
}
