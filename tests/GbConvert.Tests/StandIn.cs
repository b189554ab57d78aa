using System;
using System.IO;
using GbConvert;
using Xunit;

// The stand-in library and several classes keep static state, and Console is captured
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GbConvert.Tests
{
    // Writes files in the GenBridge stand-in's layout and runs the program as a user does
    internal static class StandIn
    {
        public static string Folder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "gbtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Write(string folder, string name, params string[] lines)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, string.Join("\n", lines) + "\n");
            return path;
        }

        // Converts a stand-in file as `GbConvert file` does and returns the .ged written beside it
        public static string Convert(string name, params string[] lines)
        {
            string folder = Folder();
            Assert.Equal(0, Main(out _, Write(folder, name, lines)));
            return File.ReadAllText(Path.Combine(folder, Path.GetFileNameWithoutExtension(name) + ".ged"));
        }

        public static int Main(out string output, params string[] args)
        {
            TextWriter old = Console.Out;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            try
            {
                return Module1.main(args);
            }
            finally
            {
                Console.SetOut(old);
                output = captured.ToString();
            }
        }

        static string Fields(int count, params (int index, string value)[] set)
        {
            string[] fields = new string[count];
            Array.Fill(fields, "");
            foreach (var (index, value) in set)
                fields[index] = value;
            return string.Join("|", fields);
        }

        public static string Indiv(string id, string sex, string father = "", string mother = "")
            => "INDIV " + Fields(24, (0, id), (2, sex), (5, father), (7, mother));

        public static string Name(string given, string surname)
            => "  NAME " + Fields(15, (0, "GivenName=" + given + "~Surname=" + surname), (7, "Y"));

        public static string Event(string type, string first, string second, string date, string note = "", string status = "")
            => "  EVENT " + Fields(23, (0, type), (1, first), (4, second), (7, date), (11, note), (16, status));

        public static string Relative(string id, string type)
            => "  RELATIVE " + string.Join("|", id, type, "Y", "", "", "", "birth");

        // A man (1) with three marriages listed latest first, the earliest with a divorce; a child
        // (3) with a dated birth, its place and a citation whose source has a repository (its place
        // number the empty placeholder); a wife (4) with a title event, a death with the placeholder
        // date, a citation of a short source record and an exhibit with only a name
        public static readonly string[] Family =
        {
            Indiv("1", "M"), Name("John", "Smith"),
            Event("Marriage", "1", "5", ""),
            Event("Marriage", "1", "4", "1910/06/01"),
            Event("Marriage", "1", "2", "1900/05/00", "", "Divorced"),
            Indiv("2", "F"), Name("Mary", "Jones"),
            Indiv("3", "M"), Name("Peter", "Smith"),
            Relative("1", "Father"), Relative("2", "Mother"),
            Event("Birth", "3", "0", "1905/03/04"),
            "    PLACE City=Springfield~State=Ohio|||",
            "    CITATION " + Fields(16, (1, "1"), (2, "1"), (12, "Page 12"), (13, "Entry of birth")),
            "      SOURCE " + Fields(21, (1, "1"), (4, "Parish register"), (12, "Parish clerk")),
            "        REPOSITORY " + Fields(12, (1, "Springfield Archives"), (2, "~~~~"), (5, "1")),
            Indiv("4", "F"), Name("Anne", "Brown"),
            Event("Title", "4", "0", "", "Lady"),
            Event("Death", "4", "0", "0000/00/00 ", "at sea"),
            "  CITATION |2|2",
            "    SOURCE |2|Reg||Short register",
            "  EXHIBIT Portrait",
            Indiv("5", "F"), Name("Ruth", "Green"),
        };
    }
}
