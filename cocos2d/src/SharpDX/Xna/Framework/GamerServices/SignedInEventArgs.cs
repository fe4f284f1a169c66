/*
 * Event data carrying the signed-in gamer in a single public field.
 */
namespace SharpDX.Xna.Framework.GamerServices
{
    public struct SignedInEventArgs
    {
        public SignedInGamer Gamer;
    }
}
