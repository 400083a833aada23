// Connects to the running control over its skinning pipe and prints a few readings.
using System;

namespace MivoLor.Example
{
    public static class Program
    {
        public static int Main()
        {
            CNCPipe pipe = new CNCPipe();
            // No reading can succeed without a constructed pipe, so the program exits with 1.
            if (!pipe.IsConstructed())
            {
                Console.Error.WriteLine("Cannot connect to the control: is it running?");
                return 1;
            }

            // The three tuple items are printed as the axis name, its position and its load
            // percentage.
            if (pipe.dro.GetDro(CNCPipe.Dro.DroCoordinates.DRO_LOCAL, out Tuple<string, string, string>[] dro) == CNCPipe.ReturnCode.SUCCESS)
            {
                foreach (Tuple<string, string, string> axis in dro)
                {
                    Console.WriteLine("DRO " + axis.Item1 + " = " + axis.Item2 + " (load " + axis.Item3 + "%)");
                }
            }
            // Show prints the value only on SUCCESS; otherwise it prints the return code's name,
            // so a failed read shows its reason and not a meaningless default.
            Console.WriteLine("Active WCS: " + Show(pipe.wcs.GetActiveWcs(out CNCPipe.Wcs.WCS wcs), wcs));
            Console.WriteLine("Active G codes: " + Show(pipe.state.GetActiveGCodes(out string[] gCodes), string.Join(" ", gCodes)));
            Console.WriteLine("Tool: " + Show(pipe.tool.GetToolNumber(out int tool), tool));
            if (pipe.message_window.GetMessages(out string[] messages) == CNCPipe.ReturnCode.SUCCESS)
            {
                foreach (string message in messages)
                {
                    Console.WriteLine("Message: " + message);
                }
            }
            Console.WriteLine("Parameter 39 (maximum feedrate): " + Show(pipe.parameter.GetMachineParameterValue(39, out double feedrateMax), feedrateMax));
            return 0;
        }

        private static string Show(CNCPipe.ReturnCode code, object value)
        {
            // On SUCCESS the value's ToString is printed, and otherwise the enum member's name.
            return code == CNCPipe.ReturnCode.SUCCESS ? value.ToString() : code.ToString();
        }
    }
}
