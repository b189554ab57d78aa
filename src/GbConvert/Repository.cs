/*
 * Repository and Task records are built from a delimited field string that ApiObject.ParseFields
 * splits, with each field assigned by position. Each Repository constructor increments a shared
 * static counter to get its cross-reference ID, then loads place and task lists through the
 * bridge's First/Next cursors. ToGEDCOM returns null for a repository that IsEmpty rejects;
 * otherwise it builds a REPO line with NAME and an ADDR taken from the first loaded place or from
 * the raw place number. RepositoryNumber reads one field from a record string without building an
 * object, and the Dump methods print every field to the console.
 */
using System;
using System.IO;
using System.Collections;

namespace GbConvert
{
	public class Repository : ApiObject
	{
        /// <summary>
        /// The counter is shared by every Repository in the process and is incremented before it is
        /// read, so the first repository built gets index 1 and the tenth gets 10. No shown code
        /// resets it.
        /// </summary>
        static public int   m_staticIndex = 0;   // HACK used for unique repositories

        public int       m_Index;
	    public string      m_Abbrev;
	    public string      m_Name;
	    public string      m_PlaceNumber;
	    public string      m_Memo;
	    public string      m_RepID;
	    public string      m_RecordNumber;
	    public string	    m_Selected;
	    public string      m_RepoNumber;
	    public string	    m_UserRepoNumber;
	    public string	    m_IsPrimary;
        public string      m_DSID;
        public string      m_REFID;
	    public ArrayList	m_Places;
        public ArrayList	m_Tasks;

        public string XrefID
        {
            get
            {
                // Index 3 yields "REPO3". The text has no surrounding @ signs; the third argument
                // of the GEDCOM.Line constructor receives it unwrapped.
                return "REPO" + m_Index.ToString();
            }
        }

        // ---------------------------------------
        //          Class Functions
        // ---------------------------------------
        
        /**
         * Determine if a repository contains enough information to actually
         * be exported.
         */
        public bool IsEmpty()
        {
            // A repository is kept if it has a name, at least one loaded place, or a place number
            // other than "~~~~". ToGEDCOM uses the same three tests, so the two must stay in step.
            if (!GEDCOM.Utils.IsEmptyField(m_Name))
                return false;
            if (m_Places != null && m_Places.Count > 0)
                return false;
            if (!GEDCOM.Utils.IsEmptyField(m_PlaceNumber) && m_PlaceNumber != "~~~~")
                return false;
            return true;
        }

	    // ---------------------------------------
	    // Family Windows File Format
	    // ---------------------------------------

	    /**
	     * Load up and parse out all of the data.
	     */
	    public Repository(GenBridge bridge, string fieldstr)
            : base(bridge)
	    {
		    int fieldi;
		    String[] fields = null;

            // The index is taken before the fields are parsed, so a record whose fields fail to
            // parse still uses up an index.
            Repository.m_staticIndex++;
            m_Index = Repository.m_staticIndex;

		    fields = ApiObject.ParseFields(fieldstr);

            fieldi = 0;
            // The fields are read in a fixed order. If the array is shorter than twelve, the index
            // that runs past its end throws, and the empty catch keeps every earlier assignment
            // and leaves the rest null. For example, five fields set m_Abbrev through m_RepID, and
            // m_RecordNumber through m_REFID stay null.
            try
            {
                m_Abbrev = fields[fieldi++];
                m_Name = fields[fieldi++];
                m_PlaceNumber = fields[fieldi++];
                m_Memo = fields[fieldi++];
                m_RepID = fields[fieldi++];
                m_RecordNumber = fields[fieldi++];
                m_Selected = fields[fieldi++];
                m_RepoNumber = fields[fieldi++];
                m_UserRepoNumber = fields[fieldi++];
                m_IsPrimary = fields[fieldi++];
                m_DSID = fields[fieldi++];
                m_REFID = fields[fieldi++];
            }
            catch (Exception) { }

            // Both lists are filled at construction by walking the bridge cursors. IsEmpty and
            // ToGEDCOM later read m_Places, and Dump reads both lists.
            m_Places = Place.LoadAll(bridge);
            m_Tasks = Task.LoadAll(bridge);
	    }

