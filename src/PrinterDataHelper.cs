using System.Runtime.InteropServices;
using System.ComponentModel;

namespace BackgroundStatusIntervalSettingProgram
{
    /// <summary>
    /// Reads and writes the printer data of a printer through the spooler API.
    /// </summary>
    public static class PrinterDataHelper
    {
        // Access right that writing printer data needs
        private const int PRINTER_ACCESS_ADMINISTER = 0x00000004;

        // Type of printer data : 32-bit number
        private const uint REG_DWORD = 4;

        /// <summary>
        /// structure of printer defaults  PRINTER_DEFAULTS
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct PRINTER_DEFAULTS
        {
            public System.IntPtr pDatatype;
            public System.IntPtr pDevMode;
            public int DesiredAccess;
        }

        /// <summary>
        /// API  OpenPrinter 
        /// </summary>
        /// <param name="pPrinterName">printer name</param>
        /// <param name="hPrinter">handle to the printer</param>
        /// <param name="pDefault">Access that is asked for</param>
        /// <returns>If function succeeds, the return is true</returns>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool NativeOpenPrinter(string pPrinterName, out System.IntPtr hPrinter, ref PRINTER_DEFAULTS pDefault);

        /// <summary>
        /// API  ClosePrinter 
        /// </summary>
        /// <param name="hPrinter">handle to the printer</param>
        /// <returns>If function succeeds, the return is true</returns>
        [DllImport("winspool.drv", EntryPoint = "ClosePrinter", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool NativeClosePrinter(System.IntPtr hPrinter);

        /// <summary>
        /// API  GetPrinterDataEx 
        /// </summary>
        /// <returns>0 if function succeeds, else the error code</returns>
        [DllImport("winspool.drv", EntryPoint = "GetPrinterDataExW", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetPrinterDataEx(System.IntPtr hPrinter, string pKeyName, string pValueName, out uint pType, out uint pData, int nSize, out int pcbNeeded);

        /// <summary>
        /// API  SetPrinterDataEx 
        /// </summary>
        /// <returns>0 if function succeeds, else the error code</returns>
        [DllImport("winspool.drv", EntryPoint = "SetPrinterDataExW", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int SetPrinterDataEx(System.IntPtr hPrinter, string pKeyName, string pValueName, uint Type, ref uint pData, int cbData);

        /// <summary>
        /// Open the printer to read and write its data
        /// </summary>
        /// <param name="printerName">printer name</param>
        /// <returns>handle to the printer</returns>
        public static System.IntPtr OpenPrinter(string printerName)
        {
            PRINTER_DEFAULTS defaults = new PRINTER_DEFAULTS();
            defaults.DesiredAccess = PRINTER_ACCESS_ADMINISTER;

            System.IntPtr hPrinter;
            if (!NativeOpenPrinter(printerName, out hPrinter, ref defaults))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            return hPrinter;
        }

        /// <summary>
        /// Close the printer
        /// </summary>
        /// <param name="printer">handle to the printer</param>
        public static void ClosePrinter(System.IntPtr printer)
        {
            if (!NativeClosePrinter(printer))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// Get a 32-bit value of printer data
        /// </summary>
        /// <param name="printer">handle to the printer</param>
        /// <param name="keyName">key name</param>
        /// <param name="valueName">value name</param>
        /// <returns>The value</returns>
        public static uint GetUInt32(System.IntPtr printer, string keyName, string valueName)
        {
            uint type;
            uint data;
            int needed;
            int error = GetPrinterDataEx(printer, keyName, valueName, out type, out data, sizeof(uint), out needed);
            if (error != 0)
            {
                throw new Win32Exception(error);
            }
            return data;
        }

        /// <summary>
        /// Set a 32-bit value of printer data
        /// </summary>
        /// <param name="printer">handle to the printer</param>
        /// <param name="keyName">key name</param>
        /// <param name="valueName">value name</param>
        /// <param name="value">The value</param>
        public static void SetUInt32(System.IntPtr printer, string keyName, string valueName, uint value)
        {
            int error = SetPrinterDataEx(printer, keyName, valueName, REG_DWORD, ref value, sizeof(uint));
            if (error != 0)
            {
                throw new Win32Exception(error);
            }
        }
    }
}
