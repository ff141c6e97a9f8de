/*
 * Server selection ids. The members take sequential values from QA0 at 0, whatever number appears
 * in each name.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// サーバータイプ
    ///</summary>
    public enum ServerType
    {
        QA0,
        QA1,
        QA2,
        QA3,
        QA4,
        QA5,
        QA6,
        QA7,
        QA8,
        QA9,
        QA10,
        QA11,
        QA12,
        QA13,
        QA14,
        QA15,
        QA16,
        QA17,
        /// <summary>
        /// QA30 follows QA17, so its value is 18, not 30. From here to QA999, which is 51, no value
        /// matches the digits in its name.
        /// </summary>
        QA30,
        QA31,
        QA32,
        QA33,
        QA34,
        QA100,
        QA101,
        QA102,
        QA103,
        QA104,
        QA105,
        QA106,
        QA107,
        QA108,
        QA109,
        QA110,
        QA111,
        QA112,
        QA113,
        QA114,
        QA115,
        QA116,
        QA117,
        QA118,
        QA119,
        QA120,
        QA121,
        QA122,
        QA123,
        QA124,
        QA125,
        QA126,
        QA127,
        QA999
    }
}
