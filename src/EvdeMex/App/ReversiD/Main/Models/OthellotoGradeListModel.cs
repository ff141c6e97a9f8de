/*
 * Parses the Othelloto screen: ticket info, a URL, the current Othelloto gacha and the list of
 * grades. Parse rewrites fields in the incoming gacha node before reading it. It then matches each
 * grade_list entry against the parsed current grade, and CurrentGrade and ToNextGrade read the
 * resulting index.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class OthellotoGradeListModel : AppModel, IOthellotoGradeList
	{
		private List<OthellotoGradeModel> mGradeList;
		private int mCurrentGradeIndex = -1;

		public OthellotoGradeListModel(JSONNode node)
		{
			Parse(node);
		}

		public ImmutableGachaModel CurrentGacha
		{
			get;
			private set;
		}

		public IOthellotoGrade this[int index]
		{
			get { return mGradeList[index]; }
		}

		public IOthellotoGrade CurrentGrade
		{
			get
			{
				OthellotoGradeModel result =
					0 <= mCurrentGradeIndex && mCurrentGradeIndex < GradeCount ? mGradeList[mCurrentGradeIndex] : null;
				return result;
			}
		}

		private void Parse(JSONNode node)
		{
			TicketInfo = new OthellotoTicketInfoModel(node);

			URL = ParseJSONValue<string>(node, "url", null);

			var currentGrade = OthellotoGrade.UNKNOWN;

			if (ValidateJSONValue(node, "gacha")) {
				var gachaNode = node["gacha"];
				// Writes into the response node so that ImmutableGachaModel parses it as
				// OTHELLOTO. The gacha is built before the grade rewrite below, so it sees the raw
				// grade.
				gachaNode["type"] = GachaType.OTHELLOTO.ToString();
				CurrentGacha = new ImmutableGachaModel(gachaNode);
				if (ValidateJSONValue(gachaNode, "grade")) {
					
					// With the prefix added, the value is read as an OthellotoGrade name beginning
					// with grade_.
					gachaNode["grade"] = "grade_" + gachaNode["grade"];
					
					currentGrade = ParseEnum<OthellotoGrade>(gachaNode, "grade", OthellotoGrade.UNKNOWN);
				}
			}

			mCurrentGradeIndex = -1;
			mGradeList = new List<OthellotoGradeModel>();
			if (ValidateJSONValue(node, "grade_list")) {
				var gradeArray = node["grade_list"].AsArray;
				GradeCount = gradeArray.Count;
				for (var i = 0; i < GradeCount; ++i) {
					var model = new OthellotoGradeModel(gradeArray[i]);
					mGradeList.Add(model);
					// A later match overwrites an earlier one; with no match the index stays -1
					// and CurrentGrade is null.
					if (model.Grade == currentGrade) {
						mCurrentGradeIndex = i;
					}
				}
			}
		}

		public OthellotoTicketInfoModel TicketInfo { get; private set; }

		public int Ticket { get { return TicketInfo.Ticket; } }

		public string URL { get; private set; }

		public int GradeCount { get; private set; }

		public int ToNextGrade { get
			{
				var result = 0;
				// At the last grade, or with no grades at all, the result is 0; with index -1 the
				// first grade counts as the next one. Example: at index 1 of 4, a next price of 50
				// and 30 tickets give 20.
				if (mCurrentGradeIndex < GradeCount - 1) {
					var nextGrade = mGradeList[mCurrentGradeIndex + 1];
					result = nextGrade.Price - TicketInfo.Ticket;
				}
				return result;
			} }
	}
}
