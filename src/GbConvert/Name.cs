/*
 * Builds name records from the bridge's field strings. Each record also carries tag values through
 * TaggedList's Tag lookup, a list of citations and a list of tag types. LoadAll gathers the names
 * from the bridge. The static helpers then choose among one person's names: the best overall name,
 * the first married name, the first nickname, or the first non-empty title. Label, taken from the
 * first tag type, drives those choices. ToGEDCOM writes a NAME line from the GivenName, Surname
 * and Suffix tags and nests one line per citation beneath it.
 */
using System;

using System.Collections;

namespace GbConvert
{
    public class Name : TaggedList
    {
        /// <summary>
        /// Fields are copied by position. A short string stops the copying part-way, and the
        /// exception is swallowed, so later members stay null.
        /// </summary>
        protected void PopulateFields(String Fieldstr)
        {
            int i = 0;
            string[] Fields = ApiObject.ParseFields(Fieldstr);
            try
            {
                this.m_Name = Fields[i]; i++;
                this.m_NamePrintStyle = Fields[i]; i++;
                this.m_MaxNameSurety = Fields[i]; i++;
                this.m_NameAliasTagType = Fields[i]; i++;
                this.m_FlagForUserSelectionFromPicklist = Fields[i]; i++;
                this.m_HowSurnameWasDerived = Fields[i]; i++;
                this.m_HowGivenNameWasDerived = Fields[i]; i++;
                this.m_IsPrimaryName = Fields[i]; i++;
                this.m_MemoDescribingName = Fields[i]; i++;
                this.m_MaxMemoSurety = Fields[i]; i++;
                this.m_NameDate = Fields[i]; i++;
                this.m_NameDateSurety = Fields[i]; i++;
                this.m_NameSortDate = Fields[i]; i++;
                this.m_Title = Fields[i]; i++;
                this.m_AlsoKnownAs = Fields[i]; i++;
                // fields beyond this not used at the moment
            }
            catch (Exception)
            {
            }

            // Runs after parsing whether or not parsing finished, so the citation and tag-type
            // lists are loaded through the bridge for every name built.
            m_Citations = Citation.LoadAll(m_Bridge);
            m_Tagtypes = Tagtype.LoadAll(m_Bridge);
        }

        /// <summary>
        /// Loads all name records.
        /// </summary>
        /// <param name="bridge"></param>
        /// <returns></returns>
        public static ArrayList LoadAll(GenBridge bridge)
        {
            Name name = null;
            ArrayList names = null;

            names = new ArrayList();
            name = bridge.FirstName();
            while (name != null)
            {
                names.Add(name);
                name = bridge.NextName();
            }
            return names;
        }

        /// <summary>
        /// Precedence is: the first name labelled "Name-Var", then the first whose primary flag is
        /// "Y", then the highest score. Returns null for an empty list.
        /// </summary>
        public static Name BestName(ArrayList names)
        {
            Name name;
            int score;
            int bestScore = 0;
            Name bestName = null;
            Name varName = null;
            Name prefName = null;

            foreach (var o in names)
            {
                name = (Name)o;
                if (varName == null && name.Label == "Name-Var") {
                    varName = name;
                }
                if (prefName == null && name.m_IsPrimaryName == "Y") {
                    prefName = name;
                }
                // Score is one point each for a non-empty GivenName, Surname and Title tag, so 0
                // to 3. Because the test is >=, ties go to the later name. For example, scores 2,
                // 2, 1 pick the second name, and if every name scores 0 the last one is picked.
                score = 0; 
                if (name.Tag("GivenName") != null && name.Tag("GivenName") != "") score += 1;
                if (name.Tag("Surname") != null && name.Tag("Surname") != "") score += 1;
                if (name.Tag("Title") != null && name.Tag("Title") != "") score += 1;
                if (score >= bestScore)
                {
                    bestScore = score;
                    bestName = name;
                }
            }
            if (varName != null)
                return varName;
            if (prefName != null)
                return prefName;
            return bestName;
        }

        public static Name MarriedName(ArrayList names)
        {
            Name name;
            foreach (Object o in names)
            {
                name = (Name)o;
                // Returns the first name labelled "Name-Marr", or null when no name has that
                // label.
                if(name.Label != null && name.Label == "Name-Marr")
                {
                    return name;
                }
            }
            return null;
        }

        public static Name NickName(ArrayList names)
        {
            Name name;
            foreach (Object o in names)
            {
                name = (Name)o;
                // Returns the first name labelled "Name-Nick", or null when no name has that
                // label.
                if (name.Label != null && name.Label == "Name-Nick")
                {
                    return name;
                }
            }
            return null;
        }

        public static String Title(ArrayList names)
        {
            Name n;
            foreach (Object o in names)
            {
                n = (Name)o;
                // Returns the Title tag of the first name whose title is not the empty string.
                // Returns null for an empty list or when every title equals "".
                if (n.Tag("Title") != "")
                    return n.Tag("Title");
            }
            return null;
        }

        public string Label
        {
            get
            {
                return GetLabel();
            }
        }

        /// <summary>
        /// Only the first tag type is consulted. A name with no tag types has a null label, so it
        /// can never be chosen as a married, nick or variant name.
        /// </summary>
        protected string GetLabel()
        {
            if (m_Tagtypes != null && m_Tagtypes.Count > 0)
            {
                Tagtype tag = (Tagtype)m_Tagtypes[0];
                return tag.m_Label;
            }
            return null;
        }

