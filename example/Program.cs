/*
 * Parses nine command-line arguments and picks a control implementation by the first one. It then
 * fills the control's inputs and result path, runs Process, and prints the result file's contents.
 */
using System;
using System.IO;
using QUATEVIA.API.Joins;

// Runs one control on a facility's files and prints the result file.
// Usage: ExDg|OQN FINESS PERIOD YEAR RAPSS TRA ANO LEG RESULT
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 9)
        {
            Console.Error.WriteLine("usage: ExDg|OQN FINESS PERIOD YEAR RAPSS TRA ANO LEG RESULT");
            // Exit code 2 marks a usage error, as opposed to 0 for success.
            return 2;
        }

        IHadController control;
        // Matching ignores case, so "exdg" selects HadControl and "oqn" selects HadController.
        if (string.Equals(args[0], "ExDg", StringComparison.OrdinalIgnoreCase))
            control = new HadControl();
        else if (string.Equals(args[0], "OQN", StringComparison.OrdinalIgnoreCase))
            control = new HadController();
        else
        {
            Console.Error.WriteLine("unknown control: " + args[0]);
            return 2;
        }

        control.Finess = args[1];
        // int.Parse throws on non-numeric period or year text, ending the program with an
        // unhandled exception.
        control.Period = int.Parse(args[2]);
        control.Year = int.Parse(args[3]);
        control.RapssFile = args[4];
        control.TraFile = args[5];
        control.AnoFile = args[6];
        control.LegFile = args[7];
        control.ResultFile = args[8];
        control.Process();

        // The result file is read only after Process returns.
        Console.WriteLine(control.ResultFile + ":");
        Console.Write(File.ReadAllText(control.ResultFile));
        return 0;
    }
}
