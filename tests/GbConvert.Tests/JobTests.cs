/*
 * Runs whole jobs through Module1.main with StandIn.Main, which swaps in a captured console and
 * returns the exit code, then checks the output text, the files written beside the input and the
 * log. Inputs are built with StandIn.Write from StandIn.Family or from the Indiv, Name, Event and
 * Relative helpers. StandIn.Convert also asserts exit code 0 and reads back the .ged named after
 * the input. The exit codes checked are 0 for success, -1 with no arguments, -2 for an unknown
 * extension or missing file, and -4 when one file of a wildcard or zip set fails.
 */
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using GbConvert;
using Xunit;

namespace GbConvert.Tests
{
    // Each job run through Module1.main on stand-in files, as the program runs it
    public class JobTests
    {
        /// <summary>
        /// Finds the FAM pointer whose record opens with husband I1 followed directly by the given
        /// wife, so tests name families by their members rather than by generated numbers; a failed
        /// match gives an empty string.
        /// </summary>
        static string FamilyOfWife(string ged, string wife)
            => Regex.Match(ged, @"0 @(F\d+)@ FAM\n1 HUSB @I1@\n1 WIFE @I" + wife + "@").Groups[1].Value;

        [Fact]
        public void ConvertWritesGedcomBesideTheFile()
        {
            // The .ged is read from the same fresh folder as family.ged.
            string ged = StandIn.Convert("family.paf", StandIn.Family);

            Assert.StartsWith("0 HEAD\n1 GEDC\n2 VERS 5.5\n", ged);
            // NAME is rebuilt as "John /Smith/" from the GivenName~Surname field, with GIVN and
            // SURN split out beneath it.
            Assert.Contains("0 @I1@ INDI \n1 NAME John /Smith/\n2 GIVN John\n2 SURN Smith\n1 SEX M\n", ged);
            // The date 1905/03/04 becomes 4 MAR 1905, City and State are joined as "Springfield,
            // Ohio", and the citation's field 12 becomes the PAGE under the SOUR pointer.
            Assert.Contains("1 BIRT \n2 DATE 4 MAR 1905\n2 PLAC Springfield, Ohio\n2 SOUR @SOURCE1@\n3 PAGE Page 12\n", ged);
            // FAMS in marriage-date order: 1900 (year and month only), 1910, then the undated one
            string first = FamilyOfWife(ged, "2"), second = FamilyOfWife(ged, "4"), third = FamilyOfWife(ged, "5");
            // The three FAMS lines must follow SEX with nothing between them and be followed by a
            // new level-0 record, although Family lists the marriages latest first.
            Assert.Contains("1 SEX M\n1 FAMS @" + first + "@\n1 FAMS @" + second + "@\n1 FAMS @" + third + "@\n0 ", ged);
            // The child's FAMC comes from the Father and Mother RELATIVE lines, and the pedigree
            // "birth" comes from their last field.
            Assert.Contains("1 FAMC @" + first + "@\n2 PEDI birth\n", ged);
            // The status "Divorced" adds a bare DIV, and the day 00 in 1900/05/00 drops the day to
            // give MAY 1900.
            Assert.Contains("0 @" + first + "@ FAM\n1 HUSB @I1@\n1 WIFE @I2@\n1 CHIL @I3@\n1 MARR \n2 DATE MAY 1900\n1 DIV\n", ged);
            // The 1910 family has no child, so its record ends right after the date.
            Assert.Contains("0 @" + second + "@ FAM\n1 HUSB @I1@\n1 WIFE @I4@\n1 MARR \n2 DATE 1 JUN 1910\n0 ", ged);
            // The title comes from SOURCE field 4 and the author from field 12; the repository
            // number is generated, so it is captured rather than fixed.
            Match repo = Regex.Match(ged, @"0 @SOURCE1@ SOUR \n1 TITL Parish register\n1 AUTH Parish clerk\n1 REPO @(REPO\d+)@\n");
            Assert.True(repo.Success);
            Assert.Contains("0 @" + repo.Groups[1].Value + "@ REPO \n1 NAME Springfield Archives\n", ged);
            // The "~~~~" in the repository's place-number field must not reach the output
            // anywhere.
            Assert.DoesNotContain("~~~~", ged);
            // Anne's Title event becomes a TITL line. Her death date "0000/00/00 " gives no DATE
            // line, only the note. A citation without a page becomes a bare level-1 SOUR pointer.
            Assert.Contains("2 SURN Brown\n1 TITL Lady\n1 SEX F\n1 DEAT \n2 NOTE at sea\n1 SOUR @SOURCE2@\n", ged);
            // An exhibit with only a name becomes an OBJE with a TITL, written before the FAMS
            // lines.
            Assert.Contains("1 OBJE\n2 TITL Portrait\n1 FAMS", ged);
            // The four-field SOURCE line yields ABBR from field 2 and TITL from field 3.
            Assert.Contains("0 @SOURCE2@ SOUR \n1 TITL Short register\n1 ABBR Reg\n0 ", ged);
            Assert.EndsWith("0 TRLR\n", ged);
        }

