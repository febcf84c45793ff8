/*
 * Mirrors the Win32 device-broadcast header and its device-interface and port variants with
 * sequential layout so they can be marshalled from native memory. The constants are the
 * device-type codes that appear in the header's device-type field.
 */
using System;
using System.Runtime.InteropServices;

namespace customizerDriversLib.Interop.Windows.Win32
{
    static class Dbt
    {

        #region API Flags

        // device interface class
        internal const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        // file system handle
        internal const int DBT_DEVTYP_HANDLE = 6;
        // oem-defined device type
        internal const int DBT_DEVTYP_OEM = 0;
        // serial, parallel
        internal const int DBT_DEVTYP_PORT = 3;
        // logical volume
        internal const int DBT_DEVTYP_VOLUME = 2;


        #endregion


        /// <summary>
        /// Common header: dbch_devicetype holds one of the DBT_DEVTYP codes and tells which larger
        /// structure the notification actually is.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class DEV_BROADCAST_HDR
        {
            internal Int32 dbch_size;
            internal Int32 dbch_devicetype;
            internal Int32 dbch_reserved;
        }

        /// <summary>
        /// With CharSet.Auto, dbcc_name is marshalled as an inline 255-character array rather than
        /// as a pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal class DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string dbcc_name;
        }

        /// <summary>
        /// Begins with the same three fields as the header, so once the device type is
        /// DBT_DEVTYP_PORT the same memory can be marshalled as this type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal class DEV_BROADCAST_PORT
        {
            internal Int32 dbcc_size;
            internal Int32 dbcc_devicetype;
            internal Int32 dbcc_reserved;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string dbcc_name;
        }
    }
}
