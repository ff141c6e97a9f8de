/*
 * Declares a stamp with a string Id and an int array SetIndex.
 */
namespace EvdeMex.App.ReversiD.Common.Interfaces
{
    public interface IStamp
    {
        string Id { get; }
        int[] SetIndex { get; }
    }
}
