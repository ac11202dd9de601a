using System;

namespace Teltebex.PalSist.Data.DataAccess
{
    /// <summary>
    /// Tells which registry view the program's keys are under.
    /// </summary>
    public static class OperatingSystemVersion
    {
        public static bool Is64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
