using EvdeMex.App.ReversiD.Common.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// How a skill's description is laid out in the card detail: a description of up to
    /// SHORT_LINES lines (by its line breaks, or by its length at LINE_CHARS characters a line)
    /// is written large and set a little lower; a longer one is written smaller from the top.
    /// </summary>
    public class SkillDescriptionLayoutInfo
    {
        private const int SHORT_LINES = 3;
        private const int LINE_CHARS = 24;

        public SkillDescriptionLayoutInfo(string description)
        {
            int lines = CountLines(description);
            if (lines <= SHORT_LINES)
            {
                Format = FMT.MODEMIN_BLACK_40;
                OffsetY = 10f;
            }
            else
            {
                Format = FMT.MODEMIN_BLACK_34;
                OffsetY = 0f;
            }
        }

        public FMT Format { get; private set; }

        public float OffsetY { get; private set; }

        private static int CountLines(string description)
        {
            if (string.IsNullOrEmpty(description))
            {
                return 0;
            }
            int lines = 0;
            foreach (var line in description.Split('\n'))
            {
                lines += 1 + line.Length / LINE_CHARS;
            }
            return lines;
        }
    }
}
