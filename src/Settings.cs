using System;

namespace BackgroundStatusIntervalSettingProgram
{
    /// <summary>
    /// This is the class to do the processing related to registry setting values.
    /// This class is related to the class PrinterDataHelper to control data of registry. 
    /// </summary>
    public class Settings : IDisposable
    {
        // Default value of "OpenPortTimeout" (for OpenPort command and status check on download) 
        public const int OPEN_PORT_TIMEOUT_DEFAULT = 15;

        // Default value of "IOTimeout" (include status check on printing) 
        public const int IO_TIMEOUT_DEFAULT = 3;

        // Default value of "JobProgressTimeout" (StatusLogger processing in RawPort::WriteRawData) 
        public const int JOB_PROGRESS_TIMEOUT_DEFAULT = 15;

        // Default value of "BackgroundStatusInterval" (for status check on downloading) 
        public const int BACKGROUND_STATUS_INTERVAL_DEFAULT = 3;

        // Default value of "RelinkPort" (about RelinkPortObserver) 
        public const bool RELINK_PORT_DEFAULT = true;

        // Default value of "ClearCommandParserBeforeJob" (about CommandParserObserver) 
        public const bool CLEAR_CMD_PARSER_BEFORE_JOB_DEFAULT = false;

        // Default value of "ClearPrintBufferBeforeJob" (about PrintBufferObserver) 
        public const bool CLEAR_PRINT_BUFFER_BEFORE_JOB_DEFAULT = false;

        // Default value of "DoCheckedBlockPrinting" (for status check in downloading and printing) 
        public const bool DO_CHECKED_BLOCK_PRINTING_DEFAULT = true;

        // Default value of "AutoRestartFailedJobs" (for status check in downloading and printing) 
        public const bool AUTO_RESTART_FAILED_JOBS_DEFAULT = true;

        // Default value of "ResetDeviceOnJobFailure"  
        public const bool RESET_DEVICE_ON_JOB_FAILURE_DEFAULT = false;
        
        // Lower limit : "OpenPortTimeout"
        private const int MIN_OPEN_PORT_TIMEOUT = 2;

        // Upper limit : "OpenPortTimeout"
        private const int MAX_OPEN_PORT_TIMEOUT = 120;

        // Lower limit : "IOTimeout"
        private const int MIN_IO_TIMEOUT = 2;

        // Upper limit : "IOTimeout"
        private const int MAX_IO_TIMEOUT = 100;

        // Lower limit : "JobProgressTimeout"
        private const int MIN_JOB_PROGRESS_TIMEOUT = 2;

        // Upper limit : "JobProgressTimeout"
        private const int MAX_JOB_PROGRESS_TIMEOUT = 100;

        // Lower limit : "BackgroundStatusInterval"
        private const int MIN_BACKGROUND_STATUS_INTERVAL = 0;

        // Upper limit : "BackgroundStatusInterval"
        private const int MAX_BACKGROUND_STATUS_INTERVAL = 100;

        // Key name : "OpenPortTimeout"
        //            Status check on "OpenPort"  and "Download" (download is only SJ-G)
        public const string OPEN_PORT_TIMEOUT = "OpenPortTimeout";

        // Key name : "IOTimeout" 
        //            Status check on "Print(WriteRawData)" (include "Download")
        public const string IO_TIMEOUT = "IOTimeout";

        // Key name : "JobProgressTimeout"
        //            StatusLogger processing in RawPort::WriteRawData
        public const string JOB_PROGRESS_TIMEOUT = "JobProgressTimeout";

        // Key name : "BackgroundStatusInterval" 
        //            Status check on "Download" (download is only SJ-G)
        public const string BACKGROUND_STATUS_INTERVAL = "BackgroundStatusInterval";

        // Key name : "RelinkPort"
        public const string RELINK_PORT = "RelinkPort";

        // Key name : "ClearCommandParserBeforeJob"
        public const string CLEAR_COMMAND_PARSER_BEFORE_JOB = "ClearCommandParserBeforeJob";

        // Key name : "ClearPrintBufferBeforeJob"
        public const string CLEAR_PRINT_BUFFER_BEFORE_JOB = "ClearPrintBufferBeforeJob";

        // Key name : "DoCheckedBlockPrinting" 
        //            status check in downloading and printing
        public const string DO_CHECKED_BLOCK_PRINTING = "DoCheckedBlockPrinting";

