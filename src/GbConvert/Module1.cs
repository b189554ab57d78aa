/*
 * Command-line converter that reads genealogy files through GenBridge and writes each one out as a
 * GEDCOM document. main expands a wildcard argument into a file list and opens an optional
 * append-mode log. For each file it unpacks a ZIP archive into a temporary folder, calls
 * ConvertOne, and then deletes that folder and its temp file. ConvertOne loads individuals and
 * builds families in a FamilyTracker from parent links and from marriage or divorce events. It
 * moves shared events onto those families and exports individuals, families, sources and
 * repositories in that order. Special arguments (-dump, -f, or -d first) send the call to dumpmain
 * for a single debug or date-parsing pass.
 */
using System;
using System.Text;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

namespace GbConvert
{
    internal class Module1
    {
        [DllImport("Gbfunc.dll", EntryPoint="GbTagTypeDirect")]
        public static extern int GbTagTypeDirect(int Index, StringBuilder Dest, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbWitness")]
        public static extern int GbWitness(int First, StringBuilder Dest, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbTask")]
        public static extern int GbTask(int First, StringBuilder Dest, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbRepository")]
        public static extern int GbRepository(int First, StringBuilder Dest, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbSource")]
        public static extern int GbSource(int First, StringBuilder Dest, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbCitation")]
        public static extern int GbCitation(int First, StringBuilder Dest, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbPlaces")]
        public static extern int GbPlaces(int First, StringBuilder Dest, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbTagType")]
        public static extern int GbTagType(int First, StringBuilder Dest, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbExhibit")]
        public static extern int GbExhibit(int First, StringBuilder Dest, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbRelative")]
        public static extern int GbRelative(int First, StringBuilder Dest, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbName")]
        public static extern int GbName(int First, StringBuilder Dest, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbEvent")]
        public static extern int GbEvent(int First, StringBuilder Dest, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbIndiv")]
        public static extern int GbIndiv(int RecNo, StringBuilder Dest, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbClose")]
        public static extern int GbClose(StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbOpen")]
        public static extern int GbOpen(string FileName, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbInit")]
        public static extern int GbInit(int d_t, int b_size, StringBuilder Dest, StringBuilder aMessage);


        [DllImport("Gbfunc.dll", EntryPoint="GbClean")]
        public static extern int GbClean(StringBuilder aMessage);


        internal static unsafe int showstatus(string func, int res, sbyte* b, sbyte* m)
        {
            string buf = new string(b);
            string msg = new string(m);
            System.Console.WriteLine((string.Concat((func + ": Res: "), res.ToString()) + " buf ") + buf + " msg " + msg);
            return 0;
        }


        /// <summary>
        /// Returns a fresh list on each call, so a caller may change it without affecting later
        /// calls.
        /// </summary>
        internal static ArrayList FamilyTags()
        {
            ArrayList tags = new ArrayList();
            tags.Add("MARR");
            tags.Add("DIV");
            tags.Add("NCHI");
            tags.Add("ENGA");
            tags.Add("MARB");
            tags.Add("MARC");
            tags.Add("MARL");
            tags.Add("MARS");
            tags.Add("DIVF");
            tags.Add("ANUL");
            return tags;
        }


        /// <summary>
        /// Converts one input file and returns 0 on every normal path; failures surface as
        /// exceptions, which main counts. startAt is the first record number handed to the bridge,
        /// and maxcount caps how many individuals are loaded, with 0 meaning no limit. outfile also
        /// acts as a mode switch: "-dump" prints every individual and "-f" prints one father|mother
        /// line per family, and neither writes a file. infileOrg is used only in messages, so an
        /// archive is reported by its own name rather than by the extracted file.
        /// </summary>
        internal static int ConvertOne(string infile, string outfile, int startAt, int maxcount, TextWriter logWriter, string infileOrg)
        {
            GbConvert.Indiv indiv = null;
            GEDCOM.FamilyTracker aFamilyTracker = null;
            int mCount;
            GbConvert.GenBridge mBridge = null;
            GEDCOM.Document aDoc = null;
            Hashtable indivs = null;
            ArrayList individuals = null;
            ArrayList familyTags = null;
            aFamilyTracker = new GEDCOM.FamilyTracker();
            // The bridge is created before the try, so a failed construction has nothing to close;
            // every later path, including the early returns, reaches Close in the finally block.
            mBridge = new GbConvert.GenBridge(infile);
            try
            {
                // FDB input is skipped but reported as success (0), so main does not count it as a
                // failure.
                if ((mBridge.Format == "FDB"))
                {
                    System.Console.WriteLine("WARN: Converter skipping FDB file {0}", infileOrg);
                    if ((logWriter != null))
                    {
                        logWriter.WriteLine("Converter skipping FDB file {0}", infileOrg);
                        logWriter.Flush();
                    }
                    return 0;
                }
                if ((logWriter != null))
                {
                    logWriter.WriteLine("Converting {0} -> {1}", infileOrg, outfile);
                    logWriter.WriteLine("Successfully opened file {0}, format detected {1}", infileOrg, mBridge.Format);
                    logWriter.Flush();
                }
                indiv = mBridge.GetIndiv(startAt);
                individuals = new System.Collections.ArrayList();
                indivs = new System.Collections.Hashtable();
                mCount = 0;
                aDoc = new GEDCOM.Document();
                // The header is added first so it precedes every record; the trailer is added
                // last, just before export.
                aDoc.Add(GEDCOM.Utils.Header("ZALLEDOR", "ANSI", mBridge.Format));
                familyTags = FamilyTags();
                // Loading stops when the bridge returns null or, with a nonzero maxcount, once
                // that many have been read; e.g. startAt 10 and maxcount 5 loads at most five
                // individuals beginning at record 10.
                while ((indiv != null) && ((maxcount == 0) || (mCount < maxcount)))
                {
                    individuals.Add(indiv);
                    // The hashtable lets families look up their parents by ID later; a repeated ID
                    // overwrites the earlier entry here, while the list keeps both.
                    indivs[indiv.m_ID] = indiv;
                    // TMG records carry single father and mother IDs with no pedigree, while other
                    // formats give lists of relatives with pedigree values, so the tracker is fed
                    // differently for each.
                    if ((mBridge.Format != "TMG"))
                    {
                        foreach (GbConvert.Relative aFather in indiv.Fathers)
                        {
                            aFamilyTracker.SetFather(indiv.m_ID, aFather.m_ID, aFather.Pedigree);
                        }
                        foreach (GbConvert.Relative aMother in indiv.Mothers)
                        {
                            aFamilyTracker.SetMother(indiv.m_ID, aMother.m_ID, aMother.Pedigree);
                        }
                    }
                    else
                    {
                        if ((!GEDCOM.Utils.IsEmptyField(indiv.m_FatherID)))
                        {
                            aFamilyTracker.SetFather(indiv.m_ID, indiv.m_FatherID, null);
                        }
                        if ((!GEDCOM.Utils.IsEmptyField(indiv.m_MotherID)))
                        {
                            aFamilyTracker.SetMother(indiv.m_ID, indiv.m_MotherID, null);
                        }
                    }
                    // Marriage and divorce events create or extend a family for their two
                    // principals, so couples are recorded even when they have no children.
                    foreach (GbConvert.Event marriage in indiv.EventsOfGEDCOMTag("MARR"))
                    {
                        aFamilyTracker.FindAdd(marriage.m_FirstPrincipal, marriage.m_Principal2, marriage);
                    }
                    foreach (GbConvert.Event divorce in indiv.EventsOfGEDCOMTag("DIV"))
                    {
                        aFamilyTracker.FindAdd(divorce.m_FirstPrincipal, divorce.m_Principal2, divorce);
                    }
                    indiv = mBridge.NextIndiv();
                    mCount = 1 + mCount;
                    // Progress goes to the console every 50 records, except in -f mode, where
                    // stdout carries the family listing.
                    if ((outfile != "-f") && ((mCount % 50) == 0))
                    {
                        System.Console.WriteLine("LOADED:{0}", mCount.ToString());
                    }
                }
                if ((logWriter != null))
                {
                    logWriter.WriteLine("  Total individuals loaded: {0}", mCount.ToString());
                    logWriter.Flush();
                }
                if ((outfile != "-f"))
                {
                    System.Console.WriteLine("LOADED:{0}", mCount.ToString());
                }
                // CheckAll runs once, after every link has been added and before any family is
                // read back.
                aFamilyTracker.CheckAll();
                if ((outfile != "-dump"))
                {
                    foreach (GbConvert.Indiv person in individuals)
                    {
                        ArrayList familyEvents = new System.Collections.ArrayList();
                        foreach (GbConvert.Event anEvent in person.Events)
                        {
                            // Only events with two real principals (not null and not "0") can
                            // belong to a couple; when the tracker holds a family for that pair,
                            // the event is attached to the family.
                            if ((anEvent.m_FirstPrincipal != null) && (anEvent.m_FirstPrincipal != "0") && (anEvent.m_Principal2 != null) && (anEvent.m_Principal2 != "0"))
                            {
                                GEDCOM.Family eventFamily = aFamilyTracker.Find(anEvent.m_FirstPrincipal, anEvent.m_Principal2);
                                if ((eventFamily != null))
                                {
                                    eventFamily.AddEvent(anEvent);
                                    familyEvents.Add(anEvent);
                                }
                            }
                        }
                        // Moved events are removed only after the scan, so person.Events is not
                        // changed while it is being enumerated, and each moved event ends up on
                        // the family instead of the person.
                        foreach (GbConvert.Event movedEvent in familyEvents)
                        {
                            person.RemoveEvent(movedEvent);
                        }
                    }
                }
                else
                {
                    // Dump mode returns before any family listing or file is written, and events
                    // stay on the individuals because the moving step above is skipped.
                    foreach (GbConvert.Indiv person in individuals)
                    {
                        person.Dump();
                    }
                    return 0;
                }
                // List mode prints the father's and mother's full names separated by a bar, one
                // family per line; a parent that is absent or not loaded leaves that side empty,
                // e.g. a mother-only family prints "|" followed by her name.
                if ((outfile == "-f"))
                {
                    foreach (GEDCOM.Family aFamily in aFamilyTracker.AllFamilies())
                    {
                        GbConvert.Indiv father = null;
                        GbConvert.Indiv mother = null;
                        if ((aFamily.Father != null) && (aFamily.Father != ""))
                        {
                            father = ((Indiv)(indivs[aFamily.Father]));
                        }
                        if ((aFamily.Mother != null) && (aFamily.Mother != ""))
                        {
                            mother = ((Indiv)(indivs[aFamily.Mother]));
                        }
                        if ((father != null))
                        {
                            System.Console.Write(father.FullName);
                        }
                        System.Console.Write("|");
                        if ((mother != null))
                        {
                            System.Console.Write(mother.FullName);
                        }
                        System.Console.WriteLine();
                    }
                    return 0;
                }
                // The counter is reset and reused for the PROCESSED progress messages of the
                // export pass.
                mCount = 0;
                foreach (GbConvert.Indiv person in individuals)
                {
                    GEDCOM.Line anIndiv = person.ToGEDCOM();
                    aDoc.Add(anIndiv);
                    // Each family where the person is the father becomes a FAMS link whose pointer
                    // is "@F" + family ID + "@", e.g. family 12 gives @F12@.
                    ArrayList fatherFamilies = aFamilyTracker.ByFather(person.m_ID);
                    if ((fatherFamilies != null))
                    {
                        foreach (GEDCOM.Family fatherFamily in fatherFamilies)
                        {
                            anIndiv.Add(new GEDCOM.Line("FAMS", (("@F" + fatherFamily.ID) + "@")));
                        }
                    }
                    if ((aFamilyTracker.ByMother(person.m_ID) != null))
                    {
                        foreach (GEDCOM.Family motherFamily in aFamilyTracker.ByMother(person.m_ID))
                        {
                            // A family already linked through the father list is skipped, so the
                            // same FAMS pointer is not written twice for one person.
                            if ((fatherFamilies == null) || (!fatherFamilies.Contains(motherFamily)))
                            {
                                anIndiv.Add(new GEDCOM.Line("FAMS", (("@F" + motherFamily.ID) + "@")));
                            }
                        }
                    }
                    // A FAMC link carries the pedigree as a PEDI subline only when a non-empty
                    // pedigree was recorded for that child.
                    ArrayList childFamilies = aFamilyTracker.FamiliesForChild(person.m_ID);
                    if ((childFamilies != null))
                    {
                        foreach (GEDCOM.FamilyChild aChild in childFamilies)
                        {
                            GEDCOM.Line line = new GEDCOM.Line("FAMC", (("@F" + aChild.Family.ID) + "@"));
                            if ((!GEDCOM.Utils.IsEmptyField(aChild.Pedigree)))
                            {
                                line.Add(new GEDCOM.Line("PEDI", aChild.Pedigree));
                            }
                            anIndiv.Add(line);
                        }
                    }
                    mCount = 1 + mCount;
                    if (((mCount % 50) == 0))
                    {
                        System.Console.WriteLine("PROCESSED:{0}", mCount.ToString());
                    }
                }
                System.Console.WriteLine("INFO: Converting to GEDCOM");
                ArrayList families = aFamilyTracker.AllFamilies();
                if ((logWriter != null))
                {
                    logWriter.WriteLine("  Total families detected: {0}", families.Count);
                    logWriter.Flush();
                }
                foreach (GEDCOM.Family family in families)
                {
                    GbConvert.Indiv father;
                    GbConvert.Indiv mother;
                    // A parent ID is resolved only if that individual was loaded in this run;
                    // otherwise the parent stays null and cannot trigger the swap below.
                    if ((!GEDCOM.Utils.IsEmptyField(family.Father) && indivs.ContainsKey(family.Father)))
                    {
                        father = ((Indiv)(indivs[family.Father]));
                    }
                    else
                    {
                        father = null;
                    }
                    if ((!GEDCOM.Utils.IsEmptyField(family.Mother) && indivs.ContainsKey(family.Mother)))
                    {
                        mother = ((Indiv)(indivs[family.Mother]));
                    }
                    else
                    {
                        mother = null;
                    }
                    // When the father slot holds someone with sex F, or the mother slot someone
                    // with sex M, the family's SwapParents is called before export.
                    if (((father != null) && (father.m_Sex == "F")) || ((mother != null) && (mother.m_Sex == "M")))
                    {
                        family.SwapParents();
                    }
                    aDoc.Add(family.ToGEDCOM());
                }
                // Sources and repositories come from the bridge rather than from the loaded
                // individuals, and they follow all the families in the document.
                foreach (GbConvert.Source source in mBridge.Sources)
                {
                    aDoc.Add(source.ToGEDCOM());
                }
                foreach (GbConvert.Repository repository in mBridge.Repositories)
                {
                    aDoc.Add(repository.ToGEDCOM());
                }
                aDoc.Add(new GEDCOM.Line("TRLR"));
                System.Console.WriteLine(("INFO: Writing " + outfile));
                // The whole document is built in memory and written in a single call, replacing
                // any existing file at outfile.
                System.IO.File.WriteAllText(outfile, aDoc.Export());
                return 0;
            }
            finally
            {
                // Runs on every exit, including the FDB, dump and -f returns and any exception.
                mBridge.Close();
            }
        }


        /// <summary>
        /// Reads the file line by line, prints each line next to what ParseDateSpec returns for it,
        /// and returns 0.
        /// </summary>
        internal static int datetest(string file)
        {
            string line, ret;
            System.IO.StreamReader reader = null;
            reader = new System.IO.StreamReader(file);
            for (; ; )
            {
                line = reader.ReadLine();
                if ((line == null))
                {
                    break;
                }
                ret = GEDCOM.Utils.ParseDateSpec(line);
                System.Console.WriteLine(line + " --- " + ret);
            }
            reader.Close();
            return 0;
        }


        /// <summary>
        /// Single-file entry used for the debug modes. The arguments are input, output (or a mode
        /// such as -dump or -f), an optional start record (default 1) and an optional record count
        /// (default 0, meaning all). With -d as the first argument, the second is read as a date
        /// test file. An exception from the conversion is printed and gives 1.
        /// </summary>
        internal static int dumpmain(string[] args)
        {
            string ifile = null;
            int index;
            int count;
            string ofile = null;
            if ((args.Length < 2))
            {
                System.Console.WriteLine("Usage: demo <input file> <output file> [<start record number> [<number of records to process>]]");
                return -1;
            }
            ifile = args[0];
            ofile = args[1];
            index = 1;
            count = 0;
            if ((args.Length > 2))
            {
                index = System.Convert.ToInt32(args[2]);
            }
            if ((args.Length > 3))
            {
                count = System.Convert.ToInt32(args[3]);
            }
            if (((args.Length > 1) && (args[0] == "-d")))
            {
                return datetest(args[1]);
            }
            try
            {
                return ConvertOne(ifile, ofile, index, count, null, ifile);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return 1;
        }


        /// <summary>
        /// Only the file-name part is checked, and only for "*"; a "?" pattern or a wildcard in the
        /// directory part is treated as a plain path.
        /// </summary>
        internal static bool IsWild(string inpath)
        {
            string name;
            name = System.IO.Path.GetFileName(inpath);
            return (name.Contains("*"));
        }


        /// <summary>
        /// The file-name part is used as a search pattern in the directory part, which defaults to
        /// the current directory for a bare pattern such as "*.ged". Matches are appended to
        /// infiles as full paths.
        /// </summary>
        internal static void EnumerateWild(string inpath, ArrayList infiles)
        {
            string directory;
            int i;
            System.IO.FileInfo info;
            string name = null;
            System.IO.FileInfo[] list;
            System.IO.DirectoryInfo dir = null;
            name = System.IO.Path.GetFileName(inpath);
            directory = System.IO.Path.GetDirectoryName(inpath);
            if ((((directory == null) || (directory == ""))))
            {
                directory = System.IO.Directory.GetCurrentDirectory();
            }
            System.Console.WriteLine("filename {0} directory {1}", name, directory);
            dir = new System.IO.DirectoryInfo(directory);
            list = dir.GetFiles(name);
            i = 0;
            while ((i < list.Length))
            {
                info = list[i];
                System.Console.WriteLine(("Adding " + info.FullName));
                infiles.Add(info.FullName);
                i = 1 + i;
            }
        }


        /// <summary>
        /// GetTempFileName creates an empty file and returns its path. The folder name is that path
        /// with a counter appended, trying 0 through 999 until CreateDirectory returns a directory.
        /// Returns null if every attempt throws.
        /// </summary>
        internal static string GetTempFolder()
        {
            int i;
            System.IO.DirectoryInfo dir;
            string file = null;
            dir = null;
            file = System.IO.Path.GetTempFileName();
            i = 0;
            while (((i < 1000) & (dir == null)))
            {
                try
                {
                    dir = System.IO.Directory.CreateDirectory((file + i.ToString()));
                    if ((dir != null))
                    {
                        return (file + i.ToString());
                    }
                }
                catch (Exception)
                {
                }
                i = 1 + i;
            }
            System.Console.WriteLine("GetTempFolder: Unable to create temp folder, temp file {0}", file);
            return null;
        }


        /// <summary>
        /// Picks the first top-level file whose extension FormatForExtension rates above 0, in
        /// whatever order GetFiles returns them; subfolders are not searched, and null means none
        /// qualified.
        /// </summary>
        internal static string FindMainFile(string tempFolder, string infile)
        {
            int i;
            System.IO.FileInfo file;
            string name = null;
            System.IO.DirectoryInfo dir = null;
            System.IO.FileInfo[] list;
            name = System.IO.Path.GetFileNameWithoutExtension(infile);
            dir = new System.IO.DirectoryInfo(tempFolder);
            list = dir.GetFiles("*.*");
            i = 0;
            while ((i < list.Length))
            {
                file = list[i];
                if ((GbConvert.ApiObject.FormatForExtension(System.IO.Path.GetExtension(file.FullName)) > 0))
                {
                    System.Console.WriteLine("Main file for {0} is {1}", infile, file.FullName);
                    return file.FullName;
                }
                i = 1 + i;
            }
            System.Console.WriteLine("FindMainFile: Unable to find main file at {0} input file {1}", tempFolder, infile);
            return null;
        }


        /// <summary>
        /// Reads the archive, extracts every entry into a new temp folder and returns the main
        /// file's path. Returns null if reading, extracting or finding the main file fails, and the
        /// archive is disposed on every path.
        /// </summary>
        internal static string ExtractZipFile(string infile)
        {
            string tempFolder;
            Ionic.Zip.ZipFile z = null;
            try
            {
                z = Ionic.Zip.ZipFile.Read(infile);
                tempFolder = GetTempFolder();
                z.ExtractAll(tempFolder);
                return FindMainFile(tempFolder, infile);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ExtractZipFile: Unable to extract {0} : {1}", infile, ex.Message);
            }
            finally
            {
                if ((z != null))
                {
                    z.Dispose();
                }
            }
            return null;
        }


        /// <summary>
        /// Returns infile unchanged when it is not a ZIP, otherwise the extracted main file or
        /// null; main compares the result with its input to decide whether a temp folder must be
        /// removed.
        /// </summary>
        internal static string HandleZipFile(string infile, TextWriter logWriter)
        {
            string result;
            if ((GbConvert.ApiObject.IsZip(infile)))
            {
                if ((logWriter != null))
                {
                    logWriter.WriteLine("ZIP file detected {0}", infile);
                    logWriter.Flush();
                }
                result = ExtractZipFile(infile);
            }
            else
            {
                result = infile;
            }
            return result;
        }


        /// <summary>
        /// The log sits beside the executing assembly, with its extension replaced by .LOG, e.g.
        /// dir\GbConvert.exe logs to dir\GbConvert.LOG.
        /// </summary>
        internal static string LogFilePath()
        {
            string assemblyPath = null;
            assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string logPath;
            logPath = ((((System.IO.Path.GetDirectoryName(assemblyPath) + System.IO.Path.DirectorySeparatorChar) + System.IO.Path.GetFileNameWithoutExtension(assemblyPath)) + ".LOG"));
            return logPath;
        }


        /// <summary>
        /// Process entry point; all the work is in main, whose return value becomes the exit code.
        /// </summary>
        internal static int Main(string[] args)
        {
            return main(args);
        }


        /// <summary>
        /// Return codes: 0 when every file converts, and -1 for missing arguments or a setup error.
        /// With a single input file, a failed conversion gives -2 and a failed extraction gives -3;
        /// with several files, any failure gives -4. ApiInit runs before the arguments are checked.
        /// </summary>
        internal static int main(string[] args)
        {
            TextWriter logWriter;
            int ret;
            string afile, file;
            ret = 0;
            logWriter = null;
            file = null;
            int failures;
            System.Collections.ArrayList infiles = null;
            bool logIt;
            string outfile;
            afile = null;
            outfile = null;
            ApiObject.ApiInit();
            logIt = false;
            if ((args.Length < 1))
            {
                System.Console.WriteLine("Usage: demo <input file> [-log]");
                ret = -1;
            }
            else
            {
                file = args[0];
                int total;
                System.DateTime timeNow;
                // A second argument of -log turns on logging; -dump or -f as the second argument,
                // or -d as the first, hands the whole call to dumpmain; any other second argument
                // is ignored.
                if ((args.Length > 1))
                {
                    if ((args[1] == "-log"))
                    {
                        logIt = true;
                    }
                    else if ((args[1] == "-dump") || (args[1] == "-f") || (args[0] == "-d"))
                    {
                        return dumpmain(args);
                    }
                }
                infiles = new System.Collections.ArrayList();
                try
                {
                    if ((IsWild(file)))
                    {
                        EnumerateWild(file, infiles);
                    }
                    else
                    {
                        infiles.Add(file);
                    }
                    if ((logIt))
                    {
                        // The log is opened in append mode, so successive runs accumulate in one
                        // file, each marked by a blank line and a start stamp.
                        logWriter = new System.IO.StreamWriter(LogFilePath(), true);
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Fatal error occured: {0}", ex.Message);
                    return -1;
                }
                if ((logWriter != null))
                {
                    logWriter.WriteLine("");
                    timeNow = System.DateTime.Now;
                    logWriter.WriteLine("** Starting conversion at {0} **", timeNow);
                    logWriter.Flush();
                }
                failures = 0;
                ret = 0;
                total = infiles.Count;
                foreach (string listedFile in infiles)
                {
                    afile = listedFile;
                    System.Console.WriteLine("Processing {0} ...", afile);
                    // The full path is used both to derive the output name and to detect
                    // extraction, since HandleZipFile returns this same string for non-ZIP input.
                    afile = System.IO.Path.GetFullPath(afile);
                    outfile = ApiObject.OutfileForPath(afile);
                    file = HandleZipFile(afile, logWriter);
                    if ((file != null))
                    {
                        try
                        {
                            // Each file starts at record 1 with no limit; an exception marks a
                            // failure, but the loop goes on to the next file.
                            ConvertOne(file, outfile, 1, 0, logWriter, afile);
                        }
                        catch (Exception ex1)
                        {
                            failures = 1 + failures;
                            ret = -2;
                            if ((logWriter != null))
                            {
                                logWriter.WriteLine("Conversion for {0} failed: {1}", afile, ex1.Message);
                                logWriter.Flush();
                            }
                        }
                        if ((file != afile))
                        {
                            // remove the folder the archive was extracted to, and the temp file that named it
                            string tempFolder = System.IO.Path.GetDirectoryName(file);
                            System.IO.Directory.Delete(tempFolder, true);
                            // Trimming the trailing digits turns the folder name back into the
                            // GetTempFileName path, e.g. X.tmp0 gives X.tmp; this works because
                            // the main file sits directly in the temp folder.
                            System.IO.File.Delete(tempFolder.TrimEnd("0123456789".ToCharArray()));
                        }
                    }
                    else
                    {
                        failures = 1 + failures;
                        ret = -3;
                        if ((logWriter != null))
                        {
                            logWriter.WriteLine("Unable to extract ZIP file {0}", afile);
                            logWriter.Flush();
                        }
                    }
                }
                if ((logWriter != null))
                {
                    logWriter.Close();
                }
                // With one input file the specific -2 or -3 code is kept; with several, any
                // failure becomes -4.
                if ((!(failures == 0)))
                {
                    if ((total != 1))
                    {
                        ret = -4;
                    }
                }
            }
            return ret;
        }
    }
}
