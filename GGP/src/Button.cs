/// <summary>
/// Holds a node's two area corner points, button state, activation callback, area-drawing flag and
/// a three-entry callback table.
/// </summary>
public class  Button : CCNode
{
    // Button specific
    protected CGPoint mAreaTopLeft;
    protected CGPoint mAreaBottomRight;

    protected ButtonState mState;
    protected  CallbackData mActivationCallback;

    protected  bool _drawArea;

    private CallbackData[] callbackTable = new CallbackData[3];
    
    public Button() {}
}
