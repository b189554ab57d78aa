/*
 * Reads a genealogy file through the Module1 Gb* calls and turns each result into an object. The
 * constructor finds the format from the file extension, sets up the two shared StringBuilders, and
 * calls GbClean, GbInit and GbOpen in that order. Every later call writes into that same
 * m_ResultBuffer and m_Message, so each Get* method builds its record from the buffer before
 * anything else calls the library again. Individuals are read by an explicit index, bounded by a
 * known total when there is one. Other records use First/Next pairs, and sources and repositories
 * are merged by their number.
 */
namespace GbConvert
{
	using System;
	using System.Text;
	using System.Collections;
	using GEDCOM;

	// Interface definition for GenBridge.dll (Genealogy Bridge)
	public class GenBridge: ApiObject
	{
		/// <summary>Constructor</summary>
		/// <param name="filepath">Path to genealogy file to open. This will auto-detect the file type
		/// based on the extension in installed GenBridge.XML</param>
		public GenBridge(string filepath)
			: base(null)	
		{

			int result;
			string	ext = null;

			// A total of -1 means unknown; NextIndiv then treats it as having no upper bound.
			m_TotalIndivs = -1;
			m_IndivCount = 0;

			m_SourcesHash = new Hashtable();
			m_RepoHash = new Hashtable();
			m_Repositories = new ArrayList();

			ext = System.IO.Path.GetExtension(filepath);
			// Any index of zero or below is rejected, so m_FileFormat always holds a positive
			// format number.
			int index = FormatForExtension(ext);
			if (index <= 0)
			{
				throw new Exception("Unable to determine the file format using extension (" + ext + ") for file " + filepath);
			}

            // Format and GetFormat read this later, and they decide the FDB/TMG count handling,
            // the PAF end check and ShouldPruneEmptyEvents.
            m_FileFormat = index;
            System.Console.WriteLine("Detected extension " + ext + " format " + index);

            // The same 100 * 1024 capacity is passed to GbInit below.
            m_ResultBuffer = new StringBuilder(100 * 1024);
            m_Message = new StringBuilder(101);
			// ZERO - Initialize everything to zero
            result = 0;
			Module1.GbClean(m_Message);

			// GbInit is given these two StringBuilders, and every Module1 call below fills them,
			// so their contents are only valid until the next call.
			result = Module1.GbInit(index, 100 * 1024, m_ResultBuffer, m_Message);
			CheckApiException("GbInit", result, m_Message);

			result = Module1.GbOpen(filepath, m_Message);
			CheckApiException("GbOpen", result, m_Message);
            // Starting at 0 lets NextIndiv's pre-increment ask for index 1 first, because
            // GenBridge indices start at 1.
            m_NextIndiv = 0;
			// The count is kept in m_TotalIndivs_Info, not m_TotalIndivs, so NextIndiv stays
			// unbounded until UpdateIndivCount copies it across.
			m_TotalIndivs_Info = IndivCount();
			if (m_TotalIndivs_Info >= 0) {
				Console.WriteLine("ENTRIES:{0}", m_TotalIndivs_Info);
			}
		}

		public int IndivCount() {

			int result = -1;
			string[] results = null;
			int count;

			try {
				// Index 0 asks for the count rather than for a person; the first parsed field of
				// the reply is taken as the number of individuals.
				result = Module1.GbIndiv(0,m_ResultBuffer,m_Message);
				if ( result == 0) {
					results = ApiObject.ParseFields(m_ResultBuffer.ToString());
					if (results.Length > 0) {
						count = System.Convert.ToInt32(results[0]);
						return count;
					} else {
						Console.WriteLine("WARN: UpdateIndivCount invalid result '{0}'",m_ResultBuffer.ToString());
					}
				} else {
					Console.WriteLine("WARN: UpdateIndivCount error {0} message {1}",result,m_Message.ToString());
				}
			} catch (Exception e) {
				Console.WriteLine("WARN: UpdateIndivCount exception {0} Input {1}",e.Message,m_ResultBuffer.ToString());
			}
			// A failed call, an empty reply or a non-numeric field only logs a warning, and every
			// such failure ends up returning -1.
			count = -1;
			return count;
		}

