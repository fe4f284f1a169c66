/*
 * Leaderboard key enum with one member for the lifetime best score.
 */
namespace SharpDX.Xna.Framework.GamerServices
{
    public enum LeaderboardKey
    {
        BestScoreLifeTime,
    }
}
