/*
 * Drives scripted battles from a JSON scenario that is loaded from Resources when the class
 * initializes. GetScenario turns a GameMaster's current wave and turn into a place command.
 * GetTurn and GetEnd query the same wave data but return null where GetScenario would throw. The
 * top-level section read, firstPlay or tutorial, is chosen from ApplicationSettings on every call.
 * Other members build fixed first-play decks, stage a mid-game board with preset pieces, HP and
 * atlases for a trial run, and rearrange both decks for the first two how-to-battle waves before
 * storing them in DeckRegistry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;

public static class BattleScenario
{
    /// <summary>
    /// Root of the parsed scenario, holding a firstPlay and a tutorial section. Each section has a
    /// battle array of waves keyed by id, and each wave has a scenario array of turns and an end
    /// node.
    /// </summary>
    private static readonly SimpleJSON.JSONNode json;
    /// <summary>
    /// One-entry array of enemy lines, each entry carrying type, serif and action keys.
    /// </summary>
    public static readonly SimpleJSON.JSONArray OPENING_SERIF;
    public static readonly SimpleJSON.JSONArray ENDING_SERIF;

    static BattleScenario()
    {
        // The serif arrays are parsed before the asset load, so they are set even when the early
        // return below leaves json unassigned.
        OPENING_SERIF = SimpleJSON.JSON.Parse("[ { \"type\":\"enemy\",   \"serif\":\"哈哈哈！差不多也該結束了吧\", \"action\":\"SHOCKED\"}]").AsArray;
        ENDING_SERIF = SimpleJSON.JSON.Parse("[ { \"type\":\"enemy\",   \"serif\":\"咳・・・！難道・・是我輸了\", \"action\":\"SHOCKED\"}]").AsArray;

        var asset = Resources.Load("Jsons/senario") as TextAsset;
        if (asset == null) return;
        json = SimpleJSON.JSON.Parse(asset.text);
    }

    public static IPlaceCommand GetScenario(GameMaster gameMaster)
    {
        // Re-evaluated on every call, so a game-mode change between calls switches the section
        // being read.
        var nodeOf_waves = ApplicationSettings.IsGameModeFirstPlay
            ? json["firstPlay"]
            : json["tutorial"];


        int turn = gameMaster.TurnCount;
        int id = gameMaster.Battle.WaveID;
        // Takes the first wave whose id matches, so a duplicate id later in the array is never
        // reached.
        SimpleJSON.JSONNode nodeOf_wave = nodeOf_waves["battle"].Childs.FirstOrDefault(node => node["id"].AsInt == id);
        if (nodeOf_wave == null)
        {
            // A missing wave or turn is reported with the game mode, because the same ids can
            // exist in one section and not the other.
            throw new Exception(string.Format("battle<<{0}>>'s not found in scenario of {1}.", id, ApplicationSettings.GameMode));
        }

        var nodeOf_turn = nodeOf_wave["scenario"].Childs.FirstOrDefault(node => node["turn"].AsInt == turn);
        if (nodeOf_turn == null)
        {
            throw new Exception(string.Format("turn<<{0}>>'s not found in scenario of {1}.", turn, ApplicationSettings.GameMode));
        }

        IBattleCard card = null;
        // Only a turn entry that names a card resolves one; without it the command places with a
        // null card id.
        if (nodeOf_turn["card"] != null)
        {
            string cardId = nodeOf_turn["card"].Value;
            // The turnOwner value "self" selects the player's deck; any other value selects the
            // opponent's.
            var deck = nodeOf_turn["turnOwner"].Value == "self" ? gameMaster.PlayersDeck : gameMaster.OpponentsDeck;
            // The id "any" takes the first backstage entry instead of searching by id. For
            // example, {"turn":3,"col":2,"row":4,"turnOwner":"self","card":"any"} becomes Place(2,
            // 4, UqId of the player's first backstage card).
            card = (cardId == "any") ? deck.BackStage.Entries[0] : deck.AllCards.FirstOrDefault(c => c.Id == cardId);
            if (card == null)
            {
                throw new Exception(string.Format("card<<{0}>>'s not found in deck {1}.", cardId, deck));
            }
        }

        var placeCommand = new PlaceCommand();
        // Column comes before row in the Place call, matching the col and row keys of the turn
        // entry.
        placeCommand.Place(nodeOf_turn["col"].AsInt, nodeOf_turn["row"].AsInt, (card == null) ? null : card.UqId);
        return placeCommand;
    }

    /// <summary>
    /// Shares GetScenario's wave lookup but returns null on a missing wave instead of throwing; the
    /// public query methods below build on it.
    /// </summary>
    private static SimpleJSON.JSONNode Wave(int waveId)
    {
        var nodeOf_waves = ApplicationSettings.IsGameModeFirstPlay ? json["firstPlay"] : json["tutorial"];
        return nodeOf_waves["battle"].Childs.FirstOrDefault(node => node["id"].AsInt == waveId);
    }

    /// <summary>
    /// The scenario's move of the wave at that turn, or null.
    /// </summary>
    public static SimpleJSON.JSONNode GetTurn(int waveId, int turn)
    {
        var nodeOf_wave = Wave(waveId);
        return nodeOf_wave == null ? null : nodeOf_wave["scenario"].Childs.FirstOrDefault(node => node["turn"].AsInt == turn);
    }

    /// <summary>
    /// The scenario's move of the wave that puts a piece of that side on col,row, or null.
    /// </summary>
    public static SimpleJSON.JSONNode GetTurn(int waveId, bool isPlayersTurn, int col, int row)
    {
        var nodeOf_wave = Wave(waveId);
        // Returns the first scenario entry in array order whose owner side and coordinates all
        // match; the turn number is ignored here.
        return nodeOf_wave == null ? null : nodeOf_wave["scenario"].Childs.FirstOrDefault(node =>
            (node["turnOwner"].Value == "self") == isPlayersTurn && node["col"].AsInt == col && node["row"].AsInt == row);
    }

    /// <summary>
    /// The guide's steps at the end of the wave, or null.
    /// </summary>
    public static SimpleJSON.JSONNode GetEnd(int waveId)
    {
        var nodeOf_wave = Wave(waveId);
        // Returns the wave's end node as stored, without checking its shape.
        return nodeOf_wave == null ? null : nodeOf_wave["end"];
    }

    public static IDeck BuildFirstPlayDeck()
    {
        // This method and BuildEnemyDeck differ only in the asset path; each parses a JSON array
        // and hands it to BattleDeck.InitializeWithJSON.
        var asset = Resources.Load("Jsons/firstplay_deck_player") as TextAsset;
        var playerJson = JSON.Parse(asset.text) as SimpleJSON.JSONArray;
        return BattleDeck.InitializeWithJSON(playerJson);
    }

    public static IDeck BuildEnemyDeck()
    {
        var asset = Resources.Load("Jsons/firstplay_deck_enemy") as TextAsset;
        var playerJson = JSON.Parse(asset.text) as SimpleJSON.JSONArray;
        return BattleDeck.InitializeWithJSON(playerJson);
    }

    /// <summary>
    /// Sets up a specific situation not at the beginning of game for trial purpose.
    /// </summary>
    public static IEnumerator SetUpSituation(GameMaster gameMaster)
    {
        // set up places at first! Because scripts that handles the cards will refer to those placed cards.
        var opPlacings = new[] {
            new{ kind = Region.BLACK,   turn = 0,col = 0, },
            new{ kind = Region.BLACK,   turn = 1,col = 0, },
            new{ kind = Region.WHITE,   turn = 3,col = 0, },
            new{ kind = Region.BLACK,   turn = 1,col = 1, },
            new{ kind = Region.BLACK,   turn = 2,col = 1, },
            new{ kind = Region.WHITE,   turn = 3,col = 1, },
            new{ kind = Region.BLACK,   turn = 4,col = 1, },
            new{ kind = Region.BLACK,   turn = 0,col = 2, },
            new{ kind = Region.WHITE,   turn = 1,col = 2, },
            new{ kind = Region.WHITE,   turn = 2,col = 2, },
            new{ kind = Region.WHITE,   turn = 3,col = 2, },
            new{ kind = Region.WHITE,   turn = 0,col = 3, },
            new{ kind = Region.BLACK,   turn = 1,col = 3, },
            new{ kind = Region.BLACK,   turn = 2,col = 3, },
            new{ kind = Region.WHITE,   turn = 4,col = 3, },
            new{ kind = Region.WHITE,   turn = 5,col = 3, },
            new{ kind = Region.WHITE,   turn = 0,col = 4, },
            new{ kind = Region.WHITE,   turn = 2,col = 4, },
            new{ kind = Region.BLACK,   turn = 3,col = 4, },
            new{ kind = Region.BLACK,   turn = 4,col = 4, },
            new{ kind = Region.BLACK,   turn = 5,col = 4, },
            new{ kind = Region.BLACK,   turn = 1,col = 5, },
            new{ kind = Region.BLACK,   turn = 2,col = 5, },
            new{ kind = Region.BLACK,   turn = 3,col = 5, },
            new{ kind = Region.BLACK,   turn = 5,col = 5, }
        };

        // Runs when SetUpSituation is called, not when the returned routine is iterated. The
        // method has no yield, so everything before the return happens at once.
        foreach (var opPlacing in opPlacings)
        {
            DevTools.SetPiece(gameMaster, opPlacing.kind, opPlacing.turn, opPlacing.col);
        }

        // set some initial setting
        gameMaster.PlayersDeck.CurrentHP = 6610;
        // These HP values are written straight to the decks, and the bars are synced without
        // animation so the staged state appears at once.
        gameMaster.OpponentsDeck.CurrentHP = 8290;
        PlayerUI.Instance.Hpbar.Update_WithoutAnim(gameMaster.PlayersDeck.CurrentHP);
        // Both HP bars are synced with no animation, so the staged values show at once.
        EnemyUI.Instance.Hpbar.Update_WithoutAnim(gameMaster.OpponentsDeck.CurrentHP);

        // need to set here to get a suitable atlas of spirits
        gameMaster.TurnCount = 11;

        // Filled by the atlas-bundle callback and read by the following Func step. Routine2.Serial
        // orders the two so the textures are assigned before InitializeAtlases uses them.
        Texture2D atlas_player = null;
        Texture2D atlas_enemy = null;
        // Arguments to Serial and Parallel are built right away, so the warm-up, atlas and
        // backstage routine objects exist at call time.
        return Routine2.Serial(
            BattleWarmup.WarmUp(isFirstPlay: false)
            , PieceAtlas.GetFirstPlayAtlasBundle((tex1, tex2) =>
            {
                atlas_player = tex1;
                atlas_enemy = tex2;
            })
            , Routine2.Func(() =>
            {
                PieceAtlas.InitializeAtlases(atlas_player, atlas_enemy, PieceAtlasTable.Instance);
                // The atlas maps come from the deck at index 1 of each DeckRegistry list, not from
                // the decks held by gameMaster.
                PieceAtlasTable.Instance.InitializeAtlasMap(PlayerType.PLAYER, DeckRegistry.Instance.PlayersDecks[1].AllCards, updateAtlas: true, isFirstPlay: false);
                PieceAtlasTable.Instance.InitializeAtlasMap(PlayerType.OPPONENT, DeckRegistry.Instance.EnemysDecks[1].AllCards, updateAtlas: true, isFirstPlay: false);
                // Hides the piece atlas for the current wave until it is needed.
                PieceAtlas.SetVisible(gameMaster.Battle.WaveID, false);
            })

            , Routine2.Parallel(
                BackstagePresentation.PlayerBS.UpdateBackstage(gameMaster.Battle, Region.WHITE, gameMaster.PlayersDeck.BackStage.AllEntries, false, gameMaster.SummonsRegistory)
                , BackstagePresentation.EnemyBS.UpdateBackstage(gameMaster.Battle, Region.BLACK, gameMaster.OpponentsDeck.BackStage.AllEntries, false, gameMaster.SummonsRegistory)
                , Setup_Garp(gameMaster)
                , Setup_BoardPieces(gameMaster)
                , Routine2.Func(() =>
                {

                    // Force-submits backstage entry 2 of the player's deck and entry 1 of the
                    // opponent's. Each returned card's UqId is used to drop its piece from the
                    // matching UI.
                    var opRemoval = gameMaster.PlayersDeck.BackStage.ForceSubmit(2);
                    PlayerUI.Instance.RemoveBackStagePiece(opRemoval.UqId);

                    var playerRemoval = gameMaster.OpponentsDeck.BackStage.ForceSubmit(1);
                    EnemyUI.Instance.RemoveBackStagePiece(playerRemoval.UqId);
                })
            )
        );
    }

    public static IEnumerator Setup_Garp(GameMaster gameMaster)
    {
        // The asset-pool request is built inside the lambda handed to Routine2.Lazy, together with
        // the lookup of the opponent card with id "e807b".
        return Routine2.Lazy(() => Routine2.Serial(
            DevTools.CreateCharaAssetPool(gameMaster.Battle.WaveID, gameMaster.OpponentsDeck.AllCards.FirstOrDefault(card => card.Id == "e807b"), Region.BLACK, isPlayersCard: false, reqSkillParticle: false, gameMaster:gameMaster)
        ));
    }

    public static IEnumerator Setup_BoardPieces(GameMaster gameMaster)
    {
        // All card lookups and RestCards removals sit inside the lambda handed to Routine2.Lazy,
        // next to the placement routines they feed.
        return Routine2.Lazy(() =>
        {
            var ope804 = gameMaster.OpponentsDeck.AllCards.FirstOrDefault(card => card.Id == "e809b");
            // Each card is taken out of RestCards before it is placed, so a card on the board is
            // no longer among its deck's rest cards.
            gameMaster.OpponentsDeck.RestCards.Remove(ope804);

            var ope805 = gameMaster.OpponentsDeck.AllCards.FirstOrDefault(card => card.Id == "e804b");
            gameMaster.OpponentsDeck.RestCards.Remove(ope805);

            var ope807 = gameMaster.OpponentsDeck.AllCards.FirstOrDefault(card => card.Id == "e801b");
            gameMaster.OpponentsDeck.RestCards.Remove(ope807);

            var ply804 = gameMaster.PlayersDeck.AllCards.FirstOrDefault(card => card.Id == "g807b");
            gameMaster.PlayersDeck.RestCards.Remove(ply804);

            var ply805 = gameMaster.PlayersDeck.AllCards.FirstOrDefault(card => card.Id == "d804b");
            gameMaster.PlayersDeck.RestCards.Remove(ply805);

            var ply812 = gameMaster.PlayersDeck.AllCards.FirstOrDefault(card => card.Id == "d805b");
            gameMaster.PlayersDeck.RestCards.Remove(ply812);

            // Six placements run in parallel, three per side. Only the white, player-side ones
            // request the detail view.
            return Routine2.Serial(
                Routine2.Parallel(
                    DevTools.SetPieceWithChara(gameMaster, Region.BLACK, ope804, 2, 0)
                    , DevTools.SetPieceWithChara(gameMaster, Region.BLACK, ope805, 5, 0)
                    , DevTools.SetPieceWithChara(gameMaster, Region.BLACK, ope807, 1, 4)
                    , DevTools.SetPieceWithChara(gameMaster, Region.WHITE, ply804, 4, 0, reqDetailVeiw:true)
                    , DevTools.SetPieceWithChara(gameMaster, Region.WHITE, ply805, 0, 1, reqDetailVeiw:true)
                    , DevTools.SetPieceWithChara(gameMaster, Region.WHITE, ply812, 0, 5, reqDetailVeiw:true)
                )
            );
        });
    }

    /// <summary>
    /// Sets up a specific situation not at the beginning of game for trial(HOW TO BATTLE) purpose.
    /// </summary>
    public static void SetUpHowToBattleSituation_PlayersDeck(IDeck deck, int waveId)
    {
        // Works on a list of the backstage entries; the order built here is written back to the
        // real backstage at the end of the method.
        var backstage = deck.BackStage.AllEntries;
        var leaderTribe = deck.Leader.Tribe;

        // place the cards that required by this wave in backstage as follows
        if (waveId == 1)
        {
            // The three cards are looked up in AllCards by the leader's tribe. If any one is
            // missing, the method throws with the deck's text before anything is moved.
            var card_a = GetEntriCard_A(deck.AllCards, leaderTribe);
            if (card_a == null)
            {
                throw new Exception("条件Aの駒がない\n" + deck);
            }
            var card_b = GetEntriCard_B(deck.AllCards, leaderTribe);
            if (card_b == null)
            {
                throw new Exception("条件Bの駒がない\n" + deck);
            }
            var card_c = GetEntriCard_C(deck.AllCards, leaderTribe);
            if (card_c == null)
            {
                throw new Exception("条件Cの駒がない\n" + deck);
            }
            // Trace for wave 1: backstage [X, A, Y, C, Z]. Removing C gives [X, A, Y, Z]; removing
            // A gives [X, Y, Z]. Inserting A at 1 and B at 2 gives [X, A, B, Y, Z]. The trim then
            // leaves [X, A, B, Y] and appends Z to the rest.
            backstage.Remove(card_c);
            if (backstage.Contains(card_a))
            {
                backstage.Remove(card_a);
            }
            deck.RestCards.Remove(card_a);
            if (backstage.Contains(card_b))
            {
                backstage.Remove(card_b);
            }
            deck.RestCards.Remove(card_b);
            // Insert at index 1 needs at least one entry left after the removals; on an empty
            // list, List.Insert throws.
            backstage.Insert(1, card_a);
            backstage.Insert(2, card_b);
            if (deck.RestCards.Contains(card_c))
            {
                deck.RestCards.Remove(card_c);
            }
            // Card C goes to the front of RestCards. It was taken out of the backstage above and
            // is removed from RestCards here.
            deck.RestCards.Insert(0, card_c);
            // Trims the backstage to four entries, moving cards from the end to the back of
            // RestCards.
            while (backstage.Count > 4)
            {
                var removal = backstage.Last();
                backstage.Remove(removal);
                deck.RestCards.Add(removal);
            }
        }
        else if (waveId == 2)
        {
            // Wave 2 needs cards D, E and F for the leader's tribe and throws with the deck's text
            // when one is missing.
            var card_d = GetEntriCard_D(deck.AllCards, leaderTribe);
            if (card_d == null)
            {
                throw new Exception("条件Dの駒がない\n" + deck);
            }
            var card_e = GetEntriCard_E(deck.AllCards, leaderTribe);
            if (card_e == null)
            {
                throw new Exception("条件Eの駒がない\n" + deck);
            }
            var card_f = GetEntriCard_F(deck.AllCards, leaderTribe);
            if (card_f == null)
            {
                throw new Exception("条件Fの駒がない\n" + deck);
            }

            if (backstage.Contains(card_d))
            {
                backstage.Remove(card_d);
            }
            if (deck.RestCards.Contains(card_d))
            {
                deck.RestCards.Remove(card_d);
            }
            // Card D is pulled from wherever it sits and placed at backstage index 2. Index 2
            // needs at least two entries in the list.
            backstage.Insert(2, card_d);

            if (backstage.Contains(card_f))
            {
                backstage.Remove(card_f);
            }
            if (deck.RestCards.Contains(card_f))
            {
                deck.RestCards.Remove(card_f);
            }
            // F is inserted at the front of RestCards and then E is inserted ahead of it, so the
            // rest begins E, F.
            deck.RestCards.Insert(0, card_f);

            if (backstage.Contains(card_e))
            {
                backstage.Remove(card_e);
            }
            if (deck.RestCards.Contains(card_e))
            {
                deck.RestCards.Remove(card_e);
            }
            deck.RestCards.Insert(0, card_e);

            while (backstage.Count > 4)
            {
                var removal = backstage.Last();
                backstage.Remove(removal);
                deck.RestCards.Add(removal);
            }
            // After trimming, a short backstage is refilled from the end of RestCards until it
            // holds four cards.
            while (backstage.Count < 4)
            {
                var addition = deck.RestCards.Last();
                deck.RestCards.Remove(addition);
                backstage.Add(addition);
            }
        }
        // AllEntries is a copy of the backstage's slots: the order made above goes back into them (each card once: wave 1 leaves a card
        // placed here in the rest too), a card past the last slot to the rest.
        deck.BackStage.RemoveAll();
        deck.RestCards.RemoveAll(card => backstage.Contains(card));
        backstage.ForEach(card => { if (deck.BackStage.Add(card) == null) deck.RestCards.Add(card); });
        
        // Stores the arranged deck under the player and this wave; for wave 2, the enemy setup
        // reads it back.
        DeckRegistry.Instance.Replace(PlayerType.PLAYER, waveId, deck);
    }
    
    public static void SetUpHowToBattleSituation_EnemysDeck(IDeck opDeck, int waveId)
    {
        // Waves other than 1 and 2 keep their HP and are only re-registered.
        if (waveId == 1)
        {
            // Current HP is set to the new total, so the wave starts at full health.
            opDeck.SetOriginalTotalHP(1000);
            opDeck.CurrentHP = opDeck.TotalHP;
        }
        else if (waveId == 2)
        {
            // Reads the player deck registered for wave 2, so
            // SetUpHowToBattleSituation_PlayersDeck must run first for this wave.
            var plDeck = DeckRegistry.Instance.GetDeck(PlayerType.PLAYER, 2);
            // Enemy HP follows the player leader's tribe: GOD gives 700, DEMON 900, and any other
            // tribe 1100.
            opDeck.SetOriginalTotalHP(plDeck.Leader.Tribe == Tribe.GOD ? 700 : plDeck.Leader.Tribe == Tribe.DEMON ? 900 : 1100);
            opDeck.CurrentHP = opDeck.TotalHP;
        }

        DeckRegistry.Instance.Replace(PlayerType.OPPONENT, waveId, opDeck);
    }

    private static Tribe GetDeckTribe(string leaderId)
    {
        // Maps three leader ids to each tribe; any other id, including null, falls through to
        // UNKNOWN.
        switch (leaderId)
        {
            case "g713":
            case "g712":
            case "g714":
                return Tribe.GOD;
            case "e715":
            case "e716":
            case "e717":
                return Tribe.DEMON;
            case "d716":
            case "d717":
            case "d718":
                return Tribe.DRAGON;
        }

        return Tribe.UNKNOWN;
    }

    /// <summary>
    /// WAVE1 -- 条件Aの駒
    /// </summary>
    private static IBattleCard GetEntriCard_A(IEnumerable<IBattleCard> cards, Tribe leaderTribe)
    {
        // Returns the first card with the tribe's id. It returns null for UNKNOWN or when the deck
        // lacks that card, and the caller then throws.
        switch (leaderTribe)
        {
            case Tribe.GOD:
                return cards.FirstOrDefault(c => c.Id == "g007");
            case Tribe.DEMON:
                return cards.FirstOrDefault(c => c.Id == "e108");
            case Tribe.DRAGON:
                return cards.FirstOrDefault(c => c.Id == "d004");
        }
        return null;
    }

    /// <summary>
    /// WAVE1 -- 条件Bの駒
    /// </summary>
    private static IBattleCard GetEntriCard_B(IEnumerable<IBattleCard> cards, Tribe leaderTribe)
    {
        // Same pattern as GetEntriCard_A with a different id per tribe; a null result makes the
        // wave-1 setup throw.
        switch (leaderTribe)
        {
            case Tribe.GOD:
                return cards.FirstOrDefault(c => c.Id == "g302");
            case Tribe.DEMON:
                return cards.FirstOrDefault(c => c.Id == "e304");
            case Tribe.DRAGON:
                return cards.FirstOrDefault(c => c.Id == "d306");
        }
        return null;
    }
    /// <summary>
    /// WAVE1 -- 条件Cの駒
    /// </summary>
    private static IBattleCard GetEntriCard_C(IEnumerable<IBattleCard> cards, Tribe leaderTribe)
    {
        // Card C comes from the same tribe switch as A and B; a null result makes the wave-1 setup
        // throw.
        switch (leaderTribe)
        {
            case Tribe.GOD:
                return cards.FirstOrDefault(c => c.Id == "g300");
            case Tribe.DEMON:
                return cards.FirstOrDefault(c => c.Id == "e400");
            case Tribe.DRAGON:
                return cards.FirstOrDefault(c => c.Id == "d005");
        }
        return null;
    }

    /// <summary>
    /// WAVE2 -- 条件Dの駒
    /// </summary>
    private static IBattleCard GetEntriCard_D(IEnumerable<IBattleCard> cards, Tribe leaderTribe)
    {
        // Card D for wave 2 is found by the same tribe switch; null for UNKNOWN or an absent card.
        switch (leaderTribe)
        {
            case Tribe.GOD:
                return cards.FirstOrDefault(c => c.Id == "g508");
            case Tribe.DEMON:
                return cards.FirstOrDefault(c => c.Id == "e302");
            case Tribe.DRAGON:
                return cards.FirstOrDefault(c => c.Id == "d304");
        }
        return null;
    }

    /// <summary>
    /// WAVE2 -- 条件Eの駒
    /// </summary>
    private static IBattleCard GetEntriCard_E(IEnumerable<IBattleCard> cards, Tribe leaderTribe)
    {
        // Card E for wave 2 is found by the same tribe switch; null for UNKNOWN or an absent card.
        switch (leaderTribe)
        {
            case Tribe.GOD:
                return cards.FirstOrDefault(c => c.Id == "g405");
            case Tribe.DEMON:
                return cards.FirstOrDefault(c => c.Id == "e100");
            case Tribe.DRAGON:
                return cards.FirstOrDefault(c => c.Id == "d008");
        }
        return null;
    }

    /// <summary>
    /// WAVE2 -- 条件Fの駒
    /// </summary>
    private static IBattleCard GetEntriCard_F(IEnumerable<IBattleCard> cards, Tribe leaderTribe)
    {
        // Card F for wave 2 is found by the same tribe switch; null for UNKNOWN or an absent card.
        switch (leaderTribe)
        {
            case Tribe.GOD:
                return cards.FirstOrDefault(c => c.Id == "g005");
            case Tribe.DEMON:
                return cards.FirstOrDefault(c => c.Id == "e107");
            case Tribe.DRAGON:
                return cards.FirstOrDefault(c => c.Id == "d001");
        }
        return null;
    }
}
