/*
 * A singleton loading screen shown before battles. Instance creates it hidden and adds it to the
 * CONTENT layer. Show then sets up the loading bar, waits for the tips view, places the message
 * and attention clips between the navigation bar and the tips, fades the screen in and starts an
 * endless loop of message animations. Hide fades everything out and calls Destroy, which tears
 * down the children and clears the singleton so the next Instance builds a fresh screen.
 * SetNavLabel must run before Show lays out the message, because that step reads nav.height.
 */
using EvdeMex.App.ReversiD.Bridge;
using System.Collections;

using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Interfaces;
using pumpkin.events;
using EvdeMex.App.ReversiD.Common.Essentials;
/// <summary>
/// 対戦系画面開始の際のローディング画面.
/// </summary>
public class PvPLoadingView : MovieClip, EvdeMex.App.ReversiD.Common.Interfaces.IDisplay
{
    /// <summary>
    /// Set by the Instance getter and cleared in Destroy; MessageTask also stops once it becomes
    /// null.
    /// </summary>
    private static PvPLoadingView instance = null;
    private readonly DisplayObjectContainer bg;
    private readonly MovieClip message;
    private readonly MovieClip attention;
    private DisplayObjectContainer nav = null;
    private IDestroyable Tips = null;
    private PvPLoadingView()
    {
        // The screen ignores all mouse input, both on the container and on its children.
        this.mouseEnabled = this.mouseChildrenEnabled = false;
        bg = MainBattleBridge.CreateCommonBG(true);
        message = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PVP, "message");
        message.gotoAndStop(1);
        message.alpha = 0;
        // messageY is the resting y that the message animation slides to and from; LayoutMessage
        // replaces this first guess of 20% of screen height.
        messageY = message.y = Screen.height * 0.2f;
        addChild(message);

