/*
 * Shows one card's character on a 3D background, and the player drags it sideways to step through
 * a list of cards, with tribe particle effects, camera and slide animations, and an optional voice
 * clip. The Setup coroutine must finish first. It loads the camera controller and the background
 * and character prefabs, caches the per-tribe effects and the off-screen X position, and attaches
 * a drag handler whose OnDrag and OnTap callbacks drive the view. UpdateCards syncs a static
 * texture cache, shared by every instance, with the new card list and then slides to the saved
 * favourite card. Each slide saves the card it lands on as the new favourite. Sliding and voice
 * loading each run as at most one coroutine, held in a field so that starting a new one stops the
 * old one.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Prefs;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BattleTopBackgroundView : MonoBehaviour
    {
        /// <summary>
        /// Setup and ActivateTribeEffect walk this array in order. Each tribe needs an
        /// "Effects/Tribe_&lt;name&gt;" child under both prefabs; otherwise Find returns null and
        /// the GetComponent call throws.
        /// </summary>
        private static readonly Tribe[] TRIBES = { Tribe.GOD, Tribe.DEMON, Tribe.DRAGON };
        /// <summary>
        /// Static, so the cache outlives any one view and is shared by all of them. It is keyed by
        /// card AssetId, pruned by UpdateCards to the current cards' ids, and emptied by
        /// ClearLoadedTextures.
        /// </summary>
        private static Dictionary<string, Texture2D> mLoadedTextures = new Dictionary<string, Texture2D>();
        /// <summary>
        /// Static: only the first UpdateCards call that completes lets a slide onto a saved
        /// favourite play its voice. Later calls play a voice only when no favourite is found in
        /// the list.
        /// </summary>
        private static bool mFirstVoice = true;
        private const string CHARA_SUFFIX = "512";

        private UnityAction mDetailCallback;
        private List<ImmutableCardModel> mCards = new List<ImmutableCardModel>();
        /// <summary>
        /// -1 means no card has been shown yet. SlideChara copies the current index here before
        /// moving it.
        /// </summary>
        private int mLastCardIndex = -1;
        private int mCurrentCardIndex = -1;
        private Transform mTransform;
        private Camera mCamera3D;
        private Transform mCamera3DTf;
        private Animator mCamera3DAnim;
        private Renderer mCharaRenderer;
        private Transform mCharaTf;
        private GameObject mCharaEffectGo;
        /// <summary>
        /// Set by OnDrag in this view's local space with y and z forced to 0, so the character only
        /// follows the drag horizontally.
        /// </summary>
        private Vector3 mCharaTargetPos;
        /// <summary>
        /// Local X a little past the right screen edge. A slide moves the character to plus or
        /// minus this value.
        /// </summary>
        private float mCharaEdgeX;
        private BattleTopDragHandler mDragHandler;
        /// <summary>
        /// Horizontal local offset, at release, that the character must exceed for the drag to
        /// change the card.
        /// </summary>
        private const float DRAG_THRESHOLD = 0.2f;
        private bool mDragEnabled;
        private Dictionary<Tribe, ParticleSystem> mTribeBgEffects;
        private Dictionary<Tribe, ParticleSystem> mTribeCharaEffects;
        private Animation mCharaAnimation;
        private Animator mEffectAnimator;
        /// <summary>
        /// Running slide coroutine, or null when idle. OnTap only replays a voice when this is
        /// null.
        /// </summary>
        private IEnumerator mSliding;
        private CurveAndDuration mSlideOutCurve;
        private IEnumerator mVoiceLoading;
        private HashSet<string> mLoadedVoiceIds = new HashSet<string>();
        private bool mIsDragging;
        private bool mVoiceEnalbed = true;

        public bool VoiceEnabled
        {
            get { return mVoiceEnalbed; }
            // Turning voice off also stops any voice already playing. A load that is still in
            // progress checks the flag before it plays.
            set
            {
                mVoiceEnalbed = value;
                if (!mVoiceEnalbed)
                {
                    AudioUtils.StopVoice();
                }
            }
        }

        /// <summary>
        /// Must run to completion before UpdateCards or any drag, because every field used later is
        /// assigned here. Each asset request is awaited before its result is read.
        /// </summary>
        public IEnumerator Setup(RectTransform controlArea, Camera camera3D, UnityAction detailCallback)
        {
            mDetailCallback = detailCallback;
            mTransform = transform;
            mCamera3D = camera3D;
            mCamera3DTf = mCamera3D.transform;

            var cameraAnimReq = AssetBundleUtils.LoadBattleTopAsset<RuntimeAnimatorController>("3DCamera");
            yield return cameraAnimReq;
            mCamera3DAnim = mCamera3D.GetComponent<Animator>();
            mCamera3DAnim.runtimeAnimatorController = cameraAnimReq.GetAsset<RuntimeAnimatorController>();

            var bgReq = AssetBundleUtils.LoadBattleTopAsset<GameObject>("BG");

            while (bgReq.keepWaiting)
            {
                yield return null;
            }

            var bgOrg = bgReq.GetAsset<GameObject>();
            var bgTf = CreateAndSetup(bgOrg, mTransform);
            mEffectAnimator = bgTf.Find("Effects").GetComponent<Animator>();
            // Background effects stay hidden until the first real slide switches them on.
            mEffectAnimator.gameObject.SetActive(false);
            mTribeBgEffects = new Dictionary<Tribe, ParticleSystem>();

            foreach (Tribe tribe in TRIBES)
            {
                mTribeBgEffects[tribe] = bgTf.Find("Effects/Tribe_" + tribe).GetComponent<ParticleSystem>();
            }

            var charaReq = AssetBundleUtils.LoadBattleTopAsset<GameObject>("Chara");

            while (charaReq.keepWaiting)
            {
                yield return null;
            }

            var charaOrg = charaReq.GetAsset<GameObject>();
            mCharaTf = CreateAndSetup(charaOrg, mTransform);
            mCharaRenderer = mCharaTf.Find("Quad").GetComponent<Renderer>();
            // The quad stays hidden because no card texture has been assigned yet.
            ShowChara(false);
            mCharaAnimation = mCharaRenderer.GetComponent<Animation>();
            mSlideOutCurve = mCharaTf.GetComponent<AnimationCurves>().GetCurve("Out");
            mCharaEffectGo = mCharaTf.Find("Effects").gameObject;
            mCharaEffectGo.gameObject.SetActive(false);
            mTribeCharaEffects = new Dictionary<Tribe, ParticleSystem>();

            foreach (Tribe tribe in TRIBES)
            {
                mTribeCharaEffects[tribe] = mCharaTf.Find("Effects/Tribe_" + tribe).GetComponent<ParticleSystem>();
            }

            // The battle-top bundle is unloaded only after all three assets from it have been read
            // and instantiated.
            AssetBundleUtils.UnloadBattleTop();

            // Projects the screen's right edge at the camera's depth into world space, then into
            // local X plus a 0.6 margin; for example, an edge at local 2.4 gives 3.0.
            var worldEdgePos = mCamera3D.ScreenToWorldPoint(new Vector3(Screen.width, 0, -mCamera3DTf.position.z));
            mCharaEdgeX = mTransform.InverseTransformPoint(worldEdgePos).x + 0.6f;
            // The handler is added to the control area's GameObject, so input on that UI region
            // drives OnDrag and OnTap.
            mDragHandler = controlArea.gameObject.AddComponent<BattleTopDragHandler>();
            mDragHandler.Setup(OnDrag, OnTap);
        }

        public IEnumerator UpdateCards(List<ImmutableCardModel> cards)
        {
            mCards = cards;
            // Any running slide or voice load is stopped before the card list is replaced.
            // Dragging stays disabled until the next slide finishes.
            StopSliding();
            StopVoiceLoading();
            mDragEnabled = false;

            // Every cached id starts as a removal candidate, and ids still in use are struck off.
            // For example, a cache {A,B} with cards [B,C,C] removes A and loads C once.
            var assetIdsToRemove = new List<string>(mLoadedTextures.Keys);
            var assetIdsToLoad = new List<string>();

            for (int i = 0, count = mCards.Count; i < count; i++)
            {
                var assetId = mCards[i].AssetId;

                if (mLoadedTextures.ContainsKey(assetId))
                {
                    assetIdsToRemove.Remove(assetId);
                }
                else if (!assetIdsToLoad.Contains(assetId))
                {
                    assetIdsToLoad.Add(assetId);
                }
            }

            for (int i = 0, count = assetIdsToRemove.Count; i < count; i++)
            {
                mLoadedTextures.Remove(assetIdsToRemove[i]);
            }

            var preloadCharas = AssetBundleUtils.PreloadCharas(assetIdsToLoad, CHARA_SUFFIX, false);

            while (preloadCharas.keepWaiting)
            {
                yield return null;
            }

            // On a preload error the coroutine ends early: nothing is loaded, no slide starts,
            // dragging stays disabled and mFirstVoice is unchanged.
            if (preloadCharas.error != null)
            {
                yield break;
            }

            for (int i = 0, count = assetIdsToLoad.Count; i < count; i++)
            {
                var assetId = assetIdsToLoad[i];
                var req = AssetBundleUtils.LoadChara(assetId, CHARA_SUFFIX);

                while (req.keepWaiting)
                {
                    yield return null;
                }

                // Cards that share an AssetId share one cached texture.
                mLoadedTextures[assetId] = req.GetAsset<Texture2D>();
            }

            AssetBundleUtils.UnloadCharas(assetIdsToLoad, CHARA_SUFFIX, true);

            int savedCardIndex = mCards.FindIndex((card) => card.UqId == UserPrefs.GetFavoriteCardUqId());

            if (savedCardIndex > -1)
            {
                // Setting the index one before the saved card and sliding by +1 lands exactly on
                // the saved card; a saved index of 0 becomes -1, then 0.
                mCurrentCardIndex = savedCardIndex - 1;
                StartSliding(1, mFirstVoice);
            }
            else
            {
                mCurrentCardIndex = -1;
                StartSliding(1, true);
            }

            mFirstVoice = false;
            yield break;
        }

        /// <summary>
        /// The quad is shown only if its material already has a texture. Before Setup has found the
        /// renderer, this does nothing.
        /// </summary>
        public void ShowChara(bool isShow)
        {
            if (mCharaRenderer != null)
            {
                isShow = isShow && (mCharaRenderer.material.mainTexture != null);
                mCharaRenderer.enabled = isShow;
            }
        }

        public static void ClearLoadedTextures()
        {
            mLoadedTextures.Clear();
        }

        /// <summary>
        /// Leaves the GameObject in place. mCards refers to the list given to UpdateCards, so Clear
        /// also empties the caller's list.
        /// </summary>
        public void Destroy()
        {
            StopSliding();
            StopVoiceLoading();

            foreach (string voiceId in mLoadedVoiceIds)
            {
                AudioUtils.UnloadMainVoiceBank(voiceId);
            }

            mLoadedVoiceIds.Clear();
            mCards.Clear();
        }

        /// <summary>
        /// Instantiates the prefab under the parent, keeping the prefab's name and local position.
        /// It moves every descendant, inactive ones included, onto the parent's layer.
        /// </summary>
        private static Transform CreateAndSetup(GameObject original, Transform parent)
        {
            AssetBundleUtils.ResetShaderInEditor(original, true);

            var go = Object.Instantiate(original);
            go.name = original.name;
            var tf = go.transform;
            tf.SetParent(parent, false);
	        tf.localPosition = original.transform.localPosition;
            var transforms = go.GetComponentsInChildren<Transform>(true);

            for (int i = 0, count = transforms.Length; i < count; i++)
            {
                transforms[i].gameObject.layer = parent.gameObject.layer;
            }

            return tf;
        }

        private void SetCharaAlpha(float alpha)
        {
            if (mCharaRenderer == null)
            {
                return;
            }

            var material = mCharaRenderer.material;
            var tint = material.GetColor("_TintColor");
            tint.a = alpha;
            material.SetColor("_TintColor", tint);
        }

        private void OnDrag(Vector2 screenPos, DragState dragState)
        {
            // Drags are ignored while a slide runs (drag is disabled) or when there is only one
            // card or none. Updates that arrive without a preceding Begin are also ignored.
            if (!mDragEnabled || mCards.Count <= 1)
            {
                return;
            }

            if (dragState == DragState.Begin)
            {
                mIsDragging = true;
            }

            if (!mIsDragging)
            {
                return;
            }

            // The screen point is projected at the camera's depth, the camera's local height is
            // subtracted, and the result is converted into this view's local space.
            var worldPos = mCamera3D.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, -mCamera3DTf.position.z));
            worldPos.y -= mCamera3DTf.localPosition.y;
            mCharaTargetPos = mTransform.InverseTransformPoint(worldPos);
            mCharaTargetPos.y = mCharaTargetPos.z = 0f;

            if (dragState == DragState.End)
            {
                mIsDragging = false;
                int dir = 0;

                // Releasing past 0.2 picks the opposite sign. For example, x = 0.5 (dragged right)
                // gives -1, the previous card, and x = -0.5 gives +1, the next card. Otherwise dir
                // stays 0 and the character slides back to the centre.
                if (Mathf.Abs(mCharaTargetPos.x) > DRAG_THRESHOLD)
                {
                    dir = (int)Mathf.Sign(-mCharaTargetPos.x);
                    AudioManager.PlayAudioEvent("sfx_sys006");
                }

                StartSliding(dir, true);
            }
        }

        private void Update()
        {
            if (mIsDragging && mCharaTf != null)
            {
                // Moves half the remaining distance each frame while dragging, so the character
                // trails the finger smoothly.
                mCharaTf.localPosition = Vector3.Lerp(mCharaTf.localPosition, mCharaTargetPos, 0.5f);
            }
        }

        /// <summary>
        /// Does nothing for an empty list, and replaces any slide already running.
        /// </summary>
        private void StartSliding(int direction, bool withVoice)
        {
            if (mCards.Count == 0)
            {
                return;
            }

            StopSliding();
            mSliding = SlideChara(direction, withVoice);
            StartCoroutine(mSliding);
        }

        private IEnumerator SlideChara(int direction, bool withVoice)
        {
            mDragEnabled = false;
            int count = mCards.Count;
            mLastCardIndex = mCurrentCardIndex;
            // C# % keeps the sign, so the wrap is fixed below. For example, count 3, index 0 and
            // direction -1 give -1, then 2.
            mCurrentCardIndex = (mLastCardIndex + direction) % count;

            if (mCurrentCardIndex < 0)
            {
                mCurrentCardIndex += count;
            }

            var currentCard = mCards[mCurrentCardIndex];
            // Every slide saves its card as the favourite, including a direction of 0, which keeps
            // the same card.
            UserPrefs.SaveFavoriteCardUqId(currentCard.UqId);

            // With direction 0 the effects, sounds and animations are skipped, and the character
            // only glides back to the centre.
            if (direction != 0)
            {
                mEffectAnimator.gameObject.SetActive(false);
                ActivateTribeEffect(mTribeBgEffects, currentCard.Tribe);
                mEffectAnimator.gameObject.SetActive(true);
                string trigger = direction > 0 ? "Left" : "Right";
                mEffectAnimator.SetTrigger(trigger);
                AudioManager.PlayAudioEvent("sfx_sys076_s");
                mCamera3DAnim.SetTrigger("In");
                PlayAnim(mCharaAnimation, "Out");
            }

            // Direction +1 exits to -edge (left), -1 exits to +edge (right), and 0 returns to x =
            // 0.
            var moveToPos = Vector3.right * mCharaEdgeX * -direction;
            yield return MoveChara(mSlideOutCurve.duration, mSlideOutCurve.curve, mCharaTf.localPosition, moveToPos, direction != 0);

            if (direction != 0)
            {
                AudioUtils.StopVoice();
                Texture2D charaTex;

                // If the texture is missing from the cache, the previous card's texture stays on
                // screen.
                if (mLoadedTextures.TryGetValue(currentCard.AssetId, out charaTex))
                {
                    mCharaRenderer.material.mainTexture = charaTex;
                    ShowChara(true);
                }

                mCharaEffectGo.gameObject.SetActive(true);
                ActivateTribeEffect(mTribeCharaEffects, currentCard.Tribe);
                // Enabled before the "In" animation, so a new drag can start a slide that stops
                // this coroutine partway.
                mDragEnabled = true;
                mCharaTf.localPosition = Vector3.zero;
                yield return PlayAnim(mCharaAnimation, "In");

                // The voice starts only after the "In" animation's length has elapsed.
                if (withVoice && currentCard.HasRichVoice)
                {
                    StartVoiceLoading(currentCard.CharacterVoice);
                }
            }

            mDragEnabled = true;
            mSliding = null;
            yield break;
        }

        /// <summary>
        /// Enables only the target tribe's effect. A tribe that is not in TRIBES turns all of them
        /// off.
        /// </summary>
        private static void ActivateTribeEffect(Dictionary<Tribe, ParticleSystem> tribeEffects, Tribe targetTribe)
        {
            for (int i = 0, count = TRIBES.Length; i < count; i++)
            {
                var tribe = TRIBES[i];
                tribeEffects[tribe].gameObject.SetActive(tribe == targetTribe);
            }
        }

        /// <summary>
        /// Eases the character from one position to another over the curve. When scaleTime is set,
        /// duration is multiplied by distance divided by mCharaEdgeX; for example, moving from 0.3
        /// to an edge of 3.0 takes 0.9 of the base time.
        /// </summary>
        private IEnumerator MoveChara(float duration, AnimationCurve curve, Vector3 from, Vector3 to, bool scaleTime)
        {
            mCharaTf.localPosition = from;

            if (scaleTime)
            {
                duration *= Vector3.Distance(to, from) / mCharaEdgeX;
            }

            float accum = 0;

            while (accum < duration)
            {
                accum += Time.deltaTime;
                var t = accum / duration;
                // The last frame can push t past 1, and LerpUnclamped allows the curve to
                // overshoot. The assignment after the loop snaps to the exact end position.
                mCharaTf.localPosition = Vector3.LerpUnclamped(from, to, curve.Evaluate(t));
                yield return null;
            }

            mCharaTf.localPosition = to;
            yield break;
        }

        /// <summary>
        /// Rewinds the named state, plays it while stopping all others, and returns a wait lasting
        /// the clip's length. Callers that do not yield on it simply continue.
        /// </summary>
        private WaitForSeconds PlayAnim(Animation animation, string name)
        {
            var state = animation[name];
            state.time = 0f;
            animation.Play(name, PlayMode.StopAll);
            return new WaitForSeconds(state.length);
        }

        private void StopSliding()
        {
            if (mSliding != null)
            {
                StopCoroutine(mSliding);
                mSliding = null;
            }
        }

        /// <summary>
        /// Empty voice ids are ignored, and a pending load is replaced.
        /// </summary>
        private void StartVoiceLoading(string voiceId)
        {
            if (string.IsNullOrEmpty(voiceId))
            {
                return;
            }

            StopVoiceLoading();
            mVoiceLoading = LoadAndPlayVoice(voiceId);
            StartCoroutine(mVoiceLoading);
        }

        private IEnumerator LoadAndPlayVoice(string voiceId)
        {
            // Each voice bank is loaded at most once per view and recorded so that Destroy can
            // unload it. A failed load is not recorded, so a later call retries it.
            if (!mLoadedVoiceIds.Contains(voiceId))
            {
                var req = AudioUtils.LoadMainVoiceBank(voiceId);
                yield return req;

                if (req.error != null)
                {
                    yield break;
                }

                mLoadedVoiceIds.Add(voiceId);
            }

            // Waits for the current voice to stop, then checks VoiceEnabled at that moment before
            // playing.
            yield return AudioUtils.StopVoice();

            if (mVoiceEnalbed)
            {
                AudioUtils.PlayMainVoice(voiceId);
            }

            mVoiceLoading = null;
            yield break;
        }

        private void StopVoiceLoading()
        {
            if (mVoiceLoading != null)
            {
                StopCoroutine(mVoiceLoading);
                mVoiceLoading = null;
            }
        }

        private void OnTap(TapState tapState)
        {
            if (tapState == TapState.Tap)
            {
                // A tap before any slide, or with an index outside the list, is ignored.
                if (mCurrentCardIndex < 0 || mCurrentCardIndex >= mCards.Count)
                {
                    return;
                }

                var currentCard = mCards[mCurrentCardIndex];

                if (currentCard.HasRichVoice && mSliding == null)
                {
                    StartVoiceLoading(currentCard.CharacterVoice);
                }
            }
            else if (tapState == TapState.LongTap && mDetailCallback != null)
            {
                mDetailCallback();
            }
        }
    }
}