        [Fact]
        public void WildcardConvertsEachMatchAndGivesMinus4WhenOneFails()
        {
            string folder = StandIn.Folder();
            StandIn.Write(folder, "a.paf", StandIn.Family);
            StandIn.Write(folder, "b.paf", StandIn.Family);

            // The pattern is expanded in the folder, and each match gets its own .ged.
            Assert.Equal(0, StandIn.Main(out _, Path.Combine(folder, "*.paf")));
            Assert.True(File.Exists(Path.Combine(folder, "a.ged")));
            Assert.True(File.Exists(Path.Combine(folder, "b.ged")));

            // A line of an unknown record kind makes c.paf fail, and one failure among the matches
            // turns the whole run's exit code to -4.
            StandIn.Write(folder, "c.paf", "NOTAKIND 1");
            Assert.Equal(-4, StandIn.Main(out _, Path.Combine(folder, "*.paf")));
        }

        [Fact]
        public void ZipConvertsItsMainFileBesideTheZip()
        {
            string folder = StandIn.Folder();
            string zip = Path.Combine(folder, "tree.zip");
            // The archive holds a text entry and a .paf entry; only the .paf becomes tree.ged
            // beside the zip.
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                using (StreamWriter notes = new StreamWriter(archive.CreateEntry("notes.txt").Open()))
                    notes.Write("not a tree");
                using (StreamWriter tree = new StreamWriter(archive.CreateEntry("tree.paf").Open()))
                    tree.Write(string.Join("\n", StandIn.Family));
            }

            Assert.Equal(0, StandIn.Main(out _, zip));
            Assert.Contains("1 NAME Anne /Brown/", File.ReadAllText(Path.Combine(folder, "tree.ged")));

            // an unreadable archive is reported and the others are still converted
            File.WriteAllText(Path.Combine(folder, "broken.zip"), "not an archive");
            // Deleting tree.ged first proves the next run rewrote it despite the broken archive.
            File.Delete(Path.Combine(folder, "tree.ged"));
            Assert.Equal(-4, StandIn.Main(out string output, Path.Combine(folder, "*.zip")));
            Assert.Contains("ExtractZipFile: Unable to extract " + Path.Combine(folder, "broken.zip"), output);
            Assert.True(File.Exists(Path.Combine(folder, "tree.ged")));
        }

        [Fact]
        public void LogAppendsTheRunBesideTheProgram()
        {
            string folder = StandIn.Folder();
            string paf = StandIn.Write(folder, "x.paf", StandIn.Family);
            string log = Module1.LogFilePath();
            // Seeding the log shows that -log appends to it rather than overwriting it.
            File.WriteAllText(log, "earlier run\n");

            Assert.Equal(0, StandIn.Main(out _, paf, "-log"));

            string text = File.ReadAllText(log);
            Assert.StartsWith("earlier run\n", text);
            Assert.Contains("** Starting conversion at ", text);
            Assert.Contains("Converting " + paf + " -> " + Path.Combine(folder, "x.ged"), text);
            // Family gives 5 individuals and 3 families, one for each of John's marriages.
            Assert.Contains("  Total individuals loaded: 5\n  Total families detected: 3\n", text);
        }

        [Fact]
        public void DumpPrintsOnlyTheRecordsAsked()
        {
            string paf = StandIn.Write(StandIn.Folder(), "x.paf", StandIn.Family);

            // Given the arguments 2 and 1 after -dump, only Individual 2 is printed.
            Assert.Equal(0, StandIn.Main(out string output, paf, "-dump", "2", "1"));

            Assert.Contains("------- REC Individual 2 ---------", output);
            Assert.Contains("   GivenName : Mary", output);
            Assert.DoesNotContain("REC Individual 1 ", output);
            Assert.DoesNotContain("REC Individual 3 ", output);
        }

        [Fact]
        public void FamilyListPrintsFatherAndMotherOfEachFamily()
        {
            string paf = StandIn.Write(StandIn.Folder(), "x.paf", StandIn.Family);

            // -f prints one "father|mother" line per family, in GEDCOM slash form, and nothing
            // from loading.
            Assert.Equal(0, StandIn.Main(out string output, paf, "-f"));

            Assert.Contains("John /Smith/|Mary /Jones/\n", output);
            Assert.Contains("John /Smith/|Anne /Brown/\n", output);
            Assert.DoesNotContain("LOADED", output);

            // relatives typed by index into the file's tag-type table
            string indexed = StandIn.Write(StandIn.Folder(), "y.paf",
                StandIn.Indiv("1", "M"), StandIn.Name("John", "Smith"),
                StandIn.Indiv("2", "F"), StandIn.Name("Mary", "Jones"),
                StandIn.Indiv("3", "M"), StandIn.Relative("1", "1"), StandIn.Relative("2", "2"),
                "TAGTYPE Relationship|Father", "TAGTYPE Relationship|Mother");
            // Relative types "1" and "2" pick the first and second TAGTYPE lines, Father and
            // Mother, so the same pair is printed.
            Assert.Equal(0, StandIn.Main(out output, indexed, "-f"));
            Assert.Contains("John /Smith/|Mary /Jones/\n", output);
        }

