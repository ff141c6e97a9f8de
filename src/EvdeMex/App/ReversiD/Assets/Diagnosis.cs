/*
 * Maps a diagnosis result id to a character id and names the two voice variants.
 * AudioUtils.PlayDiagnosisVoice joins them as charaId_select or charaId_decision to form an event
 * name.
 */
namespace EvdeMex.App.ReversiD.Assets
{
    public static class Diagnosis
    {
        /// <summary>
        /// These strings end up as the tail of the played event name, so changing them changes
        /// which event is requested.
        /// </summary>
        public const string SELECT = "select";
        public const string DECISION = "decision";

        /// <summary>
        /// キャラIDを返す
        /// </summary>
        /// <param name="resultId">result_id</param>
        /// <returns>キャラID</returns>
        public static string GetCharaId(int resultId)
        {
            // Ids 1 through 9 each map to one character. Any other value, including 0 or a
            // negative number, falls through and returns this empty string.
            var charaId = string.Empty;
            switch (resultId)
            {
                case 1:
                    charaId = "g714"; // 煉獄キャラ「命（優）」
                    break;
                case 2:
                    charaId = "g712"; // 煉獄キャラ「真（悪）」
                    break;
                case 3:
                    charaId = "g713"; // 煉獄キャラ「美（負）」
                    break;
                case 4:
                    charaId = "e717"; // エリュシオンキャラ「勇（優）」
                    break;
                case 5:
                    charaId = "e715"; // エリュシオンキャラ「知（悪）」
                    break;
                case 6:
                    charaId = "e716"; // エリュシオンキャラ「快（負）」
                    break;
                case 7:
                    charaId = "d716"; // ディストピアキャラ「仁（優）」
                    break;
                case 8:
                    charaId = "d718"; // ディストピアキャラ「恥（悪）」
                    break;
                case 9:
                    charaId = "d717"; // ディストピアキャラ「利（負）」
                    break;
            }
            return charaId;
        }
    }
}
