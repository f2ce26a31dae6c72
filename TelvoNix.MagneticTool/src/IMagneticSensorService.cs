/*
 * Declares the magnetometer service: Start and Stop monitoring, IsMonitoring, and ReadingChanged,
 * which delivers each MagneticField reading.
 */
using System;
using TelvoNix.MagneticTool.MagnitudeCalculations;
using Xamarin.Essentials;

namespace TelvoNix.MagneticTool
{
    public interface IMagneticSensorService
    {
        event EventHandler<MagneticField> ReadingChanged;

        bool IsMonitoring { get; }

        void Start(SensorSpeed sensorSpeed = SensorSpeed.Game);

        void Stop();
    }
}
