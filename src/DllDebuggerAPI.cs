/*
 * Exposes the debugger board's native library to managed code as static extern calls on one class,
 * together with the structs and callback type those calls exchange and a managed callback that
 * logs each reported status. The structs are passed by ref in sequential layout, so their field
 * order and fixed array sizes must match what the library expects.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace EvlaRel
{
    /****************************************************************************
    *  Wrapper of the debugger board's library, GPL32Downloader.dll (32-bit, StdCall).
    *  Strings and S_DevMapInfo use CharSet.Ansi: one byte a character.
    ****************************************************************************/
    class DllDebuggerAPI
    {
        /// <summary>
        /// Every import resolves this file name on its first call. Because it is a 32-bit library,
        /// it loads only into a 32-bit process.
        /// </summary>
        private const string DLL_NAME = "GPL32Downloader.dll";

        public enum E_DevOptType
        {
            DEV_OPT_RECORD_REG = 4,
        }

        public enum E_UsbCommand
        {
            /// <summary>
            /// Both names hold 0x13, so a value of this enum can't tell the two commands apart.
            /// </summary>
            USB_CHG_SPEED_DEV = 0x13,
            USB_READ_STATUS_INFO = 0x13,
        }

        public enum E_RW_CMD
        {
            READ_EFUSE_CMD = 0,
            WRITE_EFUSE_CMD = 1,
        }

        /// <summary>
        /// byRegisterNum leading pairs of adwRegAdd/adwRegVal are in use; a read returns each
        /// value in adwRegVal.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct S_PreReg
        {
            /// <summary>
            /// Count of pairs in use. Each array has 384 fixed slots, so only counts from 0 to 384
            /// refer to real slots. Natural alignment adds two padding bytes after this ushort,
            /// before the first uint.
            /// </summary>
            public ushort byRegisterNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 384)]
            public uint[] adwRegAdd;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 384)]
            public uint[] adwRegVal;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct S_ByteArrayDef
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] byStatusBuf;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct S_DevMapInfo
        {
            public ushort wHubIndex;
            public ushort wPortIndex;
            /// <summary>
            /// With CharSet.Ansi each char marshals as one byte, giving a 50-byte serial field
            /// right after the two ushorts.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public char[] tszDevSN;
        }

        /// <summary>
        /// A delegate handed to native code as this type must stay referenced in managed code for
        /// as long as the library may call it, or the garbage collector can free it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void PFN_GPL32DownloaderCallback(int i32Status);

        /// <summary>
        /// The polling switch of the status read loop: 1 polls, 0 stops.
        /// </summary>
        public static int _sReadThreadEn = 0;

        public static void _DeviceStatusCallback(int i32Status)
        {
            LOG.Write("debugger status: " + i32Status.ToString());
        }

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool DLL_GPL32DownloaderInitialize(string lpszIniFile, string lpszConfigFile, PFN_GPL32DownloaderCallback pfnCallback);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern bool DLL_GPL32DownloadUninitUSBAgentLib();

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern bool DLL_GPL32DownloaderEnumerateDevices();

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern int DLL_GPL32DownloaderGetDeviceCount();

        /// <summary>
        /// The StringBuilder's capacity is the buffer the library writes the serial into, so the
        /// caller sizes it before the call.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool DLL_GPL32DownloaderGetDeviceSerial(int i32Index, StringBuilder lpszDevSN);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool DLL_GPDwnLibGetUSBPortInfoByIdx(int i32Index, ref S_DevMapInfo sDevMapInfo);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool DLL_GPL32DownloaderSelectDevice(string lpszDevSN);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool DLL_GPL32DownloadPlugOutDevice(ushort wHubIndex, ushort wPortIndex, string lpszDevSN);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern bool DLL_GPLB32SetOptType(byte byOptType, byte byCmdType);

        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern int DLL_GPLB32CmdPassThrough(int i32Mode, ref S_PreReg sPreReg);

        /// <summary>
        /// sReadBuf has room for 64 bytes, so a dwLength above 64 asks for more than it holds.
        /// </summary>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int DLL_GPLB32DownloaderGetNandID(string lpszDevSN, uint dwLength, ref S_ByteArrayDef sReadBuf, uint dwInfoType);
    }
}
