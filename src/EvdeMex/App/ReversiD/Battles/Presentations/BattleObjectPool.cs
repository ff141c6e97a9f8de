/*
 * Builds every pool of reusable battle objects in one step and tears them all down together.
 * Initialize returns a routine whose body creates each pool and, as its last step, sets
 * IsInitialized; Destroy returns at once while that flag is false and clears it after destroying
 * every pool. Each pool is given a size, a label, a factory that builds an object from an index,
 * two callbacks that mostly hide or reset the object, and a callback that destroys it. The
 * embedded resource loader must be ready before the routine runs, since the fireball factory
 * clones from it.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// バトルのオブジェクトプール
    /// The objects a battle shows again and again (pieces, cells, characters, numbers, marks,
    /// particles), made once and taken from and returned to their pool.
    /// </summary>
    public static class BattleObjectPool
    {
        /// <summary>
        /// Guards Destroy: it is true only after the body in Initialize has run to its end, so a
        /// Destroy before that leaves the still-null pool properties alone.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        public static ObjectPool<GamePiece> PiecePool { get; private set; }
        public static ObjectPool<GameBoardCellView> CellPool { get; private set; }
        public static ObjectPool<GameChara> CharaPool { get; private set; }
        public static ObjectPool<ATKDisplay> ATKDispPool { get; private set; }
        public static ObjectPool<ChargeView> ChargeViewPool { get; private set; }
        public static ObjectPool<ConfusionParticle> ConfusionPool { get; private set; }
        public static ObjectPool<ConfusionParticle> ConfusionMiniPool { get; private set; }
        public static ObjectPool<CurseDisplay> CurseMiniPool { get; private set; }
        public static ObjectPool<DeadlyPoison> DeadlyPoisonPools { get; private set; }
        public static ObjectPool<GameObject> DeadlyUpdatePool { get; private set; }
        public static ObjectPool<GameObject> DmgPool { get; private set; }
        public static ObjectPool<GameObject> StarPool { get; private set; }
        public static ObjectPool<GameObject> HPHealPool { get; private set; }
        public static ObjectPool<GameObject> HPPoisonPool { get; private set; }
        public static ObjectPool<FireBall> FBPool { get; private set; }
        public static ObjectPool<GameObject> WaveDispWinPool { get; private set; }
        public static ObjectPool<GameObject> WaveDispLosePool { get; private set; }
        public static ObjectPool<GameObject> WaveDispGameOverPool { get; private set; }
        public static ObjectPool<GameObject> WaveDispStageClearPool { get; private set; }
        public static ObjectPool<GameObject> WaveDispExtraBattlePool { get; private set; }
        public static ObjectPool<GameObject> WaveDispFinalBattlePool { get; private set; }

        /// <summary>
        /// Creates an empty GameObject with the given name; pools name their objects with their
        /// label and the index, so DmgPool with index 3 gives "DmgPool3".
        /// </summary>
        private static GameObject NewObject(string name)
        {
            return new GameObject(name);
        }

        /// <summary>
        /// A pool of bare GameObjects, four unless a size is given; both callbacks only deactivate
        /// the object, and the destroyer removes it with Object.Destroy.
        /// </summary>
        private static ObjectPool<GameObject> ObjectPoolOf(string label, int size = 4)
        {
            return new ObjectPool<GameObject>(size, label, i => NewObject(label + i),
                go => go.SetActive(false), go => go.SetActive(false), go => Object.Destroy(go));
        }

        /// <summary>
        /// A pool of the wave banners; each plays its clip on an Animator (WaveDisplay times it).
        /// </summary>
        private static ObjectPool<GameObject> WaveDisplayPoolOf(string label)
        {
            // Banner pools hold one object each, and an Animator is added at creation so the
            // banner's clip can be played on it.
            return new ObjectPool<GameObject>(1, label, i =>
                {
                    var go = NewObject(label + i);
                    go.AddComponent<Animator>();
                    return go;
                },
                go => go.SetActive(false), go => go.SetActive(false), go => Object.Destroy(go));
        }

        /// <summary>
        /// Makes the pools; waves is the number of waves of the battle, withWaveDisplays whether
        /// the wave banners of a quest are needed.
        /// </summary>
        public static IEnumerator Initialize(int waves, bool withWaveDisplays)
        {
            return Routine2.Func(() =>
            {
                // Pieces and cells are built by GameBoardFactory, get their own Reset as the first
                // callback, and pass null as the second.
                PiecePool = new ObjectPool<GamePiece>(64, "PiecePool", i => GameBoardFactory.CreateGamePiece("piece" + i),
                    p => p.Reset(), null, p => Object.Destroy(p.gameObject));
                CellPool = new ObjectPool<GameBoardCellView>(64, "CellPool", i => GameBoardFactory.CreateEmptyCellView("cell" + i),
                    c => c.Reset(), null, c => Object.Destroy(c.gameObject));
                CharaPool = new ObjectPool<GameChara>(8, "CharaPool", i => GameBoardFactory.CreateChara("chara" + i),
                    c => c.gameObject.SetActive(false), null, c => Object.Destroy(c.gameObject));
                // ATKDisplay and ChargeView are plain objects made with new; ChargeView passes no
                // destroyer, so its pool's Destroy has no teardown callback for it.
                ATKDispPool = new ObjectPool<ATKDisplay>(8, "ATKDispPool", i => new ATKDisplay(),
                    d => d.Reset(), null, d => d.Destroy());
                ChargeViewPool = new ObjectPool<ChargeView>(8, "ChargeViewPool", i => new ChargeView(),
                    v => v.HideValue_Immediately(), null, null);
                // Each confusion entry pairs two objects made with the same index, "confusion0"
                // with "confusionTransition0", and both are switched together through the entry's
                // SetActive and Destroy.
                ConfusionPool = new ObjectPool<ConfusionParticle>(4, "ConfusionPool", i => new ConfusionParticle { confusion = NewObject("confusion" + i), transition = NewObject("confusionTransition" + i) },
                    c => c.SetActive(false), null, c => c.Destroy());
                ConfusionMiniPool = new ObjectPool<ConfusionParticle>(4, "ConfusionMiniPool", i => new ConfusionParticle { confusion = NewObject("confusionMini" + i), transition = NewObject("confusionMiniTransition" + i) },
                    c => c.SetActive(false), null, c => c.Destroy());
                // CurseMiniPool passes null for all three callbacks, so nothing is hidden, reset
                // or destroyed per object through the pool.
                CurseMiniPool = new ObjectPool<CurseDisplay>(4, "CurseMiniPool", i => new CurseDisplay(NewObject("curseMini" + i), true),
                    null, null, null);
                DeadlyPoisonPools = new ObjectPool<DeadlyPoison>(4, "DeadlyPoisonPool", i => NewObject("deadlyPoison" + i).AddComponent<DeadlyPoison>(),
                    p => p.gameObject.SetActive(false), null, p => Object.Destroy(p.gameObject));
                DeadlyUpdatePool = ObjectPoolOf("DeadlyUpdatePool");
                DmgPool = ObjectPoolOf("DmgPool", 8);
                StarPool = ObjectPoolOf("StarPool", 8);
                HPHealPool = ObjectPoolOf("HPHealPool");
                HPPoisonPool = ObjectPoolOf("HPPoisonPool");
                // Each fireball is a clone of the embedded FireBall prefab, so
                // BattleEmbededResourceLoader must already hold it when this runs.
                FBPool = new ObjectPool<FireBall>(8, "FBPool", i => BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.FireBall).GetComponent<FireBall>(),
                    f => f.gameObject.SetActive(false), null, f => Object.Destroy(f.gameObject));
                WaveDispWinPool = WaveDisplayPoolOf("WaveDispWinPool");
                WaveDispLosePool = WaveDisplayPoolOf("WaveDispLosePool");
                WaveDispGameOverPool = WaveDisplayPoolOf("WaveDispGameOverPool");
                WaveDispStageClearPool = WaveDisplayPoolOf("WaveDispStageClearPool");
                WaveDispExtraBattlePool = WaveDisplayPoolOf("WaveDispExtraBattlePool");
                WaveDispFinalBattlePool = WaveDisplayPoolOf("WaveDispFinalBattlePool");
                // Set only after every pool exists, so a Destroy never meets a half-built set.
                IsInitialized = true;
            });
        }

        /// <summary>
        /// Destroys each pool in turn; the properties still point at the destroyed pools until
        /// Initialize runs again.
        /// </summary>
        public static void Destroy()
        {
            if (!IsInitialized)
            {
                return;
            }
            PiecePool.Destroy();
            CellPool.Destroy();
            CharaPool.Destroy();
            ATKDispPool.Destroy();
            ChargeViewPool.Destroy();
            ConfusionPool.Destroy();
            ConfusionMiniPool.Destroy();
            CurseMiniPool.Destroy();
            DeadlyPoisonPools.Destroy();
            DeadlyUpdatePool.Destroy();
            DmgPool.Destroy();
            StarPool.Destroy();
            HPHealPool.Destroy();
            HPPoisonPool.Destroy();
            FBPool.Destroy();
            WaveDispWinPool.Destroy();
            WaveDispLosePool.Destroy();
            WaveDispGameOverPool.Destroy();
            WaveDispStageClearPool.Destroy();
            WaveDispExtraBattlePool.Destroy();
            WaveDispFinalBattlePool.Destroy();
            // Cleared so that a second Destroy returns early instead of destroying the same pools
            // twice.
            IsInitialized = false;
        }
    }
}
