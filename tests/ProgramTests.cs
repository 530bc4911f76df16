/*
 * Drives the ConfigManager form, the sample client and the update daemon until each reaches the
 * licence check, and asserts on the state they reach along the way. Field reads private instance
 * fields by name through reflection. Close clears the unsaved flag before disposing a form.
 * Refusals are checked with ClientLibraryTests.AssertLicenceRefused. One test writes a recent-file
 * list under the current user's registry key named by HistoryKey, so it changes real per-user
 * state.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>The three programs, up to the licence check that ends them.</summary>
    public class ProgramTests
    {
        /// <summary>
        /// The current-user registry path where the form keeps its recent-file list.
        /// </summary>
        private const string HistoryKey = @"SOFTWARE\CymeTor\EverUpdate";

        private static T Field<T>(object target, string name)
        {
            // GetField with these flags looks at private fields of the runtime type; a private
            // field declared on a base class would not be found.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>Closes a Form1 without its save prompt.</summary>
        private static void Close(ConfigManager.Form1 form)
        {
            typeof(ConfigManager.Form1).GetField("needsToBeSaved", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, false);
            form.Dispose();
        }

        [Fact]
        public void NewGivesTheGridTheDefaultKeys()
        {
            ConfigManager.Form1 form = new ConfigManager.Form1();
            // Save with nothing loaded must not throw.
            Assert.Null(Record.Exception(() => Field<MenuItem>(form, "menuItemSave").PerformClick()));
            Field<MenuItem>(form, "menuItemNew").PerformClick();
            DataView view = (DataView)Field<DataGrid>(form, "dataGrid1").DataSource;
            // New fills the grid with 24 default keys; Find works only on a sorted view, so the
            // view is sorted on the key column.
            Assert.Equal(24, view.Count);
            Assert.Equal("http://localhost/EverUpdateWebService/EverUpdate.asmx", view[view.Find("EUService.Update")]["Value"]);
            // New marks the form as unsaved.
            Assert.True(Field<bool>(form, "needsToBeSaved"));

            // Saving real content gets as far as the licence check and is refused there.
            Exception save = Record.Exception(() => Field<MenuItem>(form, "menuItemSave").PerformClick());
            ClientLibraryTests.AssertLicenceRefused(save);
            Close(form);
        }

        [Fact]
        public void DeletingARequiredKeyAsksFirst()
        {
            // On a thread of its own: the licence refusal in Form1's constructor posts a quit
            // message, and the message box's loop must meet none but this form's.
            Exception failure = null;
            // The exception is captured and asserted after Join, because an exception left inside
            // the thread would not fail the test.
            Thread thread = new Thread(() => failure = Record.Exception(() =>
            {
                ConfigManager.Form1 form = new ConfigManager.Form1();
                Field<MenuItem>(form, "menuItemNew").PerformClick();
                // Showing the form and pumping messages gives the grid a handle and layout before
                // keys are sent to it.
                form.Show();
                Application.DoEvents();
                DataGrid grid = Field<DataGrid>(form, "dataGrid1");
                DataView view = (DataView)grid.DataSource;
                // ProcessDialogKey is protected, so it is called through reflection.
                MethodInfo processDialogKey = typeof(ConfigManager.CheckDeleteDataGrid).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic);
                string asked = null;
                // A Windows Forms timer ticks on this thread's message loop, which a modal message
                // box keeps running, so the tick can find the box, record its title and answer No,
                // which closes it.
                using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    answer.Tick += (sender, e) =>
                    {
                        foreach (Form open in Application.OpenForms)
                        {
                            if (open != form && open.Modal)
                            {
                                asked = open.Text;
                                open.DialogResult = DialogResult.No;
                                break;
                            }
                        }
                    };
                    answer.Start();
                    grid.CurrentRowIndex = view.Find("EUService.Update");
                    // Delete on a required key asks with a "Required Key" box; answering No leaves
                    // the row, and the key counts as handled.
                    Assert.True((bool)processDialogKey.Invoke(grid, new object[] { Keys.Delete }));
                    Assert.Equal("Required Key", asked);

                    asked = null;
                    grid.CurrentRowIndex = view.Find("TempDir");
                    // TempDir is not required: no box appears and the call returns false.
                    Assert.False((bool)processDialogKey.Invoke(grid, new object[] { Keys.Delete }));
                    Assert.Null(asked);
                }

                // Other dialog keys go to the grid itself, and so does a Delete on the row for
                // adding one, which has no key yet.
                grid.CurrentCell = new DataGridCell(0, 0);
                // Tab moves from column 0 to column 1 and reports the key as handled.
                Assert.True((bool)processDialogKey.Invoke(grid, new object[] { Keys.Tab }));
                Assert.Equal(1, grid.CurrentCell.ColumnNumber);
                // view.Count is one past the last stored row, the empty row for adding; the result
                // of the Delete is not checked, only that it does not throw.
                grid.CurrentRowIndex = view.Count;
                processDialogKey.Invoke(grid, new object[] { Keys.Delete });
                Close(form);
            }));
            // Windows Forms dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            Assert.Null(failure);
        }

        [Fact]
        public void ARecentFileMovesToTheTopAndItsLoadEndsAtTheLicence()
        {
            // Two empty files are created; the third history entry, gone.exl, is never created.
            string a = @"test-files\a.exl", b = @"test-files\b.exl";
            Directory.CreateDirectory("test-files");
            File.WriteAllText(a, "");
            File.WriteAllText(b, "");
            // A string array is stored as a multi-string value.
            Registry.CurrentUser.CreateSubKey(HistoryKey).SetValue("FileHistory", new[] { a, b, @"test-files\gone.exl" });

            ConfigManager.Form1 form = new ConfigManager.Form1();
            MenuItem file = Field<MenuItem>(form, "menuItemFile");
            // History entries start at menu index 6, so the second entry, b, sits at 7.
            Assert.Equal(b, file.MenuItems[7].Text);
            file.MenuItems[7].PerformClick();

            // Opening b moves it to the front; the missing gone.exl is kept, not pruned.
            Assert.Equal(new[] { b, a, @"test-files\gone.exl" }, (string[])Registry.CurrentUser.OpenSubKey(HistoryKey).GetValue("FileHistory"));
            Assert.Equal(b, file.MenuItems[6].Text);
            string message = Field<Label>(form, "lblMsg").Text;
            // The load fails in the client Config type initializer, and the failure appears in the
            // message label while filename stays empty.
            Assert.StartsWith("Error opening file: The type initializer for 'CymeTor.EverUpdate.Client.Config' threw an exception", message);
            Assert.Equal("", Field<string>(form, "filename"));
            // After the reorder index 8 is gone.exl; clicking the missing file also leaves
            // filename empty.
            file.MenuItems[8].PerformClick();
            Assert.Equal("", Field<string>(form, "filename"));
            Close(form);
        }

        [Fact]
        public void SampleClientAndDaemonEndAtTheLicence()
        {
            // config.exl must be present in the test output directory.
            Assert.True(File.Exists("config.exl"));
            // Its constructor runs on an object whose finalizer is suppressed: the finalizer's
            // Dispose would save a settings space that was never loaded.
            object client = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(CymeTor.EverUpdate.SampleClient));
            GC.SuppressFinalize(client);
            // ConstructorInfo.Invoke with a target runs the constructor on the existing
            // uninitialized object.
            ClientLibraryTests.AssertLicenceRefused(Record.Exception(() => typeof(CymeTor.EverUpdate.SampleClient).GetConstructor(Type.EmptyTypes).Invoke(client, null)));
            // The daemon's context is refused at construction as well.
            ClientLibraryTests.AssertLicenceRefused(Record.Exception(() => new SampleUpdateDaemon.UpdateDaemonApplicationContext()));
        }
    }
}
