using System;
using System.Text;
using System.Text.RegularExpressions;
using GbConvert;

namespace GEDCOM
{
	public partial class Utils
	{
        public Utils()
        {
        }

		// Common code to build GEDCOM header
		public static Line Header(string dest, string charset, string format)
		{
			Line head, gedc, sour, corp, addr;

			head = new Line("HEAD");
			gedc = new Line("GEDC");
			gedc.Add(new Line("VERS", "5.5"));
			gedc.Add(new Line("FORM", "LINEAGE-LINKED"));
			head.Add(gedc);


			if(format == null || format == "") {
				format = "Unknown";
			}
			sour = new Line("SOUR","ZALLEDOR-CONVERTOR (" + format + ")");
			sour.Add(new Line("VERS", "1.0"));
			corp = new Line("CORP", "ZalleDor.com");
			sour.Add(corp);
			addr = new Line("ADDR");
			addr.Add(new Line("CITY", "Exampleville"));
			addr.Add(new Line("POST", "00000"));
			addr.Add(new Line("CTRY", "Exampleland"));
			corp.Add(addr);
			head.Add(sour);

			head.Add(new Line("DEST", dest));
			System.DateTime time = System.DateTime.Now;
			head.Add(new Line("DATE", FormatDate(time)));
			head.Add(new Line("CHAR", charset));

			return head;
		}

		// Given a date prefix replace with the GEDCOM predefined qualifier
		// Return the prefix unchanged if there is no mapping
		public static string ConvertPrefix(string prefix) {
            string result;

			/*
				Before
				About (ABT)
				Estimated (EST)
				Calculated (CAL)
				Say
				Circa
			*/

			if ( prefix.ToUpper() == "BEFORE" ) {
				result = "BEF";
			} else if ( prefix.ToUpper() == "ABOUT" ) {
				result = "ABT";
			} else if ( prefix.ToUpper() == "ESTIMATED" ) {
				result = "EST";
			} else if ( prefix.ToUpper() == "CALCULATED" ) {
				result = "CAL";
			} else if ( prefix.ToUpper() == "SAY" ) {
				result = "EST";
			} else if ( prefix.ToUpper() == "CIRCA" ) {
				result = "ABT";
			} else if ( prefix.ToUpper() == "EXACT" ) {
				result = "";
			} else if ( prefix.ToUpper() == "AFTER" ) {
				result = "AFT";
            } else if (prefix.ToUpper() == "IRREG") {
                result = "";
			} else {
				result = prefix;
			}

			return result;
		}

		public static string MonthName(int month) {
			string[] months = null;

			// Gedcom uses JAN, FEB, MAR, etc. so do we
			months = new string[13];
			months[0] = "";
			months[1] = "JAN";
			months[2] = "FEB";
			months[3] = "MAR";
			months[4] = "APR";
			months[5] = "MAY";
			months[6] = "JUN";
			months[7] = "JUL";
			months[8] = "AUG";
			months[9] = "SEP";
			months[10] = "OCT";
			months[11] = "NOV";
			months[12] = "DEC";

			return months[month];
		}

		// Date in the form dd MON yyyy (18 DEC 2026), as ParseDate writes it
		public static string FormatDate(DateTime date) {
			return date.Day + " " + MonthName(date.Month) + " " + date.Year;
		}

		// Parse date yyyy/mm/dd into a DateTime, a month or day of 00 taken as 1; null if it is no valid date
		public static ValueType ParseDateToDateTime(string date) {
			string[] parts = null;
			int y, m, d;

			parts = date.Split('/');
			try {
				y = Convert.ToInt32(parts[0]);
				m = Math.Max(1, Convert.ToInt32(parts[1]));
				d = Math.Max(1, Convert.ToInt32(parts[2]));
				return new DateTime(y, m, d);
			}
			catch {
				return null;
			}
		}

		public static string[] SplitLines(string longline) {
			string newlineWindows = null, newlineReversed = null;
			string[] newlines = null;
			string[] lines = null;

			newlineWindows = "\r\n";
			newlineReversed = "\n\r";
			newlines = new string[2];
			newlines[0] = newlineWindows;
			newlines[1] = newlineReversed;

			lines = longline.Split(newlines, StringSplitOptions.None);
			if (lines.Length <= 1) {
				lines = longline.Split(newlineWindows.ToCharArray());
			}

			return lines;
		}
		// Parse date yyyy/mm/dd into Gedcom date format dd MON yyyy (3 Jun 1927) where applicable
		public static string ParseDate(string date)
		{
			Regex regexp = null;
			Match matches;
			int y,m,d;
			string ret;

			regexp = new Regex("([0-9][0-9][0-9][0-9])/([0-9][0-9])/([0-9][0-9])");
			matches = regexp.Match(date);
			if (matches != null && matches.Success) {
				y = 0;
				m = 0;
				d = 0;
				try { 
					y = Convert.ToInt32(matches.Groups[1].ToString());
				}
				catch {}
				try { 
					m = Convert.ToInt32(matches.Groups[2].ToString());
				}
				catch {}
				try { 
					d = Convert.ToInt32(matches.Groups[3].ToString());
				}
				catch {}
				
				ret = "";
				if (d > 0) {
					ret = ret + d + " ";
				}
				
				if (m > 0 && m <= 12) {
					ret = ret + MonthName(m) + " ";
				}
			
				if ( y > 0) {
					ret = ret + y;
				}
				
				if (ret != "") {
					return ret;
				}
			}

			return null;
		}

