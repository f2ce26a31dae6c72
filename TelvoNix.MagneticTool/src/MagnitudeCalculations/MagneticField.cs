using System;
using TelvoNix.MagneticTool.Models;

namespace TelvoNix.MagneticTool.MagnitudeCalculations
{
    public class MagneticField
    {
        public MagneticField(double x, double y, double z, MagneticFieldCalibrationAccuracy accuracy)
        {
            EMF = Math.Sqrt(x * x + y * y + z * z);
            Accuracy = accuracy;
        }

        /// <summary>
        /// Field strength in microtesla: the length of the (x, y, z) vector.
        /// </summary>
        public double EMF { get; }

        public MagneticFieldCalibrationAccuracy Accuracy { get; set; }
    }
}
