/*
 * Keeps a coroutine waiting for a given number of keepWaiting polls.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Assets
{
    public class WaitForFrames : CustomYieldInstruction
    {
        /// <summary>
        /// Each poll lowers the count by one; a count of zero or less ends the wait on the first
        /// poll.
        /// </summary>
        private float m_FrameCount;

        /// <summary>
        /// フレーム待機コルーチン
        /// </summary>
        /// <param name="frameCount">待機フレーム数</param>
        public WaitForFrames(int frameCount)
        {
            m_FrameCount = frameCount;
        }

        /// <summary>
        /// 待機コルーチンを動かすフラグ
        /// </summary>
        public override bool keepWaiting { get { return m_FrameCount-- > 0; } }
    }
}
