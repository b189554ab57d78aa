using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;

namespace GbConvert
{
	/**
	 * Information about a single citation.
	 * REC Citation
	 * Many fields within this record are the basis for the GEDCOM "Source Record".
	 *
	 * This object is similar to the GEDCOM "Source Citation" structure 
	 * and the table used by Family Windows.  The GEDCOM Source Citation is a stand
	 * alone, in-line construct, while the Source Record is referenced by multiple
	 * Source Citations.
	 *
	 * Source Citation GEDCOM keywords and Odyssey table names:
	 *
	 * XXXXX   -- GEDCOM 5.5 | FamilyTreeMaker | PersonalAncestralFile | Description | Data type
	 *
	 * SOUR    ! Source        Sources           This is a pointer to the Source Record OR the citation that is the Source Record.
	 * PAGE    ! Where within source
	 * EVEN    -- Event cited from - - ? evn_event, places?
	 * ROLE    -- Role in event
	 *         -- Certainty level of event
	 * DATA    -- Entry recording date - - * - ?
	 * AGENCY  -- Where the data was obtained
	 * NOTE    @ Note
	 * QUAY    -- PAF and FTM, not GEDCOM.  Three character.  0=Unreliable evidence or estimated data 1=Questionable reliability of evidence 2=Secondary evidence, data officially recorded sometime after event 3=Direct and primary evidence used or reported by observer
	 * ASSO    -- FTM, not GEDCOM. A non-standard GEDCOM tag that indicates associations for the current Media object attached. Any people listed as associations will have the media file listed in their Media box and the association indicator will be set to Y. Person objects only.
	 *
	 * FTM fields
	 * DATE    -- FTM, not GEDCOM.  Date of the citation.  This date should not be confused with the date in the event detail or a time-line.
	 * FACT    -- FTM, not GEDCOM. Format is ################### <FULL NAME|CITATION SET|A SPECIFIC CITATION>. In a given line, the characters before the three hashtags are the event code and the number of the event in the list of events for the person, starting with 0. The characters that follow the hashtags indicate the target of the citation. In the second example below, a source is being applied to the Full Name of the person.
	 * CONT    ?
	 * FAMC    -- <Adoptive Parent External ID> FTM, not GEDCOM
	 * PHRASE  -- Free form description of an event
	 * for FC:
	 * REFN    @ User Reference Number
	 * RIN     -- Auto Generated Unique Record Identification Number
	 * AUTH    -- Who wrote the source text
	 * PAF 5:
	 * CHAN    -- Change date.  This indicates the last time this source record was modified. This is called a "change date" rather than a modification date because it only tracks source record modifications but not changes within the family.
	 *
	 * GEDCOM sourcecitation structure:
	 * | 0 @GS43@ SOUR      pointer
	 * |   1 PAGE My Memory | string - conditional - Contains text from or description of that specific location within the source that is being cited. The combination of the XREF_ID in the SOUR line at level 0 and the %PAGE is enough information for someone to find the cited material. Since this is a specific location within the film, it will be source-dependent on how to list this information. Examples for various media follow: Published, book: Page 15; Bible entry: Revelation 3:20; CD-ROM: Page 8, Line 5; Periodical: Volume 5, Page 32; Unpublished source: Page 10, Paragraph 4; Recorded interview: Segment B, tape 3; Speech: CD cut 18, track 5. When citing data extracted from census records, it is recommended that you cite the page number first, followed by the dwelling number and person number within the dwelling and then, in a less significant position, the line number. e.g. Dwelling sequence: 3, person sequence: 2, line: 2. This generates the text: 4/3/2/2. Subsequent page fields will be added with semi-colon separators.
	 *   1 EVEN BIRT    -- enum  | string(10) - conditional - Indicates the type of event that is being cited. These tags are defined in CODE-EVENT-ATT. For example, EVEN might be followed by "BIRT" or "MARR". If EVEN is present, ROLE must also be present.
	 *     2 ROLE PRIM  -- enum  | string(10) - conditional - Indicates the role of a particular individual in the event being cited. This is a lineage-linked pointer tag and should only be used in conjunction with an event in the event list. These tags are defined in CODE-ROLE.
	 *   1 AGENCY \

	 *   1 CERT 9 \    |
	 *   1 DATA \      |
	 *     2 DATE 16 Jan 1895|  string (35) - optional - Date of the citation.  This date should not be confused with the date in the event detail or a time-line. Format: 30 JAN 1983|
	 *     2 TEXT page 312  -- string (150) | string (35) - conditional - An actual transcription from the citation for this data. Each line should be represented with a separate text line. Long lines should be divided at a point with a space and the CONC tag should be used.
	 *   1 ITMQUAL \   |
	 *   1 NOTE My memory is a little shaky at times. | string (35) - optional
	 *
	 * Field name comparisons:
	 *
	 *Family Windows                  | FTW, User defined Source  GEDCOM | Gedpage
	 *citatypecd               !        *sou_srctype                       | GS1
	 *citarecno                !        *                                  | GSB0
	 *citasrcno                !                                           | GS2
	 *citatext                 !        *Text                      SOUR PAGE | GS5
	 *                                  *                        SOUR [TEXT] | GS6
	 *                                  *                          SOUR [NOTE] | GS7
	 *sou_short                !        *Source                            | GS12 -- Shortened title for source for display in reports
	 *sou_long                 !        *Title                             | GS13 - The full title of the source given by the originator.
	 *sou_caln                 !        *                        SOUR CALN    | GS18
	 *
	 * Not Used:
	 * cita_footnote            ?                                     | OK                | GS9 -- Footnotes appear below the citation,
	 * cita_refn                ?                                     | OK                | Not used by FTW (see GS26)
	 * cita_page                ?                                     | OK                | GS3 -- Page or line number
	 * cita_certainty           !                                     | OK                | GS32 -- Certainty of evidence
	 * cita_quay                ?                                     |                   | GS20 -- Quality of Assesment Value
	 * notused                                          CITA AGNC    | OK                | Integer value |-- controlled by an attor
	 * sou_refn                 ?                                 REFN | OK                | SOUR REFN    | GS26 -- Reference number
	 * sou_rin                  ?        *                        SOUR RIN     | GS27
	 * sou_call                 ?        *                        SOUR CALL    | OK                | Not used by FTW. Catalog or call number
	 * 
	 * Description:
	 * type     !string(4)    !--
	 * recno    !string(9)    !--
	 * srcno    ! string(9)   ! Pointer to Source
	 * data     ! string(242)! Description, for example volume number, page number
	 * Flag     !boolean      ! (Toggle) T=Flagged for merge F=Not flagged
	 * XcludeRpt!boolean      ! Exclude from reports. T / F
	 * ref      ?string(25)   ! Reference identifier. Not used.
	 * memo     !text         ! User editable field -- used for the date the citation was created.
	 * text     !text         ! The name of the Event.
	 * note     !text         !
	 * footnote ?text         ! User editable - text for the footnote display
	 */
	public class Citation : ApiObject
	{
		public string		    m_Type;	  	  	  //! citatypecd - no ref
		public string		    m_RecordNumber;   //! citarecno  - includes 10 = not sure what this is
		public string	    	m_SourceNumber;   //! citasrcno
		public string		    m_Detail;	  	  //! citatext - citation detail - detail = Page number
		public string           m_Principal1Surety;  // *
		public string           m_Principal2Surety;  // *
		public string           m_DateSurety;  // *
		public string           m_PlaceSurety;  // *
		public string           m_RelationshipSurety;  // *
		public string 		    m_Flag;           // Unknown?
		public string 		    m_ExcludeFromReports; // * 0/1
		public string		    m_Reference;	  //! refn  - no ref???
		public string		    m_Memo;	  	  	  //! memo  - no ref
		public string		    m_Text;		  //! Text
		public string		    m_Note;		  //! note
		public string		    m_Footnote;	  	  //! fname

