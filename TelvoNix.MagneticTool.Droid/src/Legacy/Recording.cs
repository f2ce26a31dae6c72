/*
 * One legacy test recording as read from preferences JSON; its Image bytes become a zip entry.
 */
using System;

namespace TelvoNix.MagneticTool.Droid.Legacy
{
    public class Recording
    {
        public Guid Id { get; set; }

        public DateTime DateTime { get; set; }

        public byte[] Image { get; set; }

        public bool Faulty { get; set; }
    }
}
