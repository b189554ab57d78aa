/*
 * Builds one individual record from a delimited field string read through a GenBridge, then loads
 * its exhibits, names, relatives, citations, events and tasks from the same bridge. Parent IDs
 * missing from the fields are filled from relatives tagged Father or Mother. ToGEDCOM turns the
 * record into an INDI line tree, taking title, nickname, cause of death, medical info and
 * reference number either from names and events or from the record's own fields, and emits each of
 * these only once. Dump prints the record and its non-empty child lists to the console.
 */
using System;
using System.Collections;
using GEDCOM;

namespace GbConvert
{
public class Indiv : ApiObject
{
/// <summary>
/// Nonzero marks the record invalid, so Valid returns 0 and Dump prints only "Invalid record"; the
/// shown code sets it only to 0.
/// </summary>
public int m_Invalid ;
public string m_ID ;
public string m_ReferenceNumber ;
public string m_Sex ;
public string m_PrimaryBirthDate ;
public string m_PrimaryDeathDate ;
public string m_FatherID ;
public string m_FatherSurety ;
public string m_MotherID ;
public string m_MotherSurety ;
public string m_LastSpouseID ;
public string m_BirthOrder ;
public string m_LastEdited ;
public string m_Height ;
public string m_Weight ;
public string m_MedicalInfo ;
public string m_CauseOfDeath ;
public string m_DSID ;
public string m_REFID ;
public string m_Note ;
public string m_Address ;
public string m_FatherRelation ;
public string m_MotherRelation ;
public ArrayList m_Names ;
public ArrayList m_Events ;
public ArrayList m_Relatives ;
public ArrayList m_Exhibits ;
public ArrayList m_Citations ;
public ArrayList m_Repositories ;
public ArrayList m_Tasks ;
public ArrayList m_Witnesses ;

/// <summary>
/// Fields are read by fixed position. If the parsed array is short, the index exception is caught
/// and the remaining fields stay null. For example, with 12 values, ID through BirthOrder take
/// indexes 0 to 10, and LastEdited then reads index 13 and throws.
/// </summary>
public Indiv( GenBridge bridge, string fields ) : base( bridge )
{	string[] fieldValues;
	int index;
	fieldValues = ApiObject.ParseFields( fields );
	index = 0;
	m_Invalid = 0;
	try
	{
	m_ID = fieldValues[index++];
	m_ReferenceNumber = fieldValues[index++];
	m_Sex = fieldValues[index++];
	m_PrimaryBirthDate = fieldValues[index++];
	m_PrimaryDeathDate = fieldValues[index++];
	m_FatherID = fieldValues[index++];
	m_FatherSurety = fieldValues[index++];
	m_MotherID = fieldValues[index++];
	m_MotherSurety = fieldValues[index++];
	m_LastSpouseID = fieldValues[index++];
	m_BirthOrder = fieldValues[index++];
	// Indexes 11 and 12 are skipped, so LastEdited sits at 13; dropping these would shift every
	// later field.
	index++;
	index++;
	m_LastEdited = fieldValues[index++];
	m_Height = fieldValues[index++];
	m_Weight = fieldValues[index++];
	m_MedicalInfo = fieldValues[index++];
	m_CauseOfDeath = fieldValues[index++];
	m_DSID = fieldValues[index++];
	m_REFID = fieldValues[index++];
	m_Note = fieldValues[index++];
	m_Address = fieldValues[index++];
	m_FatherRelation = fieldValues[index++];
	m_MotherRelation = fieldValues[index++];
	}
	catch (Exception)
	{
	}
	// Child lists load even when field parsing stopped early.
	m_Exhibits = Exhibit.LoadAll( bridge );
	m_Names = Name.LoadAll( bridge );
	m_Relatives = Relative.LoadAll( bridge );
	m_Citations = Citation.LoadAll( bridge );
	m_Events = Event.LoadAll( bridge );
	m_Tasks = Task.LoadAll( bridge );
	// Only parent IDs that Utils.IsEmptyField reports empty are filled. The first matching
	// relative wins, because once set the ID is no longer empty.
	if (Utils.IsEmptyField(m_FatherID) || Utils.IsEmptyField(m_MotherID))
	{
		if (m_Relatives != null)
		{
			foreach (Relative r in m_Relatives)
			{
				if ((r.m_TagType == "Father") && (Utils.IsEmptyField(m_FatherID)))
					{
						m_FatherID = r.m_ID ;
					}
				if ((r.m_TagType == "Mother") && (Utils.IsEmptyField(m_MotherID)))
					{
						m_MotherID = r.m_ID ;
					}
			}
		}
	}
}

public int Valid()
{
	int isvalid;

	if(m_Invalid == 0)
	isvalid = 1;
	else
	isvalid = 0;

	return(isvalid);
}

/// <summary>
/// Returns a new list, empty when no event's GEDCOMTag equals the tag exactly.
/// </summary>
public ArrayList EventsOfGEDCOMTag( string tag )
{
	ArrayList tempList;

	tempList = new ArrayList();
	foreach (Event e in m_Events)
	{ 
		if (e.GEDCOMTag() == tag)
		{
			tempList.Add( e );
		}
	}


	return tempList;
}

public void Dump()
{
	if( m_Invalid != 0 )
	{
	Console.WriteLine( "Invalid record" );
	return;
	}

Console.WriteLine( "------- REC Individual " + m_ID + " ---------" );

Console.WriteLine( "ID: " + m_ID );
Console.WriteLine( "ReferenceNumber: " + m_ReferenceNumber );
Console.WriteLine( "Sex: " + m_Sex );
Console.WriteLine( "PrimaryBirthDate: " + m_PrimaryBirthDate );
Console.WriteLine( "PrimaryDeathDate: " + m_PrimaryDeathDate );
Console.WriteLine( "FatherID: " + m_FatherID );
Console.WriteLine( "FatherSurety: " + m_FatherSurety );
Console.WriteLine( "MotherID: " + m_MotherID );
Console.WriteLine( "MotehrSurety: " + m_MotherSurety );
Console.WriteLine( "LastSpouseID: " + m_LastSpouseID );
Console.WriteLine( "BirthOrder: " + m_BirthOrder );
Console.WriteLine( "LastEdited: " + m_LastEdited );
Console.WriteLine( "Height: " + m_Height );
Console.WriteLine( "Weight: " + m_Weight );
Console.WriteLine( "MedicalInfo: " + m_MedicalInfo );
Console.WriteLine( "CauseOfDeath: " + m_CauseOfDeath );
Console.WriteLine( "DSID: " + m_DSID );
Console.WriteLine( "REFID: " + m_REFID );
Console.WriteLine( "Note: " + m_Note );
Console.WriteLine( "Address: " + m_Address );
Console.WriteLine( "FatherRelation: " + m_FatherRelation );
Console.WriteLine( "MotherRelation: " + m_MotherRelation );
Console.WriteLine( "" );


		// Each section header is printed only when its list has entries.
		if (m_Names.Count > 0)
		{
		      Console.WriteLine("==== Indiv Names ====");

		foreach (Name n in m_Names)
		{  n.Dump();
		}

		}




		if (m_Relatives.Count > 0)
		{
		      Console.WriteLine("==== Indiv Relatives ====");
		foreach (Relative r in m_Relatives)
		{ r.Dump();
		}
		}




		if (m_Exhibits.Count > 0)
		{
		      Console.WriteLine("==== Indiv Exhibits ====");

		foreach (Exhibit e in m_Exhibits)
		{  e.Dump();
		}

		}




		if (m_Citations.Count > 0)
		{
		      Console.WriteLine("==== Indiv Citations ====");

		foreach (Citation c in m_Citations)
		{  c.Dump();
		}

		}


		if (m_Tasks.Count > 0)
		{
		      Console.WriteLine("==== Indiv Tasks ====");

		foreach (Task t in m_Tasks)
		{  t.Dump();
		}

		}




		if (m_Events.Count > 0)
		{
		      Console.WriteLine("==== Indiv Events (" + m_Events.Count + ") ====");
		foreach (Event e in m_Events)
		{ e.Dump();
		}
		}
}

/// <summary>
/// The record's cross-reference is "I" plus m_ID, so ID "42" yields "I42".
/// </summary>
public Line ToGEDCOM()
{
	Line result = null;
	Line l;
	string TitleStr;
	ArrayList listT;
	ArrayList listAKA;
	ArrayList listCOD;
	Name n;
	Name nick;
	bool FoundMEDICAL;
	bool FoundREFN;
	bool GotCOD;

	TitleStr = null;
	listAKA = null;
	nick = null;
	listCOD = null;
	listT = null;
	result = null;
	l = null;

	n = null;



	
	result = new Line("INDI", "", "I" + m_ID);

	// Name-derived lines appear only when names exist. The title comes from Name.Title, else from
	// the note of the first __TITLE event. The nickname comes from the given name of Name.NickName
	// as NICK, else from the first __AKA event note as ALIA.
	if (m_Names.Count > 0) 
	{
		n = Name.BestName(m_Names);
		result.Add( n.ToGEDCOM() );
		TitleStr = Name.Title(m_Names);
		if (TitleStr != null)
		{
			result.Add( new Line("TITL", TitleStr) );
		}
		else
		{
			listT = EventsOfGEDCOMTag("__TITLE");
			if ((listT != null) && (listT.Count > 0))
			{
				result.Add( new Line("TITL", ((Event)listT[0]).m_Note) );
			}
		}

		nick = Name.NickName(m_Names);
		if (nick != null)
		{
			result.Add( new Line("NICK", nick.Tag("GivenName")) );
		}
		else
		{
			listAKA = EventsOfGEDCOMTag("__AKA");
			if ((listAKA != null) && (listAKA.Count > 0))
			{
				result.Add( new Line("ALIA", ((Event)listAKA[0]).m_Note) );
			}
		}


	}
	
	// Any sex value other than M or F is left out.
	if ((m_Sex == "M") || (m_Sex == "F"))
	{
		result.Add( new Line("SEX", m_Sex) );
	}

	// This writes the first __COD event note into m_CauseOfDeath, so the field keeps that value
	// after the call.
	if ((m_CauseOfDeath == null) || (m_CauseOfDeath == ""))
	{
		listCOD = EventsOfGEDCOMTag("__COD");
		if ((listCOD != null) && (listCOD.Count > 0))
		{
			m_CauseOfDeath = ((Event)listCOD[0]).m_Note;
		}
	}
	GotCOD = false;

	FoundMEDICAL = false;
	FoundREFN = false;

	// m_REFID is likewise overwritten with the reference number when it is empty.
	if ((Utils.IsEmptyField(m_REFID)) && (!Utils.IsEmptyField(m_ReferenceNumber)))
	{
		m_REFID = m_ReferenceNumber;
	}

	// MARR and DIV events are not written under the individual. _MEDICAL and REFN events set flags
	// so the matching record fields are not emitted a second time.
	foreach (Event e in m_Events)
	{ 
		if ((e.GEDCOMTag() != "MARR") && (e.GEDCOMTag() != "DIV"))
		{
			if (e.GEDCOMTag() == "_MEDICAL")
			{
				FoundMEDICAL = true;
			}
			if (e.GEDCOMTag() == "REFN")
			{
				FoundREFN = true;
			}
			l = e.ToGEDCOM();

			// The cause of death is attached as CAUS under every DEAT event that produced a line.
			if ((l != null) && (e.GEDCOMTag() == "DEAT"))
			{
				if ((m_CauseOfDeath != null) && (m_CauseOfDeath != ""))
				{
					GotCOD = true;
					l.Add( new Line("CAUS", m_CauseOfDeath));
				}
			}
 
			result.Add( l );
		}
	}

	// When no DEAT event carried the cause, a DEAT line holding only CAUS is added.
	if (!GotCOD)
	{
		if ((m_CauseOfDeath != null) && (m_CauseOfDeath != ""))
		{
			l = new Line("DEAT");
			l.Add( new Line("CAUS", m_CauseOfDeath));
			result.Add( l );
		}
	}

	if (!FoundMEDICAL)
	{
		if ((m_MedicalInfo != null) && (m_MedicalInfo != ""))
		{
			result.Add( new Line("_MEDICAL", m_MedicalInfo));
		}
	}

	if (!FoundREFN)
	{
		if ((m_REFID != null) && (m_REFID != ""))
		{
			result.Add( new Line("REFN", m_REFID));
		}
	}

	
	// NOTE is added unless the note is exactly the empty string.
	if (m_Note != "")
	{
		result.Add( new Line("NOTE", m_Note));
	}

	// Citations and exhibits follow the events, in their loaded order.
	if (m_Citations != null)
	{
		foreach (Citation ci in m_Citations)
		{ 
			result.Add( ci.ToGEDCOM());
		}
	}

	if (m_Exhibits != null)
	{
		foreach (Exhibit ex in m_Exhibits)
		{ 
			result.Add( ex.ToGEDCOM());
		}
	}

	return result;
}





public ArrayList Events
{
	get
	{
		return(m_Events);
	}
}
/// <summary>
/// Null when Name.BestName returns null.
/// </summary>
public string FullName
{
	get
	{
		Name n = Name.BestName(m_Names);

		if (n != null)
		{
			return(n.FullName());
		}
		return(null);
	}
}

/// <summary>
/// Builds a new list on each call with relatives where IsFather holds and the ID is not empty; the
/// Fathers property rebuilds it on every access.
/// </summary>
public ArrayList GetFathers()
{
	ArrayList listFathers;

	listFathers = new ArrayList();

	foreach (Relative r in m_Relatives)
	{ 
		if ( (r.IsFather()) && (!Utils.IsEmptyField(r.m_ID)) )
		{
			listFathers.Add( r );
		}
	}

	return(listFathers);
}

public ArrayList Fathers
{
	get
	{
		return(GetFathers());
	}
}

/// <summary>
/// Same rule as GetFathers, using IsMother.
/// </summary>
public ArrayList GetMothers()
{
	ArrayList listMothers;

	listMothers = new ArrayList();

	foreach (Relative r in m_Relatives)
	{ 
		if ( (r.IsMother()) && (!Utils.IsEmptyField(r.m_ID)) )
		{
			listMothers.Add( r );
		}
	}

	return(listMothers);
}

public ArrayList Mothers
{
	get
	{
		return(GetMothers());
	}
}

/// <summary>
/// ArrayList.Remove drops only the first equal entry and does nothing if the event is absent.
/// </summary>
public void RemoveEvent(Event @event)
{
	m_Events.Remove(@event);
}



}

} // namespace