		public Source		    m_Source;		  // In Family Windows each individual must have its own source
		public ArrayList        m_Sources;

		//----------------------------------------------------------------------
		//                       Class Functions
		//----------------------------------------------------------------------

		/**
		 * Get Source Title
		 */
		protected string GetSource()
		{
			if (m_Source != null)
				return m_Source.m_Title;

			return null;
		}


		/**
		 * Family Windows
		 * GEDCOM citation
		 *
		 * EVEN
		 *   ROLE
		 * DATE
		 * PAGE
		 * QUAY
		 * DATA
		 *   DATE
		 *   TEXT
		 * NOTE
		 * SOUR
		 */
		protected GEDCOM.Line ToGEDCOM_FTW()
		{
			string notes   = null;
			string text    = null;
			string srcnote = null;
			GEDCOM.Line top  = null;
			GEDCOM.Line data = null;

			// FTM Generation
			notes   = m_Note;
			text    = m_Text;
			srcnote = m_Detail;

			if (m_Source.IsSingleLine())
			{
				top = new GEDCOM.Line("SOUR", m_Source.Title);
			}
			else
			{
				top = new GEDCOM.Line("SOUR", "@" + m_Source.XrefID + "@");
				if (!GEDCOM.Utils.IsEmptyField(notes))
					top.Add(new GEDCOM.Line("PAGE", notes));
				if (!GEDCOM.Utils.IsEmptyField(text))
				{
					data = new GEDCOM.Line("DATA");
					data.Add(new GEDCOM.Line("TEXT", text));
					top.Add(data);
				}
				if (!GEDCOM.Utils.IsEmptyField(srcnote))
					top.Add(new GEDCOM.Line("NOTE", srcnote));
			}
			return top;
		}


