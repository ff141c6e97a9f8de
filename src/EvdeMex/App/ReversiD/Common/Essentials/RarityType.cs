/*
 * Letter grades from C to S_plus; RR is an alias of A.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum RarityType
    {
        UNKNOWN,
	    C,
	    C_plus,
	    B,
	    B_plus,
	    A,
	    A_plus,
	    S,
	    S_plus,
        RR = A,
    }
}
