/*
 * Defines a sprite-effects enum whose only value is None.
 */
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteEffects
    {
        None
    }
}