		/**
		 * Personal Ancenstral File
		 * GEDCOM citation
		 * 
		 * This format is an evolution within the listed competition.  Like FamilyTreeMaker
		 * the GEDCOM is misused because the format is referenced as GEDCOM5.5.  This format
		 * adds additional tags so the importing package can treat each individual figure
		 * differently.
		 *
		 *
		 * EVEN
		 *   ROLE
		 * DATE
		 * PAGE
		 * QUAY
		 * DATA
		 *   DATE
		 *   TEXT
		 * NOTE
		 * REFN
		 * SOUR
		 */
		protected GEDCOM.Line ToGEDCOM_PAF()
		{
			GEDCOM.Line top  = null;
			GEDCOM.Line data = null;

			String notes   = m_Memo;   // User reference memo
			String text    = m_Text;   // Citation text
			String srcnote = m_Note;   // Citation notes
			string srcdate = null;

			if (!GEDCOM.Utils.IsEmptyField(m_Detail))
				srcdate = GEDCOM.Utils.ParseDateSpec(m_Detail);

			if (m_Source.IsSingleLine())
			{
				top = new GEDCOM.Line("SOUR", m_Source.Title);
			}
			else
			{
				top = new GEDCOM.Line("SOUR", "@" + m_Source.XrefID + "@");
				if (!GEDCOM.Utils.IsEmptyField(notes))
					top.Add(new GEDCOM.Line("PAGE", notes));
				if (!GEDCOM.Utils.IsEmptyField(text))
				{
					data = new GEDCOM.Line("DATA");
					if (!GEDCOM.Utils.IsEmptyField(srcdate))
						data.Add(new GEDCOM.Line("DATE", srcdate));
					data.Add(new GEDCOM.Line("TEXT", text));
					top.Add(data);
				}
				if (!GEDCOM.Utils.IsEmptyField(srcnote))
					top.Add(new GEDCOM.Line("NOTE", srcnote));
			}
			return top;
		}


		/**
		 * Family Tree Maker for Apple
		 * GEDCOM citation
		 *
		 * EVEN
		 *   ROLE
		 * DATE
		 * PAGE
		 * QUAY
		 * DATA
		 *   DATE
		 *   TEXT
		 * NOTE
		 * REFN
		 * SOUR
		 */
		protected GEDCOM.Line ToGEDCOM_FDB()
		{
			GEDCOM.Line top  = null;
			GEDCOM.Line data = null;
			String notes   = m_Detail;
			String text    = m_Text;
			String srcnote = m_Note;
			String srcdate = null;

			if (!GEDCOM.Utils.IsEmptyField(m_Memo))
				srcdate = GEDCOM.Utils.ParseDateSpec(m_Memo);

			if (m_Source.IsSingleLine())
			{
				top = new GEDCOM.Line("SOUR", m_Source.Title);
			}
			else
			{
				top = new GEDCOM.Line("SOUR", "@" + m_Source.XrefID + "@");
				if (!GEDCOM.Utils.IsEmptyField(notes))
					top.Add(new GEDCOM.Line("PAGE", notes));
				if (!GEDCOM.Utils.IsEmptyField(text))
				{
					data = new GEDCOM.Line("DATA");
					if (!GEDCOM.Utils.IsEmptyField(srcdate))
						data.Add(new GEDCOM.Line("DATE", srcdate));
					data.Add(new GEDCOM.Line("TEXT", text));
					top.Add(data);
				}
				if (!GEDCOM.Utils.IsEmptyField(srcnote))
					top.Add(new GEDCOM.Line("NOTE", srcnote));
			}
			return top;
		}

