// The game's own enums for characters and stored products.

/// <summary>
/// Characters by product index ("Char0" is 0; its config file is char1-Config.plist).
/// </summary>
public enum Character
{
    kCHARACTER_Hambo = 0,
    kCHARACTER_Angry,
    kCHARACTER_Beaver,
    kCHARACTER_Borat,
    kCHARACTER_Emo,
    kCHARACTER_Fragger,
    kCHARACTER_Gandalf,
    kCHARACTER_Gravity,
    kCHARACTER_Indiana,
    kCHARACTER_Knight,
    kCHARACTER_Kratos,
    kCHARACTER_MIB,
    kCHARACTER_Mohican,
    kCHARACTER_Monster,
    kCHARACTER_Mummy,
    kCHARACTER_Ninja,
    kCHARACTER_Primitive,
    kCHARACTER_Ranger,
    kCHARACTER_Santa,
    kCHARACTER_Spartan,
    kCHARACTER_Spock,
    kCHARACTER_Terminator,
    kCHARACTER_Vader,
    kCHARACTER_Viking,
    kCHARACTER_Zombie,
    kCHARACTER_MAX,
}

/// <summary>
/// States stored for a non-consumable product (as NSNumber ints).
/// </summary>
public static class productState
{
    public const int productPurchased = 1;
    public const int productSelected = 2;
}

public enum ProductState
{
    /// <summary>
    /// The selected product, as stored by processNonConsumableSelect.
    /// </summary>
    kProduct_Activated = productState.productSelected,
}
