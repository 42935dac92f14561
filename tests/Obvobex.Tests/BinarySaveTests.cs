/*
 * Saves and loads objects through BinarySave in a fresh temporary directory. xUnit builds a new
 * class instance for each test, so each test gets its own root.
 */
using System;
using System.IO;
using Obvobex;
using UnityEngine;
using Xunit;

namespace Obvobex.Tests
{
    [Serializable]
    public class Score
    {
        public string player;
        public int points;
    }

    public class BinarySaveTests
    {
        private readonly string root = Directory.CreateTempSubdirectory().FullName;

        [Fact]
        public void SavesAndLoadsInFolder()
        {
            Application.dataPath = root;
            // Creates saves under the dataPath set just above and makes it the folder that Save
            // and Load use.
            BinarySave.CreateFolder("saves");
            BinarySave.Save(new Score { player = "ann", points = 7 }, "slot1", ".sav");
            Score loaded = (Score)BinarySave.Load("slot1", ".sav");
            Assert.Equal("ann", loaded.player);
            Assert.Equal(7, loaded.points);

            // A missing file and a file that isn't a save both load as null instead of throwing.
            Assert.Null(BinarySave.Load("missing", ".sav"));
            File.WriteAllText(BinarySave.GetCurrentFolder() + "bad.sav", "not a save");
            Assert.Null(BinarySave.Load("bad", ".sav"));
        }

        [Fact]
        public void SavesInsideFolderMadeWithFullPath()
        {
            string folder = Path.Combine(root, "full");
            BinarySave.CreateFolderWithFullPath(folder);
            // Save writes into the folder that CreateFolderWithFullPath just made.
            BinarySave.Save(new Score(), "slot1", ".sav");
            Assert.True(File.Exists(Path.Combine(folder, "slot1.sav")));
            // Removes the folder although slot1.sav is still in it.
            BinarySave.DeleteFolderWithFullPath(folder, true);
            Assert.False(Directory.Exists(folder));
        }
    }
}
