/*
 * Runs a yes/no questionnaire whose questions and outcome entries come from an embedded JSON
 * string that is parsed once and cached. TribeTestModel loads every question, with its per-column
 * yes and no scores, and every outcome entry. Each Answer call then adds the chosen score of the
 * next unanswered question to a running total per column. The caller moves through the questions
 * with Next and checks HasNext or Ended; CurrentNo and the answer count are tracked separately, so
 * the caller keeps them in step. Result picks the column with the highest total and maps it
 * through a fixed index table to an outcome entry.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using SimpleJSON;

using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public static class TribeTestJSON
	{
		/// <summary>
		/// Holds the parsed tree; it stays null until JSON is first read, and every later read
		/// returns the same node.
		/// </summary>
		private static JSONNode mNode;
		public static JSONNode JSON {
			get {
				if (mNode == null)
					mNode = JSONNode.Parse (DATA);
				return mNode;
			}
		}

		/// <summary>
		/// Holds 9 outcome entries and 10 questions, and each question has 9 score pairs; the
		/// position of a pair is the column it adds to in TribeTestModel.
		/// </summary>
		private const string DATA = @"
{
			""results"":[
				{""cardId"":""g714"", ""name"":""札夫基爾"",""tribe"":""god"", ""desc"": ""ゆるぎない自分と確実性"", ""title"": ""「神々の祝福」""},
				{""cardId"":""g712"", ""name"":""樹精靈"",""tribe"":""god"", ""desc"": ""どんなときも周りを癒す"", ""title"": ""「神々の祝福」」""},
				{""cardId"":""g713"", ""name"":""梅堤絲"",""tribe"":""god"", ""desc"": ""的確に状況を判断する"", ""title"": ""「神々の祝福」""},
				
				{""cardId"":""e717"", ""name"":""阿爾卡特"",""tribe"":""demon"", ""desc"": ""全てをこの手に！"", ""title"": ""「悪魔の微笑」""},
				{""cardId"":""e715"", ""name"":""魅魔"",""tribe"":""demon"", ""desc"": ""溢れる魅力で周囲を幻惑"", ""title"": ""「悪魔の微笑」""},
				{""cardId"":""e716"", ""name"":""里奇"",""tribe"":""demon"", ""desc"": ""圧倒的な存在感"", ""title"": ""「悪魔の微笑」""},
				
				{""cardId"":""d716"", ""name"":""大地暴君"",""tribe"":""dragon"", ""desc"": ""心優しい力自慢！"", ""title"": ""「龍神の雄叫」""},
				{""cardId"":""d718"", ""name"":""龍戰士・牙刀"",""tribe"":""dragon"", ""desc"": ""自分の力は皆のために！"", ""title"": ""「龍神の雄叫」""},
				{""cardId"":""d717"", ""name"":""火飛龍"",""tribe"":""dragon"", ""desc"": ""気持ちいい程、単純明快！"", ""title"": ""「龍神の雄叫」""},
			],
""questions"": 
	[
		{
			""q"":""善い行いをしても、いちいち人に知らせたりはしないほうだ"",
			""score"":[
			{""yes"":5, ""no"":-5},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":-5, ""no"":5}
			]
		},
		{
			""q"":""どちらかというと直感で物事を判断するほうだ"",
			""score"":[
			{""yes"":0, ""no"":0},
			{""yes"":5, ""no"":-5},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":-5, ""no"":5},
			{""yes"":-1, ""no"":1},
			{""yes"":3, ""no"":-3},
			{""yes"":-3, ""no"":3},
			{""yes"":0, ""no"":0}
			]
		},
		{
			""q"":""年をとったら、年相応の恰好をしたいと思う"",
			""score"":[
			{""yes"":2, ""no"":-2},
			{""yes"":-2, ""no"":2},
			{""yes"":1, ""no"":-1},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":5, ""no"":-5},
			{""yes"":-7, ""no"":7},
			{""yes"":0, ""no"":0},
			{""yes"":-1, ""no"":1}
			]
		},
		{
			""q"":""頑固な人だと言われたことがある"",
			""score"":[
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":-5, ""no"":5},
			{""yes"":0, ""no"":0},
			{""yes"":1, ""no"":-1},
			{""yes"":5, ""no"":-5},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0}
			]
		},
		{
			""q"":""他人に興味があるほうだ"",
			""score"":[
			{""yes"":2, ""no"":-2},
			{""yes"":0, ""no"":0},
			{""yes"":1, ""no"":-1},
			{""yes"":1, ""no"":-1},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":-2, ""no"":2},
			{""yes"":3, ""no"":-3},
			{""yes"":1, ""no"":-1}
			]
		},
		{
			""q"":""何かをする前に、その影響をよく検討するほうだ"",
			""score"":[
			{""yes"":2, ""no"":-2},
			{""yes"":-5, ""no"":5},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":5, ""no"":-5},
			{""yes"":0, ""no"":0},
			{""yes"":-2, ""no"":2},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0}
			]
		},
		{
			""q"":""自分が正しいと判断すれば、周りと摩擦が生まれても譲らない"",
			""score"":[
			{""yes"":-3, ""no"":3},
			{""yes"":0, ""no"":0},
			{""yes"":-5, ""no"":5},
			{""yes"":-5, ""no"":5},
			{""yes"":2, ""no"":-2},
			{""yes"":3, ""no"":-3},
			{""yes"":1, ""no"":-1},
			{""yes"":0, ""no"":0},
			{""yes"":1, ""no"":-1}
			]
		},
		{
			""q"":""世界を良くするためにという動機で行動できる"",
			""score"":[
			{""yes"":1, ""no"":-1},
			{""yes"":0, ""no"":0},
			{""yes"":4, ""no"":-4},
			{""yes"":3, ""no"":-3},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":-3, ""no"":3},
			{""yes"":-5, ""no"":5},
			{""yes"":-5, ""no"":5}
			]
		},
		{
			""q"":""他人の不幸なニュースで泣いてしまうことがある"",
			""score"":[
			{""yes"":2, ""no"":-2},
			{""yes"":2, ""no"":-2},
			{""yes"":0, ""no"":0},
			{""yes"":5, ""no"":-5},
			{""yes"":-3, ""no"":3},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":-5, ""no"":5},
			{""yes"":0, ""no"":0}
			]
		},
		{
			""q"":""他人の話を聞くよりも自分の話をしてしまいがちだ"",
			""score"":[
			{""yes"":-1, ""no"":1},
			{""yes"":2, ""no"":-2},
			{""yes"":-2, ""no"":2},
			{""yes"":-2, ""no"":2},
			{""yes"":0, ""no"":0},
			{""yes"":0, ""no"":0},
			{""yes"":2, ""no"":-2},
			{""yes"":-2, ""no"":2},
			{""yes"":2, ""no"":-2}
			]
		}
	]
}";
	}

	public class TribeTestResult : AppModel
	{
		public TribeTestResult (int id, JSONNode node)
		{
			Id = id;
			// A missing or unknown "tribe" value falls back to Tribe.UNKNOWN.
			Tribe = ParseEnum<Tribe> (node, "tribe", Tribe.UNKNOWN);
			Description = ParseJSONValue<string> (node, "desc", null);
			CardId = ParseJSONValue<string> (node, "cardId", null);
			// AssetId always equals CardId.
			AssetId = CardId;

			Name = ParseJSONValue<string> (node, "name", null);
			// Title defaults to an empty string, while Name, Description and CardId default to
			// null.
			Title = ParseJSONValue<string> (node, "title", string.Empty);

		}

		public int Id { get; private set; }

		public Tribe Tribe { get; private set; }

		public string Description { get; private set; }

		public string CardId { get; private set; }

		public string AssetId { get; private set; }

		public string Name { get; private set; }

		public string Title { get; private set; }
	}

	public class Score : AppModel
	{
		public Score (JSONNode node)
		{
			Yes = ParseJSONValue<int> (node, "yes", 0);
			No = ParseJSONValue<int> (node, "no", 0);
		}

		public int Yes { get; private set; }

		public int No { get; private set; }

		public override string ToString ()
		{
			return string.Format ("[Score: Yes={0}, No={1}]", Yes, No);
		}

	}

	public class Question : AppModel
	{
		/// <summary>
		/// Expects the node to carry a "score" array; the order of its pairs is kept so that
		/// Scores[n] feeds column n.
		/// </summary>
		public Question (JSONNode node)
		{
			Text = ParseJSONValue<string> (node, "q", string.Empty);

			Scores = new List<Score> ();
			JSONArray scores = node ["score"] as JSONArray;
			foreach (JSONNode scn in scores) {
				Score score = new Score (scn);
				Scores.Add (score);
			}
		}

		public string Text { get; private set; }

		public List<Score> Scores { get; private set; }
	}

	public class TribeTestModel : AppModel
	{
		public TribeTestModel ()
		{
			mQuestions = new List<Question> ();
			mScoresPerType = new List<int> ();
			Results = new List<TribeTestResult> ();
			var json = TribeTestJSON.JSON;
			// Both arrays are read from the cached shared tree, so every instance gets the same
			// content.
			JSONArray questions = json ["questions"] as JSONArray;
			JSONArray results = json ["results"] as JSONArray;
			foreach (JSONNode qn in questions) {
				Question question = new Question (qn);
				mQuestions.Add (question);
			}

			// Ids start at 1 while positions in Results start at 0, so the entry at Results[k] has
			// Id k + 1.
			int index = 1;
			foreach (JSONNode rn in results) {
				var result = new TribeTestResult (index, rn);
				Results.Add (result);
				index++;
			}

			mAnswers = new List<bool> ();
			// CurrentNo counts from 1, and Answer does not change it; only Next moves it forward.
			CurrentNo = 1;
		}
		public List<TribeTestResult> Results { get; private set; }

		private List<Question> mQuestions;

		/// <summary>
		/// Answers in the order given; the count picks which question the next Answer scores.
		/// </summary>
		private List<bool> mAnswers;
		/// <summary>
		/// Running total per column; it is empty until the first Answer and then holds one slot per
		/// score pair.
		/// </summary>
		private List<int> mScoresPerType;

		/// <summary>
		/// Each call scores the question at position answers-so-far, so calls must come once per
		/// question in order, and one more call than there are questions indexes past the end of
		/// the list. For example, answering yes to the first question adds 5 to column 0 and -5 to
		/// column 8.
		/// </summary>
		public void Answer (bool isYes)
		{
			mAnswers.Add (isYes);
			int answeredIndex = mAnswers.Count - 1;
			Question answered = mQuestions [answeredIndex];

			string score = "質問No " + (answeredIndex + 1) + "のスコア\n";

			var scores = answered.Scores;
			for (int n = 0; n < scores.Count; n++) {
				var s = scores [n];
				var val = isYes ? s.Yes : s.No;
				score += val + ", ";

				// The list grows on demand, so the first answer sets its length to the number of
				// pairs in that question.
				if (mScoresPerType.Count <= n) {
					mScoresPerType.Add (0);
				}
				mScoresPerType [n] += val;
			}

			score = "現在のスコア\n";
			mScoresPerType.ForEach (delegate(int value) {
				score += value + ", ";
			});
		}

		public bool HasNext {
			get {
				// With 10 questions this holds for CurrentNo 1 to 9 and turns false at 10.
				return CurrentNo < mQuestions.Count;
			}
		}

		public int CurrentNo { get; private set; }

		public bool Ended {
			get {
				return !HasNext;
			}
		}

		public int Total { get { return mQuestions.Count; } }

		/// <summary>
		/// Builds a new array on each read, in load order.
		/// </summary>
		public string[] Questions {
			get {
				var ret = new string[Total];
				int index = 0;
				foreach (Question question in mQuestions) {
					ret [index++] = question.Text;
				}
				return ret;
			}
		}

		public void Next ()
		{
			CurrentNo++;
		}

		/// <summary>
		/// Position n is a score column and the value is the position in Results that column leads
		/// to.
		/// </summary>
		private static readonly int[] HTML_TYPE_INDEXS = new int[]{6, 8, 7, 1, 2, 0, 4, 5, 3};


		/// <summary>
		/// Reads columns 0 to 8, so at least one Answer must come first, or mScoresPerType has no
		/// entries to index. The test is a strict greater-than, so on a tie the earlier column
		/// wins. Example: after a single yes to the first question, the totals are 5, 0, 0, 0, 0,
		/// 0, 0, 0, -5; column 0 wins and maps to 6, which is the entry with cardId d716 and Id 7.
		/// </summary>
		private int ResultIndex {
			get {
				int resultIndex = 0;
				int maxScore = int.MinValue;

				int len = HTML_TYPE_INDEXS.Length;
				string summeary = string.Empty;
				for (int n = 0; n < len; n++) {
					int idx = HTML_TYPE_INDEXS [n];
					int sc = mScoresPerType [n];
					if (sc > maxScore) {
						resultIndex = idx;
						maxScore = sc;
					}
					summeary += sc + ", ";
				}
			
				return resultIndex;
			}
		}

		/// <summary>
		/// Indexes Results by position, not by Id.
		/// </summary>
		public TribeTestResult Result { get { return Results [ResultIndex]; } }
	}
}
