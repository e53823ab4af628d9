/*
 * Installs barcode report-item assemblies into a report server directory and a report designer
 * directory, then registers them in three XML config files by editing each as a list of text
 * lines. The user picks both directories through text boxes that are mirrored into two folder
 * dialogs. The install button handler reads the paths from the dialogs, checks that the
 * directories and config files exist, copies the assemblies, and then edits the designer config,
 * the report server config and the policy config, in that order. Each config is read into a list,
 * backed up once to a .bak file, searched for existing entries and anchor tags, patched by
 * inserting lines at computed indexes, and written back.
 */
using System;
using System.Collections;
using System.ComponentModel;

using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Security.Permissions;

namespace CRI_Installer
{
    public partial class Form1 : Form
    {
        //These are the tags to look for in the file if exist already.
        // The leading tab characters are part of each tag string, so inserted section tags keep
        // the indentation of the surrounding config lines.
        private string ReportItemsTagOpen = (@"		<ReportItems>");
        /// <summary>
        /// The open and close tag pairs are used only when a whole section is created. Existing
        /// sections are found by searching for the tag text without the leading tabs.
        /// </summary>
        private string ReportItemsTagClose = (@"		</ReportItems>");
        private string ReportItemDesignerTagOpen = (@"		<ReportItemDesigner>");
        private string ReportItemDesignerTagClose = (@"		</ReportItemDesigner>");

        //Strings to find files that are to be modified
        private string PolicyConfigFile = (@"\rssrvpolicy.config");
        /// <summary>
        /// Each file name starts with a backslash so it can be appended straight to a chosen
        /// directory path. The same name plus ".bak" gives that file's backup path.
        /// </summary>
        private string ReportServerConfigFile = (@"\rsreportserver.config");
        private string DesignerConfigFile = (@"\RSReportDesigner.config");