        attention = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PVP, "pvpAttetion");
        //　位置調整はLayoutっていうメソッドでやっているので、ここらへんは不要かも
        addChild(attention);
        //初期は不可視に.
        this.visible = false;
    }

    private static PvPLoadingView Create()
    {
        PvPLoadingView instance = new PvPLoadingView();
        // The container origin is the horizontal screen centre, so children use offsets from it,
        // for example nav.x = -nav.width / 2.
        instance.x = Screen.width / 2;
        UniSWFUtils.AddToDisplayList(instance, true, Layer.CONTENT);
        return instance;
    }

    /// <summary>
    /// ローディングバーを提供.
    /// </summary>
    public IProgressView Loading
    {
        get;
        private set;
    }

    /// <summary>
    /// シングルトンなインスタンス取得.
    /// </summary>
    public static PvPLoadingView Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Create();
            }
            return instance;
        }
    }

    /// <summary>
    /// ナビゲーションバーのラベル変更.
    /// </summary>
    /// <param name="type">PvPType.</param>
    public void SetNavLabel(PvPType type)
    {
        nav = MainBattleBridge.CreateNavigationBar("對戰準備", type);
        nav.scaleX = nav.scaleY = 1.0f / UniSWFUtils.fluidScale;
        // Inserted just below the current topmost child, so the last-added clip stays above the
        // bar.
        addChildAt(nav, this.numChildren - 1);
        nav.x = nav.width / 2 * -1;
    }

    /// <summary>
    /// 進捗状況を設定.
    /// </summary>
    public float Progress
    {
        get
        {
            // Reads 0 until SetupLoading has created the bar; writes are dropped until then.
            return Loading != null ? Loading.Progress : 0;
        }

        set
        {
            if(Loading != null)
            {
                this.Loading.Progress = value;
            }
        }
    }

    /// <summary>
    /// 画面を表示.
    /// </summary>
    /// <returns>The show.</returns>
    public IEnumerator Show()
    {
        // Order matters: both layout steps return early unless Tips exists, and LayoutAttention
        // reads the message.y that LayoutMessage sets.
        return Routine2.Serial(
            Routine.Func(SetupLoading),
            SetupTips(),
            Routine2.Func(LayoutMessage),
            Routine2.Func(LayoutAttention),
            ShowCountainer(),
            Routine2.Func(()=>{
                StartMessageTask();
            })
        );
    }

    /// <summary>
    /// 画面を閉じる.
    /// </summary>
    /// <returns>The stop.</returns>
    public IEnumerator Hide()
    {
        return Tween.Create(0, 1, 0.4f, 0, Easing.easeInOutExpo)
            .OnUpdate(v => {
                this.alpha = 1 - v;
                // bg lives on the display list separately from this container, so it needs its own
                // alpha to fade with it.
                bg.alpha = alpha;
            })
            .OnComplete(() => {
                Destroy();
            })
            .ToRoutine();
    }

    /// <summary>
    /// ヒントビュー開放.
    /// </summary>
    private void ReleaseTips()
    {
        if (Tips != null)
        {
            this.Tips.Destroy();
            this.Tips = null;
        }
    }

    /// <summary>
    /// 削除.
    /// </summary>
    public void Destroy()
    {
        if (this.nav != null)
        {
            MainBattleBridge.DestroyAppDisplayObjectContainer(nav);
        }

        if(Loading != null)
        {
            Loading.Destroy();
        }
        Loading = null;

        // Besides stopping the loop, this removes the message, so MessageTask's stage check also
        // fails.
        StopMessageTask();
        UniSWFUtils.RemoveFromDisplayList(this);
        UniSWFUtils.RemoveFromDisplayList(bg);
        ReleaseTips();
        // Lets the Instance getter create a new screen next time.
        instance = null;
    }

    /// <summary>
    /// Tipsビューのセットアップ.
    /// </summary>
    /// <returns>The tips.</returns>
    private IEnumerator SetupTips()
    {
        // The tips view is built only once; its callback stores it and centres it horizontally 500
        // scaled units above the screen bottom.
        return Tips != null ? Routine2.Empty() :
            MainBattleBridge.CreateTipsView(this, tips =>
            {
                this.Tips = tips;
                DisplayObject child = tips as DisplayObject;
                LayoutChild(child, (Screen.width - child.width) / 2, 500);

            });
    }

    /// <summary>
    /// ローディングバーのセットアップ.
    /// </summary>
    private void SetupLoading()
    {
        if(this.Loading != null)
        {
            return;
        }
        
        this.Loading = MainBattleBridge.CreateLoadingBar(null);
        var child = this.Loading as DisplayObject;
        // A bar that is not a DisplayObject stays as Loading for progress updates but is never
        // added to the screen.
        if(child == null)
        {
            return;
        }
        addChild(child);
        LayoutChild(child, 0, 70);

        this.Loading.Progress = 0;
    }

    private void LayoutChild(DisplayObject child, float globalX, float offsetY)
    {
        if (child == null)
        {
            return;
        }
        // Undoes the fluid scale so the child keeps its authored size.
        child.scaleX = child.scaleY = 1.0f / UniSWFUtils.fluidScale;
        // The y value is measured up from the bottom: with height 1920, offsetY 70 and fluidScale
        // 2, the global y is 1780 before conversion to local coordinates.
        Vector2 pos = new Vector2(globalX, Screen.height - offsetY * UniSWFUtils.fluidScale);
        pos = this.globalToLocal(pos);
        child.x = pos.x;
        child.y = pos.y;
    }

    private void LayoutMessage()
    {
        DisplayObjectContainer tips = Tips as DisplayObjectContainer;
        if (tips == null) return;

        // Re-attaches the message, which StopMessageTask removes from the display list.
        UniSWFUtils.AddToDisplayList(this, true, Layer.CONTENT);
        addChild(message);

        Vector2 navPos = new Vector2(0, nav.height);
        navPos = this.localToGlobal(navPos);

        Vector2 tipsPos = new Vector2(0, tips.y);
        tipsPos = tips.parent.localToGlobal(tipsPos);

        // Midpoint between the nav bottom and the tips top, for example 100 and 900 give 500.
        Vector2 targetPos = navPos + (tipsPos - navPos) / 2;
        targetPos = message.parent.globalToLocal(targetPos);
        messageY = message.y = targetPos.y;

    }
    private float messageY;

    private void LayoutAttention()
    {
        DisplayObjectContainer tips = Tips as DisplayObjectContainer;
        if (tips == null) return;

        Vector2 messagePos = new Vector2(Screen.width / 2, message.y + message.height);
        messagePos = this.localToGlobal(messagePos);

        Vector2 tipsPos = new Vector2(0, tips.y);
        tipsPos = this.localToGlobal(tipsPos);

        // 40% of the gap below the message: a message bottom at 600 and tips at 900 give 720.
        Vector2 targetPos = messagePos + (tipsPos - messagePos) * 0.4f;
        
        targetPos = this.globalToLocal(targetPos);
        
        attention.x = message.x;
        attention.y = targetPos.y;
    }


    //--- 以下演出用のやつ ---

    /// <summary>
    /// コンテナ要素を表示.
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowCountainer()
    {
        // Already visible means no fade-in; otherwise alpha is zeroed before the screen becomes
        // visible, so it does not flash at full opacity.
        return visible ? Routine2.Empty() :
            Tween.Create(0, 1, 0.4f, 0, Easing.easeInOutExpo)
            .OnStart(() => {
                this.visible = true;
                this.alpha = 0;
                bg.alpha = 1.0f;
            })
            .OnUpdate(v => {
                this.alpha = v;
            })
            .ToRoutine();
    }
    /// <summary>
    /// Non-null while the message loop runs; it stops StartMessageTask from starting a second loop.
    /// </summary>
    Routine2 messageTask = null;

    private void StartMessageTask()
    {
        if (messageTask != null) return;
        messageTask = Routine2.FromEnumerator(MessageTask());
        UnityUtils.StartCoroutine(messageTask);
    }

    public void StopMessageTask()
    {
        if(messageTask != null)
        {
            messageTask.Stop();
        }
        messageTask = null;
        UniSWFUtils.RemoveFromDisplayList(message);
    }

    private IEnumerator MessageTask()
    {
        int count = 0;
        while(this.message.stage != null && instance != null)
        {
            bool waiting = true;

            // The first pass shows frame 1, set in the constructor; later passes pick a random
            // frame.
            if (count++ > 0)
            {
                float tf = UnityEngine.Random.value;
                // For example, Random.value 0.42 with 5 frames gives CeilToInt(2.1) = 3.
                int ti = Mathf.CeilToInt(tf * message.totalFrames);

                message.gotoAndStop(ti);
            }

            // ShowMessage runs as its own coroutine; this loop polls the waiting flag each frame
            // until the callback clears it.
            UnityUtils.StartCoroutine(
                ShowMessage(() => {
                    waiting = false;
                })
            );

            

            while(waiting)
            {
                yield return null;
            }
        }
    }
    private IEnumerator ShowMessage(System.Action callback)
    {
        // One cycle fades in while sliding from 50 above messageY, holds through Routine2.Wait(3),
        // fades out sliding to 50 below, and then signals the loop.
        return Routine2.Serial(
            Tween.Create(0, 1, 0.4f, 0, Easing.easeInOutExpo)
                .OnUpdate(v =>
                {
                    message.alpha = v;
                    // At v = 0 the message sits at messageY - 50; at v = 1 it rests at messageY.
                    message.y = (1 - v) * -50 + messageY;
                })
                .ToRoutine(),
            Routine2.Wait(3),
            Tween.Create(0, 1, 0.4f, 0, Easing.easeInOutExpo)
                .OnUpdate(v =>
                {
                    message.alpha = 1 - v;
                    message.y = v * 50 + messageY;
                })
                .ToRoutine(),
            Routine2.Func(callback)
        );
    }
}
