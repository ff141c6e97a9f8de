/*
 * Loads one shared penetrate particle effect and then turns its ripple into a directed shockwave.
 * All state sits in static fields, so only one effect exists at a time. Create must finish before
 * ChangeToShockWave can do anything. Create waits on the asset bundle request, instantiates the
 * prefab, caches its ripple and shockwave children, and attaches it to the overlay particle camera
 * for the given display object. ChangeToShockWave returns a routine that runs three steps in
 * order: it removes the ripple, shows and aims the shockwave and plays a sound; it waits; then it
 * calls Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public static class PenetrateEffect
    {
        static GameObject effect;
        static GameObject ripple;
        static GameObject shockwave;

        static ParticleSystem shockwave_internal1;
        static ParticleSystem shockwave_internal2;

        static bool directionToEnemy;

        /// <summary>
        /// Only the root object is destroyed, which takes its children with it. Every cached
        /// reference is then nulled, so a later ChangeToShockWave sees no effect and returns an
        /// empty routine.
        /// </summary>
        public static void Destroy()
        {
            if (effect != null)
            {
                Object.Destroy(effect);
            }

            effect = null;
            ripple = null;
            shockwave = null;

            shockwave_internal1 = null;
            shockwave_internal2 = null;
        }

        public static IEnumerator Create(pumpkin.display.DisplayObject disp, bool toEnemy)
        {
            // Stored for ChangeToShockWave, which reads it later to pick the shockwave's angle.
            directionToEnemy = toEnemy;

            AssetBundleLoadAssetOperation request = AssetBundleUtils.LoadBattleParticle("PEN_EFFECT", true);

            while (request.keepWaiting)
            {
                yield return null;
            }

            GameObject effectGo = request.GetAsset<GameObject>();

            // If the asset is missing, effect stays null, so ChangeToShockWave becomes a no-op.
            if (effectGo == null)
            {
                yield break;
            }
            
            effect = Object.Instantiate(effectGo);

            ripple = effect.transform.Find("NumberFX_Ripple").gameObject;
            shockwave = effect.transform.Find("ShockWave").gameObject;

            shockwave_internal1 = shockwave.transform.Find("ShockWave").GetComponent<ParticleSystem>();
            shockwave_internal2 = shockwave.transform.Find("ShockWave").transform.Find("Trail").GetComponent<ParticleSystem>();

            OverlayParticlesCamera.AddGameObject(effect, disp);
        }

        public static IEnumerator ChangeToShockWave()
        {
            // This happens before Create has finished, when the asset failed to load, or after
            // Destroy.
            if (effect == null)
            {
                return Routine2.Empty();
            }

            return Routine2.Then(
                0.25f,
                Routine2.Func(() =>
                {
                    Object.Destroy(ripple);
                    ripple = null;

                    shockwave.SetActive(true);

                    SyncLocation3D syncedLoc = effect.GetComponent<SyncLocation3D>();

                    Object.Destroy(syncedLoc);

                    Vector3 shockWavePos = shockwave.transform.position;
                    shockWavePos.y = 0;
                    shockwave.transform.position = shockWavePos;
                    
                    // Start rotation is in radians and rot2 is the same angle in degrees plus 90.
                    // Toward the enemy: rot1 = -π/2, so rot2 = -90 + 90 = 0 and the z euler angle
                    // is 0. Otherwise: rot1 = π/2, so rot2 = 90 + 90 = 180 and the z euler angle
                    // is -180.
                    float rot1 = directionToEnemy ? -Mathf.PI / 2 : Mathf.PI / 2;
                    float rot2 = rot1 / Mathf.PI * 180 + 90;

                    shockwave.transform.localEulerAngles = new Vector3(0, 0, -rot2);

                    ParticleSystem.MainModule m1 = shockwave_internal1.main;
                    ParticleSystem.MainModule m2 = shockwave_internal2.main;

                    m1.startRotation = rot1;
                    m2.startRotation = rot1;

                    AudioManager.PlayAudioEvent("sfx_btl040");
                }),
                Routine2.Wait(2f),
                Routine2.Func(Destroy)
            );
        }
    }
}
