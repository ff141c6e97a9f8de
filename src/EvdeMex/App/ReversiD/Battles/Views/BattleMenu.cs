/*
 * Builds the in-battle pause menu from an SWF asset, and builds the end-of-battle result sequence.
 * BattleMenu picks a content frame by game mode and wraps the frame's named child clips in Btn and
 * ToggleBtn objects. BuildAsPvP or BuildAsQuest then sets the toggle states and adds header text.
 * Show attaches the toggle listeners and puts the menu on the overlay, and Close removes both.
 * BattleResultView creates a dimming clip and one parallel routine, Show, which runs the fade,
 * particles, piece animations and result text, then removes the dim clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Battles.Event;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;

using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    /// <summary>
    /// Menu settings are read back through each toggle's Value. The stamp toggle exists only on
    /// some content frames, so stamp may be null, and every use of it is guarded.
    /// </summary>
    public class BattleMenu : MovieClip
    {
        private readonly ToggleBtn          effect;
        private readonly ToggleBtn          bgm;
        private readonly ToggleBtn          se;
        private readonly ToggleBtn          voice;
        private readonly ToggleBtnColleague stamp;
        /// <summary>
        /// Assigned only in BuildAsQuest, so Initialize(int, int) needs BuildAsQuest to have run
        /// first.
        /// </summary>
        private pumpkin.swf.UnityTTFBitmapTextField progress ; 
              
        public BattleMenu( MovieClip asset, bool isPvP, PvPType pvpType )
        {
            // The background asset itself takes no mouse input; the wrapped buttons are added to
            // this clip after it, so they sit above it.
            asset.mouseEnabled = false;
            addChild( asset );

            var cont = asset.getChildByName<MovieClip>( "cont" );
            // Frame 1 is used outside PvP, frame 3 for a PvP class match, and frame 2 for any
            // other PvP type. The child lookups below run after this jump, against the chosen
            // frame.
            cont.gotoAndStop( isPvP ? ( pvpType == PvPType.CLASS_MATCH ? 3 : 2 ) : 1 );

            // Each ToggleBtn constructor sets Value to false, so every toggle starts off until a
            // Build method sets it.
            effect = new ToggleBtn( cont.getChildByName<MovieClip>( "btn0" ) ); 
            effect.name = "effect";
            addChild( effect );

            bgm = new ToggleBtn( cont.getChildByName<MovieClip>( "btn1" ) );
            bgm.name = "bgm";
            addChild( bgm );

            se = new ToggleBtn( cont.getChildByName<MovieClip>( "btn2" ) );
            se.name = "se";
            addChild( se );

            voice = new ToggleBtn( cont.getChildByName<MovieClip>( "btn3" ) );
            voice.name = "voice";
            addChild( voice );

            // When the chosen frame has no "toggle_stamp" child, stamp stays null.
            var toggle_stamp = cont.getChildByName<MovieClip>( "toggle_stamp" );
            if( toggle_stamp != null )
            {
                stamp = new ToggleBtnColleague( toggle_stamp );
                stamp.name = "stamp";
                addChild( stamp );
            }

            // giveup and close get no listeners here; this class only wraps and names them.
            var giveup = new Btn( cont.getChildByName<MovieClip>( "giveup" ) );
            giveup.name = "giveup";
            addChild( giveup );

            var close = new Btn( cont.getChildByName<MovieClip>( "close" ) );
            close.name = "close";
            addChild( close );
        }
         /// <summary>
         /// The menu is centred on the screen, and the Build methods place text at negative y
         /// offsets from that centre. s equals Screen.height / obj.height, so the final scale makes
         /// the menu 80% of the screen height. For example, with a 1000-high menu on an 800-high
         /// screen, s is 0.8, the scale is 0.64 and the menu ends up 640 high.
         /// </summary>
         public static BattleMenu Create(bool isPvP, PvPType pvpType) {
            
             var asset = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ALERT, "battleMenu");
            var obj = new BattleMenu(asset, isPvP, pvpType);
            obj.x = Screen.width/2;
            obj.y = Screen.height/2;
            var s = 1.0f/(obj.height/Screen.height);
            obj.scaleX = s *0.8f ;
            obj.scaleY = s *0.8f ;
            return obj;
        }
         
        /// <summary>
        /// The stamp toggle shows on when stamps are not muted. The opponent name is placed at y
        /// -385. The mode label goes higher, at -555, and is added only when pvpType is non-empty.
        /// Each call adds new text fields, so this is meant to be called once per menu.
        /// </summary>
        public void BuildAsPvP( string opponentName, bool withEffect,bool enabledBGM, bool enabledSE ,bool enabledVOICE, bool isMuteStamp, string pvpType=null )
        {
            effect.Value = withEffect;
            bgm.Value = enabledBGM;
            se.Value = enabledSE;
            voice.Value = enabledVOICE;
            if( stamp != null )
            {
                stamp.Value = !isMuteStamp;
            }
            var text = ReversidText.CreateTF( FontFace.MODEMIN, 60,ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER, 1.2f, 2f);
            text.width = 800;
            text.height= 120;
            text.x =  -text.width / 2;
            text.y = -385;
            text.text = opponentName;
            addChild(text);
            if( !String.IsNullOrEmpty( pvpType ) )
            {
                var text2 = ReversidText.CreateTF( FontFace.MODEMIN, 35,ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER, 1.2f, 0f);
                text2.width = 800;
                text2.height= 100;
                text2.x =  -text2.width / 2;
                text2.y = -555;
                text2.text = pvpType;
                addChild(text2);
            }
            
        }
        /// <summary>
        /// Adds four text fields: area name, stage name, stage label and an empty progress line.
        /// The progress line is filled later by Initialize(waveId, battleTotal).
        /// </summary>
        public void BuildAsQuest(bool enabledBGM, bool enabledSE ,bool enabledVOICE, bool reqEffect,string areaName, string stageName, Env env, int areaID ,string stageID)
        {
            bgm.Value = enabledBGM;
            se.Value = enabledSE;
            voice.Value = enabledVOICE;
            effect.Value=reqEffect;
            var text = ReversidText.CreateTF( FontFace.MODEMIN, 36,ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER, 1.2f, 2f);
            text.width = 800;
            text.height= 60;
            text.x =  -text.width / 2;
            text.y = -558;
            text.text = areaName;
            addChild(text);
            
            var text2 = ReversidText.CreateTF( FontFace.MODEMIN, 58,ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER, 1.2f, 0f);
            text2.width = 800;
            text2.height= 100;
            text2.x =  -text2.width / 2;
            text2.y = -496;
            text2.text = stageName;
            addChild(text2);
            
            var text3 = ReversidText.CreateTF( FontFace.MARVERICK, 30,ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER, 1.2f, 2f);
            text3.width = 800;
            text3.height= 400;
            text3.x =  -text2.width / 2;
            text3.y = -392;
            // Event stages show a fixed label. Otherwise, for example, areaID 3 and stageID "5"
            // give "AREA3  STAGE5".
            text3.text = ( env == Env.EVENT ) ? "EVENT STAGE" : string.Format("AREA{0}  STAGE{1}",areaID,stageID);
            addChild(text3);
            
            progress = ReversidText.CreateTF( FontFace.MARVERICK, 72, ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER, 1.2f, 2f);
            progress.width = 800;
            progress.height= 100;
            progress.x =  -text2.width / 2;
            progress.y = -320;
            addChild(progress);
            
        }

        public void Initialize( )
        {
        }
        public void Initialize( int waveId, int battleTotal )
        {
            // For example, waveId 2 and battleTotal 5 give "BATTLE 2/5". The overload without
            // parameters has an empty body.
            progress.text= string.Format("BATTLE {0}/{1}", waveId, battleTotal );
            Initialize();
        }
        /// <summary>
        /// Listeners are attached here, not in the constructor, so toggles react only while the
        /// menu is shown. Each Show adds another MOUSE_DOWN listener, so each Show should be paired
        /// with one Close, or a tap will flip a toggle twice.
        /// </summary>
        public void Show()
        {
            effect.Initialize();
            bgm.Initialize();
            se.Initialize();
            voice.Initialize();
            if( stamp != null )
            {
                stamp.Initialize();
            }
            
            Overlay2DCamera.AddToDisplayList( this , false, Layer.STAGE);
        }
        /// <summary>
        /// Listeners are removed before the menu leaves the display list, so taps never reach the
        /// hidden toggles. Destroy does nothing beyond this.
        /// </summary>
        public void Close()
        {
            effect.Reset();
            bgm.Reset();
            se.Reset();
            voice.Reset();
            if( stamp != null )
            {
                stamp.Reset();
            }
            UniSWFUtils.RemoveFromDisplayList( this );
        }
        public void Destroy()
        {
            Close();
        }
    }
    
    public class Btn : MovieClip
    {
        public Btn( MovieClip asset )
        {
            addChild( asset );
            mouseChildrenEnabled = false;
        
        }
    }
    /// <summary>
    /// The on/off state lives in the wrapped clip's frame rather than in a field: frame 2 means on
    /// and frame 1 means off.
    /// </summary>
    public class ToggleBtn : MovieClip
    {
        protected readonly MovieClip mc;
        public ToggleBtn( MovieClip asset )
        {
            addChild( asset );
            mc = asset;
            mouseChildrenEnabled = false;
            Value = false;
        }

        public bool Value
        {
            get { return mc.currentFrame == 2; }
            set
            {                
                mc.gotoAndStop( value == true ? 2 : 1); 
            }
        }                  
        
        public virtual void Initialize()
        {
            // Each press flips the state by moving the clip to the other frame.
            addEventListener( MouseEvent.MOUSE_DOWN , ( e ) =>
            {
                Value = !Value;
            });
        }
        public virtual void Reset()
        {
            // This removes every MOUSE_DOWN listener on this clip, not only the one added in
            // Initialize.
            removeAllEventListeners( MouseEvent.MOUSE_DOWN );
        }
    }
    public class ToggleBtnColleague : ToggleBtn , IColleague
    {
        public ToggleBtnColleague( MovieClip asset ) : base( asset )
        {            
        }
        /// <summary>
        /// Does not call the base method, so a tap does not flip the value directly. It only sends
        /// a message through TouchEventMediator, and the value changes in Receive when the mediator
        /// delivers it.
        /// </summary>
        public override void Initialize( ) 
        {
            TouchEventMediator.Instance.AddColleague( this );
            addEventListener( MouseEvent.MOUSE_DOWN , OnMouseDownHandler);
        }

        /// <summary>
        /// base.Reset already removes the MOUSE_DOWN listeners; DestroyColleague also unregisters
        /// from the mediator, and removing the listeners a second time has no further effect.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            DestroyColleague();
        }
        private void OnMouseDownHandler( CEvent e ) 
        {
            SendMessage( new UniSWFTouchMessage( BattleUIEvent.TapStampToggleButton ,  this , e ) );
        }
        
        #region IColleague
        public void SendMessage( ITouchMessage message = null ) 
        {
            TouchEventMediator.Instance.Listen( message );
        }

        /// <summary>
        /// On a stamp-toggle tap, this toggle takes the opposite of the sender's current Value,
        /// which assumes the sender is a ToggleBtn. When the sender is this toggle, the result is a
        /// flip.
        /// </summary>
        public void Receive( ITouchMessage message ) 
        {
            if( message.TouchEvent == BattleUIEvent.TapStampToggleButton )
            {
                Value = ! ((ToggleBtn) message.Colleague ).Value ;
            }
            else if( message.TouchEvent == BattleUIEvent.Destroy )
            {
                DestroyColleague();
            }
        }
        
        public bool Receivable
        {
            get{
                return true;
            }
        }

        public void DestroyColleague()
        {
            TouchEventMediator.Instance.RemoveColleague( this );
            removeAllEventListeners( MouseEvent.MOUSE_DOWN );
        }
        #endregion
    }
    public class BattleResultView 
    {
        public BattleResultView( BattleResult result, Region winRegion, IBattleUI winUI, IBattleUI loseUI)
        {
            // CLEAR counts as a win, just like WIN.
            bool isWin = result == BattleResult.WIN || result == BattleResult.CLEAR;

            dark = LinkageSWF.CreateMovieClip( LinkageSWF.BATTLE_UI, "dark" );

            // Scales the dim clip to the screen width against a 1024-wide layout. It is placed 191
            // layout units down and fills the remaining height less 546 units. For a 2048x1536
            // screen: scaleX is 2, y is 382, containerHeight is 768 and height is (768-546)*2 =
            // 444. It starts fully transparent.
            dark.scaleX = Screen.width / 1024f;
            dark.y = 191 * dark.scaleX;
            var containerHeight = (1f / dark.scaleX) * Screen.height;
            dark.height = (containerHeight - 546f) * dark.scaleX;
            dark.alpha = 0;
            UniSWFUtils.AddToDisplayList(dark, false, Layer.BACKGROUND);

            // Show is only built here; the caller has to iterate it. PieceEffects, ShowTypo and
            // ShowDark are not iterator methods, so their bodies run now, during construction.
            // ShowParticle is an iterator, so its body waits until Show is iterated. Inside the
            // Then group, the steps run in the order written, so the dim clip is removed only
            // after the typography and the optional 2-second wait on a win.
            Show = Routine2.Parallel(
                ShowDark(dark, isWin),
                ShowParticle( result ),
                PieceEffects(winRegion, winUI, loseUI, isWin),
                Routine2.Func(AbstractClockView.HideAll),
                Routine2.Then(0.5f,
                    ShowTypo(result),
                    Routine2.Wait(isWin ? 2f : 0f),
                    Routine2.Func(Destroy)
                )
            );
        }
        public static BattleResultView Create( BattleResult result,Region winRegion, IBattleUI winUI, IBattleUI loseUI )
        {
            return new BattleResultView( result , winRegion , winUI ,  loseUI );
        }

        public System.Collections.IEnumerator Show { get; private set; } // ゲーム終了演出
        
        /// <summary>
        /// Does nothing unless the result is WIN or CLEAR. WIN, or CLEAR in first-play or PvP mode,
        /// uses the Win particle with 3f. Any other CLEAR uses the Clear particle with 4f.
        /// </summary>
        private System.Collections.IEnumerator ShowParticle( BattleResult result )
        {
            if (result != BattleResult.WIN && result != BattleResult.CLEAR)
            {
                yield break;
            }

            GameObject particle = null;
            if (result == BattleResult.WIN || ApplicationSettings.IsGameModeFirstPlay || ApplicationSettings.IsGameModePvP)
            {
                var gameObj = BattleEmbededResourceLoader.Load<GameObject>( BattleEmbededResource.Win );
                particle = UnityUtils.CreateParticle(gameObj, 16, 3f);
            }
            else if (result == BattleResult.CLEAR)
            {
                var gameObj = BattleEmbededResourceLoader.Load<GameObject>( BattleEmbededResource.Clear );
                particle = UnityUtils.CreateParticle( gameObj, 16,   4f);
            }
            if ( particle != null )
            {
                OverlayParticlesCamera.AddGameObject(particle, UnityUtils.WorldToScreen(new Vector3(0, 1.1f, 0)));

                // Setting z to 50 after the particle is added to the overlay fixes its depth.
                var pos = particle.transform.position;
                pos.z = 50f;
                particle.transform.position = pos;
            }
        }

        /// <summary>
        /// The lookup of pieces by region is taken when this method runs, so it reflects the board
        /// at construction time. It yields nothing if either UI is missing.
        /// </summary>
        private System.Collections.IEnumerator PieceEffects(Region winRegion, IBattleUI winUI, IBattleUI loseUI, bool isWin)
        {
            if (winUI == null || loseUI == null)
            {
                return Routine2.Empty();
            }

            var pieces = GameBoardView.Instance.AllCells.Where(cell => cell.HasPiece).Select(cell => cell.Piece).ToLookup(piece => piece.Region);

            return Routine2.Parallel(
                Routine2.Then(0.5f, winUI.Win()),
                loseUI.Lose(),
                Routine2.Func(()=>
                {
                    // Piece.Win runs only on a win, but the winning UI's Win and the losing UI's
                    // Lose are started either way.
                    pieces[winRegion].ToList().ForEach(piece =>
                    {
                        if(isWin)
                        {
                            piece.Win();
                        }
                    });
                }
                ),
                Routine2.Parallel(
                    pieces[BattleUtils.InvertRegion(winRegion)].Select(piece=>Routine2.Then(UnityEngine.Random.value * 0.3f, Routine2.Func(piece.Lose))).Cast<System.Collections.IEnumerator>()
                ),
                Routine2.Func(()=>
                {
                    AudioManager.PlayAudioEvent("sfx_btl035");
                })   
            );
        }

        private System.Collections.IEnumerator ShowTypo(BattleResult result)
        {
            // LOSE maps to DeathPvP in PvP mode and to Lose elsewhere. Any result other than WIN,
            // LOSE or CLEAR maps to None and shows no text.
            var waveResult = result == BattleResult.WIN ? WaveDisplayType.Win
                : result == BattleResult.LOSE ? (ApplicationSettings.IsGameModePvP ? WaveDisplayType.DeathPvP : WaveDisplayType.Lose)
                : result == BattleResult.CLEAR ? WaveDisplayType.Clear
                : WaveDisplayType.None;
            if (waveResult == WaveDisplayType.None)
            {
                return Routine2.Empty();
            }

            var wave = new WaveDisplay(waveResult);
            return wave.PlayAndRemove();
        }
        
        #region DarkMove
        private MovieClip dark;
        public void Destroy()
        {
            UniSWFUtils.RemoveFromDisplayList(dark);
        }
        /// <summary>
        /// Without initialised lights, this step is empty. On a win, the dim clip fades from alpha
        /// 0 to 1 over 0.4. Otherwise the dim clip stays invisible, and LightsManager.Revert() is
        /// called as soon as this method runs, at construction time.
        /// </summary>
        private System.Collections.IEnumerator ShowDark(DisplayObject mc, bool isWin)
        {
            return !LightsManager.IsInitialize ?
            Routine2.Empty():
            isWin ?
            Tween.Create(0, 1, 0.4f, 0, Easing.easeInOutExpo)
                .OnUpdate((float v) => { mc.alpha = v; })
                .ToRoutine()
            : (System.Collections.IEnumerator)LightsManager.Revert();
        }
        #endregion 
    }
}
