/*
 * Reads one bingo sheet from a JSON node (identity, banners, reward and the 3x3 sheet layouts),
 * then works out whether the sheet has bingo or reach. It does this from the got layout plus the
 * newly got cell. Parse runs once from the constructor: it copies GotLayout into CurrentGotLayout,
 * marks GotLocation as filled, and only then calls GetReachLines. GetReachLines and GetBingoLayout
 * both walk the eight lines of mBingoLines through GetFilledLines. Every property is set only
 * inside Parse, so the model does not change after construction.
 */
namespace EvdeMex.App.ReversiD.Main.Models
{
	using EvdeMex.App.ReversiD.Common.Models;
	using EvdeMex.App.ReversiD.Models;
	using SimpleJSON;
	using System.Collections.Generic;

	// ImmutableGachaBingoModel 以前のビンゴ情報（以下「旧ビンゴ」）
	public class ImmutableGachaBingoModel : AppModel
	{
		// ガチャレスポンスで reach・bingo が返ってきたときにそれぞれの状態を表す。
		// 本来ならガチャ演出ではレスポンスの BingoType を使用すべきところだが、
		// 旧ビンゴの演出を実装する時点で仕様が未確定のためこのような実装としている。
		// ガチャレスポンスの reach・bingo の返却ルール
		//  1. gold を使用して引いたとき（ステーションガチャ, ミラクルガチャ）: 返却する
		//  2. star piece を使用して引いたとき（コインガチャ, カウントダウンガチャ）: 返却しない
		// 旧ビンゴは star piece を使用して引く確率性ガチャのみ存在するのでガチャレスポンスでは返却されない。
		public enum Type
		{
			NONE,
			REACH, // リーチをかけただけ
			BINGO, // ビンゴした
		}

		/// <summary>
		/// The eight winning lines of a 3x3 sheet whose cells are numbered 0 to 8 row by row: three
		/// rows, three columns and two diagonals.
		/// </summary>
		private static readonly int[][] mBingoLines =
		{
			new[] {0, 1, 2}, new[] {3, 4, 5}, new[] {6, 7, 8},
			new[] {0, 3, 6}, new[] {1, 4, 7}, new[] {2, 5, 8},
			new[] {0, 4, 8}, new[] {2, 4, 6}
		};

		public ImmutableGachaBingoModel(JSONNode node)
		{
			Parse(node);
		}

		/// <summary>
		/// A null node gives null rather than an empty model, so callers can test whether a bingo
		/// exists with a null check.
		/// </summary>
		public static ImmutableGachaBingoModel CreateIfExists(JSONNode node)
		{
			if (node == null) {
				return null;
			} else {
				return new ImmutableGachaBingoModel(node);
			}
		}

		public string Id { get; private set; }
		public string Name { get; private set; }
		public string ShortName { get; private set; }
		public string Banner1URL { get; private set; }
		public string Banner2URL { get; private set; }
		public string DescURL { get; private set; }
		public ImmutableRewardModel BingoReward { get; private set; }

		// Common.Models.AppModel.Versioning: API v1.99 で廃止
		// ガチャの表示に使用しているけれどサーバからユーザの状態に関係ない値が含んでして
		// それをガチャレスポンスモデルで持つのもおかしいのでガチャモデルへ移動する。
		public int Times { get; private set; }
		// Common.Models.AppModel.Versioning: API v1.99 で廃止
		public int SheetNumber { get; private set; }

		// SheetLayout 景品一覧の順序
		// API Response: sheet_layout
		public List<ImmutableRewardModel> RewardLayout { get; private set; }

		// GotLayout 獲得済み景品一覧の順序
		// API Response: got_layout
		public List<int> GotLayout { get; private set; }
		// GotLocation 今回 GotLayout へ追加される景品の位置
		// または演出時に強調して表現する要素の位置
		// 必ず GotLayout の有効な添字であること
		// API Response: got_location
		public int GotLocation { get; private set; }
		// GotLayout へ追加する余地がないときの航続的措置
		public bool IsBingo { get; private set; }
		// UI に渡されずこのクラスで完結する情報
		public Type BingoType { get; private set; }

		// GotLayout に GotLocation の要素を追加したもの
		// つまり、以前のガチャでビンゴできていないときにビンゴするかどうかを含むモノ
		public List<int> CurrentGotLayout { get; private set; }

