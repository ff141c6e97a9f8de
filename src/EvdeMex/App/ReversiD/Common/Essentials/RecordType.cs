/*
 * Record categories; TOTAL is 0, the default, and NORMAL is last.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum RecordType
    {
        TOTAL,
        VARIETY,
        COMBO,
        CONTROL,
        BEAT_DOWN,
        NORMAL,
    };
}
