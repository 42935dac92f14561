using UnityEngine;
using System;
using System.Collections.Generic;

namespace Obvobex.Async
{
    /// <summary>
    /// One load request: the WWW for its path, the asset once it is loaded, the callbacks waiting
    /// for it and the clones made from it. An objectName of "W" marks a plain WWW load that has no
    /// bundle asset.
    /// </summary>
    public class LoadedObject
    {
        public bool done;

        protected Type _objectType;

        protected string _path;

        protected string objectName;

        protected UnityEngine.Object asset;

        private float _loadedTime;

        private float _loadingTime;

        protected WWW _www;

        public float wwwProgress;

        public List<Loader.AsyncLoaderDelegate> waiter =
            new List<Loader.AsyncLoaderDelegate>();

        protected Loader.AsyncLoaderDelegate _addWWW;

        protected List<UnityEngine.Object> instances = new List<UnityEngine.Object>();

        /// <summary>
        /// Inicia um objeto assíncrono.
        /// </summary>
        /// <param name='path'>
        /// Caminho da WWW.
        /// </param>
        /// <param name='objectName'>
        /// Nome do objeto procurado.
        /// </param>
        /// <param name='objectType'>
        /// Tipo do objeto procurado.
        /// </param>
        /// <param name='waiter'>
        /// Delegate que será avisado após o asset ser carregado.
        /// </param>
        /// <param name='addWWW'>
        /// Método que será usado para guardar a WWW no dictionary para futuros uso.
        /// </param>
        public LoadedObject(string path, string objectName,
            Type objectType,
            Loader.AsyncLoaderDelegate waiter,
            Loader.AsyncLoaderDelegate addWWW)
        {
            // Only the constructors that receive addWWW start a WWW and register it through
            // addWWW. The others leave www null until TryToRestoreWWW pulls it from the Loader
            // cache.
            www = null;
            this.path = path;
            this.objectName = objectName;
            this.objectType = objectType;
            this.waiter.Add(waiter);
            // Start time of the request. Done and CompleteLoad subtract it to get loadingTime.
            loadedTime = Time.realtimeSinceStartup;
            www = new WWW(path);
            _addWWW = addWWW;
            _addWWW(this);
        }