        // -----------------------------------------
        //           GEDCOM Exporter
        // -----------------------------------------
        /**
         * GEDCOM exporter
         */
        public GEDCOM.Line ToGEDCOM()
        {
            GEDCOM.Line gObj = null;
		    string addr = null;

            // Callers receive null for an empty repository and must skip it rather than add it to
            // the output.
            if (IsEmpty())
                return null;

            gObj = new GEDCOM.Line("REPO", "", XrefID);
            // NAME is always written, so a repository kept only because of its places or place
            // number still gets a NAME line holding whatever m_Name contains.
            gObj.Add(new GEDCOM.Line("NAME", m_Name));

            if (m_Places != null && m_Places.Count > 0)
            {
                // Only the first place is used. If its Description returns null, no ADDR is
                // written, and the place-number branch below is not tried, because it sits in the
                // else.
                addr = ((Place) m_Places[0]).Description();
			    if (addr != null)
    				gObj.Add(new GEDCOM.Line("ADDR", addr));
            }
            else if (m_PlaceNumber != null && m_PlaceNumber != "" && m_PlaceNumber != "~~~~")
            {
                // When no places were loaded, the raw place-number text itself becomes the address
                // value.
                gObj.Add(new GEDCOM.Line("ADDR", m_PlaceNumber));
            }
            return gObj;
        }


        /**
         * Load all of the Repositories from the database
         */
        static public System.Collections.ArrayList LoadAll(GenBridge bridge)
        {
            Repository            repo  = null;
            System.Collections.ArrayList AllRepos = null;

            // The list is created before the loop, so a bridge with no repositories gives an empty
            // list, not null.
            AllRepos = new System.Collections.ArrayList();

            // Get the first repository in the database
            repo = bridge.FirstRepository();

            // Loop until we run out of repositories
            while (repo != null)
            {
                AllRepos.Add(repo);
                repo = bridge.NextRepository();
            }

            return AllRepos;
        }

        /**
         * Figure out what the repository number is
         */
        public static string RepositoryNumber(string fieldstr)
        {
            int      fieldi;
            String[] fields = null;
            string   val;

            fields = ApiObject.ParseFields(fieldstr);

            // Index 5 is the sixth field, the same position the constructor stores in
            // m_RecordNumber (Abbrev 0, Name 1, PlaceNumber 2, Memo 3, RepID 4, RecordNumber 5).
            // No Repository is built here, so the static index does not move.
            fieldi = 5;
            try
            {
                val = fields[fieldi];
            }
            catch (Exception)
            {
                // A record with fewer than six fields makes the lookup throw, and the method
                // returns null instead.
                val = null;
            }
            return val;
        }

        public void Dump()
        {
            System.Console.WriteLine(" ---- REC Repository ----");

            System.Console.WriteLine("Abbrev : " + m_Abbrev);
            System.Console.WriteLine("Name : " + m_Name);
            System.Console.WriteLine("PlaceNumber : " + m_PlaceNumber);
            System.Console.WriteLine("Memo : " + m_Memo);
            System.Console.WriteLine("RepID : " + m_RepID);
            System.Console.WriteLine("RecordNumber : " + m_RecordNumber);
            System.Console.WriteLine("Selected : " + m_Selected);
            System.Console.WriteLine("RepoNumber : " + m_RepoNumber);
            System.Console.WriteLine("UserRepoNumber : " + m_UserRepoNumber);
            System.Console.WriteLine("IsPrimary : " + m_IsPrimary);
            System.Console.WriteLine("DSID : " + m_DSID);
            System.Console.WriteLine("REFID : " + m_REFID);

            // Each list gets a section header only when it has entries, which keeps the output
            // short for repositories with no places or tasks.
            if (m_Places.Count > 0)
            {
                System.Console.WriteLine("------ Repository Places -------");
			    foreach (Place o in m_Places)
                    o.Dump();
                System.Console.WriteLine("");
            }

            if (m_Tasks.Count > 0)
            {
                System.Console.WriteLine("---- Repository Tasks ----");
			    foreach (Task o in m_Tasks)
                    o.Dump();
            }
        }
	}


