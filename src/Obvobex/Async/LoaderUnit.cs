/*
 * Polls one LoadedObject each frame. It mirrors the path and name into inspector fields, then
 * destroys its own GameObject once IsLoaded reports completion. IsLoaded moves through stages: it
 * fetches the shared WWW when none is set, reports progress while downloading, and finishes the
 * object on error. For bundle loads it starts a single LoadAsync with the requested priority and
 * waits for it; raw downloads complete with no asset.
 */
using UnityEngine;
using System;

namespace Obvobex.Async
{
    public class LoaderUnit : MonoBehaviour
    {
        public int requestPriority;

        public string testPath;

        public string testName;

        public LoadedObject loadedObject;

        public Loader.AsyncProgressDelegate progressMethod;

        protected AssetBundleRequest request;

        public bool asynchronousLoading = true;

        public LoaderUnit()
        {
        }

        /// <summary>
        /// Verifica se o asset terminou de carregar, avisando o progresso enquanto carrega.
        /// </summary>
        protected bool IsLoaded
        {
            get
            {
                // A missing object counts as loaded, so the unit destroys itself instead of
                // polling forever.
                if (loadedObject == null)
                {
                    Debug.Log("O 'loadedObject' do LoaderUnit está nulo.");
                    return true;
                }

                // The WWW was opened elsewhere. The stored wwwProgress is reported, the WWW is
                // fetched from Loader by path, and the check is retried next frame.
                if (loadedObject.www == null)
                {
                    if (progressMethod != null)
                    {
                        progressMethod(loadedObject.wwwProgress);
                    }
                    loadedObject.TryToRestoreWWW();
                    return false;
                }

                if (!loadedObject.www.isDone)
                {
                    if (progressMethod != null)
                    {
                        progressMethod(loadedObject.www.progress);
                    }
                    return false;
                }

                // Raw downloads do not need a bundle, so a missing bundle is treated as a failure
                // only for asynchronous loads.
                if (!string.IsNullOrEmpty(loadedObject.www.error) ||
                    (asynchronousLoading && loadedObject.www.assetBundle == null))
                {
                    Debug.Log("Erro ao carregar: " + loadedObject.www.error +
                        " URL: " + loadedObject.www.url);
                    // If a request was already started, its asset is handed on; otherwise waiters
                    // are notified with no asset.
                    if (asynchronousLoading && request != null)
                    {
                        loadedObject.Done(request.asset);
                    }
                    else
                    {
                        loadedObject.CompleteLoad();
                    }
                    return true;
                }

                if (asynchronousLoading)
                {
                    // The request is created once; later frames only poll it.
                    if (request == null)
                    {
                        try
                        {
                            request = loadedObject.www.assetBundle.LoadAsync(
                                loadedObject.GetObjectName(), loadedObject.objectType);
                            request.priority = requestPriority;
                        }
                        catch (Exception exception)
                        {
                            Debug.Log(exception);
                            loadedObject.CompleteLoad();
                            return true;
                        }
                    }

                    if (!request.isDone)
                    {
                        return false;
                    }
                    // Done stores the asset, records the loading time, notifies all waiters and
                    // clears them.
                    loadedObject.Done(request.asset);
                }
                else
                {
                    loadedObject.CompleteLoad();
                }
                return true;
            }
        }

        private void Update()
        {
            if (loadedObject != null)
            {
                testPath = loadedObject.path;
                testName = loadedObject.GetObjectName();
            }
            if (IsLoaded)
            {
                // Only this polling object is destroyed; the LoadedObject stays cached in Loader.
                Destroy(gameObject);
            }
        }
    }
}
