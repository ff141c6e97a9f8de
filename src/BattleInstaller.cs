/*
 * Registers the battle scene's services with the Zenject container, so that constructors asking
 * for these types receive the implementations chosen here. The environment and static master data
 * come from existing singleton objects, bound by instance. The constant, chat, initiative,
 * presentation, random-seed and record services are created once and then reused. GameMaster is
 * the only transient binding, so every resolve of GameMaster yields a new object.
 */
using UnityEngine;
using Zenject;

using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Chat;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Factories;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Common.Interfaces;

public class BattleInstaller : Installer
{
	/// <summary>
	/// The container calls this while it is being set up. The binding lifetimes differ: AsCached
	/// reuses one instance per binding, AsSingle one instance per contract in the container, and
	/// AsTransient builds a new instance on every request.
	/// </summary>
	public override void InstallBindings()
	{
        // アプリケーションバトル環境設定
        var battleEnv = EvdeMex.App.ReversiD.Battles.Environment.BattleEnvironment.Instance;
        // FromInstance hands out the existing BattleEnvironment object rather than a new one. Any
        // state set on it elsewhere is therefore what every injected IBattleEnv sees.
        this.Container.Bind<IBattleEnv>().FromInstance(battleEnv).AsCached();

        // 静的データ（資産、石）情報（マスター）設定
        var staticData = EvdeMex.App.ReversiD.Common.Models.StaticData.Instance;
        // StaticData works the same way: its shared Instance is the object injected wherever
        // IStaticData is requested.
        this.Container.Bind<IStaticData>().FromInstance(staticData).AsCached();

        //バトル定数設定
        this.Container.Bind<IBattleConstant>().To<StandardBattleConstant>().AsCached();

        // チャット設定
        this.Container.Bind<IBattleChat>().To<StandardBattleChat>().AsSingle();

        // ゲームイニシアチブ・バトル環境初期化設定
        this.Container.Bind<IGameInitiative>().To<StandardGameInitiative>().AsSingle();

        // プレゼンテーションビジターファクトリー設定
        this.Container.Bind<IPresentationVisitorFactory>().To<StandardPresentationVisitorFactory>().AsSingle();
        
        // ターン状態プリゼンテーション設定
        this.Container.Bind<ITurnStatePresentation>().To<TurnStatePresentation>().AsSingle();

        // 乱数生成ファクトリー設定
        this.Container.Bind<IRandomSeedGenFactory>().To<StandardRandomSeedGenFactory>().AsSingle();

        // バトルレコード設定
        this.Container.Bind<BattleRecords>().FromInstance(new BattleRecords()).AsCached();

        // バトル設定
        this.Container.Bind<Battle>().AsCached();

        // ゲームマスター設定
        this.Container.Bind<GameMaster>().AsTransient();
    }
}
