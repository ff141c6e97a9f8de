/*
 * Downloads images from URLs into Materials and caches them by URL in a singleton that persists
 * across scenes. GetImage returns a cached material at once; for an unknown URL it starts the Load
 * coroutine and returns null. The caller gets the result through ImageStoreEvent, which carries
 * either the material or the error text. Load puts a null placeholder in the cache before
 * downloading, so repeat requests for the same URL return null without a second download. A failed
 * load removes the placeholder so a later request tries again. ClearAll destroys every cached
 * material and stops pending loads.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Services
{

    /// <summary>
    /// One constructor is for success and one for failure; the property the other would set stays
    /// null.
    /// </summary>
    public class ImageStoreEventArgs : EventArgs {
        public ImageStoreEventArgs(string url,Material material) {
            this.Url = url;
            this.Mat = material;
        }
        public ImageStoreEventArgs(string url,string error) {
            this.Url = url;
            this.Error = error;
        }

        public string Url{get;private set;}
        public Material Mat{get;private set;}
        public string Error{get;private set;}
    }

    public class ImageStore : MonoBehaviour {
    
        private static ImageStore mInstance = null;
        public event EventHandler<ImageStoreEventArgs> ImageStoreEvent = (sender,args) => {};
        /// <summary>
        /// Static, and set when the app quits or the live instance is destroyed; ClearAll returns
        /// early once it is set.
        /// </summary>
        private static bool mIsQuit = false;
        private const int MAX_CACHE_COUNT = 50;
        private Dictionary<string,Material> mMaterials = null;

        public static ImageStore Instance
        {
            get {
                return mInstance;
            }
        }

        private void Awake() {
            if(mInstance != null) {
                UnityEngine.Object.Destroy(gameObject);
                return;

            }else {
                DontDestroyOnLoad(gameObject);
                mInstance = this;
                mMaterials = new Dictionary<string,Material>();
            }
        }

        private void OnApplicationQuit() {
            mIsQuit = true;
        }

        private void OnDestroy() {
            if(mInstance == this) {
                // Only the live instance sets the flag, so a duplicate destroyed in Awake leaves
                // it alone.
                mIsQuit = true;
            }
        }
    
        public Material GetImage(string url) {

            if(url == null) {
                return null;
            }

            // While a download is running, the entry holds null, so the caller gets null here too.
            if(mMaterials.ContainsKey(url)) {
                return mMaterials[url];
            }

            Debug.Log("GetImage Load:" + url);

            if (String.IsNullOrEmpty(url)) {
               return null;
            }

            // Unity runs the coroutine up to its first yield before StartCoroutine returns, so the
            // placeholder entry is already counted in the check below.
            StartCoroutine("Load",url);

            if(mMaterials.Count > MAX_CACHE_COUNT) {
                
                // Once there are more than 50 entries, one entry (whichever the dictionary
                // enumerates first) is destroyed and removed per request, keeping the count near
                // 51.
                var key = mMaterials.First();
                UnityEngine.Object.Destroy( mMaterials[key.Key] );
                mMaterials.Remove(key.Key);
            }

            // The caller has to wait for ImageStoreEvent to get the material for a new URL.
            return null;
        }

        public void ClearAll() {
            try
            {
                if(mIsQuit) {
                    return;
                }
            
                mMaterials.Values.ToList().ForEach(mat =>{
                    UnityEngine.Object.Destroy(mat);
                });
            
                mMaterials.Clear();
                // Stopping coroutines keeps pending downloads from adding entries after the clear.
                StopAllCoroutines();

            }catch(System.Exception) {
            }
        }

        public void Dump() {
            foreach(string key in mMaterials.Keys) {
            }
        }

        private IEnumerator Load(string url) {

            using(var  www = new WWW(url)) {

                mMaterials.Add(url,null);
                yield return www;

                ImageStoreEventArgs args = null;

                if(www.error != null) {
                    args = new ImageStoreEventArgs(url,www.error);
                    mMaterials.Remove(url);
                }else {

                    // The 4x4 size is a placeholder; LoadImageIntoTexture replaces both size and
                    // pixels with the downloaded image.
                    var texture = new Texture2D(4,4,TextureFormat.RGBA4444, false);
                    www.LoadImageIntoTexture(texture);
                    var mat = new Material(pumpkin.swf.TextureManager.baseBitmapShader);
                    mat.name = url;
                    mat.mainTexture = texture;
                    // The indexer overwrites the null placeholder, which Add would reject because
                    // the key already exists.
                    mMaterials[url] = mat;
                    args = new ImageStoreEventArgs(url,mat);
                }

                // Raised for both outcomes, so handlers check Error or Mat.
                ImageStoreEvent.Invoke(this,args);
            }
        }
    }
}
