/*
 * Splits one GEDCOM-style text line into LogTopple items. Each item records the line's level, the
 * token's position, the trimmed token text, and the source line and its number for later
 * reporting.
 */
using System;
using System.Collections;

namespace GbConvert
{
    public class GEDLogEntry
    {
        private string line;
        private int lineno;

        public GEDLogEntry(String line, int lineno)
        {
            this.line = line;
            this.lineno = lineno;
        }

        public ArrayList GetTuples()
        {
            // Splitting on every single space or tab gives an empty string for each extra blank,
            // and the loop below filters these out.
            String[] tuples = line.Split(" \t".ToCharArray());
            ArrayList al = new ArrayList();
            // Int32.Parse throws if the first token is not an integer, including the empty token
            // produced by a leading space.
            int level = Int32.Parse(tuples[0]);
            int skipped = 0;
            // Level-0 lines are scanned from the second token, and other levels from the third.
            // The count is the index minus the blanks skipped so far. For example, "1 NAME  John"
            // splits to ["1","NAME","","John"], and John gets count 3-1=2.
            for (int i = (Int32.Parse(tuples[0]) == 0) ? 1 : 2; i < tuples.Length; i++)
            {
                if (tuples[i].Trim() != "")
                {
                    LogTopple lt = new LogTopple(level, i - skipped, tuples[i].Trim(), lineno, line);
                    al.Add(lt);
                } else {
                    skipped++;
                }
            }
            return al;
        }

        /// <summary>
        /// Holds one token with its context and is never changed after construction. ToString
        /// returns only the token text.
        /// </summary>
        public class LogTopple
        {
            private int level;
            private int count;
            private string data;
            private int lineno;
            private string line;

            public LogTopple(int level, int count, String data, int lineno, String line)
            {
                this.level = level;
                this.count = count;
                this.data = data;
                this.lineno = lineno;
                this.line = line;
            }

            public int GetCount()
            {
                return count;
            }

            public int GetLevel()
            {
                return level;
            }

            public String GetData()
            {
                return data;
            }

            public override String ToString()
            {
                return data;
            }

            public int GetLineNo()
            {
                return lineno;
            }

            public String GetLine()
            {
                return line;
            }
        }
    }
}
