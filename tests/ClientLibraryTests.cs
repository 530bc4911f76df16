/*
 * Tests the update client library: the licence check, the handler that passes a fetched manifest
 * list to an updater, the file, registry, run and locked-file installers, manifest storage and
 * ordering, and the progress and prompt forms. FetchStub and ApplyStub replace the manifest and
 * update processors, so each test can drive the handler and the forms with chosen result codes,
 * exceptions and events. The registry tests write under a test key in HKCU, and the pending-rename
 * test writes under HKLM; each reads its values back through the registry API. The run test starts
 * a shell script made executable with chmod, so it needs a Unix-like system.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using CymeTor.EverUpdate.Client;
using CymeTor.EverUpdate.Client.Internal;
using CymeTor.EverUpdate.Client.Internal.Installers;
using CymeTor.EverUpdate.Client.WebService;
using CymeTor.EverUpdate.Client.ReferenceUI;
using Microsoft.Win32;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The client library: every job that reads a Config ends at the licence check, which stays
    /// in force; what lies behind it is tested without one.
    /// </summary>
    public class ClientLibraryTests
    {
        /// <summary>
        /// The licence failure can arrive wrapped, for example in a TypeInitializationException
        /// from Config's static setup or in a TargetInvocationException from reflection, so the
        /// wrappers are peeled off first. If Record.Exception gives null because nothing was
        /// thrown, the IsType assertion fails.
        /// </summary>
        public static void AssertLicenceRefused(Exception e)
        {
            while (e is TypeInitializationException || e is System.Reflection.TargetInvocationException)
                e = e.InnerException;
            Assert.IsType<LicenseException>(e);
        }

        [Fact]
        public void TheLicenceCheckRefusesConfigAndController()
        {
            AssertLicenceRefused(Record.Exception(() => Config.Instance));
            AssertLicenceRefused(Record.Exception(() => new Controller()));
            AssertLicenceRefused(Record.Exception(() => new Controller(null)));
            AssertLicenceRefused(Record.Exception(() => ClientUtils.GetConfig("config.exl")));
        }

        [Fact]
        public void AFileInstallEndsAtTheLicence()
        {
            ManifestItem item = new ManifestItem();
            item.FileName = "a.txt";
            item.TargetPath = ".\\";
            FileInstaller installer = new FileInstaller(item, null);
            // Installer.Context is otherwise unset, so the test gives the installer a context with
            // no log file and no arguments before Install runs.
            installer.Context = new InstallContext(null, new string[0]);
            AssertLicenceRefused(Record.Exception(() => installer.Install(new Hashtable())));
        }

        private class FetchStub : IManifestProcessor
        {
            public ResultCodes.Code Code;
            public Manifest[] List;
            public Exception Error;
            public event ManifestEventHandler ManifestEvntHndlr;

            /// <summary>
            /// The result code is assigned before any throw, so the handler sees the chosen code
            /// even in the error case.
            /// </summary>
            public Manifest[] FetchManifestList(out ResultCodes.Code rtnCode)
            {
                rtnCode = Code;
                if (Error != null)
                    throw Error;
                return List;
            }

            public void OnManifestEvent(ManifestEventArgs e)
            {
                if (ManifestEvntHndlr != null)
                    ManifestEvntHndlr(this, e);
            }

            public void Dispose()
            {
            }
        }

        private class ApplyStub : IUpdateProcessor
        {
            public Manifest[] Applied;
            public Exception Error;
            public event UpdateEventHandler UpdateEvntHndlr;

            /// <summary>
            /// Applied stays null until a call succeeds, and the handler theory tests exactly that.
            /// </summary>
            public ResultCodes.Code DoUpdate(Manifest[] manifest)
            {
                if (Error != null)
                    throw Error;
                Applied = manifest;
                return ResultCodes.Code.Success;
            }

            public void OnUpdate(UpdateEventArgs e)
            {
                if (UpdateEvntHndlr != null)
                    UpdateEvntHndlr(this, e);
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Only Success together with a non-null list leads to DoUpdate. Failed or NoUpdatesAvail
        /// with a list does not, and neither does Success with a null list.
        /// </summary>
        [Theory]
        [InlineData(ResultCodes.Code.Failed, true, false)]
        [InlineData(ResultCodes.Code.NoUpdatesAvail, true, false)]
        [InlineData(ResultCodes.Code.Success, false, false)]
        [InlineData(ResultCodes.Code.Success, true, true)]
        public void TheHandlerAppliesOnlyASuccessfulFetch(ResultCodes.Code code, bool fetched, bool applied)
        {
            ApplyStub apply = new ApplyStub();
            new UpdateHandlerImpl().HandleProcessing(new FetchStub { Code = code, List = fetched ? new[] { new Manifest() } : null }, apply);
            Assert.Equal(applied, apply.Applied != null);
        }

        [Fact]
        public void TheHandlerWrapsAProcessorsException()
        {
            // Exceptions from the fetcher and from the updater both come out as UpdateException,
            // with the original exception kept as InnerException. A null fetcher also ends in an
            // UpdateException.
            UpdateException fetch = Assert.Throws<UpdateException>(() => new UpdateHandlerImpl().HandleProcessing(new FetchStub { Error = new IOException("down") }, new ApplyStub()));
            Assert.IsType<IOException>(fetch.InnerException);
            UpdateException apply = Assert.Throws<UpdateException>(() => new UpdateHandlerImpl().HandleProcessing(new FetchStub { Code = ResultCodes.Code.Success, List = new[] { new Manifest() } }, new ApplyStub { Error = new InvalidOperationException("disk") }));
            Assert.IsType<InvalidOperationException>(apply.InnerException);
            Assert.Throws<UpdateException>(() => new UpdateHandlerImpl().HandleProcessing(null, new ApplyStub()));
        }

        private const string Key = @"Software\EverUpdateTests";

        /// <summary>
        /// Sets the test value to before (or deletes it when before is null), installs, checks the
        /// installed value, then undoes the install and checks that before is back. GetValue gives
        /// null for a missing value, so a null before also checks that the value was removed. The
        /// last segment of RegistryTarget is the value name, and Args holds the type, a comma and
        /// then the data.
        /// </summary>
        private static void RoundTrip(string type, object before, string args, object installed)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(Key);
            key.DeleteValue("Value", false);
            if (before != null)
                key.SetValue("Value", before);
            ManifestItem item = new ManifestItem();
            item.RegistryTarget = @"HKCU\" + Key + @"\Value";
            item.Args = type + "," + args;
            RegistryInstaller installer = new RegistryInstaller(item, null);
            installer.Context = new InstallContext(null, new string[0]);

            // The same installer runs twice, each time with a fresh state table: the first pass is
            // undone by Rollback and the second by Uninstall. This checks that both undo paths
            // restore the earlier value.
            foreach (bool uninstall in new[] { false, true })
            {
                Hashtable state = new Hashtable();
                installer.Install(state);
                Assert.Equal(installed, Registry.CurrentUser.OpenSubKey(Key).GetValue("Value"));
                if (uninstall)
                    installer.Uninstall(state);
                else
                    installer.Rollback(state);
                Assert.Equal(before, Registry.CurrentUser.OpenSubKey(Key).GetValue("Value"));
            }
        }

        [Fact]
        public void RegistryInstallerAddsAValueAndUndoesIt()
        {
            RoundTrip("DWORD", null, "42", 42);
        }

        [Fact]
        public void RegistryInstallerChangesValuesAndBringsThemBack()
        {
            RoundTrip("DWORD", 7, "42", 42);
            RoundTrip("REG_SZ", "old", "new", "new");
            // Only the first comma separates the type from the data, so "new,2" is stored whole.
            RoundTrip("REG_SZ", "old,1", "new,2", "new,2");
            // A REG_MULTI_SZ value is split on newlines, and a REG_BINARY value is read as hex
            // pairs: "0AFF" gives the bytes 0x0A and 0xFF.
            RoundTrip("REG_MULTI_SZ", new[] { "a", "b" }, "x\ny", new[] { "x", "y" });
            RoundTrip("REG_BINARY", new byte[] { 1, 2 }, "0AFF", new byte[] { 0x0A, 0xFF });
        }

        [Fact]
        public void RegistryInstallerCreatesAMissingKey()
        {
            // The subkey is removed first (false means no error if it is absent), so Install has
            // to create it.
            Registry.CurrentUser.DeleteSubKeyTree(Key + @"\New", false);
            ManifestItem item = new ManifestItem { RegistryTarget = @"HKCU\" + Key + @"\New\Value", Args = "REG_SZ,set" };
            RegistryInstaller installer = new RegistryInstaller(item, null);
            installer.Context = new InstallContext(null, new string[0]);
            installer.Install(new Hashtable());
            Assert.Equal("set", Registry.CurrentUser.OpenSubKey(Key + @"\New").GetValue("Value"));
        }

        [Fact]
        public void ARunItemStartsItsProgramInTheApplicationFolder()
        {
            string dir = Path.Combine(System.Windows.Forms.Application.StartupPath, "run-test"), ran = Path.Combine(dir, "ran.txt");
            Directory.CreateDirectory(dir);
            File.Delete(ran);
            // The script writes its arguments into ran.txt in its own folder, which gives proof
            // that it ran and shows what it was given.
            File.WriteAllText(Path.Combine(dir, "record.sh"), "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/ran.txt\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(dir, "record.sh")).WaitForExit();
            ArrayList events = new ArrayList();
            // The test expects ${LIVEDIR} to resolve to Application.StartupPath, so the script is
            // found in run-test. The callback records each event type in the order it arrives.
            RunInstaller installer = new RunInstaller(new ManifestItem { FileName = "record.sh", TargetPath = "${LIVEDIR}/run-test", Args = "a b" }, (sender, e) => events.Add(e.Type));

            installer.Install(new Hashtable());
            // The program may still be running when Install returns, so the test polls every 50
            // ms, for up to 5 seconds in all, until ran.txt has content.
            for (int i = 0; i < 100 && (!File.Exists(ran) || new FileInfo(ran).Length == 0); i++)
                System.Threading.Thread.Sleep(50);
            Assert.Equal("a b\n", File.ReadAllText(ran));
            Assert.Equal(new object[] { UpdateEventType.ITEMSTART, UpdateEventType.ITEMEND }, events.ToArray());

            installer.ManifestItemToInstall = new ManifestItem { FileName = "missing.sh", TargetPath = "${LIVEDIR}" };
            // The installer is reused with an item whose program does not exist, and starting that
            // process fails with a Win32Exception.
            Assert.Throws<Win32Exception>(() => installer.Install(new Hashtable()));
        }

        [Fact]
        public void InstallerFactoryGivesEachItemTypeItsInstaller()
        {
            Func<ItemType, Installer> get = t => InstallerFactory.GetInstaller(new ManifestItem { Type = t }, null);
            Assert.IsType<FileInstaller>(get(ItemType.File));
            // File and Assembly items share FileInstaller.
            Assert.IsType<FileInstaller>(get(ItemType.Assembly));
            Assert.IsType<LockedFileInstaller>(get(ItemType.LockedFile));
            Assert.IsType<RegistryInstaller>(get(ItemType.RegistryEntry));
            Assert.IsType<RunInstaller>(get(ItemType.Run));
        }

        [Fact]
        public void ManifestsAreSerializedAndReadBack()
        {
            // A fresh folder named by a GUID keeps earlier runs from supplying a manifest.
            string dir = Path.Combine(Path.GetTempPath(), "manifests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Manifest manifest = new Manifest { Name = "Patch", Version = "1.0", FinalVersion = "1.1", ManifestItems = new[] { new ManifestItem { Name = "a", Type = ItemType.LockedFile } } };
            ClientUtils.SerializeManifests(dir, new[] { manifest });
            Manifest read = Assert.Single(ClientUtils.DeSerializeManifests(dir));
            Assert.Equal("1.1", read.FinalVersion);
            Assert.Equal(ItemType.LockedFile, read.ManifestItems[0].Type);
        }

        [Fact]
        public void FileRenamesAreAppendedToThePendingOperations()
        {
            const string session = @"SYSTEM\CurrentControlSet\Control\Session Manager";
            RegistryKey key = Registry.LocalMachine.CreateSubKey(session);
            // Each pending operation is a pair of entries: the source with a \??\ prefix, then the
            // target with !\??\. The new pair is expected after the pair already stored.
            key.SetValue("PendingFileRenameOperations", new[] { @"\??\x", @"!\??\y" });
            ClientUtils.AddFileRenameRegEntry(@"C:\app\a.dll", @"C:\app\b.dll");
            Assert.Equal(new[] { @"\??\x", @"!\??\y", @"\??\C:\app\a.dll", @"!\??\C:\app\b.dll" }, (string[])Registry.LocalMachine.OpenSubKey(session).GetValue("PendingFileRenameOperations"));

            // A rolled-back locked file install takes back its renames and its staged copy.
            string staged = Path.GetTempFileName();
            ClientUtils.AddFileRenameRegEntry(staged, @"C:\app\a.dll");
            // The state entry under "LockedFile a.dll" holds the live path, the second path and
            // the staged copy. After Rollback, only the original pair remains and the staged file
            // is gone.
            Hashtable state = new Hashtable { { "LockedFile a.dll", new[] { @"C:\app\a.dll", @"C:\app\b.dll", staged } } };
            LockedFileInstaller installer = new LockedFileInstaller(new ManifestItem { FileName = "a.dll" }, null);
            installer.Context = new InstallContext(null, new string[0]);
            installer.Rollback(state);
            Assert.Equal(new[] { @"\??\x", @"!\??\y" }, (string[])Registry.LocalMachine.OpenSubKey(session).GetValue("PendingFileRenameOperations"));
            Assert.False(File.Exists(staged));
            key.DeleteValue("PendingFileRenameOperations");
        }

        [Fact]
        public void UndoLogEntriesAreWrittenAndReadBack()
        {
            string file = Path.GetTempFileName();
            // The temporary file is deleted so the log starts with no file on disk.
            File.Delete(file);
            LockedFileUndoLog log = LockedFileUndoLog.GetInstance(file);
            log.AddUndoEntry("live.dll", "live.dll_BAK_1", "temp.dll");
            log.Close();
            // An entry is stored as "live,backup|temp".
            Assert.Equal("live.dll,live.dll_BAK_1|temp.dll", File.ReadAllText(file).Trim());

            // A new process starts with no instance; the log is read back from its file.
            typeof(LockedFileUndoLog).GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            // Setting the private static instance field to null makes GetInstance behave as in a
            // new process and read the entries back from the file. The Assert.Same check then
            // shows that later calls return that same instance and table.
            Hashtable entries = LockedFileUndoLog.GetInstance(file).Entries;
            Assert.Equal("live.dll_BAK_1|temp.dll", entries["live.dll"]);
            Assert.Same(entries, LockedFileUndoLog.GetInstance(file).Entries);
        }

        [Fact]
        public void ManifestsCompareByVersionThenFinalVersion()
        {
            Func<string, string, Manifest> m = (v, f) => new Manifest { Version = v, FinalVersion = f };
            // "1.5" ranks above "1.10", so the two versions are not compared part by part as
            // System.Version would compare them. When the versions are equal, FinalVersion decides
            // the order, and non-numeric text such as "beta" and "alpha" still gets an order.
            Assert.True(m("1.5", "2").CompareTo(m("1.10", "2")) > 0);
            Assert.True(m("1.0", "1.1").CompareTo(m("1.0", "1.2")) < 0);
            Assert.Equal(0, m("1.0", "1.1").CompareTo(m("1.0", "1.1")));
            Assert.True(m("beta", "1").CompareTo(m("alpha", "1")) > 0);
            Manifest[] list = { m("2.0", "3.0"), m("1.0", "2.0") };
            Array.Sort(list);
            Assert.Equal("1.0", list[0].Version);

            // The same order where the decimal separator is a comma.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE the decimal separator is a comma, and the comparison must give the same
            // result. The culture is restored in finally so that other tests on this thread are
            // not affected.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.True(m("1.5", "2").CompareTo(m("1.10", "2")) > 0);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TheProgressFormsFollowTheirProcessorsEvents()
        {
            FetchStub fetch = new FetchStub();
            DownloadProgressForm download = new DownloadProgressForm();
            download.ShowDownloadProgressForm(fetch, new Manifest[0]);
            // A MANIFESTSTART event with count 2 sets the bar's maximum, and each
            // FETCHITEMPAYLOADEND moves the bar one step. The status line starts with the event
            // name.
            fetch.OnManifestEvent(new ManifestEventArgs(ManifestEventType.MANIFESTSTART, "Patch", 2));
            fetch.OnManifestEvent(new ManifestEventArgs(ManifestEventType.FETCHITEMPAYLOADEND));
            Assert.Equal(2, download.Bar.Maximum);
            Assert.Equal(1, download.Bar.Value);
            Assert.StartsWith("FETCHITEMPAYLOADEND", download.Status.Text);
            download.Close();

            ApplyStub apply = new ApplyStub();
            ApplyProgressForm progress = new ApplyProgressForm();
            progress.ShowApplyProgressForm(apply, new Manifest[0]);
            apply.OnUpdate(new UpdateEventArgs(UpdateEventType.MANIFESTSTART, "Patch", 3));
            apply.OnUpdate(new UpdateEventArgs(UpdateEventType.ITEMEND, "a.dll"));
            Assert.Equal(3, progress.Bar.Maximum);
            Assert.Equal(1, progress.Bar.Value);
            // The apply form's status reads the event type, a space and then the item name.
            Assert.Equal("ITEMEND a.dll", progress.Status.Text);
            progress.Close();
        }

        private static T Answer<T>(T prompt, bool accept) where T : Form
        {
            // A modal dialog would wait for a user, so when the form is shown this clicks its
            // Accept or Cancel button, and the Show method returns at once. The cast requires both
            // buttons to be a Button.
            prompt.Shown += delegate { ((Button)(accept ? prompt.AcceptButton : prompt.CancelButton)).PerformClick(); };
            return prompt;
        }

        [Fact]
        public void ThePromptsGiveAcceptOrCancel()
        {
            Assert.Equal(ResultCodes.Code.DialogOK, Answer(new CheckForUpdatePrompt(), true).ShowCheckForUpdateDialog(null));
            Assert.Equal(ResultCodes.Code.DialogAbort, Answer(new CheckForUpdatePrompt(), false).ShowCheckForUpdateDialog(null));

            Manifest[] list = { new Manifest { Name = "Patch 1.1", ManifestItems = new[] { new ManifestItem { Name = "readme" } } } };
            DownloadPrompt download = Answer(new DownloadPrompt(), false);
            // Cancelling gives DialogAbort, and the control named "message" lists each manifest's
            // name and its item names.
            Assert.Equal(ResultCodes.Code.DialogAbort, download.ShowDownloadConfirmDialog(ref list));
            Assert.Contains("Patch 1.1", download.Controls["message"].Text);
            Assert.Contains("readme", download.Controls["message"].Text);

            Assert.Equal(ResultCodes.Code.DialogOK, Answer(new ApplyPrompt(), true).ShowApplyConfirmDialog(list));
        }
    }
}
