/*
 * Each test takes a connected pipe from the shared ControlFixture, calls one area of CNCPipe as a
 * program would, and checks both the return code and the value parsed from the state file's answer
 * to that request. Where the state file has no line for a read, the test sets the value first and
 * expects the read to return it, so those pairs must stay in that order. A few tests also change
 * process-wide things, such as the console and the working directory, and put them back in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using RC = MivoLor.CNCPipe.ReturnCode;

namespace MivoLor.Tests
{
    // One test for each job of CNCPipe, used as a program uses it, against the control stand-in.
    [Collection("Control")]
    public class JobTests
    {
        private readonly ControlFixture m_control;

        /// <summary>
        /// xUnit passes in the one fixture shared by the Control collection.
        /// </summary>
        public JobTests(ControlFixture control)
        {
            m_control = control;
        }

        [Fact]
        public void ConnectsOnTheSkinningPipesOrTheVcpPipeFirst()
        {
            // Both the default constructor and the (true, 1) form must end up connected. The tool
            // number 3 comes from the TOOL_GetToolNumber line.
            foreach (CNCPipe pipe in new[] { new CNCPipe(), new CNCPipe(true, 1) })
            {
                Assert.True(pipe.IsConstructed());
                Assert.Equal(RC.SUCCESS, pipe.tool.GetToolNumber(out int tool));
                Assert.Equal(3, tool);
            }
        }

        [Fact]
        public void AxisConfigurationIsReadAndWritten()
        {
            CNCPipe.Axis axis = m_control.Connect().axis;
            // AXIS_1 is sent as axis 0 in the AXS_GET_0_ requests. The reversal answer 1 reads as
            // true, and the power answer 0 reads as RELEASED.
            Assert.Equal(RC.SUCCESS, axis.GetLabel(CNCPipe.Axes.AXIS_1, out char label));
            Assert.Equal('X', label);
            Assert.Equal(RC.SUCCESS, axis.GetAccelTime(CNCPipe.Axes.AXIS_1, out double accel));
            Assert.Equal(0.15, accel);
            Assert.Equal(RC.SUCCESS, axis.GetAxisReversal(CNCPipe.Axes.AXIS_1, out bool reversed));
            Assert.True(reversed);
            Assert.Equal(RC.SUCCESS, axis.GetPower(CNCPipe.Axes.AXIS_1, out CNCPipe.Axis.MotorPower power));
            Assert.Equal(CNCPipe.Axis.MotorPower.RELEASED, power);
            // No state line holds axis 3's slow jog rate, so 12.5 comes back from the set just
            // before it.
            Assert.Equal(RC.SUCCESS, axis.SetRate(CNCPipe.Axes.AXIS_3, CNCPipe.Axis.Rate.SLOW_JOG, 12.5));
            Assert.Equal(RC.SUCCESS, axis.GetRate(CNCPipe.Axes.AXIS_3, CNCPipe.Axis.Rate.SLOW_JOG, out double rate));
            Assert.Equal(12.5, rate);
        }

        [Fact]
        public void CsrAngleIsReadAndWritten()
        {
            CNCPipe.Csr csr = m_control.Connect().csr;
            // The overload without an index reads CSR_GetAngle_0, answered 30.0000. The indexed
            // pair after it sets index 2 and then reads it back.
            Assert.Equal(RC.SUCCESS, csr.GetAngle(out double angle));
            Assert.Equal(30.0, angle);
            Assert.Equal(RC.SUCCESS, csr.SetAngle(2, 1.5));
            Assert.Equal(RC.SUCCESS, csr.GetAngle(2, out angle));
            Assert.Equal(1.5, angle);
            Assert.Equal(RC.SUCCESS, csr.DisableCSR());
        }

        [Fact]
        public void DroIsReadAsLabelValueAndLoadWithDegreesForRotaryAxes()
        {
            CNCPipe.Dro dro = m_control.Connect().dro;
            // The answer X_1.2500_12_Y_-3.0000_8_A_45.000D_0 is cut into triples of label, value
            // and third field. The trailing D of the rotary A value becomes a degree sign, giving
            // 45.000°.
            Assert.Equal(RC.SUCCESS, dro.GetDro(CNCPipe.Dro.DroCoordinates.DRO_LOCAL, out Tuple<string, string, string>[] axes));
            Assert.Equal(new[] { Tuple.Create("X", "1.2500", "12"), Tuple.Create("Y", "-3.0000", "8"), Tuple.Create("A", "45.000°", "0") }, axes);
            Assert.Equal(RC.SUCCESS, dro.SetDroCoordinates(CNCPipe.Dro.DroCoordinates.DRO_MACHINE));
        }

        [Fact]
        public void LoadAndRunCommandWriteTheControlsFiles()
        {
            CNCPipe.Job job = m_control.Connect().job;
            string folder = Directory.CreateTempSubdirectory("mivolor-job-").FullName;
            string before = Directory.GetCurrentDirectory();
            try
            {
                // Reads a file the pipe wrote, using the same .\\ relative form, and trims any
                // line end.
                string file(string name) => File.ReadAllText(Path.Combine(folder, ".\\" + name)).Trim();
                // Load writes the job name into loadjob.txt in the given folder.
                Assert.Equal(RC.SUCCESS, job.Load("part.nc", folder));
                Assert.Equal("part.nc", file("loadjob.txt"));
                // RunCommand writes the command to run_command.txt and points loadjob.txt at it.
                // With false as the third argument, it writes loadcommand.txt instead.
                Assert.Equal(RC.SUCCESS, job.RunCommand("G0 X1", folder));
                Assert.Equal("G0 X1", file("run_command.txt"));
                Assert.Equal(".\\run_command.txt", file("loadjob.txt"));
                Assert.Equal(RC.SUCCESS, job.RunCommand("M30", folder, false));
                Assert.Equal("M30", file("loadcommand.txt"));
                // Creating clientlocked.txt in the folder is enough to make RunCommand return
                // ERROR_CLIENT_LOCKED.
                File.WriteAllText(Path.Combine(folder, ".\\clientlocked.txt"), "");
                Assert.Equal(RC.ERROR_CLIENT_LOCKED, job.RunCommand("G0 X2", folder));
                // A folder that does not exist gives ERROR_INVALID_ARGUMENT.
                Assert.Equal(RC.ERROR_INVALID_ARGUMENT, job.Load("part.nc", Path.Combine(folder, "missing")));
            }
            finally
            {
                // The working directory is restored before the delete, so that if the calls moved
                // into the folder, neither the delete nor later tests are affected.
                Directory.SetCurrentDirectory(before);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void JobExecutionRepeatPartCountAndSystemVariables()
        {
            CNCPipe.Job job = m_control.Connect().job;
            // Cancel and continue need only their SUCCESS lines. The repeat state has no line, so
            // the read returns the true just set.
            Assert.Equal(RC.SUCCESS, job.CancelExecution());
            Assert.Equal(RC.SUCCESS, job.ContinueExecution());
            Assert.Equal(RC.SUCCESS, job.SetJobRepeatState(true));
            Assert.Equal(RC.SUCCESS, job.GetJobRepeatState(out bool repeat));
            Assert.True(repeat);
            Assert.Equal(RC.SUCCESS, job.GetPartCount(out int parts));
            Assert.Equal(7, parts);
            // User variable 100 is answered 2.5. The string overload of GetSystemVariable at 300
            // is answered by the JOB_GetUserStrSysVar_300 line, giving hello.
            Assert.Equal(RC.SUCCESS, job.GetUserSystemVariable(100, out double number));
            Assert.Equal(2.5, number);
            Assert.Equal(RC.SUCCESS, job.GetSystemVariable(300, out string text));
            Assert.Equal("hello", text);
            Assert.Equal(RC.SUCCESS, job.SetSystemVariable(150, 3.0));
        }

        [Fact]
        public void MessagesAreReadAndAdded()
        {
            CNCPipe.MessageWindow window = m_control.Connect().message_window;
            // The messages in the answer are separated by backticks, so the underscores in
            // Spindle_at_speed are kept.
            Assert.Equal(RC.SUCCESS, window.GetMessages(out string[] messages));
            Assert.Equal(new[] { "Machine homed", "Spindle_at_speed" }, messages);
            // The state line for this request carries two numbers before the text, so the request
            // AddMessage builds must include those same numbers to get SUCCESS.
            Assert.Equal(RC.SUCCESS, window.AddMessage("Probe done"));
        }

        [Fact]
        public void MachineParameterIsReadAndSet()
        {
            CNCPipe.Parameter parameter = m_control.Connect().parameter;
            // Parameter 39 is answered 400.0, which is parsed as a double.
            Assert.Equal(RC.SUCCESS, parameter.GetMachineParameterValue(39, out double value));
            Assert.Equal(400.0, value);
            Assert.Equal(RC.SUCCESS, parameter.SetMachineParameter(39, 300));
        }

        [Fact]
        public void PlcIoStatesForceAndInversion()
        {
            CNCPipe.Plc plc = m_control.Connect().plc;
            // Requests carry the bit number and a type code. Input 5 is PLC_GetIoState_5_0,
            // answered SET, giving LOGICAL_1. Output 3 is _3_1, answered RESET, so the bool
            // overload returns false. Memory 7 is _7_2, answered SET, so it returns true.
            Assert.Equal(RC.SUCCESS, plc.GetInputState(5, out CNCPipe.Plc.IOState input));
            Assert.Equal(CNCPipe.Plc.IOState.IO_LOGICAL_1, input);
            Assert.False(plc.GetOutputState(3));
            Assert.True(plc.GetMemoryState(7));
            Assert.Equal(RC.SUCCESS, plc.SetIoForceState(10, CNCPipe.Plc.BitType.Output, CNCPipe.Plc.ForceState.ForcedOn));
            // The printed request is captured to check how the arguments are sent, and Console.Out
            // is restored in finally.
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Assert.Equal(RC.SUCCESS, plc.SetInputForceState(4, CNCPipe.Plc.ForceState.ForcedOff));
            }
            finally
            {
                Console.SetOut(console);
            }
            // Input 4 is sent as 3, one lower, followed by 2 for ForcedOff.
            Assert.Contains("PLC_SetInputForceState_3_2_", printed.ToString());
            Assert.Equal(RC.SUCCESS, plc.SetInputInversionState(4, CNCPipe.Plc.InversionState.Inverted));
        }

        [Fact]
        public void PlcDataWordsSkinEventsSystemVariableBitsAndLeds()
        {
            CNCPipe.Plc plc = m_control.Connect().plc;
            // Word 5 is requested as PLC_GetData_0_4 and float word 1 as PLC_GetData_2_0, so
            // indexes go out one lower with a type code in front of them.
            Assert.Equal(RC.SUCCESS, plc.GetWordValue(5, out int word));
            Assert.Equal(123, word);
            Assert.Equal(RC.SUCCESS, plc.GetFloatWordValue(1, out float floatWord));
            Assert.Equal(1.5f, floatWord);
            // Skin event 3 has no state line, so the read returns the 1 just set.
            Assert.Equal(RC.SUCCESS, plc.SetSkinEventState(3, 1));
            Assert.Equal(RC.SUCCESS, plc.GetSkinEventState(3, out int skinEvent));
            Assert.Equal(1, skinEvent);
            // The casts pick bits 7 and 2 by number, and their answers 1 and 0 become LOGICAL_1
            // and LOGICAL_0.
            Assert.Equal(RC.SUCCESS, plc.GetPcSystemVariableBit((PcToMpuSysVarBit)7, out CNCPipe.Plc.IOState pcBit));
            Assert.Equal(CNCPipe.Plc.IOState.IO_LOGICAL_1, pcBit);
            Assert.Equal(RC.SUCCESS, plc.GetPlcSystemVariableBit((MpuToPcSysVarBit)2, out CNCPipe.Plc.IOState plcBit));
            Assert.Equal(CNCPipe.Plc.IOState.IO_LOGICAL_0, plcBit);
            // The LED answer is the bare 5 with no SUCCESS prefix, and it comes back as an
            // unsigned long.
            Assert.Equal(5UL, plc.GetVcpLedStates());
        }

        [Fact]
        public void PlcSkinningDataWordsAreSentAndKept()
        {
            CNCPipe pipe = m_control.Connect();
            // Words set with and without sending are all read back. The last call checks that the
            // pipe still answers ordinary requests after the skinning packets.
            Assert.Equal(RC.SUCCESS, pipe.plc.SetSkinningDataWord(2, 10));
            Assert.Equal(RC.SUCCESS, pipe.plc.SetSkinningDataFloatWord(1, 2.5f, false));
            Assert.Equal(RC.SUCCESS, pipe.plc.SetSkinningDataDoubleFloatWord(11, -4.25));
            Assert.Equal(RC.SUCCESS, pipe.plc.GetSkinningDataWord(2, out int word));
            Assert.Equal(10, word);
            Assert.Equal(RC.SUCCESS, pipe.plc.GetSkinningDataFloatWord(1, out float floatWord));
            Assert.Equal(2.5f, floatWord);
            Assert.Equal(RC.SUCCESS, pipe.plc.GetSkinningDataDoubleFloatWord(11, out double doubleWord));
            Assert.Equal(-4.25, doubleWord);
            Assert.Equal(RC.SUCCESS, pipe.tool.GetToolNumber(out int tool));
            Assert.Equal(3, tool);
        }

        [Fact]
        public void ViewportSizeIsRead()
        {
            // VIEWPORT_DRO is sent as DRO and answered 640_240, which is split into width and
            // height.
            Assert.Equal(RC.SUCCESS, m_control.Connect().screen.GetViewportInfo(CNCPipe.Screen.Viewport.VIEWPORT_DRO, out int width, out int height));
            Assert.Equal((640, 240), (width, height));
        }

        [Fact]
        public void ControlStateIsRead()
        {
            CNCPipe.State state = m_control.Connect().state;
            // Most answers here are values separated by underscores. For example, 20_1000_1 fills
            // line, program and stack in that order, and G0_G17_G40_G20 becomes four codes.
            Assert.Equal(RC.SUCCESS, state.GetScreenSize(out int width, out int height));
            Assert.Equal((1920, 1080), (width, height));
            Assert.Equal(RC.SUCCESS, state.GetCurrentLineInfo(out int line, out int program, out int stack));
            Assert.Equal((20, 1000, 1), (line, program, stack));
            Assert.Equal(RC.SUCCESS, state.GetActiveGCodes(out string[] gCodes));
            Assert.Equal(new[] { "G0", "G17", "G40", "G20" }, gCodes);
            // The display lines keep their spaces, because only underscores separate them.
            Assert.Equal(RC.SUCCESS, state.GetGCodeDisplay(out string[] display));
            Assert.Equal(new[] { "N10 G0 X1", "N20 M30" }, display);
            Assert.Equal(RC.SUCCESS, state.GetFeedrate(out double feed));
            Assert.Equal(100.5, feed);
            Assert.Equal(RC.SUCCESS, state.GetSpindleSpeed(out double speed));
            Assert.Equal(1000, speed);
            // Text answers map to enum members with different spellings: METRIC becomes
            // METRIC_UNITS and CCW becomes CCW_ARC. The homing answer 2 maps to REFMARKHS.
            Assert.Equal(RC.SUCCESS, state.GetUnitsOfMeasureDro(out CNCPipe.State.UnitsOfMeasure units));
            Assert.Equal(CNCPipe.State.UnitsOfMeasure.METRIC_UNITS, units);
            Assert.Equal(RC.SUCCESS, state.GetMoveMode(out CNCPipe.State.MoveMode move));
            Assert.Equal(CNCPipe.State.MoveMode.CCW_ARC, move);
            Assert.Equal(RC.SUCCESS, state.GetMachineHomeAtPowerUp(out CNCPipe.State.HomingType homing));
            Assert.Equal(CNCPipe.State.HomingType.REFMARKHS, homing);
            // Each character of the answer 10 becomes one flag, in order.
            Assert.Equal(RC.SUCCESS, state.GetUsbOnlineBits(out bool[] online));
            Assert.Equal(new[] { true, false }, online);
            // The console type has no state line, so the read returns the VIRTUAL just set.
            Assert.Equal(RC.SUCCESS, state.SetConsoleType(CNCPipe.State.ConsoleTypes.VIRTUAL));
            Assert.Equal(RC.SUCCESS, state.GetConsoleType(out CNCPipe.State.ConsoleTypes console));
            Assert.Equal(CNCPipe.State.ConsoleTypes.VIRTUAL, console);
        }

        [Fact]
        public void SystemInformationLicenceImportAndExit()
        {
            CNCPipe.Sys system = m_control.Connect().system;
            // MILL_PRO maps to PRO_MILL, and DEMO maps to EMULATOR.
            Assert.Equal(RC.SUCCESS, system.GetUnlockVersion(out CNCPipe.Sys.UnlockVersions unlocks));
            Assert.Equal(CNCPipe.Sys.UnlockVersions.PRO_MILL, unlocks);
            Assert.Equal(RC.SUCCESS, system.GetMachineType(out CNCPipe.Sys.MachineTypes machine));
            Assert.Equal(CNCPipe.Sys.MachineTypes.EMULATOR, machine);
            Assert.Equal(RC.SUCCESS, system.GetSerialNumber(out string serial));
            Assert.Equal("A10042", serial);
            Assert.Equal(RC.SUCCESS, system.GetPLCEXP1616NumberofDevices(out int devices));
            Assert.Equal(2, devices);
            // The answer ERROR_LICENSE_MISMATCHED_SN maps to the longer SERIAL_NUMBER code, as in
            // BranchTests.
            Assert.Equal(RC.ERROR_LICENSE_MISMATCHED_SERIAL_NUMBER, system.ImportLicense("c:/cncm/new.lic"));
            Assert.Equal(RC.ERROR_LICENSE_GENERAL_FAILURE, system.ImportLicense(""));
            Assert.Equal(RC.SUCCESS, system.ExitSoftware());
        }

        [Fact]
        public void ToolDataIsReadAndWritten()
        {
            CNCPipe.Tool tool = m_control.Connect().tool;
            Assert.Equal(RC.SUCCESS, tool.GetToolNumber(out int number));
            // GetToolInfo returns a value with no code and is assembled from several requests. The
            // diameter offset is fetched by D number 13, not by tool 3, which is why it reads 0.25
            // from TOOL_GetDiameterOffsetAmount_13.
            CNCPipe.Tool.Info info = tool.GetToolInfo(number);
            Assert.Equal((4, 3, -1.25, 13, 0.25), (info.bin, info.h_number, info.height_offset, info.d_number, info.diameter_offset));
            Assert.Equal((CNCPipe.Tool.Coolant.FLOOD, CNCPipe.Tool.SpindleDirection.CCW, 12000), (info.coolant, info.spindle_direction, info.spindle_speed));
            // The description answer contains &#10;, which is turned into a newline.
            Assert.Equal("1/4 END MILL\ncarbide", info.description);
            // The info read above is written back unchanged. The wear adjustment has no state
            // line, so it reads back the 0.01 just set.
            Assert.Equal(RC.SUCCESS, tool.SetToolInfo(3, info));
            Assert.Equal(RC.SUCCESS, tool.SetWearAdjustment(3, CNCPipe.Tool.ToolWearAdjustmentType.TOOL_WEAR_ADJUSTMENT_X, 0.01));
            Assert.Equal(RC.SUCCESS, tool.GetWearAdjustment(3, CNCPipe.Tool.ToolWearAdjustmentType.TOOL_WEAR_ADJUSTMENT_X, out double wear));
            Assert.Equal(0.01, wear);
        }

        [Fact]
        public void WorkCoordinateSystemsAreReadAndSet()
        {
            CNCPipe.Wcs wcs = m_control.Connect().wcs;
            // WcsGetActive answers 2, read as WCS_2. GetWorkpieceOrigin(2, 1) matches
            // WcsGetOrigin_2_1 and reads 5.5. The reference pair sets a value and reads it back,
            // since it has no state line.
            Assert.Equal(RC.SUCCESS, wcs.GetActiveWcs(out CNCPipe.Wcs.WCS active));
            Assert.Equal(CNCPipe.Wcs.WCS.WCS_2, active);
            Assert.Equal(RC.SUCCESS, wcs.GetWorkpieceOrigin(2, 1, out double origin));
            Assert.Equal(5.5, origin);
            Assert.Equal(RC.SUCCESS, wcs.SetWorkpieceReference(1, 2, -0.75));
            Assert.Equal(RC.SUCCESS, wcs.GetWorkpieceReference(1, 2, out double reference));
            Assert.Equal(-0.75, reference);
            Assert.Equal(RC.SUCCESS, wcs.SelectNextWcs());
            Assert.Equal(RC.SUCCESS, wcs.SetWorkpieceOrigin(2, 3));
        }
    }
}
