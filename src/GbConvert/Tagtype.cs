/*
 * Describes a genealogy event or attribute type and maps free-text event names onto standard tags.
 * The constructor fills up to ten fields in order from a pipe-delimited record, and LoadAll
 * collects every such record the bridge yields. AlternateTag does the translation. It builds a
 * shared static table of lower-case names and abbreviations on first use, and for FDB sources it
 * falls back to accepting a bare upper-case tag. It warns once per unknown name and wraps the
 * result in a new Tagtype whose m_GEDCOM holds the tag.
 */
using System;
using System.Collections;

namespace GbConvert 
{ 
	public class Tagtype : ApiObject
	{ 
    /// <summary>
    /// These fields are filled from record positions 0 to 9 in the order they are declared, and any
    /// position the record lacks leaves its field null.
    /// </summary>
    public string m_AdminGroup;
    public string m_Label;
    public string m_Abbrev;
    public string m_GEDCOM;
    public string m_DSID;
    public string m_Tsentence;
    public string m_PastTense;
    public string m_MaxYear;
    public string m_MinYear;
    public string m_Properties;

		/// <summary>
		/// This table is shared by all calls and is built on first use by AlternateTag. Its keys
		/// must be lower case, because lookups lower-case the input.
		/// </summary>
		public static System.Collections.Hashtable m_AlttagHash;
		/// <summary>
		/// Remembers the names already warned about, so each unknown name is reported only once
		/// while the process runs.
		/// </summary>
		public static System.Collections.Hashtable m_ErrortagHash;

		public Tagtype( GenBridge bridge, string fieldstr)
			: base(bridge)
    { 
		  string[] fields = null;
		  fields = ParseFields(fieldstr);

      // f advances one field at a time, so a short record stops at the first missing index. The
      // IndexOutOfRangeException is swallowed and every later field stays null.
      int f = 0;
	    try
	    {
      	m_AdminGroup = fields[f];
        f = f + 1;
      	m_Label = fields[f];
        f = f + 1;
      	m_Abbrev = fields[f];
        f = f + 1;
      	m_GEDCOM = fields[f];
        f = f + 1;
        m_DSID = fields[f];
        f = f + 1;
      	m_Tsentence = fields[f];
        f = f + 1;
      	m_PastTense = fields[f];
        f = f + 1;
      	m_MaxYear = fields[f];
        f = f + 1;
        m_MinYear = fields[f];
        f = f + 1;
        m_Properties = fields[f];
        f = f + 1;
      }
      catch (Exception)
      {
        //ignore it as some records are trimmed and do not have as many passed as expected
      }
    }
	
		public static System.Collections.ArrayList LoadAll(GenBridge bridge)
		{ 
			Tagtype tagtype = null;
			System.Collections.ArrayList tagsAll = null;

			tagsAll = new System.Collections.ArrayList();

			// for the records let's add to the arraylist
      tagtype = bridge.FirstTagtype();
			// Records are pulled until the bridge returns null. The list keeps the bridge's order,
			// and an empty source gives an empty list.
			while (tagtype != null)
			{
				tagsAll.Add(tagtype);

				tagtype = bridge.NextTagtype();
			}

			return tagsAll;
		}

