/// <summary>
/// A button's activation callback slot.
/// </summary>
public struct CallbackData
{
}
