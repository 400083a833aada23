/*
 * Writes a state file of request and answer lines into a new temporary folder and runs a
 * ControlServer on it, so CNCPipe can be checked against known answers. One instance serves every
 * class in the Control collection. Connect gives each test a newly constructed pipe. Stop and
 * Start let a test remove the server and bring a new one up on the same file. Dispose stops the
 * server and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using Control;
using Xunit;

// The control's pipe names are fixed, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MivoLor.Tests
{
    // Runs the control stand-in on the tests' own state in a temporary folder.
    public sealed class ControlFixture : IDisposable
    {
        /// <summary>
        /// Answer i becomes the reply to machine parameter 900 + i. BranchTests expects the mapped
        /// codes in this same order, so any reordering or insertion here has to be matched there.
        /// </summary>
        public static readonly string[] MappedAnswers =
        {
            "ERROR_INVALID_ARGUMENT", "ERROR_INVALID_AXIS", "ERROR_JOB_IN_PROGRESS", "ERROR_SEND_COMMAND", "ERROR_SEND_PID_SETUPS",
            "ERROR_SEND_SETUPS", "ERROR_OUT_OF_RANGE", "ERROR_VALIDATION", "ERROR_INVALID_REQUEST", "ERROR_LICENSE_GENERAL_FAILURE",
            "ERROR_LICENSE_MISMATCHED_VERSIONS", "ERROR_LICENSE_MISMATCHED_SN", "ERROR_LICENSE_LOCKED", "PIPEISBROKEN", "BUSY"
        };

        /// <summary>
        /// Each line holds a request, a tab and the answer. Most answers are SUCCESS, an underscore
        /// and the value, while the watch-list and LED answers carry only the bare value.
        /// </summary>
        private static readonly string[] State =
        {
            "AXS_GET_0_LABEL\tSUCCESS_X", "AXS_GET_0_ACCEL-TIME\tSUCCESS_0.15", "AXS_GET_1_ACCEL-TIME\tSUCCESS_fast",
            "AXS_GET_0_REVERSAL\tSUCCESS_1", "AXS_GET_0_POWER\tSUCCESS_0",
            "CSR_GetAngle_0\tSUCCESS_30.0000", "CSR_DisableCSR\tSUCCESS",
            "DRO_Local\tSUCCESS_X_1.2500_12_Y_-3.0000_8_A_45.000D_0",
            "JOB_CancelExecution\tSUCCESS", "JOB_ContinueExecution\tSUCCESS", "JOB_GetPartCount\tSUCCESS_7",
            "JOB_GetUserSysVar_100\tSUCCESS_2.5", "JOB_GetUserStrSysVar_300\tSUCCESS_hello",
            "MSGW_GetMessages\tSUCCESS`Machine homed`Spindle_at_speed", "MSGW_AddMessage 8388608 65535 Probe done\tSUCCESS",
            "STATE_GetMachineParameterValue_39\tSUCCESS_400.0", "STATE_GetMachineParameterValue_40\tSUCCESS_abc",
            "PLC_GetIoState_5_0\tSUCCESS_SET", "PLC_GetIoState_3_1\tSUCCESS_RESET", "PLC_GetIoState_7_2\tSUCCESS_SET",
            "PLC_GetData_0_4\tSUCCESS_123", "PLC_GetData_2_0\tSUCCESS_1.5", "PLC_GetPcSystemVariableBit_7\tSUCCESS_1",
            "PLC_GetPlcSystemVariableBit_2\tSUCCESS_0", "PLC_GetVcpLedStates\t5",
            "PLC_SetWatchList_I5O3M10\t101", "PLC_GetWatchList\t010", "PLC_SetUsbWatchList_U1U2\t10", "PLC_GetUsbWatchList\t01",
            "SVP_ScreenGetViewportInfo_DRO\tSUCCESS_640_240",
            "STATE_GetScreenSize\tSUCCESS_1920_1080", "STATE_GetCurrentLineInfo\tSUCCESS_20_1000_1",
            "STATE_GetActiveGCodes\tSUCCESS_G0_G17_G40_G20", "STATE_GetGCodeDisplay\tSUCCESS_N10 G0 X1_N20 M30",
            "STATE_GetFeedrate\tSUCCESS_100.5", "STATE_GetSpindleSpeed\tSUCCESS_1000", "STATE_GetUnitsOfMeasureDro\tSUCCESS_METRIC",
            "STATE_GetMoveMode\tSUCCESS_CCW", "STATE_GetMachineHomeAtPowerUp\tSUCCESS_2", "STATE_GetUsbOnlineBits\tSUCCESS_10",
            "SYS_GET_GetUnlockVersion\tSUCCESS_MILL_PRO", "SYS_GET_GetMachineType\tSUCCESS_DEMO", "SYS_GET_GetSerialNumber\tSUCCESS_A10042",
            "SYS_GET_PLCEXP1616NumberofDevices\tSUCCESS_2", "SYS_GET_ExitSoftware\tSUCCESS",
            "SYS_SET_ImportLicense_c:/cncm/new.lic\tERROR_LICENSE_MISMATCHED_SN",
            "TOOL_GetToolNumber\tSUCCESS_3", "TOOL_GetToolBin_3\tSUCCESS_4", "TOOL_GetToolHNumber_3\tSUCCESS_3",
            "TOOL_GetHeightOffsetAmount_3\tSUCCESS_-1.25", "TOOL_GetToolDNumber_3\tSUCCESS_13", "TOOL_GetDiameterOffsetAmount_13\tSUCCESS_0.25",
            "TOOL_GetCoolant_3\tSUCCESS_FLOOD", "TOOL_GetSpindleDirection_3\tSUCCESS_CCW", "TOOL_GetSpindleSpeed_3\tSUCCESS_12000",
            "TOOL_GetToolDescription_3\tSUCCESS_1/4 END MILL&#10;carbide",
            "TOOL_GetToolLibrary\tSUCCESS_4\\a:1_1_1_-1.25_1_0.25_7_3_12000_END MILL\\a:2_2_2_-2_2_0.5_8_4_500_TAP" +
                "\\a:3_3_3_0_3_0_9_5_0_PROBE\\a:4_4_4_0_4_0_0_0_0_NONE",
            "WCS_WcsGetActive\tSUCCESS_2", "WCS_WcsGetOrigin_2_1\tSUCCESS_5.5", "WCS_WcsSelectNext\tSUCCESS",
        };

        public string Folder { get; }
        /// <summary>
        /// Replaced by each Start; Stop only disposes it.
        /// </summary>
        private ControlServer m_server;

        public ControlFixture()
        {
            Folder = Directory.CreateTempSubdirectory("mivolor-tests-").FullName;
            string statePath = Path.Combine(Folder, "state.txt");
            // Appends the mapped answers after the fixed lines. For example, index 0 becomes
            // STATE_GetMachineParameterValue_900, a tab and ERROR_INVALID_ARGUMENT.
            File.WriteAllLines(statePath, State.Concat(MappedAnswers.Select((answer, i) => "STATE_GetMachineParameterValue_" + (900 + i) + "\t" + answer)));
            Start();
        }

        public void Start()
        {
            // A new server is built each time because Stop disposes the old one, and each new
            // server reads the same state file.
            m_server = new ControlServer(Path.Combine(Folder, "state.txt"));
            m_server.Start();
        }

        public void Stop()
        {
            m_server.Dispose();
        }

        public CNCPipe Connect()
        {
            CNCPipe pipe = new CNCPipe();
            // Makes up to eleven attempts in all, replacing any pipe that failed to construct,
            // before the assertion fails the test.
            for (int i = 0; i < 10 && !pipe.IsConstructed(); i++) { pipe = new CNCPipe(); }
            Assert.True(pipe.IsConstructed());
            return pipe;
        }

        public void Dispose()
        {
            // The server, which was given the state file inside the folder, is disposed first; the
            // folder is then deleted recursively.
            m_server.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Binds the name Control to ControlFixture, so xUnit builds one fixture for all classes marked
    /// with that collection and disposes it after their last test.
    /// </summary>
    [CollectionDefinition("Control")]
    public class ControlCollection : ICollectionFixture<ControlFixture> { }
}