        [Fact]
        public void DateTestPrintsEachLineInGedcomForm()
        {
            string dates = StandIn.Write(StandIn.Folder(), "dates.txt", "1900/01/02", "Before:1900/01/02", "no date");

            // With -d before the file, each line is printed as "input --- GEDCOM date", and text
            // that is not a date passes through unchanged.
            Assert.Equal(0, StandIn.Main(out string output, "-d", dates));

            Assert.Equal("1900/01/02 --- 2 JAN 1900\nBefore:1900/01/02 --- BEF 2 JAN 1900\nno date --- no date\n", output);
        }

        [Fact]
        public void NoArgumentsGivesUsageAndMinus1()
        {
            Assert.Equal(-1, StandIn.Main(out string output));
            Assert.StartsWith("Usage:", output);
        }

        [Fact]
        public void UnknownExtensionAndMissingFileGiveMinus2WithTheReasonLogged()
        {
            string folder = StandIn.Folder();
            string unknown = StandIn.Write(folder, "tree.xyz", StandIn.Family);
            string missing = Path.Combine(folder, "missing.paf");

            // Both failures give -2 without writing a .ged, and with -log their reasons go to the
            // shared log.
            Assert.Equal(-2, StandIn.Main(out _, unknown, "-log"));
            Assert.Equal(-2, StandIn.Main(out _, missing, "-log"));

            string log = File.ReadAllText(Module1.LogFilePath());
            Assert.Contains("Conversion for " + unknown + " failed: Unable to determine the file format using extension (.xyz)", log);
            Assert.Contains("Conversion for " + missing + " failed: GbOpen: Status -1: Unable to read " + missing, log);
            Assert.False(File.Exists(Path.Combine(folder, "tree.ged")));
        }

        [Fact]
        public void TmgTakesTheParentsFromTheFatherAndMotherFields()
        {
            // The parents come from INDIV fields 5 and 7, not from RELATIVE lines. In the
            // citation, the literal backslash-n sequences split the page text into PAGE, a
            // DATA/TEXT line and a CONT line.
            string ged = StandIn.Convert("tree.tmg",
                StandIn.Indiv("1", "M"), StandIn.Name("John", "Smith"),
                StandIn.Indiv("2", "F"), StandIn.Name("Mary", "Jones"),
                "  CITATION |1|1|Page 5\\nline a\\nline b",
                "    SOURCE |1|Reg||Register|||||||Memo",
                StandIn.Indiv("3", "F", "1", "2"), StandIn.Name("Jane", "Smith"));

            Match fam = Regex.Match(ged, @"0 @(F\d+)@ FAM\n1 HUSB @I1@\n1 WIFE @I2@\n1 CHIL @I3@\n");
            Assert.True(fam.Success);
            Assert.Contains("2 SURN Smith\n1 SEX F\n1 FAMC @" + fam.Groups[1].Value + "@\n0 ", ged);
            Assert.Contains("2 PAGE Page 5\n2 DATA\n3 TEXT line a\n4 CONT line b\n", ged);
        }

        [Fact]
        public void TmgWithNoIndividualsGivesNone()
        {
            // A file holding only a "#" line loads no individuals, so asking for record 1 gives
            // null.
            GenBridge bridge = new GenBridge(StandIn.Write(StandIn.Folder(), "empty.tmg", "# no one"));

            Assert.Null(bridge.GetIndiv(1));
        }

        [Fact]
        public void FdbIsSkippedWithAWarning()
        {
            string folder = StandIn.Folder();
            string fdb = StandIn.Write(folder, "tree.fdb", StandIn.Family);

            // An .fdb input still exits with 0, but it is only warned about and writes no .ged.
            Assert.Equal(0, StandIn.Main(out string output, fdb));

            Assert.Contains("WARN: Converter skipping FDB file " + fdb, output);
            Assert.False(File.Exists(Path.Combine(folder, "tree.ged")));
        }

        [Fact]
        public void FtmSplitsAnEventNoteAtTheTilde()
        {
            string ged = StandIn.Convert("tree.ftm",
                StandIn.Indiv("1", "M"), StandIn.Name("John", "Smith"),
                StandIn.Event("Birth", "1", "0", "1905/03/04", "Born at home~Midwife present"));

            // For this format the tilde splits the event note into two NOTE lines, and the notes
            // come before DATE.
            Assert.Contains("1 BIRT \n2 NOTE Born at home\n2 NOTE Midwife present\n2 DATE 4 MAR 1905\n", ged);
        }
    }
}