        //default setup paths
        private string VSDefaultPath = (@"C:\Program Files\Microsoft Visual Studio 8\Common7\IDE\PrivateAssemblies");
        /// <summary>
        /// This is a relative path, so it resolves against the process's current working directory
        /// when the copies run. The assembly files are expected directly inside it.
        /// </summary>
        private string DllInstallFolder = (@".\IDAutomation CRI Files V2005\");

        //start building the install text
        private string ReportItemsTagCode = (@"			<ReportItem Name=""LinearBarcode"" Type=""MidaDex.ReportingServices.LinearBarcodeCRI,MidaDex_ReportingServices_BarcodeCRI""/>");
        /// <summary>
        /// Report-items lines name the runtime types, whose names end in CRI. Designer lines name
        /// the matching design-time types in separate assemblies. Each barcode kind has one line of
        /// each sort.
        /// </summary>
        private string ReportItemDesignerTagCode = (@"			<ReportItem Name=""LinearBarcode"" Type=""MidaDex.ReportingServices.LinearBarcode, MidaDex_ReportingServices_Barcode"" />");

        /// <summary>
        /// The remaining pairs cover the four two-dimensional barcode kinds. The scans below treat
        /// these four as one group: finding any one of them counts as all four being present.
        /// </summary>
        private string ReportItemsAztecTagCode = (@"			<ReportItem Name=""AztecBarcode"" Type=""MidaDex.ReportingServices.AztecBarcodeCRI,MidaDex_ReportingServices_AztecCRI""/>");
        private string ReportItemDesignerAztecTagCode = (@"			<ReportItem Name=""AztecBarcode"" Type=""MidaDex.ReportingServices.AztecBarcode, MidaDex_ReportingServices_Aztec"" />");

        private string ReportItemsQRTagCode = (@"			<ReportItem Name=""QRCodeBarcode"" Type=""MidaDex.ReportingServices.QRCodeBarcodeCRI,MidaDex_ReportingServices_QRCodeCRI""/>");
        private string ReportItemDesignerQRTagCode = (@"			<ReportItem Name=""QRCodeBarcode"" Type=""MidaDex.ReportingServices.QRCodeBarcode, MidaDex_ReportingServices_QRCode"" />");

        private string ReportItemsDataMatrixTagCode = (@"			<ReportItem Name=""DataMatrixBarcode"" Type=""MidaDex.ReportingServices.DataMatrixBarcodeCRI,MidaDex_ReportingServices_DataMatrixCRI""/>");
        private string ReportItemDesignerDataMatrixTagCode = (@"			<ReportItem Name=""DataMatrixBarcode"" Type=""MidaDex.ReportingServices.DataMatrixBarcode, MidaDex_ReportingServices_DataMatrix"" />");

        private string ReportItemsPDF417TagCode = (@"			<ReportItem Name=""PDF417Barcode"" Type=""MidaDex.ReportingServices.PDF417BarcodeCRI,MidaDex_ReportingServices_PDF417CRI""/>");
        private string ReportItemDesignerPDF417TagCode = (@"			<ReportItem Name=""PDF417Barcode"" Type=""MidaDex.ReportingServices.PDF417Barcode, MidaDex_ReportingServices_PDF417"" />");

        
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Validates the two chosen directories and the three config files, copies the assemblies,
        /// then edits the designer, report server and policy configs in turn. The progress bar
        /// moves to 25, 50, 75 and 100 between stages. Nothing is caught here, so an exception at
        /// any stage stops the handler. Files handled earlier stay copied or rewritten, and the
        /// success label stays hidden.
        /// </summary>
        private void btnInstallCRI2008_Click(object sender, EventArgs e)
        {
            // Resetting first means a second run starts from zero and does not show the previous
            // run's success text while it works.
            InstallProgressBar.Value = 0;
            ProgressLabel.Visible = false;

            // Paths come from the dialogs, not the text boxes. The TextChanged handlers keep the
            // two equal, so a typed path is checked the same way as a browsed one. An empty path
            // fails this check.
            if (!Directory.Exists(VSDialog.SelectedPath.ToString()))
            {
                MessageBox.Show("The Visual Studio 2008 Private Assemblies Directory does not exist." + '\r' + "Please correct.");
                return;
            }
            if (!Directory.Exists(RSDialog.SelectedPath.ToString()))
            {
                MessageBox.Show("The Report Server Directory does not exist." + '\r' + "Please correct.");
                return;
            }
            // All three config files are checked before any copying, so a missing file stops the
            // install with nothing changed on disk.
            if (!File.Exists(RSDialog.SelectedPath.ToString() + ReportServerConfigFile))
            {
                MessageBox.Show("The rsreportserver.config file does not exist in the Report Server directory."
                    + '\r' + "Please ensure that the file has not been moved or renamed.");
                return;
            }
            if (!File.Exists(RSDialog.SelectedPath.ToString() + PolicyConfigFile))
            {
                MessageBox.Show("The rssrvpolicy.config file does not exist in the Report Server directory."
                    + '\r' + "Please ensure that the file has not been moved or renamed.");
                return;
            }
            if (!File.Exists(VSDialog.SelectedPath.ToString() + DesignerConfigFile))
            {
                MessageBox.Show("The RSReportDesigner.config file does not exist in the Private Assemblies directory."
                    + '\r' + "Please ensure that the file has not been moved or renamed.");
                return;
            }

            //copy the DLL's to the RS and Designer locations 
            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_BarcodeCRI.dll", RSDialog.SelectedPath.ToString() + @"\bin\MidaDex_ReportingServices_BarcodeCRI.dll", true);
            // For each barcode kind, the runtime assembly goes to the report server's bin folder
            // and to the designer directory. The design-time assembly goes to the designer
            // directory only. The designer copies are saved under a name prefix that differs from
            // the source file's. Overwrite is set, so reruns replace earlier copies. A missing
            // source file throws before any config file is touched.
            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_BarcodeCRI.dll", VSDialog.SelectedPath.ToString() + @"\IDAutomation_ReportingServices_BarcodeCRI.dll", true);
            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_Barcode.dll", VSDialog.SelectedPath.ToString() + @"\IDAutomation_ReportingServices_Barcode.dll", true);

            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_DataMatrixCRI.dll", RSDialog.SelectedPath.ToString() + @"\bin\MidaDex_ReportingServices_DataMatrixCRI.dll", true);
            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_DataMatrixCRI.dll", VSDialog.SelectedPath.ToString() + @"\IDAutomation_ReportingServices_DataMatrixCRI.dll", true);
            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_DataMatrix.dll", VSDialog.SelectedPath.ToString() + @"\IDAutomation_ReportingServices_DataMatrix.dll", true);

            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_AztecCRI.dll", RSDialog.SelectedPath.ToString() + @"\bin\MidaDex_ReportingServices_AztecCRI.dll", true);
            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_AztecCRI.dll", VSDialog.SelectedPath.ToString() + @"\IDAutomation_ReportingServices_AztecCRI.dll", true);
            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_Aztec.dll", VSDialog.SelectedPath.ToString() + @"\IDAutomation_ReportingServices_Aztec.dll", true);

            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_QRCodeCRI.dll", RSDialog.SelectedPath.ToString() + @"\bin\MidaDex_ReportingServices_QRCodeCRI.dll", true);
            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_QRCodeCRI.dll", VSDialog.SelectedPath.ToString() + @"\IDAutomation_ReportingServices_QRCodeCRI.dll", true);
            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_QRCode.dll", VSDialog.SelectedPath.ToString() + @"\IDAutomation_ReportingServices_QRCode.dll", true);

            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_PDF417CRI.dll", RSDialog.SelectedPath.ToString() + @"\bin\MidaDex_ReportingServices_PDF417CRI.dll", true);
            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_PDF417CRI.dll", VSDialog.SelectedPath.ToString() + @"\IDAutomation_ReportingServices_PDF417CRI.dll", true);
            File.Copy(DllInstallFolder + "MidaDex_ReportingServices_PDF417.dll", VSDialog.SelectedPath.ToString() + @"\IDAutomation_ReportingServices_PDF417.dll", true);
            //end file copy

            //Start file modifications
            InstallProgressBar.Value = 25;

            // FindLocation is reused for each of the three configs in turn. It serves as both the
            // read path and the write-back path.
            string FindLocation = VSDialog.SelectedPath.ToString() + DesignerConfigFile;
            ArrayList FileStrings = new ArrayList();
            // The file is held as a list of lines so that entries can be inserted by index. On
            // write-back, every line ends with WriteLine's newline, whatever line endings the
            // original used.
            StreamReader FileToChange = new StreamReader(FindLocation);

            string TempLine = "";
            while ((TempLine = FileToChange.ReadLine()) != null)
            {
                FileStrings.Add(TempLine);
            }
            FileToChange.Close();

            // A backup is made only if none exists yet. It therefore keeps the first content this
            // installer saw, and later runs never overwrite it with an already patched version.
            if (!File.Exists(VSDialog.SelectedPath.ToString() + DesignerConfigFile + ".bak" ))
            {
                StreamWriter FileToWrite = new StreamWriter(VSDialog.SelectedPath.ToString() + DesignerConfigFile + ".bak");
                foreach (string OutLine in FileStrings)
                {
                    FileToWrite.WriteLine(OutLine);
                }
                FileToWrite.Close();
            }

            // The Linear and Other flags record whether runtime and design-time entries already
            // appear anywhere in the file. ExistsRootReportItems and ExistsRootDesignerItems
            // record whether each section's opening tag was seen. The singular Root flags record
            // whether an entry line directly follows that tag.
            bool ExistsLinearDesigner = false;
            bool ExistsOtherDesigner = false;
            bool ExistsLinear = false;
            bool ExistsOther = false;
            bool ExistsRootReportItems = false;
            bool ExistsRootDesignerItems = false;
            bool ExistsRootReportItem = false;
            bool ExistsRootDesignerItem = false;
            // Each location ends as the index of the last line matching its tag, and counter ends
            // equal to the number of lines read. Later, FileStrings.Count - counter gives how many
            // lines have been inserted so far, for example 55 - 50 = 5.
            int ExtensionLocation = 0;
            int ItemReportLocation = 0;
            int ItemDesignerLocation = 0;
            int counter = 0;
            foreach (string TempFindLines in FileStrings)
            {
                // The trailing comma matters. Runtime type names end in CRI before the comma, so
                // this test and the design-time test below cannot match each other's lines.
                if (TempFindLines.Contains("MidaDex.ReportingServices.LinearBarcodeCRI,"))
                {
                    ExistsLinear = true;
                }
                // Any one of the four two-dimensional runtime entries sets ExistsOther. After
                // that, none of the four is added, even if some of the others are absent.
                if (TempFindLines.Contains("MidaDex.ReportingServices.AztecBarcodeCRI,")
                    || TempFindLines.Contains("MidaDex.ReportingServices.DataMatrixBarcodeCRI,")
                    || TempFindLines.Contains("MidaDex.ReportingServices.PDF417BarcodeCRI,")
                    || TempFindLines.Contains("MidaDex.ReportingServices.QRCodeBarcodeCRI,"))
                {
                    ExistsOther = true;
                }
                if(TempFindLines.Contains("MidaDex.ReportingServices.AztecBarcode,")
                    || TempFindLines.Contains("MidaDex.ReportingServices.DataMatrixBarcode,")
                    || TempFindLines.Contains("MidaDex.ReportingServices.PDF417Barcode,")
                    || TempFindLines.Contains("MidaDex.ReportingServices.QRCodeBarcode,"))
                {
                    ExistsOtherDesigner = true;
                }
                if (TempFindLines.Contains("MidaDex.ReportingServices.LinearBarcode,"))
                {
                    ExistsLinearDesigner = true;
                }
                // The tag text is matched without its leading tabs, so indentation does not affect
                // the match. The text <ReportItemDesigner> does not contain this string, so the
                // two sections are told apart.
                if (TempFindLines.Contains(@"<ReportItems>"))
                {
                    ExistsRootReportItems = true;
                    ItemReportLocation = counter;
                }
                // This is true when the line after the opening tag is already an item entry. The
                // designer section's flag is read again when the report items index is shifted.
                if (TempFindLines.Contains(@"<ReportItems>")
                   && FileStrings[counter + 1].ToString().Contains(@"<ReportItem Name="))
                {
                    ExistsRootReportItem = true;
                }
                if (TempFindLines.Contains(@"<ReportItemDesigner>"))
                {
                    ExistsRootDesignerItems = true;
                    ItemDesignerLocation = counter;
                }
                if (TempFindLines.Contains(@"<ReportItemDesigner>")
                   && FileStrings[counter + 1].ToString().Contains(@"<ReportItem Name="))
                {
                    ExistsRootDesignerItem = true;
                }
                // Only the last </Extensions> line is kept. New sections are inserted just before
                // it.
                if (TempFindLines.Contains(@"</Extensions>"))
                {
                    ExtensionLocation = counter;
                }
                counter++;
            }

            // Entries missing from an existing designer section are added first, at the top of
            // that section, before the report items section is patched.
            if (ExistsRootDesignerItems)
            {
                if (!ExistsLinearDesigner || !ExistsOtherDesigner)
                {
                    // The entries go in right after the opening tag.
                    ItemDesignerLocation++;
                    if (!ExistsLinearDesigner)
                    {
                        // The linear design-time entry goes first, directly under the opening tag.
                        // Each following insert lands after the one before it.
                        FileStrings.Insert(ItemDesignerLocation, ReportItemDesignerTagCode);
                        ItemDesignerLocation++;
                    }
                    if (!ExistsOtherDesigner)
                    {
                        FileStrings.Insert(ItemDesignerLocation, ReportItemDesignerAztecTagCode);
                        ItemDesignerLocation++;
                        FileStrings.Insert(ItemDesignerLocation, ReportItemDesignerDataMatrixTagCode);
                        ItemDesignerLocation++;
                        FileStrings.Insert(ItemDesignerLocation, ReportItemDesignerQRTagCode);
                        ItemDesignerLocation++;
                        FileStrings.Insert(ItemDesignerLocation, ReportItemDesignerPDF417TagCode);
                        ItemDesignerLocation++;
                    }
                    // Setting this flag lets the check below consider shifting the report items
                    // index by the lines just added.
                    ExistsRootDesignerItem = true;
                }
            }
            if (ExistsRootReportItems)
            {
                if (!ExistsLinear || !ExistsOther)
                {
                    // When designer lines were inserted above the report items tag, the stored
                    // index of that tag is out of date and is moved forward by as many lines as the
                    // file has grown since it was read.
                    if (ExistsRootDesignerItem && (ItemReportLocation + FileStrings.Count - counter > ItemDesignerLocation))
                    {
                        // Example: the designer tag is at 10, the report items tag at 20, 50 lines
                        // were read, and five designer entries were inserted. ItemDesignerLocation
                        // ends at 16 and Count is 55, so 20 + 5 = 25 > 16 and the index becomes
                        // 25. If the report items tag were at 5 instead, 5 + 5 = 10 is not above
                        // 16. The index then stays 5, because those inserts fell below it.
                        ItemReportLocation += FileStrings.Count - counter;
                    }
                    if (!ExistsLinear)
                    {
                        // Inserting at index + 1 and then advancing the index places each new line
                        // after the previous one. The entries therefore sit directly under the
                        // opening tag in this order: linear, Aztec, QR, DataMatrix, PDF417.
                        FileStrings.Insert(ItemReportLocation + 1, ReportItemsTagCode);
                        ItemReportLocation++;
                    }
                    if (!ExistsOther)
                    {
                        FileStrings.Insert(ItemReportLocation + 1, ReportItemsAztecTagCode);
                        ItemReportLocation++;
                        FileStrings.Insert(ItemReportLocation + 1, ReportItemsQRTagCode);
                        ItemReportLocation++;
                        FileStrings.Insert(ItemReportLocation + 1, ReportItemsDataMatrixTagCode);
                        ItemReportLocation++;
                        FileStrings.Insert(ItemReportLocation + 1, ReportItemsPDF417TagCode);
                        ItemReportLocation++;
                    }
                    ExistsRootReportItem = true;
                }
            }
            // Lines inserted in the sections above move </Extensions> down by as many lines.
            ExtensionLocation += FileStrings.Count - counter;
            // A report items section is built from scratch here only when the file has a designer
            // section and ExistsLinearDesigner is true. That flag reflects only the scan, because
            // the designer inserts above leave it unchanged.
            if (!ExistsRootReportItems)
            {
                if (!ExistsLinear || !ExistsOther)
                {
                    if (ExistsRootDesignerItems)
                    {
                        if (ExistsLinearDesigner)
                        {
                            // Each line goes in at the position of </Extensions>, pushing that tag
                            // down. The index is then advanced so the next line follows this one.
                            FileStrings.Insert(ExtensionLocation, ReportItemsTagOpen);
                            ExtensionLocation++;
                            if (!ExistsLinear)
                            {
                                FileStrings.Insert(ExtensionLocation, ReportItemsTagCode);
                                ExtensionLocation++;
                            }
                            if (!ExistsOther)
                            {
                                FileStrings.Insert(ExtensionLocation, ReportItemsAztecTagCode);
                                ExtensionLocation++;
                                FileStrings.Insert(ExtensionLocation, ReportItemsQRTagCode);
                                ExtensionLocation++;
                                FileStrings.Insert(ExtensionLocation, ReportItemsDataMatrixTagCode);
                                ExtensionLocation++;
                                FileStrings.Insert(ExtensionLocation, ReportItemsPDF417TagCode);
                                ExtensionLocation++;
                            }
                            // The closing tag is inserted without advancing the index.
                            // ExtensionLocation therefore now points at this closing tag rather
                            // than at </Extensions>.
                            FileStrings.Insert(ExtensionLocation, ReportItemsTagClose);

                            // Setting these flags makes the file count as having report items and
                            // the linear entry. This keeps the final fallback block from adding a
                            // second section.
                            ExistsRootReportItems = true;
                            ExistsLinear = true;
                        }
                    }
                }
            }
            // A designer section is built from scratch only when a report items section exists and
            // ExistsLinear is true. The report items inserts above leave ExistsLinear as the scan
            // found it, so the linear runtime entry must already have been in the file.
            if (!ExistsRootDesignerItems)
            {
                if (!ExistsLinearDesigner || !ExistsOtherDesigner)
                {
                    if (ExistsRootReportItems) // dont even look into this if its false
                    {
                        if (ExistsLinear)
                        {
                            FileStrings.Insert(ExtensionLocation, ReportItemDesignerTagOpen);
                            ExtensionLocation++;
                            if (!ExistsLinearDesigner)
                            {
                                FileStrings.Insert(ExtensionLocation, ReportItemDesignerTagCode);
                                ExtensionLocation++;
                            }
                            if (!ExistsOtherDesigner)
                            {
                                FileStrings.Insert(ExtensionLocation, ReportItemDesignerAztecTagCode);
                                ExtensionLocation++;
                                FileStrings.Insert(ExtensionLocation, ReportItemDesignerDataMatrixTagCode);
                                ExtensionLocation++;
                                FileStrings.Insert(ExtensionLocation, ReportItemDesignerQRTagCode);
                                ExtensionLocation++;
                                FileStrings.Insert(ExtensionLocation, ReportItemDesignerPDF417TagCode);
                                ExtensionLocation++;
                            }
                            FileStrings.Insert(ExtensionLocation, ReportItemDesignerTagClose);

                            ExistsRootDesignerItems = true;
                            ExistsLinearDesigner = true;
                        }
                    }
                }
            }
            // This is the fallback for a file with neither section tag and neither linear entry.
            // Both full sections go in before </Extensions>, report items first. If no
            // </Extensions> line was found, ExtensionLocation is still 0, and the sections go at
            // the very start of the list.
            if (!ExistsRootDesignerItems && !ExistsRootReportItems && !ExistsLinearDesigner && !ExistsLinear)
            {
                FileStrings.Insert(ExtensionLocation, ReportItemsTagOpen);
                ExtensionLocation++;
                FileStrings.Insert(ExtensionLocation, ReportItemsTagCode);
                ExtensionLocation++;
                FileStrings.Insert(ExtensionLocation, ReportItemsAztecTagCode);
                ExtensionLocation++;
                FileStrings.Insert(ExtensionLocation, ReportItemsQRTagCode);
                ExtensionLocation++;
                FileStrings.Insert(ExtensionLocation, ReportItemsDataMatrixTagCode);
                ExtensionLocation++;
                FileStrings.Insert(ExtensionLocation, ReportItemsPDF417TagCode);
                ExtensionLocation++;
                FileStrings.Insert(ExtensionLocation, ReportItemsTagClose);
                ExtensionLocation++;
                // The designer section lands after the report items closing tag, because
                // ExtensionLocation was advanced past that tag.
                FileStrings.Insert(ExtensionLocation, ReportItemDesignerTagOpen);
                ExtensionLocation++;
                FileStrings.Insert(ExtensionLocation, ReportItemDesignerTagCode);
                ExtensionLocation++;
                FileStrings.Insert(ExtensionLocation, ReportItemDesignerAztecTagCode);
                ExtensionLocation++;
                FileStrings.Insert(ExtensionLocation, ReportItemDesignerDataMatrixTagCode);
                ExtensionLocation++;
                FileStrings.Insert(ExtensionLocation, ReportItemDesignerQRTagCode);
                ExtensionLocation++;
                FileStrings.Insert(ExtensionLocation, ReportItemDesignerPDF417TagCode);
                ExtensionLocation++;
                FileStrings.Insert(ExtensionLocation, ReportItemDesignerTagClose);
            }

            // The edited list replaces the file's whole content. The file is rewritten even when
            // no line was inserted.
            StreamWriter OutputChange = new StreamWriter(FindLocation);
            foreach (string OutLine in FileStrings)
            {
                OutputChange.WriteLine(OutLine);
            }
            OutputChange.Close();
           
            //start Report Server Config change
            InstallProgressBar.Value = 50;
            // The report server config receives only a report items section with the runtime
            // entries. No design-time lines go into this file.
            FindLocation = RSDialog.SelectedPath.ToString() + ReportServerConfigFile;
            // A fresh list is created for this file. The designer file's list is not used again
            // after its write-back.
            FileStrings = new ArrayList();
            FileToChange = new StreamReader(FindLocation);

            TempLine = "";
            while ((TempLine = FileToChange.ReadLine()) != null)
            {
                FileStrings.Add(TempLine);
            }
            FileToChange.Close();

            // The same one-time backup rule applies as for the designer config.
            if (!File.Exists(RSDialog.SelectedPath.ToString() + ReportServerConfigFile + ".bak"))
            {
                StreamWriter FileToWrite = new StreamWriter(RSDialog.SelectedPath.ToString() + ReportServerConfigFile + ".bak");
                foreach (string OutLine in FileStrings)
                {
                    FileToWrite.WriteLine(OutLine);
                }
                FileToWrite.Close();
            }

            // Only the flags and indexes that this file's scan uses are reset. The design-time
            // flags and ItemDesignerLocation still hold values from the designer file.
            ExistsLinear = false;
            ExistsOther = false;
            ExistsRootReportItems = false;
            ExtensionLocation = 0;
            ItemReportLocation = 0;
            counter = 0;
            foreach (string TempFindLines in FileStrings)
            {
                if (TempFindLines.Contains("MidaDex.ReportingServices.LinearBarcodeCRI,"))
                {
                    ExistsLinear = true;
                }
                if (TempFindLines.Contains("MidaDex.ReportingServices.AztecBarcodeCRI,")
                    || TempFindLines.Contains("MidaDex.ReportingServices.DataMatrixBarcodeCRI,")
                    || TempFindLines.Contains("MidaDex.ReportingServices.PDF417BarcodeCRI,")
                    || TempFindLines.Contains("MidaDex.ReportingServices.QRCodeBarcodeCRI,"))
                {
                    ExistsOther = true;
                }
                if (TempFindLines.Contains(@"<ReportItems>"))
                {
                    ExistsRootReportItems = true;
                    ItemReportLocation = counter;
                }
                if (TempFindLines.Contains(@"</Extensions>"))
                {
                    ExtensionLocation = counter;
                }
                counter++;
            }

            // The designer file's lines are not in this file, so its insert flag is cleared and the
            // check below leaves the index where it is.
            ExistsRootDesignerItem = false;
            if (ExistsRootReportItems)
            {
                if (!ExistsLinear || !ExistsOther)
                {
                    // Because ExistsRootDesignerItem was cleared just above, this shift never
                    // applies in this file.
                    if (ExistsRootDesignerItem && (ItemReportLocation > ItemDesignerLocation))
                    {
                        ItemReportLocation++;
                    }
                    if (!ExistsLinear)
                    {
                        FileStrings.Insert(ItemReportLocation + 1, ReportItemsTagCode);
                        ItemReportLocation++;
                    }
                    if (!ExistsOther)
                    {
                        // The two-dimensional entries go in this order here: Aztec, DataMatrix,
                        // QR, PDF417. This differs from the report items order used in the
                        // designer file.
                        FileStrings.Insert(ItemReportLocation + 1, ReportItemsAztecTagCode);
                        ItemReportLocation++;
                        FileStrings.Insert(ItemReportLocation + 1, ReportItemsDataMatrixTagCode);
                        ItemReportLocation++;
                        FileStrings.Insert(ItemReportLocation + 1, ReportItemsQRTagCode);
                        ItemReportLocation++;
                        FileStrings.Insert(ItemReportLocation + 1, ReportItemsPDF417TagCode);
                        ItemReportLocation++;
                    }
                    ExistsRootReportItem = true;
                }
            }
            // Without a report items tag, the section is built before the last </Extensions> line,
            // or at the start of the list if none was found. Unlike the first file, no
            // designer-section condition applies here.
            if (!ExistsRootReportItems)
            {
                if (!ExistsLinear || !ExistsOther)
                {
                    FileStrings.Insert(ExtensionLocation, ReportItemsTagOpen);
                    ExtensionLocation++;
                    if (!ExistsLinear)
                    {
                        FileStrings.Insert(ExtensionLocation, ReportItemsTagCode);
                        ExtensionLocation++;
                    }
                    if (!ExistsOther)
                    {
                        FileStrings.Insert(ExtensionLocation, ReportItemsAztecTagCode);
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, ReportItemsDataMatrixTagCode);
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, ReportItemsQRTagCode);
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, ReportItemsPDF417TagCode);
                        ExtensionLocation++;
                    }
                    FileStrings.Insert(ExtensionLocation, ReportItemsTagClose);
                }
            }