		public void UpdateIndivCount() {
			// The count read at open is preferred; the library is asked again only if that count
			// was negative.
			if (m_TotalIndivs_Info >= 0) {
				m_TotalIndivs = m_TotalIndivs_Info;
				return;
			}
			m_TotalIndivs = IndivCount();
		}

		// Obviously, indices in GenBridge start at 1, as per VB conventions
		// It's our duty as C# developers to adapt
		public Indiv GetIndiv(int start)
		{
			// Due to a bug, some libraries stop without returning -1. Use this
			// to return -1. If this fails to return the correct number, use
			// UpdateIndivCount() to get it from different sources.
			if (Format == "FDB" || Format == "TMG") {
				// For FDB and TMG only, a total is loaded so that NextIndiv can stop by counting
				// instead of waiting for an end code.
				if (m_TotalIndivs < 0) {
					UpdateIndivCount();
					if (m_TotalIndivs < 0) {
						Console.WriteLine("ERROR: Unable to obtain total number of individuals. This process might hang.");
					}
				}
			}

			// NextIndiv adds 1 before calling GbIndiv, so GetIndiv(1) sets 0 here and then asks
			// for index 1.
			m_NextIndiv = start - 1;
			return NextIndiv();

		}

		public Indiv NextIndiv()
		{
			int result = 1;

			// Codes 4 and 2 skip to the next index, 0 accepts the record, and any other code
			// returns null, including 100 from an exception. Skipped indices do not raise
			// m_IndivCount. For example, with a total of 3 where index 2 returns 4, indices 1, 3
			// and 4 are returned and the next call stops.
			while (result != 0 && (m_TotalIndivs < 0 || m_IndivCount < m_TotalIndivs)) {
				try {
					m_NextIndiv = m_NextIndiv + 1;
					result = Module1.GbIndiv(m_NextIndiv, m_ResultBuffer, m_Message);
				} catch (System.Exception) {
					result = 100;
				}
				CheckApiException("GbIndiv(" + m_NextIndiv + ")", result, m_Message.ToString());
				if (result == 0) {
					break; // result is valid here, so exit the loop
				} else if (result == 4) {
					continue;
				} else if (result == 2) {
					continue;
				} else {
					return null;
				}
			}
			// This catches the case where the loop ended because the count was reached, including
			// when it was already reached on entry.
			if (m_TotalIndivs >= 0 && m_IndivCount >= m_TotalIndivs ) {
				return null;
			}

            // Hack to check for end of file for PAF Reports-Common-Info because of late implementation on GB side
            if ( this.GetFormat() == "PAF" && m_ResultBuffer.ToString() == (m_NextIndiv.ToString() + "|||||0||0||||||1-1-1970||||||||~~~~~~~~~|||"))
            {
                // For PAF, a reply equal to this index followed by a fixed blank-record text is
                // treated as the end of the file.
                return null;
            }
            // The count only rises for records actually returned, which keeps the bound in the
            // loop above exact.
            m_IndivCount = m_IndivCount + 1;
            return new Indiv(this, m_ResultBuffer.ToString());
		}

		/// <summary>
		/// Each First* method passes 1 and each Next* method passes 0. A Next call carries no
		/// index, so it continues from where the previous call of the same kind left off.
		/// </summary>
		public Event FirstEvent()
		{
			return GetEvent(1);
		}

		public Event NextEvent()
		{
			return GetEvent(0);
		}

		public Name FirstName()
		{
			return GetName(1);
		}

		public Name NextName()
		{
			return GetName(0);
		}

		public Relative FirstRelative()
		{
			return GetRelative(1);
		}

