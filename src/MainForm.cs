using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System;
using System.Drawing.Printing;

namespace BackgroundStatusIntervalSettingProgram
{
	/// <summary>
	/// Main form to set "BackgroundStatusInterval" of a printer.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox comboBox_PrinterNames;
		private System.Windows.Forms.NumericUpDown numericUpDown_Timeout;
		private System.Windows.Forms.Button button_Invalid;
		private System.Windows.Forms.Button button_SetDefault;
		private System.Windows.Forms.Button button_Reload;
		private System.Windows.Forms.Label label_Timeout;
		private System.Windows.Forms.Label label_Printer;
		private System.Windows.Forms.GroupBox groupBox_Timeout;
		private System.Windows.Forms.Label label_CurrentTimeout;
		private System.Windows.Forms.Label label1;

        /// <summary>
        /// API  OpenPrinter 
        /// </summary>
        /// <param name="pPrinterName">printer name</param>
        /// <param name="hPrinter">handle to the printer</param>
        /// <param name="pDefault">Default parameter (not used here)</param>
        /// <returns>If function succeeds, the return is true</returns>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool OpenPrinter(string pPrinterName, out System.IntPtr hPrinter, System.IntPtr pDefault);

        /// <summary>
        /// API  ClosePrinter 
        /// </summary>
        /// <param name="hPrinter">handle to the printer</param>
        /// <returns>If function succeeds, the return is true</returns>
        [DllImport("winspool.drv", EntryPoint = "ClosePrinter", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool ClosePrinter(System.IntPtr hPrinter);

        /// <summary>
        /// API  GetPrinter 
        /// </summary>
        /// <param name="hPrinter">handle to the printer</param>
        /// <param name="dwLevel">Information level (2 is used here)</param>
        /// <param name="pPrinter">Infomation</param>
        /// <param name="cbBuf">Size of information</param>
        /// <param name="pcbNeeded">Byte number that is required</param>
        /// <returns>If function succeeds, the return is true</returns>
        [DllImport("winspool.drv", EntryPoint = "GetPrinterW", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetPrinter(
            System.IntPtr hPrinter,
            int dwLevel,
            System.IntPtr pPrinter,
            int cbBuf,
            out int pcbNeeded);

        /// <summary>
        /// Release the resources used by the form 
        /// </summary>
        /// <param name="disposing">true to release managed resources as well</param>
        protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        /// <summary>
        ///  Initialize various components
        /// </summary>
        private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.comboBox_PrinterNames = new System.Windows.Forms.ComboBox();
            this.numericUpDown_Timeout = new System.Windows.Forms.NumericUpDown();
            this.button_Invalid = new System.Windows.Forms.Button();
            this.button_SetDefault = new System.Windows.Forms.Button();
            this.button_Reload = new System.Windows.Forms.Button();
            this.label_Timeout = new System.Windows.Forms.Label();
            this.label_Printer = new System.Windows.Forms.Label();
            this.groupBox_Timeout = new System.Windows.Forms.GroupBox();
            this.label_CurrentTimeout = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Timeout)).BeginInit();
            this.groupBox_Timeout.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBox_PrinterNames
            // 
            this.comboBox_PrinterNames.FormattingEnabled = true;
            this.comboBox_PrinterNames.Location = new System.Drawing.Point(63, 12);
            this.comboBox_PrinterNames.Name = "comboBox_PrinterNames";
            this.comboBox_PrinterNames.Size = new System.Drawing.Size(288, 20);
            this.comboBox_PrinterNames.TabIndex = 0;
            this.comboBox_PrinterNames.SelectedIndexChanged += new System.EventHandler(this.comboBox_PrinterNames_SelectedIndexChanged);
            // 
            // numericUpDown_Timeout
            // 
            this.numericUpDown_Timeout.Location = new System.Drawing.Point(92, 50);
            this.numericUpDown_Timeout.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.numericUpDown_Timeout.Name = "numericUpDown_Timeout";
            this.numericUpDown_Timeout.Size = new System.Drawing.Size(92, 19);
            this.numericUpDown_Timeout.TabIndex = 1;
            this.numericUpDown_Timeout.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown_Timeout.Visible = false;
            // 
            // button_Invalid
            // 
            this.button_Invalid.Location = new System.Drawing.Point(190, 18);
            this.button_Invalid.Name = "button_Invalid";
            this.button_Invalid.Size = new System.Drawing.Size(148, 23);
            this.button_Invalid.TabIndex = 2;
            this.button_Invalid.Text = "Invalid (0)";
            this.button_Invalid.UseVisualStyleBackColor = true;
            this.button_Invalid.Click += new System.EventHandler(this.button_Invalid_Click);
            // 
            // button_SetDefault
            // 
            this.button_SetDefault.Location = new System.Drawing.Point(190, 47);
            this.button_SetDefault.Name = "button_SetDefault";
            this.button_SetDefault.Size = new System.Drawing.Size(148, 23);
            this.button_SetDefault.TabIndex = 3;
            this.button_SetDefault.Text = "Set Default (3)";
            this.button_SetDefault.UseVisualStyleBackColor = true;
            this.button_SetDefault.Click += new System.EventHandler(this.button_SetDefault_Click);
            // 
            // button_Reload
            // 
            this.button_Reload.Location = new System.Drawing.Point(276, 38);
            this.button_Reload.Name = "button_Reload";
            this.button_Reload.Size = new System.Drawing.Size(75, 23);
            this.button_Reload.TabIndex = 4;
            this.button_Reload.Text = "Reload";
            this.button_Reload.UseVisualStyleBackColor = true;
            this.button_Reload.Click += new System.EventHandler(this.button_Reload_Click);
            // 
            // label_Timeout
            // 
            this.label_Timeout.AutoSize = true;
            this.label_Timeout.Location = new System.Drawing.Point(21, 52);
            this.label_Timeout.Name = "label_Timeout";
            this.label_Timeout.Size = new System.Drawing.Size(63, 12);
            this.label_Timeout.TabIndex = 5;
            this.label_Timeout.Text = "After [sec]:";
            this.label_Timeout.Visible = false;
            // 
            // label_Printer
            // 
            this.label_Printer.AutoSize = true;
            this.label_Printer.Location = new System.Drawing.Point(12, 17);
            this.label_Printer.Name = "label_Printer";
            this.label_Printer.Size = new System.Drawing.Size(45, 12);
            this.label_Printer.TabIndex = 6;
            this.label_Printer.Text = "Printer :";
            // 
            // groupBox_Timeout
            // 
            this.groupBox_Timeout.Controls.Add(this.label_CurrentTimeout);
            this.groupBox_Timeout.Controls.Add(this.label1);
            this.groupBox_Timeout.Controls.Add(this.numericUpDown_Timeout);
            this.groupBox_Timeout.Controls.Add(this.label_Timeout);
            this.groupBox_Timeout.Controls.Add(this.button_Invalid);
            this.groupBox_Timeout.Controls.Add(this.button_SetDefault);
            this.groupBox_Timeout.Location = new System.Drawing.Point(13, 60);
            this.groupBox_Timeout.Name = "groupBox_Timeout";
            this.groupBox_Timeout.Size = new System.Drawing.Size(346, 79);
            this.groupBox_Timeout.TabIndex = 7;
            this.groupBox_Timeout.TabStop = false;
            this.groupBox_Timeout.Text = "BackgroundStatusInterval";
            // 
            // label_CurrentTimeout
            // 
            this.label_CurrentTimeout.Location = new System.Drawing.Point(90, 18);
            this.label_CurrentTimeout.Name = "label_CurrentTimeout";
            this.label_CurrentTimeout.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label_CurrentTimeout.Size = new System.Drawing.Size(94, 23);
            this.label_CurrentTimeout.TabIndex = 7;
            this.label_CurrentTimeout.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label_CurrentTimeout.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 12);
            this.label1.TabIndex = 6;
            this.label1.Text = "Current [sec]:";
            this.label1.Visible = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(371, 150);
            this.Controls.Add(this.groupBox_Timeout);
            this.Controls.Add(this.label_Printer);
            this.Controls.Add(this.button_Reload);
            this.Controls.Add(this.comboBox_PrinterNames);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.Text = "Background Status Interval Setting Tool";
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Timeout)).EndInit();
            this.groupBox_Timeout.ResumeLayout(false);
            this.groupBox_Timeout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        

        // Recommended value of "BackgroundStatusInterval"
        private const int recommendBackgroundStatusInterval = 0; 
        
        // Upper limit : "BackgroundStatusInterval" (for input)
        private const int MAX_BACKGROUND_STATUS_INTERVAL = 15;
        
        // Lower limit : "BackgroundStatusInterval" 
        private const int MIN_BACKGROUND_STATUS_INTERVAL = 0;
        
        // value of "BackgroundStatusInterval" (turn off)
        private const int INVALID = 0;
        
        // Value of "BackgroundStatusInterval" (default)
        private const int SETDEFAULT = 3; 
        
        // Default value of "BackgroundStatusInterval"  
        private int defaultBackgroundStatusInterval = SETDEFAULT;

        /// <summary>
        /// Get value of registry key 
        /// </summary>
        /// <returns>The value of the registry key</returns>
        private int? getDefaultBackgroundStatusIntervalValue()
        {
            // Stays null when the key is missing, when its value is absent, or when it is not an
            // int, because the cast then throws inside the try.
            int? ret = null;

            // This is the parent key of all printers, not the key of one printer, so the value
            // read here is not tied to any listed printer.
            String path = "SYSTEM\\CurrentControlSet\\Control\\Print\\Printers\\";
            String key = "BackgroundStatusInterval";

            // OpenSubKey opens the key for reading only, so a user's rights suffice, and gives null
            // when the key is missing. Any failure simply yields null.
            try
            {
                /* Get registry key */
                using (Microsoft.Win32.RegistryKey subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path))
                {
                    /* Register the registry key value to return object */
                    ret = (int)subkey.GetValue(key);

                    // The key is closed when this block is left, also when the cast throws.
                }
            }
            catch 
            { 
                /* Ignore exception */
            }
            /* Return value */
            return ret;
        }
        /// <summary>
        /// structure of printer information  PRINTER_INFO_2
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct PRINTER_INFO_2
        {
            /// <summary>
            /// The field order and types must match the native PRINTER_INFO_2 exactly, since
            /// PtrToStructure maps them by position.
            /// </summary>
            public String pServerName;
            public String pPrinterName;
            public String pShareName;
            public String pPortName;
            public String pDriverName;
            public String pComment;
            public String pLocation;
            public System.IntPtr pDevMode;
            public String pSepFile;
            public String pPrintProcessor;
            public String pDatatype;
            public String pParameters;
            public System.IntPtr pSecurityDescriptor;
            public uint Attributes;
            public uint Priority;
            public uint DefaultPriority;
            public uint StartTime;
            public uint UntilTime;
            public uint Status;
            public uint cJobs;
            public uint AveragePPM;

        }
        /// <summary>
        /// Get printer information 
        /// </summary>
        /// <param name="printerName">printer name</param>
        /// <returns>Printer information</returns>
        public static PRINTER_INFO_2 GetPrinterInfo(string printerName)
        {
            // GetPrinterInfo opens the printer, fetches level 2 info in two calls (size, then
            // data), and always releases both the handle and the buffer.
            IntPtr hPrinter;
            
            if (!OpenPrinter(printerName, out hPrinter, System.IntPtr.Zero))
            {
                // Thrown before the try block, so no handle is left to close.
                // ComboBox_SetPrinterNames catches Win32Exception for a stopped spooler.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            IntPtr pPrinterInfo2 = IntPtr.Zero;
            
            try
            {
                int cbBuf = 0;
                // The first call passes no buffer only to learn the required size; its false
                // return is expected and ignored.
                GetPrinter(hPrinter, 2, System.IntPtr.Zero, 0, out cbBuf);
                
                // If no size came back, the data call would have nothing to fill, so this stops
                // here.
                if (cbBuf <= 0)
                {
                    throw new System.Exception("Failure : internal error");
                }

                pPrinterInfo2 = Marshal.AllocHGlobal(cbBuf);

                int pcbNeeded;
                if (!GetPrinter(hPrinter, 2, pPrinterInfo2, cbBuf, out pcbNeeded))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // The strings are copied into managed memory here, so freeing the buffer in
                // finally does not invalidate the returned struct.
                PRINTER_INFO_2 ret = (PRINTER_INFO_2)Marshal.PtrToStructure(pPrinterInfo2, typeof(PRINTER_INFO_2));

                return ret;
            }
            finally
            {
                ClosePrinter(hPrinter);
                // FreeHGlobal on IntPtr.Zero is a no-op, so this is fine on paths that throw
                // before allocation.
                Marshal.FreeHGlobal(pPrinterInfo2);
            }
        }

        /// <summary>
        ///  Constructor
        /// </summary>
        public MainForm()
		{
			InitializeComponent();
			
			// Assembly acquisition
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

			// Version of assembly acquisition
			Version ver = assembly.GetName().Version;
			this.Text = this.Text + " " + ver.ToString();

			// Get the default value from registry
			// The built-in 3 is kept when the registry gives no int. This value is what
			// ReadBackgroundStatusIntervalKey falls back to.
			defaultBackgroundStatusInterval = getDefaultBackgroundStatusIntervalValue() ?? defaultBackgroundStatusInterval;
		}

		/// <summary>
		/// Whether it is a printer name of the printer that can correspond 
		/// </summary>
		/// <param name="printerName">Printer name</param>
		/// <returns>true : The printer name is for the printer that can correspond
		///          false : The printer name is for the printer that cannot correspond</returns>
		private bool IsStarPrinter(string printerName)
        {
            // Any failure while opening or querying a printer means it is treated as unsupported.
            try
            {
                /* Get detail information of specified printer */
                PRINTER_INFO_2 info = GetPrinterInfo(printerName);
                
                /* Get printer driver name */
                string driverName = info.pDriverName;

                /* The printer driver name (top 3 letter) is "J2-" */
                if (driverName.StartsWith("J2-"))
                {
                    /* And it is a printer which can be changeable */
                    return true;
                }

                /* And it is a printer which cannot be changeable */
                return false;
            }
            catch
            {
                // A printer whose info cannot be read is left out of the list rather than stopping
                // enumeration.
                return false;
            }
        }
 
		/// <summary>
		/// Processing to display in printer name form
		/// </summary>
		private void ComboBox_SetPrinterNames()
		{
			// Only a Win32Exception is caught here; any other exception from enumeration
			// propagates to the caller.
			try
			{
				/* Add printer name of all real printer driver to the combo box */
				foreach(string printerName in PrinterSettings.InstalledPrinters)
				{
                    /* If this printer is compatible */
                    if (this.IsStarPrinter(printerName))
                    {
                        /* Add into the combo box */
                        this.comboBox_PrinterNames.Items.Add(printerName);
                    }
				}
			}
			catch(Win32Exception)
			{
				// If spooler service is stopped 
				MessageBox.Show("Spooler system is not working now.");
			}
			// Whether one is exists at least
			if(comboBox_PrinterNames.Items.Count == 0)
			{
				// If it does not exist
				button_Invalid.Enabled = false;
				// With no supported printer, both write buttons are disabled, since they would act
				// on an empty name.
				button_SetDefault.Enabled = false;
			}
			else
			{
				// If it exists
				button_Invalid.Enabled = true;
				// Setting SelectedIndex raises SelectedIndexChanged, which loads the first
				// printer's value.
				button_SetDefault.Enabled = true;
				// Display the printer name of the upper of combo box
				comboBox_PrinterNames.SelectedIndex = 0;
			}
        }
        /// <summary>
        /// Processing to acquire the set up value of registry 
        /// </summary>
        /// <param name="printerName">printer name</param>
        /// <returns>Set up value of registry </returns>
        private int ReadBackgroundStatusIntervalKey(string printerName)
		{
			// If the read fails, the displayed value falls back to the registry-derived default.
			int retValue = defaultBackgroundStatusInterval;

			// Create the Settings class instance. Provide the printer name.
			try
			{
				// This instance is never disposed, so its printer handle stays open after each
				// read.
				Settings p = new Settings(printerName);
				// This reads BackgroundStatusInterval, the setting that the buttons change.
				retValue = p.BackgroundStatusInterval;
			}
			catch
			{
			}
			return retValue;
		}
        /// <summary>
        /// Processing when the form is shown 
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event data</param>
        private void MainForm_Shown(object sender, System.EventArgs e)
		{
			// This must run before the read below, because Items[0] exists only after the list is
			// filled.
			ComboBox_SetPrinterNames();
	
			// Get a current setting value of registry
			try
			{
				// With an empty list, Items[0] throws, and the catch leaves the label unchanged.
				// label_CurrentTimeout and the numeric control are created with Visible = false.
				label_CurrentTimeout.Text = ReadBackgroundStatusIntervalKey((String)comboBox_PrinterNames.Items[0]).ToString();

				// Put 0 to the numeric up-down controller 
				numericUpDown_Timeout.Value = 0;
				
			}
			catch
			{
			}
        }
        /// <summary>
        /// Reload button event Initialize
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event data</param>
        private void button_Reload_Click(object sender, System.EventArgs e)
		{
			// Items are cleared first, so re-filling does not duplicate entries.
			comboBox_PrinterNames.Items.Clear();
			// This refills the list, selects index 0 again and re-enables or disables the buttons.
			ComboBox_SetPrinterNames();
			
			// Get a current setting value of registry
			try
			{
				// Same read as in MainForm_Shown, and it throws on an empty list in the same way.
				// This shows the first printer's BackgroundStatusInterval again.
				label_CurrentTimeout.Text = ReadBackgroundStatusIntervalKey((String)comboBox_PrinterNames.Items[0]).ToString();

				// Put 0 to the numeric up-down controller 
				numericUpDown_Timeout.Value = 0;
				
			}
			catch
			{
			}
        }

        /// <summary>
        /// Selection processing of the printer name
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event data</param>
        private void comboBox_PrinterNames_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Get a printer name of the present selection state
			string printerName = ((ComboBox)sender).Text;
			
			// Get a current setting value of registry
			try
			{
				// The text of the selected item is the printer name, because the items are added
				// as names.
				// The label is updated only when no exception occurs.
				label_CurrentTimeout.Text = ReadBackgroundStatusIntervalKey(printerName).ToString();

				// Put 0 to the numeric up-down controller 
				numericUpDown_Timeout.Value = 0;
			}
			catch
			{
			}
        }
        /// <summary>
        /// Default button event Initialize
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event data</param>
        private void button_SetDefault_Click(object sender, System.EventArgs e)
		{
			// Set value to SETDEFAULT value of registry
			Settings s = new Settings(comboBox_PrinterNames.Text);
			// The Settings constructor or this write can throw, and nothing in this handler
			// catches it.
			s.BackgroundStatusInterval = SETDEFAULT;

			// To display it on the screen 
			int setIntervalValue = s.BackgroundStatusInterval;
			// The displayed value is the read-back, so it shows what is actually stored.
			label_CurrentTimeout.Text = setIntervalValue.ToString();

			// Success check 
			if(setIntervalValue == SETDEFAULT)
			{
                // Success means the read-back equals the value written, SETDEFAULT (3).
                MessageBox.Show("Success");
			}
			else
			{
                // This is reported when the read-back differs from the value written.
                MessageBox.Show("Failure");
			}
        }
        /// <summary>
        /// Invalid button event Initialize
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event data</param>
        private void button_Invalid_Click(object sender, EventArgs e)
        {
            // Set INVALID value to registry
            Settings s = new Settings(comboBox_PrinterNames.Text);
            // The Settings instance is not disposed, so the handle stays open. Exceptions here are
            // not caught.
            s.BackgroundStatusInterval = INVALID;

            // To display it on the screen 
            int setIntervalValue = s.BackgroundStatusInterval;
            // The read-back shows the stored value.
            label_CurrentTimeout.Text = setIntervalValue.ToString();

            // Success check 
            if (setIntervalValue == (int)numericUpDown_Timeout.Value)
            {
                // The comparison is against the numeric control, which the load handlers set to 0,
                // matching INVALID.
                MessageBox.Show("Success");
            }
            else
            {
                // This is reported when the read-back differs from the control's value.
                MessageBox.Show("Failure");
            }
        }
	}
}
