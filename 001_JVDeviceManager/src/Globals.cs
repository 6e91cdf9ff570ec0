/*
 * Holds fixed network, port and folder defaults, and detects the device platform through
 * SystemParametersInfo. IsJV10xxPlatform reads the platform type string once and compares it
 * against four accepted names. It caches the answer in two static fields, so later calls never
 * query again.
 */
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

        /// <summary>
        /// The W entry point with Unicode marshalling lets a StringBuilder receive the platform
        /// name as text.
        /// </summary>
        [DllImport("Coredll.dll", EntryPoint="SystemParametersInfoW", CharSet=CharSet.Unicode)]
        private static extern int SystemParametersInfo4Strings( uint uiAction, uint uiParam, StringBuilder pvParam, uint fWinIni );

        private static bool m_bPlatformTypeRead = false;
        private static bool m_bIsJV10xxPlatform = false;

        public static bool IsJV10xxPlatform()
        {
            if( m_bPlatformTypeRead == false )
            {
                string szPlatformType = Globals.GetPlatformType();

                // Comparison is exact and case-sensitive, so any other platform type, including
                // the empty one returned on failure, counts as a different platform.
                if( (szPlatformType.CompareTo("AM35x") == 0 ||
                    szPlatformType.CompareTo("EVM3730") == 0 )
                    ||
                    szPlatformType.CompareTo("UN31") == 0 || szPlatformType.CompareTo("UN30") == 0 )
                {
                    m_bIsJV10xxPlatform = true;
                }
                else
                {
                    m_bIsJV10xxPlatform = false;
                }

                // Set after the result is stored, so later calls return the cached value even when
                // the first read failed and gave an empty string.
                m_bPlatformTypeRead = true;
            }

            return m_bIsJV10xxPlatform;
        }

        internal static string GetPlatformType()
        {
            StringBuilder sb = new StringBuilder( 50 );
            // The buffer capacity of 50 is passed as the size. A zero return means failure and
            // yields an empty string instead of any partial buffer contents.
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
