/*
 * Spawns an aura prefab that follows a guide movie clip, and keeps a static list of all live auras
 * so they can be shown, hidden or destroyed together. AuraDisplay adds each aura it creates to the
 * list. When an AuraLocationSync is destroyed, it removes itself from the list and also destroys
 * its GameObject, so destroying the component tears down the whole aura.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Presentations;
using pumpkin.display;
using pumpkin.swf;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Battles.Views {
    public class AuraDisplay {

        // AURAオブジェクトのリスト
        internal static readonly List<AuraLocationSync> allAuras = new List<AuraLocationSync>();

        public static bool Visible
        {
            set {
                if (allAuras == null)
                {
                    return;
                }
                allAuras.ForEach (aura => aura.gameObject.SetActive(value));
            }
        }
        
        /// <summary>
        /// Unity destroys objects at the end of the frame, so the list is cleared here first, and
        /// each OnDestroy later finds its entry already gone.
        /// </summary>
        public static void DestroyAll()
        {
            if (allAuras == null) { return; }
            allAuras.ForEach(UnityEngine.Object.Destroy);
            allAuras.Clear();
        }

        pumpkin.display.DisplayObject target;
        AuraLocationSync Aura;
        bool IsMini;

        public AuraDisplay(pumpkin.display.MovieClip guide, bool isMini) {
            target = guide;
            IsMini = isMini;
        }

        public bool IsShow { get; private set; }

        public void Show() {
            // Mini guides get the small aura prefab and all others the medium one. If loading
            // yields null, nothing is added to the list and IsShow keeps its previous value.
            var type = IsMini ? BattleEmbededResource.CH_REVERSID_DNG_S_AURA_PREFAB : BattleEmbededResource.CH_REVERSID_DNG_M_AURA_PREFAB;
            var go = BattleEmbededResourceLoader.Instantiate<GameObject>(type);
            if (go != null) {
                Aura = go.AddComponent<AuraLocationSync>();
                Aura.Target = target;
                Aura.Offset = Vector2.zero;

                allAuras.Add(Aura);

                IsShow = true;
            }
        } 

        public void Hide () {
            IsShow = false;
            if (Aura != null) {
                if (allAuras.Contains(Aura)) {
                    allAuras.Remove(Aura);
                }
                // Destroying the component triggers its OnDestroy, which also destroys the
                // GameObject.
                UnityEngine.Object.Destroy(Aura);
            }
            Aura = null;
        }
    }

    public class AuraLocationSync : SyncLocation3D {

        void Awake() {
            // This runs during AddComponent, before Target is set. Only prefabs with exactly two
            // children get RotZ2, added to the second child.
            if (transform.childCount == 2) {
                var child = gameObject.transform.GetChild(1).gameObject;
                var rot2 = child.AddComponent<RotZ2>();
                rot2.Val = -0.2f;
            }
        }

        void OnDestroy() {
            if (AuraDisplay.allAuras.Contains(this)) {
                AuraDisplay.allAuras.Remove(this);
            }
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
