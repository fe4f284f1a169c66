/*
 * Leaderboard entry data holding only the gamer tag string.
 */
namespace SharpDX.Xna.Framework.GamerServices 
{
    public struct _LeaderboardGamer
    {
        public string Gamertag;
    }
}
