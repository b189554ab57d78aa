/*
 * Holds the shared lookup tables and parsing helpers that the record classes build on. ApiInit
 * fills two static tables once: one maps file extensions to numeric format codes, and the other
 * maps those codes to short format names. FormatForExtension and FormatName only work after
 * ApiInit has run, and the constructor runs it for the first instance. Records arrive as delimited
 * strings, which ParseFields, ParseList and ParseKV split on pipe, tilde and equals.
 * OutfileForPath and IsZip derive the output file and the archive decision from the input path.
 */
using System;
using System.IO;

namespace GbConvert
{
	/// <summary>
	/// ApiObject: object to house typical members needed by majority of methods and converions
	/// </summary>
	public class ApiObject
	{ 
		/// <summary>
		/// Keys are upper-case extensions including the dot. Two extensions can share one code:
		/// .LEG and .FDB both give 6.
		/// </summary>
		protected static System.Collections.Hashtable m_ExtensionHash;
		protected static System.Collections.Hashtable m_FormatHash;

		protected GenBridge       m_Bridge;

		public static void ApiInit()
		{ 
			// The null checks make repeated calls harmless, since Hashtable.Add throws on a
			// duplicate key.
			if (m_ExtensionHash == null) 
			{ 
				m_ExtensionHash = new  System.Collections.Hashtable ();
				m_ExtensionHash.Add(".TMG", 1);
				m_ExtensionHash.Add("", 1); // blank used in UFT describing src fm TMG
				m_ExtensionHash.Add(".UFT", 2);
				m_ExtensionHash.Add(".PAF", 3);
				m_ExtensionHash.Add(".FTW", 4);
				m_ExtensionHash.Add(".UDS", 5);
				m_ExtensionHash.Add(".LEG", 6);
				m_ExtensionHash.Add(".FDB", 6);
				m_ExtensionHash.Add(".FTM", 7);
			} 
			if (m_FormatHash == null)
			{ 
				m_FormatHash = new System.Collections.Hashtable();
				m_FormatHash.Add(1, "TMG");
				m_FormatHash.Add(2, "UFT");
				m_FormatHash.Add(3, "PAF");
				m_FormatHash.Add(4, "FTW");
				m_FormatHash.Add(5, "UDS");
				m_FormatHash.Add(6, "FDB");
				m_FormatHash.Add(7, "FTM");
			}
		}

		public ApiObject ( GenBridge bridge )
		{ 
			m_Bridge = bridge;
			if (m_ExtensionHash == null) ApiInit();

		}
	
		public static void CheckApiException(string apiname, int res, System.Text.StringBuilder message)
		{
			CheckApiException(apiname, res, message.ToString());
		}


		public static void CheckApiException(string apiname, int res, string message)
		{ 
			// A negative status throws with the message. Positive statuses other than 10 and 2 are
			// only printed, and 0, 2 and 10 pass silently.
			if (res < 0) 
			{ 
				throw new System.Exception(apiname + ": Status " + res + ": " + message);
			}
			else if (res > 0 && res != 10 
				&& res != 2) 
			{ 
				System.Console.WriteLine(apiname + ": Status " + res + ": " + message);
			}
		}
		
		public static int FormatForExtension(string extension)
		{
			int formattype;

			formattype = -1;

			// The lookup ignores case because it upper-cases the extension. An unknown extension
			// gives -1, and an empty extension gives 1.
			if (m_ExtensionHash.ContainsKey(extension.ToUpper()))
			{ 
				formattype = System.Convert.ToInt32(m_ExtensionHash[extension.ToUpper()]);
			}
			return formattype;
		}

		public static string FormatName(int format)
		{ 
			// A code with no entry in the table yields null.
			return (string)m_FormatHash[format];
		}




		public static string[] ParseFields(string fieldstr)
		{	
			// split on the pipe character, allowing empty records
			// String.Split keeps empty pieces, so "a||b" gives three fields with an empty middle
			// one, and later fields keep their positions.
			return fieldstr.Split('|');
		}

		public static string[] ParseList(string fieldstr)
		{	
			// split on the tilde character, allowing empty records
			return fieldstr.Split('~');
		}

		public static string[] ParseKV(string fieldstr)
		{	
			// split on the equals character, allowing empty records
			return fieldstr.Split('=');
		}

		public static string OutfileForPath(string inpath)
		{
			string directory = null;
			string extension = null;
			string filename = null;
			string outfile;

			filename = System.IO.Path.GetFileNameWithoutExtension(inpath);
			extension = System.IO.Path.GetExtension(inpath);
			directory = System.IO.Path.GetDirectoryName(inpath);
			// For dir\tree.ftw the result is dir\tree.ged. For dir\proj, which has no extension,
			// the result is dir\proj.ged, written beside the input path rather than inside it.
			if (extension == null || extension == "")
			{
				outfile = System.IO.Path.TrimEndingDirectorySeparator(inpath) + ".ged";
			}
			else
			{
				outfile = System.IO.Path.Combine(directory, filename + ".ged");
			}
			return outfile;
		}

		public static bool IsZip(string path)
		{
			string extension = null;
			extension = System.IO.Path.GetExtension(path);
			// The comparison ignores case, so .zip and .Ftmb also count.
			if (extension.ToUpper() == ".ZIP" || extension.ToUpper() == ".FTMB")
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
