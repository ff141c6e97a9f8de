/*
 * Exposes an identifier and separate float HP and attack coefficients for each of three element
 * groups: God, Evil and Dragon.
 */
namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IElementCorrection
	{
		string ElementCorrectionID {get;}
		float GodHPCoefficient {get;}
		float GodAttackCoefficient {get;}
		float EvilHPCoefficient {get;}
		float EvilAttackCoefficient {get;}
		float DragonHPCoefficient {get;}
		float DragonAttackCoefficient {get;}

	}
}
