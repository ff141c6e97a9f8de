/*
 * Holds the timing and easing values for damage details in a base class of public fields, plus
 * three subclasses, each reached through one lazily created shared instance. Type1 keeps every
 * default. Type2 and Type3 wait longer before the total, and Type3 also raises Calc_Delay.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
    using UnityEngine;

    /// <summary>
    /// How the damage details of a kind move: when the total shows, where each side's details
    /// stand, and the fade, move and scale of each detail over its duration.
    /// </summary>
    public abstract class Setting_DMGDetail
    {
        /// <summary>
        /// Makes a new curve on each call, so every field of every instance owns its own curve
        /// object.
        /// </summary>
        private static AnimationCurve Linear()
        {
            return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        }

        public float totalDMGDelay = 0.3f;
        public float player_offset_y = -60f;
        public float enemy_offset_y = 60f;
        public float Calc_Delay = 0.2f;

        public float duration = 0.4f;
        public float alpha_begin = 0f;
        public float alpha_end = 1f;
        public float x_begin = 0f;
        public float x_end = 0f;
        public float y_begin = 20f;
        public float y_end = 0f;
        public float scale_begin = 1.2f;
        public float scale_end = 1f;
        public AnimationCurve easing_alpha = Linear();
        public AnimationCurve easing_x = Linear();
        public AnimationCurve easing_y = Linear();
        public AnimationCurve easing_scale = Linear();
    }

    public class Setting_DMGDetail_Type1 : Setting_DMGDetail
    {
        private static Setting_DMGDetail_Type1 _instance;
        /// <summary>
        /// The fields are public and the instance is shared, so a change made through Instance
        /// holds for every later reader.
        /// </summary>
        public static Setting_DMGDetail_Type1 Instance { get { return _instance ?? (_instance = new Setting_DMGDetail_Type1()); } }
    }

    public class Setting_DMGDetail_Type2 : Setting_DMGDetail
    {
        private static Setting_DMGDetail_Type2 _instance;
        public static Setting_DMGDetail_Type2 Instance { get { return _instance ?? (_instance = new Setting_DMGDetail_Type2 { totalDMGDelay = 0.5f }); } }
    }

    public class Setting_DMGDetail_Type3 : Setting_DMGDetail
    {
        private static Setting_DMGDetail_Type3 _instance;
        /// <summary>
        /// Type3 shows the total after 0.6 s instead of 0.3, and uses a Calc_Delay of 0.3 instead
        /// of 0.2.
        /// </summary>
        public static Setting_DMGDetail_Type3 Instance { get { return _instance ?? (_instance = new Setting_DMGDetail_Type3 { totalDMGDelay = 0.6f, Calc_Delay = 0.3f }); } }
    }
}
