/*
 * Turns one delimited field string from the bridge into an exhibit record, and turns that record
 * into a GEDCOM OBJE line. The constructor splits the string with ApiObject.ParseFields and copies
 * the fields, by position, into public string members. LoadAll keeps asking the bridge for
 * exhibits until it gets null and collects each one. ToGEDCOM picks a single file path in the
 * order image, text, audio, video, and adds only the child lines whose values are non-empty.
 */
using System;

using System.Collections;

namespace GbConvert
{
    public class Exhibit : ApiObject
    {
        /// <summary>
        /// Fields are assigned strictly by position, so this order must match what ParseFields
        /// returns. A short string makes an index run past the end; the catch swallows that and the
        /// remaining members stay null. For example, with 3 fields only name, description and
        /// primary flag are set.
        /// </summary>
        protected void PopulateFields(String Fieldstr)
        {
            int i = 0;
            string[] Fields = ApiObject.ParseFields(Fieldstr);

            try
            {
                this.m_Name = Fields[i]; i++;
                this.m_Description = Fields[i]; i++;
                this.m_IsPrimary = Fields[i]; i++;
                this.m_TextFile = Fields[i]; i++;
                this.m_ImageFile = Fields[i]; i++;
                this.m_AudioFile = Fields[i]; i++;
                this.m_VideoFile = Fields[i]; i++;
                this.m_DSID = Fields[i]; i++;
                this.m_ID = Fields[i]; i++;
                // fields beyond this not used at the moment
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads all exhibit records.
        /// </summary>
        /// <param name="bridge"></param>
        /// <returns></returns>
        public static ArrayList LoadAll(GenBridge bridge)
        {
            Exhibit Exhibit = null;
            ArrayList Exhibits = null;

            Exhibits = new ArrayList();
            // The loop depends on the bridge returning null once no exhibit remains. If there are
            // none, the result is an empty list rather than null.
            Exhibit = bridge.FirstExhibit();
            while (Exhibit != null)
            {
                Exhibits.Add(Exhibit);
                Exhibit = bridge.NextExhibit();
            }
            return Exhibits;
        }

        /// <summary>
        /// Returns GEDCOM object for the exhibit.
        /// </summary>
        /// <returns></returns>
        public GEDCOM.Line ToGEDCOM()
        {
            GEDCOM.Line obje = null;

            String file = null;

            obje = new GEDCOM.Line("OBJE");

            // TITL is added only for a non-empty name, so an unnamed exhibit yields an OBJE with
            // no title.
            if (!String.IsNullOrEmpty(m_Name))
            {
                obje.Add(new GEDCOM.Line("TITL", m_Name));
            }

            // Only one FILE line is written, taken from the first non-empty path. For example, an
            // empty image with text "a.txt" and audio "b.wav" gives FILE a.txt, and the audio path
            // is dropped.
            file = m_ImageFile;
            if (String.IsNullOrEmpty(file))
                file = m_TextFile;
            if (String.IsNullOrEmpty(file))
                file = m_AudioFile;
            if (String.IsNullOrEmpty(file))
                file = m_VideoFile;

            if (!String.IsNullOrEmpty(file))
            {
                // For the FTW format a single leading "!" is removed, so "!pics\x.jpg" becomes
                // "pics\x.jpg". Other formats keep the path as it is.
                if (this.m_Bridge.Format == "FTW" && file.StartsWith("!"))
                    file = file.Substring(1);
                obje.Add(new GEDCOM.Line("FILE", file));
            }

            if (!String.IsNullOrEmpty(m_Description))
            {
                obje.Add(new GEDCOM.Line("NOTE", m_Description));
            }

            return obje;
        }

        /// <summary>
        /// Dumps the exhibit to Console.
        /// </summary>
        public void Dump()
        {
            Console.WriteLine("------- REC Exhibit [" + m_Name + "] -----------");
            Console.WriteLine("Name : " + m_Name);
            Console.WriteLine("Description : " + m_Description);
            Console.WriteLine("IsPrimary : " + m_IsPrimary);
            Console.WriteLine("TextFile : " + m_TextFile);
            Console.WriteLine("ImageFile : " + m_ImageFile);
            Console.WriteLine("AudioFile : " + m_AudioFile);
            Console.WriteLine("VideoFile : " + m_VideoFile);
            Console.WriteLine("DSID : " + m_DSID);
            Console.WriteLine("ID : " + m_ID);
        }

        public Exhibit(GenBridge bridge, string Fieldstr) : base(bridge)
        {
            PopulateFields(Fieldstr);
        }

        public String m_Name;
        public String m_Description;
        public String m_IsPrimary;
        public String m_TextFile;
        public String m_ImageFile;
        public String m_AudioFile;
        public String m_VideoFile;
        public String m_DSID;
        public String m_ID;
    }
}
