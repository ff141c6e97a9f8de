/*
 * Merges damage numbers within a turn. One factory serves the player and one the enemy, and each
 * keeps one SubTotalDMGDisplay per HP_ModifierType. A new turn number clears that side's cache, so
 * the first hit of a type in a turn creates a display and later hits of that type are added to it.
 * The display is added to the 2D overlay on every call.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Utils;

using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Common.Essentials;
namespace EvdeMex.App.ReversiD.Battles.Views
{
	/// <summary>
	/// ダメージ表示
	/// FXの種類毎に、バトルスキルの表示を細分化して、表示する処理
	/// </summary>
	class SubTotalDMGDisplayFactory
	{
		//プレイヤー向け
		private static SubTotalDMGDisplayFactory _factory_player = new SubTotalDMGDisplayFactory();
		//敵向け
		private static SubTotalDMGDisplayFactory _factory_enemy = new SubTotalDMGDisplayFactory();

		
		//現在のターン数を保存しておく(DamageFXでスキルごと毎に違うインスタンスを使用するため、
		//このターン数が変わったときだけ、SubTotalDMGDisplayFactoryをリセットする workaroundのため）  		
		private int _currentTurn = 0;
		// FXごとの表示用クラスを保持
		private Dictionary<HP_ModifierType, SubTotalDMGDisplay> _cache = new Dictionary<HP_ModifierType, SubTotalDMGDisplay>();
		private SubTotalDMGDisplayFactory() { }

		internal static SubTotalDMGDisplay Create(HP_ModifierType fxType, HP_DamagePresentationVO value, PlayerType pType, int turnCount)
		{
			// Any type other than PLAYER uses the enemy factory.
			var factory = pType == PlayerType.PLAYER ? _factory_player : _factory_enemy;
			return factory.Create(fxType, value, turnCount);
		}

		/// <param name="fxType">Fx type.</param>
		/// <param name="value">Value.</param>
		private SubTotalDMGDisplay Create(HP_ModifierType fxType, HP_DamagePresentationVO value, int turnCount)
		{
			//ターン数が違ったら、リセットする
			if (_currentTurn != turnCount)
			{
				// Example: two calls in turn 3 with the same type give one display, and the second
				// appends its value. A call in turn 4 clears the cache first and starts a new
				// display.
				Reset_Internal();
			}
			//現在のターンを更新しておく
			_currentTurn = turnCount;
			//指定したFXに該当した表示クラスにダメージを流していく
			SubTotalDMGDisplay display = null;
			if(_cache.ContainsKey(fxType))
			{ 
				display = _cache[fxType];
				display.AppendNum(value);
			}else
			{
				display = new SubTotalDMGDisplay(fxType, value);
				_cache[fxType] = display;
			}

			Overlay2DCamera.AddToDisplayList(display, false, Layer.CONTENT);

			return display;
		}

		//インスタンスレベルでのリセット
		private void Reset_Internal()
		{
			/** 
			 * 現状サブトータル表示は都度工作クラスが生成されて表示しているのでここでキャッシュをクリアしても
			 * 各々に影響はない. HPを一括で非表示にする現在の実装では問題ないと判断する
			 * 
			**/
			_cache.Clear();
		}

		/// <summary>
		/// Clears both sides at once, whatever turn they hold.
		/// </summary>
		public static void Reset()
		{
			_factory_player.Reset_Internal();
			_factory_enemy.Reset_Internal();
		}
	}
}