        /// <summary>
        /// Inicia um objeto assíncrono.
        /// </summary>
        /// <param name='path'>
        /// Caminho da WWW.
        /// </param>
        public LoadedObject(string path, string objectName,
            Type objectType,
            Loader.AsyncLoaderDelegate waiter)
        {
            this.path = path;
            this.objectName = objectName;
            this.objectType = objectType;
            this.waiter.Add(waiter);
            loadedTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Inicia um objeto assíncrono.
        /// </summary>
        /// <param name='path'>
        /// Caminho da WWW.
        /// </param>
        public LoadedObject(string path, Loader.AsyncLoaderDelegate waiter,
            Loader.AsyncLoaderDelegate addWWW)
        {
            // "W" is the key Loader.GetLoadedObject(path) looks for. UnloadAsset and Instantiate
            // ignore objects with this name.
            objectName = "W";
            www = null;
            this.path = path;
            this.waiter.Add(waiter);
            loadedTime = Time.realtimeSinceStartup;
            www = new WWW(path);
            _addWWW = addWWW;
            _addWWW(this);
        }

        /// <summary>
        /// Inicia um objeto assíncrono.
        /// </summary>
        /// <param name='path'>
        /// Caminho da WWW.
        /// </param>
        public LoadedObject(string path, Loader.AsyncLoaderDelegate waiter)
        {
            objectName = "W";
            this.path = path;
            this.waiter.Add(waiter);
            loadedTime = Time.realtimeSinceStartup;
        }

        public Type objectType
        {
            get
            {
                return _objectType;
            }
            protected set
            {
                _objectType = value;
            }
        }

        public float loadedTime
        {
            get
            {
                return _loadedTime;
            }
            protected set
            {
                _loadedTime = value;
            }
        }

        public float loadingTime
        {
            get
            {
                return _loadingTime;
            }
            protected set
            {
                _loadingTime = value;
            }
        }

        public string path
        {
            get {return _path;}
            private set {_path = value;}
        }

        public WWW www
        {
            get {return _www;}
            private set {_www = value;}
        }

        /// <summary>
        /// Adiciona um waiter para ser chamado depois que um asset ser carregado.
        /// </summary>
        /// <param name='callback'>
        /// Avisa quando o asset foi carregado.
        /// </param>
        public void AddWaiter(Loader.AsyncLoaderDelegate callback)
        {
            waiter.Add(callback);
        }

        /// <summary>
        /// Use antes de deletar a memória alocada pela www.
        /// </summary>
        /// <param name='unloadAll'>
        /// Usado para descarregar o asset do multbundle ou não.
        /// Use 'false' para não descarregar, mantendo, assim, o asset na memória.
        /// Use 'true' para descarregar, e diminuir o consumo de memória.
        /// </param>
        public void UnloadAsset(bool unloadAll)
        {
            if (string.IsNullOrEmpty(objectName) || objectName == "W")
            {
                return;
            }
            // Only a finished WWW without an error has an assetBundle to unload.
            if (www != null && www.isDone &&
                string.IsNullOrEmpty(www.error))
            {
                www.assetBundle.Unload(unloadAll);
            }
        }

        /// <summary>
        /// Tenta refazer a conexão com a WWW. É preciso chamar esse método
        /// caso 'loadedObject.www == null' seja verdadeiro e ' loadedObject.isDone'
        /// seja falso, para poder refazer a conexão.
        /// </summary>
        public void TryToRestoreWWW()
        {
            // Takes the WWW that another request for the same path registered. It stays null while
            // none is cached, so the caller must retry later.
            www = Loader.GetWWW(path);
        }

        public string GetObjectName()
        {
            return objectName;
        }

        /// <summary>
        /// Stores the asset, then calls each waiter once and clears the list. A waiter added
        /// afterwards is not called here. Null entries are skipped.
        /// </summary>
        public void Done(UnityEngine.Object obj)
        {
            asset = obj;
            loadingTime = Time.realtimeSinceStartup - loadedTime;
            done = true;
            foreach (Loader.AsyncLoaderDelegate del in waiter)
            {
                if (del != null)
                {
                    del(this);
                }
            }
            waiter.Clear();
        }

        /// <summary>
        /// Same notification as Done, but the asset is left as it was, so it is null for WWW loads
        /// and failed loads.
        /// </summary>
        internal void CompleteLoad()
        {
            loadingTime = Time.realtimeSinceStartup - loadedTime;
            done = true;
            foreach (Loader.AsyncLoaderDelegate del in waiter)
            {
                if (del != null)
                {
                    del(this);
                }
            }
            waiter.Clear();
        }

        /// <summary>
        /// Returns null until an asset is set, and always for "W" loads. Every clone is tracked for
        /// GetListOfIstancies.
        /// </summary>
        public UnityEngine.Object Instantiate()
        {
            if (asset == null || string.IsNullOrEmpty(objectName) || objectName == "W")
            {
                return null;
            }
            UnityEngine.Object obj = UnityEngine.Object.Instantiate(asset);
            instances.Add(obj);
            return obj;
        }

        public UnityEngine.Object GetAsset()
        {
            return asset;
        }

        /// <summary>
        /// Unity objects that were destroyed compare equal to null and are pruned here. i-- and
        /// count-- keep the index on the element that shifts into the removed slot.
        /// </summary>
        public List<UnityEngine.Object> GetListOfIstancies()
        {
            List<UnityEngine.Object> listOfObject = new List<UnityEngine.Object>();
            int count = instances.Count;
            for (int i = 0; i < count; i++)
            {
                if (instances[i] != null)
                {
                    listOfObject.Add(instances[i]);
                    continue;
                }
                instances.RemoveAt(i--);
                count--;
            }
            return listOfObject;
        }
    }
}
