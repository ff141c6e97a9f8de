namespace EvdeMex.App.ReversiD.Presentations
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using EvdeMex.App.ReversiD.Battles.Core.Models;
    using EvdeMex.App.ReversiD.Battles.Core.Skills;
    using EvdeMex.App.ReversiD.Battles.Presentations;
    using EvdeMex.App.ReversiD.Battles.Views;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Common.Interfaces;
    using EvdeMex.App.ReversiD.Common.Models;
    using EvdeMex.App.ReversiD.Common.Presentations;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Assets;
    using UnityEngine;

    /// <summary>
    /// A card's piece and character, made before the card is put so that putting it shows at
    /// once.
    /// </summary>
    public class CharaAssetPool
    {
        public CharaAssetPool(GamePiece piece, GameChara chara)
        {
            Piece = piece;
            Chara = chara;
        }

        public GamePiece Piece { get; private set; }
        public GameChara Chara { get; private set; }
    }

    /// <summary>
    /// バトルの事前準備
    /// Makes ready what a battle shows before it is needed: the object pools, the basic particles,
    /// and for each card that may be put, by wave, its piece, its character and its skill's particle.
    /// </summary>
    public static class BattleWarmup
    {
        private static readonly Dictionary<int, Dictionary<string, CharaAssetPool>> _pools = new Dictionary<int, Dictionary<string, CharaAssetPool>>();
        private static readonly HashSet<string> _fontCache = new HashSet<string>();
        private static readonly Dictionary<int, Dictionary<string, GameObject>> _particles = new Dictionary<int, Dictionary<string, GameObject>>();

        /// <summary>
        /// The battle's basic particles (ParticleManager's templates) and their prefabs.
        /// </summary>
        private static readonly Dictionary<BattleBasicParticle, BattleEmbededResource> _basicParticles = new Dictionary<BattleBasicParticle, BattleEmbededResource>
        {
            { BattleBasicParticle.FIREBALL_SUB, BattleEmbededResource.fbsub },
            { BattleBasicParticle.STAR2, BattleEmbededResource.PieceStar },
            { BattleBasicParticle.SMOKE, BattleEmbededResource.Smoke },
        };

        public static Dictionary<string, CharaAssetPool> GetPool(int waveId)
        {
            Dictionary<string, CharaAssetPool> pool;
            if (!_pools.TryGetValue(waveId, out pool))
            {
                pool = new Dictionary<string, CharaAssetPool>();
                _pools[waveId] = pool;
            }
            return pool;
        }

        /// <summary>
        /// The object pools of the battle and its basic particles (the first play's come on the
        /// opponent's turn).
        /// </summary>
        public static IEnumerator WarmUp(bool isFirstPlay = false, bool isRecovery = false)
        {
            return Routine2.Serial(
                BattleObjectPool.IsInitialized
                    ? Routine2.Empty()
                    : BattleObjectPool.Initialize(Battles.Environment.BattleEnvironment.Instance.Waves, !ApplicationSettings.IsGameModePvP),
                isFirstPlay ? Routine2.Empty() : WarmUp_BasicPaticles());
        }

        /// <summary>
        /// The templates ParticleManager copies its basic particles from (the fire ball's trail,
        /// the stars and smoke of the pieces), each made once and kept hidden.
        /// </summary>
        public static IEnumerator WarmUp_BasicPaticles()
        {
            return Routine2.Func(() =>
            {
                foreach (var basic in _basicParticles.Where(b => !ParticleManager.Instance.Has(b.Key)))
                {
                    var template = BattleEmbededResourceLoader.Instantiate<GameObject>(basic.Value);
                    template.SetActive(false);
                    ParticleManager.Instance.RegisterBasicParticle(basic.Key, template.GetComponent<ParticleSystem>());
                }
            });
        }

        /// <summary>
        /// The particle a skill shows as it fires (SkillAssetMapper's invoke effect), loaded for
        /// the wave and kept hidden until SkillPresentation.AppearParticle shows it.
        /// </summary>
        public static IEnumerator WarmUpPrefabs_Skill(int waveId, string cardUqId, ISkillDef skill)
        {
            var fxId = skill == null || SkillAssetMapper.Instance == null ? null : SkillAssetMapper.Instance.GetSkillAssetId(skill.Id, SkillAssetType.INVOKE_EFFECT);
            if (string.IsNullOrEmpty(fxId) || GetParticles(waveId).ContainsKey(skill.Id))
            {
                return Routine2.Empty();
            }
            return LoadSkillParticle(waveId, skill.Id, fxId);
        }

        private static IEnumerator LoadSkillParticle(int waveId, string skillId, string fxId)
        {
            var request = AssetBundleUtils.LoadBattleSkillParticle(fxId);
            while (request.keepWaiting)
            {
                yield return null;
            }
            if (request.error != null || GetParticles(waveId).ContainsKey(skillId))
            {
                yield break;
            }
            var particle = UnityUtils.CreateParticle(request.GetAsset<GameObject>(), 0);
            particle.SetActive(false);
            GetParticles(waveId)[skillId] = particle;
        }

        private static Dictionary<string, GameObject> GetParticles(int waveId)
        {
            Dictionary<string, GameObject> particles;
            if (!_particles.TryGetValue(waveId, out particles))
            {
                particles = new Dictionary<string, GameObject>();
                _particles[waveId] = particles;
            }
            return particles;
        }

        /// <summary>
        /// The skill's particle of the wave, or null when it has none.
        /// </summary>
        public static GameObject GetSkillParticle(int waveId, ISkillDef skill)
        {
            GameObject particle;
            return skill != null && GetParticles(waveId).TryGetValue(skill.Id, out particle) ? particle : null;
        }

        public static IEnumerator AtlasTask(IEnumerator atlasInitialization)
        {
            return atlasInitialization ?? Routine2.Empty();
        }

        private static string SkillIdOf(ISkillDef def)
        {
            return def == null || def is NullSkillDef ? string.Empty : def.Id;
        }

        /// <summary>
        /// The piece and the character of the card, for the wave.
        /// </summary>
        public static IEnumerator CreateCharaAssetPool(int waveId, IBattleCard card, Region region, bool isPlayersCard,
                                                       SummonsRegistory summonsRegistory, bool reqDetailView = false,
                                                       bool reqSkillParticle = false, GamePiece piece = null,
                                                       bool isPreventedCharaComboSkill = false)
        {
            if (card == null)
            {
                return Routine2.Empty();
            }
            var pool = GetPool(waveId);
            if (pool.ContainsKey(card.UqId))
            {
                return Routine2.Empty();
            }
            var newPiece = piece ?? GameBoardFactory.CreateGamePiece(card.UqId);
            var chara = GameBoardFactory.CreateChara(card.Id);
            pool[card.UqId] = new CharaAssetPool(newPiece, chara);
            var skill = card.Skill_Primary;
            return Routine2.Serial(
                newPiece.RegisterChara(card.AssetId, card.UqId, isPlayersCard, card.Tribe,
                    SkillIdOf(skill), skill == null ? 0 : skill.Level, card.HasRichVoice, card.CharacterVoice),
                Routine2.Func(() =>
                {
                    if (reqDetailView)
                    {
                        BattlePresentation.CreateCharaDetail(newPiece, card, card.Id, summonsRegistory);
                    }
                }),
                reqSkillParticle ? WarmUpPrefabs_Skill(waveId, card.UqId, skill) : Routine2.Empty());
        }

        /// <summary>
        /// The pool of the card; made on the spot when it was not made before.
        /// </summary>
        public static CharaAssetPool RetrieveCharaAssetPool(int waveId, string cardUqId)
        {
            var pool = GetPool(waveId);
            CharaAssetPool assets;
            if (!pool.TryGetValue(cardUqId, out assets))
            {
                assets = new CharaAssetPool(GameBoardFactory.CreateGamePiece(cardUqId), GameBoardFactory.CreateChara(cardUqId));
                pool[cardUqId] = assets;
            }
            return assets;
        }

        public static void RemoveCharaAssetPool(int waveId, string cardUqId)
        {
            // A board's starting pieces hold no card (KillFlippedChara passes them too).
            if (cardUqId != null) GetPool(waveId).Remove(cardUqId);
        }

        /// <summary>
        /// The cards of a backstage, made ready before their turn.
        /// </summary>
        public static IEnumerator PreInstantiate(int waveId, IEnumerable<IBattleCard> entry, Region region, bool isPlayersCard,
                                                 SummonsRegistory summonsRegistory, bool reqSkillParticle = false)
        {
            return Routine2.Parallel(entry.Select(card =>
                CreateCharaAssetPool(waveId, card, region, isPlayersCard, summonsRegistory, false, reqSkillParticle)));
        }

        public static IEnumerator WarmupPlayersTurn(GameMaster gameMaster, bool reqSkillParticle)
        {
            return PreInstantiate(gameMaster.Battle.WaveID, gameMaster.PlayersDeck.BackStage.AllEntries.Concat(gameMaster.PlayersDeck.RestCards.Take(1)),
                gameMaster.PlayersRegion, true, gameMaster.SummonsRegistory, reqSkillParticle);
        }

        /// <summary>
        /// The names and numbers of the battle's cards, made ready to be written.
        /// </summary>
        public static void CreateFontCache(GameMaster gameMaster)
        {
            var cards = gameMaster.PlayersDeck.AllCards.Concat(gameMaster.OpponentsDeck.AllCards);
            foreach (var card in cards)
            {
                if (card.Name_JP != null)
                {
                    _fontCache.Add(card.Name_JP);
                }
            }
        }

        /// <summary>
        /// The skill particles of the wave go hidden at the end of a turn.
        /// </summary>
        public static void DisableParticles(int waveId)
        {
            foreach (var particle in GetParticles(waveId).Values.Where(p => p != null))
            {
                particle.SetActive(false);
            }
        }

        private static void DestroyParticles(int waveId)
        {
            foreach (var particle in GetParticles(waveId).Values.Where(p => p != null))
            {
                Object.Destroy(particle);
            }
            _particles.Remove(waveId);
        }

        /// <summary>
        /// The swfs of the first-play (opening) battle: its movie and the PvP start.
        /// </summary>
        public static IEnumerator InitializeSwfBundles_OpeningBattle()
        {
            return LoadMissingSwfs(LinkageSWF.BATTLE_FIRSTPLAY, LinkageSWF.BATTLE_FIRSTPLAY_MOV, LinkageSWF.BATTLE_PVP_START);
        }

        /// <summary>
        /// The common swfs the battle shares with the main scene: skill icons, numbers, icons,
        /// skill names and the card detail.
        /// </summary>
        public static IEnumerator InitializeSwfBundles_PreBattleCommon()
        {
            return LoadMissingSwfs(LinkageSWF.COMMON_SKILL_ICON, LinkageSWF.COMMON_NUMBER, LinkageSWF.COMMON_ICON, LinkageSWF.COMMON_SKILL,
                LinkageSWF.CARD_DETAIL, LinkageSWF.CARD_DETAIL_BG);
        }

        /// <summary>
        /// The swfs of every battle: both sides' UI, the HP bars, the progress, the effects, the
        /// start display and the chat.
        /// </summary>
        public static IEnumerator InitializeSwfBundles_BattleCommon()
        {
            return LoadMissingSwfs(LinkageSWF.BATTLE_EFFECT, LinkageSWF.BATTLE_UI_COMMON, LinkageSWF.BATTLE_UI, LinkageSWF.BATTLE_ENEMY_UI,
                LinkageSWF.BATTLE_HP_BAR, LinkageSWF.BATTLE_PLAYER_UI, LinkageSWF.BATTLE_PROGRESS, LinkageSWF.BATTLE_START,
                LinkageSWF.BATTLE_CHAT, LinkageSWF.BATTLE_CHAT_UI, LinkageSWF.COMMON_STAMP_UI);
        }

        /// <summary>
        /// The result swfs of a quest: the result, and the clear display (BattleClearView's
        /// "battleClear", won or lost), and main_piece and main_assets for the friend application after
        /// it (FriendApplyAlert's helper card, a CardThumbnail), unloaded with the main scene.
        /// </summary>
        public static IEnumerator InitializeSwfBundles_BattleEnd(bool isLose, bool isRetryEnable)
        {
            return LoadMissingSwfs(LinkageSWF.BATTLE_RESULT, LinkageSWF.BATTLE_CLEAR, LinkageSWF.MAIN_PIECE, LinkageSWF.MAIN_ASSETS);
        }

        /// <summary>
        /// The give-up screen's swfs: it is BattleClearView's "battleClear" too.
        /// </summary>
        public static IEnumerator InitializeSwfBundles_BattleGiveup()
        {
            return LoadMissingSwfs(LinkageSWF.BATTLE_RESULT, LinkageSWF.BATTLE_CLEAR);
        }

        public static IEnumerator InitializeSwfBundles_PvPEnd()
        {
            // The PvP result views (ClassMatchResultView, RankingMatchResultView...) draw from
            // battle_clear's "cont", a reward's plate (RewardPlateView) its icon from common_icon, which a
            // recovered result's battle never loaded; the friend application after it (FriendApplyAlert) shows the
            // opponent's leader card, a CardThumbnail of main_piece and main_assets, unloaded with the main scene.
            return LoadMissingSwfs(LinkageSWF.BATTLE_RESULT, LinkageSWF.BATTLE_CLEAR, LinkageSWF.BATTLE_PVP, LinkageSWF.COMMON_ICON, LinkageSWF.MAIN_PIECE, LinkageSWF.MAIN_ASSETS);
        }

        /// <summary>
        /// Loads the swfs that are not loaded yet (a loaded one is kept as it is).
        /// </summary>
        private static IEnumerator LoadMissingSwfs(params string[][] pathAndSwfNames)
        {
            var missing = pathAndSwfNames.Where(swf => swf != null && !LinkageSWF.IsLoadedSwf(swf)).ToArray();
            if (missing.Length == 0)
            {
                return Routine2.Empty();
            }
            return LinkageSWF.LoadSwfs(missing);
        }

        public static void ClearPoolByWaveId_forCharaAndParticles(int waveId)
        {
            _pools.Remove(waveId);
            DestroyParticles(waveId);
        }

        public static void ClearPool()
        {
            _pools.Clear();
            _particles.Keys.ToList().ForEach(DestroyParticles);
        }

        public static void Destroy()
        {
            ClearPool();
            _fontCache.Clear();
        }
    }
}