        // Key name : "AutoRestartFailedJobs" 
        //            status check in downloading and printing
        public const string AUTO_RESTART_FAILED_JOBS = "AutoRestartFailedJobs";

        // Key name : "ResetDeviceOnJobFailure"
        public const string RESET_DEVICE_ON_JOB_FAILURE = "ResetDeviceOnJobFailure";

        // Check disposed
        private bool disposed;

        // Printer name of subkey
        private string printerName;

        // Printer handle
        private System.IntPtr printer;

        // The value of "OpenPortTimeout"
        private int openPortTimeout;
        // The value of "IOTimeout"
        private int ioTimeout;
        // The value of "JobProgressTimeout"
        private int jobProgressTimeout;
        // The value of "BackgroundStatusInterval"
        private int backGroundStatusInterval;
        // The value of "RelinkPort"
        private bool relinkPort;
        // The value of "ClearCommandParserBeforeJob"
        private bool clearCommandParserBeforeJob;
        // The value of "ClearPrintBufferBeforeJob"
        private bool clearPrintBufferBeforeJob;
        // The value of "DoCheckedBlockPrinting"
        private bool doCheckedBlockPrinting;
        // The value of "AutoRestartFailedJobs"
        private bool autoRestartFailedJobs;
        // The value of "ResetDeviceOnJobFailure"
        private bool resetDeviceOnJobFailure;

