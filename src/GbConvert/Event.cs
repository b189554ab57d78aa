/*
 * Turns delimited event records supplied by a GenBridge into Event objects and renders each one as
 * a GEDCOM Line tree, while TaggedList holds another kind of record as key/value items. The Event
 * constructor reads the event's own fields by position and unpacks notes for the FTM and FDB
 * formats. It then loads the event's places, exhibits, citations, tasks, witnesses and tag types
 * from the same bridge, and finally fills in a missing GEDCOM tag, default principals, a built
 * event number and any unknown-tag note. Event.LoadAll walks the bridge with FirstEvent then
 * NextEvent and can drop events that IsEmpty reports as holding nothing. The first entry of
 * m_Tagtypes supplies the tag used by GEDCOMTag, SetGEDCOMTag, TagLabel and IsInternal, so
 * ToGEDCOM depends on the constructor having settled that entry.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

using GEDCOM;

// TaggedList is a container class for an api object that holds a tagged list of key/value items.
// Items can be fetched by key or by position.

namespace GbConvert
{

    /// <summary>
    /// An event record read from a GenBridge; m_Invalid flags a short record, and most other fields
    /// hold the raw strings exactly as parsed.
    /// </summary>
    public class Event : ApiObject
    {
        /// <summary>
        /// Set to 0 when every positional field was read and to 1 when parsing stopped early;
        /// Valid() reports the inverse as 1 or 0, and Dump prints nothing else for an invalid
        /// record.
        /// </summary>
        public int       m_Invalid;
        public string    m_EventTagType;
        public string    m_FirstPrincipal;
        public string    m_FirstPrincipalSurety;
        public string    m_Principal1Displayed;
        public string    m_Principal2;
        public string    m_SecondPrincipalSurety;
        public string    m_Principal2Displayed;
        public string    m_Date;
        public string    m_DateSurety;
        public string    m_PlaceNumber;
        public string    m_PlaceSurety;
        public string    m_Note;
        public string    m_NoteSurety;
        public string    m_Sentence;
        public string[]  m_WitnessList;
        public string    m_SortDate;
        public string    m_MarriageStatus;
        public string[]  m_Children;
        public string    m_MarriageSequence;
        public string    m_IsPrimary;
        public string    m_Status;
        public string    m_DSID;
        public string    m_EventNumber;

        /// <summary>
        /// Child records loaded from the bridge in the constructor after the event's own fields;
        /// ToGEDCOM writes only the first place, but all citations and all legacy exhibits.
        /// </summary>
        public ArrayList m_Places;
        public ArrayList m_Citations;
        public ArrayList m_LegacyExhibits;
        public ArrayList m_Tasks;
        public ArrayList m_Witnesses;
        /// <summary>
        /// Index 0 supplies the event's GEDCOM tag and label; the constructor may replace it with
        /// an alternate tag.
        /// </summary>
        public ArrayList m_Tagtypes;

        public string    m_FTMNote;  // From some Formats we pack the FTM (as the tag is not exported) we can unpack it here

        protected bool   m_PlacesBlank;  // If all Places are Blank and event has no date then this template should not be created

        // =========================================

        protected ValueType GetDate()
        {
            // Backs the Date property; conversion of the raw date spec is left to Utils.
            return Utils.DateSpecToDateTime(m_Date);
        }

        // =========================================

        public Event(GenBridge bridge, string fields) : base(bridge)
        {
            int      index;
            string[] f = null;
            Match    tagMatch; // The unknown GEDCOM tag match
            Match    noteMatch = null;
            Regex    regex = null;       // The match pattern

            string[] lines = null;
            StringBuilder sb = null;
            int      i;

            Tagtype  alternateTagTypeTag;

            string first;
            string second;

            IEnumerator myEnum;

            Place   p;

            tagMatch = null;
            lines = null;
            sb    = null;

            p = null;
            alternateTagTypeTag = null;
            first  = null;
            second = null;
            myEnum = null;

            // Fields are consumed strictly in order, with index advancing by one after each read,
            // so adding or reordering a field shifts every field after it.
            f = ParseFields(fields);
            index = 0;

            m_Invalid = 0;

            try
            {
                // Any exception in this block, such as reading past the end of f, ends parsing.
                // Fields already read keep their values and later ones stay null, which the null
                // checks further down tolerate.
                m_EventTagType     = f[  index]; index = index + 1;
                m_FirstPrincipal   = f[  index]; index = index + 1;

                m_FirstPrincipalSurety = f[  index]; index = index + 1;
                m_Principal1Displayed  = f[  index]; index = index + 1;
                m_Principal2           = f[  index]; index = index + 1;

                m_SecondPrincipalSurety       = f[  index]; index = index + 1;

                m_Principal2Displayed = f[  index]; index = index + 1;
                m_Date                = f[  index]; index = index + 1;

                m_DateSurety = f[  index]; index = index + 1;
                m_PlaceNumber = f[  index]; index = index + 1;

                m_PlaceSurety = f[  index]; index = index + 1;
                m_Note = f[  index]; index = index + 1;

                m_NoteSurety = f[  index]; index = index + 1;
                m_Sentence = f[  index]; index = index + 1;

                // Event.WitnessList, array
                string witnessListTextReference = f[  index]; index = index + 1;
                m_WitnessList = ParseList(witnessListTextReference);

                m_SortDate     = f[  index]; index = index + 1;
                m_MarriageStatus = f[  index]; index = index + 1;

                // Event.Children, array
                string childrenTextReference = f[  index]; index = index + 1;
                m_Children = ParseList(childrenTextReference);

                m_MarriageSequence = f[  index]; index = index + 1;
                m_IsPrimary = f[  index]; index = index + 1;
                m_Status = f[  index]; index = index + 1;
                m_DSID = f[  index]; index = index + 1;
                m_EventNumber = f[  index]; index = index + 1;
            }

            catch
            {
                // a record with fewer fields than expected
                m_Invalid = 1;
            }

            // FTM needs special case for separating out NOTES from FTM place_value
            if (bridge.Format == "FTM" && m_Note != null)
            {
                // Without RegexOptions.Singleline the dot stops at a newline, and the greedy first
                // group splits at the last tilde on the first line. For example, "Born at home~ftm
                // text\nmore" gives m_Note "Born at home" and m_FTMNote "ftm text\nmore".
                regex = new Regex(@"^(.*)~(.*)");  // Unpack the FTM note from the PLACE_NOTE
                noteMatch = regex.Match(m_Note);    // General single-shot match

                // The full pattern matched
                if ((noteMatch != null) && (noteMatch.Success))
                {
                    // Only the first line takes part in the match, so the remaining lines from
                    // SplitLines are appended to the FTM note below and are not kept in m_Note.
                    lines = Utils.SplitLines(m_Note);

                    m_Note = noteMatch.Groups[1].ToString();
                    sb = new StringBuilder("");
                    sb.Append(noteMatch.Groups[2].ToString());

                    i = 1;
                    while (i < lines.Length)
                    {
                        sb.Append("\n" + lines[i]);
                        i = i + 1;
                    }

                    m_FTMNote = sb.ToString();
                }
            }

            if (bridge.Format == "FDB" && m_Note != null)
            {
                // For FDB the note is a packed list. It is unpacked only when it has exactly two
                // items, the first becoming the FTM note and the second the note; any other count
                // leaves m_Note untouched.
                lines = ParseList(m_Note);
                if (lines.Length == 2)
                {
                    m_Note    = lines[1];
                    m_FTMNote = lines[0];
                }
            }

            // Each LoadAll reads from the same bridge, after the event's own fields have been
            // parsed.
            m_Places      = Place.LoadAll(   bridge);

            m_LegacyExhibits = Exhibit.LoadAll(bridge);

            m_Citations   = Citation.LoadAll(bridge);
            m_Tasks       = Task.LoadAll(  bridge);
            m_Witnesses   = Witness.LoadAll(  bridge);
            m_Tagtypes    = Tagtype.LoadAll(  bridge);   // Get the Event Types, should always be one!

            // Flag if Event is blank as long as all Places are Blank
            m_PlacesBlank = true;
            // The flag starts true, so an event with no places at all also counts as having blank
            // places; any non-blank Place clears it.
            myEnum = m_Places.GetEnumerator();
            while (myEnum.MoveNext()) 
            {
                p = (Place) myEnum.Current;
                if (p.IsBlank() == false)
                {
                    m_PlacesBlank = false;
                }
            }

            // A missing or empty GEDCOM tag is replaced by an alternate tag for the event type
            if ((m_Tagtypes == null) || (m_Tagtypes.Count == 0) || (((Tagtype) m_Tagtypes[0]).m_GEDCOM == ""))
            {
                // Reached when there is no tag type or the first one has an empty GEDCOM tag; if
                // AlternateTag returns null, the list is left as it is.
                alternateTagTypeTag = Tagtype.AlternateTag(bridge, m_EventTagType);

                if (alternateTagTypeTag != null)
                {
                    if (m_Tagtypes.Count > 0)    // Handle messed up - but busy data
                    {
                        // The first entry is dropped and the alternate is appended, so with the
                        // expected zero or one entry the alternate ends up at index 0, where
                        // GEDCOMTag reads it.
                        m_Tagtypes.RemoveAt(0);  // Always assume with get back only 1 record or 0!
                    }

                    m_Tagtypes.Add(alternateTagTypeTag);
                }
            }

            // If EVENT 1st or 2nd are null then just make it "0"
            if (m_FirstPrincipal == null)
            {
                // These defaults keep the event-number code below from calling CompareTo on null.
                m_FirstPrincipal = "0";
            }

            if (m_Principal2 == null)
            {
                m_Principal2 = "0";
            }

            // Handle missing EventNumber, which should never occur
            if ((m_EventNumber == null) || (m_EventNumber == ""))
            {
                // Orders the two principals with string CompareTo, so either order gives the same
                // number. With a MARR tag, principals "7" and "12" are swapped because "7" sorts
                // after "12", giving "MARR/12/7", and "12" then "7" gives the same result. The
                // comparison is textual, not numeric.
                first  = m_FirstPrincipal;
                second = m_Principal2;

                if (first.CompareTo(second) > 0)
                {
                    second = m_FirstPrincipal;
                    first  = m_Principal2;
                }

                // If GEDCOMTag() returns null, the built number starts with "/".
                m_EventNumber = this.GEDCOMTag() + "/" + first + "/" + second;
            }

            // Parse out Unknown GEDCOM Tag data forwarded from import
            if (GEDCOMTag() == "GEDC")
            {
                // "GEDC" marks an event whose note carries an unmapped GEDCOM tag; the captured
                // tag replaces it.
                lines = Utils.SplitLines(m_Note);

                // The pattern to match to validate format
                regex = new Regex("Unknown GEDCOM tag:\\s+([_A-Z]+)\\s+(.*)");

                // The match is not anchored and the dot stops at a newline, so group 1 is the
                // uppercase or underscore tag and group 2 is the rest of that line. For example,
                // "Unknown GEDCOM tag: _MILT Served\nin army" sets the tag to "_MILT" and the note
                // to "Served\nin army".
                tagMatch = regex.Match(m_Note);    // General single-shot match

                // The full pattern matched
                if ((tagMatch != null) && (tagMatch.Success) && (tagMatch.Groups[1].ToString() != ""))
                {
                    // Changes m_GEDCOM on the first Tagtype, so IsInternal and ToGEDCOM now see
                    // the real tag instead of "GEDC".
                    SetGEDCOMTag(tagMatch.Groups[1].ToString());
                    m_Note = tagMatch.Groups[2].ToString();

                    // Concatinate any embedded Lines
                    if (lines.Length > 1)
                    {
                        i = 1;
                        while (i < lines.Length)
                        {
                            m_Note = m_Note + "\n" + lines[i];
                            i = i + 1;
                        }
                    }
                }
            }
        }

    //===========================

        public static ArrayList LoadAll(GenBridge bridge)
        {
            Event e;
            ArrayList a;

            e = null;
            a = new ArrayList();

            // Walks the bridge's event cursor, so the list keeps the bridge's order.
            e = bridge.FirstEvent();
            while (e != null)
            {
                // An event is dropped only when pruning is on and IsEmpty is true; otherwise it is
                // kept even if it is blank.
                if ((bridge.ShouldPruneEmptyEvents() == false) || (e.IsEmpty() == false))
                {
                    a.Add(e);
                }

                e = bridge.NextEvent();
            }

            return a;
        }

    // IsEmpty means there is no Date, or Note, or Citation, or valid Place, or Principal

        public bool IsEmpty()
        {
            // True only when all of these hold: no usable date, no note, no citations, all places
            // blank, no place number, and both principals empty according to Utils.IsEmptyField.
            // The placeholder date is matched only in its exact form with one trailing space.
            if ((m_Date == null) || (m_Date == "") || (m_Date == "0000/00/00 "))
            {
                if ((m_Note == null) || (m_Note == ""))
                {
                    if ((m_Citations == null) || (m_Citations.Count == 0))
                    {
                        if (m_PlacesBlank)
                        {
                            if ((m_PlaceNumber == null) || (m_PlaceNumber == ""))
                            {
                                // The constructor defaults both principals to "0", so whether "0"
                                // counts as empty is decided by Utils.IsEmptyField.
                                if (Utils.IsEmptyField(m_FirstPrincipal) && Utils.IsEmptyField(m_Principal2))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            
            return false;
        }

        public bool IsBlank()
        {
            // Same tests as IsEmpty without the principal check, so an event that links people but
            // holds no data is blank; ToGEDCOM skips blank events.
            if ((m_Date == null) || (m_Date == "") || (m_Date == "0000/00/00 "))
            {
                if ((m_Note == null) || (m_Note == ""))
                {
                    if ((m_Citations == null) || (m_Citations.Count == 0))
                    {
                        if (m_PlacesBlank)
                        {
                            if ((m_PlaceNumber == null) || (m_PlaceNumber == ""))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            
            return false;
        }

        public bool IsInternal()
        {
            string tag;
            tag = GEDCOMTag();

            // Tags that are missing, still the unresolved GEDC marker, or contain a double
            // underscore count as internal and produce no GEDCOM output.
            if ((tag == null) || (tag == "") || (tag == "GEDC") || tag.Contains("__"))
            {
                return true;
            }
            
            return false;
        }

    // ====================================================================

        public ValueType Date { get { return GetDate(); } }

        /// <summary>
        /// Returns 1 for a fully parsed record and 0 otherwise, mirroring m_Invalid.
        /// </summary>
        public int Valid() { return (m_Invalid == 0) ? 1 : 0; }

        // ===============================================================
        // Dump() is a "for test and debug only" routine

        public void Dump()
        {
            IEnumerator  wk1;
            IEnumerator  ttr;
            IEnumerator  xr;
            IEnumerator  pr1;
            IEnumerator  ctr;
            IEnumerator  taskr;

            Witness      w1;
            Task         tk;
            Place        pr;
            Citation     cr;
            Exhibit      xb;
            Tagtype      te = null;

            xr   = null;
            xb   = null;
            ttr  = null;
            ctr  = null;
            cr   = null;
            pr1  = null;
            pr   = null;
            taskr = null;
            tk   = null;
            wk1  = null;
            w1   = null;

            // An invalid record prints only this line.
            if (m_Invalid != 0)
            {
                Console.WriteLine("Invalid record");
                return;
            }

            // The try covers only the scalar fields; the collection sections below call Count
            // directly on lists set by the constructor.
            try
            {
                Console.WriteLine("     ---- REC Event ----");
                Console.WriteLine("EventTagType: "        + m_EventTagType);
                Console.WriteLine("FirstPrincipal: " + m_FirstPrincipal);
                Console.WriteLine("FirstPrincipalSurety: "  + m_FirstPrincipalSurety);
                Console.WriteLine("Principal1Displayed: "   + m_Principal1Displayed);
                Console.WriteLine("Principal2: "  + m_Principal2);
                Console.WriteLine("SecondPrincipalSurety: " + m_SecondPrincipalSurety);
                Console.WriteLine("Principal2Displayed: "   + m_Principal2Displayed);
                // The date is shown through Utils.ParseDateSpec rather than as raw text.
                Console.WriteLine("Date: "                + Utils.ParseDateSpec(m_Date));  

                Console.WriteLine("DateSurety: "          + m_DateSurety);
                Console.WriteLine("PlaceNumber: "         + m_PlaceNumber);   

                Console.WriteLine("PlaceSurety: "         + m_PlaceSurety);
                Console.WriteLine("Note: "                + m_Note);

                Console.WriteLine("NoteSurety: "          + m_NoteSurety);
                Console.WriteLine("Sentence: "            + m_Sentence);

                Console.WriteLine("SortDate: "            + m_SortDate);    
                Console.WriteLine("MarriageStatus: "      + m_MarriageStatus);

                Console.WriteLine("MarriageSequence: "    + m_MarriageSequence);
                Console.WriteLine("IsPrimary: "           + m_IsPrimary);

                Console.WriteLine("Status: "              + m_Status);
                Console.WriteLine("DSID: "                + m_DSID);

                Console.WriteLine("EventNumber: "         + m_EventNumber );

            }

            catch (Exception)
            {
                Console.WriteLine("** Exception");
            }

            Console.WriteLine("");

            // Each child collection is printed only when it is non-empty, each item through its
            // own Dump.
            if (m_Tagtypes.Count > 0)
            {
                Console.WriteLine("------ Event Tagtypes -------");
                ttr = m_Tagtypes.GetEnumerator();
                while (ttr.MoveNext()) 
                {
                    te = (Tagtype) ttr.Current;
                    te.Dump();
                }
                Console.WriteLine("");
            }

            if (m_LegacyExhibits.Count > 0)
            {
                Console.WriteLine("------ Event Legacy Exhibits -------");
                xr = m_LegacyExhibits.GetEnumerator();
                while (xr.MoveNext()) 
                {
                    xb = (Exhibit) xr.Current;
                    xb.Dump();
                }
                Console.WriteLine("");
            }

            if (m_Citations.Count > 0)
            {
                Console.WriteLine("------ Event Citations -------");
                ctr = m_Citations.GetEnumerator();
                while (ctr.MoveNext()) 
                {
                    cr = (Citation) ctr.Current;
                    cr.Dump();
                }
                Console.WriteLine("");
            }

            if (m_Places.Count > 0)
            {
                Console.WriteLine("------ Event Places -------");
                pr1 = m_Places.GetEnumerator();
                while (pr1.MoveNext()) 
                {
                    pr = (Place) pr1.Current;
                    pr.Dump();
                }
                Console.WriteLine("");
            }

            if (m_Tasks.Count > 0)
            {
                Console.WriteLine("---- Event Tasks ----");
                taskr = m_Tasks.GetEnumerator();
                while (taskr.MoveNext()) 
                {
                    tk = (Task) taskr.Current;
                    tk.Dump();
                }
                Console.WriteLine("");
            }

            if (m_Witnesses.Count > 0)
            {
                Console.WriteLine("------ Event Witnesss -------");
                wk1 = m_Witnesses.GetEnumerator();
                while (wk1.MoveNext()) 
                {
                    w1 = (Witness) wk1.Current;
                    w1.Dump();
                }
                Console.WriteLine("");
            }

        }

    // ==================================

        public string GEDCOMTag()
        {
            // Reads the tag from the first Tagtype only; returns null when there is no tag type.
            if ((m_Tagtypes == null) || (m_Tagtypes.Count == 0))
            {
                return null;
            }

            return ((Tagtype) m_Tagtypes[0]).m_GEDCOM;
        }
    
        public void SetGEDCOMTag(string tag)
        {
            // With no tag type there is nothing to update, so the call does nothing.
            if ((m_Tagtypes == null) || (m_Tagtypes.Count == 0))
            {
            }

            else
            {
                ((Tagtype) m_Tagtypes[0]).m_GEDCOM = tag;
            }
        }

    // The label of the first TagType

        public string TagLabel()
        {
            // Returns null when there is no tag type.
            if ((m_Tagtypes == null) || (m_Tagtypes.Count == 0))
            {
                return null;
            }

            return ((Tagtype) m_Tagtypes[0]).m_Label;
        }

    // Provide a GEDCOM representation

        public Line ToGEDCOM()
        {
            string gedt;
            Line   l;
            string label;
            Line   ln;
            string descr;

            IEnumerator  er;
            IEnumerator  xr;
            IEnumerator  cr;

            Exhibit  xb;
            Citation ci;

            l        = null;
            descr    = null;
            er       = null;
            cr       = null;
            ci       = null;
            xr       = null;
            xb       = null;

            gedt    = null;


            ln = null;

            // Blank events return null so that callers can skip them.
            if (this.IsBlank())
            {
                return null;
            }

            label = TagLabel();
            // A "Person-Source" event is written as its citations instead of an event line: a
            // single citation returns its own Line, and several are gathered under a new Line.
            if ((label == "Person-Source") && (m_Citations != null) && (m_Citations.Count > 0))
            {
                if (m_Citations.Count > 1)
                {
                    // ln is built with the parameterless Line constructor and holds each citation
                    // as a child.
                    ln = new Line();
                    er = m_Citations.GetEnumerator();
                    while (er.MoveNext())
                    {
                        ci = (Citation) er.Current;
                        ln.Add(ci.ToGEDCOM());
                    }
                    return ln;
                }

                else
                {
                    return ((Citation) m_Citations[0]).ToGEDCOM();
                }
            }

            gedt = GEDCOMTag();

            // Internal Events used only in import preparation have all null or empty tags
            if (IsInternal())
            {
                // This check comes after the Person-Source case, so such an event is written even
                // if its tag is internal.
                return null;
            }

            // The event line carries the tag with the note as its value; children are added below
            // in the order TYPE, NOTE, DATE, PLAC, citations, exhibits.
            l = new Line(gedt, m_Note);

            // If the EventTagType (when openned) was "Fact xxx" then restore it
            if (m_EventTagType.ToLower().StartsWith("fact "))
            {
                // ToLower makes the "fact " prefix test case-insensitive, and the whole tag type
                // text becomes the TYPE value.
                l.Add(new Line("TYPE", m_EventTagType));
            }

            // FTM notes need to come along when exploded as well
            if (!Utils.IsEmptyField(m_FTMNote))
            {
                // m_FTMNote is set by the FTM or FDB unpacking in the constructor.
                l.Add(new Line("NOTE", m_FTMNote));
            }

            // Here the placeholder date is trimmed before the comparison, so it is skipped with or
            // without a trailing space.
            if ((m_Date != null) && (m_Date != "") && (m_Date.Trim() != "0000/00/00"))
            {
                // gedt is reused here, since the tag was already placed on the event line.
                gedt = Utils.ParseDateSpec(m_Date);
                if (gedt == null)
                {
                    // Falls back to the raw date text when ParseDateSpec returns null.
                    gedt = m_Date;
                }

                l.Add(new Line("DATE", gedt));
            }

            // Add the first Place as a PLAC, otherwise fall back to the PlaceNumber
            if ((m_Places != null) && (m_Places.Count > 0))
            {
                // Only the first place is written. If its Description is null, no PLAC is added
                // and m_PlaceNumber is not used as a fallback.
                descr = ((Place) m_Places[0]).Description();
                if (descr != null)
                {
                    l.Add(new Line("PLAC", descr));
                }
            }

            else if ((m_PlaceNumber != null) && (m_PlaceNumber != ""))
            {
                // Used only when no places were loaded.
                l.Add(new Line("PLAC", m_PlaceNumber));
            }

            if (m_Citations != null)
            {
                cr = m_Citations.GetEnumerator();
                while (cr.MoveNext())
                {
                    ci = (Citation) cr.Current;
                    l.Add(ci.ToGEDCOM());
                }
            }

            if (m_LegacyExhibits != null)
            {
                xr = m_LegacyExhibits.GetEnumerator();
                while (xr.MoveNext())
                {
                    xb = (Exhibit) xr.Current;
                    l.Add(xb.ToGEDCOM());
                }
            }

            return l;
        }
    }

    // =================================
    // Holder for tagged list API items
    // =================================

    public class TaggedList : ApiObject {

        /// <summary>
        /// Keys are kept in insertion order to allow lookup by position, while m_TagHash maps each
        /// key to its trimmed value.
        /// </summary>
        protected ArrayList  m_TagList;
        protected Hashtable  m_TagHash;

        // =========================================================

        public TaggedList(GenBridge bridge, string fieldstr) : base(bridge)
        {
            string[] kv;
            string   key;
            string   val;
            int      count;

            string[] fields;  // The record's fields
            string[] items;

            IEnumerator myEnum;

            kv = null;
            key = null;
            val = null;

            fields = null;

            myEnum = null;

            m_TagList = new ArrayList();
            m_TagHash = new Hashtable();

            // Strip the embedded FIELDS of the structure
            fields = ParseFields(fieldstr);
            // Only the first field is used; if ParseFields yields nothing, the whole original
            // string is parsed as the list.
            if (fields.Length > 0)
            {
                fieldstr = fields[0];
            }

            items = ParseList(fieldstr);
            count = 0;
            myEnum = items.GetEnumerator();
            while (myEnum.MoveNext()) 
            {
                fieldstr = (string) myEnum.Current;

                try
                {
                    // When ParseKV splits an item into two or more parts, the first part is the
                    // key and the trimmed second part the value; any further parts are ignored.
                    kv = ParseKV(fieldstr);
                    if ((kv != null) && (kv.Length > 0))
                    {
                        key = null;
                        val = "";

                        if (kv.Length > 1)
                        {
                            key = kv[0];
                            val = kv[1].Trim();
                        }

                        else
                        {
                            // Items without a key get generated keys numbered only among
                            // themselves. For three items where only the first has a key K, the
                            // keys are K, Field1, Field2.
                            count = count + 1;
                            key = "Field" + count.ToString();
                            if (kv.Length > 0)
                            {
                                val = kv[0].Trim();
                            }
                        }

                        // Hashtable.Add throws on a duplicate or null key, and the empty catch
                        // then skips the item. Because the list is added to after the hash,
                        // m_TagList and m_TagHash stay in step, and the first occurrence of a key
                        // is the one kept.
                        m_TagHash.Add(key, val);
                        m_TagList.Add(key);
                    }
                }

                catch (Exception)
                {
                }
            }
        }

    // Tagged lookup

        public string Tag(string name)
        {
            // A missing key returns "" rather than null, so callers cannot tell a missing tag from
            // an empty value.
            if (m_TagHash.ContainsKey(name))
            {
                return (string) m_TagHash[name];
            }

            return "";
        }

    // Index lookup

        public string Index(int i)
        {
            // An out-of-range position returns null, unlike Tag.
            if ((i >= 0) && (i < m_TagList.Count))
            {
                return (string) m_TagHash[m_TagList[i]];
            }

            return null;
        }

    // Number against list size

        public int Count() { return m_TagList.Count; }

    // Debug dump

        public void Dump()
        {
            IEnumerator myEnum;
            string      key;

            // Prints the items in insertion order, using Tag for the values.
            myEnum = m_TagList.GetEnumerator();

            while (myEnum.MoveNext()) 
            {
                key = (string) myEnum.Current;
                Console.WriteLine("   " + key + " : " + Tag(key));
            }

        }
    }
}
