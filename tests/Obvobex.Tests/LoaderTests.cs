/*
 * Drives the async Loader with bundle files that the stub reads as text, one asset name a line,
 * and advances frames with Engine.Step until callbacks have run. Each LoadedObject is caught by
 * its callback for the asserts.
 */
using System;
using System.IO;
using Obvobex.Async;
using UnityEngine;
using Xunit;

namespace Obvobex.Tests
{
    /// <summary>
    /// The game's own LoaderUnit, which the Loader finds and uses.
    /// </summary>
    public class GameLoaderUnit : LoaderUnit
    {
    }

    public class LoaderTests
    {
        private readonly string root = Directory.CreateTempSubdirectory().FullName;

        private string Bundle(string name)
        {
            string path = Path.Combine(root, name);
            // Each bundle offers only Tree and Rock, so Bush is absent.
            File.WriteAllText(path, "Tree\nRock\n");
            return path;
        }

        private static void StepUntil(Func<bool> done)
        {
            // Runs at most ten frames; the final assert fails the test if the condition never
            // held.
            for (int i = 0; i < 10 && !done(); i++)
                Engine.Step();
            Assert.True(done());
        }

        [Fact]
        public void LoadsAssetsFromBundle()
        {
            string bundle = Bundle("trees.bundle");
            LoadedObject tree = null, waiting = null, again = null, rock = null, missing = null, wrongType = null;
            Loader.LoadObject<GameObject>(bundle, "Tree", o => tree = o, null, 0);
            // The first load leaves exactly one live unit of the test's LoaderUnit subclass.
            Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(GameLoaderUnit)));
            Loader.LoadObject<GameObject>(bundle, "Tree", o => waiting = o, null, 0);
            // No callback runs before a frame has run.
            Assert.Null(tree);
            StepUntil(() => tree != null && waiting != null);
            Assert.Equal("Tree", tree.GetAsset().name);
            // A second request made while loading gets the same LoadedObject.
            Assert.Same(tree, waiting);
            Loader.LoadObject<GameObject>(bundle, "Tree", o => again = o, null, 0);
            // Once loaded, the cached object is handed back without stepping any frame.
            Assert.Same(tree, again);

            Loader.LoadObject<GameObject>(bundle, "Rock", o => rock = o, null, 0);
            StepUntil(() => rock != null);
            Assert.Equal("Rock", rock.GetAsset().name);
            // Both assets come from one WWW for the bundle path.
            Assert.Same(tree.www, rock.www);

            Loader.LoadObject<GameObject>(bundle, "Bush", o => missing = o, null, 0);
            StepUntil(() => missing != null);
            // A missing name still calls back, with no asset. The check uses ==, which in the stub
            // also counts destroyed objects as null.
            Assert.True(missing.GetAsset() == null);
            // A type that does not fit the asset also ends in a callback with no asset.
            Loader.LoadObject<string>(bundle, "Rock", o => wrongType = o, null, 0);
            StepUntil(() => wrongType != null);
            Assert.True(wrongType.GetAsset() == null);

            UnityEngine.Object copy = tree.Instantiate();
            UnityEngine.Object kept = tree.Instantiate();
            Assert.Equal(2, tree.GetListOfIstancies().Count);
            UnityEngine.Object.Destroy(copy);
            // Destroying a copy drops it from the tracked instances.
            Assert.Equal(new[] { kept }, tree.GetListOfIstancies());
        }

        [Fact]
        public void RestartsLoadOfDestroyedAsset()
        {
            string bundle = Bundle("restart.bundle");
            LoadedObject tree = null, again = null;
            Loader.LoadObject<GameObject>(bundle, "Tree", o => tree = o, null, 0);
            StepUntil(() => tree != null);
            UnityEngine.Object.Destroy(tree.GetAsset());
            // The flag is set only around this call and is cleared before any frame runs, so the
            // restart has to be decided inside LoadObject.
            Loader.willTryToRestartIfAssetDestroyed = true;
            Loader.LoadObject<GameObject>(bundle, "Tree", o => again = o, null, 0);
            Loader.willTryToRestartIfAssetDestroyed = false;
            StepUntil(() => again != null);
            Assert.Equal("Tree", again.GetAsset().name);
        }

        [Fact]
        public void LoadsWWWAndReportsMissingFile()
        {
            string path = Bundle("plain.txt");
            LoadedObject file = null, missing = null;
            Loader.LoadWWW(path, o => file = o, null);
            Loader.LoadWWW(Path.Combine(root, "none.txt"), o => missing = o, null);
            StepUntil(() => file != null && missing != null);
            Assert.True(file.www.isDone);
            Assert.Null(file.www.error);
            // GetWWW returns the WWW cached for that path.
            Assert.Same(file.www, Loader.GetWWW(path));
            // A missing file still calls back, with the error set.
            Assert.NotNull(missing.www.error);
        }

        [Fact]
        public void UnloadClosesBundles()
        {
            LoadedObject tree = null, rock = null;
            Loader.LoadObject<GameObject>(Bundle("unload.bundle"), "Tree", o => tree = o, null, 0);
            Loader.LoadObject<GameObject>(Bundle("unloadall.bundle"), "Rock", o => rock = o, null, 0);
            StepUntil(() => tree != null && rock != null);
            tree.UnloadAsset(true);
            // UnloadAsset(true) destroys both the asset and the bundle.
            Assert.True(tree.GetAsset() == null);
            Assert.True(tree.www.assetBundle == null);
            Loader.UnloadAll();
            Assert.True(rock.www.assetBundle == null);
            // UnloadAll closes the bundle but leaves the loaded asset alive.
            Assert.Equal("Rock", rock.GetAsset().name);
        }
    }
}
