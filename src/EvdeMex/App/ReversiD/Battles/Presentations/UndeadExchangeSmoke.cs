/*
 * Plays a smoke effect over a display object. Create, run as a coroutine, waits for the particle
 * prefab to load, instantiates it with a two-second LifeTime and hands it to the overlay particle
 * camera. A component on the instance eases its local X toward a target set from that camera's
 * size and destroys the object after two seconds.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Presentations;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public class UndeadExchangeSmoke : MonoBehaviour
    {
        public static IEnumerator Create(DisplayObject targetDisp)
        {
            AssetBundleLoadAssetOperation
                request = AssetBundleUtils.LoadBattleParticle("UNDEADSMOKE", true);
            // Yields one frame at a time until loading ends, so the caller must run Create with
            // StartCoroutine.
            while (request.keepWaiting)
                yield return null;
            GameObject go = Instantiate(request.GetAsset<GameObject>());
            var lifetime = go.AddComponent<LifeTime>();
            lifetime.Time = 2f;
            OverlayParticlesCamera.AddGameObject(go, targetDisp);
        }

        public float rangeX;
        public float Direction = 1f;
        public float Speed = 0.1f;

        void Start()
        {
            // The target is 20% of the overlay camera's orthographicSize; a negative Direction
            // puts it on the opposite side.
            rangeX = OverlayParticlesCamera.OVLParticleCam.orthographicSize * 0.2f;
            Destroy(this.gameObject, 2f);
        }

        void Update()
        {
            var pos = transform.localPosition;
            // Each frame covers Speed of the remaining gap: with rangeX 1, Direction 1, Speed 0.1
            // and x 0, x becomes 0.1, then 0.19.
            float dist = rangeX * Direction - pos.x;
            pos.x += dist * Speed;
            transform.localPosition = pos;
        }
    }
}
