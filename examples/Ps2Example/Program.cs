/*
 * Drives the interpreter through a fixed sequence: initialize it from the description file and DLL
 * name, print one line per parameter, apply each MNEMO=VALUE argument, export a parameter file,
 * then finalize. Each write converts the displayed value to a real value, and is followed by a
 * read-back converted to displayed form, so the printed value is what the interpreter reports
 * after the write. A failed export still returns 0.
 */
namespace Ps2Example
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Loads a drive's parameter description, prints its parameters, writes the
    /// values given as MNEMO=VALUE and exports the parameter file.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the example.
        /// </summary>
        /// <param name="args">The description file, the gp DLL name and MNEMO=VALUE pairs (displayed values).</param>
        /// <returns>0 on success, 1 when the PAM can't be initialized, 2 for a usage error.</returns>
        public static int Main(string[] args)
        {
            // Both the description file and the DLL name are required; assignments are optional.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Ps2Example <description.xml> <gp DLL name> [MNEMO=VALUE ...]");
                return 2;
            }

            Ps2Interpreter.Ps2Interpreter interpreter = new Ps2Interpreter.Ps2Interpreter(null);
            if (!interpreter.InitializePam(args[0], args[1], null))
            {
                Console.Error.WriteLine("InitializePam failed: the description or the parameter manager DLLs could not be loaded.");
                return 1;
            }

            foreach (string mnemo in interpreter.getParametersMnemo())
            {
                // When this is null the line ends after the unit; otherwise the pairs are appended
                // in brackets as key=text.
                Dictionary<int, string> possibleValues = interpreter.GetParameterPossibleValues(mnemo);
                Console.WriteLine(
                    "{0,-5} {1,5} {2,-18} {3}..{4} default {5} value {6} {7}{8}",
                    mnemo,
                    interpreter.getParameterLogicalAddress(mnemo),
                    interpreter.getParameterType(mnemo),
                    interpreter.GetNumericalParameterMinValue(mnemo),
                    interpreter.GetNumericalParameterMaxValue(mnemo),
                    interpreter.GetNumericalParameterDefaultValue(mnemo),
                    interpreter.TransformRealValueToDisplayedValue(mnemo, interpreter.GetParameterCurrentValue(mnemo)),
                    interpreter.getParameterUnitId(mnemo),
                    possibleValues == null ? string.Empty : " [" + string.Join(", ", possibleValues.Select(kvp => kvp.Key + "=" + kvp.Value)) + "]");
            }

            foreach (string assignment in args.Skip(2))
            {
                // Splits at the first '=' only, so "ACC=a=b" gives "ACC" and "a=b", while "ACC"
                // alone gives one element and an empty displayed value is converted.
                string[] pair = assignment.Split('=', 2);
                // Only ArgumentException and FormatException are reported per assignment, letting
                // the loop continue; other exceptions leave Main.
                try
                {
                    int value = interpreter.TransformDisplayedValueToRealValue(pair[0], pair.Length == 2 ? pair[1] : string.Empty);
                    bool written = interpreter.SetParameterCurrentValue(pair[0], value);
                    string readBack = interpreter.TransformRealValueToDisplayedValue(pair[0], interpreter.GetParameterCurrentValueDirectGPRead(pair[0]));
                    Console.WriteLine("{0}: {1}, value {2}", assignment, written ? "written" : "not written", readBack);
                }
                catch (Exception ex) when (ex is ArgumentException || ex is FormatException)
                {
                    Console.WriteLine("{0}: error: {1}", assignment, ex.Message);
                }
            }

            byte[] data = null;
            bool recreated = false;
            // The data length is printed only when the export returns true.
            if (interpreter.ExportUMAS(1, 0, 1, 0, ref data, ref recreated))
            {
                Console.WriteLine("UMAS parameter file: {0} bytes", data.Length);
            }

            // Reached whether or not the export succeeded.
            interpreter.FinalizePam();
            return 0;
        }
    }
}
