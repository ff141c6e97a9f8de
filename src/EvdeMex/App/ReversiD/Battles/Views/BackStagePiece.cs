/*
 * Shows one card in the player's backstage on the display list as a DisplayObjectContainer. Most
 * of its states (selected, prevented, confused, aura) are only flags, set either directly or by
 * routines that set them when run. BuildTumbnail loads the card's piece material asynchronously
 * and draws it beneath the other children. Curse takes a display from
 * BattleObjectPool.CurseMiniPool and gives it back when the curse is cleared.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
    using System.Collections;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Battles.Presentations;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Presentations;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.display;

    /// <summary>
    /// 控えの駒（プレイヤー）
    /// A card in the player's backstage: its image, whether it leads the deck or came as a
    /// helper, and its states (chosen, locked, its skill prevented, confused, cursed).
    /// </summary>
    public class BackStagePiece : DisplayObjectContainer, IBackStagePiece
    {
        private bool _isLock;
        private bool _isPrevented;
        private bool _isConfused;

        public static BackStagePiece Create(string uqid, string assetID, Region region, Tribe tribe, string skillUqId)
        {
            return new BackStagePiece(uqid, assetID, region, tribe, skillUqId);
        }

        /// <summary>
        /// Both UqID and CardUqId start as uqid, but only UqID can be changed later, so CardUqId
        /// keeps the id the piece was created with. The piece stays hidden until Show runs.
        /// </summary>
        private BackStagePiece(string uqid, string assetID, Region region, Tribe tribe, string skillUqId)
        {
            UqID = uqid;
            CardUqId = uqid;
            AssetId = assetID;
            Region = region;
            Tribe = tribe;
            SkillUqId_Primary = skillUqId;
            name = uqid;
            visible = false;
        }

        public string UqID { get; set; }
        public string AssetId { get; private set; }
        public string CardUqId { get; private set; }
        public string SkillUqId_Primary { get; private set; }
        public Region Region { get; private set; }
        public Tribe Tribe { get; set; }
        public bool IsLeader { get; set; }
        public bool IsHelper { get; set; }
        public bool IsSelected { get; private set; }
        public bool IsAuraShown { get; private set; }
        public CurseDisplay CurseDisplay { get; private set; }
        public SkillNameDisplay AuraNameDisplay { get; private set; }

        public void SetPosition(float px, float py)
        {
            x = px;
            y = py;
        }

        public IEnumerator Select()
        {
            return Routine2.Func(() => IsSelected = true);
        }

        public IEnumerator UnSelect()
        {
            return Routine2.Func(() => IsSelected = false);
        }

        /// <summary>
        /// The card's piece image (its "Piece" material) drawn on the piece.
        /// </summary>
        public IEnumerator BuildTumbnail()
        {
            // If the material is already available, it is drawn straight away. Otherwise the
            // routine waits for the request, and if the request fails, the piece is left without a
            // picture.
            var request = AssetBundleUtils.LoadCharaMaterial(AssetId, "Piece");
            var mat = request.GetMaterial();
            if (mat == null)
            {
                yield return request;
                if (request.error != null)
                {
                    yield break;
                }
                mat = request.GetMaterial();
            }
            var thumbnail = new Sprite();
            // The picture goes in at index 0, so children such as the aura name display stay in
            // front of it.
            addChildAt(thumbnail, 0);
            UniSWFUtils.DrawMaterial(mat, thumbnail);
        }

        public IEnumerator Show(float delay, bool reqPopupAnim, bool withSE)
        {
            // The piece becomes visible after the delay.
            return Routine2.Then(delay, Routine2.Func(() => visible = true));
        }

        public void ShowAura()
        {
            IsAuraShown = true;
        }

        public void HideAura()
        {
            IsAuraShown = false;
        }

        /// <summary>
        /// The piece of the side that won hops.
        /// </summary>
        public IEnumerator Win()
        {
            // A short zoom up to 1.2 times its size and back.
            return BasicAnimation.ZoomUp(this, 1f, 1f, 1.2f, 0.15f, 0.3f);
        }

        public IEnumerator Lose()
        {
            return Routine2.Func(() => visible = false);
        }

        public void AddAuraNameDisplay(SkillNameDisplay disp)
        {
            AuraNameDisplay = disp;
            // A null display is stored as null and nothing is added to the display list.
            if (disp != null)
            {
                addChild(disp);
            }
        }

        public IEnumerator EternalPrevent()
        {
            return Routine2.Func(() => _isPrevented = true);
        }

        public IEnumerator Prevent()
        {
            return Routine2.Func(() => _isPrevented = true);
        }

        public IEnumerator UnPrevent()
        {
            return Routine2.Func(() => _isPrevented = false);
        }

        public bool IsPrevented { get { return _isPrevented; } }

        public bool IsLock { get { return _isLock; } }

        public void Lock(bool useIcon = true)
        {
            _isLock = true;
        }

        public void UnLock()
        {
            _isLock = false;
        }

        public IEnumerator Confuse()
        {
            return Routine2.Func(() => _isConfused = true);
        }

        public void ClearConfusion()
        {
            _isConfused = false;
        }

        public bool IsConfused { get { return _isConfused; } }

        /// <summary>
        /// The curse's count over the piece (a display of BattleObjectPool's); a damage of -1
        /// clears it.
        /// </summary>
        public IEnumerator Curse(int curseDamage, int curseAmount)
        {
            // -1 stands for clearing the curse. The display goes back to the pool when the routine
            // runs, not when Curse is called.
            if (curseDamage == -1)
            {
                return Routine2.Func(() =>
                {
                    if (CurseDisplay != null)
                    {
                        BattleObjectPool.CurseMiniPool.Return(CurseDisplay);
                    }
                    CurseDisplay = null;
                });
            }
            // The first curse takes a display from the pool, and later curses reuse it until the
            // curse is cleared.
            if (CurseDisplay == null)
            {
                CurseDisplay = BattleObjectPool.CurseMiniPool.New();
            }
            return CurseDisplay.DoEffect(this, curseDamage, CardUqId, curseAmount);
        }

        public void Destroy()
        {
            // The aura flag is cleared and event listeners are removed before the piece is taken
            // off the display list.
            HideAura();
            removeAllEventListeners();
            UniSWFUtils.RemoveFromDisplayList(this);
        }
    }
}
