/*
 * Packs files from a source folder into a zip archive along with an XML manifest that lists each
 * file as a DOCUMENT inside a BULK_TRANSACTION, then moves the archive to a target folder. doit
 * does all of this in one method from an explicit file list. doit_dir chains raltetec_start,
 * raltetec_folder, raltetec_end and raltetec_move, which share the open archive, the manifest
 * writer, the loaded config and the saved working directory through fields. The per-file methods
 * write into that same shared state, so they must run after raltetec_start and before
 * raltetec_end. Both paths switch the current directory to the source folder so files can be added
 * by bare name, and they restore the saved directory when they finish; zipDir only zips matching
 * files and writes no manifest.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.IO;
using System.Data;

namespace IxvaTor
{
    /// <summary>
    /// The constructors only store paths and options, except the four-argument one, which runs
    /// zipDir at once and discards its result. The setters can change any stored option before a
    /// run.
    /// </summary>
    public class CFProcess
    {
        private string g_srcDir = "";
        private string g_targetDir = "";
        private string g_zipFile = "";
        private string g_xmlFile = "";
        private string g_csvFile = "";
        private string g_filePattern = "*.*";
        /// <summary>
        /// When false, an existing archive of the same name stops the run. doit also uses it to
        /// decide whether to replace an archive already in the target folder, while raltetec_move
        /// replaces one whatever this flag says.
        /// </summary>
        private bool g_bOverwrite;
        /// <summary>
        /// Rows from the CSV mapping loaded by raltetec_start. It is null when no CSV is used, and
        /// then raltetec_folder writes one DOC_ID per file.
        /// </summary>
        private DataTable g_dt;
        /// <summary>
        /// Manifest stream and writer for the doit_dir path. raltetec_start opens them and
        /// raltetec_end or an error path closes them; each is set to null once closed, which is
        /// what doit_dir's cleanup checks before closing again.
        /// </summary>
        private FileStream g_myFileStream;
        private StreamWriter g_myWriter;
        private string g_CONFIGURATION_FILE = "";
        /// <summary>
        /// Loaded by raltetec_start; raltetec_folder reads the maximum version count and the expiry
        /// years from it.
        /// </summary>
        private raltetecIntakeConfig g_cfg;
        /// <summary>
        /// g_zf is the archive opened by raltetec_start and committed and closed by raltetec_end.
        /// g_activeZipFile_ refers to the same object while it is open, and the add methods write
        /// through it.
        /// </summary>
        private ICSharpCode.SharpZipLib.Zip.ZipFile g_zf;
        private ICSharpCode.SharpZipLib.Zip.ZipFile g_activeZipFile_;
        /// <summary>
        /// Full source and target paths, cleared by raltetec_start and computed by raltetec_move.
        /// </summary>
        private string g_srcZip = "";
        private string g_srcXML = "";
        private string g_targetZip = "";
        private string g_targetXML = "";
        /// <summary>
        /// Working directory saved by zipDir or raltetec_start and restored when the run ends.
        /// Every step in between relies on the current directory being the source folder.
        /// </summary>
        private string g_curDir = "";
        /// <summary>
        /// The archive name with ".zip" added when it has no extension, resolved against the source
        /// folder unless rooted.
        /// </summary>
        private string g_zipFileName = "";
        /// <summary>
        /// Read only by doit; each entry is turned into a string with ToString and trimmed.
        /// </summary>
        private System.Collections.ArrayList g_fileList;
        /// <summary>
        /// doit derives the FOLDER value from the source folder's path below g_baseDir; a non-empty
        /// g_hierarchy overrides that derived value.
        /// </summary>
        private string g_baseDir ="";
        private string g_hierarchy = "";
        /// <summary>
        /// Null until setStaticAttribute is first called. It holds ready-made element text that
        /// doit writes unchanged into each DOCUMENT.
        /// </summary>
        private string g_staticAttributes ;
           
        /// <summary>
        /// Zips at once through zipDir. Its bool result is not kept, so a failed archive shows only
        /// on the console. The manifest and CSV names stay empty, so no file is excluded on their
        /// account.
        /// </summary>
        public CFProcess(string in_dir, string zipFilename, string file_pattern, bool overwrite)
        {
            g_srcDir = in_dir;
            g_zipFile = zipFilename;
            g_filePattern = file_pattern.Trim();
            g_bOverwrite = overwrite;
            zipDir();
        }

        /// <summary>
        /// A blank or whitespace pattern becomes "*.*". raltetec_process_dir reads every value set
        /// here.
        /// </summary>
        public CFProcess(string config_file, string in_dir, string out_dir, string zip_file, string xml_file, string csv_file, string file_pattern, bool overwrite)
        {
            g_CONFIGURATION_FILE = config_file;
            g_srcDir = in_dir;
            g_targetDir = out_dir;
            g_zipFile = zip_file;
            g_xmlFile = xml_file;
            g_csvFile = csv_file;
            if (file_pattern.Trim().Equals(""))
            {
                g_filePattern = "*.*";
            }
            else
            {
                g_filePattern = file_pattern.Trim();
            }
            g_bOverwrite = overwrite;
        }

        public CFProcess(string config_file, string in_dir, string out_dir, string zip_file, string xml_file, bool overwrite)
        {
            g_CONFIGURATION_FILE = config_file;
            g_srcDir = in_dir;
            g_targetDir = out_dir;
            g_zipFile = zip_file;
            g_xmlFile = xml_file;
            g_csvFile = "";
            // The pattern is left empty here. raltetec_folder passes it to GetFiles, so this object
            // suits only the per-file add methods.
            g_filePattern = "";
            g_bOverwrite = overwrite;
        }

        /// <summary>
        /// This is the only constructor that fills g_fileList, g_baseDir and g_hierarchy, all of
        /// which doit needs; doit does not read the file pattern.
        /// </summary>
        public CFProcess(string config_file, string base_dir, string source_dir, string out_dir, string folder_hierarchy, ArrayList files, string zip_file, string xml_file, string csv_file, string file_pattern, bool overwrite)
        {
            g_CONFIGURATION_FILE = config_file;
            g_baseDir = base_dir;
            g_targetDir = out_dir;
            g_srcDir = source_dir;
            g_hierarchy = folder_hierarchy;
            g_fileList = files;
            g_zipFile = zip_file;
            g_xmlFile = xml_file;
            g_csvFile = csv_file;

            if (file_pattern.Trim().Equals(""))
            {
                g_filePattern = "*.*";
            }
            else
            {
                g_filePattern = file_pattern.Trim();
            }
            g_bOverwrite = overwrite;
        }

        /// <summary>
        /// Validation runs first, so a missing folder or configuration file produces a message
        /// before anything is created. An empty string means success; any other value is the error
        /// text.
        /// </summary>
        public string raltetec_process()
        {
            
            string status = validate();
            if (!status.Equals(""))
            {
                return status;
            }

            return doit();
        }

        /// <summary>
        /// Writes the manifest and archive in one pass over g_fileList and returns "" on success or
        /// an error message. The current directory is switched to the source folder before files
        /// are touched, and it is restored before a normal return or a return from the catch.
        /// </summary>
        public string doit()
        {
            string currentFolder = "";
            string hierarchy = "";
            string srcZip = "";
            string targetZip = "";
            string tgtFilename = "";

            raltetecIntakeConfig cfg = new raltetecIntakeConfig(g_CONFIGURATION_FILE);
            if (cfg == null)
            {
                return "Could not locate " + g_CONFIGURATION_FILE;
            }

            // Saved for restoring later. From here on, relative names resolve against g_srcDir.
            currentFolder = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(g_srcDir);

            // A per-user working folder under LocalApplicationData, named after the application's
            // company and product. Archive and manifest names that contain no backslash are
            // created here.
            string userAppData = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), System.Windows.Forms.Application.CompanyName, System.Windows.Forms.Application.ProductName);
            if (!Directory.Exists(userAppData))
            {
                Directory.CreateDirectory(userAppData);
            }

            // Example: "batch" becomes "batch.zip" and, because it has no backslash, is placed
            // inside userAppData; "D:\out\batch.zip" is used as given.
            string zipFileName = g_zipFile;
            if (Path.GetExtension(zipFileName).Length == 0)
            {
                zipFileName = Path.ChangeExtension(zipFileName, ".zip");
            }
            if(!zipFileName.Contains("\\"))
            {
                zipFileName = Path.Combine(userAppData, zipFileName);
            }
            // This check runs before the manifest is opened, so a refusal creates nothing except
            // the app-data folder.
            if (!g_bOverwrite && File.Exists(zipFileName))
            {
                Console.Error.WriteLine("File {0} already exists", zipFileName);
                Directory.SetCurrentDirectory(currentFolder);
                return "File " + zipFileName + " already exists. Terminating process...";
            }

            string strXMLFile = g_xmlFile;
            // The manifest follows the same rule: a name without a backslash is placed in
            // userAppData.
            if (!strXMLFile.Contains("\\"))
            {
                strXMLFile = Path.Combine(userAppData, strXMLFile);
            }
            // FileMode.Create truncates any earlier manifest of this name, and FileShare.Read lets
            // other processes read the file while it is being written.
            FileStream myFileStream = new FileStream(strXMLFile, FileMode.Create, FileAccess.Write, FileShare.Read);
            StreamWriter myWriter = new StreamWriter(myFileStream);
            try
            {
                using (ICSharpCode.SharpZipLib.Zip.ZipFile zf = ICSharpCode.SharpZipLib.Zip.ZipFile.Create(zipFileName))
                {
                    myWriter.WriteLine("<?xml version='1.0'?>");
                    myWriter.WriteLine("<BULK_TRANSACTION>");
                    myWriter.WriteLine("  <CUSTOMER>" + encodeForCIM(cfg.pProducerName) + "</CUSTOMER>");
                    myWriter.WriteLine("  <PRODUCER>");
                    myWriter.WriteLine("    <PRODUCER_EMAIL>" + encodeForCIM(cfg.pProducerEmail) + "</PRODUCER_EMAIL>");
                    myWriter.WriteLine("    <PRODUCER_PHONE>" + encodeForCIM(cfg.pProducerPhone) + "</PRODUCER_PHONE>");
                    myWriter.WriteLine("  </PRODUCER>");
                    myWriter.WriteLine("  <BATCH>");
                    myWriter.WriteLine("    <BATCH_ID>RalraVio_CI_" + DateTime.Now.Ticks.ToString() + "</BATCH_ID>");
                    myWriter.WriteLine("    <LOAD>");
                    // From here, entries are queued, and their contents are read and written only
                    // at CommitUpdate.
                    zf.BeginUpdate();

                    // Full, lower-cased paths of the archive, manifest and CSV, so the loop never
                    // packs its own output even when the list names those files. The CSV name
                    // resolves against the source folder because of the directory switch above.
                    List<string> ignoreFile = new List<string>();
                    if ((zipFileName != null) && (zipFileName.Trim().Length > 0))
                    {
                        ignoreFile.Add(new FileInfo(zipFileName.Trim()).FullName.ToLower());
                    }
                    if ((strXMLFile != null) && (strXMLFile.Trim().Length > 0))
                    {
                        ignoreFile.Add(new FileInfo(strXMLFile.Trim()).FullName.ToLower());
                    }
                    if((g_csvFile != null) && (g_csvFile.Trim().Length >0))
                    {
                        ignoreFile.Add(new FileInfo(g_csvFile.Trim()).FullName.ToLower());
                    }
                    // Entries that are not existing files are skipped without a message. Relative
                    // entries are looked up in the source folder.
                    for (int i = 0; i < g_fileList.Count; i++)
                    {
                        string filename = g_fileList[i].ToString().Trim();
                        if (File.Exists(filename))
                        {
                            if (ignoreFile.Contains(new FileInfo(filename).FullName.ToLower()))
                            {
                                continue;
                            }

                            myWriter.WriteLine("      <DOCUMENT>");
                            // DOC_ID holds the list entry as given, so a full path stays a full
                            // path.
                            myWriter.WriteLine("        <DOC_ID>" + encodeForCIM(filename) + "</DOC_ID>");

                            tgtFilename = filename;

                            // Files ending in .xml, in any case, are packed under a name with
                            // ".txt" appended; for example, "data.xml" becomes "data.xml.txt".
                            if (Path.GetExtension(filename).Equals(".xml", StringComparison.CurrentCultureIgnoreCase))
                            {
                                tgtFilename = filename + ".txt";
                            }

                            myWriter.WriteLine("        <IMAGE>");
                            myWriter.WriteLine("          <IMAGE_PATH>" + encodeForCIM(tgtFilename) + "</IMAGE_PATH>");
                            myWriter.WriteLine("        </IMAGE>");
                            // Example: base "C:\in" and source "C:\in\A\B" give "A/B", while equal
                            // folders give an empty folder value.
                            if (g_baseDir.Trim().Equals(g_srcDir.Trim()))
                            {
                                hierarchy = "";
                            }
                            else
                            {
                                hierarchy = g_srcDir.Replace(g_baseDir + Path.DirectorySeparatorChar, "");
                                hierarchy = hierarchy.Replace(Path.DirectorySeparatorChar, '/');
                            }
                            Console.WriteLine("CFProcess tgtFolder="+hierarchy);
                            myWriter.WriteLine("        <DCTM_LOCATION>");
                            if (g_hierarchy.Equals(""))
                            {
                                myWriter.WriteLine("          <FOLDER>" + encodeForCIM(hierarchy) + "</FOLDER>");
                            }
                            else
                            {
                                myWriter.WriteLine("          <FOLDER>" + encodeForCIM(g_hierarchy) + "</FOLDER>");
                            }
                            myWriter.WriteLine("        </DCTM_LOCATION>");
                            myWriter.WriteLine("        <LOGICAL_DOC_TYPE>");
                            myWriter.WriteLine("          <LOGICAL_DOC_TYPE_ID>1101</LOGICAL_DOC_TYPE_ID>");
                            myWriter.WriteLine("        </LOGICAL_DOC_TYPE>");
                            myWriter.WriteLine("        <Document>");
                            myWriter.WriteLine("          <ATTRIBUTES>");
                            // The date is today pushed forward by the configured number of years.
                            // For example, with 3 years on 5 March 2024 the value is "3/5/2027",
                            // and 29 February lands on 28 February. Month and day are not zero-padded.
                            DateTime expires = DateTime.Now.AddYears(cfg.pExpirationYears);
                            myWriter.WriteLine("            <expiration_date type=\"date\" format=\"MM/dd/yyy\">" + (expires.Month) + "/" + (expires.Day) + "/" + (expires.Year) + "</expiration_date>");

                            // Written as one raw line; setStaticAttribute escaped only the values,
                            // not the keys.
                            if (g_staticAttributes != null)
                            {
                                myWriter.WriteLine(g_staticAttributes);
                            }
                            myWriter.WriteLine("          </ATTRIBUTES>");
                            myWriter.WriteLine("        </Document>");
                            // Any other permission type writes no SECURITY element.
                            if (cfg.pPermissionType == "Restrict to Owner")
                            {
                                myWriter.WriteLine("        <SECURITY>");
                                myWriter.WriteLine("          <SECURITY_SCHEMA>USER</SECURITY_SCHEMA>");
                                myWriter.WriteLine("        </SECURITY>");
                            }
                            else if (cfg.pPermissionType == "Inherit from Folder")
                            {
                                myWriter.WriteLine("        <SECURITY>");
                                myWriter.WriteLine("          <SECURITY_SCHEMA>FOLDER</SECURITY_SCHEMA>");
                                myWriter.WriteLine("        </SECURITY>");
                            }

                            myWriter.WriteLine("      </DOCUMENT>");
                            Console.WriteLine("adding: " + filename);
                            // A renamed file is moved to its .txt name, committed, and only then
                            // moved back, because the archive reads a queued file's contents at
                            // CommitUpdate. Moving it back before the commit would make that read
                            // fail. The update is reopened afterwards for the next file.
                            if (!filename.Equals(tgtFilename))
                            {
                                File.Move(filename, tgtFilename);
                                zf.Add(tgtFilename);
                                zf.CommitUpdate();
                                File.Move(tgtFilename, filename);
                                zf.BeginUpdate();
                            }
                            else
                            {
                                zf.Add(tgtFilename);
                            }
                        }
                    }
                    myWriter.WriteLine("    </LOAD>");
                    myWriter.WriteLine("  </BATCH>");
                    myWriter.WriteLine("</BULK_TRANSACTION>");
                    // The manifest is closed before it is added, so its complete contents are on
                    // disk when the commit reads it.
                    myWriter.Close();
                    myFileStream.Close();
                    myWriter = null;
                    myFileStream = null;
                    // Commits the queued documents first; the manifest then goes in through a
                    // separate update.
                    zf.CommitUpdate();
                    zf.BeginUpdate();
                    Console.WriteLine("adding: " + strXMLFile);
                    FileInfo fi = new FileInfo(strXMLFile);
                    // Switching to the manifest's folder lets it be added by bare name, so its
                    // entry carries no directory path. The saved directory is restored further
                    // down.
                    Directory.SetCurrentDirectory(fi.DirectoryName);
                    zf.Add(fi.Name);
                    zf.CommitUpdate();
                    // The manifest file is removed once it is inside the archive.
                    if (File.Exists(strXMLFile))
                    {
                        File.Delete(strXMLFile);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during the archive work returns the exception text; the archive may
                // be left partly written.
                Console.WriteLine("Problem creating archive - '{0}'", ex.Message);
                Directory.SetCurrentDirectory(currentFolder);
                cfg = null;
                // Both are already closed when the manifest's own commit fails.
                if (myWriter != null) myWriter.Close();
                if (myFileStream != null) myFileStream.Close();
                myWriter = null;
                myFileStream = null;
                return ex.Message;
            }

            cfg = null;

            // Path.Combine returns its second argument when that argument is rooted, so for an
            // archive placed in userAppData, srcZip is simply that path.
            srcZip = Path.Combine(g_srcDir, zipFileName);

            // Only the archive's file name is kept; for example, an archive "batch.zip" and target
            // "D:\drop" give "D:\drop\batch.zip".
            targetZip = Path.Combine(g_targetDir, Path.GetFileName(zipFileName));

            if (File.Exists(srcZip))
            {
                // The archive first goes to a ".tmp" name in the target folder and is then
                // renamed, so the final name appears only once the file is fully in place.
                // With overwrite, an archive of the same name from an earlier run is replaced;
                // otherwise File.Move throws if either destination already exists.
                if (g_bOverwrite && File.Exists(targetZip))
                {
                    File.Delete(targetZip);
                }
                File.Move(srcZip, targetZip + ".tmp");
                File.Move(targetZip + ".tmp", targetZip);
            }

            if (File.Exists(srcZip))
            {
                File.Delete(srcZip);
            }

            Directory.SetCurrentDirectory(currentFolder);

            Console.WriteLine("Done");

            return "";
        }
        /// <summary>
        /// Runs the same validation as raltetec_process, then the staged doit_dir run; an empty
        /// string means success.
        /// </summary>
        public string raltetec_process_dir()
        {
            string status = validate();
            if (!status.Equals(""))
            {
                return status;
            }

            // A failed archive comes back as a message, like the other failures.
            if (!doit_dir())
            {
                return "Problem creating archive of " + g_srcDir + ". Terminating process...";
            }

            return "";
        }

        /// <summary>
        /// Each setter replaces one stored option and takes effect on the next run, since every
        /// step reads the fields directly. setFilePattern stores its value as given, without the
        /// trimming and "*.*" default the constructors apply.
        /// </summary>
        public void setConfigurationFile(string cfgFile)
        {
            g_CONFIGURATION_FILE = cfgFile;
        }
        public void setSourceDir(string srcDir)
        {
            g_srcDir = srcDir;
        }
        public void setTargetDir(string targetDir)
        {
            g_targetDir = targetDir;
        }
        public void setZipFile(string zipFile)
        {
            g_zipFile = zipFile;
        }
        public void setXMLFile(string xmlFile)
        {
            g_xmlFile = xmlFile;
        }
        public void setCSVFile(string csvFile)
        {
            g_csvFile = csvFile;
        }
        public void setFilePattern(string filePattern)
        {
            g_filePattern = filePattern;
        }
        public void setOverwriteFlag(bool overwrite_flag)
        {
            g_bOverwrite = overwrite_flag;
        }
        /// <summary>
        /// Appends one element per call with no separator. The key is written unescaped, and a
        /// repeated key gives a repeated element; for example, ("dept", "R&amp;D") appends
        /// "&lt;dept&gt;R&amp;amp;D&lt;/dept&gt;".
        /// </summary>
        public void setStaticAttribute(string key, string value)
        {
            if (g_staticAttributes == null)
            {
                g_staticAttributes = "";
            }

            g_staticAttributes += "<" + key + ">" + encodeForCIM(value) + "</" + key + ">";
        }

        /// <summary>
        /// Checks the source folder, the target folder and the configuration file, in that order.
        /// It returns the message for the first one missing, or "" when all three exist.
        /// </summary>
        public string validate()
        {

            if (!Directory.Exists(g_srcDir))
            {
                return g_srcDir + " does not exist. Terminating process...";
            }

            if (!Directory.Exists(g_targetDir))
            {
                return g_targetDir + " does not exist. Terminating process...";
            }

            if (!File.Exists(g_CONFIGURATION_FILE))
            {
                return g_CONFIGURATION_FILE + " does not exist. Terminating process...";
            }

            return "";
        }

        /// <summary>
        /// Steps must run in this order: start opens the manifest and zip, folder adds entries, end
        /// closes the manifest and commits, and move relocates the archive; each runs only when the
        /// one before succeeded. Cleanup and restoring the directory always run afterwards, even
        /// after an exception.
        /// </summary>
        public bool doit_dir()
        {
            bool bReturn = true;
            try
            {
                bReturn = raltetec_start() && raltetec_folder() && raltetec_end() && raltetec_move();

            }
            catch (Exception ex)
            {
                Console.WriteLine("Problem creating archive - '{0}'", ex.Message);
                bReturn = false;
            }
            // This cleanup runs whether the chain succeeded, stopped early or threw; each object
            // is closed only if a step left it open.
            g_cfg = null;
            if (g_zf != null)
            {
                g_zf.Close();
                g_zf = null;
            }
            if (g_myWriter != null)
            {
                g_myWriter.Close();
                g_myWriter = null;
            }
            if (g_myFileStream != null)
            {
                g_myFileStream.Close();
                g_myFileStream = null;
            }

            // g_curDir was captured by raltetec_start. If that step failed before setting it, the
            // value is "", and SetCurrentDirectory throws here.
            Directory.SetCurrentDirectory(g_curDir);

            Console.WriteLine("Done");


            return bReturn;
        }

        /// <summary>
        /// Zips the files matching g_filePattern in the source folder, writing no manifest. It
        /// skips names equal to the stored archive, manifest or CSV names, ignoring case and
        /// surrounding spaces. It returns false when the archive exists without overwrite or when a
        /// step throws; on success the current directory is left at the source folder.
        /// </summary>
        public bool zipDir()
        {
            g_activeZipFile_ = null;
            g_curDir = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(g_srcDir);

            g_zipFileName = g_zipFile;
            if (Path.GetExtension(g_zipFileName).Length == 0)
            {
                g_zipFileName = Path.ChangeExtension(g_zipFileName, ".zip");
            }
            // The existence check resolves against the source folder, which is where the archive
            // is created.
            if (!g_bOverwrite && File.Exists(g_zipFileName))
            {
                Console.Error.WriteLine("File {0} already exists", g_zipFileName);
                Directory.SetCurrentDirectory(g_curDir);
                return false;
            }
            g_dt = null;

            try
            {
                DirectoryInfo dir = new DirectoryInfo(g_srcDir);
                FileInfo[] files = dir.GetFiles(g_filePattern);
                g_zf = ICSharpCode.SharpZipLib.Zip.ZipFile.Create(g_zipFileName);
                g_zf.BeginUpdate();
                foreach (FileInfo file in files)
                {
                    if ((!file.Name.Trim().ToLower().Equals(g_zipFile.Trim().ToLower())) &&
                        (!file.Name.Trim().ToLower().Equals(g_xmlFile.Trim().ToLower())) &&
                        (!file.Name.Trim().ToLower().Equals(g_csvFile.Trim().ToLower()))
                        )
                    {
                        Console.WriteLine("adding: " + file.Name);
                        // The bare name resolves against the current directory, which is the
                        // source folder, so entry names carry no directory path.
                        g_zf.Add(file.Name);

                    }
                }
                g_zf.CommitUpdate();
                g_zf.Close();
                g_zf = null;
            }
            catch (Exception ex)
            {

                Console.WriteLine("Problem creating archive - '{0}'", ex.Message);
                if (g_zf != null)
                {
                    g_zf.Close();
                    g_zf = null;
                }
                Directory.SetCurrentDirectory(g_curDir);
                return false;
            }
            return true;
        }
        /// <summary>
        /// First stage of doit_dir: it resets the path fields, loads the config, enters the source
        /// folder, loads an optional CSV, opens the manifest and the archive, and writes the
        /// manifest header. It returns false when the archive exists without overwrite or when
        /// creating the archive throws.
        /// </summary>
        public bool raltetec_start()
        {
            g_curDir = "";
            g_srcZip = "";
            g_srcXML = "";
            g_targetZip = "";
            g_targetXML = "";
            g_cfg = new raltetecIntakeConfig(g_CONFIGURATION_FILE);
            if (g_cfg == null)
            {
                return false;
            }
            g_activeZipFile_ = null;
            g_curDir = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(g_srcDir);

            g_zipFileName = g_zipFile;
            if (Path.GetExtension(g_zipFileName).Length == 0)
            {
                g_zipFileName = Path.ChangeExtension(g_zipFileName, ".zip");
            }
            if (!g_bOverwrite && File.Exists(g_zipFileName))
            {
                Console.Error.WriteLine("File {0} already exists", g_zipFileName);
                Directory.SetCurrentDirectory(g_curDir);
                return false;
            }
            // A CSV mapping is loaded only when a name is given and the file exists. Otherwise
            // g_dt is cleared so raltetec_folder writes no extra IDs.
            if (!g_csvFile.Trim().Equals(""))
            {
                if (File.Exists(g_csvFile))
                {
                    LoadCSVFile(g_csvFile);
                }
                else
                {
                    g_dt = null;
                }
            }
            else
            {
                g_dt = null;
            }
            // Opened outside the try, so a failure here reaches doit_dir's catch, whose cleanup
            // closes whatever was already opened. A relative g_xmlFile is created in the source
            // folder.
            g_myFileStream = new FileStream(g_xmlFile, FileMode.Create, FileAccess.Write, FileShare.Read);
            g_myWriter = new StreamWriter(g_myFileStream);

            try
            {

                g_zf = ICSharpCode.SharpZipLib.Zip.ZipFile.Create(g_zipFileName);


                g_myWriter.WriteLine("<?xml version='1.0'?>");
                g_myWriter.WriteLine("<BULK_TRANSACTION>");
                g_myWriter.WriteLine("  <CUSTOMER>" + encodeForCIM(g_cfg.pProducerName)+"</CUSTOMER>");
                g_myWriter.WriteLine("  <PRODUCER>");
                g_myWriter.WriteLine("    <PRODUCER_EMAIL>" + encodeForCIM(g_cfg.pProducerEmail) + "</PRODUCER_EMAIL>");
                g_myWriter.WriteLine("    <PRODUCER_PHONE>" + encodeForCIM(g_cfg.pProducerPhone) + "</PRODUCER_PHONE>");
                g_myWriter.WriteLine("  </PRODUCER>");
                g_myWriter.WriteLine("  <BATCH>");
                g_myWriter.WriteLine("    <BATCH_ID>RalraVio_CI_"+DateTime.Now.Ticks.ToString()+"</BATCH_ID>");
                g_myWriter.WriteLine("    <LOAD>");
                g_zf.BeginUpdate();
                // From here, the add methods and raltetec_end write through g_activeZipFile_.
                g_activeZipFile_ = g_zf;
     

            }
            catch (Exception ex)
            {

                Console.WriteLine("Problem creating archive - '{0}'", ex.Message);
                Directory.SetCurrentDirectory(g_curDir);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes a DOCUMENT for each matching file in the source folder and queues the file by
        /// bare name; nothing is committed until raltetec_end. On failure it closes the manifest
        /// and returns false, so doit_dir runs no later stage.
        /// </summary>
        public bool raltetec_folder()
        {

            try
            {
                DirectoryInfo dir = new DirectoryInfo(g_srcDir);
                FileInfo[] files = dir.GetFiles(g_filePattern);
                
                object[] items = null;
                foreach (FileInfo file in files)
                {
                    if ((!file.Name.Trim().ToLower().Equals(g_zipFile.Trim().ToLower())) &&
                        (!file.Name.Trim().ToLower().Equals(g_xmlFile.Trim().ToLower())) &&
                        (!file.Name.Trim().ToLower().Equals(g_csvFile.Trim().ToLower()))
                        )
                    {
                        g_myWriter.WriteLine("      <DOCUMENT>");
                        g_myWriter.WriteLine("        <DOC_ID>" + encodeForCIM(file.Name) + "</DOC_ID>");
                        // Each CSV row with more than two columns whose first column matches the
                        // file name, ignoring case, adds another DOC_ID taken from its second
                        // column. Rows with two or fewer columns never match; for example, the row
                        // "a.pdf,4711,x" gives a.pdf a second DOC_ID of 4711.
                        if (g_dt != null)
                        {
                            foreach (DataRow row in g_dt.Rows)
                            {

                                items = row.ItemArray;
                                if (items.Length > 2)
                                {
                                    if (items[0].ToString().ToLower().Equals(file.Name.ToLower()))
                                    {
                                        g_myWriter.WriteLine("        <DOC_ID>" + encodeForCIM(items[1].ToString()) + "</DOC_ID>");
                                    }

                                }
                            }
                        }
                        g_myWriter.WriteLine("        <IMAGE>");
                        g_myWriter.WriteLine("          <IMAGE_PATH>" + encodeForCIM(file.Name) + "</IMAGE_PATH>");
                        g_myWriter.WriteLine("        </IMAGE>");
                        g_myWriter.WriteLine("        <DCTM_LOCATION>");
                        // The folder here is a fixed value, unlike in doit and the per-file
                        // methods.
                        g_myWriter.WriteLine("          <FOLDER>My Folder Hierarchy</FOLDER>");
                        g_myWriter.WriteLine("        </DCTM_LOCATION>");
                        g_myWriter.WriteLine("        <LOGICAL_DOC_TYPE>");
                        g_myWriter.WriteLine("          <LOGICAL_DOC_TYPE_ID>1101</LOGICAL_DOC_TYPE_ID>");
                        g_myWriter.WriteLine("        </LOGICAL_DOC_TYPE>");
                        g_myWriter.WriteLine("        <Document>");
                        g_myWriter.WriteLine("          <ATTRIBUTES>");
                        g_myWriter.WriteLine("            <max_versions>" + g_cfg.pMaxVersions + "</max_versions>");
                        // This uses DateTime's default string form, which follows the current
                        // culture, unlike the month/day/year form built in doit.
                        g_myWriter.WriteLine("            <expiration_date>" + DateTime.Now.AddYears(g_cfg.pExpirationYears) + "</expiration_date>");
                        g_myWriter.WriteLine("          </ATTRIBUTES>");
                        g_myWriter.WriteLine("        </Document>");
                        g_myWriter.WriteLine("      </DOCUMENT>");
                        Console.WriteLine("adding: " + file.Name);
                        g_activeZipFile_.Add(file.Name);

                    }
                }

            }
            catch (Exception ex)
            {

                Console.WriteLine("Problem creating archive - '{0}'", ex.Message);
                Directory.SetCurrentDirectory(g_curDir);
                g_cfg = null;
                g_myWriter.Close();
                g_myFileStream.Close();
                g_myWriter = null;
                g_myFileStream = null;
                return false;

            }

            return true;
        }
        /// <summary>
        /// Writes a complete DOCUMENT for one file, with props as its attributes, and queues the
        /// file. It needs raltetec_start before it and raltetec_end afterwards to commit. Only the
        /// exact text "USER" gives USER security; anything else gives FOLDER, and a null security
        /// throws before the try.
        /// </summary>
        public bool raltetec_add_file(string filename, string hierarchy, Hashtable props, string security)
        {
            FileInfo fi = null;
            string sSecurity = "FOLDER";
            if (!security.Equals("") && security.Equals("USER"))
            {
                sSecurity = "USER";
            }
            try
            {
                fi = new FileInfo(filename);
                g_myWriter.WriteLine("      <DOCUMENT>");
                g_myWriter.WriteLine("        <DOC_ID>" + encodeForCIM(fi.Name) + "</DOC_ID>");
                g_myWriter.WriteLine("        <IMAGE>");
                g_myWriter.WriteLine("          <IMAGE_PATH>" + encodeForCIM(fi.Name) + "</IMAGE_PATH>");
                g_myWriter.WriteLine("        </IMAGE>");
                g_myWriter.WriteLine("        <DCTM_LOCATION>");
                g_myWriter.WriteLine("          <FOLDER>" + encodeForCIM(hierarchy ?? "") + "</FOLDER>");
                g_myWriter.WriteLine("        </DCTM_LOCATION>");
                g_myWriter.WriteLine("        <LOGICAL_DOC_TYPE>");
                g_myWriter.WriteLine("          <LOGICAL_DOC_TYPE_ID>1101</LOGICAL_DOC_TYPE_ID>");
                g_myWriter.WriteLine("        </LOGICAL_DOC_TYPE>");

                // The Document element is written only when there is at least one property.
                // Hashtable key order is not defined, so attribute order can vary. Keys are
                // written unescaped and must be strings, otherwise the loop's cast throws and the
                // catch below handles it.
                if ((props != null) && (props.Count > 0))
                {
                    g_myWriter.WriteLine("        <Document>");
                    g_myWriter.WriteLine("          <ATTRIBUTES>");
                    ArrayList arr = new ArrayList(props.Keys);
                    foreach (string key in arr)
                    {
                        g_myWriter.WriteLine("            <" + key + ">" + encodeForCIM(Convert.ToString(props[key]) ?? "") + "</" + key + ">");
                    }
                    g_myWriter.WriteLine("          </ATTRIBUTES>");
                    g_myWriter.WriteLine("        </Document>");
                }
                g_myWriter.WriteLine("        <SECURITY>");
                g_myWriter.WriteLine("          <SECURITY_SCHEMA>" + sSecurity + "</SECURITY_SCHEMA>");
                g_myWriter.WriteLine("        </SECURITY>");
                g_myWriter.WriteLine("      </DOCUMENT>");
                Console.WriteLine("adding: " + filename);
                // The entry takes the bare name, the IMAGE_PATH written above.
                g_activeZipFile_.Add(filename, fi.Name);

            }
            catch (Exception ex)
            {

                // A failure here closes the manifest, so no later add and no raltetec_end can
                // write to it.
                Console.WriteLine("Problem adding " + filename + " to archive - '{0}'", ex.Message);
                Directory.SetCurrentDirectory(g_curDir);
                g_cfg = null;
                g_myWriter.Close();
                g_myFileStream.Close();
                g_myWriter = null;
                g_myFileStream = null;
                return false;

            }
            fi = null;
            return true;
        }

        /// <summary>
        /// This opens a DOCUMENT and must be paired with raltetec_add_file_end using the same hasProps
        /// value, or the ATTRIBUTES and Document tags will not balance.
        /// </summary>
        public bool raltetec_add_file_start(string filename, string hierarchy, string security, bool hasProps)
        {
            FileInfo fi = null;
            try
            {
                // No file is queued here; raltetec_add_file_end adds it after the properties have
                // been written.
                fi = new FileInfo(filename);
                g_myWriter.WriteLine("      <DOCUMENT>");
                g_myWriter.WriteLine("        <DOC_ID>" + encodeForCIM(fi.Name) + "</DOC_ID>");
                g_myWriter.WriteLine("        <IMAGE>");
                g_myWriter.WriteLine("          <IMAGE_PATH>" + encodeForCIM(fi.Name) + "</IMAGE_PATH>");
                g_myWriter.WriteLine("        </IMAGE>");
                g_myWriter.WriteLine("        <DCTM_LOCATION>");
                g_myWriter.WriteLine("          <FOLDER>" + encodeForCIM(hierarchy ?? "") + "</FOLDER>");
                g_myWriter.WriteLine("        </DCTM_LOCATION>");
                g_myWriter.WriteLine("        <LOGICAL_DOC_TYPE>");
                g_myWriter.WriteLine("          <LOGICAL_DOC_TYPE_ID>1101</LOGICAL_DOC_TYPE_ID>");
                g_myWriter.WriteLine("        </LOGICAL_DOC_TYPE>");

                if (hasProps)
                {
                    g_myWriter.WriteLine("        <Document>");
                    g_myWriter.WriteLine("          <ATTRIBUTES>");
                }

            }
            catch (Exception ex)
            {
                // Unlike the other add methods, this catch only restores the directory and leaves
                // the manifest and archive open.
                Console.WriteLine("Problem adding " + filename + " to archive - '{0}'", ex.Message);
                Directory.SetCurrentDirectory(g_curDir);
               
                return false;

            }
            fi = null;
            return true;
        }

        /// <summary>
        /// Writes one attribute element between raltetec_add_file_start and raltetec_add_file_end.
        /// Text after the first space in key appears only in the opening tag; for example, key
        /// "expiration_date type=\"date\"" gives that opening tag and a closing
        /// "&lt;/expiration_date&gt;". The key is not escaped, and a null value is written as empty
        /// text.
        /// </summary>
        public void raltetec_add_file_prop(string key, string value)
        {

            int pos = key.IndexOf(' ');
            if (pos == -1)
            {
                pos = key.Length;
            }

            g_myWriter.WriteLine("            <" + key + ">" + encodeForCIM(value ?? "") + "</" + key.Substring(0, pos) + ">");

        }

        public bool raltetec_add_file_end(string filename, string hierarchy, string security, bool hasProps)
        {
            
            // Uses the same rule as raltetec_add_file: only "USER" gives USER, and a null security
            // throws here.
            string sSecurity = "FOLDER";
            if (!security.Equals("") && security.Equals("USER"))
            {
                sSecurity = "USER";
            }
            try
            {
                if (hasProps)
                {
                    g_myWriter.WriteLine("          </ATTRIBUTES>");
                    g_myWriter.WriteLine("        </Document>");
                }

                g_myWriter.WriteLine("        <SECURITY>");
                g_myWriter.WriteLine("          <SECURITY_SCHEMA>" + sSecurity + "</SECURITY_SCHEMA>");
                g_myWriter.WriteLine("        </SECURITY>");
                g_myWriter.WriteLine("      </DOCUMENT>");
                FileInfo fi = new FileInfo(filename);
                // Only the bare name is added, so the file must be in the current directory, which
                // raltetec_start set to the source folder.
                g_activeZipFile_.Add(fi.Name);

            }
            catch (Exception ex)
            {

                Console.WriteLine("Problem adding " + filename + " to archive - '{0}'", ex.Message);
                Directory.SetCurrentDirectory(g_curDir);
                g_cfg = null;
                g_myWriter.Close();
                g_myFileStream.Close();
                g_myWriter = null;
                g_myFileStream = null;
                return false;

            }
            return true;
        }
        /// <summary>
        /// Closes the manifest, adds it to the archive by bare name, commits every queued entry in
        /// one update, then deletes the manifest file and closes the archive. The manifest is
        /// closed first so the commit reads its full contents. It returns false on any failure, and
        /// the archive may then be partial.
        /// </summary>
        public bool raltetec_end()
        {
   
            try
            {
                g_myWriter.WriteLine("    </LOAD>");
                g_myWriter.WriteLine("  </BATCH>");
                g_myWriter.WriteLine("</BULK_TRANSACTION>");
                g_myWriter.Close();
                g_myFileStream.Close();
                g_myWriter = null;
                g_myFileStream = null;

                Console.WriteLine("adding: " + g_xmlFile);
                FileInfo fi = new FileInfo(g_xmlFile);
                g_activeZipFile_.Add(fi.Name);
                fi = null;
                g_zf.CommitUpdate();
                if (File.Exists(g_xmlFile))
                {
                    File.Delete(g_xmlFile);
                }
                g_zf.Close();
                g_zf = null;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Problem creating archive - '{0}'", ex.Message);
                Directory.SetCurrentDirectory(g_curDir);
                g_cfg = null;
                // Both are already closed when adding or committing the manifest fails.
                if (g_myWriter != null) g_myWriter.Close();
                if (g_myFileStream != null) g_myFileStream.Close();
                g_myWriter = null;
                g_myFileStream = null;
                return false;
            }

            g_cfg = null;
            return true;
        }
        /// <summary>
        /// Moves the archive from the source folder to the target folder through a ".tmp" name,
        /// then restores the saved directory. An existing target archive is deleted first, whatever
        /// g_bOverwrite says. File errors throw to doit_dir; otherwise the method returns true.
        /// </summary>
        public bool raltetec_move()
        {
            // Path.Combine keeps a rooted name unchanged; a relative name is taken as lying in the
            // source folder.
            g_srcZip = Path.Combine(g_srcDir, g_zipFileName);
            g_srcXML = Path.Combine(g_srcDir, g_xmlFile);

            g_targetZip = Path.Combine(g_targetDir, g_zipFileName);
            g_targetXML = Path.Combine(g_targetDir, g_xmlFile);
            if (File.Exists(g_targetZip))
            {
                File.Delete(g_targetZip);
            }
            if (File.Exists(g_srcZip))
            {
                File.Move(g_srcZip, g_targetZip + ".tmp");

                File.Move(g_targetZip + ".tmp", g_targetZip);

            }

            if (File.Exists(g_srcZip))
            {
                File.Delete(g_srcZip);
            }

            Directory.SetCurrentDirectory(g_curDir);
            return true;
        }
        /// <summary>
        /// Fills g_dt only for names ending in .csv, ignoring case; for any other name g_dt keeps
        /// its previous value.
        /// </summary>
        private void LoadCSVFile(string csv_file)
        {
            if (csv_file.ToLower().Trim().EndsWith(".csv"))
            {
                CSVToDataTableClass ctv = new CSVToDataTableClass();
                g_dt = ctv.Convert(csv_file, "MyTable", ",");
            }

        }


        /// <summary>
        /// Escapes the five XML special characters so text can be placed inside the manifest's
        /// elements.
        /// </summary>
        string encodeForCIM(string raw)
        {
            // Ampersand must be replaced first; doing it later would re-escape the "&" of entities
            // already produced, e.g. "<" would end up as "&amp;lt;". A null input throws here, so
            // callers that may hold null pass "?? """ first.
            return raw.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("'", "&apos;").Replace("\"", "&quot;");
        }
    }
}
