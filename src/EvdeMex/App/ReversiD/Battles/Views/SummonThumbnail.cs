/*
 * Presents a summoned piece as a MeshRenderer added to the given GameObject. The three-argument
 * Initialize and Sync do nothing, and IsHidden is always false. The Tribe overload of Initialize
 * sets up materials and fades the piece in: during the tween it renders from a per-instance copy
 * of the material, and when the tween completes it switches back to the material kept as shared.
 * SetTexture switches between that material and a static question material that all instances
 * share, choosing by texture name alone. Hide and Back toggle the renderer, and Destroy removes
 * the GameObject.
 */
using System.Collections;
using pumpkin.geom;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;


namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class SummonThumbnail : IGamePieceThumbnail
    {
        public SummonThumbnail      (GameObject go)
        {
            gameObject = go;
            renderer = gameObject.AddComponent<MeshRenderer>();
        }

        public GameObject gameObject { get; private set; }
        private MeshRenderer renderer;

        public bool IsHidden
        {
            get { return false; }
        }
        public void Reset ()
        {
            Hide();
        }
        public void SetParent           (Transform t)
        {
            gameObject.transform.parent = t;
        }

        public void Initialize          (string assetId, string charaUqId, bool isPlayersPiece)
        {
            return;
        }

        /// <summary>
        /// Resolved once, when the class is initialised. Unity's Shader.Find returns null when the
        /// shader is not included in the build.
        /// </summary>
        private static Shader           dummyMaterialShader                         = Shader.Find("Custom/Unlit_Trans_Both");

        

        /// <summary>
        /// Static, so it is built from the first instance's material and then reused, texture
        /// included, by every later instance.
        /// </summary>
        static Material                 _question;
        Material                        _mat;
        /// <summary>
        /// _currentSharedMaterial is what the renderer shows at rest. _currentTempMaterial is a
        /// per-instance copy whose _Transparent value the fade changes.
        /// </summary>
        Material                        _currentSharedMaterial;
        Material                        _currentTempMaterial;
        public void                     Initialize                                  (string assetId, Tribe tribe, Material mat)
        {
            _mat = mat;
            // A null material falls back to a new material on the dummy shader.
            if (_mat == null)
            {
                _mat = new Material(dummyMaterialShader);
            }

            if (_question == null)
            {
                _question = new Material(_mat);
                // The loaded question texture is instantiated, so the static material holds its
                // own copy rather than the loaded asset.
                _question.mainTexture = Object.Instantiate(BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.question));
            }
            _currentSharedMaterial = _mat;
            // Fading a copy keeps the _Transparent changes off _mat itself.
            _currentTempMaterial = GameObject.Instantiate(_mat);
            renderer.sharedMaterial = _currentTempMaterial;
            renderer.sharedMaterial.SetFloat("_Transparent", 0f);
            
            ActivateRenderer();

            // Fixed local offset of 0.12 on y and a uniform scale of 2. The parent argument is
            // null, so the current parent is kept.
            SetTransform(new Vector3(0f, 0.12f, 0f), Quaternion.identity, new Vector3(2f, 2f, 2f), null);
            gameObject.layer = 14;

            Tween.Create(0f, 1f, 0.8f, 0f, Easing.easeInOutExpo)
                .OnUpdate((v)=>
                    {
                        // Each tick puts the temp material back in case SetTexture switched the
                        // renderer to the shared one mid-fade. It also re-enables the renderer in
                        // case Hide or Back turned it off.
                        if (renderer.sharedMaterial != _currentTempMaterial)
                        {
                            renderer.sharedMaterial = _currentTempMaterial;
                        }
                        ActivateRenderer();
                        _currentTempMaterial.SetFloat("_Transparent", v);
                    }
                )
                .OnComplete
                (()=>
                {
                    // After the fade the renderer returns to the shared material, whose
                    // _Transparent this tween never set.
                    renderer.sharedMaterial = _currentSharedMaterial;
                })
                .Play();
        }
        public void Sync(bool isInit)
        {
            return;
        }

        public void Hide()
        {
            DeActivateRenderer();
        }



        /// <summary>
        /// Hides at once; the renderer comes back only when the returned routine runs and 0.3
        /// seconds pass. mode is not read.
        /// </summary>
        public IEnumerator Back(SubstanceMode mode)
        {
            DeActivateRenderer();
            return
                Routine2.Then(.3f,
                Routine2.Func(ActivateRenderer)
                );
        }

        void DeActivateRenderer()
        {
            renderer.enabled = false;
        }

        void ActivateRenderer()
        {
            renderer.enabled = true;
        }

        public void SetTexture(Texture2D tex, Tribe tribe)
        {
            // The texture is read only for its name. Only a texture named exactly "question"
            // selects the static question material; any other name selects _mat.
            var isForQuestion = tex.name == "question";
            _currentSharedMaterial =  isForQuestion ? _question : _mat;
            // A fresh temp copy is made for later fades, while the renderer shows the shared
            // material directly.
            _currentTempMaterial = Object.Instantiate(_currentSharedMaterial);
            renderer.sharedMaterial = _currentSharedMaterial;
        }

        public void SetTransform        (Vector3 localPosition, Quaternion localRotation, Vector3 localScale, Transform parent)
        {
            gameObject.transform.localPosition = localPosition;
            gameObject.transform.localRotation = localRotation;
            gameObject.transform.localScale = localScale;
            if (parent != null)
            {
                gameObject.transform.parent = parent;
            }
        }

        /// <summary>
        /// After this, any call that uses gameObject or renderer fails on null.
        /// </summary>
        public void Destroy()
        {
            Object.Destroy(gameObject);
            gameObject = null;
            renderer = null;
        }
    }
}
