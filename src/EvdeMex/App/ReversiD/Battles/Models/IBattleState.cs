/*
 * Describes a battle state that can change its state type, start, update and draw a mock GUI.
 */
namespace EvdeMex.App.ReversiD.Battles.Models
{
	public interface IBattleState 
	{
		void ChangeState(State stateType);

		void Start();

		void Update();

		void DrawMockGUI();
	}
}
