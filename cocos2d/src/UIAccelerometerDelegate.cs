/// <summary>
/// Callback contract that receives an accelerometer together with an acceleration value.
/// </summary>
public interface UIAccelerometerDelegate
{
    void accelerometer(UIAccelerometer accelerometer, UIAcceleration acceleration);
}
