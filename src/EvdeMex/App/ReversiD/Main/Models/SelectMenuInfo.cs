/**
 * @brief フレームに配置する選択メニュー項目のデータ
 * サブタイトル、チェックステータス、CM複数行移動
 */
namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// Holds a menu entry's title, check state, selectable flag and target content; the type is
	/// fixed at construction, so an UNKNOWN entry, as filter headings use, answers false to both
	/// IsRadio and IsCheckBox.
	/// </summary>
	public abstract class AbstractSelectMenuInfo : ISelectMenuInfo
	{
		/**
		 * @param type ラジオボタンかチェックボックスか
		 * @param title ボタンに表示する文言
		 */
		public AbstractSelectMenuInfo (string title, CheckableType type = CheckableType.UNKNOWN, bool isChecked = false)
		{
			Title = title;
			Type = type;
			Checked = isChecked;
			// Every entry starts selectable; AbstractFilterInfo.SetChecked reads this flag to
			// refuse checking disabled entries.
			ButtonEnabled = true;
		}

		/**
		 * @brief ラジオボタンかチェックボックスか
		 */
		public CheckableType Type { get; private set; }

		/** ボタンに表示する文言 */
		public string Title { get; set; }
		/** ボタンのチェック状態 */
		public bool Checked { get; set; }
		/** ラジオボタンかどうか */
		public bool IsRadio { get { return Type == CheckableType.RADIO; } }
		/** チェックボックスかどうか */
		public bool IsCheckBox { get { return Type == CheckableType.CHECKBOX; } }
		/** 選択可能状態かどうか */
		public bool ButtonEnabled { get; set; }
		/**　移動先CM */
		public Content DestinationContent { get; set; }

		/**
		 * @brief 未チェック状態に初期化する
		 */
		public void Reset()
		{
			// Clears only the check; ButtonEnabled, Title and DestinationContent keep their
			// values.
			Checked = false;
		}
	}
	
	public class SelectMenuInfo : AbstractSelectMenuInfo
	{
		public SelectMenuInfo (string title, CheckableType type = CheckableType.UNKNOWN, bool isChecked = false) : base (title, type, isChecked) {}
	}
}
