using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Fruitomation.Example;
using Fruitomation.Game;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fruitomation.Tests
{
    /// <summary>
    /// Starts the game from example/ in a data folder of its own, as a new process would, and quits it after.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "fruitomation-tests", Guid.NewGuid().ToString("N"));

        protected string BuildingsFile => Path.Combine(DataPath, "buildings.json");

        protected string UpgradesFile => Path.Combine(DataPath, "upgrades.json");

        /// <summary>
        /// Clears what a new process would not have: the upgrades held from an earlier start.
        /// </summary>
        protected void Start()
        {
            typeof(UpgradeManager).GetField("CurrentUpgrades", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Commands.Start(DataPath);
        }

        /// <summary>
        /// Starts and enters GameScene through the Play button.
        /// </summary>
        protected void StartInGame()
        {
            Start();
            Play("click Play", "wait 60");
        }

        protected List<string> Play(params string[] commands) => commands.SelectMany(Commands.Run).ToList();

        protected List<string> Show() => Play("show");

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();

        protected static GameObject Named(string name)
            => UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(o => o.name == name);

        public void Dispose()
        {
            if (!Commands.HasQuit)
            {
                Commands.Run("quit");
            }
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
        }
    }
}
