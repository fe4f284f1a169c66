/// <summary>
/// Combinable domain flags; NSAllDomainsMask, 65535, sets the low sixteen bits, so it covers every
/// listed domain.
/// </summary>
[System.FlagsAttribute]
public enum NSSearchPathDomainMask
{
    NSUserDomainMask = 1,
    NSLocalDomainMask = 2,
    NSNetworkDomainMask = 4,
    NSSystemDomainMask = 8,
    NSAllDomainsMask = 65535,
}
