/*
 * Spawns short-lived "increase" or "decrease" particle effects over the player's or the enemy's
 * side of the battle screen. Initialize works out, once, a world-space scale that spans the full
 * screen width and one anchor position for each side, taken from that side's guide range. All the
 * Create overloads read these cached values, so Initialize must run first; until then the last
 * Create returns without spawning anything. CreateQuarter shrinks the effect to a quarter of that
 * width and moves it horizontally to a display object's x, and every spawned effect is given a
 * two-second LifeTime.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Presentations;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public static class BattleUIParticle
    {
        /// <summary>
        /// Stops Initialize from running its work twice, and stops the spawning Create from running
        /// before the cached values exist.
        /// </summary>
        private static bool IsInitialize = false;
        private static Vector3 default_scale;
        private static Vector3 position_player;
        private static Vector3 position_enemy;

        public static void Initialize()
        {
            if (IsInitialize) return;

            var center = UnityUtils.ScreenToWorld(new Vector2(0, 0), OverlayParticlesCamera.OVLParticleCam);
            // The x scale is the world distance between screen x 0 and screen x Screen.width, so
            // an effect one unit wide covers the whole screen; y and z stay 1.
            default_scale = new Vector3(UnityUtils.ScreenToWorld(new Vector2(Screen.width, 0), OverlayParticlesCamera.OVLParticleCam).x - center.x, 1, 1);

            int screenWidth = Screen.width;
            int screenHeight = Screen.height;
            float playerPosY = PlayerUI.Instance.GuideRange.y;
            float enemyPosY = EnemyUI.Instance.GuideRange.y;
            // The player anchor is centred horizontally (integer division of the width) and sits
            // halfway between the guide y and the screen height; for example, height 1000 and
            // guide y 800 give 1000 - 100 = 900.
            position_player = UnityUtils.ScreenToWorld(new Vector2(screenWidth / 2, screenHeight - (screenHeight - playerPosY) / 2), OverlayParticlesCamera.OVLParticleCam);
            // The enemy anchor sits at a quarter of the enemy guide y; for example, guide y 200
            // gives screen y 50.
            position_enemy = UnityUtils.ScreenToWorld(new Vector2(screenWidth / 2, enemyPosY / 4), OverlayParticlesCamera.OVLParticleCam);
            IsInitialize = true;
        }

        /// <summary>
        /// exp : "effect_increase"
        /// </summary>
        public static void Create(string type, PlayerType playerType)
        {
            Vector3 position = (playerType == PlayerType.PLAYER) ? position_player : position_enemy;
            Create(type, position, default_scale);
        }
        public static void CreateQuarter(string type, PlayerType playerType, DisplayObject target)
        {
            // Converts only the target's x from its parent's space to global space; the y passed
            // in is 0 and is not used.
            Vector2 effectGlobal = target.parent.localToGlobal(new Vector2(target.x, 0));
            float x = UnityUtils.ScreenToWorld(new Vector2(effectGlobal.x, 0), OverlayParticlesCamera.OVLParticleCam).x;
            Vector3 hiPos = (playerType == PlayerType.PLAYER) ? position_player : position_enemy;
            // Keeps the side anchor's height and depth, so only the horizontal position follows
            // the target.
            Vector3 powPos = new Vector3(x, hiPos.y, hiPos.z);
            Vector3 powScale = new Vector3(default_scale.x/4, 1, 1);
            Create(type, powPos, powScale);
        }
        public static void Create(string type, Vector3 pos, Vector3 scale)
        {
            if (IsInitialize == false) return;
            // Only these two type strings map to a resource; any other string becomes None, and
            // the method returns without spawning.
            var itemType = type == "effect_decrease"
                ? BattleEmbededResource.EffectDec
                : type == "effect_increase"
                    ? BattleEmbededResource.EffectInc
                    : BattleEmbededResource.None;
            if (itemType == BattleEmbededResource.None) return;

            var effect = BattleEmbededResourceLoader.Instantiate<GameObject>(itemType);

            // A failed instantiation spawns nothing and returns without an error.
            if (effect == null) return;
            effect.transform.localScale = scale;
            effect.transform.position = pos;
            var lifetime = effect.AddComponent<LifeTime>();
            lifetime.Time = 2.0f;
        }
    }
}
