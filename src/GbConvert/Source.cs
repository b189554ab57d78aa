/*
 * Builds source records from bridge field strings, together with their repositories and tasks, and
 * writes them out as GEDCOM SOUR records. Author and Publication are recomputed on every access.
 * Author comes from the author ID, or failing that from a tilde-delimited pattern in Misc, and
 * publication from the second part of the same pattern. ToGEDCOM returns null for sources with no
 * memo, author or publication, and moves memo, publication and note to different lines for the PAF
 * and FDB formats. SourceNumber reads the record number straight from a raw field string without
 * building a Source.
 */
using System;

using System.Text.RegularExpressions;
using GEDCOM;
using System.Collections;

namespace GbConvert
{
    public class Source : ApiObject
    {
        /// <summary>
        /// Fills source fields.
        /// </summary>
        /// <param name="fieldstr"></param>
        protected void PopulateFields(String fieldstr)
        {
            // Fields are copied by position; a short string stops the copying and leaves the later
            // members null.
            int i = 0;
            string[] Fields = ApiObject.ParseFields(fieldstr);
            try
            {
                this.m_ShouldAppearOnMSL = Fields[i]; i++;
                this.m_RecordNumber = Fields[i]; i++;
                this.m_Abbrev = Fields[i]; i++;
                this.m_DefaultSurety = Fields[i]; i++;
                this.m_Title = Fields[i]; i++;
                this.m_Type = Fields[i]; i++;
                this.m_RecorderType = Fields[i]; i++;
                this.m_MediaType = Fields[i]; i++;
                this.m_Fidelity = Fields[i]; i++;
                this.m_Indexed = Fields[i]; i++;
                this.m_Status = Fields[i]; i++;
                this.m_Memo = Fields[i]; i++;
                this.m_AuthorID = Fields[i]; i++;
                this.m_Flag = Fields[i]; i++;
                this.m_Misc = Fields[i]; i++;
                this.m_FullFootnote = Fields[i]; i++;
                this.m_ShortFootnote = Fields[i]; i++;
                this.m_Bibliography = Fields[i]; i++;
                this.m_AdminTracking = Fields[i]; i++;
                this.m_DSID = Fields[i]; i++;
                this.m_REFID = Fields[i]; i++;
            }
            catch (Exception)
            {
            }
            // An empty memo takes the full footnote. This happens at construction, so IsSingleLine
            // and ToGEDCOM both see the filled memo.
            if (m_FullFootnote != null && m_FullFootnote != "")
            {
                if (m_Memo == null || m_Memo == "")
                {
                    m_Memo = m_FullFootnote;
                }
            }

            // load assoc repositories
            m_Repositories = Repository.LoadAll(m_Bridge);
            // load assoc tasks (unused, for now)
            m_Tasks = Task.LoadAll(m_Bridge);
        }

        public Source(GenBridge bridge, string fieldstr) : base(bridge)
        {
            PopulateFields(fieldstr);
        }

        /// <summary>
        /// Attempts to extract author name from Misc field.
        /// </summary>
        /// <returns></returns>
        protected String GetAuthor()
        {
            Match match = null;
            String author;
            Regex regex = null;
            if (!GEDCOM.Utils.IsEmptyField(m_AuthorID))
                return m_AuthorID;
            regex = new Regex("~~~~~([^~]*)~~~~~~~~~([^~]*)");
            if (m_Misc != null)
                match = regex.Match(m_Misc);
            if (match != null && match.Success)
            {
                author = match.Groups[1].ToString();
            }
            else
            {
                author = "";
            }
            return author;
        }

        /// <summary>
        /// Attempts to extract publication from Misc field
        /// </summary>
        /// <returns></returns>
        ///
        protected String GetPublication()
        {
            // Uses the same pattern as GetAuthor but takes group 2, so the earlier example gives
            // "London". With no match, or a null Misc, it returns "".
            Match match = null;
            String publication;
            Regex regex = null;
            regex = new Regex("~~~~~([^~]*)~~~~~~~~~([^~]*)");
            if (m_Misc != null)
                match = regex.Match(m_Misc);
            if (match != null && match.Success)
            {
                publication = match.Groups[2].ToString();
            }
            else
            {
                publication = "";
            }
            return publication;
        }

