/*
 * Holds one shared manager for battle particle effects. Short-lived effects either come from
 * BattleObjectPool pools, which scheduled coroutines refill, or are cloned from templates
 * registered per BattleBasicParticle type. Board effects tied to a skill's unique id are loaded
 * from an asset bundle or taken from the deadly-poison pool. They are then placed on a board cell
 * and tracked in ActiveBoardParticles, so they can be removed by id, by cell or all at once. Shown
 * effects start through PlayParticle, which configures a ParticleSynchronizer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Interfaces;
using System.Collections;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// ボードパーティクルの管理
    /// </summary>
    public class ParticleManager
    {
        /// <summary>
        /// Default cycle time for the PlayParticle overload without one; it is static and writable,
        /// so a change affects every later call.
        /// </summary>
        public static int PARTICLE_CYCLE_TIME = 2;

        public static ParticleManager Instance { get; private set; }


        /// <summary>
        /// 必要現時点で登録しているボード上に設置しているパーティクル
        /// </summary>
        public Dictionary<string, ParticleInfo> ActiveBoardParticles { get; private set; }

        /// <summary>
        /// 標準パーティクル
        /// </summary>
        private readonly Dictionary<BattleBasicParticle, ParticleSystem> basicParticles;

        /// <summary>
        /// The static constructor sets Instance before the class is first used, and nothing in this
        /// class clears it afterwards.
        /// </summary>
        static ParticleManager()
        {
            Instance = new ParticleManager();
        }
        private ParticleManager()
        {
            ActiveBoardParticles = new Dictionary<string, ParticleInfo>();
            basicParticles = new Dictionary<BattleBasicParticle, ParticleSystem>();
        }

        /// <summary>
        /// ActiveBoardParticles[skillUqid]が存在するかどうか確認する callType==null時
        /// </summary>
        /// <param name="skillUqId"></param>
        /// <returns></returns>
        public bool Has(string skillUqId)
        {
            return ActiveBoardParticles.ContainsKey(skillUqId);
        }

        public bool Has(BattleBasicParticle type)
        {
            return basicParticles.ContainsKey(type);
        }

        /// <summary>
        /// The first registration for a type wins and later ones are ignored. playOnAwake is turned
        /// off on the template, so clones made from it do not play by themselves on activation.
        /// </summary>
        public void RegisterBasicParticle(BattleBasicParticle type, ParticleSystem particle)
        {
            if (Has(type))
            {
                return;
            }
            if (basicParticles.ContainsKey(type))
            {
                return;
            }
            ParticleSystem.MainModule main = particle.main;
            main.playOnAwake = false;
            basicParticles.Add(type, particle);
        }


        public void UnRegisterBasicParticle(BattleBasicParticle type)
        {
            if (!Has(type))
            {
                return;
            }
            basicParticles.Remove(type);
        }

        /// <summary>
        /// 毒霧エリアにエネミーが入ったパーティクルを再生/破棄
        /// 毎回Instanceすると重すぎるので、1つだけを移動して使用する
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public static GameObject CreateDeadlyUpdateParticle(Transform location)
        {
            // Null when the pool has no idle object and cannot create one synchronously.
            GameObject updateParticle = BattleObjectPool.DeadlyUpdatePool.New();
            if (updateParticle == null)
            {
                return null;
            }
            // Sits 2 units up the local y axis of location, with unit scale and no rotation. The
            // coroutine built by Routine2.Then with 2.5 hands it back to DeadlyUpdatePool, whose
            // Return reparents it under the pool's Container.
            updateParticle.transform.parent = location;
            updateParticle.transform.localPosition = new Vector3(0, 2, 0);
            updateParticle.transform.localScale = Vector3.one;
            updateParticle.transform.localRotation = Quaternion.identity;

            PlayParticle(updateParticle);
            UnityUtils.StartCoroutine(Routine2.Then(2.5f, Routine2.Func(() =>
            {
                BattleObjectPool.DeadlyUpdatePool.Return(updateParticle);
            })));

            return updateParticle;
        }

        /// <summary>
        /// ボードパーティクルとは別のパーティクルを生成する メインカメラ描画
        /// </summary>
        /// <param name="type"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        public GameObject CreateBasicParticle_On_MainCam(BattleBasicParticle type, Vector3 location, float lifeTime = 1.0f)
        {
            // Pooled types come from their pool; other types are fresh clones of the registered
            // template.
            GameObject go = _CreateBasicParticle(type, lifeTime);
            if (go == null)
            {
                return null;
            }
            go.transform.position = location;
            UnityUtils.SetLayer(go.gameObject, 15); //ParticlePreview Layer
            PlayParticle(go);

            // Of the pooled types, only STAR gets a scheduled return here, to StarPool after
            // lifeTime.
            if (type == BattleBasicParticle.STAR)
            {
                UnityUtils.StartCoroutine(Routine2.Then(lifeTime, Routine2.Func(() =>
                {
                    BattleObjectPool.StarPool.Return(go);
                })));
            }

            return go;
        }

        /// <summary>
        /// ボードパーティクルとは別のパーティクルを生成する オーバーレイカメラ描画
        /// </summary>
        /// <param name="type"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        public GameObject CreateBasicParticle_On_OVLPCam(BattleBasicParticle type, Vector2 location, float lifeTime = 1.0f)
        {
            GameObject go = _CreateBasicParticle(type, lifeTime);
            if (go == null)
            {
                return null;
            }
            OverlayParticlesCamera.AddGameObject(go, location);
            PlayParticle(go);

            // Each pooled type goes back to its own pool after lifeTime; cloned types are not
            // returned anywhere here.
            if (type == BattleBasicParticle.DMG)
            {
                UnityUtils.StartCoroutine(Routine2.Then(lifeTime, Routine2.Func(() =>
                {
                    BattleObjectPool.DmgPool.Return(go);
                })));
            }
            else if (type == BattleBasicParticle.HPBAR_POISON)
            {
                UnityUtils.StartCoroutine(Routine2.Then(lifeTime, Routine2.Func(() =>
                {
                    BattleObjectPool.HPPoisonPool.Return(go);
                })));
            }
            else if (type == BattleBasicParticle.HPBAR_HEAL)
            {
                UnityUtils.StartCoroutine(Routine2.Then(lifeTime, Routine2.Func(() =>
                {
                    BattleObjectPool.HPHealPool.Return(go);
                })));
            }

            return go;
        }

        /// <summary>
        /// lifeTime only matters in the cloned branch; the four pooled types ignore it.
        /// </summary>
        private GameObject _CreateBasicParticle(BattleBasicParticle type, float lifeTime)
        {
            switch (type)
            {
                case BattleBasicParticle.DMG:
                    return BattleObjectPool.DmgPool.New().gameObject;
                case BattleBasicParticle.STAR:
                    return BattleObjectPool.StarPool.New().gameObject;
                case BattleBasicParticle.HPBAR_POISON:
                    return BattleObjectPool.HPPoisonPool.New();
                case BattleBasicParticle.HPBAR_HEAL:
                    return BattleObjectPool.HPHealPool.New();
            }

            //ここに来る分は時間制限付きの単発で使用される生成されたエフェクトがセットされているので
            //プールに戻さない場合は一回の名前指定で済ませるため
            var refParticle = GetBasicParticle(type);
            // An unregistered type gives null, which both callers pass on.
            if (refParticle == null)
            {
                return null;
            }
            var newParticle = UnityEngine.Object.Instantiate(refParticle.gameObject);
            if (newParticle == null)
            {
                return null;
            }

            // With lifeTime 0 or below, no LifeTime component is added.
            if (lifeTime > 0)
            {
                LifeTime life = newParticle.AddComponent<LifeTime>();
                life.Time = lifeTime;
            }

            var particle = newParticle.GetComponent<ParticleSystem>();
            if (particle == null)
            {
                return null;
            }
            return newParticle;
        }

        /// <summary>
        /// ParticleManagerに登録してあるBoardパーティクルを取得する
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private ParticleSystem GetBasicParticle(BattleBasicParticle type)
        {
            if (!basicParticles.ContainsKey(type))
            {
                return null;
            }
            return basicParticles[type];
        }

        /// <summary>
        /// ParticleSystemを破棄
        /// </summary>
        /// <param name="type"></param>
        private void DestroyBasicParticle(BattleBasicParticle type)
        {
            // Destroys the template object and then its component; any exception is swallowed, so
            // the type is still removed from basicParticles.
            if (!basicParticles.ContainsKey(type))
            {
                return;
            }
            ParticleSystem particle = basicParticles[type];
            try
            {
                GameObject.Destroy(particle.gameObject);
                GameObject.Destroy(particle);
            }
            catch { }

            basicParticles.Remove(type);
        }

        /// <summary>
        /// パーティクルを再生する
        /// </summary>
        /// <param name="particle"></param>
        public static void PlayParticle(GameObject particle, bool reqSync = false, ParticleSystem targetParticle = null)
        {
            PlayParticle(particle, PARTICLE_CYCLE_TIME, reqSync, targetParticle);
        }
        public static void PlayParticle(GameObject particle, float cycletime, bool reqSync = false, ParticleSystem targetParticle = null)
        {
            // Deactivating before setting up the synchronizer and reactivating afterwards makes
            // the object's components go through OnDisable and OnEnable again. The new Cycletime,
            // UseGlobalTimeline and TargetParticle are therefore in place when it is enabled. A
            // missing ParticleSynchronizer is added once and reused later.
            particle.SetActive(false);

            var synchronizer = particle.GetComponent<ParticleSynchronizer>();
            if (synchronizer == null)
            {
                synchronizer = particle.AddComponent<ParticleSynchronizer>();
            }
            synchronizer.Cycletime = cycletime;
            synchronizer.UseGlobalTimeline = reqSync;
            synchronizer.TargetParticle = targetParticle;

            particle.SetActive(true);
        }

        /// <summary>
        /// スキルを元に設置中のパーティクルのIDを取得する。
        /// </summary>
        /// <param name="skill"></param>
        /// <param name="tcm"></param>
        /// <param name="playerRegion"></param>
        public static string GetFxIdBySkill(ISkill skill, TrapComboStatusManager tcm, Region playerRegion)
        {
            // A trap gives an id only while tcm reports it active. An inactive trap, or a skill
            // that is neither trap nor keep, gives null, which ShowOnBoardFX treats as nothing to
            // show.
            if (skill.IsTrap)
            {
                if (tcm.IsActiveTrap(skill))
                {
                    //設置罠はスキルの実行者により属性が異なる
                    return (skill.Region == playerRegion) ? SkillPresentation.GetBoardEffectId(skill.Id) : "B_T";
                }
            }
            else if (skill.IsKeep)
            {
                return SkillPresentation.GetBoardEffectId(skill.Id); //設置自体のパーティクルは不要、継続的に出続けるパーティクルを生成する。
            }
            return null;
        }

        public IEnumerator ShowOnBoardFX(string fxID, GameBoardCellView cell, Vector3 localPos, Vector3 localScale, Quaternion localRot, string skillUqId, bool noRegist = false)
        {
            // Both an empty id and the literal text "null" mean there is nothing to show.
            if (string.IsNullOrEmpty(fxID) || (fxID == "null"))
            {
                yield break;
            }

            // With noRegist true, the effect is neither tracked nor removable through the
            // DestroyBoardParticle methods.
            bool reqRegist = !noRegist; //パーティクルをリストに登録して削除もセットで行うか

            if (reqRegist && Has(skillUqId))  //すでに登録済みならば再生しない
            {
                yield break;
            }

            //Register Particle Info
            if (reqRegist)
            {
                // Registering before the asset loads means a second call with the same skillUqId
                // during the wait stops at the check above instead of making a second effect.
                RegisterBoardParticle(skillUqId, fxID, cell.Col, cell.Row);
            }

            GameObject boardParticle;
            if (fxID.Contains("B_PS_DEADLY"))
            {
                // B_PS_DEADLY ids take a pooled DeadlyPoison, activate it directly and assign the
                // cell transform as its Location; all other ids go through the asset bundle.
                DeadlyPoison p = BattleObjectPool.DeadlyPoisonPools.New();
                var go = p.gameObject;
                go.SetActive(true);
                p.Location = cell.transform;
                boardParticle = go;
            }
            else
            {
                //Load Particle Prefab from AB
                var request = AssetBundleUtils.LoadBattleSkillParticle(fxID);
                // Yields one frame at a time until the request stops waiting; on error the
                // coroutine ends with the registered entry's Particle still unset.
                while (request.keepWaiting)
                {
                    yield return null;
                }
                if (request.error != null)
                {
                    yield break;
                }
                GameObject original = request.GetAsset<GameObject>();
                boardParticle = GameObject.Instantiate(original);
            }

            //Fit particle position in game board cell
            var trans = boardParticle.transform;
            trans.parent = cell.transform;
            trans.localPosition = localPos;
            trans.localScale = localScale;
            trans.localRotation = localRot;

            boardParticle.tag = Tags.BOARD_PARTICLE.ToString();
            boardParticle.layer = 0;
            // For example, fxID B_X at column 3, row 4 with id s1 gives the name B_X_3,4_s1.
            boardParticle.name = string.Format("{0}_{1},{2}_{3}", fxID, cell.Col, cell.Row, skillUqId);

            // The entry may have been removed while the asset loaded; in that case the new object
            // is not tracked.
            if (reqRegist && ActiveBoardParticles.ContainsKey(skillUqId))
            {
                ActiveBoardParticles[skillUqId].Particle = boardParticle;
            }

            // Board effects play with reqSync true, which sets UseGlobalTimeline on their
            // synchronizer.
            PlayParticle(boardParticle, true);
        }

        private void RegisterBoardParticle(string skillUqId, string particleId, int col, int row)
        {
            if (Has(skillUqId))
            {
                return;
            }
            ActiveBoardParticles.Add(skillUqId, new ParticleInfo(skillUqId, particleId, col, row));
        }

        public void DestroyBoardParticle(ILocation location)
        {
            // Collects the matches into a list first, because each destroy removes its entry from
            // ActiveBoardParticles.
            List<ParticleInfo> sameLocation = ActiveBoardParticles.Values.Where(i => (i.Col == location.Col) &&
                                                                                                    (i.Row == location.Row)).ToList();
            if (sameLocation.Count == 0)
            {
                return;
            }
            sameLocation.ForEach(DestroyBoardParticle);
        }

        //パーティクルエフェクトを解除する
        public void DestroyBoardParticle(string skillUqId)
        {
            if (!ActiveBoardParticles.ContainsKey(skillUqId))
            {
                return;
            }
            DestroyBoardParticle(ActiveBoardParticles[skillUqId]);
        }

        private void DestroyBoardParticle(ParticleInfo pInfo)
        {
            var target = pInfo.Particle;
            // An entry whose Particle is still unset, such as one still loading or whose load
            // failed, stays registered; DestroyActiveBoardParticleAll clears it with the rest.
            if (target == null)
            {
                return;
            }

            // Deadly effects go back to their pool through their DeadlyPoison component; others
            // are destroyed together with their ParticleSystem.
            if (pInfo.ParticleId.Contains("B_PS_DEADLY"))
            {
                BattleObjectPool.DeadlyPoisonPools.Return(target.GetComponent<DeadlyPoison>());
            }
            else
            {
                GameObject.Destroy(target.GetComponent<ParticleSystem>());
                GameObject.Destroy(target);
            }

            if (ActiveBoardParticles.ContainsKey(pInfo.UqId))
            {
                ActiveBoardParticles.Remove(pInfo.UqId);
            }
        }

        public GameObject GetBoardParticle(string skillUqId)
        {
            return ActiveBoardParticles.ContainsKey(skillUqId) ? ActiveBoardParticles[skillUqId].Particle : null;
        }

        /// <summary>
        /// ActiveBoardParticlesを破棄
        /// </summary>
        public void DestroyActiveBoardParticleAll()
        {
            if (ActiveBoardParticles != null)
            {
                // Iterates a copy of the keys because each destroy removes its entry; Clear then
                // drops entries left behind with an unset Particle.
                ActiveBoardParticles.Keys.ToList().ForEach(DestroyBoardParticle);
                ActiveBoardParticles.Clear();
            }
        }

        public void DestroyBasicParticleAll()
        {
            if (basicParticles != null)
            {
                // Copies the keys for the same reason, since DestroyBasicParticle removes each
                // type.
                basicParticles.Keys.ToList().ForEach(DestroyBasicParticle);
                basicParticles.Clear();
            }
        }

        private void DestroyAll()
        {
            DestroyActiveBoardParticleAll();
            DestroyBasicParticleAll();
        }

        public static void Destroy()
        {
            if (Instance == null) return;
            // Instance itself is kept, so particles can be registered and shown again after
            // Destroy.
            Instance.DestroyAll();
        }
    }

    public class ParticleInfo
    {
        public ParticleInfo(string uqid, string particleId, int col, int row)
        {
            this.UqId = uqid;
            this.Col = col;
            this.Row = row;
            this.ParticleId = particleId;
        }

        /// <summary>
        /// The GameObject is left out of Newtonsoft.Json serialization, while the id, cell and
        /// particle id are kept.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public GameObject Particle { get; set; }

        public string UqId { get; set; }
        public int Col { get; set; }
        public int Row { get; set; }
        public string ParticleId { get; set; }
    }
}