		public Relative NextRelative()
		{
			return GetRelative(0);
		}

		public Exhibit FirstExhibit()
		{
			return GetExhibit(1);
		}

		public Exhibit NextExhibit()
		{
			return GetExhibit(0);
		}

		public Tagtype FirstTagtype()
		{
			return GetTagtype(1);
		}

		public Tagtype NextTagtype()
		{
			return GetTagtype(0);
		}

		public Place FirstPlace()
		{
			return GetPlace(1);
		}

		public Place NextPlace()
		{
			return GetPlace(0);
		}

		public Citation FirstCitation()
		{
			return GetCitation(1);
		}

		public Citation NextCitation()
		{
			return GetCitation(0);
		}

		public Source FirstSource()
		{
			return GetSource(1);
		}

		public Source NextSource()
		{
			return GetSource(0);
		}

        public Repository FirstRepository()
        {
            return GetRepository(1);
        }

        public Repository NextRepository()
        {
            return GetRepository(0);
        }

		public Task FirstTask()
		{
			return GetTask(1);
		}

		public Task NextTask()
		{
			return GetTask(0);
		}

		public Witness FirstWitness()
		{
			return GetWitness(1);
		}
		
		public Witness NextWitness()
		{
			return GetWitness(0);
		}

		public string TagInfo(int index)
		{
			int result = 1;
			string[] fields = null;
			
			try {
				// This is a direct lookup by tag type index, unlike the First/Next walk in
				// GetTagtype.
				result = Module1.GbTagTypeDirect(index, m_ResultBuffer, m_Message);
			}
			catch (System.Exception) {
                result = 100;
			}
			CheckApiException("GbTagTypeDirect(" + index + ")", result, m_Message);
			if (result == 0) {
				fields = ApiObject.ParseFields(m_ResultBuffer.ToString());
				// Only the second field is returned. A successful reply with fewer than two fields
				// falls through to the log line and null.
				if (fields.Length > 1) {
					return fields[1];
				}
			}
			
            Console.WriteLine("TagType for " + index + " is " + m_ResultBuffer);
			return null;
		}

		// Friendly name of the file format
		public string Format
		{
			get {
				return GetFormat();
			}
		}

		public ICollection Sources
		{
			get {
				// Only sources with a non-empty number are kept here, in no set order.
				return m_SourcesHash.Values;
			}
		}

		public ArrayList Repositories
		{
			get {
				return m_Repositories;
			}
		}

		public bool ShouldPruneEmptyEvents() {
			// This only reports whether the format is FTW, FTM or PAF; any pruning is left to
			// callers.
			return (Format == "FTW" || Format == "FTM" || Format == "PAF");
		}

		public void Close()
		{
			Module1.GbClose(m_Message);
		}

		protected Event GetEvent(int first)
		{
			int result = 1;

			// The loop body runs at most once in effect. Code 1 means end of list and returns null
			// before CheckApiException, 0 breaks out to build the Event, and any other code
			// returns null after the check.
			while (result != 0) {
				try {
					result = Module1.GbEvent(first, m_ResultBuffer, m_Message);
				}
				catch (System.Exception) {
					result = 100;
				}
				if (result == 1) {
                    return null; // end of list
				}
				CheckApiException("GbEvent(" + first + ")", result, m_Message.ToString());
                if (result == 0) {
                    break; // result is valid here, so exit the loop
                }
                return null; // abort on any error
			}
			return new Event(this, m_ResultBuffer.ToString());
		}

		protected Name GetName(int first)
		{
			int result = 1;

			while (result != 0) {
				try {
					result = Module1.GbName(first, m_ResultBuffer, m_Message);
				}
				catch (System.Exception) {
                    result = 100;
				}
				if (result == 1) {
                    return null;
				}
				CheckApiException("GbName(" + first + ")", result, m_Message.ToString());
                if (result == 0) {
                    break; // result is valid here, so exit the loop
                }
                return null;
			}
			return new Name(this, m_ResultBuffer.ToString());
		}

