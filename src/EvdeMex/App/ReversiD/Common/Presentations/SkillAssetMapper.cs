/*
 * Maps skill ids to asset ids for effects, icons, status icons, text and board effects, reading a
 * JSON text asset loaded once from an asset bundle. Initialize is a coroutine that must finish
 * before Instance can be used, and it leaves Instance null when the asset is missing or empty. A
 * lookup takes two steps: the skill id becomes a map key, the map names a preset, and the preset
 * holds one asset id per SkillAssetType.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using EvdeMex.App.ReversiD.Assets;
using pumpkin.display;
using SimpleJSON;
using UnityEngine;
using UnityTexture = UnityEngine.Texture;

namespace EvdeMex.App.ReversiD.Common.Presentations
{
	public class SkillAssetMapper
	{
		public static SkillAssetMapper Instance { get; private set; }
		private JSONNode _preset;
		private JSONNode _map;

		public static IEnumerator Initialize()
		{
			if (Instance != null)
			{
				yield break;
			}
			AssetBundleLoadAssetOperation request = AssetBundleUtils.LoadBattleParticleMapper();
			while (request.keepWaiting)
				{
					yield return null;
				}
			TextAsset txtAsset = request.GetAsset<TextAsset>();
			if (txtAsset == null || string.IsNullOrEmpty(txtAsset.text))
			{
				yield break;
			}
			Instance = new SkillAssetMapper(txtAsset.text);
		}

		private SkillAssetMapper(string map)
		{
			var json = JSON.Parse(map);
			_preset = json["preset"];
			_map = json["map"];
		}

		internal string GetSkillAssetId(string skillId, SkillAssetType type)
		{
			// Drops a trailing underscore-number suffix, so "abc_S12_3" becomes "abc_S12"; an id
			// with no such suffix, such as "abc_12", is left unchanged.
			var mapKey = Regex.Replace(skillId, "(.*_(S|T|A)?C?\\d+)_\\d+", "${1}");
			var targetPreset = this._map[mapKey];
			if (targetPreset == null)
			{
				return null;
			}
			var map = this._preset[(string)targetPreset];
			if (map == null)
			{
				return null;
			}
			switch (type)
			{
				case SkillAssetType.INVOKE_EFFECT:
					return map["invoke"];
				case SkillAssetType.ICON:
					return map["icon"];
				case SkillAssetType.STATUS_ICON:
					return map["sicon"];
				case SkillAssetType.TEXT:
					return map["text"];
				case SkillAssetType.BOARD_EFFECT:
					return map["board"];
				default:
					return null;
			}
		}
	}
}
