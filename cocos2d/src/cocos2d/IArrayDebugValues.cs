/*
 * Internal contract exposing an object array through one read-only property, __DebugProxyValues.
 */
namespace Cocos2D
{
    internal interface IArrayDebugValues
    {
        object[] __DebugProxyValues { get; }
    }
}
