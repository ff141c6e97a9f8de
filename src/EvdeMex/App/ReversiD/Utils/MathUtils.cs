/*
 * Pure numeric helpers: unclamped interpolation, a signed angle on the XZ plane, spring velocity
 * steps, a quadratic Bezier, easing curves, and decimal digit counts. The random helpers draw from
 * UnityEngine.Random. GetBoolWithWeight turns a probability into a two-entry integer table and
 * passes it to GetRandomIndex.
 */
using System;
using System.Linq;
using System.Xml.Schema;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Utils
{
    public class MathUtils
    {
        /// <summary>
        /// from から　to　に向かうベクトルを取得
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Vector3 Vector3Lerp(Vector3 from, Vector3 to, float t)
        {
            // t is not clamped: 0 gives from, 1 gives to, and 2 goes past to by the same distance
            // again.
            Vector3 v = to - from;
            return v * t + (from);
        }

        /// <summary>
        /// v1から　v2　への角度を取得
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static float AngleVec2(Vector3 v1, Vector3 v2)
        {
            // y is ignored and both vectors are projected onto XZ. The result is in degrees in
            // (-180,180], with its sign taken from CrossProduct. For example, (1,0,0) to (0,0,1)
            // gives cross 1 and dot 0, so the result is 90.
            var pv1 = new Vector2(v1.x, v1.z);
            var pv2 = new Vector2(v2.x, v2.z);
            pv1.Normalize();
            pv2.Normalize();

            return Mathf.Atan2(CrossProduct(pv1, pv2), Vector2.Dot(pv1, pv2)) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// 外積（クロス積）を求める
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static float CrossProduct(Vector2 v1, Vector2 v2)
        {
            // The z component of the 3D cross product of (x,y,0) vectors. It is positive when v2
            // lies counterclockwise of v1.
            return v1.x * v2.y - v2.x * v1.y;
        }

        /// <summary>
        /// バネ
        /// </summary>
        /// <param name="p">現在の地点</param>
        /// <param name="trg">引っ張る場所</param>
        /// <param name="v">速度</param>
        /// <param name="f"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public static float Spring(float p, float trg, float v, float f, float s)
        {
            // Returns the next velocity, not a position: (v + (trg-p)*s)*f. With p 0, trg 10, v 0,
            // s 0.1 and f 0.9, the result is 0.9, which the caller adds to its position.
            var range = trg - p;

            var time = range * s;

            v += time;

            v *= f;
            return v;
        }

        /// <summary>
        /// バネ
        /// </summary>
        /// <param name="p">現在の地点</param>
        /// <param name="trg">引っ張る場所</param>
        /// <param name="v">速度</param>
        /// <param name="f"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public static Vector2 Spring(Vector2 p, Vector2 trg, Vector2 v, float f, float s)
        {
            // Same step as the float overload, applied per component.
            var range = trg - p;

            var time = range * s;

            v += time;

            v *= f;
            return v;
        }

        /// <summary>
        /// バネ
        /// </summary>
        /// <param name="p">現在の地点</param>
        /// <param name="trg">引っ張る場所</param>
        /// <param name="v">速度</param>
        /// <param name="f"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public static Vector3 Spring(Vector3 p, Vector3 trg, Vector3 v, float f, float s)
        {
            var range = trg - p;

            var time = range * s;

            v += time;

            v *= f;
            return v;
        }

        /// <summary>
        /// 二次ベジェ曲線
        /// </summary>
        /// <param name="t"></param>
        /// <param name="achr1"></param>
        /// <param name="ctrl"></param>
        /// <param name="achr2"></param>
        /// <returns></returns>
        public static Vector2 Bezier2(float t, Vector2 achr1, Vector2 ctrl, Vector2 achr2)
        {
            // t=0 gives achr1, t=1 gives achr2, and t=0.5 gives 0.25·achr1 + 0.5·ctrl +
            // 0.25·achr2.
            var per = 1 - t;
            var x_val = t * t * achr2.x + 2 * t * (per) * ctrl.x + (per) * (per) * achr1.x;
            var y_val = t * t * achr2.y + 2 * t * (per) * ctrl.y + (per) * (per) * achr1.y;
            return new Vector2(x_val, y_val);
        }

        public static float easeInQuad(float start, float end, float value)
        {
            // value is the progress: 0 gives start and 1 gives end. end is reused to hold the
            // distance.
            end -= start;
            return end * value * value + start;
        }

        public static float easeOutQuad(float start, float end, float value)
        {
            end -= start;
            // Equals distance×(2v−v²), so progress 0.5 reaches 75%.
            return -end * value * (value - 2) + start;
        }

        public static float easeInOutQuad(float start, float end, float value)
        {
            // Doubling the progress gives each half its own quadratic: 0.25 reaches 12.5% and 0.5
            // reaches 50%.
            value /= .5f;
            end -= start;
            if (value < 1) return end / 2 * value * value + start;
            value--;
            return -end / 2 * ((value) * (value - 2) - 1) + start;
        }

        public static float easeOutExpo(float start, float end, float value)
        {
            end -= start;
            // Reaches end only approximately: at value 1 the result is start +
            // distance×(1−1/1024). easeInExpo likewise starts at start + distance/1024 when value
            // is 0.
            return end * (-Mathf.Pow(2, -10 * value / 1) + 1) + start;
        }

        public static float easeInExpo(float start, float end, float value)
        {
            end -= start;
            return end * Mathf.Pow(2, 10 * (value / 1 - 1)) + start;
        }

        public static bool GetBoolWithWeight(float weight)
        {
            // Weights are multiplied by 100 and truncated, so 0.25 becomes 25 against 75, and
            // 0.004 becomes 0, which always returns false.
            if (weight >= 1f) return true;
            if (weight < 0f) return false;

            var booldata = new WeightDataObject[]
		    {
		        new WeightDataObject(true,  weight),
		        new WeightDataObject(false, (1 - weight))
		    };

            var weightTable = booldata.Select(x => (int)(x.Weight * 100f)).ToArray();
            var num = GetRandomIndex(weightTable);
            return (booldata[num].Result);
        }

        public static int GetRandomIndex(params int[] weightTable)
        {
            // Negative weights count as 0. An integer from 1 to total inclusive is drawn, and each
            // weight is subtracted in turn until one is at least what remains. With {1,3}, a draw
            // of 3 passes 1, leaves 2, and picks index 1. Zero weights are never picked, and an
            // all-zero table returns -1.
            var weights = weightTable.Select(weight => (weight < 0) ? 0 : weight).ToArray();
            var totalWeight = weights.Sum();

            var randomWeight = UnityEngine.Random.Range(1, totalWeight + 1);

            var index = -1;
            for (var i = 0; i < weights.Length; i++)
            {
                if (weights[i] >= randomWeight)
                {
                    index = i;
                    break;
                }
                randomWeight -= weights[i];
            }

            return (index);
        }

        public static int GetDigit(int value)
        {
            // Counts decimal digits with floor(log10)+1, so 999 gives 3 and 1000 gives 4. Zero is
            // handled separately because Log10(0) is negative infinity.
            if (value == 0) return 1;
            return (int)Mathf.Log10(value) + 1;
        }
        
    }

    /// <summary>
    /// Pairs a result with its probability weight for GetBoolWithWeight.
    /// </summary>
    class WeightDataObject
    {
        /// <summary>
        /// 結果
        /// </summary>
        public bool Result { get; private set; }

        /// <summary>
        /// 当選を確立
        /// </summary>
        public float Weight { get; private set; }

        public WeightDataObject(bool result, float weight)
        {
            Result = result;
            Weight = weight;
        }
    }
}
