/*
 * Sides in a battle record, including AI and both players together.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    //バトルの情報を保持する際にプレイヤーの種類を定義
    public enum PlayerType
    {
        UNKNOWN,

        PLAYER,
        OPPONENT,
        AI,
        PLAYER_AND_OPPONENT
    }
}