		//----------------------------------------------------------------------
		//                          Class Constructor
		//----------------------------------------------------------------------

		public Citation(GenBridge bridge, string fieldstr)
		    : base(bridge)
		{
			int fieldi;
			String[] fields = null;

			fields = ApiObject.ParseFields(fieldstr);
			fieldi = 0;
			try
			{
				m_Type = fields[fieldi++];
				m_RecordNumber = fields[fieldi++];
				m_SourceNumber = fields[fieldi++];
				m_Detail = fields[fieldi++];
				m_Principal1Surety = fields[fieldi++];
				m_Principal2Surety = fields[fieldi++];
				m_DateSurety = fields[fieldi++];
				m_PlaceSurety = fields[fieldi++];
				m_RelationshipSurety = fields[fieldi++];
				m_Flag = fields[fieldi++];
				m_ExcludeFromReports = fields[fieldi++];
				m_Reference = fields[fieldi++];
				m_Memo = fields[fieldi++];
				m_Text = fields[fieldi++];
				m_Note = fields[fieldi++];
				m_Footnote = fields[fieldi++];
			}
			catch (Exception) { }

			m_Sources = GbConvert.Source.LoadAll(bridge);  // There should only be one

			if (this.m_Sources != null && this.m_Sources.Count > 0)
				m_Source = (Source) m_Sources[0];
			else
				m_Sources = null;
		}

		//-------------------------------------------------------------
		//                        Class Methods
		//-------------------------------------------------------------

		/**
		 * Load all of the Citations from the database
		 */
		static public System.Collections.ArrayList LoadAll(GenBridge bridge)
		{
			Citation 	        Citation  = null;
		    System.Collections.ArrayList allCitations = null;

			allCitations = new System.Collections.ArrayList();

			// Get the first citation in the database
			Citation = bridge.FirstCitation();

			// Loop until we run out of citations
			while (Citation != null)
			{
				allCitations.Add(Citation);
				Citation = bridge.NextCitation();
			}

			return allCitations;
		}

		//-------------------------------------------------------------
		//                        Public Properties
		//-------------------------------------------------------------

		public string Source
		{
			get { return GetSource(); }
		}

		//-------------------------------------------------------------
		//                        Class Methods
		//-------------------------------------------------------------

		/**
		 * Debug function, dump out a text representation of the object.
		 */
		public void Dump()
		{
			System.Console.WriteLine(" ---- REC Citation [" + m_Type + "] ----");
			System.Console.WriteLine("Type : " + m_Type);
			System.Console.WriteLine("RecordNumber : " + m_RecordNumber);
			System.Console.WriteLine("SourceNumber : " + m_SourceNumber);
			System.Console.WriteLine("Detail : " + m_Detail);
			System.Console.WriteLine("Principal1Surety : " + m_Principal1Surety);
			System.Console.WriteLine("Principal2Surety : " + m_Principal2Surety);
			System.Console.WriteLine("DateSurety : " + m_DateSurety);
			System.Console.WriteLine("PlaceSurety : " + m_PlaceSurety);
			System.Console.WriteLine("RelatonshipSurety : " + m_RelationshipSurety);
			System.Console.WriteLine("Flag : " + m_Flag);
			System.Console.WriteLine("ExcludeFromReports : " + m_ExcludeFromReports);
			System.Console.WriteLine("Reference : " + m_Reference);
			System.Console.WriteLine("Memo : " + m_Memo);
			System.Console.WriteLine("Text : " + m_Text);
			System.Console.WriteLine("Note : " + m_Note);
			System.Console.WriteLine("Footnote : " + m_Footnote);
			System.Console.WriteLine("==== Citation Sources ====");
			if (m_Source != null)
				m_Source.Dump();
		}

