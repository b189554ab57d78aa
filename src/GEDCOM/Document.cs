/*
 * Collects the top-level lines of an exchange document and writes them all starting at level 0. It
 * also provides the tag tests that Line.Init uses to decide whether a line's data is a count, a
 * flag-style value or free text to move into a NOTE.
 */
using System.Text;
using System.Collections;

namespace GEDCOM {
    public class Document {
      protected ArrayList m_Lines;   // just children to output

      public Document() {
        // the top level lines of the document
        m_Lines = new ArrayList();
      }

      public void Add(Line line) {
        if(line != null) {
          m_Lines.Add(line);
        }
      }

      public string Export() {
        StringBuilder lines = new StringBuilder("");

        // for each child, export them at level 0
        foreach(Line line in m_Lines)
        {
          // Each top-level line writes its own children recursively at deeper levels.
          lines.Append(line.Export(0));
        }
        return lines.ToString();
      }

      public static bool IsNumeric(string tag) {
        // Comparisons are exact and case-sensitive, and only NCHI and NMR count.
        if( tag == "NCHI" || tag == "NMR" ) {
          return true;
        }
        else {
          return false;
        }
      }

      public static bool IsY(string tag) {
        if( tag == "ANUL" || tag == "CENS" || tag == "DIV" || tag == "DIVF" || 
          tag == "ENGA" || tag == "MARR" || tag == "MARB" || tag == "MARC" || 
          tag == "MARL" || tag == "MARS" || tag == "BIRT" || tag == "CHR" || 
          tag == "DEAT" || tag == "BURI" ||tag == "CREM" || tag == "ADOP" || 
          tag == "BAPM" || tag == "BARM" || tag == "BASM" || tag == "BLES" || 
          tag == "CHRA" || tag == "CONF" || tag == "FCOM" || tag == "ORDN" || 
          tag == "NATU" || tag == "EMIG" || tag == "IMMI" || tag == "CENS" || 
          tag == "PROB" || tag == "WILL" || tag == "GRAD" || tag == "RETI" ) {
          return true;
        }
        else {
          return false;
        }
    }

    public static bool IsNonText(string tag) {
      // Line.Init moves the text of RESI and EVEN lines into a NOTE child.
      if( tag == "RESI" || tag == "EVEN" ) {
        return true;
      }
      else {
        return false;
      }
    }
  }
}
