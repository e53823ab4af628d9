/*
 * These xUnit tests drive the installer through its real window and check what it leaves on disk.
 * Each test copies the stubs tree into its own temp folder and makes that the working directory.
 * Start then runs Program.Main by reflection while a 100 ms WinForms timer watches the open forms.
 * The timer answers folder pickers using Pick, records message-box text in Messages and picker
 * prompts in Pickers, and runs the test's steps once on the main window. It then closes that
 * window so Main returns, and any failure from the steps is rethrown afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace CRI_Installer.Tests
{
    // Each test starts the program as Program.Main does, on a scratch copy of stubs/ that is also
    // the working directory, so DllInstallFolder finds the payload.
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own random scratch
        /// folder.
        /// </summary>
        readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly List<string> Messages = new List<string>();
        readonly List<string> Pickers = new List<string>();
        /// <summary>
        /// Set from inside steps to choose a node. While it is null, every picker is cancelled,
        /// including one shown at startup.
        /// </summary>
        Action<TreeView> Pick;
        string RS { get { return Path.Combine(Root, "ReportServer"); } }
        string VS { get { return Path.Combine(Root, "PrivateAssemblies"); } }

        public InstallerTests()
        {
            // The stubs folder sits four levels above the test output directory; it supplies the
            // payload and the two target folders.
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
            foreach (string file in Directory.GetFiles(stubs, "*", SearchOption.AllDirectories))
            {
                // Keeps the path relative to stubs: stubs\ReportServer\x.config becomes
                // Root\ReportServer\x.config.
                string copy = Root + file.Substring(stubs.Length);
                // File.Copy does not create missing folders, so each target folder is made first.
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Directory.SetCurrentDirectory(Root);
        }

        public void Dispose()
        {
            // Moves the working directory out of Root, so Root is not the current directory when
            // it is deleted.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(Root, true);
        }

        // Runs Program.Main. A folder picker is answered by Pick, then OK, or by Cancel when Pick is
        // null; a message box is recorded and closed. steps run on the shown window, which then closes.
        void Start(Action<Form> steps)
        {
            // Steps run inside the message loop, so their exception is kept here and rethrown
            // after Main returns.
            Exception failure = null;
            // Ensures the steps run only once, even though later ticks see the main window again.
            bool started = false;
            // This is the Windows Forms timer, so Tick runs on the UI thread and keeps firing
            // inside the modal loops of dialogs.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // Takes a snapshot, because closing a form during enumeration would change
                // OpenForms.
                Form[] forms = Application.OpenForms.Cast<Form>().ToArray();
                Form dialog = forms.FirstOrDefault(f => f.Modal);
                if (dialog != null)
                {
                    // A modal form with a TreeView is treated as a folder picker; any other modal
                    // form is treated as a message box.
                    TreeView tree = All(dialog).OfType<TreeView>().FirstOrDefault();
                    if (tree == null)
                    {
                        // The message text is read from the dialog's nonpublic UIAMessage
                        // property.
                        Messages.Add((string)dialog.GetType().GetProperty("UIAMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog, null));
                        dialog.Close();
                        return;
                    }
                    Pickers.Add(All(dialog).OfType<Label>().First().Text);
                    if (Pick != null)
                        Pick(tree);
                    // Pick is checked again after it ran: set means OK, null means Cancel.
                    All(dialog).OfType<Button>().First(b => b.Text == (Pick == null ? "Cancel" : "OK")).PerformClick();
                }
                else if (!started && forms.Length == 1 && forms[0].Visible)
                {
                    started = true;
                    // Posting the steps lets Tick return first, so later ticks can answer dialogs
                    // that the steps open.
                    forms[0].BeginInvoke((Action)(() =>
                    {
                        try { steps(forms[0]); }
                        catch (Exception ex) { failure = ex; }
                        // Runs even after a failure; closing the main window ends Application.Run
                        // so that Main returns.
                        forms[0].Close();
                    }));
                }
            };
            timer.Start();
            // Main is private static and blocks until the main window closes.
            typeof(Form1).Assembly.GetType("CRI_Installer.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            timer.Dispose();
            if (failure != null)
                throw new Exception("A step failed", failure);
        }

        /// <summary>
        /// Walks the tree depth-first, yielding each child before its descendants, so controls
        /// nested in panels are found too.
        /// </summary>
        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
                foreach (Control c in new[] { child }.Concat(All(child)))
                    yield return c;
        }

        /// <summary>
        /// Controls[name] searches only the form's direct children.
        /// </summary>
        static void Click(Form form, string button)
        {
            ((Button)form.Controls[button]).PerformClick();
        }

        /// <summary>
        /// Fills both target boxes with the scratch folders, then clicks the install button, which
        /// has the 2008 name but 2005 wording.
        /// </summary>
        void Install(Form form)
        {
            form.Controls["txtVisualStudioDir"].Text = VS;
            form.Controls["txtRSDir"].Text = RS;
            Click(form, "btnInstallCRI2008");
        }

        [Fact]
        public void StartShowsThe2005WordingAndDefaults()
        {
            Start(form =>
            {
                Assert.Equal("MidaDex.com CRI 2005 Installer", form.Text);
                Assert.Equal("Install CRI 2005", form.Controls["btnInstallCRI2008"].Text);
                Assert.Equal("Visual Studio 2005 Private Assemblies Directory", form.Controls["lblVSDir"].Text);
                Assert.Equal(@"C:\Program Files\Microsoft Visual Studio 8\Common7\IDE\PrivateAssemblies", form.Controls["txtVisualStudioDir"].Text);
                Assert.Equal(@"C:\Program Files\Microsoft SQL Server\", form.Controls["txtRSDir"].Text);
            });
            // The startup picker is the only one shown, and it was cancelled because Pick was
            // null.
            Assert.Equal(new[] { "Please Navigate to the Report Server Directory" }, Pickers);
        }

        [Fact]
        public void BrowsePutsThePickedFolderIntoTheBoxAndTypingSetsThePicker()
        {
            Start(form =>
            {
                // Picks the first child of the first root node; the assertion expects this to be
                // the Documents folder.
                Pick = tree => tree.SelectedNode = tree.Nodes[0].Nodes[0];
                Click(form, "btnVSBrowse");
                Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), form.Controls["txtVisualStudioDir"].Text);
                // After Cancel the box gets the picker's path, which typing set.
                Pick = null;
                form.Controls["txtRSDir"].Text = RS;
                Click(form, "btnRSBrowse");
                Assert.Equal(RS, form.Controls["txtRSDir"].Text);
            });
            // Three pickers: the one at startup, then the two Browse clicks.
            Assert.Equal(3, Pickers.Count);
        }

        [Fact]
        public void InstallCopiesTheLibrariesAndEditsTheConfigsOnce()
        {
            string[] configs = { VS + "/RSReportDesigner.config", RS + "/rsreportserver.config", RS + "/rssrvpolicy.config" };
            string[] originals = configs.Select(File.ReadAllText).ToArray();
            string[] installed = null;
            Start(form =>
            {
                Install(form);
                var status = (StatusStrip)form.Controls["InstallStatus"];
                Assert.Equal(100, ((ToolStripProgressBar)status.Items["InstallProgressBar"]).Value);
                Assert.True(status.Items["ProgressLabel"].Visible);
                installed = configs.Select(File.ReadAllText).ToArray();
                File.SetLastWriteTime(configs[2], new DateTime(2000, 1, 1));
                Install(form);
            });
            Assert.Empty(Messages);
            // The backups still hold the originals, so the second install did not replace them
            // with installed content.
            Assert.Equal(originals, configs.Select(c => File.ReadAllText(c + ".bak")));
            Assert.Equal(installed, configs.Select(File.ReadAllText));
            Assert.Equal(new DateTime(2000, 1, 1), File.GetLastWriteTime(configs[2]));

            foreach (string library in Directory.GetFiles(Path.Combine(Root, "IDAutomation CRI Files V2005")))
            {
                string name = Path.GetFileName(library);
                // Every payload file is copied to the Visual Studio folder, with MidaDex in its
                // name replaced by IDAutomation.
                Assert.Equal(File.ReadAllText(library), File.ReadAllText(Path.Combine(VS, name.Replace("MidaDex", "IDAutomation"))));
                // Only files whose names end in CRI.dll also go to the Report Server bin folder.
                Assert.Equal(name.EndsWith("CRI.dll"), File.Exists(Path.Combine(RS, "bin", name)));
            }
            AssertItems(configs[0], "ReportItems", "CRI,");
            AssertItems(configs[0], "ReportItemDesigner", ", ");
            AssertItems(configs[1], "ReportItems", "CRI,");
            // Reads the child CodeGroups of the first CodeGroup as "PermissionSetName Url" pairs.
            var grants = XDocument.Load(configs[2]).Descendants("CodeGroup").First().Elements("CodeGroup")
                .Select(g => (string)g.Attribute("PermissionSetName") + " " + (string)g.Element("IMembershipCondition").Attribute("Url"));
            // Expects exactly five FullTrust grants, in this order, one per CRI library, each with
            // a backslash path under bin.
            Assert.Equal(new[] { "Barcode", "Aztec", "QRCode", "DataMatrix", "PDF417" }
                .Select(n => "FullTrust " + RS + @"\bin\MidaDex_ReportingServices_" + n + "CRI.dll"), grants);
        }

        // The section, right under Extensions, holds the five barcode items, each typed as it needs.
        static void AssertItems(string config, string section, string typed)
        {
            // Names are sorted before comparing, so their order in the file does not matter.
            var items = XDocument.Load(config).Root.Element("Extensions").Element(section).Elements("ReportItem");
            Assert.Equal(new[] { "AztecBarcode", "DataMatrixBarcode", "LinearBarcode", "PDF417Barcode", "QRCodeBarcode" },
                items.Select(i => (string)i.Attribute("Name")).OrderBy(n => n));
            // "CRI," matches server types such as LinearBarcodeCRI,MidaDex_...; ", " matches
            // designer types such as LinearBarcode, MidaDex_...
            Assert.All(items, i => Assert.Contains(typed, (string)i.Attribute("Type")));
        }

        // Installs, lets edit change the configs, then installs again.
        void Reinstall(Action edit)
        {
            Start(form =>
            {
                Install(form);
                edit();
                Install(form);
            });
            Assert.Empty(Messages);
        }

        static void Drop(string config, Func<string, bool> line)
        {
            // Works line by line, so it relies on each config entry being on its own line.
            File.WriteAllLines(config, File.ReadAllLines(config).Where(l => !line(l)));
        }

        // The designer file holds one section with the linear entry, or both sections empty with the
        // designer one first.
        [Theory]
        [InlineData("<ReportItemDesigner>", "<ReportItem Name=\"LinearBarcode\" Type=\"MidaDex.ReportingServices.LinearBarcode, MidaDex_ReportingServices_Barcode\" />", "</ReportItemDesigner>")]
        [InlineData("<ReportItems>", "<ReportItem Name=\"LinearBarcode\" Type=\"MidaDex.ReportingServices.LinearBarcodeCRI,MidaDex_ReportingServices_BarcodeCRI\"/>", "</ReportItems>")]
        [InlineData("<ReportItemDesigner>", "</ReportItemDesigner>", "<ReportItems>", "</ReportItems>")]
        public void TheDesignerSectionsAreCompletedOrBuiltInPlace(params string[] sections)
        {
            string designer = VS + "/RSReportDesigner.config";
            // Replaces the designer config with Configuration/Extensions around the given lines,
            // one element per line.
            File.WriteAllLines(designer, new[] { "<Configuration>", "<Extensions>" }.Concat(sections).Concat(new[] { "</Extensions>", "</Configuration>" }));
            // The method group Install converts to the Action<Form> that Start takes.
            Start(Install);
            Assert.Empty(Messages);
            AssertItems(designer, "ReportItems", "CRI,");
            AssertItems(designer, "ReportItemDesigner", ", ");
        }

        // The designer section needed entries, and the server's empty section lies below its index.
        [Fact]
        public void ServerItemsGoInsideAnEmptySectionFurtherDownThanTheDesignerOne()
        {
            string server = RS + "/rsreportserver.config";
            Reinstall(() =>
            {
                // Removes the designer entries (types with ", MidaDex"), so the designer section
                // needs items again.
                Drop(VS + "/RSReportDesigner.config", l => l.Contains(", MidaDex"));
                // Removes the server's CRI entries, which leaves its ReportItems section empty.
                Drop(server, l => l.Contains("CRI,"));
                // Inserts 20 lines before the server's ReportItems, so that section starts further
                // down than the designer one.
                File.WriteAllText(server, File.ReadAllText(server).Replace("<ReportItems>", string.Concat(Enumerable.Repeat("<Render/>\n", 20)) + "<ReportItems>"));
            });
            AssertItems(server, "ReportItems", "CRI,");
        }

        [Fact]
        public void AMissingConfigStopsTheInstallBeforeAnyChange()
        {
            File.Delete(RS + "/rssrvpolicy.config");
            File.Delete(VS + "/RSReportDesigner.config");
            Start(Install);
            // Only the policy file is reported, although the designer config is missing too.
            Assert.Equal(new[] { "The rssrvpolicy.config file does not exist in the Report Server directory.\rPlease ensure that the file has not been moved or renamed." }, Messages);
            // Nothing was copied or backed up into the Visual Studio folder.
            Assert.Empty(Directory.GetFiles(VS));
            Assert.Equal(new[] { RS + "/rsreportserver.config" }, Directory.GetFiles(RS));
            // Exactly one file is in bin, so the five CRI libraries were not copied there.
            Assert.Single(Directory.GetFiles(RS + "/bin"));
        }
    }
}