		protected Relative GetRelative(int first)
		{
			int result = 1;

			while (result != 0) {
				try {
					result = Module1.GbRelative(first, m_ResultBuffer, m_Message);
				}
                catch (System.Exception)
                {
                    result = 100;
                }
				if (result == 1) {
                    return null;
				}
				CheckApiException("GbRelative(" + first + ")", result, m_Message.ToString());
                if (result == 0) {
                    break; // result is valid here, so exit the loop
                }
                return null;
			}
			return new Relative(this, m_ResultBuffer.ToString());
		}

		protected Exhibit GetExhibit(int first)
		{
			int result = 1;

			while (result != 0) {
				try {
					result = Module1.GbExhibit(first, m_ResultBuffer, m_Message);
				}
				catch (System.Exception) {
					result = 100;
				}
				if (result == 1) {
                    return null;
				}
				CheckApiException("GbExhibit(" + first + ")", result, m_Message.ToString());
                if (result == 0) {
                    break; // result is valid here, so exit the loop
                }
                return null;
			}
			return new Exhibit(this, m_ResultBuffer.ToString());
		}

		protected Place GetPlace(int first)
		{
			int result = 1;

			while (result != 0) {
				try {
					result = Module1.GbPlaces(first, m_ResultBuffer, m_Message);
				}
				catch (System.Exception) {
					result = 100;
				}
				if (result == 1) {
                    return null;
				}
				CheckApiException("GbPlace(" + first + ")", result, m_Message.ToString());
                if (result == 0) {
                    break; // result is valid here, so exit the loop
                }
                return null;
			}
			return new Place(this, m_ResultBuffer.ToString());
		}

		protected Tagtype GetTagtype(int first)
		{
			int result = 1;

			while (result != 0) {
				try {
					result = Module1.GbTagType(first, m_ResultBuffer, m_Message);
				}
				catch (System.Exception) {
					result = 100;
				}
				if (result == 1) {
                    return null;
				}
				CheckApiException("GbTagtype(" + first + ")", result, m_Message.ToString());
                if (result == 0) {
                    break; // result is valid here, so exit the loop
                }
                return null;
			}
			return new Tagtype(this, m_ResultBuffer.ToString());
		}

		protected Citation GetCitation(int first)
		{
			int result = 1;

			while (result != 0) {
				try {
					result = Module1.GbCitation(first, m_ResultBuffer, m_Message);
				}
				catch (System.Exception) {
					result = 100;
				}
				if (result == 1) {
                    return null;
				}
				CheckApiException("GbCitation(" + first + ")", result, m_Message.ToString());
                if (result == 0) {
                    break; // result is valid here, so exit the loop
                }
                return null;
			}
			return new Citation(this, m_ResultBuffer.ToString());
		}

		protected Source GetSource(int first)
		{
			int result = 1;
			string result_string = null;
			string sourceNumber = null;
			Source source = null;

			while (result != 0) {
				try {
					result = Module1.GbSource(first, m_ResultBuffer, m_Message);
				}
				catch (System.Exception) {
					result = 100;
				}
				if (result == 1) {
					return null; // no more sources
				}
				CheckApiException("GbSource(" + first + ")", result, m_Message.ToString());
				if (result != 0) {
					return null; // abort - error detected
				} else {
					break; // result is valid here, so exit the loop
				}			
			}

			result_string = m_ResultBuffer.ToString();
			// The number is read from the raw reply before any Source is built, so an already seen
			// source can be reused.
			sourceNumber = Source.SourceNumber(result_string);
			// Per IsEmptyField, a null, empty or "0" number is never looked up or stored, so each
			// such reply gives a fresh Source that is left out of Sources.
			if (!Utils.IsEmptyField(sourceNumber)) {
				// When the same number comes again, the first Source object is returned and the
				// newer buffer contents are dropped.
				source = (Source) m_SourcesHash[sourceNumber];
			}
			if (source == null) {
				source = new Source(this, m_ResultBuffer.ToString());
				if (!Utils.IsEmptyField(sourceNumber)) {
					m_SourcesHash[sourceNumber] = source;
				}
			}
			return source;
		}

