using System;
using System.Collections;
using GbConvert;

namespace GEDCOM
{
	/// <summary>
	/// A family (spouses, children and events) that can be converted
	/// to a GEDCOM FAM record.
	/// </summary>
	public partial class Family: IComparable
	{
		
		protected static int index = 0;
		
		// Autonumbering index counter
		protected int m_Index;

		// Individual IDs (with I intact)
		protected string m_Spouse1;
		protected string m_Spouse2;

		// Array of child IDs
		protected ArrayList m_Children;

		// Array of events (Event or Line type)
		protected ArrayList m_Events;

		// Hash of raw Gedcom events indexed by Gb event number
		protected Hashtable m_EventHash;

		protected int m_Processed;

		// Constructor with autonumbering
		public Family()
		{
			m_Children = new ArrayList();
			m_EventHash = new Hashtable();
			m_Processed = 0;
			index++;
			m_Index = index;
			m_Events = new ArrayList();
		}

		// Numeric ID of family
		public int ID
		{
			get {
				return m_Index;
			}
			set {
				m_Index = value;
			}
		}
		public string Father
		{
			get {
				return m_Spouse1;
			}
			set {
				// Don't set empty fields
				if (value != null && value != "" && value != "0") {
					m_Spouse1 = value;
				}
			}
		}
		public string Mother
		{
			get {
				return m_Spouse2;
			}
			set {
				// Don't set empty fields
				if (value != null && value != "" && value != "0") {
					m_Spouse2 = value;
				}
			}
		}
		public void AddChild(string child)
		{
			m_Children.Add(child);
		}
		public ArrayList Children
		{
			get {
				return m_Children;
			}
		}
		// Add a GEDCOM Event
		public void AddEvent(Event @event)
		{
			// Impossible collisions take precedence
			// Add if:
			//	No event id or event id issue OR
			//  Event ID does not already exist - first win basis
			if (@event.m_EventNumber != null && @event.m_EventNumber != "") {
				if (m_EventHash.ContainsKey(@event.m_EventNumber) == false) {
					m_Events.Add(@event);
					m_EventHash[@event.m_EventNumber] = @event;
				}
			} else {
				// No event number, so just add
				m_Events.Add(@event);
			}
		}
		// Return first MARR
		public Event Marriage
		{
			get {
				IEnumerator enumerator = null; 
				Event @event = null;
				
				enumerator = m_Events.GetEnumerator();
				
				while (enumerator.MoveNext()) {
					@event = (Event) enumerator.Current;
					if (@event.GEDCOMTag() == "MARR"){
						return @event;
					}
				}
				return null;
			}
		}

		public Event Divorce
		{
			get {
				IEnumerator enumerator = null;
				Event @event = null;
				
				enumerator = m_Events.GetEnumerator();
				
				while (enumerator.MoveNext()) {
					@event = (Event) enumerator.Current;
					if (@event.GEDCOMTag() == "DIV") {
						return @event;
					}
				}
				return null;
			}
		}
		// Processed
		public int Processed
		{
			get {
				return m_Processed;
			}
			set {
				m_Processed = value;
			}
		}
		public Line ToGEDCOM()
		{
			Line result = null;
			Event @event;
			IEnumerator enumerator = null;
			bool bDivorce = false;
			bool bDiv = false;

			// FAM Record
			result = new Line("FAM",null,"F" + this.m_Index);
	
			// HUSB Record
            if (this.Father != null)
            {
                result.Add(new Line("HUSB", "@I" + Father + "@"));
            }
			// WIFE Record
				if (this.Mother != null) {
                result.Add(new Line("WIFE", "@I" + Mother + "@"));
			}

			// CHIL Records
			foreach (string child in this.Children) {
				result.Add(new Line("CHIL", "@I" + child + "@"));
			}

			// Events
			
			enumerator = m_Events.GetEnumerator();
			while (enumerator.MoveNext()) {
				@event = (Event) enumerator.Current;
				result.Add(@event.ToGEDCOM());

				//  Add DIV after a marriage that indicates divorce if there is no divorce record
				if (@event.GEDCOMTag() == "MARR" && @event.m_MarriageStatus != null && @event.m_MarriageStatus.ToLower().Contains("divorce")) {
					bDivorce = true;
				}
				if (@event.GEDCOMTag() == "DIV") {
					bDiv = true;
				}
			}

			// HACK ADD DIVORCE
			if (!bDiv && bDivorce) {
				result.Add(new Line("DIV"));
			}

			return result;
		}	

		// Order by the date of the first marriage: dated families first, then by ID
		public int CompareTo(object obj)
		{
			Family other = (Family) obj;
			ValueType date = null;
			ValueType otherDate = null;

			if (this.Marriage != null) {
				date = this.Marriage.Date;
			}
			if (other.Marriage != null) {
				otherDate = other.Marriage.Date;
			}
			if (date != null && otherDate != null && !date.Equals(otherDate)) {
				return ((DateTime) date).CompareTo(otherDate);
			}
			if (date != null && otherDate == null) {
				return -1;
			}
			if (date == null && otherDate != null) {
				return 1;
			}
			return this.ID.CompareTo(other.ID);
		}

		// Make father become mother and mother become father
		public void SwapParents()
		{
			string swap;

			swap = m_Spouse1;
			m_Spouse1 = m_Spouse2;
			m_Spouse2 = swap;
		}
	}
}
