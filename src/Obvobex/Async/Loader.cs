/*
 * Caches asynchronous loads keyed by path and by object name plus type, and keeps one WWW per
 * path. The cache is shared by LoadObject, for an asset inside a bundle, and by LoadWWW, for a raw
 * download. Both first locate the project's LoaderUnit subclass by reflection. If a cached entry
 * already holds an asset, the callback runs at once; a still-empty entry just queues the callback.
 * Otherwise a GameObject carrying that subclass is spawned to poll a new LoadedObject. When the
 * path already has a WWW, the new LoadedObject opens none and its LoaderUnit later fetches the
 * shared one through GetWWW.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Obvobex.Async
{
    public static class Loader
    {
        public delegate void AsyncLoaderDelegate(LoadedObject loadedObject);

        public delegate void AsyncProgressDelegate(float progress);

        /// <summary>
        /// Tipo da classe LoaderUnit do jogo.
        /// </summary>
        private static Type loaderUnitType;

        /// <summary>
        /// The outer key is the path. The inner key is the object name concatenated with the type's
        /// string, e.g. "Hero" plus UnityEngine.GameObject gives "HeroUnityEngine.GameObject". Raw
        /// downloads have the name "W" and a null type, so their inner key is just "W".
        /// </summary>
        private static Dictionary<string, Dictionary<string,LoadedObject>> dictionaryLoaded = 
            new Dictionary<string, Dictionary<string, LoadedObject>>();

        /// <summary>
        /// One WWW per path, shared by raw and typed loads of that path.
        /// </summary>
        private static Dictionary<string, WWW> dictionaryWWW = new Dictionary<string, WWW>();

        /// <summary>
        /// When true, asking again for an object that has no asset yet spawns a new LoaderUnit for
        /// it, unless one is already polling it.
        /// </summary>
        public static bool willTryToRestartIfAssetDestroyed = false;

        public static void LoadObject<T>(
            string path,
            string objectName,
            AsyncLoaderDelegate loadCallback,
            AsyncProgressDelegate loadProgressCallback,
            int priority)
        {
            // Se o objeto LoaderUnit não tiver no projeto, retorna.
            if (CheckLoaderUnitType() == false)
            {
                Debug.Log("Não existe nenhum LoaderUnit no seu projeto, " +
                    "crie pelo menos um para conseguir usar o 'Loader'.");
                return;
            }

            // A null callback is only logged and loading continues; the null waiter is skipped
            // when waiters are notified.
            if (loadCallback == null)
            {
                Debug.Log("O Delegate do 'LoadCallback' não pode ser Null.");
            }

            // Verifica se esse objeto já tem um delegate.
            // Caso tenha, adiciona mais um waiter, Caso não tenha, cria um.
            LoadedObject lastLoadedObject = GetLoadedObject(path, objectName, typeof(T));
            // An asset is already present, so the callback runs synchronously and no new loader is
            // created.
            if (lastLoadedObject != null &&
                lastLoadedObject.GetAsset() != null)
            {
                if (loadCallback != null)
                {
                    loadCallback(lastLoadedObject);
                }
                return;
            }

            // The entry exists but has no asset, whether still pending or finished without one.
            // The callback is only queued and runs the next time a LoaderUnit completes this
            // object.
            if (lastLoadedObject != null)
            {
                lastLoadedObject.AddWaiter(loadCallback);
                
                if (willTryToRestartIfAssetDestroyed == true)
                {
                    InstantiateLoaderUnit(lastLoadedObject);
                }
                
                return;
            }

            // GetComponent with the base type finds the subclass component that the GameObject was
            // created with.
            LoaderUnit loaderUnit =
                new GameObject("LoaderUnit", loaderUnitType)
                .GetComponent<LoaderUnit>();
            
            WWW lastWWW = null;
            // If a WWW exists for this path, the LoadedObject opens no new one and its www stays
            // null until the LoaderUnit restores it from the dictionary. Otherwise the constructor
            // opens a WWW and registers it through AddWWW.
            if (dictionaryWWW.TryGetValue(path, out lastWWW))
            {
                loaderUnit.loadedObject = new LoadedObject
                   (path, objectName, typeof(T), loadCallback);
            }
            else
            {
                loaderUnit.loadedObject = new LoadedObject
                   (path, objectName, typeof(T), loadCallback, AddWWW);
            }

            // Passed on to the AssetBundleRequest the LoaderUnit creates later.
            loaderUnit.requestPriority = priority;
            loaderUnit.progressMethod = loadProgressCallback;
            AddLoadedObject(loaderUnit.loadedObject);
            // SetWWW adds only a missing path. After the AddWWW call from the constructor it
            // changes nothing, and in the reuse branch the path is already present.
            SetWWW(loaderUnit.loadedObject);
        }

        /// <summary>
        /// Carrega uma asset de forma assíncrona.
        /// </summary>
        /// <param name='path'>
        /// Caninho da asset.
        /// </param>
        /// <param name='loadCallback'>
        /// Método que será chamado depois que o Loader carregar o asset.
        /// Esse método terá um LoadedObject passado por parâmetro.
        /// </param>
        public static void LoadWWW(string path, AsyncLoaderDelegate loadCallback,
            AsyncProgressDelegate loadProgressCallback)
        {
            // Se o objeto LoaderUnit não tiver no projeto, retorna.
            if (CheckLoaderUnitType() == false)
            {
                Debug.Log("Não existe nenhum LoaderUnit no seu projeto, " +
                    "crie pelo menos um para conseguir usar o 'Loader'.");
                return;
            }

            if (loadCallback == null)
            {
                Debug.Log("O Delegate do 'LoadCallback' não pode ser Null.");
            }

            // Verifica se esse objeto já tem um delegate.
            // Caso tenha, adiciona mais um waiter, Caso não tenha, cria um.
            LoadedObject lastLoadedObject = GetLoadedObject(path);
            if (lastLoadedObject != null &&
                lastLoadedObject.GetAsset() != null)
            {
                if (loadCallback != null)
                {
                    loadCallback(lastLoadedObject);
                }
                return;
            }

            if (lastLoadedObject != null)
            {
                lastLoadedObject.AddWaiter(loadCallback);

                if (willTryToRestartIfAssetDestroyed == true)
                {
                    InstantiateLoaderUnit(lastLoadedObject);
                }

                return;
            }

            LoaderUnit loaderUnit =
                new GameObject("LoaderUnit", loaderUnitType)
                .GetComponent<LoaderUnit>();
            
            // Reuses the path's existing WWW exactly as in LoadObject.
            WWW lastWWW;
            if (dictionaryWWW.TryGetValue(path, out lastWWW) ||
                dictionaryWWW.ContainsKey(path))
            {
                loaderUnit.loadedObject = new LoadedObject
                    (path, loadCallback);
            }
            else
            {
                loaderUnit.loadedObject = new LoadedObject
                    (path, loadCallback, AddWWW);
            }

            // Raw downloads skip bundle extraction: the unit completes once the WWW finishes, and
            // no asset is stored.
            loaderUnit.asynchronousLoading = false;
            loaderUnit.progressMethod = loadProgressCallback;
            AddLoadedObject(loaderUnit.loadedObject);
            SetWWW(loaderUnit.loadedObject);
        }

        /// <summary>
        /// Scans every loaded assembly only until a type is cached. Only direct subclasses of
        /// LoaderUnit match, and if several exist, the last one found wins.
        /// </summary>
        private static bool CheckLoaderUnitType()
        {
            if (loaderUnitType == null)
            {
                Assembly[] listOfAssembly = AppDomain.CurrentDomain.GetAssemblies();
                foreach (Assembly assembly in listOfAssembly)
                {
                    Type[] listOfType = assembly.GetTypes();
                    foreach (Type type in listOfType)
                    {
                        if (type.BaseType == typeof(LoaderUnit))
                        {
                            loaderUnitType = type;
                        }
                    }
                }

                if (loaderUnitType == null)
                {
                    Debug.Log("Não existe nenhum LoaderUnit no seu projeto, " +
                        "crie pelo menos um para conseguir usar o 'Loader'.");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Keeps an existing entry; AddWWW below replaces it instead.
        /// </summary>
        private static void SetWWW(LoadedObject loadedObject)
        {
            if (dictionaryWWW.ContainsKey(loadedObject.path) == false)
            {
                dictionaryWWW.Add(loadedObject.path, loadedObject.www);
            }
        }

        private static void AddWWW(LoadedObject loadedObject)
        {
            if (dictionaryWWW.ContainsKey(loadedObject.path) == true)
            {
                dictionaryWWW.Remove(loadedObject.path);
            }
            dictionaryWWW.Add(loadedObject.path, loadedObject.www);
        }

        /// <summary>
        /// Retorna a WWW caso precise chamar algum método depois do load.
        /// </summary>
        /// <returns>
        /// The www.
        /// </returns>
        /// <param name='path'>
        /// Caminho da WWW.
        /// </param>
        public static WWW GetWWW(string path)
        {
            WWW www;
            dictionaryWWW.TryGetValue(path, out www);
            return www;
        }

        /// <summary>
        /// Descarrega toda a memória alocada por métodoLoad.
        /// Esse método deve ser chamado depois que todos os assets forem usados.
        /// </summary>
        public static void UnloadAll()
        {
            // Each entry unloads only its bundle, with false, so objects already loaded from it
            // stay in memory. Raw "W" entries are skipped by UnloadAsset. The dictionaries are not
            // cleared, so cached entries remain.
            if (dictionaryLoaded == null)
            {
                return;
            }

            foreach (KeyValuePair<string, Dictionary<string,LoadedObject>> pair in dictionaryLoaded)
            {
                foreach (KeyValuePair<string,LoadedObject> pair2 in pair.Value)
                {
                    pair2.Value.UnloadAsset(false);
                }
            }
        }

        private static void InstantiateLoaderUnit(LoadedObject loadedObject)
        {

            // If a live unit already polls this same LoadedObject, no second one is spawned.
            LoaderUnit[] loaderUnits = UnityEngine.Object.FindObjectsOfType(loaderUnitType)
                as LoaderUnit[];
            if (loaderUnits != null)
            {
                int count = loaderUnits.Length;
                bool isDoing = false;
                for (int i = 0; i < count; i++)
                {
                    // Reference comparison, so only the identical cached instance counts as
                    // already being polled.
                    if (loaderUnits[i].loadedObject == loadedObject)
                    {
                        isDoing = true;
                        break;
                    }
                }

                if (isDoing)
                    return;
            }

            LoaderUnit loaderUnit =
                new GameObject("LoaderUnit", loaderUnitType)
                .GetComponent<LoaderUnit>();
            loaderUnit.loadedObject = loadedObject;
        }

        /// <summary>
        /// When the path is new, the inner dictionary is created and the method calls itself once
        /// to insert. A duplicate key keeps the first registered object.
        /// </summary>
        private static void AddLoadedObject(LoadedObject loadedObject)
        {
            Dictionary<string, LoadedObject> dict;
            if (dictionaryLoaded.TryGetValue(loadedObject.path, out dict))
            {
                if (dict.ContainsKey(loadedObject.GetObjectName() + "" + loadedObject.objectType) == false)
                {
                    dict.Add(loadedObject.GetObjectName() + "" + loadedObject.objectType, loadedObject);
                }

                return;
            }

            dictionaryLoaded.Add(loadedObject.path, new Dictionary<string, LoadedObject>());
            AddLoadedObject(loadedObject);
        }

        private static LoadedObject GetLoadedObject(string path, string name, Type type)
        {
            Dictionary<string, LoadedObject> dict;
            if (dictionaryLoaded.TryGetValue(path, out dict))
            {
                if (dict.ContainsKey(name + "" + type))
                {
                    return dict[name + "" + type];
                }
            }

            return null;
        }

        /// <summary>
        /// Raw downloads are stored under the fixed key "W" of their path.
        /// </summary>
        private static LoadedObject GetLoadedObject(string path)
        {
            Dictionary<string, LoadedObject> dict;
            if (dictionaryLoaded.TryGetValue(path, out dict))
            {
                if (dict.ContainsKey("W"))
                {
                    return dict["W"];
                }
            }

            return null;
        }
    }
}
