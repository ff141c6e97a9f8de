/*
 * Debug helpers that place cards and pieces on the battle board directly. UpdateTurnStateMachine
 * and SetPieceWithChara write a card into a model cell, set its skills' location, build a
 * ModelVisitor from the GameMaster's registries and register skills on the turn state machine.
 * SetPieceWithChara and CreatePiece return a coroutine that loads character assets and attaches
 * them to the board view. SetPiece only sets a cell's region and places or flips a pooled piece.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using System;
using System.Collections;
using UnityEngine;

public static class DevTools
{
	public static void UpdateTurnStateMachine(GameMaster gm, Region region, IBattleCard card, int col, int row,
		bool reqSkillParticle = false, bool reqDetailVeiw = false)
	{
		var b = gm.Board;
		var c = b[col, row];
		c.Region = region;
		c.RegisterCard(card);

		// The flip line list holds only the placed cell, as its head.
		var flipLines = new FlipLineList();
		flipLines.RegisterHead(c);

		var loc = new Location(col, row);
		card.Skill_Primary.SetLocation(loc);
		card.Skill_Secondary.SetLocation(loc);

		// These decks follow gm.CurrentRegion rather than the region argument.
		var pDeck = gm.GetDeckByRegion(gm.CurrentRegion);
		var eDeck = gm.GetDeckByRegion(gm.CurrentRegion.InvertRegion());

		var visitor = new ModelVisitor(region,
			card,
			pDeck,
			eDeck,
			gm.Board,
			gm.Battle,
			gm.PlayersRegion,
			gm.OpponentsRegion,
			flipLines,
			99,
			gm.BuffRegistry,
			gm.PenetrateRegistory,
			gm.ConfusionRegistry,
			gm.ChargedValueRegistry,
			gm.ProtectionCounter,
			gm.SummonsRegistory,
			gm.Constant,
			gm.FlipCounter,
			null,
			null,
			gm.TrapComboStatusManager,
			new CurseExtractor(gm.TStateMachine, gm.PlayersDeck, gm.OpponentsDeck),
		    null);
		var sm = gm.TStateMachine;

		sm.RegisterSkill(card.Skill_Secondary);
		// The secondary skill and the END state handling run before the primary is checked, so
		// they still happen when the primary is a NullSkillDef and the method returns early.
		var endState = sm.GetState("END");

		endState.CreateSkillThenRegisterInvokeAndRemove(visitor, sm, region);

		var mainSkillDef = card.Skill_Primary;
		if (mainSkillDef is NullSkillDef) return;

		mainSkillDef.Override_Condition_Start("AlwaysSuccess");
		if (mainSkillDef.Type == SkillType.UNDEAD)
		{ //召喚スキル
			mainSkillDef = SkillUtils.ReplaceSkillDefForClockSkill(mainSkillDef);

			var summonSkill = SkillFactory.Create(mainSkillDef);
			visitor.TrapComboStatusManager.Register(summonSkill);

			// The summon skill goes on the "3F" state and on each state in InvokeTiming, then into
			// AllSkills before its lifetime skill is created and the machine is traversed.
			var battleState = sm.GetState("3F");

			battleState.RegisterInvokingSkill(summonSkill);

			mainSkillDef.InvokeTiming.ForEach(state =>
			{
				sm.GetState(state).RegisterInvokingSkill(summonSkill);
			});

			sm.AllSkills.Add(summonSkill);
			TurnState.CreateLifeTimeSkillIfNeed(summonSkill, sm, visitor);

			sm.Traverse(visitor, null, null);
		}
		else if (mainSkillDef.Type == SkillType.CURSE)
		{
			mainSkillDef = SkillUtils.ReplaceSkillDefForClockSkill(mainSkillDef);

			var curseSkill = SkillFactory.Create(mainSkillDef);
			// Only a kept curse is registered on "5I" and its timing states. This branch never
			// traverses the state machine.
			if (curseSkill.IsKeep)
			{
				var protectionCounterState = sm.GetState("5I");
				protectionCounterState.RegisterInvokingSkill(curseSkill);

				mainSkillDef.InvokeTiming.ForEach(state =>
				{
					sm.GetState(state).RegisterInvokingSkill(curseSkill);
				});

				sm.AllSkills.Add(curseSkill);
				TurnState.CreateLifeTimeSkillIfNeed(curseSkill, sm, visitor);

			}

			// The clone with IsDead cleared is registered on "2M" whether or not the curse is
			// kept.
			var syntheticCurseSkill = curseSkill.Clone();
			syntheticCurseSkill.IsDead = false;

			var disturbState = sm.GetState("2M");
			disturbState.RegisterInvokingSkill(syntheticCurseSkill);
		}
		else
		{
			sm.RegisterSkill(mainSkillDef);
			sm.Traverse(visitor, null, null);
		}
	}

	public static IEnumerator CreatePiece(GameMaster gameMaster, Region region, IBattleCard card, int col, int row,
		bool reqSkillParticle = false, bool reqDetailVeiw = false, Action<GamePiece> callback = null)
	{

		// The method has no yield, so these lookups run at call time. Only the steps passed to
		// Routine2.Serial run later, in order. The existing piece is reused and the model cell is
		// left unchanged.
		var boardView = GameBoardView.Instance;
		var b = gameMaster.Board;

		var c = b[col, row];

		var loc = new Location(col, row);
		var piece = boardView[c.Col, c.Row].Piece;


		return Routine2.Serial(

			BattleWarmup.CreateCharaAssetPool(gameMaster.Battle.WaveID,
				card,
				region,
				region == gameMaster.PlayersRegion,
				gameMaster.SummonsRegistory,
				reqDetailVeiw,
				reqSkillParticle, piece),

			Routine2.Func(() =>
			{
				// Retrieval depends on the first step having built the pool for this wave ID and
				// card UqId.
				var pool = BattleWarmup.RetrieveCharaAssetPool(gameMaster.Battle.WaveID, card.UqId);
				var chara = pool.Chara;
				boardView.AttachChara(loc, chara, SubstanceMode.CAMERAZOOM);
				piece.SetTrapStatus(card.Skill_Primary.IsTrap, false);
			}),

			Routine2.Func(() =>
			{
				if (callback != null) { callback(piece); }

			}));
	}
	public static IEnumerator SetPieceWithChara(GameMaster gm, Region region, IBattleCard card, int col, int row,
		bool reqSkillParticle = false, bool reqDetailVeiw = false, Action<GamePiece> callback = null)
	{
		// Model changes, skill registration and the traversal run at call time. Asset loading and
		// view updates wait until the returned coroutine runs.
		var b = gm.Board;
		var cell = b[col, row];
		cell.Region = region;
		cell.RegisterCard(card);

		var flipLines = new FlipLineList();
		flipLines.RegisterHead(cell);

		var loc = new Location(col, row);
		card.Skill_Primary.SetLocation(loc);
		card.Skill_Secondary.SetLocation(loc);

		// Unlike UpdateTurnStateMachine, the primary skill is registered as it is, with no
		// NullSkillDef check and no UNDEAD or CURSE branch.
		var mainSkill = card.Skill_Primary;
		mainSkill.Override_Condition_Start("AlwaysSuccess");
		gm.TStateMachine.RegisterSkill(mainSkill);

		gm.TStateMachine.RegisterSkill(card.Skill_Secondary);

		var visitor = new ModelVisitor(region,
			card,
			gm.PlayersDeck,
			 gm.OpponentsDeck,
			gm.Board,
			gm.Battle,
			gm.PlayersRegion,
			gm.OpponentsRegion,
			flipLines,
			99,
			gm.BuffRegistry,
			gm.PenetrateRegistory,
			gm.ConfusionRegistry,
			gm.ChargedValueRegistry,
			gm.ProtectionCounter,
			gm.SummonsRegistory,
			gm.Constant,
			gm.FlipCounter,
			null, null, null,
			new CurseExtractor(gm.TStateMachine, gm.PlayersDeck, gm.OpponentsDeck),
		    null);

		gm.TStateMachine.Traverse(visitor, null, null);

		var boardView = GameBoardView.Instance;

		// The first deferred step assigns this and the callback step reads it afterwards.
		GamePiece piece = null;

		return Routine2.Serial(
			BattleWarmup.CreateCharaAssetPool(gm.Battle.WaveID,
				card,
				region,
				region == gm.PlayersRegion,
				gm.SummonsRegistory,
				reqDetailVeiw,
				reqSkillParticle),

			Routine2.Func(() =>
			{
				var pool = BattleWarmup.RetrieveCharaAssetPool(gm.Battle.WaveID,
					card.UqId);

				piece = pool.Piece;
				var chara = pool.Chara;

				boardView[cell.Col, cell.Row].Piece = piece;

				boardView.AttachChara(loc, chara, SubstanceMode.CAMERAZOOM);
				//少しズレるから直感的におかしいのでここで調整
				piece.transform.localScale = new Vector3(1.658385f, 1.658385f, 1.658385f);

				piece.Thumb.Sync(true);
				piece.SetTrapStatus(card.Skill_Primary.IsTrap, false);
			}),

			Routine2.Func(() =>
			{
				if (callback != null) { callback(piece); }

			}));
	}
	public static IEnumerator CreateCharaAssetPool(int waveId,
		IBattleCard card,
		Region region,
		bool isPlayersCard,
		bool reqSkillParticle,
		GameMaster gameMaster)
	{
		// Forwards to BattleWarmup with reqDetailVeiw fixed to false and no piece argument.
		return BattleWarmup.CreateCharaAssetPool(waveId, card, region, isPlayersCard, gameMaster.SummonsRegistory,
			false, reqSkillParticle);
	}
	public static void SetPiece(GameMaster gameMaster, Region region, int col, int row)
	{
		var b = gameMaster.Board;
		var c = b[col, row];

		c.Region = region;

        // A piece is taken from the pool before the cell is checked. If the cell already has a
        // piece, the new one is returned, and the existing one is flipped to its inverse region
        // when its region differs from the argument. Only the model cell's region is set.
        var p = BattleObjectPool.PiecePool.New();
        p.Region = c.Region;

		var boardView = GameBoardView.Instance;
		var pView = boardView[c.Col, c.Row];

		try
		{
			if (pView.HasPiece)
			{
				p.ReturnToPool();
				if (pView.Piece.Region != region) pView.Piece.Flip(pView.Piece.Region.InvertRegion(), Vector3.up);
			}
			else
			{
				pView.Piece = p;
			}
		}
		catch (Exception)
		{
		}


	}
}
