/*
 * Delivers accelerometer readings to one delegate at a set rate. sharedAccelerometer creates the
 * single instance, whose constructor starts the device sensor once. The sensor callback stores
 * each reading in a static vector under threadLock. The static Update forwards the frame's elapsed
 * seconds to the instance, which adds up time. Once updateInterval has passed, it reads the latest
 * vector under the same lock, remaps the axes and calls the delegate. Until sharedAccelerometer
 * has been called, Update does nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Accelerometer = Microsoft.Devices.Sensors.Accelerometer;
using AccelerometerReading = Microsoft.Devices.Sensors.AccelerometerReading;
using AccelerometerFailedException = Microsoft.Devices.Sensors.AccelerometerFailedException;
using Windows.Graphics.Display;

/// <summary>
/// A class that wraps XNA iPhone objects
/// </summary>
public class UIAccelerometer : NSObject
{
    private UIAccelerometerDelegate @delegate;

    private static UIAccelerometer instance;
    private static Accelerometer accelerometer;
    private static object threadLock = new object();
    private static bool isActive = false;
    /// <summary>
    /// Used until the first reading arrives, so the delegate first receives (0, 0, -1).
    /// </summary>
    private static Vector3 nextValue = new Vector3(0, 0, -1);
    private float timeSinceUpdated;

    public static UIAccelerometer sharedAccelerometer()
    {
        lock (typeof(UIAccelerometer))
        {
            if (instance == null)
            {
                instance = new UIAccelerometer();
            }
        }
        
        return instance;
    }

    private UIAccelerometer()
    {
        if (accelerometer == null)
        { 
            accelerometer = new Accelerometer();

            try
            {
                accelerometer.CurrentValueChanged += new EventHandler<Microsoft.Devices.Sensors.SensorReadingEventArgs<AccelerometerReading>>(sensor_ReadingChanged);
                accelerometer.Start();

                // If starting fails, isActive stays false, and the delegate keeps receiving the
                // starting vector.
                isActive = true;
            }
            catch (AccelerometerFailedException e)
            {
                // Couldn't activate the accelerometer
                isActive = false;
            }
        }
    }

    private static void sensor_ReadingChanged(object sender, Microsoft.Devices.Sensors.SensorReadingEventArgs<AccelerometerReading> e)
    {
        lock (threadLock) 
        { 
            nextValue = e.SensorReading.Acceleration;
        }
    }

    internal static void Update(SharpDX.Toolkit.GameTime gameTime)
    {
        if (instance == null)
            return;

        instance.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
    }

    internal void Update(float deltaTime)
    {
        instance.timeSinceUpdated += deltaTime;

        // With updateInterval 0.1 and 0.016-second frames, the delegate is called on the seventh
        // frame (0.112 s), and the count then restarts from zero. An interval of 0 or less
        // delivers every frame.
        if (instance.updateInterval > 0)
        {
            if (instance.timeSinceUpdated < instance.updateInterval)
                return;
        }

        instance.timeSinceUpdated = 0;

        if (instance.@delegate != null)
        {
            float x = 0;
            float y = 0;
            float z = 0;
            lock (threadLock)
            {
                x = nextValue.X;
                y = nextValue.Y;
                z = nextValue.Z;
            }

            // Maps the sensor axes to landscape: x takes the sensor's y, and y takes the negated
            // x. For example, (0.2, 0.5, -0.8) becomes (0.5, -0.2, -0.8), and the flipped
            // orientation below turns that into (-0.5, 0.2, -0.8).
            var x2 = x;
            x = y;
            y = -x2;

            //rotate if the device is inverted
            if (DisplayProperties.CurrentOrientation == DisplayOrientations.LandscapeFlipped)
            {
                x = -x;
                y = -y;
            }

            @delegate.accelerometer(this, new UIAcceleration(x, y, z));
        }
    }

    public float updateInterval
    {
        get;
        set;
    }

    public void setDelegate(UIAccelerometerDelegate @delegate)
    {
        this.@delegate = @delegate;
    }


}
