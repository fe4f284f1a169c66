/*
 * Declares an event-argument type that carries no members.
 */
namespace Microsoft.Xna.Framework.Graphics
{
    public class PreparingDeviceSettingsEventArgs
    {
    }
}
