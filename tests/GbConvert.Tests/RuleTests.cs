/*
 * Checks the conversion rules directly, without running a job. It covers date specs and the header
 * in Utils, how Line and Document export tags, data, pointers and long text, and how ApiObject
 * maps extensions and paths. It also checks the tag lookup in Tagtype, which depends on the format
 * of the GenBridge passed in, and how GEDLogEntry splits a line into tuples.
 */
using System;
using System.Collections;
using System.Globalization;
using GbConvert;
using GEDCOM;
using Xunit;

namespace GbConvert.Tests
{
    // The rules that the jobs rest on, through the first commit's own classes
    public class RuleTests
    {
        /// <summary>
        /// Day or month 00 is dropped. "Before:" becomes BEF, "Circa:" becomes ABT and "Exact:"
        /// adds nothing. A "~" between two dates gives BET..AND, and "From-To:" with "-" gives
        /// FROM..TO. Text that is not a date is kept as it is.
        /// </summary>
        [Theory]
        [InlineData("1927/06/03", "3 JUN 1927")]
        [InlineData("Before:1927/06/03", "BEF 3 JUN 1927")]
        [InlineData("Circa:1927/06/03", "ABT 3 JUN 1927")]
        [InlineData("Exact:1927/06/03", "3 JUN 1927")]
        [InlineData("1900/01/02~1905/00/00", "BET 2 JAN 1900 AND 1905")]
        [InlineData("From-To:1900/01/02-1905/03/00", "FROM 2 JAN 1900 TO MAR 1905")]
        [InlineData("in the spring", "in the spring")]
        [InlineData("1927/06/00", "JUN 1927")]
        [InlineData("1927/00/00", "1927")]
        public void DateSpecsBecomeGedcomDates(string spec, string gedcom)
        {
            Assert.Equal(gedcom, Utils.ParseDateSpec(spec));
        }

        [Fact]
        public void HeaderDateIsToday()
        {
            // The header date is today in invariant "d MMM yyyy", upper-cased, for example 3 JUN
            // 1927.
            string today = DateTime.Now.ToString("d MMM yyyy", CultureInfo.InvariantCulture).ToUpper();

            Assert.Contains("\n1 DATE " + today + "\n1 CHAR ANSI\n", Utils.Header("ZALLEDOR", "ANSI", "PAF").Export(0));
        }

        /// <summary>
        /// NCHI keeps a leading number and sends the rest to a NOTE. Text that is not the accepted
        /// value, such as "about 3" for NMR or "Yorkshire" for MARR, moves wholly into a NOTE. A
        /// line break in a NOTE starts a CONT, and text from "Unknown GEDCOM tag:" onward is
        /// dropped.
        /// </summary>
        [Theory]
        [InlineData("NCHI", "3 per census", "1 NCHI 3\n2 NOTE per census\n")]
        [InlineData("NMR", "about 3", "1 NMR \n2 NOTE about 3\n")]
        [InlineData("BIRT", "Y", "1 BIRT Y\n")]
        [InlineData("MARR", "Yorkshire", "1 MARR \n2 NOTE Yorkshire\n")]
        [InlineData("RESI", "Main street", "1 RESI \n2 NOTE Main street\n")]
        [InlineData("EVEN", "Fair", "1 EVEN \n2 NOTE Fair\n")]
        [InlineData("NOTE", "first\r\nsecond", "1 NOTE first\n2 CONT second\n")]
        [InlineData("NOTE", "kept Unknown GEDCOM tag: _X lost", "1 NOTE kept \n")]
        public void LineMovesItsDataAsTheTagNeeds(string tag, string data, string exported)
        {
            Assert.Equal(exported, new Line(tag, data).Export(1));
        }

        [Fact]
        public void LongLineGoesOnInConcLines()
        {
            // The 402 characters are cut into 200-character pieces: the first stays on the NOTE
            // line, and "bbb…" and "cc" follow as CONC lines one level deeper.
            string text = new string('a', 200) + new string('b', 200) + "cc";

            Assert.Equal("0 NOTE " + new string('a', 200) + "\n1 CONC " + new string('b', 200) + "\n1 CONC cc\n",
                new Line("NOTE", text).Export(0));
        }

