/*
 * Input contract: a horizontal axis value plus jump and attack queries.
 */
namespace ARunGame
{
    interface IPlayerInput
    {
        float GetXAxis();
        bool GetJumpDown();
        bool GetJumpClick();
        bool GetAttackClick();
    }
}
