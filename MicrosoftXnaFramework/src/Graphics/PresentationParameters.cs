/*
 * Holds a present interval, limited to One or Two, and a display orientation as settable values.
 */
namespace Microsoft.Xna.Framework.Graphics
{
    public enum PresentInterval { One, Two }
    public class PresentationParameters
    {
        public PresentInterval PresentationInterval { get; set; }
        public DisplayOrientation DisplayOrientation { get; set; }
    }
}