        /// <summary>
        /// Constructor that receives the printer name as an argument 
        /// </summary>
        /// <param name="printerName">Printer name</param>
        public Settings(string printerName)
        {
            // Set printer name
            this.printerName = printerName;
                
            // Open printer 
            this.printer = PrinterDataHelper.OpenPrinter(printerName);
        }
        /// <summary>
        /// Get integer type value of registry 
        /// </summary>
        /// <param name="valueName">Value name</param>
        /// <param name="returnDefaultIfBad">true : If the value of registry is abnormal, return the specified default value and do not throw any exception.
        /// false : If the value of registry is abnormal, throw exception.</param>
        /// <param name="minAcceptable">Minimum value in range of value that is assumed normal</param>
        /// <param name="maxAcceptable">Maximum value in range of value that is assumed normal</param>
        /// <param name="defaultValue">Default value that is specified when it is abnormal</param>
        /// <param name="defaultReturned">true if the registry value is abnormal and the default value is returned.
        ///                               false if the registry value is normal and its registry value is returned.</param>
        /// <returns>The value of registry</returns>
        public int GetIntValue(string valueName, bool returnDefaultIfBad, int minAcceptable, int maxAcceptable, int defaultValue, ref bool defaultReturned)
        {
            // Check disposed
            if (this.disposed)
            {
                // Every public member checks this flag first, so nothing reaches the printer
                // handle after Dispose has closed it and set it to zero.
                throw new System.ObjectDisposedException(this.printerName);
            }

            // A read failure from PrinterDataHelper and an out-of-range value land in the same
            // catch, so the caller cannot tell a missing value from a bad one.
            try
            {
                // Get registry value
                int value = (int)PrinterDataHelper.GetUInt32(this.printer, "\\", valueName);

                // Value check
                if ((value < minAcceptable) || (value > maxAcceptable))
                {
                    // Range of value is abnormal
                    throw new System.Exception();
                }

                // The bounds are inclusive: with min 0 and max 100, a stored 0 or 100 is returned
                // as read, and 101 counts as abnormal.
                return value;
            }
            catch
            {
                // The uint read is cast to int, so a stored value above int.MaxValue turns
                // negative, fails the lower bound and falls back to the default here.
                if (returnDefaultIfBad)
                {
                    // Default value is returned
                    defaultReturned = true;
                    // defaultReturned is only ever set to true and never cleared, so one shared
                    // flag across several calls records whether any of them fell back.
                    return defaultValue;
                }
                else
                {
                    // Throw exception
                    throw;
                }
            }
        }
        /// <summary>
        /// Get Boolean type value of registry 
        /// </summary>
        /// <param name="valueName">Value name</param>
        /// <param name="returnDefaultIfBad">true : If the value of registry is abnormal, return the specified default value and do not throw any exception.
        /// false : If the value of registry is abnormal, throw exception.</param>
        /// <param name="defaultValue">Default value that is specified when it is abnormal</param>
        /// <param name="defaultReturned">true if the registry value is abnormal and the default value is returned.
        ///                               false if the registry value is normal and its registry value is returned.</param>
        /// <returns>The value of registry</returns>
        public bool GetBoolValue(string valueName, bool returnDefaultIfBad, bool defaultValue, ref bool defaultReturned)
        {
            // Check disposed
            if (this.disposed)
            {
                // Same disposal rule as GetIntValue, since both read through the same printer
                // handle.
                throw new System.ObjectDisposedException(this.printerName);
            }

            // No range check is made here: any read that succeeds gives a result, and only a
            // failed read reaches the default.
            try
            {
                // Get registry value
                int value = (int)PrinterDataHelper.GetUInt32(this.printer, "\\", valueName);

                // Any nonzero stored value counts as on, so 1 and 5 both read as true.
                if (value == 0)
                {
                    // off
                    return false;
                }
                else
                {
                    // on
                    return true;
                }
            }
            catch
            {
                // Reached only when the read itself throws, because every value that is read maps
                // to true or false.
                if (returnDefaultIfBad)
                {
                    // Default value is returned
                    defaultReturned = true;
                    // Sets the shared flag that Initialize uses to report whether every value was
                    // read normally.
                    return defaultValue;
                }
                else
                {
                    // Throw exception
                    throw;
                }
            }
        }
        /// <summary>
        /// Initialize inner variable 
        /// </summary>
        /// <returns>true : "defaultReturned" processing of all functions is false.
        /// etc : Meaningless because it is not normal.</returns>
        public bool Initialize()
        {
            // One flag is passed by ref to all ten reads; if any read falls back to its default,
            // it stays true.
            bool defaultReturned = false;

            // Init OpenPortTimeout
            this.openPortTimeout = this.GetIntValue(
                Settings.OPEN_PORT_TIMEOUT, true,
                MIN_OPEN_PORT_TIMEOUT, MAX_OPEN_PORT_TIMEOUT,
                Settings.OPEN_PORT_TIMEOUT_DEFAULT, ref defaultReturned);

            // Init IOTimeout
            this.ioTimeout = this.GetIntValue(
                Settings.IO_TIMEOUT, true,
                MIN_IO_TIMEOUT, MAX_IO_TIMEOUT,
                Settings.IO_TIMEOUT_DEFAULT, ref defaultReturned);

            // Init JobProgressTimeout
            this.jobProgressTimeout = this.GetIntValue(
                Settings.JOB_PROGRESS_TIMEOUT, true,
                MIN_JOB_PROGRESS_TIMEOUT, MAX_JOB_PROGRESS_TIMEOUT,
                Settings.JOB_PROGRESS_TIMEOUT_DEFAULT, ref defaultReturned);

            // Init BackgroundStatusInterval
            this.backGroundStatusInterval = this.GetIntValue(
                Settings.BACKGROUND_STATUS_INTERVAL, true,
                MIN_BACKGROUND_STATUS_INTERVAL, MAX_BACKGROUND_STATUS_INTERVAL,
                Settings.BACKGROUND_STATUS_INTERVAL_DEFAULT, ref defaultReturned);

            // Init RelinkPort
            this.relinkPort = this.GetBoolValue(
                Settings.RELINK_PORT, true,
                Settings.RELINK_PORT_DEFAULT, ref defaultReturned);

            // Init ClearCommandParserBeforeJob
            this.clearCommandParserBeforeJob = this.GetBoolValue(
                Settings.CLEAR_COMMAND_PARSER_BEFORE_JOB, true,
                Settings.CLEAR_CMD_PARSER_BEFORE_JOB_DEFAULT, ref defaultReturned);

            // Init ClearPrintBufferBeforeJob
            this.clearPrintBufferBeforeJob = this.GetBoolValue(
                Settings.CLEAR_PRINT_BUFFER_BEFORE_JOB, true,
                Settings.CLEAR_PRINT_BUFFER_BEFORE_JOB_DEFAULT, ref defaultReturned);

            // Init DoCheckedBlockPrinting
            this.doCheckedBlockPrinting = this.GetBoolValue(
                Settings.DO_CHECKED_BLOCK_PRINTING, true,
                Settings.DO_CHECKED_BLOCK_PRINTING_DEFAULT, ref defaultReturned);

            // Init AutoRestartFailedJobs
            this.autoRestartFailedJobs = this.GetBoolValue(
                Settings.AUTO_RESTART_FAILED_JOBS, true,
                Settings.AUTO_RESTART_FAILED_JOBS_DEFAULT, ref defaultReturned);

            // Init ResetDeviceOnJobFailure
            this.resetDeviceOnJobFailure = this.GetBoolValue(
                Settings.RESET_DEVICE_ON_JOB_FAILURE, true,
                Settings.RESET_DEVICE_ON_JOB_FAILURE_DEFAULT, ref defaultReturned);

            // True only when all ten values were read and the integer ones were within their
            // ranges. Every field is assigned either way, so a false result still leaves usable
            // defaults.
            return !defaultReturned;
        }
        /// <summary>
        /// Get and set the value of "OpenPortTimeout" (status check of download for SJ-G model) 
        /// </summary>
        //************************************************************
        //             Not used from main processing currently
        //************************************************************
        public int OpenPortTimeout
        {
            // The getter reads the printer data each time instead of returning the cached field,
            // so it shows changes made outside this instance.
            get
            {
                // Check disposed
                if (this.disposed)
                {
                    // Dispose sets the printer handle to zero, so the check must come before any
                    // use of the handle.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // Negative values written through the setter come back negative here, because the
                // value goes int to uint and back to int.
                return (int)PrinterDataHelper.GetUInt32(this.printer, "\\", Settings.OPEN_PORT_TIMEOUT);
            }
            // The setter does no range check, so values outside
            // MIN_OPEN_PORT_TIMEOUT..MAX_OPEN_PORT_TIMEOUT are written as given.
            set
            {
                // Check disposed
                if (this.disposed) 
                {
                    // The check comes before the cached field is assigned, so a disposed instance
                    // keeps its old cache.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // The cache is updated before the write. If SetUInt32 throws, the field holds a
                // value that was never stored.
                this.openPortTimeout = value;

                // Set value to registry
                PrinterDataHelper.SetUInt32(this.printer, "\\", Settings.OPEN_PORT_TIMEOUT, (uint)value);
            }
        }

        /// <summary>
        /// Get and set the value of "IOTimeout" (status check on print data transferring) 
        /// </summary>
        public int IOTimeout
        {
            get
            {
                // Check disposed
                if (this.disposed)
                {
                    // The disposal check keeps the closed handle from being passed to
                    // PrinterDataHelper.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // This is a direct read with no fallback. A missing value surfaces as an exception
                // from PrinterDataHelper, and callers catch it.
                return (int)PrinterDataHelper.GetUInt32(this.printer, "\\", Settings.IO_TIMEOUT);
            }
            // No range check is made, so values outside MIN_IO_TIMEOUT..MAX_IO_TIMEOUT are written
            // unchanged.
            set
            {
                // Check disposed
                if (this.disposed)
                {
                    // This check runs before the cache is changed or the handle is used.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // The cache is written first, so a failed registry write leaves it out of step
                // with the stored value.
                this.ioTimeout = value;

                // Set value to registry
                PrinterDataHelper.SetUInt32(this.printer, "\\", Settings.IO_TIMEOUT, (uint)value);
            }
        }

        /// <summary>
        /// Get and set the value of "JobProgressTimeout" (StatusLogger processing in RawPort::WriteRawData) 
        /// </summary>
        //************************************************************
        //             Not used from main processing currently
        //************************************************************
        public int JobProgressTimeout
        {
            // This getter reads stored data each time; the cached jobProgressTimeout field is not
            // returned here.
            get
            {
                // Check disposed
                if (this.disposed)
                {
                    // The disposal check protects the closed handle.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // The int-to-uint round trip keeps negative values intact when reading them back.
                return (int)PrinterDataHelper.GetUInt32(this.printer, "\\", Settings.JOB_PROGRESS_TIMEOUT);
            }
            // No range check is made against MIN_JOB_PROGRESS_TIMEOUT..MAX_JOB_PROGRESS_TIMEOUT.
            set
            {
                // Check disposed
                if (this.disposed)
                {
                    // This check runs before the cache is changed or the handle is used.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // The cache is updated before the write that could fail.
                this.jobProgressTimeout = value;

                // Set value to registry
                PrinterDataHelper.SetUInt32(this.printer, "\\", Settings.JOB_PROGRESS_TIMEOUT, (uint)value);
            }
        }

        /// <summary>
        /// Get and set the value of "BackgroundStatusInterval" (status check on downloading compulsorily) 
        /// </summary>
        public int BackgroundStatusInterval
        {
            // The MainForm buttons read this back right after setting it, to confirm the write
            // landed.
            get
            {
                // Check disposed
                if (this.disposed)
                {
                    // The disposal check protects the closed handle.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // Reading the stored value, not the cache, is what lets the caller's success check
                // see the actual written value.
                return (int)PrinterDataHelper.GetUInt32(this.printer, "\\", Settings.BACKGROUND_STATUS_INTERVAL);
            }
            // MainForm writes 0 (off) and 3 (default) through this setter. Nothing here enforces
            // MIN_BACKGROUND_STATUS_INTERVAL..MAX_BACKGROUND_STATUS_INTERVAL.
            set
            {
                // Check disposed
                if (this.disposed)
                {
                    // This check runs before the cache is changed or the handle is used.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // The cache is updated before the write. A throw from SetUInt32 propagates to the
                // caller.
                this.backGroundStatusInterval = value;

                // Set value to registry
                PrinterDataHelper.SetUInt32(this.printer, "\\", Settings.BACKGROUND_STATUS_INTERVAL, (uint)value);
            }
        }

        /// <summary>
        /// Get and set the value of "RelinkPort" (turn on/off of retry function in data link layer) 
        /// </summary>
        public bool RelinkPort
        {
            // This getter reads stored data rather than the cached field.
            get
            {
                // Check disposed
                if (this.disposed)
                {
                    // The disposal check protects the closed handle.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // Any nonzero stored value reads as true, the same rule GetBoolValue uses.
                return (PrinterDataHelper.GetUInt32(this.printer, "\\", Settings.RELINK_PORT) == 0) ? false : true;
            }
            // The setter stores only 1 or 0.
            set
            {
                // Check disposed
                if (this.disposed)
                {
                    // This check runs before the cache is changed or the handle is used.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // The cache is updated before the write.
                this.relinkPort = value;

                // Set value to registry
                PrinterDataHelper.SetUInt32(this.printer, "\\", Settings.RELINK_PORT, ((value) ? (uint)1 : (uint)0));
            }
        }

        /// <summary>
        /// Get and set the value of "ClearCommandParserBeforeJob" (turn on/off of CommandParserObserver class) 
        /// </summary>
        public bool ClearCommandParserBeforeJob
        {
            // This getter reads stored data rather than the cached field.
            get
            {
                // Check disposed
                if (this.disposed)
                {
                    // The disposal check protects the closed handle.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // Nonzero reads as true.
                return (PrinterDataHelper.GetUInt32(this.printer, "\\", Settings.CLEAR_COMMAND_PARSER_BEFORE_JOB) == 0) ? false : true;
            }
            // The setter stores only 1 or 0.
            set
            {
                // Check disposed
                if (this.disposed)
                {
                    // This check runs before the cache is changed or the handle is used.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // The cache is updated before the write.
                this.clearCommandParserBeforeJob = value;

                // Set value to registry
                PrinterDataHelper.SetUInt32(this.printer, "\\", Settings.CLEAR_COMMAND_PARSER_BEFORE_JOB, ((value) ? (uint)1 : (uint)0));
            }
        }

        /// <summary>
        /// Get and set the value of "ClearPrintBufferBeforeJob" (turn on/off of PrintBufferObserver class) 
        /// </summary>
        public bool ClearPrintBufferBeforeJob
        {
            // Unlike the getters above, this one returns the cached field. It reflects only
            // Initialize or this instance's setter, not later outside changes.
            get
            {
                // Check disposed
                if (this.disposed)
                {
                    // The check applies even though no handle is used, so a disposed instance
                    // behaves the same for every member.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // Without an earlier Initialize or set, this returns the field's initial false.
                return this.clearPrintBufferBeforeJob;
            }
            // The setter stores 1 or 0 and updates the cache that the getter returns.
            set
            {
                // Check disposed
                if (this.disposed)
                {
                    // This check runs before the cache is changed or the handle is used.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // The cache is set before the write, so the getter reports this value even if the
                // write fails.
                this.clearPrintBufferBeforeJob = value;

                // Set value to registry
                PrinterDataHelper.SetUInt32(this.printer, "\\", Settings.CLEAR_PRINT_BUFFER_BEFORE_JOB, ((value) ? (uint)1 : (uint)0));
            }
        }

        /// <summary>
        /// Get and set the value of "DoCheckedBlockPrinting" (turn on/off of status checked printing) 
        /// </summary>
        public bool DoCheckedBlockPrinting
        {
            // This getter returns the cache; stored data is not reread.
            get
            {
                // Check disposed
                if (this.disposed)
                {
                    // The disposal check keeps behavior consistent with the other members.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // Without an earlier Initialize or set, this is false, not
                // DO_CHECKED_BLOCK_PRINTING_DEFAULT.
                return this.doCheckedBlockPrinting;
            }
            // The setter stores 1 or 0.
            set
            {
                // Check disposed
                if (this.disposed)
                {
                    // This check runs before the cache is changed or the handle is used.
                    throw new System.ObjectDisposedException(this.printerName);
                }
                
                // The cache is set before the write that could fail.
                this.doCheckedBlockPrinting = value;

                // Set value to registry
                PrinterDataHelper.SetUInt32(this.printer, "\\", Settings.DO_CHECKED_BLOCK_PRINTING, ((value) ? (uint)1 : (uint)0));
            }
        }

        /// <summary>
        /// Get and set the value of "AutoRestartFailedJobs" (turn on/off of re-downnload/retry function) 
        /// </summary>
        public bool AutoRestartFailedJobs
        {
            // This getter returns the cache; stored data is not reread.
            get
            {
                // Check disposed
                if (this.disposed)
                {
                    // The disposal check keeps behavior consistent with the other members.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // Without an earlier Initialize or set, this is false, not
                // AUTO_RESTART_FAILED_JOBS_DEFAULT.
                return this.autoRestartFailedJobs;
            }
            // The setter stores 1 or 0.
            set
            {
                // Check disposed
                if (this.disposed)
                {
                    // This check runs before the cache is changed or the handle is used.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // The cache is set before the write that could fail.
                this.autoRestartFailedJobs = value;

                // Set value to registry
                PrinterDataHelper.SetUInt32(this.printer, "\\", Settings.AUTO_RESTART_FAILED_JOBS, ((value) ? (uint)1 : (uint)0));
            }
        }

        /// <summary>
        /// Get and set the value of "ResetDeviceOnJobFailure"  
        /// </summary>
        public bool ResetDeviceOnJobFailure
        {
            // This getter returns the cache; stored data is not reread.
            get
            {
                // Check disposed
                if (this.disposed)
                {
                    // The disposal check keeps behavior consistent with the other members.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // Without an earlier Initialize or set, this is false.
                return this.resetDeviceOnJobFailure;
            }
            // The setter stores 1 or 0.
            set
            {
                // Check disposed
                if (this.disposed)
                {
                    // This check runs before the cache is changed or the handle is used.
                    throw new System.ObjectDisposedException(this.printerName);
                }

                // The cache is set before the write that could fail.
                this.resetDeviceOnJobFailure = value;

                // Set value to registry
                PrinterDataHelper.SetUInt32(this.printer, "\\", Settings.RESET_DEVICE_ON_JOB_FAILURE, ((value) ? (uint)1 : (uint)0));
            }
        }
        /// <summary>
        /// Release all resource used by this instance 
        /// </summary>
        public void Dispose()
        {
            // Closes the printer handle opened in the constructor. A second call does nothing.
            this.Dispose(true);

            // Suppress finalize for performance 
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Release all resource used by this instance 
        /// </summary>
        /// <param name="disposing">true : called from Dispose</param>
        private void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls harmless.
            if (!this.disposed)
            {
                // Close printer
                if (this.printer != System.IntPtr.Zero)
                {
                    // A failed close is swallowed so that Dispose never throws.
                    try
                    {
                        // Close printer
                        PrinterDataHelper.ClosePrinter(this.printer);
                        // The handle is zeroed only after a close that did not throw.
                        this.printer = System.IntPtr.Zero;
                    }
                    catch
                    {
                        // Not to be thrown out !
                    }
                }
                
                // The instance is marked disposed even if the close failed, so later member calls
                // throw ObjectDisposedException.
                this.disposed = true;
            }
        }
    }
}
