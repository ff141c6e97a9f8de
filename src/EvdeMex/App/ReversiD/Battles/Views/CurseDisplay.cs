/*
 * Drives the curse counter shown over a battle character. The constructor wraps an existing UI
 * object and finds its two digit particle systems, and for full-size characters it also creates a
 * floating damage number. ChangeCurseNum turns a count from 0 to 99 into texture-sheet frames on
 * those digits. DoEffect compares the stored count with the new one to pick a status and an
 * animator trigger. On a decrease it hands off to CurseShifDisplay, whose destruction reattaches
 * the digit container; in other non-mini cases it shows the damage number after SHOW_DAMAGE_DELAY.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class CurseDisplay : IGameObjectContainer
    {
        private const int NUMBER_SIZE = 60;
        public static readonly float SHOW_DAMAGE_DELAY = 1.5f;

        private SyncLocation3D _sync;
        private Animator _anim;

        // ミニキャラはダメージエフェクトないので
        private bool _isMini = false;

        /// <summary>
        /// Last count given to DoEffect. Zero sends the next DoEffect into the NEW branch, which is
        /// why Reset sets it back to zero.
        /// </summary>
        private int _currentCurseAmount = 0;

        public GameObject _curseUI { get; private set; }
        
        // 実際に表示変更処理があるわけじゃない
        public CurseDisplayStatus Status { get; private set; }

        // 現在の呪いターン数
        public int CurrentCurseAmount
        {
            get { return _currentCurseAmount; }
        }

        private BitmapFontDisplay _numDisp;
        private GameObject _curseAmountDispContainer;
        private Transform _curseAmountDispContainerParent;
        private Vector3 _curseAmountDispContainerScale;

        /// <summary>
        /// Index 0 holds the ones digit and index 1 the tens digit. Unity module structs write
        /// through to their particle system, so setting frameOverTime on these cached copies
        /// changes what is drawn.
        /// </summary>
        private ParticleSystem.TextureSheetAnimationModule[] _curseAmountDisps = new ParticleSystem.TextureSheetAnimationModule[2];
        private Transform[] _curseNumberDigits = new Transform[2];

        public List<GameObject> Children
        {
            get { return new List<GameObject> { _curseUI }; }
        }

        /// <summary>
        /// The UI object needs a child "ovrd" with children "number_digit1" and "number_digit2",
        /// each holding a ParticleSystem. If any is missing, Find returns null and the constructor
        /// throws.
        /// </summary>
        public CurseDisplay(GameObject curseUI, bool isMini)
        {
            _curseUI = curseUI;
            _anim = _curseUI.GetComponent<Animator>();
            _isMini = isMini;
            
            // A UI copied by Clone already carries a SyncLocation3D, so one is added only when
            // none is found.
            _sync = _curseUI.GetComponent<SyncLocation3D>();
            if (_sync == null)
            {
                _sync = _curseUI.AddComponent<SyncLocation3D>();
            }

            _sync.Offset = isMini ? new Vector2(1.5f, 0f) : new Vector2(4, -10f);

            // The container's original parent and scale are kept so the SHIFT branch of DoEffect
            // can detach the container and later restore both.
            _curseAmountDispContainer = _curseUI.transform.Find("ovrd").gameObject;
            _curseAmountDispContainerParent = _curseAmountDispContainer.transform.parent;
            _curseAmountDispContainerScale = _curseAmountDispContainer.transform.localScale;

            _curseAmountDispContainer.transform.localPosition = isMini ? new Vector3(0, 0f, -0.05f) : Vector3.zero;

            _curseNumberDigits[0] = _curseAmountDispContainer.transform.Find("number_digit1");
            _curseNumberDigits[1] = _curseAmountDispContainer.transform.Find("number_digit2");
            var ones = _curseNumberDigits[0].GetComponent<ParticleSystem>();
            var tens = _curseNumberDigits[1].GetComponent<ParticleSystem>();
            _curseAmountDisps[0] = ones.textureSheetAnimation;
            _curseAmountDisps[1] = tens.textureSheetAnimation;

            // ミニキャラはダメージないので作成しない
            if (_isMini)
            {
                return;
            }

            _numDisp = CreateNumDisp();
        }

        /// <summary>
        /// Values above 99 leave the digits unchanged. For 10 to 99 both digits are placed by
        /// GetDigitPosition; for example, 42 sets frame values for 2 on the ones digit and 4 on the
        /// tens digit. For 0 to 9 the tens digit is hidden and the ones digit sits at the base x,
        /// midway between the two-digit positions.
        /// </summary>
        public void ChangeCurseNum(int num)
        {
            if (num > 99)
            {
                return;
            }

            if (num > 9)
            {
                SyncParticles();
                SetCurseNumEffect(num, 0, GetDigitPosition(0));
                SetCurseNumEffect(num, 1, GetDigitPosition(1));
            }
            else // １の位だけ
            {
                if (_curseNumberDigits[1].gameObject.activeSelf)
                {
                    _curseNumberDigits[1].gameObject.SetActive(false);
                }
                SetCurseNumEffect(num, 0, new Vector3(_isMini ? -0.02f : -0.08f, 0, 0));
            }
        }

        public void SyncParticles()
        {
            ParticleManager.PlayParticle(_curseAmountDispContainer, false);
        }

        /// <summary>
        /// Starts from a base x of -0.08 (mini: -0.02), then adds 0.15 (mini: 0.2) for the ones
        /// digit or subtracts it for the tens digit. Full size gives ones 0.07 and tens -0.23; mini
        /// gives ones 0.18 and tens -0.22.
        /// </summary>
        private Vector3 GetDigitPosition(byte digit)
        {
            float xScale = _isMini ? -0.02f : -0.08f;
            float xMove = _isMini ? 0.2f : 0.15f;
            xScale += digit == 0 ? xMove : -xMove;
            return new Vector3(xScale, 0, 0);
        }

        /// <summary>
        /// Turns the digit on if it is off and places it. The frame comes from num % 10 for digit 0
        /// and from num / 10 for digit 1.
        /// </summary>
        private void SetCurseNumEffect(int num, byte digit, Vector3 pos)
        {
            if (!_curseNumberDigits[digit].gameObject.activeSelf)
            {
                _curseNumberDigits[digit].gameObject.SetActive(true);
            }
            _curseNumberDigits[digit].localPosition = pos;
            _curseAmountDisps[digit].frameOverTime = GetFrameOverTime(digit == 0 ? num % 10 : num / 10);
        }

        /// <summary>
        /// Builds a constant curve of num/16, a normalized position on the texture sheet; for
        /// example, 7 gives 0.4375.
        /// </summary>
        static private ParticleSystem.MinMaxCurve GetFrameOverTime(int num)
        { 
            var result = num / 16f;
            return new ParticleSystem.MinMaxCurve(result) { mode = ParticleSystemCurveMode.Constant, constant = result, constantMin = 0, constantMax = result };
        }


        /// <summary>
        /// The copy gets its own wrapper with the same mini flag, and its count starts at zero.
        /// </summary>
        public CurseDisplay Clone()
        {
            return new CurseDisplay(Object.Instantiate(_curseUI), _isMini);
        }

        /// <summary>
        /// Sets the ones digit back to 1 and hides the UI. Because the count is now zero, the next
        /// DoEffect shows the UI again through the NEW branch.
        /// </summary>
        public void Reset()
        {
            ChangeCurseNum(1);
            _currentCurseAmount = 0;
            _curseUI.SetActive(false);
        }

        /// <summary>
        /// Destroys the sync and animator components, then the UI object, then the damage number.
        /// Because _sync is nulled, EnableLocationSync and UnableLocationSync do nothing
        /// afterwards.
        /// </summary>
        public void Destroy()
        {
            if (_sync != null)
            {
                Object.Destroy(_sync);
            }
            _sync = null;

            if (_anim != null)
            {
                Object.Destroy(_anim);
            }
            _anim = null;

            if (_curseUI != null)
            {
                Object.Destroy(_curseUI);
            }
            _curseUI = null;

            if (_numDisp != null)
            {
                _numDisp.Destroy();
            }
        }

        /// <summary>
        /// The previous count is captured now, before the routine runs, and curseAmount becomes the
        /// current count. CurseShifParam.Instance must already exist, because Dest is read here
        /// rather than when the routine runs.
        /// </summary>
        public IEnumerator DoEffect(DisplayObjectContainer target, int curseDamage, string uqid, int curseAmount)
        {
            _sync.Target = target;
            EnableLocationSync();

            int amount = _currentCurseAmount;
            _currentCurseAmount = curseAmount;

            bool isShift = false;
            var shiftDest = CurseShifParam.Instance.Dest;

            // The second step's lambda reads isShift, which the first step sets. Mini characters
            // and decreases therefore get an empty routine, and every other case shows the damage
            // number after SHOW_DAMAGE_DELAY seconds.
            return Routine2.Serial(
                Routine2.Func(() => {
                    _anim.SetBool("isZero", _currentCurseAmount <= 0);
                    // Examples: from 0 the branch is NEW; 3 to 3 is STAY, with no trigger and no
                    // number change; 2 to 5 is MORE (overlay); 5 to 2 is SHIFT (decrease).
                    if (amount == 0)
                    {
                        Status = CurseDisplayStatus.NEW;

                        _curseUI.SetActive(true);

                        // Forces isZero off for the entrance, even when the new count is zero,
                        // overriding the value set just above.
                        _anim.SetBool("isZero", false);
                        _anim.SetTrigger("isTransition");
                        ChangeCurseNum(_currentCurseAmount);
                    }
                    else if (amount == curseAmount)
                    {
                        Status = CurseDisplayStatus.STAY;
                    }
                    else if (amount < curseAmount)
                    {
                        Status = CurseDisplayStatus.MORE;

                        _anim.SetTrigger("isOverlay");
                        ChangeCurseNum(_currentCurseAmount);
                    }
                    else
                    {
                        isShift = true;
                        Status = CurseDisplayStatus.SHIFT;

                        _anim.SetTrigger("isDecrease");
                        ChangeCurseNum(_currentCurseAmount);

                        // The container leaves the UI hierarchy while the shift effect plays. The
                        // callback runs when the CurseShifDisplay object is destroyed, then
                        // reparents the container and restores the scale saved in the constructor.
                        _curseAmountDispContainer.transform.SetParent(null);

                        CurseShifDisplay.Create(shiftDest, _curseUI.transform.position, () => {
                            _curseAmountDispContainer.transform.SetParent(_curseAmountDispContainerParent);
                            _curseAmountDispContainer.transform.localScale = _curseAmountDispContainerScale;
                        });
                    }
                }),

                Routine2.Lazy(() =>
                    (_isMini || isShift)
                        ? Routine2.Empty()
                        : Routine2.Then(SHOW_DAMAGE_DELAY,
                            ShowDamage(target, curseDamage)
                        )
                )
            );
        }

        /// <summary>
        /// Places the number 30 units above the target's origin in global space and shows the
        /// damage as a negative value. It fades in over 0.3 s while y goes from pos.y+10 to pos.y,
        /// holds for 1 s, then fades out over 0.4 s while y goes from pos.y to pos.y-15, and is
        /// hidden at the end. This needs _numDisp, so it runs only for non-mini displays.
        /// </summary>
        private IEnumerator ShowDamage(DisplayObjectContainer target, int curseDmg)
        {
            int topOffset = -15;
            int bottomOffset = 10;
            var pos = target.localToGlobal(new Vector2(0, -30));
            _numDisp.x = pos.x;
            _numDisp.y = pos.y + bottomOffset;
            _numDisp.visible = false;
            _numDisp.Num = -curseDmg;

            return Routine2.Serial(
                Routine2.Func(() => {
                    _anim.SetTrigger("isDamage");
                }),

                Tween.Create(0f, 1f, 0.3f, 0f, Easing.easeInOutExpo)
                    .OnStart(() => {
                        _numDisp.visible = true;
                        _numDisp.alpha = 0f;
                    })
                    .OnUpdate(v => {
                        _numDisp.alpha = v;
                        _numDisp.y = pos.y + bottomOffset * (1f - v);
                    }).ToRoutine(),

                Routine2.Wait(1.0f),

                Tween.Create(1f, 0f, 0.4f, 0f, Easing.easeInOutExpo)
                    .OnStart(() => {
                        _numDisp.visible = true;
                        _numDisp.alpha = 0f;
                    })
                    .OnUpdate(v => {
                        _numDisp.y = pos.y + topOffset * (1f - v);
                        _numDisp.alpha = v;
                    })
                    .OnComplete(() => {
                        // リセット
                        _numDisp.visible = false;
                    })
                    .ToRoutine()
            );
        }

        /// <summary>
        /// The number is added to the 2D overlay display list on the CONTENT layer, not parented to
        /// the curse UI.
        /// </summary>
        private BitmapFontDisplay CreateNumDisp()
        {
            var numDisp = BitmapFontDisplay.Create(NumberStyle.PINK84, Align.CENTER, 0.95f);
            numDisp.Size = NUMBER_SIZE;
            numDisp.name = "curseValue";
            Overlay2DCamera.AddToDisplayList(numDisp, true, Layer.CONTENT);
            return numDisp;
        }

        public void EnableLocationSync()
        {
            if (_sync == null)
            {
                return;
            }
            _sync.enabled = true;
        }

        public void UnableLocationSync()
        {
            if (_sync == null)
            {
                return;
            }
            _sync.enabled = false;
        }
    }
}