        [Fact]
        public void ExportWritesLevelsAndPointers()
        {
            Line indi = new Line("INDI", null, "I1");
            Line name = new Line("NAME", "John /Smith/");
            name.Add(new Line("GIVN", "John"));
            indi.Add(name);
            // A Line with no tag exports only its children, at the level its own line would have
            // had, so SEX comes out at level 1.
            Line composite = new Line();
            composite.Add(new Line("SEX", "M"));
            indi.Add(composite);
            Document doc = new Document();
            doc.Add(indi);
            doc.Add(new Line("TRLR"));

            // The pointer is written as @I1@ before the tag, and null data leaves no trailing
            // space.
            Assert.Equal("0 @I1@ INDI\n1 NAME John /Smith/\n2 GIVN John\n1 SEX M\n0 TRLR\n", doc.Export());
        }

        /// <summary>
        /// The lookup ignores case, an unknown extension gives -1, and an empty one gives 1.
        /// </summary>
        [Theory]
        [InlineData(".paf", 3)]
        [InlineData(".Ftm", 7)]
        [InlineData(".LEG", 6)]
        [InlineData(".fdb", 6)]
        [InlineData(".xyz", -1)]
        [InlineData("", 1)]
        public void FormatComesFromTheExtension(string extension, int format)
        {
            ApiObject.ApiInit();
            Assert.Equal(format, ApiObject.FormatForExtension(extension));
        }

        [Fact]
        public void OutfileAndZipComeFromThePath()
        {
            char sep = System.IO.Path.DirectorySeparatorChar;

            // The extension is replaced by .ged, or .ged is added when there is none, and the
            // directory is kept; IsZip ignores case and also accepts .ftmb.
            Assert.Equal("dir" + sep + "tree.ged", ApiObject.OutfileForPath("dir" + sep + "tree.ftw"));
            Assert.Equal("dir" + sep + "proj.ged", ApiObject.OutfileForPath("dir" + sep + "proj"));
            Assert.Equal("tree.ged", ApiObject.OutfileForPath("tree.ftw"));
            Assert.True(ApiObject.IsZip("a.ZIP"));
            Assert.True(ApiObject.IsZip("a.Ftmb"));
            Assert.False(ApiObject.IsZip("a.paf"));
        }

        [Fact]
        public void AlternateTagLooksUpNamesAndTakesBareTagsFromFdb()
        {
            string folder = StandIn.Folder();
            GenBridge fdb = new GenBridge(StandIn.Write(folder, "tree.fdb", "# empty"));
            GenBridge paf = new GenBridge(StandIn.Write(folder, "tree.paf", "# empty"));

            // Against a .paf, names and tags match in any case, and MILT is not found at all.
            Assert.Equal("BURI", Tagtype.AlternateTag(paf, "BuRiAl").m_GEDCOM);
            Assert.Equal("GRAD", Tagtype.AlternateTag(paf, "Graduation").m_GEDCOM);
            Assert.Equal("GRAD", Tagtype.AlternateTag(paf, "grad").m_GEDCOM);
            Assert.Equal("NCHI", Tagtype.AlternateTag(paf, "Number of children").m_GEDCOM);
            // Against an .fdb, only the exact upper-case bare tag is accepted; an empty m_GEDCOM
            // means no match.
            Assert.Equal("MILT", Tagtype.AlternateTag(fdb, "MILT").m_GEDCOM);
            Assert.Equal("", Tagtype.AlternateTag(fdb, "Milt").m_GEDCOM);
            Assert.Equal("", Tagtype.AlternateTag(fdb, "MILITARY").m_GEDCOM);
            Assert.Equal("", Tagtype.AlternateTag(paf, "MILT").m_GEDCOM);
        }

        [Fact]
        public void GetTuplesSplitsALineIntoLevelPositionAndData()
        {
            ArrayList top = new GEDLogEntry("0 @I1@ INDI", 7).GetTuples();
            ArrayList deeper = new GEDLogEntry("2 DATE  4 MAR 1905", 8).GetTuples();

            // Both words of the level-0 line come back, at positions 1 and 2. For the level-2 line
            // the tag DATE is not returned, and the double space adds no empty word, so the date
            // parts take positions 2 to 4.
            Assert.Equal(new[] { "0 1 @I1@", "0 2 INDI" }, Describe(top));
            Assert.Equal(new[] { "2 2 4", "2 3 MAR", "2 4 1905" }, Describe(deeper));
        }

        /// <summary>
        /// Turns each tuple into "level position data" so whole lists can be compared at once.
        /// </summary>
        static string[] Describe(ArrayList tuples)
        {
            string[] result = new string[tuples.Count];
            for (int i = 0; i < tuples.Count; i++)
            {
                GEDLogEntry.LogTopple t = (GEDLogEntry.LogTopple)tuples[i];
                result[i] = t.GetLevel() + " " + t.GetCount() + " " + t.GetData();
            }
            return result;
        }
    }
}
