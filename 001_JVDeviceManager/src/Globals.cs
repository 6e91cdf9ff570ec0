using System;
using System.Runtime.InteropServices;
using System.Text;
using Common.Configuration;

namespace JVDeviceManager
{
    class Globals
    {
        public const string IPAddress = "192.168.1.1";
        public const string NetworkMask = "255.255.255.0";
        public const long DefaultPort = 50000;
        public const string InitialWorkingDirectory = "\\";

        public const string COMPort = "RS-232";

        private enum SystemParametersInfoActions : uint
        {
            SPI_GETPLATFORMTYPE = 0x0101,
            SPI_GETOEMINFO      = 0x0102,
        }

        [DllImport("Coredll.dll", EntryPoint="SystemParametersInfoW", CharSet=CharSet.Unicode)]
        private static extern int SystemParametersInfo4Strings( uint uiAction, uint uiParam, StringBuilder pvParam, uint fWinIni );

        private static bool m_bOEMInfoRead = false;
        private static bool m_bIsUN31Platform = false;

        /// <summary>
        /// The platform check runs once per process; the result is cached in the two static flags
        /// below.
        /// </summary>
        public static bool IsJV10xxPlatform()
        {
            if( m_bOEMInfoRead == false )
            {
                string szOemInfo = Globals.GetOemInfo();

                // Comparison is exact and case-sensitive, so any other OEM string, including the
                // empty one returned on failure, counts as a different platform.
                if( (szOemInfo.CompareTo("AM35x") == 0 ||
                    szOemInfo.CompareTo("EVM3730") == 0 )
                    ||
                    szOemInfo.CompareTo("UN31") == 0 || szOemInfo.CompareTo("UN30") == 0 )
                {
                    m_bIsUN31Platform = true;
                }
                else
                {
                    m_bIsUN31Platform = false;
                }

                m_bOEMInfoRead = true;
            }

            return m_bIsUN31Platform;
        }

        /// <summary>
        /// Despite the name, this asks for SPI_GETPLATFORMTYPE, not SPI_GETOEMINFO.
        /// </summary>
        internal static string GetOemInfo()
        {
            StringBuilder sb = new StringBuilder( 50 );
            // The buffer capacity is passed as uiParam; a zero return means the call failed and is
            // reported as an empty string.
            if( SystemParametersInfo4Strings(
                        (uint)SystemParametersInfoActions.SPI_GETPLATFORMTYPE,
                        (uint)sb.Capacity, sb, 0 ) == 0 )
            {
                return "";
            }

            return sb.ToString();
        }

    }
}
