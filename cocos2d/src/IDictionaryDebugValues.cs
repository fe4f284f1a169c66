/// <summary>
/// Requires implementers to expose their entries as an array of object key-value pairs.
/// </summary>
internal interface IDictionaryDebugValues
{
    System.Collections.Generic.KeyValuePair<object, object>[] __DebugProxyValues { get; }
}