        // Parse date yyyy/mm/dd into Gedcom date format dd MON yyyy (3 Jun 1927) where applicable, put into 
        // appropriate buckets for exact date, from_date, and to_date

        public static ValueType SplitDate(string inputDate, StringBuilder prefix,StringBuilder date1, StringBuilder date2)
        {
            Match matches = null;
            Regex regexp = null;

            // Does the date have a prefix, such as Before:yyyy/mm/dd?
            regexp = new Regex(@"\s*(.+)\s*:\s*(.+)");
            matches = regexp.Match(inputDate);
            if (matches != null && matches.Success)
            {
                prefix.Append(Utils.ConvertPrefix(matches.Groups[1].ToString()));
                inputDate = matches.Groups[2].ToString();
            }

            // Is the date a range, as in yyyy/mm/dd - yyyy/mm/dd ?
            // Also split the date into From and To components if applicable.
            regexp = new Regex(@"([0-9][0-9][0-9][0-9]/[0-9][0-9]/[0-9][0-9])\s*-\s*([0-9][0-9][0-9][0-9]/[0-9][0-9]/[0-9][0-9])");
            matches = regexp.Match(inputDate);
            if (matches != null && matches.Success)
            {
                date1.Append(ParseDate(matches.Groups[1].ToString()));
                date2.Append(ParseDate(matches.Groups[2].ToString()));
                return Utils.ParseDateToDateTime(matches.Groups[1].ToString());
            }

            regexp = new Regex(@"([0-9][0-9][0-9][0-9]/[0-9][0-9]/[0-9][0-9])");
            matches = regexp.Match(inputDate);
            if (matches != null && matches.Success)
            {
                string newDate = ParseDate(matches.Groups[1].ToString());
                if (newDate != null)
                {
                    date1.Append(newDate);

                    return Utils.ParseDateToDateTime(matches.Groups[1].ToString());
                }
            }

            date1.Append(inputDate);

            return null;
        }

        /*
         * Turns a GB date string into one that can be parsed using ParseDate:
         * yyyy/mm/dd yyyy/mm/dd - yyyy/mm/dd
         * 
         */
        public static string ParseDateSpec(string inputDate)
        {
            Match matches = null;
            StringBuilder date = null;
            StringBuilder fromDate = null, toDate = null;
            Regex regexp = null;

            regexp = new Regex(@"(.+)~(.+)");
            matches = regexp.Match(inputDate);
            if ( matches != null && matches.Success )
            {
                inputDate = "Between:" + matches.Groups[1].ToString() + "-" + matches.Groups[2].ToString();
            }

            date = new StringBuilder("");
            fromDate = new StringBuilder("");
            toDate = new StringBuilder("");

            SplitDate(inputDate, date, fromDate, toDate);
            
            string result;
            if (fromDate.ToString() != "" && toDate.ToString() != "")
            {
                // There was a BETWEEN and AND regexp match, so this is a date range
                if (date.ToString().ToUpper() == "FROM-TO")
                {
                    result = "FROM " + fromDate + " TO " + toDate;
                }
                else
                {
                    result = "BET " + fromDate + " AND " + toDate;
                }

            }
            else if (fromDate.ToString() == "")
            {
                result = inputDate;
            }
            else if (date.ToString() != "")
            {
                result = date.ToString() + " " + fromDate.ToString();
            }
            else
            {
                result = fromDate.ToString();
            }
            return result;
        }

        // Once the date is in form yyyy/mm/dd, we can parse to a .NET date object
        public static ValueType DateSpecToDateTime(string inputDate)
        {
            StringBuilder date = null;
            StringBuilder fromDate = null, toDate = null;

            date = new StringBuilder("");
            fromDate = new StringBuilder("");
            toDate = new StringBuilder("");

            return SplitDate(inputDate, date, fromDate, toDate);

        }

        public static bool IsEmptyField(string field)
        {
            if (field == null || field == "0" || field == "")
            {
                return true;
            }

            return false;
        }
	}

}