        public string FullName()
        {
            return Tag("GivenName") + " /" + Tag("Surname") + "/" + Tag("Suffix");
        }



        // method toGEDCOM: generate <GEDCOM.Line> structure from REC Name.
        public GEDCOM.Line ToGEDCOM()
        {
            GEDCOM.Line name = null;
            IEnumerator ie = null;
            Citation cl = null;
            // The surname is wrapped in slashes in the GEDCOM style. GivenName "John", Surname
            // "Smith" and Suffix "Jr" give "John /Smith/Jr". With an empty given name the value
            // still starts " /Smith/".
            name = new GEDCOM.Line("NAME", Tag("GivenName") + " /" + Tag("Surname") + "/" + Tag("Suffix"));
            // Each part line is written only when its tag is not the empty string.
            if (Tag("GivenName") != "")
            {
                name.Add(new GEDCOM.Line("GIVN", Tag("GivenName")));
            }
            if (Tag("Surname") != "")
            {
                name.Add(new GEDCOM.Line("SURN", Tag("Surname")));
            }
            if (Tag("Prefix") != "")
            {
                name.Add(new GEDCOM.Line("NPFX", Tag("Prefix")));
            }

            if (Tag("Suffix") != "")
            {
                name.Add(new GEDCOM.Line("NSFX", Tag("Suffix")));
            }

            // Citation lines are nested under NAME in list order; a null list adds none.
            if (m_Citations != null)
            {
                ie = m_Citations.GetEnumerator();
                // iterate over citations, 
                try
                {
                    while (ie.MoveNext())
                    {
                        cl = (Citation)ie.Current;
                        name.Add(cl.ToGEDCOM());
                    }
                }
                finally
                {
                    IDisposable disposable = ie as IDisposable;
                    if (disposable != null) disposable.Dispose();
                }
            }

            return name;
        }

        /// <summary>
        /// Callers must check for null, which is returned when the Title tag is missing or empty.
        /// </summary>
        public GEDCOM.Line TitleGEDCOM()
        {
            if (Tag("Title") != null && Tag("Title") != "")
            {
                GEDCOM.Line title = new GEDCOM.Line("TITL", Tag("Title"));
                return title;
            }
            return null;
        }

        // method Dump: dump all Name fields to Console.
        public new void Dump()
        {
            IEnumerator ie, it = null;
            Citation c = null;
            Tagtype t = null;
            Console.WriteLine("---- REC Name ----");
            Console.WriteLine("Name : " + m_Name);

            base.Dump();

            Console.WriteLine("NamePrintStyle : " + m_NamePrintStyle);
            Console.WriteLine("MaxNameSurety : " + m_MaxNameSurety);
            Console.WriteLine("NameAliasTagType : " + m_NameAliasTagType);
            Console.WriteLine("FlagForUserSelectionFromPicklist : " + m_FlagForUserSelectionFromPicklist);
            Console.WriteLine("HowSurnameWasDerived : " + m_HowSurnameWasDerived);
            Console.WriteLine("HowGivenNameWasDerived : " + m_HowGivenNameWasDerived);
            Console.WriteLine("IsPrimaryName : " + m_IsPrimaryName);
            Console.WriteLine("MemoDescribingName : " + m_MemoDescribingName);
            Console.WriteLine("MaxMemoSurety : " + m_MaxMemoSurety);
            Console.WriteLine("NameDate : " + m_NameDate);
            Console.WriteLine("NameDateSurety : " + m_NameDateSurety);
            Console.WriteLine("NameSortDate : " + m_NameSortDate);
            Console.WriteLine("Title : " + m_Title);
            Console.WriteLine("AlsoKnownAs : " + m_AlsoKnownAs);
            // The tag-type and citation sections are printed only when their lists have entries,
            // each followed by a blank line.
            if (m_Tagtypes.Count > 0)
            {
                Console.WriteLine("------ Name Tagtypes -------");
                it = m_Tagtypes.GetEnumerator();
                // iterate over name tagtypes, dumping each
                try
                {
                    while (it.MoveNext())
                    {
                        t = (Tagtype)it.Current;
                        t.Dump();
                    }
                }
                finally
                {
                    IDisposable disposable = it as IDisposable;
                    if (disposable != null) disposable.Dispose();
                }
                Console.WriteLine("");
            }
            if (m_Citations.Count > 0)
            {
                Console.WriteLine("------ Name Citations -------");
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
        }

        /// <summary>
        /// The base constructor receives the same field string, and PopulateFields then parses it
        /// again for this class's fields.
        /// </summary>
        public Name(GenBridge bridge, string fieldstr) : base(bridge, fieldstr)
        {
            PopulateFields(fieldstr);
        }

        protected System.Collections.ArrayList m_Citations;
        protected ArrayList m_Tagtypes;

        protected String m_Name;
        protected String m_NamePrintStyle;
        protected String m_MaxNameSurety;
        protected String m_NameAliasTagType;
        protected String m_FlagForUserSelectionFromPicklist;
        protected String m_HowSurnameWasDerived;
        protected String m_HowGivenNameWasDerived;
        protected String m_IsPrimaryName;
        protected String m_MemoDescribingName;
        protected String m_MaxMemoSurety;
        protected String m_NameDate;
        protected String m_NameDateSurety;
        protected String m_NameSortDate;
        protected String m_Title;
        protected String m_AlsoKnownAs;
    }
}
