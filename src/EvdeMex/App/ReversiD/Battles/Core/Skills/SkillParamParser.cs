/*
 * Reads typed values from a skill parameter JSON node that may hold param, var and const sections.
 * Parse finds the node through ExtractJsonNode and converts its text to the requested type. It
 * returns the supplied fallback whenever the node or key is missing or the conversion fails, then
 * applies an optional post-step. Plain keys are looked up in param, then var, then const. Dotted
 * keys walk nested objects in the same section order.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{

    /// <summary>
    /// SkillParameterにあるデータを解釈するUtility系クラス。
    /// チェック関数と、値取得にきれいに分ける意味も込め
    /// staticメソッドでのみ構成しています。
    /// </summary>
    public class SkillParamParser
    {
        public SkillParamParser()
        {
        }

        /// <summary>
        /// posteffect is applied to whatever _Parse returns, including the fallback value.
        /// </summary>
        public static T Parse<T>(string key, SimpleJSON.JSONNode param, T fallThrow, Func<T, T> posteffect = null)
        {
            T origin = _Parse(key, param, fallThrow);
            return (posteffect == null) ? origin : posteffect(origin);
        }

        /// <summary>
        /// Without a fallback, a missing or unreadable value gives the type's default.
        /// </summary>
        public static T Parse<T>(string key, SimpleJSON.JSONNode param)
        {
            return Parse<T>(key, param, default(T));
        }

        private static T _Parse<T>(string key, SimpleJSON.JSONNode param, T fallThrow)
        {
            if (param == null)
                return fallThrow;

            if (string.IsNullOrEmpty(key))
                return fallThrow;

            var textValue = ExtractValue(key, param);
            if (textValue == null)
                return fallThrow;

            Type t = typeof(T);
            // Nullable types convert through their underlying type, so int? parses like int.
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t.IsEnum)
            {
                // Enum names are matched after upper-casing, so "heal" and "Heal" both map to a
                // member named HEAL. Members with lowercase names and numeric strings never match
                // and give the fallback.
                if (Enum.IsDefined(t, textValue.ToUpperInvariant()))
                    return (T)Enum.Parse(t, textValue.ToUpperInvariant());
                
                return fallThrow;
            }

            //少数の場合には、整数表現として取得する 2018/10/25
            if ( t.Name == "Int32" && textValue.Contains("."))
            {
                textValue = textValue.Split('.')[0];
            }
            
            try
            {
                // Invariant culture fixes "." as the decimal separator regardless of locale, and
                // any conversion exception returns the fallback.
                return (T)Convert.ChangeType(textValue, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return fallThrow;
            }
        }

        private static string ExtractValue(string key, SimpleJSON.JSONNode param)
        {
            SimpleJSON.JSONNode nextParam = ExtractJsonNode(key, param);
            return nextParam == null ? null : nextParam.Value;
        }

        /// <summary>
        /// アクセスパス名に.を持つキーから、次の子供のところより開始し再度マッチング
        /// 最下層まで真ならやり直し
        /// </summary>
        public static SimpleJSON.JSONNode ExtractJsonNode(string key, SimpleJSON.JSONNode param)
        {
            var _const = param["const"];
            var _var = param["var"];
            var _param = param["param"];
            
            // A key such as "a.b.c" is treated as a path of nested children. A plain key returns
            // the first section that contains it.
            if (key.Contains("."))
            {   
                var path = key.Split('.').ToList();
                return SearchNestNode(path, _param, _var, _const);
            }

            if (_param != null && _param[key] != null)
                return _param[key];

            if (_var != null && _var[key] != null)
                return _var[key];

            if (_const != null && _const[key] != null)
                return _const[key];

            return null;
        }

        /// <summary>
        /// A section whose first segment exists but whose deeper path fails does not end the
        /// search. For example, "a.b" with param.a lacking b still finds var.a.b.
        /// </summary>
        private static SimpleJSON.JSONNode SearchNestNode(List<string> path, SimpleJSON.JSONNode parameter, SimpleJSON.JSONNode variable, SimpleJSON.JSONNode constant)
        {
            var pathname = path[0];

            if (parameter != null && parameter[pathname] != null)
            {
                // GetRestPath modifies the list it is given, so param and var receive copies,
                // while const, checked last, may consume the original.
                var result = SearchNode_internal(GetRestPath(new List<string>(path)), parameter[pathname]);
                if (result != null)
                    return result;
            }

            if (variable != null && variable[pathname] != null)
            {
                var result = SearchNode_internal(GetRestPath(new List<string>(path)), variable[pathname]);
                if (result != null)
                    return result;
            }

            if (constant != null && constant[pathname] != null)
            {
                var result = SearchNode_internal(GetRestPath(path), constant[pathname]);
                if (result != null)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Mutates and returns the same list, with its first segment dropped.
        /// </summary>
        private static List<string> GetRestPath(List<string> path)
        {
            path.RemoveAt(0);
            return path;
        }

        /// <summary>
        /// Recursive descent: an empty path returns the current node, and a missing child at any
        /// level returns null.
        /// </summary>
        private static SimpleJSON.JSONNode SearchNode_internal(List<string> path, SimpleJSON.JSONNode json)
        {
            if (path.Count == 0)
                return json;

            var pathname = path[0];

            if (json != null && json[pathname] != null)
            {
                return SearchNode_internal(GetRestPath(path), json[pathname]);
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// SkillResultにReferenceが含まれているか、判定する用のComparer
    /// 2017/12/26 作成
    /// </summary>
    public class SkillComparer : IEqualityComparer<ISkill>
    {
        /// <summary>
        /// Two distinct instances are equal only when UqId and IsPrimary match, both SkillDef
        /// values are non-null and their simple type names match.
        /// </summary>
        public bool Equals(ISkill x, ISkill y)
        {
            //Nullや参照の一致の場合は、特に評価することはなく、真 or 偽を返す。
            if (ReferenceEquals(x, y))
                return true;

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                return false;

            return x.UqId == y.UqId 
                && x.IsPrimary == y.IsPrimary
                && x.SkillDef != null
                && y.SkillDef != null
                && x.SkillDef.GetType().Name == y.SkillDef.GetType().Name;
        }

        public int GetHashCode(ISkill product)
        {
            //Nullの場合は0
            if (ReferenceEquals(product, null))
                return 0;

            // XOR of the hashes of UqId, IsPrimary and the type name of the skill object itself,
            // not of its SkillDef.
            return product.UqId.GetHashCode() ^ product.IsPrimary.GetHashCode() ^ product.GetType().Name.GetHashCode();
        }
    }

}
