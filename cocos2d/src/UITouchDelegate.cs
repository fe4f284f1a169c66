/// <summary>
/// Touch phase callbacks for began, moved, ended and cancelled; each receives the touch set and the
/// event.
/// </summary>
public interface UITouchDelegate
{
    void touchesBegan(NSSet touches, UIEvent @event);
    void touchesMoved(NSSet touches, UIEvent @event);
    void touchesEnded(NSSet touches, UIEvent @event);
    void touchesCancelled(NSSet touches, UIEvent @event);
}
