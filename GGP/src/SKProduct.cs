/// <summary>
/// Holds a product id and display price; ProductIdentifier returns the id field.
/// </summary>
public class SKProduct
{
    internal string id;
    internal string DisplayPrice { get; set; }
    internal string ProductIdentifier { get { return productIdentifier();} }
    
    internal string productIdentifier()
    {
        return id;
    }
}
