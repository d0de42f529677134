/*
 * Runs MainForm end to end against CUPS queues that each test makes with TestPrinter before it
 * shows the form, because showing is what fills the list. The tests reach the form's private
 * controls by reflection to check the list, the shown value and the buttons. Click lets a button's
 * modal message box be read and closed, so that PerformClick can return. The button test changes
 * the registry default and restores the earlier value in finally, so later tests see the machine
 * as it was.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace BackgroundStatusIntervalSettingProgram.Tests
{
    /// <summary>
    /// The form as the program runs it, under Xvfb, on CUPS queues that each test makes.
    /// </summary>
    public class MainFormTests
    {
        // Creates the form as Program does and shows it, which fills the printer list.
        private static MainForm Show()
        {
            MainForm form = new MainForm();
            form.Show();
            // Lets queued window messages run before the test inspects the form.
            Application.DoEvents();
            return form;
        }

        private static T Field<T>(MainForm form, string name)
        {
            // GetField returns null for an unknown name, so a renamed control fails here with a
            // NullReferenceException rather than a clear message.
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        // Clicks a button, closes the message box that it opens and returns the box's text.
        private static string Click(MainForm form, string button)
        {
            string message = null;
            // A Forms timer ticks through the message loop, which the modal box keeps running
            // while PerformClick blocks, so the handler can reach the box every 100 ms.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Any open form other than the main one is taken as the box.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                    if (box != null)
                    {
                        // Stopped before closing so that a later tick cannot read another form.
                        timer.Stop();
                        // Mono's message box keeps its text in this field.
                        message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                        box.Close();
                    }
                };
                timer.Start();
                Field<Button>(form, button).PerformClick();
            }
            // Stays null if no second form appeared before the click returned.
            return message;
        }

        // Sets the registry's default BackgroundStatusInterval that the form reads, or removes it
        // for null, and returns the one before. The key is closed at once, as the form's own is.
        private static object SetRegistryDefault(object value)
        {
            // CreateSubKey opens the key or creates it, and it needs write access to the local
            // machine hive.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Print\Printers\"))
            {
                object before = key.GetValue("BackgroundStatusInterval");
                if (value == null)
                {
                    // Passing false means an absent value is no error.
                    key.DeleteValue("BackgroundStatusInterval", false);
                }
                else
                {
                    key.SetValue("BackgroundStatusInterval", value);
                }
                // Null when the value was absent, so handing it back later deletes the value again
                // and restores that state.
                return before;
            }
        }

        [Fact]
        public void StartShowsTheTitleWithTheVersionAndTheIcon()
        {
            using (MainForm form = Show())
            {
                Assert.Equal("Background Status Interval Setting Tool 1.0.0.0", form.Text);
                Assert.Equal(16, form.Icon.Width);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ListHoldsOnlyJ2PrintersAndTheButtonsFollowIt(bool withJ2Printer)
        {
            // The raw queue is always there, so the list's filtering is checked in both cases; a
            // null resource in using is simply skipped.
            using (new TestPrinter("TestRaw", false))
            using (withJ2Printer ? new TestPrinter("TestJ2", true) : null)
            using (MainForm form = Show())
            {
                ComboBox list = Field<ComboBox>(form, "comboBox_PrinterNames");
                Assert.Equal(withJ2Printer ? new object[] { "TestJ2" } : new object[0], list.Items.Cast<object>());
                // With no printer listed there is no selection, and both buttons must then be
                // disabled.
                Assert.Equal(withJ2Printer ? 0 : -1, list.SelectedIndex);
                Assert.Equal(withJ2Printer, Field<Button>(form, "button_Invalid").Enabled);
                Assert.Equal(withJ2Printer, Field<Button>(form, "button_SetDefault").Enabled);
            }
        }

        [Fact]
        public void SelectionShowsThePrintersValueOrTheDefault()
        {
            using (new TestPrinter("TestJ2a", true))
            using (new TestPrinter("TestJ2b", true, "IOTimeout=5", "BackgroundStatusInterval=0"))
            using (MainForm form = Show())
            {
                ComboBox list = Field<ComboBox>(form, "comboBox_PrinterNames");
                Label current = Field<Label>(form, "label_CurrentTimeout");
                // TestJ2b is selected first, so the second assignment is always a real change of
                // selection; TestJ2a has no data and shows 3.
                list.SelectedIndex = list.Items.IndexOf("TestJ2b");
                Assert.Equal("0", current.Text);
                list.SelectedIndex = list.Items.IndexOf("TestJ2a");
                Assert.Equal("3", current.Text);
            }
        }

        [Fact]
        public void ReloadListsThePrintersAgainOnce()
        {
            using (new TestPrinter("TestJ2a", true))
            using (MainForm form = Show())
            using (new TestPrinter("TestJ2b", true))
            {
                Field<Button>(form, "button_Reload").PerformClick();
                // The second queue exists only after Show, so only the reload can list it. Sorting
                // ignores the list's order, and comparing exactly two names catches a reload that
                // keeps the old entries.
                Assert.Equal(new[] { "TestJ2a", "TestJ2b" }, Field<ComboBox>(form, "comboBox_PrinterNames").Items.Cast<string>().OrderBy(n => n));
            }
        }

        /// <summary>
        /// Each case starts from the other button's value, so the stored result must change:
        /// Invalid gives 0 and SetDefault gives 3, even though the registry holds 5.
        /// </summary>
        [Theory]
        [InlineData("button_Invalid", "3", "0")]
        [InlineData("button_SetDefault", "0", "3")]
        public void ButtonStoresItsValueAndSaysSuccess(string button, string before, string after)
        {
            // The registry's default, which success must not depend on
            object saved = SetRegistryDefault(5);
            try
            {
                using (TestPrinter printer = new TestPrinter("TestJ2", true, "BackgroundStatusInterval=" + before))
                using (MainForm form = Show())
                {
                    Assert.Equal("Success", Click(form, button));
                    // Read back through lpoptions, so the value must have reached CUPS and not
                    // only the form.
                    Assert.Equal(after, printer.Option("BackgroundStatusInterval"));
                    Assert.Equal(after, Field<Label>(form, "label_CurrentTimeout").Text);
                }
            }
            finally
            {
                SetRegistryDefault(saved);
            }
        }
    }
}
