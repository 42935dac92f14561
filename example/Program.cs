using System;
using Obvobex;
using Obvobex.Async;
using UnityEngine;

namespace Obvobex.Example
{
    /// <summary>
    /// A game script's component: shows the asset that the Manager sends it.
    /// </summary>
    public class AssetViewer
    {
        private void ShowAsset(object value)
        {
            LoadedObject loadedObject = (LoadedObject)value;
            Debug.Log("Loaded asset: " + loadedObject.GetAsset().name);
            Debug.Log("Instantiated a copy of: " + loadedObject.Instantiate().name);
        }
    }

    /// <summary>
    /// The game's own LoaderUnit: the Loader finds it and loads each asset with it.
    /// </summary>
    public class AssetLoaderUnit : LoaderUnit
    {
    }

    /// <summary>
    /// Plays the host's part: starts the library as a game script would and runs the frames.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Debug.Log("Usage: dotnet run --project example -- BUNDLE ASSET_NAME");
                return 1;
            }

            Manager.RegisterComponent(new AssetViewer(), 0, "ShowAsset");
            LoadedObject loaded = null;
            Loader.LoadObject<GameObject>(args[0], args[1], delegate (LoadedObject loadedObject)
            {
                loaded = loadedObject;
                if (loadedObject.GetAsset() != null)
                    Manager.EventMessage("ShowAsset", loadedObject);
            }, null, 0);
            for (int frame = 0; frame < 100 && loaded == null; frame++)
                Engine.Step();

            if (loaded == null || loaded.GetAsset() == null)
            {
                Debug.Log("No asset named " + args[1] + " could be loaded from " + args[0] + ".");
                return 1;
            }

            Application.dataPath = AppContext.BaseDirectory;
            BinarySave.CreateFolder("saves");
            BinarySave.Save(loaded.GetAsset().name, "last", ".sav");
            Debug.Log("Saved name read back: " + BinarySave.Load("last", ".sav"));
            return 0;
        }
    }
}
