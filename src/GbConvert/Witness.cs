/*
 * Holds one witness link, an individual ID and a principal flag, read from a pipe-delimited
 * record, and collects all such links from the bridge.
 */
using System;
using System.Collections;

namespace GbConvert 
{ 
	public class Witness : ApiObject
	{ 
    public string m_IndivID;
    public string m_IsPrincipal;

		public Witness(GenBridge bridge, string fieldstr) : base(bridge)
    { 
		  string[] fields = null;
		  fields = ParseFields(fieldstr);

      // A record with only one piece leaves m_IsPrincipal null, because the index error is caught.
      int f = 0;
	    try 
	    {
      	m_IndivID = fields[f];
        f = f + 1;
       	m_IsPrincipal = fields[f];
        f = f + 1;
      }
      catch (Exception)
      {
        //ignore it as some records are trimmed and do not have as many passed as expected
      }
    }
	
    public static System.Collections.ArrayList LoadAll(GenBridge bridge)
		{ 
			Witness recwitness = null;
			System.Collections.ArrayList witnessesAll = null;

			witnessesAll = new System.Collections.ArrayList();

			// for the records let's add to the arraylist
      recwitness = bridge.FirstWitness();
			// Loops until the bridge returns null and keeps the bridge's order.
			while (recwitness != null)
			{
			  witnessesAll.Add(recwitness);

			  recwitness = bridge.NextWitness();
			}

			return witnessesAll;
		}
	
		public void Dump()
		{
      System.Console.WriteLine("--- REC Witness ---");
      System.Console.WriteLine("IndivID : " + this.m_IndivID);
      System.Console.WriteLine("IsPrincipal : " + this.m_IsPrincipal);
		}
	}
}