		protected Repository GetRepository(int first)
		{
			int result = 1;
			Repository repo = null;
			string result_string = null;
			string repoNumber = null;

			while (result != 0) {
				try {
					result = Module1.GbRepository(first, m_ResultBuffer, m_Message);
				}
				catch (System.Exception) {
					result = 100;
				}
				if (result == 1) {
                    return null; // no more repositories
				}
				CheckApiException("GbRepository(" + first + ")", result, m_Message.ToString());
				if (result != 0) {
                    return null; // abort - error detected
				} else {
					break; // result is valid here, so exit the loop
				}
			}

			// The buffer is copied once here and used for both the number and the constructor.
			result_string = m_ResultBuffer.ToString();
			repoNumber = Repository.RepositoryNumber(result_string);
			if (!Utils.IsEmptyField(repoNumber)) {
				repo = (Repository) m_RepoHash[repoNumber];
			}
			if (repo == null) {
				repo = new Repository(this, result_string);
				// Every new repository is appended in the order first seen, including those with
				// empty numbers, so Repositories can hold unnumbered entries that m_RepoHash never
				// will.
				m_Repositories.Add(repo);
				// Only numbered repositories go into the hash, so a repeated number returns the
				// first object without adding it to the list again.
				if (!Utils.IsEmptyField(repoNumber)) {
					m_RepoHash[repoNumber] = repo;
				}
			}
			return repo;
		}


		protected Task GetTask(int first)
		{
			int result = 1;

			while (result != 0) {
				try {
					result = Module1.GbTask(first, m_ResultBuffer, m_Message);
				}
				catch (System.Exception) {
					result = 100;
				}
				if (result == 1) {
                    return null;
				}
				CheckApiException("GbTask(" + first + ")", result, m_Message.ToString());
                if (result == 0) {
                    break; // result is valid here, so exit the loop
                }
                return null;
			}
			return new Task(this, m_ResultBuffer.ToString());
		}

		protected Witness GetWitness(int first)
		{
			int result = 1;

			while (result != 0) {
				try {
					result = Module1.GbWitness(first, m_ResultBuffer, m_Message);
				}
				catch (System.Exception) {
					result = 100;
				}
				if (result == 1) {
                    return null;
				}
				CheckApiException("GbWitness(" + first + ")", result, m_Message.ToString());
                if (result == 0) {
                    break; // result is valid here, so exit the loop
                }
                return null;
			}
			return new Witness(this, m_ResultBuffer.ToString());
		}

		protected string GetFormat()
		{
			// Return with friendly name for this format
			return FormatName(m_FileFormat);
		}

        /// <summary>
        /// This counts only the individuals NextIndiv has returned, not the indices it tried.
        /// </summary>
        protected int m_IndivCount;             // Num of indivs processed
		/// <summary>
		/// This is the bound used by NextIndiv; a negative value means no bound.
		/// </summary>
		protected int m_TotalIndivs;			// Num of indivs in input
		/// <summary>
		/// This is the count read once in the constructor, copied into m_TotalIndivs only by
		/// UpdateIndivCount.
		/// </summary>
		protected int m_TotalIndivs_Info;		// Num of indivs in input
        protected StringBuilder m_ResultBuffer;
        protected StringBuilder m_Message;
		/// <summary>
		/// This holds the last index passed to GbIndiv, and NextIndiv adds 1 to it before each
		/// call.
		/// </summary>
		protected int m_NextIndiv;
		protected int m_FileFormat;
		protected Hashtable m_SourcesHash;
		protected Hashtable m_RepoHash;
        protected ArrayList m_Repositories;

	}

}