		// リーチをかけている列を返す
		public List<int[]> GetReachLines() {
			// Collects lines with exactly two of three cells filled in CurrentGotLayout.
			// CurrentGotLayout must be set, which Parse does only when got_layout and a
			// got_location of 0 or more are present, and it needs at least nine entries.
			List<int[]> result = new List<int[]>();
			foreach (int[] line in GetFilledLines(2)) {
				result.Add(line);
			}
			return result;
		}

		// ビンゴするときのタイルの並びを返す
		// ビンゴで獲得する景品がないときは空のコレクション
		public List<int> GetBingoLayout() {
			// Builds the union of every fully filled line, kept in mBingoLines order. Example:
			// with cells 0,1,2,4,6 filled, row {0,1,2} and diagonal {2,4,6} qualify, and the
			// result is 0,1,2,4,6 with cell 2 listed once.
			List<int> result = new List<int>();
			foreach (int[] line in GetFilledLines(3)) {
				// ２つの列を含むセンターのタイルが重複しない
				foreach (int i in line) {
					if (!result.Contains(i)) {
						result.Add(i);
					}
				}
			}
			return result;
		}

		// 埋まっているタイルが filledCount 個の line を返す
		private IEnumerable<int[]> GetFilledLines(int filledCount)
		{
			// Counts cells holding a value above zero; because the test is equality, a line with
			// three filled cells is never returned when filledCount is two.
			foreach (int[] line in mBingoLines) {
				int count = 0;

				foreach (int i in line) {
					if (CurrentGotLayout[i] > 0) {
						count++;
					}
				}

				if (count == filledCount) {
					yield return line;
				}
			}
		}

		private void Parse(JSONNode node)
		{
			Id = ParseJSONValue<string>(node, "bingo_id", null);
			Name = ParseJSONValue<string>(node, "name", string.Empty);
			Banner1URL = ParseJSONValue<string>(node, "banner1_url", null);
			Banner2URL = ParseJSONValue<string>(node, "banner2_url", null);
			// UI で使用する名前のはず。サーバの実装は決まったが仕様が未確定
			// デザインが決まっていないのでクライアントは意図を確認できていない
			ShortName = ParseJSONValue<string>(node, "short_name", string.Empty);
			DescURL = ParseJSONValue<string>(node, "desc_url", null);
			// Times and SheetNumber fall back to -1 when their keys are absent.
			Times = ParseJSONValue<int>(node, "times", -1);
			SheetNumber = ParseJSONValue<int>(node, "sheet_no", -1);

			if (ValidateJSONValue(node, "bingo_reward")) {
				BingoReward = new ImmutableRewardModel(node["bingo_reward"]);
			}

			if (ValidateJSONValue(node, "sheet_layout")) {
				RewardLayout = new List<ImmutableRewardModel>();
				JSONArray array = node["sheet_layout"].AsArray;
				foreach (JSONNode reward in array.Childs) {
					ImmutableRewardModel m = new ImmutableRewardModel(reward);
					RewardLayout.Add(m);
				}
			}

			if (ValidateJSONValue(node, "got_layout")) {
				GotLayout = new List<int>();
				JSONArray array = node["got_layout"].AsArray;
				foreach (JSONNode value in array.Childs) {
					GotLayout.Add(value.AsInt);
				}
			}

			// Defaults to -1 when absent, which below leaves CurrentGotLayout null and lets
			// is_bingo alone decide BingoType.
			GotLocation = ParseJSONValue<int>(node, "got_location", -1);

			IsBingo = ParseJSONValue<bool>(node, "is_bingo", false);

			// A server-side bingo wins; reach is only checked while this is still NONE.
			BingoType = IsBingo ? Type.BINGO : Type.NONE;

			if (GotLayout != null && GotLocation > -1) {
				// A copy is made so GotLayout keeps the server's state and only CurrentGotLayout
				// gains the new cell; GetFilledLines treats any positive value as filled.
				CurrentGotLayout = new List<int>(GotLayout);
				CurrentGotLayout[GotLocation] = 10;

				// GetReachLines reads CurrentGotLayout, so this check has to come after the
				// assignment above.
				if (BingoType == Type.NONE && GetReachLines().Count > 0) {
					BingoType = Type.REACH;
				}
			}
		}
	}
}
