/// <summary>
/// Declares only the document directory, fixed at value 9.
/// </summary>
public enum NSSearchPathDirectory
{
    NSDocumentDirectory = 9,
}