            // This file is written back unconditionally, like the designer config.
            OutputChange = new StreamWriter(FindLocation);
            foreach (string OutLine in FileStrings)
            {
                OutputChange.WriteLine(OutLine);
            }
            OutputChange.Close();

            //Start the PolicyConfig change
            InstallProgressBar.Value = 75;
            // The policy config needs one full-trust code group per runtime assembly. Each group
            // is keyed to the path of the copied file in the report server bin folder.
            FindLocation = RSDialog.SelectedPath.ToString() + PolicyConfigFile;
            // The list is cleared and reused. counter is reset because the code group scan below
            // uses it as a line index.
            FileStrings.Clear();
            counter = 0;
            FileToChange = new StreamReader(FindLocation);

            TempLine = "";
            while ((TempLine = FileToChange.ReadLine()) != null)
            {
                FileStrings.Add(TempLine);
            }
            FileToChange.Close();

            if (!File.Exists(RSDialog.SelectedPath.ToString() + PolicyConfigFile + ".bak"))
            {
                StreamWriter FileToWrite = new StreamWriter(RSDialog.SelectedPath.ToString() + PolicyConfigFile + ".bak");
                foreach (string OutLine in FileStrings)
                {
                    FileToWrite.WriteLine(OutLine);
                }
                FileToWrite.Close();
            }

