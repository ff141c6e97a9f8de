/*
 * Builds the class panel for the result screen. The constructor snapshots the proxy through
 * ClassInfoMediatorDTO, assembles an experience view and a class plate, and queues their
 * animations into one serial routine, which StartEffect returns for the caller to run. The queue
 * always begins with the experience build and an initial point task. It adds a class-up or
 * class-down plate effect when the class changed, and a second point task when the class point
 * changed. Touch is disabled for the whole panel.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Models.ClassMatch;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views.ClassMatch.StageEffect;
using pumpkin.display;
using System.Collections;

namespace EvdeMex.App.ReversiD.Views.ClassMatch.Mediator
{
    // ClassInfoMediatorが生成時に受け取るデータ
    public class ClassInfoMediatorDTO
    {
        public ClassMatchId ClassMatchIdBefore { get; private set; }
        public ClassMatchId ClassMatchIdAfter { get; private set; }
        public bool IsClassUp { get; private set; }
        public bool IsClassDown { get; private set; }
        public ClassMatchRegistDTO ClassMatchRegistDTO { get; private set; }

        /// <summary>
        /// Copies the flags and class IDs out of the proxy at construction, so later changes to the
        /// proxy do not reach the panel.
        /// </summary>
        public ClassInfoMediatorDTO(ClassMatchRegistProxy proxy)
        {
            ClassMatchIdBefore = proxy.ClassMatch.ClassMatchRegistBefore.ClassID;
            ClassMatchIdAfter = proxy.ClassMatch.ClassMatchRegistAfter.ClassID;
            IsClassUp = proxy.IsClassUp;
            IsClassDown = proxy.IsClassDown;
            ClassMatchRegistDTO = new ClassMatchRegistDTO(proxy.ClassMatch);
        }
    }

    // 対戦結果に表示するクラスの状況を表示する
    public class ClassInfoMediator : MovieClip
    {
        private ClassPlateStageEffect _classPlateStageEffect;
        private ClassMatchExpView _classMatchExpView;
        /// <summary>
        /// Filled only by the constructor; its order is build, first point task, plate effect, then
        /// second point task.
        /// </summary>
        private Utils.Routine2 _effectTask = Routine2.Serial();

        private readonly float PLATE_VIEW_MARGIN = -20f;
        /// <summary>
        /// Tablets place the experience view 80 units up instead of 40.
        /// </summary>
        private readonly float EXP_VIEW_Y = UnityUtils.IsTablet ? -80 : -40;

        public ClassInfoMediator(ClassInfoMediatorDTO dto)
        {
            var movie = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "battleClear");
            var expMovie = movie.getChildByName<MovieClip>("exp");

            // The point label is moved from the "cup" clip into the exp clip before
            // ClassMatchExpView wraps it.
            var otherMovie = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cup");
            var labelGetPoint = otherMovie.getChildByName<MovieClip>("labelGetPoint");
            expMovie.addChild(labelGetPoint);

            this._classMatchExpView = new ClassMatchExpView(expMovie);
            _classMatchExpView.x = 0.0f;
            _classMatchExpView.y = EXP_VIEW_Y;
            if (UnityUtils.IsTablet)
            {
                _classMatchExpView.scaleX = _classMatchExpView.scaleY = 0.8f;
            }

            this.addChild(_classMatchExpView);

            _effectTask.Add(_classMatchExpView.Build());
            _effectTask.Add(_classMatchExpView.ClassMatchPointTask(dto.ClassMatchRegistDTO, false, true));
            
            // The plate first shows the class before the battle; the up or down effect switches it
            // to the class after.
            this._classPlateStageEffect = new ClassPlateStageEffect(null);
            _classPlateStageEffect.SetClassId(dto.ClassMatchIdBefore);
            this.addChild(_classPlateStageEffect);

            // 中央になるように座標移動
            _classPlateStageEffect.x = _classPlateStageEffect.width / 2 * -1;
            // Centres the plate on the panel's origin, then lifts it by 20 units.
            _classPlateStageEffect.y = (_classPlateStageEffect.height / 2 * -1) + PLATE_VIEW_MARGIN;

            // A class up is checked first, so if both flags were set only the class-up effect
            // would be queued.
            if (dto.IsClassUp)
            {
                this._classPlateStageEffect.BuildForClassUP(dto.ClassMatchIdAfter);
                _effectTask.Add(this._classPlateStageEffect.StartClassUpEffect());
            }
            else if (dto.IsClassDown)
            {
                this._classPlateStageEffect.BuildForClassDown(dto.ClassMatchIdAfter);
                _effectTask.Add(this._classPlateStageEffect.StartClassDownEffect(this._classMatchExpView, dto.ClassMatchRegistDTO));
            }

            if (!dto.ClassMatchRegistDTO.IsEqualToAfterClassPoint)
            {
                _effectTask.Add(_classMatchExpView.ClassMatchPointTask(dto.ClassMatchRegistDTO, false, false));
            }

            // 操作不能なエフェクト中は表示リソースが複数ある
            this.mouseEnabled = mouseChildrenEnabled = false;     // press, drag など touchイベント

        }

        public IEnumerator StartEffect()
        {
            // Returns the same routine instance that the constructor filled.
            return _effectTask;
        }

        /// <summary>
        /// The plate effect is disposed, but the experience view reference is only cleared; all
        /// children are then removed.
        /// </summary>
        public void Dispose()
        {
            if (null != _classPlateStageEffect)
            {
                _classPlateStageEffect.Dispose();
                _classPlateStageEffect = null;
            }
            if (null != _classMatchExpView)
            {
                this._classMatchExpView = null;
            }

            this.removeAllChildren();
        }

    }
}
