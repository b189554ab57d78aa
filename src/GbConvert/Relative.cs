/*
 * Builds relative records from bridge field strings. The numeric tag type is resolved to a label
 * through the bridge, and the record's citations are loaded. LoadAll gathers relatives from the
 * bridge until it returns null. IsFather and IsMother search the resolved label, ignoring case,
 * and Pedigree exposes the relation-type field.
 */
using System;
using System.Collections;

namespace GbConvert
{
    public class Relative : ApiObject
    {
        /// <summary>
        /// Fills Relative fields.
        /// </summary>
        /// <param name="fieldstr"></param>
        protected void PopulateFields(String fieldstr)
        {
            String _tag = null;
            int i = 0;
            String[] Fields = ApiObject.ParseFields(fieldstr);

            try
            {
                // Fields are copied by position; a short string leaves the later members null.
                this.m_ID = Fields[i]; i++;
                this.m_TagType = Fields[i]; i++;
                this.m_IsPrimary = Fields[i]; i++;
                this.m_Surety = Fields[i]; i++;
                this.m_Memo = Fields[i]; i++;
                this.m_MemoSurety = Fields[i]; i++;
                this.m_RelationType = Fields[i]; i++;
                // fields beyond this not used
            }
            catch (Exception)
            {
            }

            m_Tag = m_TagType;  // kept when the tag-type table has no label for the type
            try
            {
                // A non-numeric type makes Convert.ToInt32 throw, and the catch swallows it. In
                // that case, or when TagInfo returns null, m_Tag stays the raw type string.
                _tag = m_Bridge.TagInfo(System.Convert.ToInt32(this.m_TagType));
                if (_tag != null)
                {
                    m_Tag = _tag;
                }
            }
            catch (Exception)
            {
            }
            // load citations!
            m_Citations = Citation.LoadAll(m_Bridge);
        }

        public Relative(GenBridge bridge, string fieldstr) : base(bridge)
        {
            PopulateFields(fieldstr);
        }

        /// <summary>
        /// Retrieves all Relative objects (using FirstRelative() and NextRelative())
        /// </summary>
        /// <param name="bridge"></param>
        /// <returns></returns>
        public static ArrayList LoadAll(GenBridge bridge)
        {
            Relative Relative = null;
            ArrayList Relatives = null;

            Relatives = new ArrayList();
            Relative = bridge.FirstRelative();
            // Ends when the bridge returns null; with no relatives the result is an empty list.
            while (Relative != null)
            {
                Relatives.Add(Relative);
                Relative = bridge.NextRelative();
            }
            return Relatives;
        }

        public void Dump()
        {
            IEnumerator ie = null;
            Citation c = null;
            // The header shows the resolved label rather than the numeric type.
            Console.WriteLine("------- REC Relative [" + m_Tag + "] -----------");
            Console.WriteLine("ID: " + m_ID);
            Console.WriteLine("TagType: " + m_TagType);
            Console.WriteLine("IsPrimary: " + m_IsPrimary);
            Console.WriteLine("Surety: " + m_Surety);
            Console.WriteLine("Memo: " + m_Memo);
            Console.WriteLine("MemoSurety: " + m_MemoSurety);
            Console.WriteLine("RelationType: " + m_RelationType);
            if (m_Citations.Count > 0)
            {
                Console.WriteLine("------ Relative Citations -------");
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

        public bool IsFather()
        {
            // This is a substring test on the lower-cased label, so "Father" and "Stepfather" both
            // match. A raw numeric fallback never matches.
            return m_Tag != null && m_Tag.ToLower().Contains("father");
        }
        public bool IsMother()
        {
            return m_Tag != null && m_Tag.ToLower().Contains("mother");
        }

        /// <summary>
        /// Returns the relation-type field unchanged, which can be null when the field string was
        /// too short.
        /// </summary>
        public string Pedigree
        {
            get
            {
                return m_RelationType;
            }
        }


        public int m_Invalid;
        public String m_ID;
        public String m_TagType;
        public String m_IsPrimary;
        public String m_Surety;
        public String m_Memo;
        public String m_MemoSurety;
        public String m_RelationType;

        public System.Collections.ArrayList m_Citations;

        public String m_Tag;
    }
}