    /// <summary>
    /// find the gedcom 5.5 equivalent for the event tag types - not yet implemented for all
    /// </summary>
    /// <param name="bridge"></param>
    /// <param name="alttag"></param>
    /// <returns></returns>
		public static Tagtype AlternateTag(GenBridge bridge, string alttag)
		{
      string tagType = null;
      System.Text.RegularExpressions.Regex tagReg = null;
      System.Text.RegularExpressions.Match match = null;

			// The table is built only on the first call; later calls reuse it.
			if (m_AlttagHash == null)
			{ 
				m_AlttagHash = new  System.Collections.Hashtable ();
				// new FDB4 names
				m_AlttagHash["bat mitzvah"]    = "BASM";
				m_AlttagHash["burial"]         = "BURI";
				m_AlttagHash["description"]    = "DSCR";
				m_AlttagHash["education"]      = "EDUC";
				m_AlttagHash["immigration"]    = "IMMI";
				m_AlttagHash["nationality"]    = "NATI";
				m_AlttagHash["occupation"]     = "OCCU";
				m_AlttagHash["religion"]       = "RELI";
        // event names
				m_AlttagHash["born"]           = "BIRT";
				m_AlttagHash["died"]           = "DEAT";
				m_AlttagHash["divorce"]        = "DIV";
				m_AlttagHash["married"]        = "MARR";
				//new lines to make standardize with Legacy import
				m_AlttagHash["census"]         = "CENS";
				m_AlttagHash["divorce filed"]  = "DIVF";
				m_AlttagHash["engagement"]     = "ENGA";
				m_AlttagHash["marriage bann"]  = "MARB";
				m_AlttagHash["marriage contract"] = "MARC";
				m_AlttagHash["marriage license"]  = "MARL";
				m_AlttagHash["marriage settlement"] = "MARS";
				m_AlttagHash["record change"]  = "CHAN";
				//
				// non-standard tag name for event types
				//
				m_AlttagHash["christening"]    = "CHR";
				m_AlttagHash["cremation"]      = "CREM";
				m_AlttagHash["adoption"]       = "ADOP";
				m_AlttagHash["baptism"]        = "BAPM";
				m_AlttagHash["bar mitzvah"]    = "BARM";
				m_AlttagHash["blessing"]       = "BLES";
				m_AlttagHash["adult christening"] = "CHRA";
				m_AlttagHash["confirmation"]   = "CONF";
				m_AlttagHash["first communion"]= "FCOM";
				m_AlttagHash["ordination"]     = "ORDN";
				m_AlttagHash["naturalization"] = "NATU";
				m_AlttagHash["emigration"]     = "EMIG";
				m_AlttagHash["probate"]        = "PROB";
				m_AlttagHash["will"]           = "WILL";
				m_AlttagHash["graduation"]     = "GRAD";
				m_AlttagHash["retirement"]     = "RETI";
				m_AlttagHash["event type"]     = "EVEN"; // catchall
				//
				// non-standard tag name for attribute types
				//
				m_AlttagHash["caste"]          = "CAST";
				m_AlttagHash["identifier number"] = "IDNO";
				m_AlttagHash["number of children"] = "NCHI";
				m_AlttagHash["property"]       = "PROP";
				m_AlttagHash["residence"]      = "RESI";
				m_AlttagHash["social Security number"] = "SSN";
				// abbrv tag name for event types
				m_AlttagHash["birth"]     = "BIRT";
				m_AlttagHash["death"]     = "DEAT";
				m_AlttagHash["marriage"]  = "MARR";
				m_AlttagHash["engage"]    = "ENGA";
				m_AlttagHash["marban"]    = "MARB";
				m_AlttagHash["marcon"]    = "MARC";
				m_AlttagHash["marlic"]    = "MARL";
				m_AlttagHash["marset"]    = "MARS";
				m_AlttagHash["div"]       = "DIV";
				m_AlttagHash["divfil"]    = "DIVF";
				m_AlttagHash["annul"]     = "ANUL";
				m_AlttagHash["even"]      = "EVEN";
				m_AlttagHash["chr"]       = "CHR";
				m_AlttagHash["achr"]      = "CHRA"; // undocumented in April 14, 2008 5.5.1 standard
				m_AlttagHash["bless"]     = "BLES";
				m_AlttagHash["brmitz"]    = "BARM";
				m_AlttagHash["bsmitz"]    = "BASM";
				m_AlttagHash["adopt"]     = "ADOP";
				m_AlttagHash["confirm"]   = "CONF";
				m_AlttagHash["1stcom"]    = "FCOM";
				m_AlttagHash["ordn"]      = "ORDN";
				m_AlttagHash["grad"]      = "GRAD";
				m_AlttagHash["emigr"]     = "EMIG";
				m_AlttagHash["immigr"]    = "IMMI";
				m_AlttagHash["nat"]       = "NATI";
				m_AlttagHash["ret"]       = "RETI";
				m_AlttagHash["prob"]      = "PROB";
        m_AlttagHash["crem"]      = "CREM";
				m_AlttagHash["res"]       = "RESI";
        m_AlttagHash["occu"]      = "OCCU";
				m_AlttagHash["educ"]      = "EDUC";
				m_AlttagHash["reli"]      = "RELI";
				m_AlttagHash["ssn"]       = "SSN";
				// new ones
				m_AlttagHash["christening (adult)"]   = "CHRA";
				m_AlttagHash["social security number"] = "SSN";
				m_AlttagHash["annulment"]    = "ANUL";
				m_AlttagHash["ancestral file number"]    = "AFN";
				m_AlttagHash["physical description"]    = "DSCR";
				m_AlttagHash["reference id"]    = "REFN";
				m_AlttagHash["medical condition"]    = "_MEDICAL"; // a pay model tag
				// new lines to make equal to tmg gedcom export
				m_AlttagHash["union"]    = "MARR";
				m_AlttagHash["annulled"]    = "ANUL";
				m_AlttagHash["alt. christening"]= "CHRA";
				m_AlttagHash["bas mitzvah"] = "BASM";
				m_AlttagHash["number of marriages"]    = "NMR";
				m_AlttagHash["soc sec num"]    = "SSN";
				m_AlttagHash["notes"]      = "NOTE";
				m_AlttagHash["title"]    = "__TITLE";
				m_AlttagHash["cause of death"]    = "__COD";
				m_AlttagHash["also known as"]    = "__AKA";
				m_AlttagHash["nobility title"]    = "__TITLE";
				m_AlttagHash["deathcause"]    = "__COD";

	      // Numbered facts 1 to 20 all fall back to the generic EVEN tag.
	      m_AlttagHash["fact 1"]   = "EVEN";
	      m_AlttagHash["fact 2"]   = "EVEN";
	      m_AlttagHash["fact 3"]   = "EVEN";
	      m_AlttagHash["fact 4"]   = "EVEN";
	      m_AlttagHash["fact 5"]   = "EVEN";
	      m_AlttagHash["fact 6"]   = "EVEN";
	      m_AlttagHash["fact 7"]   = "EVEN";
	      m_AlttagHash["fact 8"]   = "EVEN";
	      m_AlttagHash["fact 9"]   = "EVEN";
	      m_AlttagHash["fact 10"]   = "EVEN";
	      m_AlttagHash["fact 11"]   = "EVEN";
	      m_AlttagHash["fact 12"]   = "EVEN";
	      m_AlttagHash["fact 13"]   = "EVEN";
	      m_AlttagHash["fact 14"]   = "EVEN";
	      m_AlttagHash["fact 15"]   = "EVEN";
	      m_AlttagHash["fact 16"]   = "EVEN";
	      m_AlttagHash["fact 17"]   = "EVEN";
	      m_AlttagHash["fact 18"]   = "EVEN";
	      m_AlttagHash["fact 19"]   = "EVEN";
	      m_AlttagHash["fact 20"]   = "EVEN";
			}

      if (m_ErrortagHash == null)
      { 
        m_ErrortagHash = new System.Collections.Hashtable();
      }

			// The input is lower-cased before lookup, so Burial and BURIAL both give BURI.
			tagType = (string)m_AlttagHash[alttag.ToLower()];
      // for FDB the tag could be a custom one that is not in the table,
      // so if it is 3 or 4 uppercase letters we take it as a
      // GEDCOM style tag and export it as it is.
      if (tagType == null && bridge.Format == "FDB")
      { 
        // GEDCOM tags are up to 4 uppercase alpha characters
        string pattern = null;
        // The pattern matches exactly three or four upper-case letters and nothing else, so a
        // value like Abcd or _XYZ is not accepted. This check is case-sensitive even though the
        // table lookup is not.
        pattern = @"^([A-Z][A-Z][A-Z][A-Z]?)$";
        tagReg = new System.Text.RegularExpressions.Regex(pattern);
        match = tagReg.Match(alttag);
        if (match != null && match.Success)
        {
          // yes - we have a GEDCOM style tag
          tagType = match.Groups[1].ToString();
        }
      }
      
      // if still blank, put out an error msg
			if (tagType == null 
        && m_ErrortagHash[alttag.ToLower()] == null)
			{ 
        // Only put out one message per task (i.e. tag that is missing)
				System.Console.WriteLine("WARN: Event tag type not found: " + alttag);
        // The warning is keyed by the lower-cased name, as the lookup is, so differently cased
        // spellings share one warning.
        m_ErrortagHash[alttag.ToLower()] = 1;
			}

			// The three leading pipes put the tag in the fourth field, m_GEDCOM. For example,
			// "|||BURI" splits into three empty strings and BURI, and the remaining fields stay
			// null. When no tag was found, concatenating null gives "|||", so m_GEDCOM becomes an
			// empty string rather than null.
			return new Tagtype(bridge, "|||" + tagType);
		}

		/// <summary>
		/// Prints only the first four fields.
		/// </summary>
		public void Dump()
		{ 
			System.Console.WriteLine("   --- REC Tagtype ---");
      System.Console.WriteLine("AdminGroup : " + this.m_AdminGroup);
      System.Console.WriteLine("Label : " + this.m_Label);
      System.Console.WriteLine("Abbrev : " + this.m_Abbrev);
      System.Console.WriteLine("GEDCOM : " + this.m_GEDCOM);
		}
	}
}
