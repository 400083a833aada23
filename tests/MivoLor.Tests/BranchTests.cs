/*
 * Each test connects through the shared ControlFixture and feeds CNCPipe one of three kinds of
 * input: an answer from the fixture's state file that cannot be parsed or that names an error, an
 * argument outside the accepted range, or a server that has been stopped. It then checks both the
 * return code and the marker left in the out parameter, such as -999.9, -1.0, null, NaN, -999,
 * false, 0 or an UNKNOWN member. Some tests change process-wide settings (the console writer, the
 * current culture, the running server) and restore them in finally, so later tests in the
 * collection still see the original ones.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;
using IOState = MivoLor.CNCPipe.Plc.IOState;
using RC = MivoLor.CNCPipe.ReturnCode;

namespace MivoLor.Tests
{
    // The rules and error paths that CNCPipe's jobs rest on.
    [Collection("Control")]
    public class BranchTests
    {
        /// <summary>
        /// One fixture instance is shared by every class in the Control collection, so these tests
        /// use the same server and state file as JobTests.
        /// </summary>
        private readonly ControlFixture m_control;

        public BranchTests(ControlFixture control)
        {
            m_control = control;
        }

        [Fact]
        public void AnswersThatDoNotParseGiveConversionErrorAndTheMarkerValue()
        {
            CNCPipe pipe = m_control.Connect();
            // AXIS_2 goes out as axis 1 and is answered SUCCESS_fast, which does not parse as a
            // number, so the call returns ERROR_CONVERSION and leaves -999.9.
            Assert.Equal(RC.ERROR_CONVERSION, pipe.axis.GetAccelTime(CNCPipe.Axes.AXIS_2, out double accel));
            Assert.Equal(-999.9, accel);
            // Parameter 40 is answered SUCCESS_abc, which gives the same failure through a
            // different request family.
            Assert.Equal(RC.ERROR_CONVERSION, pipe.parameter.GetMachineParameterValue(40, out double value));
            Assert.Equal(-999.9, value);
        }

        [Fact]
        public void ErrorAnswersAreMappedToTheirCodesWithTheMarkerValue()
        {
            // Kept in the same order as ControlFixture.MappedAnswers, because parameter 900 + i is
            // answered with answer i. For example, i = 11 sends ERROR_LICENSE_MISMATCHED_SN and
            // expects ERROR_LICENSE_MISMATCHED_SERIAL_NUMBER, and the last entry, BUSY, expects
            // STATUS_UNKNOWN. The loop runs over MappedAnswers' length, so both arrays need
            // fifteen entries.
            RC[] expected =
            {
                RC.ERROR_INVALID_ARGUMENT, RC.ERROR_INVALID_AXIS, RC.ERROR_JOB_IN_PROGRESS, RC.ERROR_SEND_COMMAND, RC.ERROR_SEND_PID_SETUPS,
                RC.ERROR_SEND_SETUPS, RC.ERROR_OUT_OF_RANGE, RC.ERROR_VALIDATION, RC.ERROR_INVALID_REQUEST, RC.ERROR_LICENSE_GENERAL_FAILURE,
                RC.ERROR_LICENSE_MISMATCHED_VERSIONS, RC.ERROR_LICENSE_MISMATCHED_SERIAL_NUMBER, RC.ERROR_LICENSE_LOCKED, RC.ERROR_PIPE_IS_BROKEN, RC.STATUS_UNKNOWN
            };
            CNCPipe.Parameter parameter = m_control.Connect().parameter;
            for (int i = 0; i < ControlFixture.MappedAnswers.Length; i++)
            {
                Assert.Equal(expected[i], parameter.GetMachineParameterValue(900 + i, out double value));
                Assert.Equal(-999.9, value);
            }
            // Parameter 41 has no line in the state file, and the call is expected to come back
            // with ERROR_INVALID_REQUEST.
            Assert.Equal(RC.ERROR_INVALID_REQUEST, parameter.GetMachineParameterValue(41, out _));
        }

        [Fact]
        public void SystemVariableRangesAreCheckedBeforeSending()
        {
            CNCPipe.Job job = m_control.Connect().job;
            // User number variables 100 and 150 are accepted in JobTests, but 160 is refused with
            // -1.0. User string variable 400 is refused and leaves null.
            Assert.Equal(RC.ERROR_OUT_OF_RANGE, job.GetUserSystemVariable(160, out double number));
            Assert.Equal(-1.0, number);
            Assert.Equal(RC.ERROR_OUT_OF_RANGE, job.GetUserStringSystemVariable(400, out string text));
            Assert.Null(text);
            // GetSystemVariable refuses 32000 for a number and 299 for a string, while JobTests
            // reads string 300. The set overloads refuse 0 for a number and 100 for a string.
            Assert.Equal(RC.ERROR_OUT_OF_RANGE, job.GetSystemVariable(32000, out number));
            Assert.Equal(RC.ERROR_OUT_OF_RANGE, job.GetSystemVariable(299, out text));
            Assert.Equal(RC.ERROR_OUT_OF_RANGE, job.SetSystemVariable(0, 1.0));
            Assert.Equal(RC.ERROR_OUT_OF_RANGE, job.SetSystemVariable(100, "text"));
        }

        [Fact]
        public void PlcArgumentsAreCheckedBeforeSending()
        {
            CNCPipe.Plc plc = m_control.Connect().plc;
            // Skinning word 13, float word 12 and double float word 0 are refused. Words 2 to 12,
            // float word 1 and double float word 11 are accepted elsewhere. A refused float read
            // leaves NaN.
            Assert.Equal(RC.ERROR_INVALID_SKINNING_DATA_WORD_INDEX, plc.SetSkinningDataWord(13, 1));
            Assert.Equal(RC.ERROR_INVALID_SKINNING_DATA_WORD_INDEX, plc.GetSkinningDataFloatWord(12, out float floatWord));
            Assert.True(float.IsNaN(floatWord));
            Assert.Equal(RC.ERROR_INVALID_SKINNING_DATA_WORD_INDEX, plc.SetSkinningDataDoubleFloatWord(0, 1.0));
            // SetIoForceState refuses the Input bit type outright and Memory bit 81 by its number,
            // while JobTests forces Output 10. SetInputForceState refuses input 0 but accepts
            // input 4.
            Assert.Equal(RC.ERROR_INVALID_PLC_BIT_TYPE, plc.SetIoForceState(5, CNCPipe.Plc.BitType.Input, CNCPipe.Plc.ForceState.ForcedOn));
            Assert.Equal(RC.ERROR_INVALID_PLC_BIT_NUMBER, plc.SetIoForceState(81, CNCPipe.Plc.BitType.Memory, CNCPipe.Plc.ForceState.ForcedOn));
            Assert.Equal(RC.ERROR_INVALID_PLC_BIT_NUMBER, plc.SetInputForceState(0, CNCPipe.Plc.ForceState.ForcedOn));
            // An out-of-range bit read sets IO_INDEX_OUT_OF_RANGE instead of a logical state.
            Assert.Equal(RC.ERROR_INVALID_PLC_BIT_NUMBER, plc.GetInputState(1313, out IOState state));
            Assert.Equal(IOState.IO_INDEX_OUT_OF_RANGE, state);
            Assert.Equal(RC.ERROR_INVALID_PLC_BIT_NUMBER, plc.GetMemoryState(1025, out state));
            // Word 89 and double float word 0 are refused with the general ERROR_OUT_OF_RANGE, not
            // with the PLC bit codes.
            Assert.Equal(RC.ERROR_OUT_OF_RANGE, plc.GetWordValue(89, out _));
            Assert.Equal(RC.ERROR_OUT_OF_RANGE, plc.GetDoubleFloatWordValue(0, out _));
        }

        [Fact]
        public void AxisAndWcsRangesAreCheckedBeforeSending()
        {
            CNCPipe.Wcs wcs = m_control.Connect().wcs;
            // SetWorkpieceOrigin(9), or 0 as the second argument of SetWorkpieceLocation, gives
            // ERROR_INVALID_AXIS. A 19 as the first argument of SetWorkpieceOrigin, or 0 as the
            // first argument of SetWorkpieceLocation, gives ERROR_INVALID_ARGUMENT.
            Assert.Equal(RC.ERROR_INVALID_AXIS, wcs.SetWorkpieceOrigin(9));
            Assert.Equal(RC.ERROR_INVALID_AXIS, wcs.SetWorkpieceLocation(1, 0, 2.0));
            Assert.Equal(RC.ERROR_INVALID_ARGUMENT, wcs.SetWorkpieceOrigin(19, 1));
            Assert.Equal(RC.ERROR_INVALID_ARGUMENT, wcs.SetWorkpieceLocation(0, 1, 2.0));
        }

        [Fact]
        public void ABrokenPipeGivesPipeIsBroken()
        {
            // The pipe is connected before the server is disposed, so every call below meets a
            // pipe whose other end is gone.
            CNCPipe pipe = m_control.Connect();
            m_control.Stop();
            try
            {
                // Each failed read leaves its own marker: -999 for the tool number, false for
                // flags, 0 for the device count and UNKNOWN for the homing type.
                Assert.Equal(RC.ERROR_PIPE_IS_BROKEN, pipe.tool.GetToolNumber(out int tool));
                Assert.Equal(-999, tool);
                Assert.Equal(RC.ERROR_PIPE_IS_BROKEN, pipe.job.GetPartCount(out int parts));
                Assert.Equal(RC.ERROR_PIPE_IS_BROKEN, pipe.axis.GetAxisReversal(CNCPipe.Axes.AXIS_1, out bool reversed));
                Assert.False(reversed);
                Assert.Equal(RC.ERROR_PIPE_IS_BROKEN, pipe.system.IsENCEXP12Connected(out bool connected));
                Assert.False(connected);
                Assert.Equal(RC.ERROR_PIPE_IS_BROKEN, pipe.system.GetPLCEXP1616NumberofDevices(out int devices));
                Assert.Equal(0, devices);
                Assert.Equal(RC.ERROR_PIPE_IS_BROKEN, pipe.state.GetMachineHomeAtPowerUp(out CNCPipe.State.HomingType homing));
                Assert.Equal(CNCPipe.State.HomingType.UNKNOWN, homing);
                // A skinning write reports the failure as ERROR_PLC_SEND_SKINNING_DATA rather than
                // the pipe code.
                Assert.Equal(RC.ERROR_PLC_SEND_SKINNING_DATA, pipe.plc.SetSkinningDataWord(1, 5));
            }
            finally
            {
                // Brings up a new server on the same state file. Without it, every later test in
                // the collection would fail in Connect.
                m_control.Start();
            }
        }

        [Fact]
        public void NumbersAreSentAndReadWithAPointUnderAnyLocale()
        {
            CNCPipe pipe = m_control.Connect();
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes 0.25 as 0,25, so any number formatted or parsed with the current
            // culture would break the requests or the parsing of the answers.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // No state line answers axis 3's accel time, so the 0.25 read back is the value
                // just set.
                Assert.Equal(RC.SUCCESS, pipe.axis.SetAccelTime(CNCPipe.Axes.AXIS_3, 0.25));
                Assert.Equal(RC.SUCCESS, pipe.axis.GetAccelTime(CNCPipe.Axes.AXIS_3, out double accel));
                Assert.Equal(0.25, accel);
                Assert.Equal(RC.SUCCESS, pipe.plc.GetFloatWordValue(1, out float word));
                Assert.Equal(1.5f, word);
                Assert.Equal(RC.SUCCESS, pipe.tool.GetToolLibrary(out List<CNCPipe.Tool.Info> library));
                Assert.Equal(-1.25, library[0].height_offset);
            }
            finally
            {
                // CurrentCulture belongs to the running thread, and restoring it keeps later tests
                // on that thread from seeing German number formatting.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ToolLibraryIsParsedToolByTool()
        {
            Assert.Equal(RC.SUCCESS, m_control.Connect().tool.GetToolLibrary(out List<CNCPipe.Tool.Info> library));
            Assert.Equal(new[] { 1, 2, 3, 4 }, library.Select(tool => tool.number));
            // Each record of the TOOL_GetToolLibrary answer is split on underscores into number,
            // bin, H number, height offset, D number, diameter offset, coolant code, direction
            // code, speed and description. The first record, 1_1_1_-1.25_1_0.25_7_3_12000_END
            // MILL, gives this tuple.
            Assert.Equal((1, 1, -1.25, 1, 0.25, 12000, "END MILL"), (library[0].bin, library[0].h_number, library[0].height_offset,
                library[0].d_number, library[0].diameter_offset, library[0].spindle_speed, library[0].description));
            // Coolant codes 7, 8, 9 and 0 in the four records are expected as MIST, FLOOD, OFF and
            // UNKNOWN. Direction codes 3, 4, 5 and 0 are expected as CW, CCW, OFF and UNKNOWN.
            Assert.Equal(new[] { CNCPipe.Tool.Coolant.MIST, CNCPipe.Tool.Coolant.FLOOD, CNCPipe.Tool.Coolant.OFF, CNCPipe.Tool.Coolant.UNKNOWN },
                library.Select(tool => tool.coolant));
            Assert.Equal(new[] { CNCPipe.Tool.SpindleDirection.CW, CNCPipe.Tool.SpindleDirection.CCW, CNCPipe.Tool.SpindleDirection.OFF, CNCPipe.Tool.SpindleDirection.UNKNOWN },
                library.Select(tool => tool.spindle_direction));
        }

        /// <summary>
        /// Starts every entry at IO_STATE_UNKNOWN, so any entry the pipe does not fill can be seen
        /// as unset.
        /// </summary>
        private static List<CNCPipe.Plc.IOMBit> Bits(params (CNCPipe.Plc.BitType type, int number)[] bits)
        {
            return bits.Select(bit => new CNCPipe.Plc.IOMBit { type = bit.type, number = bit.number, state = IOState.IO_STATE_UNKNOWN }).ToList();
        }

        [Fact]
        public void WatchListsTakeTheStatesInTheirOrder()
        {
            CNCPipe.Plc plc = m_control.Connect().plc;
            List<CNCPipe.Plc.IOMBit> none = Bits();
            // An empty list is refused by both the set and the get call.
            Assert.False(plc.SetWatchList(ref none));
            Assert.False(plc.GetWatchList(ref none));

            List<CNCPipe.Plc.IOMBit> bits = Bits((CNCPipe.Plc.BitType.Input, 5), (CNCPipe.Plc.BitType.Output, 3), (CNCPipe.Plc.BitType.Memory, 10));
            // The request lists the bits as I5O3M10, and the answer 101 is assigned one character
            // per entry in list order.
            Assert.True(plc.SetWatchList(ref bits));
            Assert.Equal(new[] { IOState.IO_LOGICAL_1, IOState.IO_LOGICAL_0, IOState.IO_LOGICAL_1 }, bits.Select(bit => bit.state));
            // GetWatchList's answer 010 fills the same list in the same order.
            Assert.True(plc.GetWatchList(ref bits));
            Assert.Equal(new[] { IOState.IO_LOGICAL_0, IOState.IO_LOGICAL_1, IOState.IO_LOGICAL_0 }, bits.Select(bit => bit.state));

            List<CNCPipe.Plc.IOMBit> unanswered = Bits((CNCPipe.Plc.BitType.Input, 6));
            // Input 6 has no state line, so the call fails and leaves the entry unknown.
            Assert.False(plc.SetWatchList(ref unanswered));
            Assert.Equal(IOState.IO_STATE_UNKNOWN, unanswered[0].state);

            List<CNCPipe.Plc.IOMBit> usb = Bits((CNCPipe.Plc.BitType.UsbInput, 1), (CNCPipe.Plc.BitType.Input, 5), (CNCPipe.Plc.BitType.UsbInput, 2));
            // Only UsbInput entries go into the request, as U1U2. The plain Input entry is skipped
            // and stays unknown, while the two answer characters fill the first and third entries.
            Assert.True(plc.SetUsbWatchList(ref usb));
            Assert.Equal(new[] { IOState.IO_LOGICAL_1, IOState.IO_STATE_UNKNOWN, IOState.IO_LOGICAL_0 }, usb.Select(bit => bit.state));
            Assert.True(plc.GetUsbWatchList(ref usb));
            Assert.Equal(new[] { IOState.IO_LOGICAL_0, IOState.IO_STATE_UNKNOWN, IOState.IO_LOGICAL_1 }, usb.Select(bit => bit.state));
        }

        [Fact]
        public void SkinningPacketCarriesTheWordsAndIsSentOnlyWhenDue()
        {
            CNCPipe.Plc plc = m_control.Connect().plc;
            // Each skinning packet is printed to the console. Console.Out is process-wide, so it
            // is redirected into a buffer and put back in finally.
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                // Word 3 with the default flag sends a packet. Word 4 with false sends none. Word
                // 12 with false still sends a packet, and that packet carries words 3, 4 and 12.
                Assert.Equal(RC.SUCCESS, plc.SetSkinningDataWord(3, 7));
                Assert.Equal(RC.SUCCESS, plc.SetSkinningDataWord(4, 10, false));
                Assert.Equal(RC.SUCCESS, plc.SetSkinningDataWord(12, -1, false));
            }
            finally
            {
                Console.SetOut(console);
            }
            // The output is split on newline only; a trailing carriage return is harmless because
            // the checks use Contains.
            string[] packets = printed.ToString().Split('\n').Where(line => line.Contains("skinning data packet")).ToArray();
            Assert.Equal(2, packets.Length);
            Assert.Contains("W1..W12 = 0 0 7 0 0 0 0 0 0 0 0 0 -> SUCCESS", packets[0]);
            Assert.Contains("W1..W12 = 0 0 7 10 0 0 0 0 0 0 0 -1 -> SUCCESS", packets[1]);
        }
    }
}
