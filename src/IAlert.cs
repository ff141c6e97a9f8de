/*
 * Alert contract: read-only close, positive, negative and law selection flags, a settable
 * hardware-back flag, and a MovieClip lookup by name.
 */
using pumpkin.display;

public interface IAlert
{
    bool IsSelectClose { get; }
    bool IsSelectPositive { get; }
    bool IsSelectNegative { get; }
    bool IsSelectLaw { get; }
    bool HardKeyBackable { get; set; }

    MovieClip Linkage(string name);
}
