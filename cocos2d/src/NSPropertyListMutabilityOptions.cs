/// <summary>
/// Two mutability options: immutable is 0 and mutable containers is 1.
/// </summary>
public enum NSPropertyListMutabilityOptions
{
    NSPropertyListImmutable = 0,
    NSPropertyListMutableContainers = 1,
}