        /// <summary>
        /// True only when all three values equal "". A null memo is not equal to "", so a source
        /// with a null memo is never single-line.
        /// </summary>
        public bool IsSingleLine()
        {
            return (m_Memo == "" && Author == "" && Publication == "");
        }

        /// <summary>
        /// Gives "SOURCE" plus the record number, for example "SOURCE42". ToGEDCOM builds the SOUR
        /// line's third argument the same way.
        /// </summary>
        public string XrefID {
            get
            {
                return "SOURCE" + m_RecordNumber;
            }
        }

        public string Title {
            get
            {
                return m_Title;
            }
        }

        public string Author
        {
            get
            {
                return GetAuthor();
            }
        }

        public string Publication
        {
            get
            {
                return GetPublication();
            }
        }


        /// <summary>
        /// Creates GEDCOM source for the Source record.
        /// </summary>
        /// <returns></returns>
        public Line ToGEDCOM()
        {
            Line source = null;
            String title;
            String memo, abbrev;
            String author;
            String publication;
            String note;
            IEnumerator ie;
            Repository repo;
            // Single-line sources produce no record, so callers must handle a null result.
            if (IsSingleLine())
                return null;

            source = new Line("SOUR", "", "SOURCE" + m_RecordNumber );
            title = m_Title;
            memo = m_Memo;
            abbrev = m_Abbrev;
            author = Author;
            publication = Publication;
            note = null;
            // For PAF, TEXT comes from the full footnote, PUBL from the memo in place of the
            // Misc-derived value, and NOTE from Misc. For FDB, no TEXT is written and the memo
            // goes to NOTE. Any other format writes memo as TEXT, the derived publication as PUBL,
            // and no NOTE.
            if (this.m_Bridge.Format == "PAF")
            {
                memo = m_FullFootnote;
                publication = m_Memo;
                note = m_Misc;
            }
            if (this.m_Bridge.Format == "FDB")
            {
                memo = null;
                note = m_Memo;
            }
            // Each child line is added only when GEDCOM.Utils.IsEmptyField reports its value as
            // non-empty.
            if (!GEDCOM.Utils.IsEmptyField(title))
            {
                source.Add(new Line("TITL", title));
            }
            if (!GEDCOM.Utils.IsEmptyField(abbrev))
            {
                source.Add(new Line("ABBR", m_Abbrev));
            }
            if (!GEDCOM.Utils.IsEmptyField(memo))
            {
                source.Add(new Line("TEXT", memo));
            }
            if (!GEDCOM.Utils.IsEmptyField(author))
            {
                source.Add(new Line("AUTH", author));
            }
            if (!GEDCOM.Utils.IsEmptyField(publication))
            {
                source.Add(new Line("PUBL", publication));
            }
            if (!GEDCOM.Utils.IsEmptyField(note))
            {
                source.Add(new Line("NOTE", note));
            }

            // Each repository that is not empty is added as a pointer in the form "@" + its XrefID
            // + "@". Empty repositories are left out.
            ie = m_Repositories.GetEnumerator();
            try
            {
                while (ie.MoveNext())
                {
                    repo = (Repository)ie.Current;
                    if (!repo.IsEmpty())
                    {
                        source.Add(new Line("REPO", "@" + repo.XrefID + "@"));
                    }
                }
            }
            finally
            {
                IDisposable disposable = ie as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
            return source;
        }

        /// <summary>
        /// Loads all Source records.
        /// </summary>
        /// <param name="bridge"></param>
        /// <returns></returns>
        public static ArrayList LoadAll(GenBridge bridge)
        {
            Source Source = null;
            ArrayList Sources = null;

            Sources = new ArrayList();
            Source = bridge.FirstSource();
            while (Source != null)
            {
                Sources.Add(Source);
                Source = bridge.NextSource();
            }
            return Sources;
        }

        /// <summary>
        /// Index 1 is the record-number position used by PopulateFields. With fewer than two fields
        /// the index error is caught and null is returned.
        /// </summary>
        public static String SourceNumber(String Fieldstr)
        {
            String[] Fields = ApiObject.ParseFields(Fieldstr);

            try
            {
                return Fields[1];
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Dumps the source record to Console.
        /// </summary>
        public void Dump()
        {
            IEnumerator ie, it = null;
            Task tl = null;
            Repository repo = null;
            Citation c = null;
            Console.WriteLine("  ---- REC Source ----");
            Console.WriteLine("ShouldAppearOnMSL : " + m_ShouldAppearOnMSL);
            Console.WriteLine("RecordNumber : " + m_RecordNumber);
            Console.WriteLine("Abbrev : " + m_Abbrev);
            Console.WriteLine("DefaultSurety : " + m_DefaultSurety);
            Console.WriteLine("Title : " + m_Title);
            Console.WriteLine("Type : " + m_Type);
            Console.WriteLine("RecorderType : " + m_RecorderType);
            Console.WriteLine("MediaType : " + m_MediaType);
            Console.WriteLine("Fidelity : " + m_Fidelity);
            Console.WriteLine("Indexed : " + m_Indexed);
            Console.WriteLine("Status : " + m_Status);
            Console.WriteLine("Memo : " + m_Memo);
            Console.WriteLine("AuthorID : " + m_AuthorID);
            Console.WriteLine("Flag : " + m_Flag);
            Console.WriteLine("Misc : " + m_Misc);
            Console.WriteLine("FullFootnote : " + m_FullFootnote);
            Console.WriteLine("ShortFootnote : " + m_ShortFootnote);
            Console.WriteLine("Bibliography : " + m_Bibliography);
            Console.WriteLine("AdminTracking : " + m_AdminTracking);
            Console.WriteLine("DSID : " + m_DSID);
            Console.WriteLine("REFID : " + m_REFID);
            // The citation list is checked for null here, unlike the repository and task lists
            // below.
            if (m_Citations != null && m_Citations.Count > 0)
            {
                Console.WriteLine("------ Source Citations -------");
                ie = m_Citations.GetEnumerator();
                // iterate over citations, dumping each
                try
                {
                    while (ie.MoveNext())
                    {
                        c = (Citation)ie.Current;
                        c.Dump();
                    }
                }
                finally
                {
                    IDisposable disposable = ie as IDisposable;
                    if (disposable != null) disposable.Dispose();
                }
                Console.WriteLine("");
            }
            if (m_Repositories.Count > 0)
            {
                Console.WriteLine("------ Source Repositories -------");
                it = m_Repositories.GetEnumerator();
                // iterate over repositories, dumping each one
                try
                {
                    while (it.MoveNext())
                    {
                        repo = (Repository)it.Current;
                        repo.Dump();
                    }
                }
                finally
                {
                    IDisposable disposable = it as IDisposable;
                    if (disposable != null) disposable.Dispose();
                }
                Console.WriteLine("");
            }

            // The task section, unlike the ones above it, ends without a blank line.
            if (m_Tasks.Count > 0)
            {
                Console.WriteLine("---- Source Tasks ----");
                ie = m_Tasks.GetEnumerator();
                // iterate over tasks, dumping each
                try
                {
                    while (ie.MoveNext())
                    {
                        tl = (Task)ie.Current;
                        tl.Dump();
                    }
                }
                finally
                {
                    IDisposable disposable = ie as IDisposable;
                    if (disposable != null) disposable.Dispose();
                }
            }
        }

        public String m_ShouldAppearOnMSL;
        public String m_RecordNumber;
        public String m_Abbrev;
        public String m_DefaultSurety;
        public String m_Title;
        public String m_Type;
        public String m_RecorderType;
        public String m_MediaType;
        public String m_Fidelity;
        public String m_Indexed;
        public String m_Status;
        public String m_Memo;
        public String m_AuthorID;
        public String m_Flag;
        public String m_Misc;
        public String m_FullFootnote;
        public String m_ShortFootnote;
        public String m_Bibliography;
        public String m_AdminTracking;
        public String m_DSID;
        public String m_REFID;

        /// <summary>
        /// Filled by Repository.LoadAll during construction, and read by ToGEDCOM and Dump.
        /// </summary>
        public ArrayList m_Repositories;
        public ArrayList m_Citations;
        public ArrayList m_Tasks;
    }
}
