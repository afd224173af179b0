using System;
using System.IO;
using System.Reflection;
using Xunit;

// Through the decoder stand-in both controls write their log and RAPSS copy under fixed names in
// the working folder, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
    /// <summary>
    /// Fixed-width lines of the four input files, and a folder to write them in.
    /// </summary>
    internal static class TestFiles
    {
        public const string NoDate = "        ";

        /// <summary>
        /// A line of the given length, blank but for the fields placed at their columns.
        /// </summary>
        public static string Line(int length, params (int At, string Text)[] fields)
        {
            char[] line = new string(' ', length).ToCharArray();
            foreach ((int at, string text) in fields)
                text.CopyTo(0, line, at, text.Length);
            return new string(line);
        }

        // One consistent stay: entry 02/03/2026, one sequence and sub-sequence, exit 20/03/2026.
        public static string ExDgTracer(int stay) => Line(114, (0, "HAD" + stay.ToString("D17")), (20, stay.ToString("D5")), (25, "0001"), (29, "0001"),
            (33, "IPP" + stay.ToString("D17")), (53, "01011950"), (61, "02032026"), (69, "8 "), (71, "20032026"), (79, "07"),
            (81, "02032026"), (89, "19032026"), (97, "02032026"), (105, "18032026"), (113, "4"));

        public static string ExDgRapss(int stay) => Line(135, (21, stay.ToString("D5")), (32, "1"), (62, "0001"), (81, "05"), (95, "020"),
            (98, "000000"), (104, "00"), (106, "000010"), (112, "0001"), (132, "000"));

        public static string OqnTracer(int stay) => Line(117, (0, "E" + stay.ToString("D8")), (9, "F" + stay.ToString("D8")), (18, stay.ToString("D5")),
            (23, "00001"), (28, "0001"), (32, "0001"), (36, "IPP" + stay.ToString("D17")), (56, "01011950"), (64, "02032026"), (72, "8 "),
            (74, "20032026"), (82, "07"), (84, "02032026"), (92, "19032026"), (100, "02032026"), (108, "18032026"), (116, "4"));

        public static string OqnRapss(int stay) => Line(150, (21, stay.ToString("D5")), (26, "00001"), (39, "1"), (69, "0001"), (88, "05"),
            (102, "020"), (111, "0"), (112, "0"), (113, "00"), (115, "000010"), (121, "0001"), (141, "000"), (144, "Z001  "));

        public static string Ano(int stay) => Line(218, (30, "0000000"), (37, "PAT" + stay.ToString("D14")), (54, "00000"), (59, stay.ToString("D5")));

        /// <summary>
        /// Writes the four files of two consistent stays into a new folder and points the control
        /// at them, with its result file beside them.
        /// </summary>
        public static QUATEVIA.API.Joins.IHadController Prepare(QUATEVIA.API.Joins.IHadController control, Func<int, string> tracer, Func<int, string> rapss)
        {
            string folder = Path.Combine(Path.GetTempPath(), "backend-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            control.Finess = "123456789";
            control.Period = 3;
            control.Year = 2026;
            control.TraFile = Write(folder, "tra.txt", tracer(1), tracer(2));
            control.RapssFile = Write(folder, "rapss.txt", rapss(1), rapss(2));
            control.AnoFile = Write(folder, "ano.txt", Ano(1), Ano(2));
            control.LegFile = Write(folder, "leg.txt");
            control.ResultFile = Path.Combine(folder, "result.txt");
            return control;
        }

        private static string Write(string folder, string name, params string[] lines)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        public static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

        public static object Get(object target, string field) =>
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        public static void Call(object target, string method) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, null);
    }
}
