/*
 * Turns releases of the Escape, Menu or Home key into back actions, from a singleton that persists
 * across scenes. A release is handled at the start of the next enabled frame. The handler
 * registered most recently with RegisterOneShot receives it and is removed; if none is registered,
 * every BackEvent subscriber is notified instead. Setting Enabled to false suspends both detection
 * and handling.
 */
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;
using System;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Services
{
    public class HardKeyBackEventArgs : EventArgs
    {
        // Constructor.
        public HardKeyBackEventArgs()
        {
        }
    }

    public class HardKeyInputService : MonoBehaviour
    {
        private static HardKeyInputService mInstance;

        /// <summary>
        /// Starts with an empty handler so invoking it needs no null check, even with no
        /// subscribers.
        /// </summary>
        private event EventHandler<HardKeyBackEventArgs> BackEvent = (sender, args) => { };

        private bool mBackSelected;
        private List<IHardKeyBackable> mHighPriortyOneShotStack =
            new List<IHardKeyBackable>();


        /**
    	 * インスタンス.
    	 */
        public static HardKeyInputService Instance
        {
            get { return mInstance; }
        }

        private void Awake()
        {
            // インスタンスを生成し、シングルトンの生成・破棄を管理する.
            if (mInstance != null)
            {
                // A second instance destroys its own GameObject, so only the first stays as the
                // singleton.
                UnityEngine.Object.Destroy(this.gameObject);
                return;
            }

            DontDestroyOnLoad(this.gameObject);
            mInstance = this;

            Enabled = true;
        }

        private void Start()
        {
            Test();
        }

        // Update is called once per frame.
        void Update()
        {
            if (Enabled == false)
            {
                return;
            }

            // Handling runs one frame after detection, since the flag set below is read on the
            // next Update. While Enabled is false a pending flag stays set and fires once
            // re-enabled.
            if (mBackSelected)
            {
                Back();

                mBackSelected = false;
            }

            // Check for the back key.
            if ( UnityEngine.Input.GetKeyUp(KeyCode.Escape) ||
                 UnityEngine.Input.GetKeyUp( KeyCode.Menu ) ||
    			 UnityEngine.Input.GetKeyUp( KeyCode.Home ) )
            {
                mBackSelected = true;
            }


        }

        public bool Enabled { get; set; }

        /**
    	 * ハードキーバックイベント登録.
    	 */

        public void RegisterBackEvent(EventHandler<HardKeyBackEventArgs> action)
        {
            // Removing first stops a handler from being added twice, so one key press calls it
            // once.
            UnregisterBackEvent(action);

            BackEvent += action;
        }
        /**
    	 * ハードキーバックイベント解除.
    	 */

        public void UnregisterBackEvent(EventHandler<HardKeyBackEventArgs> action)
        {
            BackEvent -= action;
        }
        /**
    	 * スタックに優先ハードキーバックイベントハンドラを登録する. 
    	 * UnregisterOneShotが呼ばれるまでスタックから取り出すことができない.
    	 **/
        public void RegisterOneShot(IHardKeyBackable target)
        {
            // Removing before adding moves a target that is already registered to the top of the
            // stack.
            UnregisterOneShot(target);

            mHighPriortyOneShotStack.Add(target);
        }
        /**
    	 * スタックから優先ハードキーバックイベントハンドラを登録解除する.
    	 **/
        public void UnregisterOneShot(IHardKeyBackable target)
        {
            if (mHighPriortyOneShotStack.Contains(target))
            {
                mHighPriortyOneShotStack.Remove(target);
            }
        }

        /**
    	 * スタックから優先ハードキーバックイベントハンドラを全て登録解除する.
         * 
    	 **/
        public void UnregisterAllOneShot()
        {
            mHighPriortyOneShotStack.Clear();
        }

        /**
    	 * ハードウェアバックキー押下の処理.
    	 */
        private void Back()
        {
            if (mHighPriortyOneShotStack.Count != 0)
            {
                // The last entry is the most recent. It is removed before its callback runs, so
                // the handler can register itself again from inside the callback.
                IHardKeyBackable target = mHighPriortyOneShotStack[mHighPriortyOneShotStack.Count - 1];
                UnregisterOneShot(target);

                target.OnTapHardKeyBackButton();
                return;
            }

            // Broadcast only when the stack is empty; any one-shot handler takes the press
            // instead.
            BackEvent(this, new HardKeyBackEventArgs());
            Test();
        }

        private void Test()
        {
        }

    }
}
