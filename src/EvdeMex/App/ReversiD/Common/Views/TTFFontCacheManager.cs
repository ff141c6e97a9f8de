/*
 * Keeps hidden bitmap text fields on a Stage, one per font face and size within each scene key. It
 * adds to them every character a scene registers. Initialize must supply the stage before Register
 * or UnRegister, which otherwise throw. Register creates fields lazily and appends only characters
 * not yet present; UnRegister blanks a scene's fields, removes them from the stage and forgets
 * them. A shared instance is exposed through Instance, though the public constructor also allows
 * separate ones.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Common.Views
{
    public class TTFFontCacheManager
    {
        public enum SceneKey
        {
            BATTLE,
            BATTLE_LOAD,
            ALERT
        }

        private Stage stage;
        private Dictionary<SceneKey, Dictionary<string, UnityTTFBitmapTextField>> tfCache;

        private static TTFFontCacheManager _instance;
        public static TTFFontCacheManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TTFFontCacheManager();
                }
                return _instance;
            }
        }

        public TTFFontCacheManager() { }

        public void Initialize(Stage s)
        {
            this.stage = s;
        }

        public void Register(string str, string fontface, int size, SceneKey key)
        {
            // A null string returns before the stage check, so it never throws even when
            // Initialize was not called.
            if (str == null)
            {
                return;
            }

            if (this.stage == null)
            {
                throw new UnassignedReferenceException("使用前にStageへの参照を渡して下さい");
            }
            if (this.tfCache == null)
            {
                this.tfCache = new Dictionary<SceneKey, Dictionary<string, UnityTTFBitmapTextField>>();
            }
            if (!this.tfCache.ContainsKey(key))
            {
                this.tfCache.Add(key, new Dictionary<string, UnityTTFBitmapTextField>());
            }


            UnityTTFBitmapTextField tf;

            if (this.tfCache[key].ContainsKey(this.GetKey(fontface, size)) == true)
            {
                tf = this.tfCache[key][this.GetKey(fontface, size)];
            }
            else
            {
                tf = CreateNewTextField(fontface, size);
                this.tfCache[key].Add(this.GetKey(fontface, size), tf);
            }

            // Each character is appended only if missing. Registering "abca" then "bd" skips the
            // second a and the b, leaving "abcd".
            var chars = str.ToCharArray();

            for (var i = 0; i < chars.Length; i++)
            {
                if (!tf.text.Contains(chars[i].ToString()))
                {
                    tf.text += chars[i].ToString();
                }
            }
        }

        public void UnRegister(SceneKey key)
        {
            if (this.stage == null)
            {
                throw new UnassignedReferenceException("使用前にStageへの参照を渡して下さい");
            }

            if (this.tfCache == null)
            {
                return;
            }

            if (!this.tfCache.ContainsKey(key))
            {
                return;
            }

            // The loop runs over a copy of the entries; afterwards the inner dictionary is emptied
            // but the scene key stays in tfCache.
            this.tfCache[key].ToList().ForEach(p =>
            {
                if (p.Value != null)
                {
                    p.Value.text = string.Empty;
                    this.stage.removeChild(p.Value);
                }
            });
            this.tfCache[key].Clear();
        }

        private UnityTTFBitmapTextField CreateNewTextField(string fontface, int size)
        {
            var tf = new UnityTTFBitmapTextField();

            TextFormat tf_1_format = new TextFormat();
            tf_1_format.wordWrap     = true;
            tf_1_format.font         = fontface;
            tf_1_format.size         = size;
            tf.textFormat            = tf_1_format;

            // The field is placed far outside the visible area so it sits on the stage without
            // being seen.
            tf.y = -100000;

            this.stage.addChild(tf);

            return tf;
        }

        /// <summary>
        /// Builds the inner cache key; font face "X" at size 24 gives "X_24".
        /// </summary>
        private string GetKey(string fontface, int size)
        {
            return fontface + "_" + size;
        }
    }
}
