/*
 * Checks Settings against real queues. It covers how Initialize reports the values it read and
 * falls back one value at a time, that a disposed instance throws but may be disposed again, and
 * which native error codes surface for an unknown printer and for a value that was never stored.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xunit;

namespace BackgroundStatusIntervalSettingProgram.Tests
{
    /// <summary>
    /// Settings and PrinterDataHelper on CUPS queues that each test makes.
    /// </summary>
    public class SettingsTests
    {
        // Every value but BackgroundStatusInterval, each within its range
        private static readonly string[] OthersInRange =
        {
            "OpenPortTimeout=2", "IOTimeout=100", "JobProgressTimeout=15", "RelinkPort=1",
            "ClearCommandParserBeforeJob=0", "ClearPrintBufferBeforeJob=5", "DoCheckedBlockPrinting=0",
            "AutoRestartFailedJobs=1", "ResetDeviceOnJobFailure=0",
        };

        [Theory]
        [InlineData(null, false, true, false)]   // nothing stored: all defaults
        [InlineData("0", true, false, true)]     // all stored and in range; nonzero is true
        [InlineData("101", false, false, true)]  // one out of range: that one falls back
        public void InitializeReadsTheValuesOrFallsBackToTheDefaults(string interval, bool allRead, bool doCheckedBlockPrinting, bool clearPrintBuffer)
        {
            // For null, no printer data is stored at all; otherwise all ten values are stored.
            string[] options = interval == null ? new string[0] : OthersInRange.Concat(new[] { "BackgroundStatusInterval=" + interval }).ToArray();
            using (TestPrinter printer = new TestPrinter("TestJ2", true, options))
            using (Settings settings = new Settings(printer.Name))
            {
                // True only when every value was both present and in range.
                Assert.Equal(allRead, settings.Initialize());
                Assert.Equal(doCheckedBlockPrinting, settings.DoCheckedBlockPrinting);
                Assert.Equal(clearPrintBuffer, settings.ClearPrintBufferBeforeJob);
            }
        }

        [Fact]
        public void DisposedSettingsThrow()
        {
            using (TestPrinter printer = new TestPrinter("TestJ2", true, "BackgroundStatusInterval=3"))
            {
                Settings settings = new Settings(printer.Name);
                settings.Dispose();
                // A second Dispose must not throw.
                settings.Dispose();
                // The lambda returns the property, so the getter itself runs and must throw.
                Assert.Throws<ObjectDisposedException>(() => settings.BackgroundStatusInterval);
                Assert.Throws<ObjectDisposedException>(() => settings.Initialize());
            }
        }

        [Fact]
        public void UnknownPrinterAndMissingValueThrow()
        {
            // The constructor already opens the printer, so an unknown name fails there.
            Assert.Equal(1801, Assert.Throws<Win32Exception>(() => new Settings("TestNoSuchPrinter")).NativeErrorCode);
            using (TestPrinter printer = new TestPrinter("TestJ2", true))
            using (Settings settings = new Settings(printer.Name))
            {
                // Opening works without data, and only reading a value that was never stored
                // fails, with its own native code.
                Assert.Equal(2, Assert.Throws<Win32Exception>(() => settings.BackgroundStatusInterval).NativeErrorCode);
            }
        }
    }
}
