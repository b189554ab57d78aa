/*
 * Models one level-numbered line of the exchange format together with its child lines, and
 * prepares its text for output when it is built. Every constructor calls Init, which resets the
 * children and, for certain tags decided by Document's tag tests, moves the data into a NOTE
 * child. Init also cuts a trailing footnote, splits the text on line breaks into CONT children and
 * cuts any piece over 200 characters into CONC pieces. Export then writes the line and its
 * children recursively with increasing level numbers. The parameterless constructor makes a
 * composite root that prints only its children.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;

namespace GEDCOM {

  public class Line {
    protected string m_Tag;
    protected string m_Data;
    protected string m_Pointer;  // required
    protected ArrayList m_Lines;   // required, not nec. children
    /// <summary>
    /// Only the parameterless constructor sets this to true; the other constructors leave it false.
    /// </summary>
    protected bool    m_Composite;  // temporary for composite root packaging

    public Line() {
      m_Tag = null;
      m_Data = null;
      m_Pointer = null;
      m_Composite = true;

      // make new lines from Data as needed
      Init();
    }
    
    public Line( string tag ) {
      m_Tag = tag;
      m_Data = null;
      m_Pointer = null;

      // make new lines from Data as needed
      Init();
    }

    public Line( string tag, string data ) {
      m_Tag = tag;
      m_Data = data;
      m_Pointer = null;

      // make new lines from Data as needed
      Init();
    }

    public Line( string tag, string data, string pointer ) {
      m_Tag = tag;
      m_Data = data;
      m_Pointer = pointer;

      // make new lines from Data as needed
      Init();
    }

    /// <summary>
    /// Init replaces m_Lines, so calling it again discards any children added before.
    /// </summary>
    public void Init() {
      string[] splits;
      Match match;
      int index;
      Regex reg = null;
      match = null;
      string remaining = null;
      string line = null;

      splits = null;
      string crlf = null;
      
      // set my children to a new ArrayList    
      m_Lines = new ArrayList();

      // if Data is null or empty, we're done
      if( m_Data == null || m_Data == "" ) {
        // just empty line with a tag and optional pointer
        return;
      } else {
        // test ln is numeric to give it a NOTE when value is simply a replacement note value
        if (Document.IsNumeric(m_Tag)) 
        {
          // keep the leading number as data, the rest goes into a NOTE
          string pattern = null;
          // Leading digits stay as data and the rest becomes a NOTE child: "3 per census" gives
          // data 3 and a NOTE "per census". If the text has no leading digits, all of it moves
          // into a NOTE and the data becomes empty.
          pattern = @"^\s*([0-9]+)\s*(.*)";
          reg = new System.Text.RegularExpressions.Regex(pattern);
          match = reg.Match(m_Data);
          if (match != null && match.Success)
          {
            m_Data = match.Groups[1].ToString();
            remaining = match.Groups[2].ToString();
            if (remaining != "")
            {
              // The NOTE child runs its own Init, so a long or multi-line note is wrapped under
              // that NOTE, not under this line.
              this.Add(new Line("NOTE", remaining));
            }
          }
          else
          {
            this.Add(new Line("NOTE", m_Data));
            m_Data = "";
          }
        }
        // test ln is Y to give it a NOTE when value is simply a replacement note value
        else if (Document.IsY(m_Tag)) 
        {
          string pattern = null;
          pattern = @"^\s*([Y])\b\s*(.*)";
          reg = new System.Text.RegularExpressions.Regex(pattern);
          // If the text starts with the word Y, that letter stays as data and the rest becomes a
          // NOTE. Otherwise the whole text moves into a NOTE and the data is cleared.
          match = reg.Match(m_Data);
          if (match != null && match.Success)
          {
            m_Data = match.Groups[1].ToString();
            remaining = match.Groups[2].ToString();
            if (remaining != "")
            {
              this.Add(new Line("NOTE", remaining));
            }
          }
          else
          {
            this.Add(new Line("NOTE", m_Data));
            m_Data = "";
          }
        }
        // ln not numeric and not y - indicates that exported item went into the tag itself
        // so we give it a NOTE subtag, so as not to lose the info
        else if (Document.IsNonText(m_Tag) && m_Data != "")
        {
          // For RESI and EVEN the text moves entirely into a NOTE child, leaving this line's own
          // data empty.
          this.Add(new Line("NOTE", m_Data));
          m_Data = "";
        }

        // now test for linefeeds in the Data value - can occur with NOTE tags

        // split my Data on CR LF or LF CR line breaks
        crlf = "\r\n";
        string lfcr = "\n\r";

        // get the last of the "standard footnote" and cut it - so the 
        // "unknown gedcom tags are not exported here - it is copied from the source data..
        if (m_Data != null)
        {
          // Everything from the first "Unknown GEDCOM" onward is dropped, including the marker
          // itself.
          int found = m_Data.IndexOf("Unknown GEDCOM");
          if (found >= 0)
          { 
            m_Data = m_Data.Remove(found);
          }
        }

        string[] lineBreaks = new string[2];
        lineBreaks[0] = crlf;
        lineBreaks[1] = lfcr;

        // The first split uses whole CR LF or LF CR pairs as separators. When that leaves a single
        // piece, the data is split on each CR or LF character on its own, so lone LF breaks are
        // still honoured.
        splits = m_Data.Split(lineBreaks, StringSplitOptions.None);
        if (splits.Length <= 1)
        {
          splits = m_Data.Split(crlf.ToCharArray());
        }

        // Use the first line as the data for my lines

        line = splits[0];
        remaining = null;

        // check for long lines
        if(line.Length > 200) {
          // we do not know if we didn't "cut" a word
          // we'll see what gets returned from the next split
          remaining = line.Substring(200);
          line = line.Remove(200);
        }
        m_Data = line;
        if(remaining != null) {
          AddLine(remaining);
        }

        // use every other line as CONT's for my lines
        for( index = 1; index < splits.Length; index++ ) {
          line = splits[index];
          remaining = null;

          // check for long lines
          if(line.Length > 200) {
            // we do not know if we didn't "cut" a word
            // we'll see what gets returned from the next split
            remaining = line.Substring(200);
            line = line.Remove(200);
          }

          // Each later piece becomes a CONT child. Its overflow CONC lines are added to this line
          // right after that CONT, as siblings rather than under the CONT.
          this.Add(new Line("CONT", line));

          if(remaining != null) {
            AddLine(remaining);
          }
        }
      }
    }

    public void Add(Line line) {
      if(line != null) {
        m_Lines.Add(line);
      }
    }

    public void AddLine(string remaining) {
      if(remaining != null) { 
        // Cuts fixed 200-character chunks without regard to word boundaries. When the length is an
        // exact multiple of 200, the empty tail is not added.
        while(remaining.Length > 200) {
          Add(new Line("CONC", remaining.Remove(200)));
          remaining = remaining.Substring(200);
        }
        if (remaining != "")
        {
          Add(new Line("CONC", remaining));
        }
      }
    }

    /// <summary>
    /// Exports the line to a string using the given level.
    /// </summary>
    /// <returns>A string representing this instance.</returns>
    public string Export(int level) {
      StringBuilder lines;

      lines = new StringBuilder();

      // if this is the root of a Composite, just export my children
      // if this is a Line container, export my own Tag and Data
      // and all the children...
      if(m_Composite) {
        // A composite root writes no line of its own, and its children are written at the same
        // level it was given.
        lines = new StringBuilder("");
        // for each child, export them with the current level
        foreach(Line line in Children)
        {
            lines.Append(line.Export(level));
        }
        return lines.ToString();
      }
      else {
        // get this instances indentation level
        lines = new StringBuilder(level.ToString());
        // get this instances pointer, if any
        if(m_Pointer != null) {
          // Each line has the form level, optional @pointer@, tag, optional data, so Line("INDI",
          // null, "I1") at level 0 writes "0 @I1@ INDI". Data that is empty but not null still
          // adds a trailing space.
          lines.Append(" @" + m_Pointer + "@");
        }
        // append my tags
        lines.Append(" " + m_Tag);
        // append my Data, if any
        if(m_Data != null) {
          lines.Append(" " + m_Data);
        }
        // append a newline delimiter since this Line is over...
        lines.Append("\n");
        // for each child, export them with the incremented level
        foreach(Line line in m_Lines)
        {
            // Each child is written right after its parent, one level deeper, which gives
            // depth-first output.
            lines.Append(line.Export(level + 1));
        }
        return lines.ToString();
      }
    }

    public ArrayList Children {
      // Returns the live list, so adding to it changes what Export writes.
      get {return m_Lines;}
    }
  }
}
