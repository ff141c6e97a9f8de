/*
 * Decides whether the player moves first by the game mode in ApplicationSettings; an unknown mode
 * or an unset enemy map type raises an exception.
 */
using System;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Environment
{
    public class StandardGameInitiative : IGameInitiative
    {
        /* PUBLIC METHODS
         * **************************/

        public StandardGameInitiative()
        {
            
        }
        
        //先行後攻を決める
        //クエストの場合：魔界ならプレイヤーの後攻、天界ならプレイヤーが先攻
        //PvPの場合	：ランダムな値が0.5以上ならプレイヤー先行、それ以外はプレイヤーの後攻
        public bool DecideAttackFirst()
        {
            var battleEnv = BattleEnvironment.Instance;
	    Env mapType = battleEnv.GetMapType(CellType.ENEMY);
	    
	    // The map check runs before the mode is looked at, so even PvP or tutorial modes throw
	    // when the enemy map type is Env.NULL.
	    if(mapType == Env.NULL){
		    throw new Exception("invalid value:"+mapType);
	    }
        
	        // PvE 第一戦目は戦う敵によって先行後攻が変わる
			if (ApplicationSettings.IsGameModeQuest)
            {
				// Quest is checked first: the player leads only against a HEAVEN map, and any
				// other map puts the enemy first.
				return mapType == Env.HEAVEN;
            }
			// PvP
			else if (ApplicationSettings.IsGameModePvP)
			{
				return DecideInitiative_PvP();
			}
			// HowToBattle はチュートリアル用などでプレイヤーが必ず先行
			else if (ApplicationSettings.IsGameModeHowToBattle)
			{
				return true;
			}
			// 新規プレイヤーは敵先行で固定
			else if (ApplicationSettings.IsGameModeFirstPlay)
			{
				return false;
			}
			throw new Exception("invalid PvE type:"+ApplicationSettings.GameMode);
        }

        //PvP時の先行絵後攻決定
        //ランダムな値が0.5以上なら先行　それ未満ならば後攻
        private bool DecideInitiative_PvP()
        {
            return UnityEngine.Random.value >= 0.5f;
        }
    }
}
