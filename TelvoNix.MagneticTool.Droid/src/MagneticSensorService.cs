/*
 * Wraps the Android magnetometer. It registers itself as the sensor listener, turns each event's
 * x, y and z values into a MagneticField tagged with a calibration accuracy, and raises
 * ReadingChanged. Subscribing only counts listeners and does not start the sensor, so Start must
 * be called; when the count drops to zero the sensor is stopped. Accuracy comes from
 * OnAccuracyChanged, and a reading is marked UNRELIABLE only after an Unreliable status has lasted
 * at least unreliableSensorTimeoutSec seconds and the field is at least 70.
 */
using Android.App;
using Android.Content;
using Android.Hardware;
using Android.Runtime;
using System;
using Xamarin.Essentials;

namespace TelvoNix.MagneticTool.Droid
{
    public static class Extensions
    {
        public static Models.MagneticFieldCalibrationAccuracy ToAccuracyGeneralModel(this SensorStatus sensorStatus)
        {
            // Unreliable and any status not listed, such as NoContact, both map to LOW.
            switch (sensorStatus)
            {
                case SensorStatus.Unreliable:
                    return Models.MagneticFieldCalibrationAccuracy.LOW;
                case SensorStatus.AccuracyMedium:
                    return Models.MagneticFieldCalibrationAccuracy.MEDIUM;
                case SensorStatus.AccuracyHigh:
                    return Models.MagneticFieldCalibrationAccuracy.HIGH;
                default:
                    return Models.MagneticFieldCalibrationAccuracy.LOW;
            }
        }

        public static MagneticTool.MagnitudeCalculations.MagneticField ToMagneticField(this SensorEvent sensorEvent, Models.MagneticFieldCalibrationAccuracy accuracy)
        {
            // Throws for a null event, null values or fewer than three axes.
            if ((sensorEvent?.Values?.Count ?? 0) < 3)
            {
                throw new InvalidCastException("There are no x,y,z values to cast them to magnetic field");
            }

            return new MagneticTool.MagnitudeCalculations.MagneticField(
                sensorEvent.Values[0], sensorEvent.Values[1], sensorEvent.Values[2],
                accuracy
            );
        }
    }

    public class MagneticSensorService : Java.Lang.Object, IMagneticSensorService, ISensorEventListener
    {
        #region Fields

        Sensor magnetometer;
        SensorManager sensorManager;

        /// <summary>
        /// Seconds an Unreliable status must persist before readings are shown as UNRELIABLE.
        /// </summary>
        int unreliableSensorTimeoutSec = 15;
        public bool IsMonitoring { get; protected set; }

        /// <summary>
        /// Static, so the count is shared by every instance; a removal on one instance compares
        /// against subscriptions made on all of them.
        /// </summary>
        public static int MagnetometerListenersCount { get; protected set; } = 0;

        const SensorSpeed DefaultSensorSpeed = SensorSpeed.Game;

        event EventHandler<MagneticTool.MagnitudeCalculations.MagneticField> ReadingChangedInternal;
        SensorStatus? currentSensorStatus;
        DateTime? lastUnreliableSensorStatus;

        #endregion

        #region Constructor

        public MagneticSensorService()
        {
            sensorManager = (SensorManager)Application.Context.GetSystemService(Context.SensorService);
            magnetometer = sensorManager?.GetDefaultSensor(SensorType.MagneticField);
        }

        /// <summary>
        /// Used when the runtime creates the managed peer from a Java handle; it delegates to the
        /// parameterless constructor so that the sensor fields are still set.
        /// </summary>
        [Obsolete]
        public MagneticSensorService(IntPtr handle, JniHandleOwnership transfer)
            : this() { }  // empty stupid constructor to avoid unnecesarry throws. 
        
        #endregion

        #region Interface implementation

        public event EventHandler<MagneticTool.MagnitudeCalculations.MagneticField> ReadingChanged
        {
            add
            {
                MagnetometerListenersCount++;
                ReadingChangedInternal += value;
            }
            remove
            {
                // The count is decremented even when the handler was never subscribed, which can
                // stop the sensor early.
                ReadingChangedInternal -= value;
                MagnetometerListenersCount--;
                if (MagnetometerListenersCount <= 0)
                    Stop();
            }
        }

        /// <summary>
        /// Calling Start again while monitoring does nothing; it throws only when the device has no
        /// magnetometer.
        /// </summary>
        public void Start(SensorSpeed sensorSpeed = SensorSpeed.Game)
        {
            if (IsMonitoring)
                return;

            if (magnetometer == null || sensorManager == null)
                throw new FeatureNotSupportedException("The device has no a magnetometer.");

            var speed = sensorSpeed.ToSensorDelay();
            sensorManager.RegisterListener(this, magnetometer, speed);

            IsMonitoring = true;
        }

        public void Stop()
        {
            if (!IsMonitoring)
                return;

            if (magnetometer == null || sensorManager == null)
                throw new FeatureNotSupportedException("The device has no a magnetometer.");

            sensorManager.UnregisterListener(this, magnetometer);
            IsMonitoring = false;
        }

        public void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
        {
            currentSensorStatus = accuracy;
            // Each Unreliable report restarts the timestamp and any other status clears it, so the
            // 15-second window counts from the most recent Unreliable report.
            lastUnreliableSensorStatus = accuracy == SensorStatus.Unreliable ? DateTime.Now : (DateTime?)null;
        }

        void ISensorEventListener.OnSensorChanged(SensorEvent e)
        {
            if ((e?.Values?.Count ?? 0) < 3)
            {
                return;
            }


            // Seeds the status from the event when no accuracy callback has arrived yet, which
            // makes currentSensorStatus.Value safe below; this can also start the Unreliable
            // timer.
            if (!currentSensorStatus.HasValue)
            {
                OnAccuracyChanged(null, e.Accuracy);
            }

            MagneticTool.MagnitudeCalculations.MagneticField magField = e.ToMagneticField(currentSensorStatus.Value.ToAccuracyGeneralModel());

            if (lastUnreliableSensorStatus.HasValue)
            {
                // Example: Unreliable is reported at t=0. A reading at t=10 stays LOW, and one at
                // t=16 becomes UNRELIABLE with EMF 80 but stays LOW with EMF 60.
                if (DateTime.Now.Subtract(lastUnreliableSensorStatus.Value).TotalSeconds >= unreliableSensorTimeoutSec)
                {
                    if (currentSensorStatus == SensorStatus.Unreliable && magField.EMF >= 70)
                    {
                        magField.Accuracy = Models.MagneticFieldCalibrationAccuracy.UNRELIABLE; // so, it remains unreliable for the user only if the sensor was marked as unreliable for 15 seconds
                    }
                }
            }

            ReadingChangedInternal?.Invoke(this, magField);

        }
        #endregion

    }

    static class SensorSpeedExtension
    {
        /// <summary>
        /// Default and any unlisted value fall through to Normal.
        /// </summary>
        internal static SensorDelay ToSensorDelay(this SensorSpeed sensorSpeed)
        {
            switch (sensorSpeed)
            {
                case SensorSpeed.Fastest:
                    return SensorDelay.Fastest;
                case SensorSpeed.Game:
                    return SensorDelay.Game;
                case SensorSpeed.UI:
                    return SensorDelay.Ui;
                default:
                case SensorSpeed.Default:
                    return SensorDelay.Normal;
            }
        }
    }
}
