/*
 * Holds a 6×6 grid of ICell objects, builds it from JSON board definitions and applies
 * Reversi-style placement and flipping. InitializeBoardsWithJSON parses the definitions once into
 * a static dictionary keyed by board id, and it must run before Initialize(string) or
 * PresetCharacterIndexes, which look boards up through GetBoardDef. Initialize turns a stored
 * definition into fresh cells and then raises GameBoardInitHandler with the updated cells.
 * PutPiece validates the target cell and asks TestPuttingPiece for the lines to flip. It then sets
 * the flipped cells' regions through Update, so the returned lines describe a change that has
 * already been made to the board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// Implements IBoard. The parameterless constructor leaves _cell null, so until
    /// CreateEmptyCells, Initialize or Clone supplies cells, AllCells yields nothing and ToString
    /// reports an unbuilt board.
    /// </summary>
    public class GameBoardModel : IBoard
    {
        /// <summary>
        /// Board width and height. The cell array, the ToArray2D layout, the range checks and the
        /// corner and edge tests in GameBoardUtils all take their size from these two values.
        /// </summary>
        public static readonly int COLS = 6;
        public static readonly int ROWS = 6;

        /// <summary>
        /// このゲームで利用できるすべての盤面定義
        /// </summary>
        private static Dictionary<string, JSONNode[,]> boardDefinition;

        /// <summary>
        /// 2次元で盤面の情報を保持する
        /// </summary>
        private ICell[,] _cell;

        /// <summary>
        /// シリアライズするならコンストラクタ初期化してくだされ
        /// </summary>
        public GameBoardModel()
        {
        }

        /// <summary>
        /// ジェネリック型からの再構築用constructor
        /// column=0,row=0 から column=COLS-1,row=ROWS-1 で再構築を試みます
        /// </summary>
        /// <param name="allCells"></param>
        [JsonConstructor]
        public GameBoardModel(IEnumerable<ICell> allCells)
        {
            _cell = new ICell[COLS, ROWS];
            // Each cell is stored at its own Col and Row. The indexer setter does no range check,
            // so an off-board cell raises IndexOutOfRangeException. A repeated position keeps the
            // last cell given, and any position that is not supplied stays null.
            allCells.ToList().ForEach(c => { this[c.Col, c.Row] = c; });
        }

        /// <summary>
        /// 盤面定義をセットして初期化を行う
        /// </summary>
        /// <param name="def"></param>
        public GameBoardModel(JSONNode[,] def)
        {
            this.Initialize(def);
        }

        /// <summary>
        /// 各盤面の定義ファイル(json string)を取得する
        /// </summary>
        /// <param name="jsonStr"></param>
        public static void InitializeBoardsWithJSON(String jsonStr)
        {
            // A null or empty string returns without touching boardDefinition, so any boards
            // loaded earlier stay in use.
            if (string.IsNullOrEmpty(jsonStr)) return;
            // Expects a top-level JSON array of board objects; the result replaces all previously
            // loaded definitions.
            var list = JSON.Parse(jsonStr).Childs.ToList();
            boardDefinition = Convert2Dictionary(list);
        }

        /// <summary>
        /// 各盤面の定義ファイル(json string)を取得する
        /// </summary>
        /// <param name="jsonStr"></param>
        public static void InitializeBoardsWithJSON(JSONNode jsonStr)
        {
            // Same as the string overload, for an already parsed node; a null node leaves the
            // current definitions unchanged.
            if (jsonStr == null) return;
            boardDefinition = Convert2Dictionary(jsonStr.AsArray.Childs.ToList());
        }

        private static Dictionary<string, JSONNode[,]> Convert2Dictionary(IEnumerable<JSONNode> jsonList)
        {
            // Keys are each board's "id" string and values are its "board" array laid out by
            // ToArray2D. ToDictionary throws ArgumentException if two boards share an id.
            return jsonList.ToDictionary(
                node => {
                    return node["id"].Value;
                },
                node => {
                    return ToArray2D(node["board"].AsArray.Childs.ToList ());
                });
        }

        private static JSONNode[,] ToArray2D(List<JSONNode> list)
        {
            var index = 0;
            var a2d = new JSONNode[COLS, ROWS];
            list.ForEach(node => {
                // Fills one row at a time: list entry i goes to [i % COLS, i / COLS], so entry 7
                // lands at col 1, row 1. Both subscripts read index before the post-increment
                // takes effect. A list of fewer than 36 entries leaves the remaining slots null,
                // and a 37th entry would address row 6 and throw IndexOutOfRangeException.
                a2d[index % COLS, index++ / COLS] = node;
            });

            return a2d;
        }

        /// <summary>
        /// 盤面情報を表示する
        /// カードと盤面を重ねるとおおよそ理解できる
        /// </summary>
        /// <returns>盤面</returns>
        public override string ToString()
        {
            if (_cell == null)
            {
                return "  !!!! GameBoardModel not yet build. !!!!";
            }

            // Every cell holding a card gets a running number appended, in row-by-row order. The
            // list printed below gives each card's details under the same 1-based number.
            List<IBattleCard> objs = new List<IBattleCard>();
            string line = "\n---\t|---\t|---\t|---\t|---\t|---\t\n";
            for (int y = 0; y < ROWS; y++)
            {
                for (int x = 0; x < COLS; x++)
                {
                    ICell cell = _cell[x, y];
                    string cellStr = cell.ToDebugString();
                    if (cell.HasCard)
                    {
                        objs.Add(cell.Card);
                        cellStr += objs.Count.ToString();
                    }
                    line += ((x== 0) ? string.Empty : "|") + cellStr + "\t";
                }

                line += "\n";
            }

            if (objs.Count > 0)
            {
                line += "\n";
                for (int i = 0, size = objs.Count; i < size; i++)
                {
                    var card = objs[i];
                    string detail = string.Format("{0}. {1} {2} skill:{3} combo:{4}\n", (i + 1),
                        card.UqId, card.Name_JP, card.SkillName_Primary, card.SkillName_Secondary);
                    line += detail;
                }
            }

            return line;
        }

        public IBoard Clone()
        {
            // The copy gets cloned cells at the same positions, but it has no GameBoardInitHandler
            // subscribers because the event is not copied.
            var clone = new GameBoardModel();
            clone._cell = new ICell[COLS, ROWS];
            foreach (var c in AllCells)
            {
                clone._cell[c.Col, c.Row] = c.Clone();
            }
            return clone;
        }

        public void FixReference(IEnumerable<IBattleCard> allCards)
        {
            // Only non-empty cells are asked to re-link against allCards.
            FilledCells.ToList().ForEach(cell => cell.FixReference(allCards));
        }

        public event EventHandler<GameBoardInitEventArgs> GameBoardInitHandler;

        public void BroadcastBoardInitEvent()
        {
            // Puts every cell, holes included, into a single FlipLine, so listeners receive the
            // whole board as one line.
            var updatedList = new FlipLineList();
            var flipLine = new FlipLine();
            updatedList.Add(flipLine);
            AllCells.ToList().ForEach(flipLine.Add);

            BroadcastBoardInitEvent(updatedList);
        }

        /// <summary>
        /// 起動イベント
        /// </summary>
        /// <param name="updatedList">更新されたセル</param>
        public void BroadcastBoardInitEvent(FlipLineList updatedList)
        {
            // Does nothing when no handler is attached. That is always true for the Initialize
            // call made from the JSONNode[,] constructor, because nothing can subscribe before the
            // constructor returns.
            if (GameBoardInitHandler != null)
            {
                GameBoardInitHandler(this, new GameBoardInitEventArgs(updatedList));
            }
        }

        /// <summary>
        /// 盤面定義ファイルを元に盤面を初期化する
        /// </summary>
        /// <param name="boardID">盤面ID</param>
        public void Initialize(string boardID)
        {
            // GetBoardDef throws if no definitions have been loaded, and an unknown id falls back
            // to board "0".
            this.Initialize(this.GetBoardDef(boardID));
        }

        /// <summary>
        /// 描かれた盤面セルのみが列挙される
        /// </summary>
        [JsonIgnore]
        public IEnumerable<ICell> FilledCells
        {
            get
            {
                return this.AllCells.Where(c => !c.IsEmpty);
            }
        }

        /// <summary>
        /// もしかしたら nullcellも含めたすべての Iterator 型のセルが回ってくる
        /// </summary>
        public IEnumerable<ICell> AllCells
        {
            get { return new Iterator<ICell>(_AllCells()); }
        }

        IEnumerator<ICell> _AllCells()
        {
            if (this._cell == null)
            {
                yield break;
            }

            // Yields cells in the array's storage order, which for [col,row] means column by
            // column: (0,0), (0,1) … (0,5), then (1,0). An unbuilt board yields nothing.
            foreach (var col in this._cell)
            {
                yield return col;
            }
        }

        public static bool CheckRange(int col, int row)
        {
            // True only for 0 ≤ col < COLS and 0 ≤ row < ROWS; for example, (6,0) and (0,-1) are
            // both out of range.
            return !(col < 0 || row < 0 || col >= COLS || row >= ROWS);
        }

        /// <summary>
        /// 盤面定義パーサー
        /// </summary>
        /// <param name="def"></param>
        private void Initialize(JSONNode[,] def)
        {
            // Starts from a full board of UNKNOWN-region cells. Each definition entry therefore
            // adjusts an existing cell, except "hole", which replaces the cell.
            this.CreateEmptyCells();

            var broadcastUpdateCells = new FlipLineList();
            // One FlipLine per row is collected here and handed to the init event.
            for (int y = 0; y < def.GetLength(0); y++)
            {
                var flipLine = new FlipLine();
                broadcastUpdateCells.Add(flipLine);
                for (var x = 0; x < def.GetLength(1); x++)
                {
                    var node = def[x, y];
                    // A slot that ToArray2D left empty, because the board list held fewer than 36
                    // entries, is read as a copy of the top-left entry.
                    if (node == null)
                    {
                        node = def[0, 0];
                    }
                    // Only "normal" assigns a Region. The other types leave the cell UNKNOWN and
                    // set a tribe bonus or a special type instead, and an unlisted type changes
                    // nothing in this switch.
                    switch (node["type"].Value)
                    {
                        case "hole":
                            // The owner, corner flag and preset index set below are written onto
                            // this replacement cell.
                            _cell[x, y] = new NullGameBoardCellModel(x, y);
                            break;

                        case "normal":
                            var region = node["value"].Value;
                            this[x, y].Region = BattleUtils.SymbolToRegion(region);
                            break;

                        case "power":
                            this[x, y].TribeBonus = BattleUtils.SymbolToTribe(node["target"].Value);
                            break;

                        case "heal":
                            this[x, y].SpecialCellType = SpecialCellType.HEAL;
                            break;

                        case "thorn":
                            this[x, y].SpecialCellType = SpecialCellType.DMG_A;
                            break;

                        case "damage":
                            this[x, y].SpecialCellType = SpecialCellType.DMG_B;
                            break;

                        case "s_avoid":
                            this[x, y].SpecialCellType = SpecialCellType.SAVOID;
                            break;

                        case "orange_q":
                            this[x, y].SpecialCellType = SpecialCellType.QUESTION;
                            break;
                    }

                    // A missing or unrecognised owner counts as BOTH.
                    switch (node["owner"].Value)
                    {
                        case "black":
                            this[x, y].SpecialCellOwner = Region.BLACK;
                            break;

                        case "white":
                            this[x, y].SpecialCellOwner = Region.WHITE;
                            break;

                        default:
                            this[x, y].SpecialCellOwner = Region.BOTH;
                            break;
                    }

                    this[x, y].IsCorner = node["kado"].AsBool;
                    // The value is read as a float and truncated toward zero, so 2.7 becomes 2.
                    // PresetCharacterIndexes and HasPresetCharacterIndexes treat 0 as no preset.
                    this[x, y].PresetCharacterIndex = (int)node["chara_index"].AsFloat;
                    flipLine.Add(this[x, y]);
                }
            }

            // Listeners are notified only after every cell has been set, receiving them row by
            // row.
            this.BroadcastBoardInitEvent(broadcastUpdateCells);
        }

        /// <summary>
        /// 特定ボード上に配置する「キャラクター配置モードの キャラインデックス」
        /// を列挙する
        /// </summary>
        public int[] PresetCharacterIndexes(string boardId)
        {
            // Reads the stored definition only and leaves this board's cells untouched.
            var definition = GetBoardDef(boardId);
            var list = new List<int>();
            if (definition != null)
            {
                // Same square-board assumption as Initialize. An entry that ToArray2D left null
                // falls back to [0,0], as in Initialize.
                for (int y = 0; y < definition.GetLength(0); y++)
                {
                    for (var x = 0; x < definition.GetLength(1); x++)
                    {
                        var node = definition[x, y] ?? definition[0, 0];
                        var index = (int)(node["chara_index"].AsFloat);
                        // Non-zero indexes are collected row by row, and duplicates are kept.
                        if (0 != index)
                        {
                            list.Add(index);
                        }
                    }
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// 空っぽのセルのみ作る
        /// </summary>
        public void CreateEmptyCells()
        {
            // Replaces the whole array, so cells handed out earlier no longer belong to this
            // board.
            _cell = new ICell[COLS, ROWS];
            for (int y = 0; y < ROWS; y++)
            {
                for (int x = 0; x < COLS; x++)
                {
                    _cell[x, y] = new GameBoardCellModel(Region.UNKNOWN, x, y);
                }
            }
        }

        private JSONNode[,] GetBoardDef(string boardID)
        {
            if (boardDefinition == null)
            {
                throw new Exception("the board definition is null.");
            }
            // An unknown id falls back to the board with id "0". If that board is also absent, the
            // dictionary throws KeyNotFoundException.
            if (!boardDefinition.ContainsKey(boardID))
            {
                return boardDefinition["0"];
            }
            return boardDefinition[boardID];
        }

        /// <summary>
        /// 盤面 配置可能なセルを配列で返す(col,row)
        /// </summary>
        private List<ICell> EmptyCells
        {
            get
            {
                List<ICell> emptyCells = GetRegionCells(Region.UNKNOWN);
                // Hole cells are dropped so that only real cells remain candidates for placement.
                emptyCells = emptyCells.Where(cell => !(cell is NullGameBoardCellModel)).ToList();
                return emptyCells;
            }
        }

        /// <summary>
        /// 特定の領域にあるセルのみ列挙する
        /// ただし密にはNullを含む
        /// </summary>
        /// <param name="region">領域</param>
        /// <returns>対象の色に所属しているセル一覧</returns>
        public List<ICell> GetRegionCells(Region region)
        {
            List<ICell> regionCells = new List<ICell>();
            foreach (ICell c in AllCells)
            {
                if (c.Region == region)
                {
                    regionCells.Add(c);
                }
            }
            return regionCells;
        }

        /// <summary>
        /// 指定されたcolumn,rowのセルを返す
        /// </summary>
        /// <param name="col">列</param>
        /// <param name="row">行</param>
        /// <returns></returns>
        public ICell this[int col, int row]
        {
            get
            {
                // Only the getter checks the range. The setter writes straight into _cell, where
                // an off-board index raises IndexOutOfRangeException instead.
                if (!CheckRange(col, row))
                {
                    throw new GameBoardOverRangeException(col + "," + row + " is out of range.");
                }

                return _cell[col, row];
            }
            set
            {
                _cell[col, row] = value;
            }
        }

        public ICell GetCellByLocation(ILocation location)
        {
            return this[location.Col, location.Row];
        }

        /// <summary>
        /// プリセットのキャラインデックスを持つセルがあればtrueを返す
        /// </summary>
        /// <returns></returns>
        public bool HasPresetCharacterIndexes
        {
            get
            {
                // A single cell with a non-zero preset index makes this true.
                return this.AllCells.ToList().Any(x => !(x.PresetCharacterIndex == 0));
            }
        }

        /// <summary>
        /// 置くことができるセルがあるか返す
        /// 置くことができるセルがなかったらパス
        /// </summary>
        /// <returns>置くことができるセルがあればtrue</returns>
        public bool HasPuttableCell(Region region)
        {
            // Each empty cell is trial-placed through TestPuttingPiece, which only reads the
            // board; a false result means the player must pass.
            return this.PuttableCells(region).Count > 0;
        }

        /// <summary>
        /// 置くことができるセルがなかったらパス
        /// </summary>
        /// <returns>置くことができるセル一覧</returns>
        public List<ICell> PuttableCells(Region region)
        {
            var puttableCells = new List<ICell>();

            foreach (ICell c in this.EmptyCells)
            {
                IFlipLines f = this.TestPuttingPiece(region, c.Col, c.Row);
                if (!f.IsEmpty)
                {
                    puttableCells.Add(c);
                }
            }

            return puttableCells;
        }

        /// <summary>
        /// 指定した領域を全て乗っ取ったか
        /// </summary>
        /// <returns>全て乗っ取ったならtrue</returns>
        public bool CompleteOccupation(Region region)
        {
            // Occupation is complete when the region that InvertRegion returns for the given side
            // owns no cell at all.
            region = BattleUtils.InvertRegion(region);
            var cells = GetRegionCells(region);
            return cells.Count == 0;
        }

        /// <summary>
        /// 指定した位置の周りのセルを取得して
        /// 表記した条件をチェックする
        /// </summary>
        /// <param name="location"></param>
        /// <param name="targetRegion"></param>
        /// <param name="targetTribe"></param>
        /// <returns></returns>
        public int DetectAroundCellWithCondition(ILocation location, Region targetRegion, Tribe targetTribe)
        {
            var col = location.Col;
            var row = location.Row;
            int cellTribeNum = 0;
            // The eight neighbour offsets, written as (dCol, dRow).
            int[][] locationList = new int[][] {
                new int[] { -1, -1 },
                new int[] {  0, -1 },
                new int[] { +1, -1 },
                new int[] { -1,  0 },
                new int[] { +1,  0 },
                new int[] { -1, +1 },
                new int[] {  0, +1 },
                new int[] { +1, +1 },
            };

            foreach (int[] tmpLoc in locationList)
            {
                int resCol = col + tmpLoc[0];
                int resRow = row + tmpLoc[1];

                // At (0,0) only three of the eight offsets pass this check.
                if (resCol < 0 || resCol > (COLS - 1) ||
                    resRow < 0 || resRow > (ROWS - 1))
                {
                    // 縁に当たったら何もしない
                    continue;
                }
                ICell cell = this[resCol, resRow];
                string cellCardId = cell.CardID;
                // Neighbours without a card are skipped before their region and tribe are
                // compared.
                if (null == cellCardId)
                {
                    continue;
                }
                if (cell.Region != targetRegion)
                {
                    continue;
                }
                if (cell.CardTribe == targetTribe)
                {
                    cellTribeNum++;
                }
            }

            return cellTribeNum;
        }


        /// <summary>
        /// このメソッドの中で盤面は更新される。 IFlipLines は参照用。
        /// この ココは超大事
        /// * 指定されたRegion OK
        /// * 指定されたColumn OK
        /// * 指定されたRow OK
        /// * まだ何も配置されていないセル OK
        /// * ひっくり返すセルを起点にする OK
        ///
        /// * ひっくり返された結果、該当する「カード」を置く場合は所有権をもって置く！
        /// </summary>
        public IFlipLines PutPiece(Region region, IBattleCard card, int col, int row)
        {
            // The indexer throws GameBoardOverRangeException for an off-board position before any
            // of the checks below run.
            var h = this[col, row];
            if (h is NullGameBoardCellModel)
            {
                throw new GameBoardUnavailableCellException(string.Format("{0},{1} is NullCell.", col, row));
            }
            if (Region.UNKNOWN != h.Region)
            {
                throw new GameBoardUnavailableCellException(string.Format("{0},{1} is not empty.", col, row));
            }

            { IFlipLines f = this.TestPuttingPiece(region, col, row);
              // A move is legal only if it flips at least one line. The exception message includes
              // the card and the ToString dump of the board.
              if (f.IsEmpty)
              {
                  throw new GameBoardUnavailableCellException(string.Format("{0},{1}  is invalid location.\n{2}\n{3}",
                      col, row, card, this));
              }

              // The order matters: the placed cell takes the region first, is registered as the
              // head of the lines and receives the card, and only then does Update set the flipped
              // cells. The returned lines therefore match the new board.
              h.Region = region;
              f.RegisterHead(h);
              f.Head.RegisterCard(card);
              return this.Update(f, region);
            }
        }


        /// <summary>
        /// 盤面上に駒を置いてみて、
        /// ひっくり返ったものを返す
        /// </summary>
        /// <returns>ひっくり返ったもの</returns>
        public IFlipLines TestPuttingPiece(Region region, int col, int row)
        {
            // A hole flips nothing. The starting cell's own region is not checked here; PutPiece
            // does that before calling.
            if (this[col, row] is NullGameBoardCellModel)
            {
                return new FlipLineList();
            }

            int[][] directions = new int[][]
            {
                new int[] {-1, -1}, new int[] {0, -1}, new int[] {1, -1},
                new int[] {-1,  0},                    new int[] {1,  0},
                new int[] {-1,  1}, new int[] {0,  1}, new int[] {1,  1},
            };
            Region ownRegion = region;
            Region oppResion = BattleUtils.InvertRegion(region);
            FlipLineList flipCalledLine = new FlipLineList();

            // Walks outward in each direction while the cells belong to the opponent, and keeps a
            // line only if the walk ends on an own-region cell, which becomes its Tail. Example:
            // BLACK placing at (2,2), with WHITE at (3,2) and BLACK at (4,2), gives one line
            // [(3,2)] in direction (1,0). Running off the board or reaching any other cell
            // discards the line, and an own cell directly adjacent gives nothing.
            foreach (int[] az in directions)
            {
                int viewX = az[0];
                int viewY = az[1];
                var c = col;
                var r = row;
                c += viewX;
                r += viewY;

                if (c < 0 || c > (COLS - 1) || r < 0 || r > (ROWS - 1))
                {
                    continue;
                }

                int count = 0;
                FlipLine flipLine = new FlipLine(viewX, viewY);

                { ICell p = this[c, r];
                  // The null-conditional makes a null cell end the walk, just like a cell of any
                  // other region.
                  while (p?.Region == oppResion)
                  {
                      flipLine.Add(p);

                      c += viewX;
                      r += viewY;
                      if (c < 0 || c > (COLS - 1) || r < 0 || r > (ROWS - 1))
                      {
                          break;
                      }

                      p = this[c, r];
                      // On a 6×6 board the walk leaves the grid within five steps, long before
                      // count passes 100.
                      if (count++ > 100) // 問題なさそう
                      {
                          throw new Exception("ooo");
                      }

                      if (p?.Region == ownRegion)
                      {
                          flipLine.Tail = p;
                          flipCalledLine.Add(flipLine);
                          break;
                      }
                  }
                }
            }

            return flipCalledLine;
        }

        private IFlipLines Update(IFlipLines diff, Region region)
        {
            // The cast needs the FlipLineList that TestPuttingPiece builds. Only cells added to
            // each line take the new region.
            foreach (FlipLine line in (FlipLineList)diff)
            {
                foreach (ICell cell in line)
                {
                    cell.Region = region;
                }
            }

            return diff;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var gameBoard = obj as GameBoardModel;
            // Boards are equal when their AllCells sequences match pair by pair in storage order,
            // using each cell's Equals.
            return gameBoard != null && gameBoard.AllCells.SequenceEqual(this.AllCells);
        }
    }

    /// <summary>
    /// After Initialize, ChangedCells holds one FlipLine per row; after the parameterless
    /// BroadcastBoardInitEvent, it holds a single line containing every cell.
    /// </summary>
    public class GameBoardInitEventArgs : EventArgs
    {
        public GameBoardInitEventArgs(FlipLineList changed)
        {
            ChangedCells = changed;
        }
        public FlipLineList ChangedCells
        {
            get; private set;
        }
    }
}
