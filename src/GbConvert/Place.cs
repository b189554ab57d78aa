/*
 * Holds one place record split from a pipe-delimited string and turns its stored description into
 * readable text. LoadAll gathers all the places the bridge yields. Description breaks
 * m_Description into parts with TaggedList and rejoins the non-empty ones with commas, and IsBlank
 * tells whether the place carries any usable text.
 */
using System;
using System.Collections;

namespace GbConvert 
{ 
	public class Place : ApiObject
	{ 
    public string m_Description;
    public string m_PrintStyle;
    public string m_ShortName;
    public string m_ExtendedDescription;

		public Place(GenBridge bridge, string fieldstr) : base(bridge)
    { 
		  string[] fields = null;
		  fields = ParseFields(fieldstr);

      // Fields are read in order, and a shorter record leaves the later ones null because the
      // index error is caught.
      int f = 0;
	    try 
	    {
        m_Description = fields[f];
        f = f + 1;
        m_PrintStyle = fields[f];
        f = f + 1;
        m_ShortName = fields[f];
        f = f + 1;
        m_ExtendedDescription = fields[f];
        f = f + 1;
      } 
      catch (Exception) 
      {
        //ignore it as some records are trimmed and do not have as many passed as expected
      }
    }
	
    public static System.Collections.ArrayList LoadAll(GenBridge bridge)
		{ 
			Place place = null;
			System.Collections.ArrayList placesAll = null;

			placesAll = new System.Collections.ArrayList();

			// for the record types let's add to the arraylist
      place = bridge.FirstPlace();
			// Places are collected until the bridge returns null, in the bridge's order.
			while (place != null)
			{
			  placesAll.Add(place);

			  place = bridge.NextPlace();
			}

			return placesAll;
		}

    
    /// <summary>
    /// Joins the non-empty parts of the description, separated by commas
    /// </summary>
    /// <returns></returns>
    public string Description()
    {
      string description = null;
      string descriptionTmp = null;
      int index = 0;
      string fieldValue = null;
      TaggedList tagList = null; // splits the description into its parts

      // A null or empty description returns null before any TaggedList is built.
      if (m_Description == null || m_Description == "")
      { 
        return null;
      }

      descriptionTmp = "";
      tagList = new TaggedList(m_Bridge, m_Description);
      // Empty parts are skipped and the separator is added only between kept parts: the parts "",
      // Springfield, "" and Ohio give "Springfield, Ohio".
      for (index = 0; index < tagList.Count(); index++)
      { 
        fieldValue = tagList.Index(index);
        if (fieldValue != null && fieldValue != "")
        {
          if (descriptionTmp != "")
          {
            descriptionTmp = descriptionTmp + ", ";
          }

          descriptionTmp = descriptionTmp + fieldValue;
        }
      }

      // If every part was empty, the result is null rather than an empty string, which matches the
      // early return.
      if (descriptionTmp == "")
      { 
        description = null;
      }
      else
      { 
        description = descriptionTmp;
      }

      return description;
    }

    public bool IsBlank()
    { 
      // m_PrintStyle is not considered, so a place with only a print style still counts as blank.
      if (GEDCOM.Utils.IsEmptyField(m_Description) 
        && GEDCOM.Utils.IsEmptyField(m_ShortName) 
        && GEDCOM.Utils.IsEmptyField(m_ExtendedDescription))
      { 
        return true;
      }
      else
      { 
        return false;
      }

    }

		public void Dump()
		{
      System.Console.WriteLine("------- REC Place [" + this.m_ShortName + "] -----------");
      System.Console.WriteLine("Description : " + this.m_Description);
      System.Console.WriteLine("PrintStyle : " + this.m_PrintStyle);
      System.Console.WriteLine("ShortName : " + this.m_ShortName);
      System.Console.WriteLine("ExtendedDescription : " + this.m_ExtendedDescription);
		}
	}
}