            // These flags are cleared once the library name appears anywhere in the file. As with
            // the type entries, one matching 2D library counts for all four.
            bool MissingBarcode = true;
            bool MissingOtherBarcode = true;
            foreach (string TempFindLines in FileStrings)
            {
                if (TempFindLines.Contains("MidaDex_ReportingServices_BarcodeCRI.dll"))
                {
                    MissingBarcode = false;
                }
                if (TempFindLines.Contains("MidaDex_ReportingServices_AztecCRI.dll")
                    || TempFindLines.Contains("MidaDex_ReportingServices_DataMatrixCRI.dll")
                    || TempFindLines.Contains("MidaDex_ReportingServices_PDF417CRI.dll")
                    || TempFindLines.Contains("MidaDex_ReportingServices_QRCodeCRI.dll"))
                {
                    MissingOtherBarcode = false;
                }
            }
            // The file is searched and rewritten only when a runtime library is missing. Otherwise
            // it is left as it was.
            if (MissingBarcode || MissingOtherBarcode)
            {
                bool FoundCodeGroup = false;
                ExtensionLocation = 0;
                // This loop finds the first line containing <CodeGroup, then the first line from
                // that one onward that contains "/>". counter stops at that line's index, because
                // the break skips the increment.
                foreach (string TempFindLines in FileStrings)
                {
                    if (TempFindLines.Contains(@"<CodeGroup") && !FoundCodeGroup)
                    {
                        FoundCodeGroup = true;
                    }
                    if (TempFindLines.Contains("/>"))
                    {
                        if (FoundCodeGroup)
                        {
                            ExtensionLocation = counter;
                            FoundCodeGroup = true;
                            break;
                        }
                    }
                    counter++;
                }
                // FoundCodeGroup stays true once a <CodeGroup line is seen, even if no "/>" line
                // follows. In that case ExtensionLocation is still 0 and the groups start at index
                // 1. With no <CodeGroup line at all, nothing is inserted, but the file is still
                // rewritten below.
                if (FoundCodeGroup)
                {
                    if (MissingBarcode)
                    {
                        // The index is advanced before each line. The first group therefore starts
                        // right after the anchor line, and each line follows the one before it.
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						<CodeGroup");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  class=""UnionCodeGroup""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  version=""1""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  PermissionSetName=""FullTrust""");
                        ExtensionLocation++;
                        // Each group has ten lines: the CodeGroup opening with its class, version,
                        // FullTrust permission set and description, then a URL membership
                        // condition, then the closing tag.
                        FileStrings.Insert(ExtensionLocation, @"						  Description=""This code group grants MidaDex_ReportingServices_BarcodeCRI.dll Full Trust permission. "">");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							<IMembershipCondition ");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							class=""UrlMembershipCondition""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							version=""1""");
                        ExtensionLocation++;
                        // The URL is the chosen report server path plus the bin copy's file name.
                        // This matches where the copy step put the runtime assembly.
                        FileStrings.Insert(ExtensionLocation, @"							Url=""" + RSDialog.SelectedPath.ToString() + @"\bin\MidaDex_ReportingServices_BarcodeCRI.dll"" />");
                        ExtensionLocation++;
                        // The closing tag is inserted without a following increment. The other
                        // block's leading increment then places its first line after this tag.
                        FileStrings.Insert(ExtensionLocation, @"						</CodeGroup>");
                    }
                    if (MissingOtherBarcode)
                    {
                        // One flag covers all four two-dimensional libraries, so all four groups
                        // are added together, in this order: Aztec, QR, DataMatrix, PDF417.
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						<CodeGroup");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  class=""UnionCodeGroup""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  version=""1""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  PermissionSetName=""FullTrust""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  Description=""This code group grants MidaDex_ReportingServices_AztecCRI.dll Full Trust permission. "">");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							<IMembershipCondition ");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							class=""UrlMembershipCondition""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							version=""1""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							Url=""" + RSDialog.SelectedPath.ToString() + @"\bin\MidaDex_ReportingServices_AztecCRI.dll"" />");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						</CodeGroup>");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						<CodeGroup");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  class=""UnionCodeGroup""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  version=""1""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  PermissionSetName=""FullTrust""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  Description=""This code group grants MidaDex_ReportingServices_QRCodeCRI.dll Full Trust permission. "">");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							<IMembershipCondition ");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							class=""UrlMembershipCondition""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							version=""1""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							Url=""" + RSDialog.SelectedPath.ToString() + @"\bin\MidaDex_ReportingServices_QRCodeCRI.dll"" />");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						</CodeGroup>");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						<CodeGroup");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  class=""UnionCodeGroup""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  version=""1""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  PermissionSetName=""FullTrust""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  Description=""This code group grants MidaDex_ReportingServices_DataMatrixCRI.dll Full Trust permission. "">");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							<IMembershipCondition ");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							class=""UrlMembershipCondition""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							version=""1""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							Url=""" + RSDialog.SelectedPath.ToString() + @"\bin\MidaDex_ReportingServices_DataMatrixCRI.dll"" />");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						</CodeGroup>");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						<CodeGroup");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  class=""UnionCodeGroup""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  version=""1""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  PermissionSetName=""FullTrust""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						  Description=""This code group grants MidaDex_ReportingServices_PDF417CRI.dll Full Trust permission. "">");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							<IMembershipCondition ");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							class=""UrlMembershipCondition""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							version=""1""");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"							Url=""" + RSDialog.SelectedPath.ToString() + @"\bin\MidaDex_ReportingServices_PDF417CRI.dll"" />");
                        ExtensionLocation++;
                        FileStrings.Insert(ExtensionLocation, @"						</CodeGroup>");
                    }
                }

                // The rewrite sits inside the missing-library branch, so a policy file that
                // already lists both library kinds is left as it was.
                OutputChange = new StreamWriter(FindLocation);
                foreach (string OutLine in FileStrings)
                {
                    OutputChange.WriteLine(OutLine);
                }
                OutputChange.Close();
            }
            // This line is reached only when every stage finished without an exception.
            ProgressLabel.Visible = true;
            InstallProgressBar.Value = 100;
        }

        // set the textbox to the specified directories.
        private void btnVSBrowse_Click(object sender, EventArgs e)
        {
            // The dialog result is ignored. On Cancel, SelectedPath keeps its earlier value, and
            // that value is written back to the text box.
            VSDialog.ShowDialog();
            // Setting Text raises TextChanged, which copies the same path back into the dialog.
            txtVisualStudioDir.Text = VSDialog.SelectedPath.ToString();
        }

        private void btnRSBrowse_Click(object sender, EventArgs e)
        {
            RSDialog.ShowDialog();
            txtRSDir.Text = RSDialog.SelectedPath.ToString();
        }

        /// <summary>
        /// Keeps the dialog's path equal to whatever is typed, since the install handler reads
        /// paths only from the dialogs.
        /// </summary>
        private void txtVisualStudioDir_TextChanged(object sender, EventArgs e)
        {
            VSDialog.SelectedPath = txtVisualStudioDir.Text;
        }

        private void txtRSDir_TextChanged(object sender, EventArgs e)
        {
            RSDialog.SelectedPath = txtRSDir.Text;
        }

        /// <summary>
        /// Runs before the form is first shown. It relabels the form for the 2005 designer, asks
        /// for the report server folder at once, and fills both text boxes.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // These texts replace the ones set in InitializeComponent.
            this.Text = "MidaDex.com CRI 2005 Installer";
            btnInstallCRI2008.Text = "Install CRI 2005";
            lblVSDir.Text = "Visual Studio 2005 Private Assemblies Directory";
            RSDialog.SelectedPath = (@"C:\Program Files\Microsoft SQL Server\");
            // The dialog opens during Load, before the main window appears. It starts in the
            // folder set just above.
            RSDialog.ShowDialog();
            txtRSDir.Text = RSDialog.SelectedPath.ToString();
            // Setting the text raises TextChanged, which already updates VSDialog. The next line
            // then assigns the same value again.
            txtVisualStudioDir.Text = VSDefaultPath;
            VSDialog.SelectedPath = txtVisualStudioDir.Text;
        }
    }
}
