/*
 * Scenes the application switches between: the main scene and the battle scene.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    // シーン管理用enum
    public enum ApplicationScene
    {
        Main,
        BattleMain,
    }
}
