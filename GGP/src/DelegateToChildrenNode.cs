
/// <summary>
/// Forwards color and opacity from this node to each direct child that implements CCRGBAProtocol,
/// so a group of sprites can be tinted or faded as one. Reads come from the first such child in
/// iteration order. When there are no children, or none support the protocol, reads fall back to
/// white and full opacity (255).
/// </summary>
public class DelegateToChildrenNode : CCNode, CCRGBAProtocol
    {
	public void setColor (ccColor3B color) 
    {
        if (children_ != null) 
		{
			foreach (var item in children_)
			{
				if (item is CCRGBAProtocol)
				{
					(item as CCRGBAProtocol).setColor(color);
				}
			}
        }
    }
    
    public ccColor3B color()
    { 
        if (children_ != null) 
		{
			foreach (var item in children_)
			{
				if (item is CCRGBAProtocol)
				{
					// Only the first matching child is asked, so if children differ in color or
					// opacity, the others are not reflected here.
					return (item as CCRGBAProtocol).color();
				}
			}
       
        }
	return ccColor3B.ccWHITE;
    }
    
    public byte opacity()
    {
        if (children_ != null) 
		{
			foreach (var item in children_)
			{
				if (item is CCRGBAProtocol)
				{
					return (item as CCRGBAProtocol).opacity();
				}
			}
        }
		return 255;
    }
    
    public void setOpacity (byte opacity) 
    {
        if (children_ != null) 
		{
			foreach (var item in children_)
			{
				if (item is CCRGBAProtocol)
				{
					(item as CCRGBAProtocol).setOpacity(opacity);
				}
			}
        }
    }
    
    public ccColor3B Color { get { return color(); } set { setColor(value); }}
    public byte Opacity { get { return opacity(); } set { setOpacity(value); }}
		
    	public new static DelegateToChildrenNode node () 
    {
        return (DelegateToChildrenNode)new DelegateToChildrenNode().init();
    }
}
