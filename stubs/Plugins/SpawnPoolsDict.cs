// Stand-in for the rest of the outside pool library (PathologicalGames' PoolManager) behind
// 002_Assets/src/Assets/Scripts/PathologicalGames/PoolManager.cs: its dictionary of spawn pools, which the
// game creates and never uses (the game pools through its own ObjectPoolManager).
namespace PathologicalGames
{
    public class SpawnPoolsDict
    {
    }
}
