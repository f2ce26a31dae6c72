/*
 * Calibration accuracy levels carried by each MagneticField, from UNRELIABLE up to HIGH.
 */
namespace TelvoNix.MagneticTool.Models
{
    public enum MagneticFieldCalibrationAccuracy
    {
        UNRELIABLE,
        LOW,
        MEDIUM,
        HIGH
    }
}
