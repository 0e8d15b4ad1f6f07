using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// Each test starts the player afresh: no scenes, no objects, a new empty save folder.
    public abstract class EngineTest : IDisposable
    {
        protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", SaveFolder);
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }
    }
}
