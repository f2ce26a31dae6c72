// Stand-in for Android (Mono.Android): the sensors; a run or a test plays the magnetometer.
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Hardware
{
    public class SensorManager : Java.Lang.Object
    {
        readonly Sensor magnetometer = new Sensor();

        // Each registered listener with the status that it was last told.
        readonly Dictionary<ISensorEventListener, SensorStatus?> listeners = new Dictionary<ISensorEventListener, SensorStatus?>();

        public Sensor GetDefaultSensor(SensorType type) => type == SensorType.MagneticField ? magnetometer : null;

        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay samplingPeriod)
        {
            listeners.TryAdd(listener, null);
            return true;
        }

        public void UnregisterListener(ISensorEventListener listener, Sensor sensor) => listeners.Remove(listener);

        // Plays a reading to the listeners, telling each first of a status that differs from its last.
        public void Play(SensorStatus status, params float[] values)
        {
            foreach (var listener in listeners.Keys.ToList())
            {
                if (listeners[listener] != status)
                {
                    listeners[listener] = status;
                    listener.OnAccuracyChanged(magnetometer, status);
                }
                listener.OnSensorChanged(new SensorEvent { Values = values, Accuracy = status });
            }
        }
    }

    public class Sensor : Java.Lang.Object
    {
    }

    public class SensorEvent : Java.Lang.Object
    {
        public IList<float> Values { get; internal set; }

        public SensorStatus Accuracy { get; internal set; }
    }

    public interface ISensorEventListener
    {
        void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy);

        void OnSensorChanged(SensorEvent e);
    }

    public enum SensorType
    {
        MagneticField = 2
    }

    public enum SensorStatus
    {
        Unreliable = 0,
        AccuracyMedium = 2,
        AccuracyHigh = 3
    }

    public enum SensorDelay
    {
        Fastest = 0,
        Game = 1,
        Ui = 2,
        Normal = 3
    }
}