		/**
		 * GEDCOM export, export all of the Citation objects
		 */
		public GEDCOM.Line ToGEDCOM()
		{
			GEDCOM.Line gObj;

			if (m_Source == null)
			{
				// Family Windows allows for citations with no source.  GEDCOM, however, is more stringent
				// on using a known source.
				gObj = null;
			}
			else if (m_Bridge.Format == "FTW")
			{
				// Custom Family Windows Generator
				gObj = ToGEDCOM_FTW();
			}
			else if (m_Bridge.Format == "PAF")
			{
				// Custom Personal Ancestral File Generator
				gObj = ToGEDCOM_PAF();
			}
			else if (m_Bridge.Format == "FDB")
			{
				// Custom Family Windows Generator
				gObj = ToGEDCOM_FDB();
			}
			else
			{
				// GEDCOM Standard
				/*
				 * | 0 @GS43@ SOUR      pointer
				 * |   1 PAGE My Memory | string - conditional - Contains text from or description of that specific location within the source that is being cited. The combination of the XREF_ID in the SOUR line at level 0 and the %PAGE is enough information for someone to find the cited material. Since this is a specific location within the film, it will be source-dependent on how to list this information. Examples for various media follow: Published, book: Page 15; Bible entry: Revelation 3:20; CD-ROM: Page 8, Line 5; Periodical: Volume 5, Page 32; Unpublished source: Page 10, Paragraph 4; Recorded interview: Segment B, tape 3; Speech: CD cut 18, track 5. When citing data extracted from census records, it is recommended that you cite the page number first, followed by the dwelling number and person number within the dwelling and then, in a less significant position, the line number. e.g. Dwelling sequence: 3, person sequence: 2, line: 2. This generates the text: 4/3/2/2. Subsequent page fields will be added with semi-colon separators.
				 *   1 EVEN BIRT    -- enum  | string(10) - conditional - Indicates the type of event that is being cited. These tags are defined in CODE-EVENT-ATT. For example, EVEN might be followed by "BIRT" or "MARR". If EVEN is present, ROLE must also be present.
				 *     2 ROLE PRIM  -- enum  | string(10) - conditional - Indicates the role of a particular individual in the event being cited. This is a lineage-linked pointer tag and should only be used in conjunction with an event in the event list. These tags are defined in CODE-ROLE.
				 *   1 AGENCY \

				 *   1 CERT 9 \    |
				 *   1 DATA \      |
				 *     2 DATE 16 Jan 1895|  string (35) - optional - Date of the citation.  This date should not be confused with the date in the event detail or a time-line. Format: 30 JAN 1983|
				 *     2 TEXT page 312  -- string (150) | string (35) - conditional - An actual transcription from the citation for this data. Each line should be represented with a separate text line. Long lines should be divided at a point with a space and the CONC tag should be used.
				 *   1 ITMQUAL \   |
				 *   1 NOTE My memory is a little shaky at times. | string (35) - optional
				 */

				string[] lines = GEDCOM.Utils.SplitLines(m_Detail);
				string   first = null;
				string   rest  = null;
				int      i;

				if (lines.Length > 0)
					first = lines[0];
				if (lines.Length > 1)
					for (i = 1; i < lines.Length; i++) rest = (rest == null) ? lines[i] : rest + "\n" + lines[i];

				gObj = null;
				if (m_Source.IsSingleLine())
				{
					gObj = new GEDCOM.Line("SOUR", m_Source.Title);
				}
				else
				{
					GEDCOM.Line data;

					gObj = new GEDCOM.Line("SOUR", "@" + m_Source.XrefID + "@");
					// Where the data comes from within the content of 
					// of the source
					if (first != null)
						gObj.Add(new GEDCOM.Line("PAGE", first));
					if (rest != null)
					{
						data = new GEDCOM.Line("DATA");
						data.Add(new GEDCOM.Line("TEXT", rest));
						gObj.Add(data);
					}
				}
			}
			return gObj;
		}

	}
}