    /// <summary>
    /// A Task holds eighteen string fields taken positionally from one record string and is never
    /// exported to GEDCOM in the code shown.
    /// </summary>
    public class Task : ApiObject
    {
        public string   m_Principal1ID;
        public string   m_Principal2ID;
        public string   m_Text;
        public string   m_Comments;
        public string   m_Notes;
        public string   m_Keywords;
        public string   m_DateEdited;
        public string   m_DateDesigned;
        public string   m_DateBegin;
        public string   m_DateProgress;
        public string   m_DateCompleted;
        public string   m_DatePlanned;
        public string   m_Expenses;
        public string   m_PersonID;
        public string   m_EventID;
        public string   m_SourceID;
        public string   m_RepositoryID;
        public string   m_DSID;

        // ---------------------------------------
        //          Class Constructor
        // ---------------------------------------
        public Task(GenBridge bridge, string fieldstr)
            : base(bridge)
        {
            int fieldi;
            String[] fields = null;

            fields = ApiObject.ParseFields(fieldstr);

            fieldi = 0;
            // The fields are at positions 0 (m_Principal1ID) through 17 (m_DSID). A shorter array
            // stops assignment at its end through the empty catch, leaving the later fields null.
            try
            {
                m_Principal1ID = fields[fieldi++];
                m_Principal2ID = fields[fieldi++];
                m_Text = fields[fieldi++];
                m_Comments = fields[fieldi++];
                m_Notes = fields[fieldi++];
                m_Keywords = fields[fieldi++];
                m_DateEdited = fields[fieldi++];
                m_DateDesigned = fields[fieldi++];
                m_DateBegin = fields[fieldi++];
                m_DateProgress = fields[fieldi++];
                m_DateCompleted = fields[fieldi++];
                m_DatePlanned = fields[fieldi++];
                m_Expenses = fields[fieldi++];
                m_PersonID = fields[fieldi++];
                m_EventID = fields[fieldi++];
                m_SourceID = fields[fieldi++];
                m_RepositoryID = fields[fieldi++];
                m_DSID = fields[fieldi++];
            }
            catch (Exception) { }
        }

        // ---------------------------------------
        //        Class Methods
        // ---------------------------------------

        static public System.Collections.ArrayList LoadAll(GenBridge bridge)
        {
            Task             task = null;
            System.Collections.ArrayList AllTask = null;

            // The list exists before the cursor is walked, so when FirstTask returns null the
            // caller gets an empty list.
            AllTask = new System.Collections.ArrayList();

            // Get the first task in the database
            task = bridge.FirstTask();

            // Loop until we run out of tasks
            while (task != null)
            {
                AllTask.Add(task);
                task = bridge.NextTask();
            }
            return AllTask;
        }

        public void Dump()
        {
            System.Console.WriteLine("   --- REC Task ---");
            System.Console.WriteLine("Principal1ID : " + m_Principal1ID);
            System.Console.WriteLine("Principal2ID : " + m_Principal2ID);
            System.Console.WriteLine("Text : " + m_Text);
            System.Console.WriteLine("Comments : " + m_Comments);
            System.Console.WriteLine("Notes : " + m_Notes);
            System.Console.WriteLine("Keywords : " + m_Keywords);
            System.Console.WriteLine("DateEdited : " + m_DateEdited);
            System.Console.WriteLine("DateDesigned : " + m_DateDesigned);
            System.Console.WriteLine("DateBegin : " + m_DateBegin);
            System.Console.WriteLine("DateProgress : " + m_DateProgress);
            System.Console.WriteLine("DateCompleted : " + m_DateCompleted);
            System.Console.WriteLine("DatePlanned : " + m_DatePlanned);
            System.Console.WriteLine("Expenses : " + m_Expenses);
            System.Console.WriteLine("PersonID : " + m_PersonID);
            System.Console.WriteLine("EventID : " + m_EventID);
            System.Console.WriteLine("SourceID : " + m_SourceID);
            System.Console.WriteLine("RepositoryID : " + m_RepositoryID);
            System.Console.WriteLine("DSID : " + m_DSID);
        }
    }
}
