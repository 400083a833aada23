/*
 * Exposes a line-based text protocol, spoken over a named pipe, as typed C# calls. The calls are
 * grouped into nested classes for axes, rotation angle, readouts, jobs, the message window,
 * parameters, PLC bits and skinning data, screen, state, system, tools and work coordinates. The
 * constructor connects to the first pipe that answers, builds the reader, writer and mutex, then
 * creates one instance of each group, each holding a back reference to this object. A typical call
 * builds an underscore-separated command and passes it to SendAndReceive, which appends a save
 * flag, or to SendAndReceiveRaw; FromString then turns the single reply line into a ReturnCode
 * plus the token after its first underscore. Every pipe exchange is serialized by one mutex, and
 * getters that fail hand back sentinel values alongside the code. Job methods also write small
 * text files in a working directory they switch to, and Plc writes a binary packet held in static
 * fields straight to the pipe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Pipes;
using System.IO;
using System.Globalization;
using System.Net;

namespace MivoLor
{
    // Interface defining Pipe functions
    public class CNCPipe
    {
        /// <summary>
        /// The numeric value, not the name, goes on the wire: Axis methods format (int)axis as
        /// decimal, so AXIS_1 produces "AXS_GET_0_..." and AXIS_8 produces "AXS_GET_7_...".
        /// </summary>
        public enum Axes
        {
            AXIS_1 = 0,
            AXIS_2 = 1,
            AXIS_3 = 2,
            AXIS_4 = 3,
            AXIS_5 = 4,
            AXIS_6 = 5,
            AXIS_7 = 6,
            AXIS_8 = 7
        }

        /// <summary>
        /// Result of every group method. FromString produces SUCCESS, STATUS_UNKNOWN,
        /// ERROR_UNKNOWN, ERROR_PIPE_IS_BROKEN and the members whose names match the reply text.
        /// Members such as ERROR_CONVERSION, ERROR_CLIENT_LOCKED, ERROR_INVALID_PLC_BIT_NUMBER,
        /// ERROR_INVALID_PLC_BIT_TYPE and ERROR_INVALID_SKINNING_DATA_WORD_INDEX are set by checks
        /// in this client, before or after a request. ERROR_OUT_OF_RANGE and ERROR_INVALID_ARGUMENT
        /// come from both sources.
        /// </summary>
        public enum ReturnCode
        {
            ERROR_CLIENT_LOCKED,                        // VCP is dumb/slow, retry request
            ERROR_INVALID_ARGUMENT,                     // parameter request invalid
            ERROR_INVALID_AXIS,                         // parameter request invalid
            ERROR_INVALID_PLC_BIT_NUMBER,               // PLC IO index is out of range
            ERROR_INVALID_PLC_BIT_TYPE,                 // PLC bit type cannot be forced
            ERROR_INVALID_REQUEST,                      // the request received is not exactly what is needed for the command
            ERROR_INVALID_SKINNING_DATA_WORD_INDEX,     // the skinning data word index is out of range
            ERROR_JOB_IN_PROGRESS,                      // Job currently running no changes allowed, STOP motion
            ERROR_PIPE_IS_BROKEN,                       // VCP exited or is stopped (debugging)
            ERROR_PLC_SEND_SKINNING_DATA,               // could not send skinning data packet to PLC
            ERROR_SAVE_CONFIGURATION,                   // failed to save setting, invalid or out of range request
            ERROR_SEND_COMMAND,                         // could not send axis command message to VCP
            ERROR_SEND_PID_SETUPS,                      // could not send PID setting packet to MPU
            ERROR_SEND_SETUPS,                          // could not send user setup packet to MPU
            ERROR_OUT_OF_RANGE,                         // given value is out of range
            ERROR_CONVERSION,                           // error converting from string to double
            ERROR_UNKNOWN,                              // Response return code is unrecognized
            ERROR_VALIDATION,                           // Response from API has unexpected return values.
            STATUS_UNKNOWN,                             // Status value is not recognized
            ERR_DEPRECATED,                             // function command request is deprecated
            ERROR_LICENSE_GENERAL_FAILURE,              // could not import license file
            ERROR_LICENSE_MISMATCHED_VERSIONS,          // license file version did not match software version
            ERROR_LICENSE_MISMATCHED_SERIAL_NUMBER,     // license file serial number did not match machine serial number
            ERROR_LICENSE_LOCKED,                       // software is currently locked
            SUCCESS                                     // return code from successful request
        }

        /// <summary>
        /// Per-axis settings. Getters send "AXS_GET_&lt;n&gt;_&lt;NAME&gt;" and setters send
        /// "AXS_SET_&lt;n&gt;_&lt;NAME&gt;_&lt;value&gt;", where n is the Axes value. Every call
        /// goes through SendAndReceive, so the save flag is appended after the value. Numbers are
        /// written with InvariantCulture, so the decimal separator is a dot whatever the host
        /// locale.
        /// </summary>
        public class Axis
        {
            /// <summary>
            /// The owning CNCPipe. As a nested class, this type may call the parent's private
            /// SendAndReceive, and it can call the static FromString without qualification.
            /// </summary>
            private CNCPipe m_parent;

            /// <summary>
            /// Direction chooses the P- or N- prefixed command name in the limit methods; its
            /// numeric value is never sent.
            /// </summary>
            public enum Direction { PLUS = 0, MINUS = 1 }
            public enum MotorPower { RELEASED = 0, POWERED = 1 }
            /// <summary>
            /// Selects which rate name GetRate and SetRate put in the command; the numeric values
            /// are not sent.
            /// </summary>
            public enum Rate
            {
                MAX = 0, SLOW_JOG = 1, FAST_JOG = 2, FAST_JOG_MINUS = 3, FAST_JOG_PLUS = 4, FAST_JOG_PLUS_PROBE = 5,
                FAST_JOG_MINUS_PROBE = 6, SLOW_JOG_PROBE = 7, HOME_JOG = 8
            }

            /// <summary>
            /// Only stores the parent; CNCPipe's constructor creates this object after the pipe has
            /// connected.
            /// </summary>
            public Axis(CNCPipe parent)
            {
                m_parent = parent;
            }
            /// <summary>
            /// Template for the double getters below. Trace: AXIS_2 builds "AXS_GET_1_ACCEL-TIME",
            /// sent as "AXS_GET_1_ACCEL-TIME_1" when burst mode is off. A reply of "SUCCESS_0.25"
            /// gives the value "0.25" and accel_time 0.25. Any non-success code leaves -999.9, and
            /// a success whose token does not parse becomes ERROR_CONVERSION with -999.9.
            /// </summary>
            public ReturnCode GetAccelTime(in Axes axis, out double accel_time)
            {
                string command = "AXS_GET_" + ((int)axis).ToString() + "_ACCEL-TIME";
                string response;
                m_parent.SendAndReceive(command, out response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    accel_time = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out accel_time))
                {
                    // NumberStyles.Any with the invariant culture accepts signs, exponents,
                    // surrounding spaces and thousands separators. A text token such as "abc"
                    // fails here, and so does the empty token from a bare "SUCCESS" reply.
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    accel_time = -999.9;
                }
                return ret_code;
            }
            public ReturnCode SetAccelTime(Axes axis, double time)
            {
                // The value uses the general number format, not a fixed precision: 0.5 on AXIS_1
                // becomes "AXS_SET_0_ACCEL-TIME_0.5". The reply supplies only the code.
                string command = "AXS_SET_" + ((int)axis).ToString() + "_ACCEL-TIME_" + time.ToString(CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Same request, parse and -999.9 fallback as GetAccelTime, using the DEADSTART name.
            /// </summary>
            public ReturnCode GetDeadstartVelocity(Axes axis, out double deadstart_velocity)
            {
                string command = "AXS_GET_" + ((int)axis).ToString() + "_DEADSTART";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    deadstart_velocity = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out deadstart_velocity))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    deadstart_velocity = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// Deadstart setter in the same general-format form as SetAccelTime.
            /// </summary>
            public ReturnCode SetDeadstartVelocity(Axes axis, double velocity)
            {
                string command = "AXS_SET_" + ((int)axis).ToString() + "_DEADSTART_" + velocity.ToString(CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// DELTA-VMAX follows the shared getter pattern; a failed or unparsable reply leaves
            /// -999.9.
            /// </summary>
            public ReturnCode GetDeltaVMax(Axes axis, out double delta_v_max)
            {
                string command = "AXS_GET_" + ((int)axis).ToString() + "_DELTA-VMAX";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    delta_v_max = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out delta_v_max))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    delta_v_max = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// Setter mirror of GetDeltaVMax; the reply code is returned unchanged.
            /// </summary>
            public ReturnCode SetDeltaVMax(Axes axis, double delta_v_max)
            {
                string command = "AXS_SET_" + ((int)axis).ToString() + "_DELTA-VMAX_" + delta_v_max.ToString(CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// The switch only chooses the command name, one per Rate; the N- and P- prefixes mark
            /// the MINUS and PLUS jog variants. A value outside the enum, such as (Rate)42, reaches
            /// the default branch and returns ERROR_UNKNOWN with -999.9 without touching the pipe.
            /// </summary>
            public ReturnCode GetRate(Axes axis, Rate jog_rate, out double rate)
            {
                string command;
                switch (jog_rate)
                {
                    case Rate.MAX:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_MAX-RATE";
                        break;
                    case Rate.SLOW_JOG:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_SLOW-JOG-RATE";
                        break;
                    case Rate.FAST_JOG:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_FAST-JOG-RATE";
                        break;
                    case Rate.FAST_JOG_MINUS:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_N-FAST-JOG";
                        break;
                    case Rate.FAST_JOG_PLUS:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_P-FAST-JOG";
                        break;
                    case Rate.FAST_JOG_PLUS_PROBE:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_P-FAST-JOG-PROBE";
                        break;
                    case Rate.FAST_JOG_MINUS_PROBE:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_N-FAST-JOG-PROBE";
                        break;
                    case Rate.SLOW_JOG_PROBE:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_SLOW-JOG-PROBE";
                        break;
                    case Rate.HOME_JOG:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_HOME-JOG";
                        break;
                    default:
                        rate = -999.9;
                        return ReturnCode.ERROR_UNKNOWN;
                }
                // Parsing after the switch matches the single-name getters, so every Rate shares
                // one failure path.
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    rate = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out rate))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    rate = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// Reads the one-character axis label; a failed request leaves '?'.
            /// </summary>
            public ReturnCode GetLabel(Axes axis, out char label)
            {
                string command = "AXS_GET_" + ((int)axis).ToString() + "_LABEL";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    label = '?';
                    return ret_code;
                }
                // Convert.ToChar(string) needs exactly one character. A success reply whose token
                // is empty, or longer such as "XY", throws instead of returning a code.
                label = Convert.ToChar(value);
                return ret_code;
            }
            /// <summary>
            /// LASH-COMP uses the shared double getter pattern with -999.9 on failure.
            /// </summary>
            public ReturnCode GetLashComp(Axes axis, out double lash_comp)
            {
                string command = "AXS_GET_" + ((int)axis).ToString() + "_LASH-COMP";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    lash_comp = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out lash_comp))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    lash_comp = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// SCREW-PITCH uses the same double getter pattern.
            /// </summary>
            public ReturnCode GetScrewPitch(Axes axis, out double screw_pitch)
            {
                string command = "AXS_GET_" + ((int)axis).ToString() + "_SCREW-PITCH";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    screw_pitch = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out screw_pitch))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    screw_pitch = -999.9;
                }
                return ret_code;
            }
            public ReturnCode SetLabel(Axes axis, char label)
            {
                // Char.ToUpper uses the current culture, so 'x' on AXIS_1 is sent as
                // "AXS_SET_0_LABEL_X".
                string command = "AXS_SET_" + ((int)axis).ToString() + "_LABEL_" + Char.ToUpper(label);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Lash value appended in general format, e.g. 0.002 becomes "..._LASH-COMP_0.002".
            /// </summary>
            public ReturnCode SetLashComp(Axes axis, double value)
            {
                string command = "AXS_SET_" + ((int)axis).ToString() + "_LASH-COMP_" + value.ToString(CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Unlike the other setters, rates are formatted with "F4". 12.5 becomes "12.5000" and
            /// 1.23456 is rounded to "1.2346", so precision past four decimals is dropped before
            /// sending. An undefined Rate returns ERROR_UNKNOWN without sending.
            /// </summary>
            public ReturnCode SetRate(Axes axis, Rate rate_type, double rate)
            {
                string command;
                switch (rate_type)
                {
                    case Rate.MAX:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_MAX-RATE_" + rate.ToString("F4", CultureInfo.InvariantCulture);
                        break;
                    case Rate.SLOW_JOG:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_SLOW-JOG-RATE_" + rate.ToString("F4", CultureInfo.InvariantCulture);
                        break;
                    case Rate.FAST_JOG:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_FAST-JOG-RATE_" + rate.ToString("F4", CultureInfo.InvariantCulture);
                        break;
                    case Rate.FAST_JOG_MINUS:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_N-FAST-JOG_" + rate.ToString("F4", CultureInfo.InvariantCulture);
                        break;
                    case Rate.FAST_JOG_PLUS:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_P-FAST-JOG_" + rate.ToString("F4", CultureInfo.InvariantCulture);
                        break;
                    case Rate.FAST_JOG_PLUS_PROBE:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_P-FAST-JOG-PROBE_" + rate.ToString("F4", CultureInfo.InvariantCulture);
                        break;
                    case Rate.FAST_JOG_MINUS_PROBE:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_N-FAST-JOG-PROBE_" + rate.ToString("F4", CultureInfo.InvariantCulture);
                        break;
                    case Rate.SLOW_JOG_PROBE:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_SLOW-JOG-PROBE_" + rate.ToString("F4", CultureInfo.InvariantCulture);
                        break;
                    case Rate.HOME_JOG:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_HOME-JOG_" + rate.ToString("F4", CultureInfo.InvariantCulture);
                        break;
                    default:
                        return ReturnCode.ERROR_UNKNOWN;
                }
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Screw pitch keeps the general format, e.g. 0.2 is sent as "0.2".
            /// </summary>
            public ReturnCode SetScrewPitch(Axes axis, double value)
            {
                string command = "AXS_SET_" + ((int)axis).ToString() + "_SCREW-PITCH_" + value.ToString(CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Direction picks P-LIMIT-SWITCH or N-LIMIT-SWITCH. This getter's failure value is
            /// -999 rather than -999.9, so callers comparing against a sentinel must use the one
            /// for this method.
            /// </summary>
            public ReturnCode GetLimit(Axes axis, Direction direction, out double axis_limit)
            {
                string command;
                switch (direction)
                {
                    case Direction.PLUS:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_P-LIMIT-SWITCH";
                        break;
                    case Direction.MINUS:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_N-LIMIT-SWITCH";
                        break;
                    default:
                        axis_limit = -999;
                        return ReturnCode.ERROR_UNKNOWN;
                }
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    axis_limit = -999;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out axis_limit))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    axis_limit = -999;
                }
                return ret_code;
            }
            /// <summary>
            /// Setter mirror of GetLimit; an undefined Direction returns ERROR_UNKNOWN and nothing
            /// is sent.
            /// </summary>
            public ReturnCode SetLimit(Axes axis, Direction direction, double value)
            {
                string command;
                switch (direction)
                {
                    case Direction.PLUS:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_P-LIMIT-SWITCH_" + value.ToString(CultureInfo.InvariantCulture);
                        break;
                    case Direction.MINUS:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_N-LIMIT-SWITCH_" + value.ToString(CultureInfo.InvariantCulture);
                        break;
                    default:
                        return ReturnCode.ERROR_UNKNOWN;
                }
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Same two-way Direction switch, with the P-HOME-LIM and N-HOME-LIM names; a failed
            /// request reports -999.9.
            /// </summary>
            public ReturnCode GetHomeLimit(Axes axis, Direction direction, out double home_limit)
            {
                string command;
                switch (direction)
                {
                    case Direction.PLUS:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_P-HOME-LIM";
                        break;
                    case Direction.MINUS:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_N-HOME-LIM";
                        break;
                    default:
                        home_limit = -999.99;
                        return ReturnCode.ERROR_UNKNOWN;
                }
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    home_limit = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out home_limit))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    home_limit = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// Home limit setter; the value is written in general format after the direction name.
            /// </summary>
            public ReturnCode SetHomeLimit(Axes axis, Direction direction, double value)
            {
                string command;
                switch (direction)
                {
                    case Direction.PLUS:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_P-HOME-LIM_" + value.ToString(CultureInfo.InvariantCulture);
                        break;
                    case Direction.MINUS:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_N-HOME-LIM_" + value.ToString(CultureInfo.InvariantCulture);
                        break;
                    default:
                        return ReturnCode.ERROR_UNKNOWN;
                }
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            public ReturnCode GetAxisReversal(Axes axis, out bool is_axis_reversed)
            {
                string command = "AXS_GET_" + ((int)axis).ToString() + "_REVERSAL";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                is_axis_reversed = ret_code == ReturnCode.SUCCESS && Convert.ToDouble(value, CultureInfo.InvariantCulture) == 1;
                return ret_code;
            }
            /// <summary>
            /// Encodes the flag as "1" or "0", the same form GetAxisReversal compares against.
            /// </summary>
            public ReturnCode SetAxisReversal(Axes axis, bool is_axis_reversed)
            {
                string value = is_axis_reversed ? "1" : "0";
                string command = "AXS_SET_" + ((int)axis).ToString() + "_REVERSAL_" + value;
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Counts per turn use the CPT name and the standard double getter pattern.
            /// </summary>
            public ReturnCode GetCountsPerTurn(Axes axis, out double counts_per_turn)
            {
                string command = "AXS_GET_" + ((int)axis).ToString() + "_CPT";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    counts_per_turn = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out counts_per_turn))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    counts_per_turn = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// CPT setter in general format, e.g. 4000 becomes "AXS_SET_0_CPT_4000".
            /// </summary>
            public ReturnCode SetCountsPerTurn(Axes axis, double value)
            {
                string command = "AXS_SET_" + ((int)axis).ToString() + "_CPT_" + value.ToString(CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Travel limits use P- and N-TRAVEL-LIMITS; apart from the name this matches
            /// GetHomeLimit.
            /// </summary>
            public ReturnCode GetTravelLimit(Axes axis, Direction direction, out double travel_limit)
            {
                string command;
                switch (direction)
                {
                    case Direction.PLUS:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_P-TRAVEL-LIMITS";
                        break;
                    case Direction.MINUS:
                        command = "AXS_GET_" + ((int)axis).ToString() + "_N-TRAVEL-LIMITS";
                        break;
                    default:
                        travel_limit = -999.99;
                        return ReturnCode.ERROR_UNKNOWN;
                }
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    travel_limit = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out travel_limit))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    travel_limit = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// Setter mirror of GetTravelLimit with the same undefined-direction rule.
            /// </summary>
            public ReturnCode SetTravelLimit(Axes axis, Direction direction, double value)
            {
                string command;
                switch (direction)
                {
                    case Direction.PLUS:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_P-TRAVEL-LIMITS_" + value.ToString(CultureInfo.InvariantCulture);
                        break;
                    case Direction.MINUS:
                        command = "AXS_SET_" + ((int)axis).ToString() + "_N-TRAVEL-LIMITS_" + value.ToString(CultureInfo.InvariantCulture);
                        break;
                    default:
                        return ReturnCode.ERROR_UNKNOWN;
                }
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Integer getter. On failure it returns -1; otherwise Convert.ToInt32 parses with the
            /// current culture and throws on a non-integer token rather than producing
            /// ERROR_CONVERSION.
            /// </summary>
            public ReturnCode GetScalesInput(Axes axis, out int encoder_number)
            {
                string command = "AXS_GET_" + ((int)axis).ToString() + "_SCALE-INPUT";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    encoder_number = -1;
                    return ret_code;
                }
                encoder_number = Convert.ToInt32(value);
                return ret_code;
            }
            public ReturnCode SetScalesInput(Axes axis, int value)
            {
                // Encoder number sent as a plain integer, e.g. 2 gives "..._SCALE-INPUT_2".
                string command = "AXS_SET_" + ((int)axis).ToString() + "_SCALE-INPUT_" + value.ToString();
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            public ReturnCode GetScalesEnable(Axes axis, out bool enabled)
            {
                string command = "AXS_GET_" + ((int)axis).ToString() + "_SCALE-ENABLE";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    enabled = false;
                    return ret_code;
                }
                // Any nonzero integer counts as enabled: "1" or "2" give true, "0" gives false,
                // and a non-integer token throws.
                enabled = Convert.ToBoolean(Convert.ToInt32(value));
                return ret_code;
            }
            public ReturnCode SetScalesEnable(Axes axis, bool enabled)
            {
                // Convert.ToInt32(bool) turns true into 1 and false into 0, matching what
                // GetScalesEnable parses.
                string command = "AXS_SET_" + ((int)axis).ToString() + "_SCALE-ENABLE_" + Convert.ToInt32(enabled).ToString();
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Scale counts and scale velocity use -1 instead of -999.9 as their failure value.
            /// </summary>
            public ReturnCode GetScalesCounts(Axes axis, out double scaling_counts)
            {
                string command = "AXS_GET_" + ((int)axis).ToString() + "_SCALE-COUNTS";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    scaling_counts = -1;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out scaling_counts))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    scaling_counts = -1;
                }
                return ret_code;
            }
            /// <summary>
            /// Scale counts are written in general format.
            /// </summary>
            public ReturnCode SetScalesCounts(Axes axis, double value)
            {
                string command = "AXS_SET_" + ((int)axis).ToString() + "_SCALE-COUNTS_" + value.ToString(CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Same -1 failure rule as GetScalesCounts, with the SCALE-VELOCITY name.
            /// </summary>
            public ReturnCode GetScalesVelocity(Axes axis, out double scaling_velocity)
            {
                string command = "AXS_GET_" + ((int)axis).ToString() + "_SCALE-VELOCITY";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    scaling_velocity = -1;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out scaling_velocity))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    scaling_velocity = -1;
                }
                return ret_code;
            }
            public ReturnCode SetScalesVelocity(Axes axis, double value)
            {
                string command = "AXS_SET_" + ((int)axis).ToString() + "_SCALE-VELOCITY_" + value.ToString(CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Deadband is an integer. A failed request leaves -1, and a non-integer token throws.
            /// </summary>
            public ReturnCode GetScalesDeadband(Axes axis, out int scaling_deadband)
            {
                string command = "AXS_GET_" + ((int)axis).ToString() + "_SCALE-DEADBAND";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    scaling_deadband = -1;
                    return ret_code;
                }
                scaling_deadband = Convert.ToInt32(value);
                return ret_code;
            }
            public ReturnCode SetScalesDeadband(Axes axis, int value)
            {
                string command = "AXS_SET_" + ((int)axis).ToString() + "_SCALE-DEADBAND_" + value.ToString();
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// The failure default is POWERED, not RELEASED, so a caller that ignores the code sees
            /// the motor as powered.
            /// </summary>
            public ReturnCode GetPower(Axes axis, out MotorPower power_state)
            {
                string command = "AXS_GET_" + ((int)axis).ToString() + "_POWER";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    power_state = MotorPower.POWERED;
                    return ret_code;
                }
                // The integer is cast directly. 0 and 1 map to RELEASED and POWERED; any other
                // number gives an enum value with no name, without error.
                power_state = (MotorPower)(Convert.ToInt32(value));
                return ret_code;
            }
        }

        /// <summary>
        /// Assigned in the constructor only after a connection is made. It stays null when the
        /// connection fails, as do all the group fields below.
        /// </summary>
        public Axis axis;

        /// <summary>
        /// Rotation angle calls. Get and set, with or without a wcs index, use SendAndReceive.
        /// DisableCSR and ReenableCSR use SendAndReceiveRaw, so those two commands carry no save
        /// flag.
        /// </summary>
        public class Csr
        {
            private CNCPipe m_parent;

            public Csr(CNCPipe parent)
            {
                m_parent = parent;
            }

            /// <summary>
            /// The parameterless form asks explicitly for index 0 ("CSR_GetAngle_0"), while
            /// SetAngle without an index sends no index at all.
            /// </summary>
            public ReturnCode GetAngle(out double angle)
            {
                string command = "CSR_GetAngle_0";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    angle = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out angle))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    angle = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// wcs is passed through unchecked, e.g. 2 gives "CSR_GetAngle_2".
            /// </summary>
            public ReturnCode GetAngle(int wcs, out double csr_angle)
            {
                string command = "CSR_GetAngle_" + wcs.ToString();
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    csr_angle = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out csr_angle))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    csr_angle = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// Fixed four decimals: 30 becomes "CSR_SetAngle_30.0000".
            /// </summary>
            public ReturnCode SetAngle(double angle)
            {
                string command = "CSR_SetAngle_" + angle.ToString("F4", CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Index, then angle: (3, 45.5) gives "CSR_SetAngle_3_45.5000".
            /// </summary>
            public ReturnCode SetAngle(int wcs, double angle)
            {
                string command = "CSR_SetAngle_" + wcs.ToString() + "_" + angle.ToString("F4", CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            public ReturnCode DisableCSR()
            {
                string command = "CSR_DisableCSR";
                m_parent.SendAndReceiveRaw(command, out string response);
                return FromString(response);
            }
            public ReturnCode ReenableCSR()
            {
                string command = "CSR_ReenableCSR";
                m_parent.SendAndReceiveRaw(command, out string response);
                return FromString(response);
            }
        }

        public Csr csr;

        /// <summary>
        /// Position readout text. GetDro returns the readout as string triples taken from one
        /// reply; SetDroCoordinates sends the chosen coordinate mode word.
        /// </summary>
        public class Dro
        {
            private CNCPipe m_parent;

            public enum DroCoordinates { DRO_LOCAL, DRO_MACHINE, DRO_DISTANCE_TO_GO }

            public Dro(CNCPipe parent)
            {
                m_parent = parent;
            }
            /// <summary>
            /// FromString keeps only the first token, so this method splits the whole reply itself.
            /// After the status token the fields are read in groups of three, and the middle field
            /// of a group that contains 'D' has its last character replaced by a degree sign.
            /// Trace: "SUCCESS_X_1.25_a_B_90D_b" splits into 7 parts and yields (X, 1.25, a) and
            /// (B, 90°, b).
            /// </summary>
            public ReturnCode GetDro(DroCoordinates dro_coordinates, out Tuple<string, string, string>[] dro_strings)
            {
                string command;
                switch (dro_coordinates)
                {
                    case DroCoordinates.DRO_LOCAL:
                        {
                            command = "DRO_Local";
                            break;
                        }
                    case DroCoordinates.DRO_MACHINE:
                        {
                            command = "DRO_Machine";
                            break;
                        }
                    case DroCoordinates.DRO_DISTANCE_TO_GO:
                        {
                            command = "DRO_DistanceToGo";
                            break;
                        }
                    default:
                        {
                            // An undefined DroCoordinates gets an empty array and no request is
                            // made.
                            dro_strings = new Tuple<string, string, string>[0];
                            return ReturnCode.ERROR_UNKNOWN;
                        }
                }
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    dro_strings = new Tuple<string, string, string>[0];
                    return ret_code;
                }
                string[] dro_info = response.Split('_');

                // i walks the middle field of each triple (2, 5, 8, ...). The test i <= Count-2
                // stops before a lone trailing field that does not complete a triple.
                for (int i = 2; i <= dro_info.Count() - 2; i += 3)
                {
                    if (dro_info[i].Contains("D")) { dro_info[i] = dro_info[i].Remove(dro_info[i].Length - 1, 1) + "°"; }
                }

                List<Tuple<string, string, string>> dro_string_list = new List<Tuple<string, string, string>>();

                // j walks the first field of each triple (1, 4, 7, ...). With 1 + 3n parts this
                // yields n tuples, and one extra trailing part is ignored by the test j < Count-1.
                for (int j = 1; j < dro_info.Count() - 1; j += 3)
                {
                    dro_string_list.Add(new Tuple<string, string, string>(dro_info[j], dro_info[j + 1], dro_info[j + 2]));
                }
                dro_strings = dro_string_list.ToArray();

                return ret_code;
            }
            /// <summary>
            /// Maps the enum to a mode word. An undefined value still sends
            /// "DRO_SetCoordinates_UNKNOWN" and leaves the outcome to the reply code.
            /// </summary>
            public ReturnCode SetDroCoordinates(DroCoordinates dro_coordinates)
            {
                string mode;
                switch (dro_coordinates)
                {
                    case DroCoordinates.DRO_LOCAL:
                        {
                            mode = "LOCAL";
                            break;
                        }
                    case DroCoordinates.DRO_MACHINE:
                        {
                            mode = "MACHINE";
                            break;
                        }
                    case DroCoordinates.DRO_DISTANCE_TO_GO:
                        {
                            mode = "DTG";
                            break;
                        }
                    default:
                        {
                            mode = "UNKNOWN";
                            break;
                        }
                }
                string command = "DRO_SetCoordinates_" + mode;
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
        }

        public Dro dro;

        /// <summary>
        /// Two kinds of operation. Internal builders append G-code lines to m_lines, which RunNow
        /// writes to m_path; Load, RunCommand and RunNow first switch the process current directory
        /// to the given working directory, then pass a file path on by writing it into loadjob.txt.
        /// The remaining public methods are pipe requests through SendAndReceiveRaw, so none of
        /// them carries a save flag.
        /// </summary>
        public class Job
        {
            /// <summary>
            /// Collects generated lines in the order the builders are called. Nothing in this class
            /// clears it, so each RunNow writes all lines added since construction.
            /// </summary>
            private List<string> m_lines;
            private CNCPipe m_parent;
            /// <summary>
            /// Target file for RunNow, set by Load or New. It is null until one of them runs, and
            /// File.CreateText then throws on the null path.
            /// </summary>
            private string m_path;

            /// <summary>
            /// The order matters: ProbeBoss writes X_PLUS, Y_PLUS, X_MINUS and Y_MINUS as 0, 1, 2
            /// and 3.
            /// </summary>
            public enum ProbeBossOrientation
            {
                X_PLUS,
                Y_PLUS,
                X_MINUS,
                Y_MINUS,
            }

            /// <summary>
            /// Starts with an empty line list and no path.
            /// </summary>
            public Job(CNCPipe parent)
            {
                m_parent = parent;
                m_lines = new List<string>();
            }

            /// <summary>
            /// Builds one arc line and appends it; nothing is sent. The order is: direction code
            /// (G02 for anything but COUNTERCLOCKWISE), feed with two decimals, plane code,
            /// positioning code, each coordinate as letter plus value, then R with two decimals.
            /// Trace with defaults: final_point {('X',1.5),('Y',2)} and radius 0.75 give "G03 F3.00
            /// G17 G90 X1.5 Y2 R0.75". A plane or positioning value outside the listed cases adds
            /// nothing for that slot.
            /// </summary>
            internal void AddArc(Tuple<char, double>[] final_point, double radius, double feedrate = 3.0, State.CircularInterpolationDirection direction = State.CircularInterpolationDirection.COUNTERCLOCKWISE, State.CircularInterpolationPlane plane = State.CircularInterpolationPlane.XY, State.PositioningMode positioning_mode = State.PositioningMode.ABSOLUTE)
            {
                StringBuilder str = new StringBuilder();
                // Set direction
                if (direction == State.CircularInterpolationDirection.COUNTERCLOCKWISE) { str.Append("G03 "); }
                else { str.Append("G02 "); }

                // Set feedrate
                str.Append("F" + feedrate.ToString("F2", CultureInfo.InvariantCulture) + " ");

                // Set plane
                switch (plane)
                {
                    case State.CircularInterpolationPlane.XY:
                        {
                            str.Append("G17 ");
                            break;
                        }
                    case State.CircularInterpolationPlane.ZX:
                        {
                            str.Append("G18 ");
                            break;
                        }
                    case State.CircularInterpolationPlane.YZ:
                        {
                            str.Append("G19 ");
                            break;
                        }
                }

                // Set positioning mode
                switch (positioning_mode)
                {
                    case State.PositioningMode.ABSOLUTE:
                        {
                            str.Append("G90 ");
                            break;
                        }
                    case State.PositioningMode.INCREMENTAL:
                        {
                            str.Append("G91 ");
                            break;
                        }
                }

                // Set final_position coordinate(s)
                for (int i = 0; i < final_point.Count(); i++)
                {
                    // Coordinates use the general number format, so 2.0 is written "Y2", while
                    // AddLinear writes fixed four decimals.
                    str.Append(final_point[i].Item1.ToString() + final_point[i].Item2.ToString(CultureInfo.InvariantCulture) + " ");
                }

                // Set radius
                str.Append("R" + radius.ToString("F2", CultureInfo.InvariantCulture));

                m_lines.Add(str.ToString());
            }
            /// <summary>
            /// Centre-offset form of AddArc, with the same prefix. It then writes I, J and K, each
            /// with two decimals and a trailing space, even those outside the chosen plane. Trace:
            /// X 1 with I 0.5, J 0, K 0 ends "X1 I0.50 J0.00 K0.00 ".
            /// </summary>
            internal void AddArc(Tuple<char, double>[] final_point, double I, double J, double K, double feedrate = 3.0, State.CircularInterpolationDirection direction = State.CircularInterpolationDirection.COUNTERCLOCKWISE, State.CircularInterpolationPlane plane = State.CircularInterpolationPlane.XY, State.PositioningMode positioning_mode = State.PositioningMode.ABSOLUTE)
            {
                StringBuilder str = new StringBuilder();
                // Set direction
                if (direction == State.CircularInterpolationDirection.COUNTERCLOCKWISE) { str.Append("G03 "); }
                else { str.Append("G02 "); }

                // Set feedrate
                str.Append("F" + feedrate.ToString("F2", CultureInfo.InvariantCulture) + " ");

                // Set plane
                switch (plane)
                {
                    case State.CircularInterpolationPlane.XY:
                        {
                            str.Append("G17 ");
                            break;
                        }
                    case State.CircularInterpolationPlane.ZX:
                        {
                            str.Append("G18 ");
                            break;
                        }
                    case State.CircularInterpolationPlane.YZ:
                        {
                            str.Append("G19 ");
                            break;
                        }
                }

                // Set positioning mode
                switch (positioning_mode)
                {
                    case State.PositioningMode.ABSOLUTE:
                        {
                            str.Append("G90 ");
                            break;
                        }
                    case State.PositioningMode.INCREMENTAL:
                        {
                            str.Append("G91 ");
                            break;
                        }
                }

                // Set final_position coordinate(s)
                for (int i = 0; i < final_point.Count(); i++)
                {
                    str.Append(final_point[i].Item1.ToString() + final_point[i].Item2.ToString(CultureInfo.InvariantCulture) + " ");
                }

                // Set Incremental vector
                str.Append("I" + I.ToString("F2", CultureInfo.InvariantCulture) + " ");
                str.Append("J" + J.ToString("F2", CultureInfo.InvariantCulture) + " ");
                str.Append("K" + K.ToString("F2", CultureInfo.InvariantCulture) + " ");

                m_lines.Add(str.ToString());
            }
            /// <summary>
            /// Linear move line: positioning code first, then "G1 F" with a one-decimal feed, then
            /// coordinates with four decimals. Trace: end_pos {('X',1),('Z',-0.25)} with feedrate
            /// 10 gives "G90 G1 F10.0 X1.0000 Z-0.2500 ".
            /// </summary>
            internal void AddLinear(Tuple<char, double>[] end_pos, double feedrate = 3.0, State.PositioningMode positioning_mode = State.PositioningMode.ABSOLUTE)
            {
                StringBuilder str = new StringBuilder();

                switch (positioning_mode)
                {
                    case State.PositioningMode.ABSOLUTE:
                        {
                            str.Append("G90 "); break;
                        }
                    case State.PositioningMode.INCREMENTAL:
                        {
                            str.Append("G91 "); break;
                        }
                }

                str.Append("G1 F"); // Linear G-Code
                str.Append(feedrate.ToString("F1", CultureInfo.InvariantCulture) + " ");

                for (int i = 0; i < end_pos.Count(); i++)
                {
                    str.Append(end_pos[i].Item1.ToString() + end_pos[i].Item2.ToString("F4", CultureInfo.InvariantCulture) + " ");
                }
                m_lines.Add(str.ToString());
            }
            /// <summary>
            /// Rapid move line with no feed: {('X',1),('Y',2)} in incremental mode gives "G91 G0 X1
            /// Y2 ".
            /// </summary>
            internal void AddRapid(Tuple<char, double>[] end_pos, State.PositioningMode positioning_mode = State.PositioningMode.ABSOLUTE)
            {
                StringBuilder str = new StringBuilder();

                switch (positioning_mode)
                {
                    case State.PositioningMode.ABSOLUTE:
                        {
                            str.Append("G90 "); break;
                        }
                    case State.PositioningMode.INCREMENTAL:
                        {
                            str.Append("G91 "); break;
                        }
                }

                str.Append("G0 "); // Rapid G-Code

                for (int i = 0; i < end_pos.Count(); i++)
                {
                    str.Append(end_pos[i].Item1.ToString() + end_pos[i].Item2.ToString(CultureInfo.InvariantCulture) + " ");
                }
                m_lines.Add(str.ToString());
            }
            /// <summary>
            /// Loads an existing job file by passing its path on through loadjob.txt; the pipe is
            /// not used. Directory.SetCurrentDirectory changes the current directory for the whole
            /// process, so every later relative path in the program resolves against the working
            /// directory argument. If the directory is missing or invalid the call throws, and the
            /// method returns ERROR_INVALID_ARGUMENT before anything is written.
            /// </summary>
            public ReturnCode Load(string path, string cnc12_working_directory)
            {
                try
                {
                    System.IO.Directory.SetCurrentDirectory(cnc12_working_directory);
                }
                catch (Exception)
                {
                    return ReturnCode.ERROR_INVALID_ARGUMENT;
                }
                m_path = path;
                // Must follow the directory change, because LoadJob writes .\loadjob.txt relative
                // to the current directory. path itself is written verbatim.
                LoadJob(path);
                return ReturnCode.SUCCESS;
            }
            /// <summary>
            /// Only records the target file; nothing is written until RunNow.
            /// </summary>
            internal void New(string path)
            {
                m_path = path;
            }
            /// <summary>
            /// Appends a variable assignment and a G65 macro call; they take effect only after
            /// RunNow writes and loads the lines.
            /// </summary>
            internal void ProbeBore()
            {
                m_lines.Add("#34570 = 0"); // Probe using the spindle motor
                m_lines.Add("G65 \"/cncm/system/probe_cycles_select.cnc\""); // run normal probe cycle
            }
            /// <summary>
            /// Appends, in order: the two mode assignments, the orientation value 0-3, distance and
            /// clearance with four decimals, then the macro call. Trace: Y_MINUS, 1.5, 0.25 adds
            /// "#34571 = 3", "#34572 = 1.5000" and "#34573 = 0.2500". An orientation outside the
            /// enum adds no #34571 line.
            /// </summary>
            internal void ProbeBoss(ProbeBossOrientation orientation, double distance, double clearance)
            {
                m_lines.Add("#30000 = 1"); // run from the current position, not assumed zero
                m_lines.Add("#34570 = 1"); // Probe from one of the axis motors
                switch (orientation) // Set probing direction
                {
                    case ProbeBossOrientation.X_PLUS:
                        {
                            m_lines.Add("#34571 = 0");
                            break;
                        }
                    case ProbeBossOrientation.Y_PLUS:
                        {
                            m_lines.Add("#34571 = 1");
                            break;
                        }
                    case ProbeBossOrientation.X_MINUS:
                        {
                            m_lines.Add("#34571 = 2");
                            break;
                        }
                    case ProbeBossOrientation.Y_MINUS:
                        {
                            m_lines.Add("#34571 = 3");
                            break;
                        }
                }
                m_lines.Add("#34572 = " + distance.ToString("F4", CultureInfo.InvariantCulture));
                m_lines.Add("#34573 = " + clearance.ToString("F4", CultureInfo.InvariantCulture));
                m_lines.Add("G65 \"/cncm/system/probe_cycles_select.cnc\""); // run probe cycle
            }
            /// <summary>
            /// Runs one command line through files, not the pipe. If .\clientlocked.txt exists in
            /// the working directory, the call stops with ERROR_CLIENT_LOCKED and writes nothing.
            /// With require_cycle_start the command goes to run_command.txt and that file's path is
            /// placed in loadjob.txt; otherwise it is only written to loadcommand.txt.
            /// File.CreateText truncates, so each call replaces the previous command in either
            /// file.
            /// </summary>
            public ReturnCode RunCommand(string command, string cnc12_working_directory, bool require_cycle_start = true)
            {
                try
                {
                    System.IO.Directory.SetCurrentDirectory(cnc12_working_directory);
                }
                catch (Exception)
                {
                    return ReturnCode.ERROR_INVALID_ARGUMENT;
                }
                if (System.IO.File.Exists(".\\clientlocked.txt"))
                {
                    return ReturnCode.ERROR_CLIENT_LOCKED;
                }

                if (require_cycle_start)
                {
                    StreamWriter sw = System.IO.File.CreateText(".\\run_command.txt");
                    sw.WriteLine(command);
                    sw.Close();
                    LoadJob(".\\run_command.txt");
                }
                else
                {
                    StreamWriter sw = System.IO.File.CreateText(".\\loadcommand.txt");
                    sw.WriteLine(command);
                    sw.Close();
                }
                return ReturnCode.SUCCESS;
            }
            /// <summary>
            /// Writes every entry of m_lines to m_path, one per line, then passes m_path on through
            /// loadjob.txt. A relative m_path resolves against the working directory set just
            /// above.
            /// </summary>
            internal ReturnCode RunNow(string cnc12_working_directory)
            {
                try
                {
                    System.IO.Directory.SetCurrentDirectory(cnc12_working_directory);
                }
                catch (Exception)
                {
                    return ReturnCode.ERROR_INVALID_ARGUMENT;
                }
                StreamWriter sw = System.IO.File.CreateText(m_path);
                for (int i = 0; i < m_lines.Count(); i++)
                {
                    sw.WriteLine(m_lines[i]);
                }
                sw.Close();
                LoadJob(m_path);
                return ReturnCode.SUCCESS;
            }
            /// <summary>
            /// Pipe request without a save flag; the reply value is discarded and only the code is
            /// returned.
            /// </summary>
            public ReturnCode CancelExecution()
            {
                // This command stops machine motion and prevents the machine from running and exits the cycle execution state.
                string command = "JOB_CancelExecution";
                m_parent.SendAndReceiveRaw(command, out string response);
                return FromString(response, out string value);
            }
            /// <summary>
            /// Same raw request form as CancelExecution; only the code comes back.
            /// </summary>
            public ReturnCode ContinueExecution()
            {
                // This command continues exeuction of the currently loaded job after a "JOB_FeedHoldProgram" call
                // Continue goes back into the middle of motion where it was last causing path deviation.
                string command = "JOB_ContinueExecution";
                m_parent.SendAndReceiveRaw(command, out string response);
                return FromString(response, out string value);
            }
            /// <summary>
            /// Only the exact lowercase token "true" gives true; "True", "1" or a failure give
            /// false.
            /// </summary>
            public ReturnCode GetJobRepeatState(out bool repeat_state)
            {
                string command = "JOB_GetJobRepeatState";
                m_parent.SendAndReceiveRaw(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    repeat_state = false;
                    return ret_code;
                }
                if (value.Equals("true"))
                {
                    repeat_state = true;
                    return ret_code;
                }
                repeat_state = false;
                return ret_code;
            }
            /// <summary>
            /// Sends lowercase "true" or "false", the same literal GetJobRepeatState compares with.
            /// </summary>
            public ReturnCode SetJobRepeatState(bool state)
            {
                string command = "JOB_SetJobRepeatState_";
                if (state)
                {
                    command += "true";
                }
                else
                {
                    command += "false";
                }
                m_parent.SendAndReceiveRaw(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Uses the same true/false suffix form as SetJobRepeatState.
            /// </summary>
            public ReturnCode RefreshGraph(bool refresh_rtg)
            {
                // this command toggles the tool path refresh in rtg on and off
                string command = "JOB_RefreshGraph_";
                if (refresh_rtg)
                {
                    command += "true";
                }
                else
                {
                    command += "false";
                }
                m_parent.SendAndReceiveRaw(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// A failed request gives -1; a success token that is not an integer makes
            /// Convert.ToInt32 throw.
            /// </summary>
            public ReturnCode GetPartCount(out int part_count)
            {
                string command = "JOB_GetPartCount";
                m_parent.SendAndReceiveRaw(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    part_count = -1;
                    return ret_code;
                }
                part_count = Convert.ToInt32(value);
                return ret_code;
            }
            /// <summary>
            /// Same parsing and -1 fallback as GetPartCount.
            /// </summary>
            public ReturnCode GetPartNumber(out int part_number)
            {
                string command = "JOB_GetPartNumber";
                m_parent.SendAndReceiveRaw(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    part_number = -1;
                    return ret_code;
                }
                part_number = Convert.ToInt32(value);
                return ret_code;
            }
            /// <summary>
            /// Appends a bare modal code line; UNKNOWN or any other value adds nothing.
            /// </summary>
            internal void SetMoveMode(State.MoveMode move_mode)
            {
                switch (move_mode)
                {
                    case State.MoveMode.RAPID:
                        {
                            m_lines.Add("G00");
                            break;
                        }
                    case State.MoveMode.LINEAR:
                        {
                            m_lines.Add("G01");
                            break;
                        }
                    case State.MoveMode.CW_ARC:
                        {
                            m_lines.Add("G02");
                            break;
                        }
                    case State.MoveMode.CCW_ARC:
                        {
                            m_lines.Add("G03");
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            /// <summary>
            /// Appends G90 or G91 on its own line; UNKNOWN adds nothing.
            /// </summary>
            internal void SetPositioningMode(State.PositioningMode positioning_mode)
            {
                switch (positioning_mode)
                {
                    case State.PositioningMode.ABSOLUTE:
                        {
                            m_lines.Add("G90"); break;
                        }
                    case State.PositioningMode.INCREMENTAL:
                        {
                            m_lines.Add("G91"); break;
                        }
                }
            }
            /// <summary>
            /// new StreamWriter(path) creates or overwrites .\loadjob.txt relative to the current
            /// directory and writes path as its only line, so callers set the working directory
            /// first.
            /// </summary>
            private void LoadJob(string path)
            {
                StreamWriter sw = new StreamWriter(".\\loadjob.txt");
                sw.WriteLine(path);
                sw.Close();
            }

            /// <summary>
            /// Checks the range before any request: a number passes if it lies in 100-159 or
            /// 29000-31999. Trace: 50 fails both tests and gives ERROR_OUT_OF_RANGE with -1.0 and
            /// no request. 30000 fails the first test but passes the second, so it sends
            /// "JOB_GetUserSysVar_30000".
            /// </summary>
            public ReturnCode GetUserSystemVariable(int variable_number, out double value)
            {
                // Mill and Router: 100-159 , 29000-31999
                // Plasma: only 29400 available
                // Lathe: 1-31, 100-159, 250-299 , 29000-31999
                if (variable_number < 100 || variable_number > 159)
                {
                    if (variable_number < 29000 || variable_number > 31999)
                    {
                        value = -1.0;
                        return ReturnCode.ERROR_OUT_OF_RANGE;
                    }
                }
                string command = "JOB_GetUserSysVar_" + variable_number.ToString();

                m_parent.SendAndReceiveRaw(command, out string response);
                ReturnCode ret_code = FromString(response, out string output);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    value = -1.0;
                    return ret_code;
                }
                // Invariant conversion of the reply token; a non-numeric token throws here rather
                // than returning a code.
                value = Convert.ToDouble(output, CultureInfo.InvariantCulture);
                return ret_code;
            }
            /// <summary>
            /// Accepts 300-399. The string comes from FromString, so only the text up to the next
            /// underscore is returned; on failure the value is null.
            /// </summary>
            public ReturnCode GetUserStringSystemVariable(int variable_number, out string value)
            {
                // Mill, Lathe and Router: 300-399
                // Plasma: not available
                if (variable_number < 300 || variable_number > 399)
                {
                    value = null;
                    return ReturnCode.ERROR_OUT_OF_RANGE;
                }
                string command = "JOB_GetUserStrSysVar_" + variable_number.ToString();

                m_parent.SendAndReceiveRaw(command, out string response);
                ReturnCode ret_code = FromString(response, out value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    value = null;
                }
                return ret_code;
            }
            // Combination SysVar Get functions
            public ReturnCode GetSystemVariable(int variable_number, out double value)
            {
                // Mill: 1-8, (99), 100-159, (199)
                // Router: 100-159
                // Plasma: only 29400 available
                // Lathe: 1-16, (31), 100-156, (199), 250-296, (299)
                if (variable_number < 1 || variable_number > 31999)
                {
                    value = -1.0;
                    return ReturnCode.ERROR_OUT_OF_RANGE;
                }
                // Same command as GetUserSystemVariable; only the accepted range differs, any
                // number from 1 to 31999. So 200 passes here although the user variant rejects it.
                string command = "JOB_GetUserSysVar_" + variable_number.ToString();

                m_parent.SendAndReceiveRaw(command, out string response);
                ReturnCode ret_code = FromString(response, out string output);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    value = -1.0;
                    return ret_code;
                }
                value = Convert.ToDouble(output, CultureInfo.InvariantCulture);
                return ret_code;
            }
            public ReturnCode GetSystemVariable(int variable_number, out string value)
            {
                // Mill, Lathe and Router: 300-399
                // Plasma: not available
                if (variable_number < 300 || variable_number > 399)
                {
                    value = null;
                    return ReturnCode.ERROR_OUT_OF_RANGE;
                }
                // Identical request and parsing to GetUserStringSystemVariable.
                string command = "JOB_GetUserStrSysVar_" + variable_number.ToString();

                m_parent.SendAndReceiveRaw(command, out string response);
                ReturnCode ret_code = FromString(response, out value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    value = null;
                }
                return ret_code;
            }

            /// <summary>
            /// The command text is built first but sent only when the number lies in 1-31999.
            /// Trace: (150, 2.5) sends "JOB_SetSystemVariable_150_2.5".
            /// </summary>
            public ReturnCode SetSystemVariable(int variable_number, double value)
            {
                string command = "JOB_SetSystemVariable_" + variable_number.ToString() + "_" + value.ToString(CultureInfo.InvariantCulture);
                if (variable_number < 1 || variable_number > 31999)
                {
                    return ReturnCode.ERROR_OUT_OF_RANGE;
                }
                m_parent.SendAndReceiveRaw(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// The string value is inserted verbatim after an underscore; accepted numbers are
            /// 300-399.
            /// </summary>
            public ReturnCode SetSystemVariable(int variable_number, string value)
            {
                string command = "JOB_SetSystemVariable_" + variable_number.ToString() + "_" + value;
                if (variable_number < 300 || variable_number > 399)
                {
                    return ReturnCode.ERROR_OUT_OF_RANGE;
                }
                m_parent.SendAndReceiveRaw(command, out string response);
                return FromString(response);
            }
        }

        public Job job;

        /// <summary>
        /// Reads and adds message window entries over the pipe.
        /// </summary>
        public class MessageWindow
        {
            private CNCPipe m_parent;

            public MessageWindow(CNCPipe parent)
            {
                m_parent = parent;
            }
            /// <summary>
            /// FromString is used for the code only; the messages come from the full reply split on
            /// backticks, with the first piece dropped. Trace: "SUCCESS`a`b" gives {"a", "b"}; a
            /// failure gives an empty array.
            /// </summary>
            public ReturnCode GetMessages(out string[] messages)
            {
                string command = "MSGW_GetMessages";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    messages = new string[0];
                }
                else
                {
                    messages = response.Split('`').Skip<string>(1).ToArray();
                }
                return ret_code;
            }
            /// <summary>
            /// Fields are separated by spaces, not underscores, and the colors go in as decimal
            /// integers. SendAndReceive still appends the save flag after the message, so
            /// AddMessage("hi") with burst off sends "MSGW_AddMessage 8388608 65535 hi_1".
            /// </summary>
            public ReturnCode AddMessage(string message, int backgroundColor = 8388608, int textColor = 65535)
            {
                // BGR color order for message window functions
                string command = "MSGW_AddMessage " + backgroundColor + " " + textColor + " " + message;
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
        }

        public MessageWindow message_window;

        /// <summary>
        /// Reads and writes numbered machine parameters; reading uses a STATE_ command, writing a
        /// PRMS_ command.
        /// </summary>
        public class Parameter
        {
            private CNCPipe m_parent;

            public Parameter(CNCPipe parent)
            {
                m_parent = parent;
            }
            /// <summary>
            /// Standard double getter with a -999.9 fallback; parameter_num is sent unchecked.
            /// </summary>
            public ReturnCode GetMachineParameterValue(int parameter_num, out double parameter_value)
            {
                string command = "STATE_GetMachineParameterValue_" + parameter_num.ToString();
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    parameter_value = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out parameter_value))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    parameter_value = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// Value with four decimals: (17, 0.1) sends "PRMS_ParameterSet_17_0.1000", followed by
            /// the save flag.
            /// </summary>
            public ReturnCode SetMachineParameter(int parameter_num, double value)
            {
                string command = "PRMS_ParameterSet_" + parameter_num.ToString() + "_" + value.ToString("F4", CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
        }

        public Parameter parameter;

        /// <summary>
        /// PLC bit and data access. Bit reads, forces and data-word reads are text requests. The
        /// skinning words are kept in a static MpuSkinningDataPacket, serialized into a static
        /// 190-byte buffer and written to the pipe in binary. Watch-list calls exchange one
        /// character per bit.
        /// </summary>
        public class Plc
        {
            private CNCPipe m_parent;

            /// <summary>
            /// GetIoState sends Input, Output and Memory as 0, 1 and 2; UsbInput is handled only by
            /// the watch-list methods.
            /// </summary>
            public enum BitType { Input, Output, Memory, UsbInput }
            /// <summary>
            /// The position in the enum is the type number GetPlcData sends, 0 through 3.
            /// </summary>
            private enum DataType { W, DW, FW, DFW }
            public enum ForceState { NotForced, ForcedOn, ForcedOff }
            /// <summary>
            /// The local range check sets IO_INDEX_OUT_OF_RANGE; IO_STATE_UNKNOWN is set when the
            /// reply is neither SET nor RESET.
            /// </summary>
            public enum IOState { IO_LOGICAL_0, IO_LOGICAL_1, IO_INDEX_OUT_OF_RANGE, IO_STATE_UNKNOWN }
            public enum InversionState { NotInverted, Inverted }

            /// <summary>
            /// One watch-list entry. type and number select the bit, and the watch-list calls
            /// overwrite state from the reply.
            /// </summary>
            public class IOMBit
            {
                public BitType type;
                public int number;
                public IOState state;
                public object vcpButton;
            }

            private List<IOMBit> watchBits = new List<IOMBit>();
            /// <summary>
            /// Local copy of the skinning words: 12 ints, 11 floats and 11 doubles, which serialize
            /// to 48 + 44 + 88 = 180 bytes. dataChanged starts true, so the first Set call sends
            /// even when asked not to.
            /// </summary>
            private class MpuSkinningDataPacket
            {
                public int[] W;
                public float[] FW;
                public double[] DFW;
                public bool dataChanged;
                public MpuSkinningDataPacket()
                {
                    W = new int[12];
                    FW = new float[11];
                    DFW = new double[11];
                    dataChanged = true;
                }
            }

            /// <summary>
            /// Static, so every Plc instance, and so every CNCPipe in the process, shares one copy.
            /// Each Plc constructor replaces both, discarding values set through an earlier
            /// instance.
            /// </summary>
            private static MpuSkinningDataPacket skinningData;
            private static byte[] skinningPacket;

            /// <summary>
            /// The buffer holds 8 header bytes, 180 data bytes at offsets 8-187, and 2 trailer
            /// bytes at 188-189. Header and trailer are written once here; SendSkinningData refills
            /// only the middle.
            /// </summary>
            public Plc(CNCPipe parent)
            {
                m_parent = parent;
                skinningData = new MpuSkinningDataPacket();
                skinningPacket = new byte[190];

                // start with a header
                skinningPacket[0] = 0x50;
                skinningPacket[1] = 0x6C;
                skinningPacket[2] = 0x63;
                skinningPacket[3] = 0x31;
                skinningPacket[4] = 0xA5;
                skinningPacket[5] = 0x55;
                skinningPacket[6] = 0x55;
                skinningPacket[7] = 0x21;
                skinningPacket[188] = 0x55;
                skinningPacket[189] = 0x55;
            }
            /// <summary>
            /// Reads the states of the bits set by SetWatchList, as a raw request. Returns false
            /// for an empty list or a null reply. States are updated only when the reply has
            /// exactly one character per entry, '0' meaning logical 0 and any other character
            /// logical 1. On a length mismatch nothing changes, but true is still returned.
            /// </summary>
            public bool GetWatchList(ref List<IOMBit> bitList)
            {
                if (bitList.Count == 0) { return false; }

                m_parent.SendAndReceiveRaw("PLC_GetWatchList", out string response);
                if (response == null) { return false; }

                if (response.Length == bitList.Count)
                {
                    int j = 0;
                    foreach (IOMBit it in bitList)
                    {
                        it.state = (response[j++] == '0') ? IOState.IO_LOGICAL_0 : IOState.IO_LOGICAL_1;
                    }
                }
                return true;
            }
            /// <summary>
            /// Builds one letter plus number per entry, with no separators: {Input 5, Output 2,
            /// Memory 10} gives "PLC_SetWatchList_I5O2M10". UsbInput is encoded as 'I'. The reply
            /// carries the current states, and the result is true only when its length matches the
            /// list.
            /// </summary>
            public bool SetWatchList(ref List<IOMBit> bitList)
            {
                if (bitList.Count == 0) { return false; }

                StringBuilder cmd = new StringBuilder();
                cmd.Append("PLC_SetWatchList_");
                foreach (IOMBit it in bitList)
                {
                    switch (it.type)
                    {
                        case BitType.Input:
                        case BitType.UsbInput:
                            {
                                cmd.Append('I');
                                break;
                            }
                        case BitType.Memory:
                            {
                                cmd.Append('M');
                                break;
                            }
                        case BitType.Output:
                            {
                                cmd.Append('O');
                                break;
                            }
                    }
                    cmd.Append(it.number);
                }
                m_parent.SendAndReceiveRaw(cmd.ToString(), out string response);
                if (response.Length == bitList.Count)
                {
                    int j = 0;
                    foreach (IOMBit it in bitList)
                    {
                        it.state = (response[j++] == '0') ? IOState.IO_LOGICAL_0 : IOState.IO_LOGICAL_1;
                    }
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Reply characters are consumed only for UsbInput entries, in list order, skipping
            /// other types. The reply needs at least one character per UsbInput entry, or indexing
            /// throws.
            /// </summary>
            public bool GetUsbWatchList(ref List<IOMBit> bitList)
            {
                if (bitList.Count == 0) { return false; }

                m_parent.SendAndReceiveRaw("PLC_GetUsbWatchList", out string response);
                if (response == null) { return false; }

                int j = 0;
                foreach (IOMBit it in bitList)
                {
                    if (it.type == BitType.UsbInput)
                    {
                        it.state = (response[j++] == '0') ? IOState.IO_LOGICAL_0 : IOState.IO_LOGICAL_1;
                    }
                }
                return true;
            }
            /// <summary>
            /// Only UsbInput entries are sent: {UsbInput 3, Input 1, UsbInput 7} gives
            /// "PLC_SetUsbWatchList_U3U7". States are then read from the reply as in
            /// GetUsbWatchList.
            /// </summary>
            public bool SetUsbWatchList(ref List<IOMBit> bitList)
            {
                if (bitList.Count == 0) { return false; }

                StringBuilder cmd = new StringBuilder();
                cmd.Append("PLC_SetUsbWatchList_");
                foreach (IOMBit it in bitList)
                {
                    if (it.type == BitType.UsbInput)
                    {
                        cmd.Append('U');
                        cmd.Append(it.number);
                    }
                }
                m_parent.SendAndReceiveRaw(cmd.ToString(), out string response);
                int j = 0;
                foreach (IOMBit it in bitList)
                {
                    if (it.type == BitType.UsbInput)
                    {
                        it.state = (response[j++] == '0') ? IOState.IO_LOGICAL_0 : IOState.IO_LOGICAL_1;
                    }
                }
                return true;
            }
            /// <summary>
            /// Bit numbers are checked locally first: 0-1312 for all types, and at most 1024 for
            /// memory. Trace: (7, Output) sends "PLC_GetIoState_7_1"; reply token "SET" gives
            /// logical 1, "RESET" logical 0, anything else unknown. A UsbInput type adds no type
            /// digit. On a failed request the token is empty, so the state ends as unknown and the
            /// failing code is returned.
            /// </summary>
            private ReturnCode GetIoState(int bitNumber, BitType bitType, out IOState io_state)
            {
                if (bitNumber < 0 || bitNumber > 1312) { io_state = IOState.IO_INDEX_OUT_OF_RANGE; return ReturnCode.ERROR_INVALID_PLC_BIT_NUMBER; }
                if (bitType == BitType.Memory && bitNumber > 1024) { io_state = IOState.IO_INDEX_OUT_OF_RANGE; return ReturnCode.ERROR_INVALID_PLC_BIT_NUMBER; }

                string command = "PLC_GetIoState_" + bitNumber.ToString() + "_";
                switch (bitType)
                {
                    case BitType.Input:
                        {
                            command += "0";
                            break;
                        }
                    case BitType.Output:
                        {
                            command += "1";
                            break;
                        }
                    case BitType.Memory:
                        {
                            command += "2";
                            break;
                        }
                }
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS) { io_state = IOState.IO_STATE_UNKNOWN; }
                if (value == "SET")
                {
                    io_state = IOState.IO_LOGICAL_1;
                    return ret_code;
                }
                if (value == "RESET")
                {
                    io_state = IOState.IO_LOGICAL_0;
                    return ret_code;
                }
                io_state = IOState.IO_STATE_UNKNOWN;
                return ret_code;
            }
            /// <summary>
            /// Only Output and Memory bits can be forced, and the caller's number is 1-based.
            /// Trace: (1, Output, ForcedOn) passes the 1-80 check, is decremented to 0, and is sent
            /// as "PLC_SetIoForceState_0_1_1". ForceState is sent as 0, 1 or 2 in enum order.
            /// </summary>
            public ReturnCode SetIoForceState(int ioBit, BitType bitType, ForceState state)
            {
                if (bitType != BitType.Output && bitType != BitType.Memory) { return ReturnCode.ERROR_INVALID_PLC_BIT_TYPE; }
                if (ioBit < 1 || ioBit > 80) { return ReturnCode.ERROR_INVALID_PLC_BIT_NUMBER; }
                ioBit--; //VCP uses indices 0-79, not 1 - 80

                string command = "PLC_SetIoForceState_" + ioBit.ToString();
                switch (bitType)
                {
                    case BitType.Output:
                        {
                            command += "_1_";
                            break;
                        }
                    case BitType.Memory:
                        {
                            command += "_2_";
                            break;
                        }
                }
                switch (state)
                {
                    case ForceState.NotForced:
                        {
                            command += "0";
                            break;
                        }
                    case ForceState.ForcedOn:
                        {
                            command += "1";
                            break;
                        }
                    case ForceState.ForcedOff:
                        {
                            command += "2";
                            break;
                        }
                }
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Shared by SetInputInversionState and SetInputForceState. The input is 1-based, 1-80,
            /// and is sent 0-based. Trace: input 3 with inversion state 1 sends
            /// "PLC_SetInputInversionState_2_1".
            /// </summary>
            private ReturnCode SetInputOrForceState(int inputBit, int state, bool isForce)
            {
                if (inputBit < 1 || inputBit > 80) { return ReturnCode.ERROR_INVALID_PLC_BIT_NUMBER; }
                inputBit--;

                string command;
                if (isForce)
                {
                    command = "PLC_SetInputForceState_";
                }
                else
                {
                    command = "PLC_SetInputInversionState_";
                }
                command = command + inputBit.ToString() + "_" + state.ToString();
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Packs W, then FW, then DFW into the buffer from offset 8 using BitConverter, which
            /// uses the machine's byte order: W fills bytes 8-55, FW 56-99 and DFW 100-187.
            /// dataChanged is cleared before sending, so a failed send does not leave the data
            /// marked as pending. Only the exact reply line "SUCCESS" counts as success.
            /// </summary>
            private bool SendSkinningData()
            {
                skinningData.dataChanged = false;

                int index = 8;
                for (int i = 0; i < skinningData.W.Length; i++)
                {
                    byte[] tempBytes = BitConverter.GetBytes(skinningData.W[i]);
                    for (int j = 0; j < tempBytes.Length; j++)
                    {
                        skinningPacket[index++] = tempBytes[j];
                    }
                }
                for (int i = 0; i < skinningData.FW.Length; i++)
                {
                    byte[] tempBytes = BitConverter.GetBytes(skinningData.FW[i]);
                    for (int j = 0; j < tempBytes.Length; j++)
                    {
                        skinningPacket[index++] = tempBytes[j];
                    }
                }
                for (int i = 0; i < skinningData.DFW.Length; i++)
                {
                    byte[] tempBytes = BitConverter.GetBytes(skinningData.DFW[i]);
                    for (int j = 0; j < tempBytes.Length; j++)
                    {
                        skinningPacket[index++] = tempBytes[j];
                    }
                }

                string response;
                // Holding the shared mutex keeps the binary packet from interleaving with text
                // requests from other threads. The reply is read through a new StreamReader on the
                // pipe, and any exception becomes the same broken-pipe marker the text path uses.
                m_parent.m_mutex.WaitOne();
                try
                {
                    m_parent.m_system_pipe.Write(skinningPacket, 0, skinningPacket.Length);
                    response = new StreamReader(m_parent.m_system_pipe).ReadLine();
                }
                catch (Exception)
                { response = "PIPEISBROKEN"; }
                m_parent.m_mutex.ReleaseMutex();

                return response == "SUCCESS"; //Reply to skinning packet sent is normal but takes longer, don't use SendAndReceive
            }
            /// <summary>
            /// Index is 1-based, 1-12. doSend is fixed before the value changes, from
            /// sendImmediately or from an earlier unsent change. Trace: after a send, (1, 5, false)
            /// stores 5 and marks a change without sending; a following call with false sees the
            /// pending flag and sends both changes in one packet. Setting an unchanged value with
            /// sendImmediately still sends.
            /// </summary>
            public ReturnCode SetSkinningDataWord(int index, int value, bool sendImmediately = true)
            {
                if (index < 1 || index > skinningData.W.Length) { return ReturnCode.ERROR_INVALID_SKINNING_DATA_WORD_INDEX; }
                bool doSend = sendImmediately || skinningData.dataChanged;
                index--;
                if (skinningData.W[index] != value)
                {
                    skinningData.W[index] = value;
                    skinningData.dataChanged = true;
                }
                if (doSend)
                {
                    if (!SendSkinningData())
                    {
                        return ReturnCode.ERROR_PLC_SEND_SKINNING_DATA;
                    }
                    return ReturnCode.SUCCESS;
                }
                return ReturnCode.SUCCESS;
            }
            /// <summary>
            /// Reads the local copy only, with no pipe traffic, so it returns what this process
            /// last set, or 0 at first.
            /// </summary>
            public ReturnCode GetSkinningDataWord(int index, out int skinning_data_word)
            {
                if (index < 1 || index > skinningData.W.Length)
                {
                    skinning_data_word = 0;
                    return ReturnCode.ERROR_INVALID_SKINNING_DATA_WORD_INDEX;
                }
                index--;
                skinning_data_word = skinningData.W[index];
                return ReturnCode.SUCCESS;
            }
            /// <summary>
            /// Same deferral rule as SetSkinningDataWord, with indexes 1-11. Since NaN != NaN is
            /// true, storing NaN always counts as a change.
            /// </summary>
            public ReturnCode SetSkinningDataFloatWord(int index, float value, bool sendImmediately = true)
            {
                if (index < 1 || index > skinningData.FW.Length) { return ReturnCode.ERROR_INVALID_SKINNING_DATA_WORD_INDEX; }
                bool doSend = sendImmediately || skinningData.dataChanged;
                index--;
                if (skinningData.FW[index] != value)
                {
                    skinningData.FW[index] = value;
                    skinningData.dataChanged = true;
                }
                if (doSend)
                {
                    if (!SendSkinningData())
                    {
                        return ReturnCode.ERROR_PLC_SEND_SKINNING_DATA;
                    }
                    return ReturnCode.SUCCESS;
                }
                return ReturnCode.SUCCESS;
            }
            /// <summary>
            /// Local read; an index outside 1-11 gives NaN with the error code.
            /// </summary>
            public ReturnCode GetSkinningDataFloatWord(int index, out float float_word)
            {
                if (index < 1 || index > skinningData.FW.Length)
                {
                    float_word = float.NaN;
                    return ReturnCode.ERROR_INVALID_SKINNING_DATA_WORD_INDEX;
                }
                index--;
                float_word = skinningData.FW[index];
                return ReturnCode.SUCCESS;
            }
            /// <summary>
            /// Double version of the deferral rule, with indexes 1-11.
            /// </summary>
            public ReturnCode SetSkinningDataDoubleFloatWord(int index, double value, bool sendImmediately = true)
            {
                if (index < 1 || index > skinningData.DFW.Length) { return ReturnCode.ERROR_INVALID_SKINNING_DATA_WORD_INDEX; }
                bool doSend = sendImmediately || skinningData.dataChanged;
                index--;
                if (skinningData.DFW[index] != value)
                {
                    skinningData.DFW[index] = value;
                    skinningData.dataChanged = true;
                }
                if (doSend)
                {
                    if (!SendSkinningData())
                    {
                        return ReturnCode.ERROR_PLC_SEND_SKINNING_DATA;
                    }
                    return ReturnCode.SUCCESS;
                }
                return ReturnCode.SUCCESS;
            }
            /// <summary>
            /// Local read of the double copy; an index outside 1-11 gives NaN.
            /// </summary>
            public ReturnCode GetSkinningDataDoubleFloatWord(int index, out double word)
            {
                if (index < 1 || index > skinningData.DFW.Length)
                {
                    word = double.NaN;
                    return ReturnCode.ERROR_INVALID_SKINNING_DATA_WORD_INDEX;
                }
                index--;
                word = skinningData.DFW[index];
                return ReturnCode.SUCCESS;
            }
            /// <summary>
            /// Inverted is sent as 1, NotInverted as 0.
            /// </summary>
            public ReturnCode SetInputInversionState(int inputBit, InversionState state)
            {
                return SetInputOrForceState(inputBit, (state == InversionState.Inverted) ? 1 : 0, false);
            }
            /// <summary>
            /// ForceState goes in as its enum position: NotForced 0, ForcedOn 1, ForcedOff 2.
            /// </summary>
            public ReturnCode SetInputForceState(int inputBit, ForceState state)
            {
                return SetInputOrForceState(inputBit, (int)state, true);
            }
            /// <summary>
            /// Thin wrappers that fix the bit type for GetIoState, so the same 0-1312 range
            /// applies.
            /// </summary>
            public ReturnCode GetInputState(int bitNumber, out IOState input_state)
            {
                return GetIoState(bitNumber, BitType.Input, out input_state);
            }
            public ReturnCode GetOutputState(int bitNumber, out IOState io_state)
            {
                return GetIoState(bitNumber, BitType.Output, out io_state);
            }
            public ReturnCode GetMemoryState(int bitNumber, out IOState io_state)
            {
                return GetIoState(bitNumber, BitType.Memory, out io_state);
            }
            /// <summary>
            /// Boolean shortcut: true only for a successful reply that reads logical 1, so a
            /// failure and a logical 0 both return false.
            /// </summary>
            public bool GetMemoryState(int bitNumber)
            {
                if (GetMemoryState(bitNumber, out IOState tempState) != ReturnCode.SUCCESS
                    || tempState != IOState.IO_LOGICAL_1) { return false; }
                return true;
            }
            public bool GetInputState(int bitNumber)
            {
                if (GetInputState(bitNumber, out IOState tempState) != ReturnCode.SUCCESS
                    || tempState != IOState.IO_LOGICAL_1) { return false; }
                return true;
            }
            /// <summary>
            /// Same shortcut for outputs; it calls GetIoState directly instead of going through the
            /// wrapper.
            /// </summary>
            public bool GetOutputState(int bitNumber)
            {
                if (GetIoState(bitNumber, BitType.Output, out IOState tempState) != ReturnCode.SUCCESS
                    || tempState != IOState.IO_LOGICAL_1) { return false; }
                return true;
            }

            /// <summary>
            /// Returns the raw reply line; callers run FromString and then read the value from
            /// character 8 onwards themselves.
            /// </summary>
            private string GetPlcData(DataType type, int index)
            {
                string command = "PLC_GetData_";
                switch (type)
                {
                    case DataType.W:
                        {
                            command += "0_"; break;
                        }
                    case DataType.DW:
                        {
                            command += "1_"; break;
                        }
                    case DataType.FW:
                        {
                            command += "2_"; break;
                        }
                    case DataType.DFW:
                        {
                            command += "3_"; break;
                        }
                }
                command += index.ToString();

                m_parent.SendAndReceive(command, out string response);

                return response;
            }
            /// <summary>
            /// Index 1-88, sent 0-based. The value is everything after the first 8 characters, the
            /// length of "SUCCESS_", so an underscore inside the value is kept. Trace: index 5
            /// sends "PLC_GetData_0_4", and reply "SUCCESS_42" gives 42. int.Parse throws on a
            /// non-integer tail.
            /// </summary>
            public ReturnCode GetWordValue(int index, out int value) //1 - 88, 89 - 91 reserverd, 92 PID options, 93 scope skin event number, 94 - 104 scope offset, 105 - 1000 reserved
            {
                value = 0;
                if (index < 1 || index > 88)
                {
                    return ReturnCode.ERROR_OUT_OF_RANGE;
                }
                string result = GetPlcData(DataType.W, index - 1); // uses VCP indexes
                ReturnCode result_code = FromString(result);
                if (result_code == ReturnCode.SUCCESS)
                {
                    value = int.Parse(result.Substring(8));
                }
                return result_code;
            }
            /// <summary>
            /// Same scheme with a long, for indexes 1-22.
            /// </summary>
            public ReturnCode GetDoubleWordValue(int index, out long value)
            {
                value = 0;
                if (index < 1 || index > 22)
                {
                    return ReturnCode.ERROR_OUT_OF_RANGE;
                }
                string result = GetPlcData(DataType.DW, index - 1);
                ReturnCode result_code = FromString(result);
                if (result_code == ReturnCode.SUCCESS)
                {
                    value = long.Parse(result.Substring(8));
                }
                return result_code;
            }
            /// <summary>
            /// Float words, indexes 1-44, parsed with the invariant culture; value stays NaN unless
            /// the request succeeds.
            /// </summary>
            public ReturnCode GetFloatWordValue(int index, out float value)
            {
                value = float.NaN;
                if (index < 1 || index > 44)
                {
                    return ReturnCode.ERROR_OUT_OF_RANGE;
                }
                string result = GetPlcData(DataType.FW, index - 1);
                ReturnCode result_code = FromString(result);
                if (result_code == ReturnCode.SUCCESS)
                {
                    value = float.Parse(result.Substring(8), CultureInfo.InvariantCulture);
                }
                return result_code;
            }
            /// <summary>
            /// Double float words, indexes 1-22, with an invariant parse and NaN on any failure
            /// code.
            /// </summary>
            public ReturnCode GetDoubleFloatWordValue(int index, out double value)
            {
                value = double.NaN;
                if (index < 1 || index > 22)
                {
                    return ReturnCode.ERROR_OUT_OF_RANGE;
                }
                string result = GetPlcData(DataType.DFW, index - 1);
                ReturnCode result_code = FromString(result);
                if (result_code == ReturnCode.SUCCESS)
                {
                    value = double.Parse(result.Substring(8), CultureInfo.InvariantCulture);
                }
                return result_code;
            }
            /// <summary>
            /// Event number and state are sent unchecked.
            /// </summary>
            public ReturnCode SetSkinEventState(int eventNumber, int state)
            {
                string command = "PLC_SetSkinEventState_" + eventNumber.ToString() + "_" + state.ToString();
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Sends the enum's integer value. A success tail equal to 1 gives logical 1 and any
            /// other integer logical 0; on failure the state stays unknown.
            /// </summary>
            public ReturnCode GetPcSystemVariableBit(PcToMpuSysVarBit bit, out IOState state)
            {
                state = IOState.IO_STATE_UNKNOWN;
                string command = "PLC_GetPcSystemVariableBit_";

                command += ((int)bit).ToString();

                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code == ReturnCode.SUCCESS)
                {
                    state = (int.Parse(response.Substring(8)) == 1) ? IOState.IO_LOGICAL_1 : IOState.IO_LOGICAL_0;
                }
                return ret_code;
            }
            /// <summary>
            /// Same scheme as GetPcSystemVariableBit, with a different command and enum.
            /// </summary>
            public ReturnCode GetPlcSystemVariableBit(MpuToPcSysVarBit bit, out IOState state)
            {
                state = IOState.IO_STATE_UNKNOWN;
                string command = "PLC_GetPlcSystemVariableBit_";

                command += ((int)bit).ToString();

                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code == ReturnCode.SUCCESS)
                {
                    state = (int.Parse(response.Substring(8)) == 1) ? IOState.IO_LOGICAL_1 : IOState.IO_LOGICAL_0;
                }
                return ret_code;

            }
            /// <summary>
            /// State starts at 3 and stays there on failure; otherwise the tail after "SUCCESS_" is
            /// converted to int.
            /// </summary>
            public ReturnCode GetSkinEventState(int skin_event, out int state)
            {
                state = 3; //unknown state
                string command = "PLC_GetSkinEventState_";
                command += skin_event.ToString();

                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code == ReturnCode.SUCCESS)
                {
                    state = Convert.ToInt32(response.Substring(8));
                }
                return ret_code;
            }

            /// <summary>
            /// Passes save false, so "_0" is appended whatever the burst setting. The whole reply
            /// line, not a token, is parsed as ulong, so any non-numeric reply, including the
            /// broken-pipe marker, returns 0.
            /// </summary>
            public ulong GetVcpLedStates()
            {
                m_parent.SendAndReceive("PLC_GetVcpLedStates", out string response, false);
                return ulong.TryParse(response, out ulong returnValue) ? returnValue : 0;
            }
        }

        public Plc plc;

        /// <summary>
        /// Viewport size queries.
        /// </summary>
        public class Screen
        {
            private CNCPipe m_parent;
            public enum Viewport { VIEWPORT_ACTIVE_G_CODES, VIEWPORT_DRO, VIEWPORT_FKEY, VIEWPORT_MESSAGE }

            public Screen(CNCPipe parent)
            {
                m_parent = parent;
            }
            /// <summary>
            /// Maps each Viewport to its command word; an undefined value gives "UNKNOWN", which is
            /// still sent.
            /// </summary>
            private string ViewportString(Viewport viewport)
            {
                switch (viewport)
                {
                    case Viewport.VIEWPORT_ACTIVE_G_CODES:
                        {
                            return "ACTIVEGCODES";
                        }
                    case Viewport.VIEWPORT_DRO:
                        {
                            return "DRO";
                        }
                    case Viewport.VIEWPORT_MESSAGE:
                        {
                            return "MESSAGE";
                        }
                    case Viewport.VIEWPORT_FKEY:
                        {
                            return "FKEY";
                        }
                    default:
                        {
                            return "UNKNOWN";
                        }
                }
            }
            /// <summary>
            /// Splits once to drop the status, then splits the rest. Trace: "SUCCESS_800_600" gives
            /// "800_600", so width 800 and height 600. Convert.ToInt16 throws above 32767 or on
            /// non-numbers.
            /// </summary>
            public ReturnCode GetViewportInfo(Viewport viewport, out int width, out int height)
            {
                string command = "SVP_ScreenGetViewportInfo_" + ViewportString(viewport);
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    width = 0;
                    height = 0;
                }
                else
                {
                    string size = response.Split(new char[] { '_' }, 2)[1];
                    width = Convert.ToInt16(size.Split('_')[0]);
                    height = Convert.ToInt16(size.Split('_')[1]);
                }
                return ret_code;
            }
        }

        public Screen screen;

        /// <summary>
        /// Machine state queries and settings; its enums are also used by the Job line builders.
        /// </summary>
        public class State
        {
            private CNCPipe m_parent;

            public enum FeedHoldState { FEED_HOLD_ON, FEED_HOLD_OFF, UNKNOWN }
            public enum MdiState { IN_MDI, NOT_IN_MDI, UNKNOWN }
            public enum MoveMode { RAPID, LINEAR, CW_ARC, CCW_ARC, UNKNOWN }
            public enum PositioningMode { ABSOLUTE, INCREMENTAL, UNKNOWN }
            public enum UnitsOfMeasure { INCH_UNITS, METRIC_UNITS, UNKNOWN }
            public enum HomingType { JOG, HOMESWITCH, REFMARKHS, UNKNOWN }
            public enum ConsoleTypes { JOGBOARD, LEGACY, VIRTUAL, OFFLINE }
            /// <summary>
            /// This enum and CircularInterpolationDirection pick the G-code words written by
            /// Job.AddArc.
            /// </summary>
            public enum CircularInterpolationPlane { XY, ZX, YZ }
            public enum CircularInterpolationDirection { CLOCKWISE, COUNTERCLOCKWISE }
            public enum Value { MAX, MIN }

            public State(CNCPipe parent)
            {
                m_parent = parent;
            }
            /// <summary>
            /// Starts at 1024 x 768 and keeps those values unless the reply has exactly three
            /// underscore parts. "SUCCESS_1920_1080" gives 1920 x 1080, while "SUCCESS_1920" leaves
            /// the defaults with SUCCESS.
            /// </summary>
            public ReturnCode GetScreenSize(out int width, out int height)
            {
                string command = "STATE_GetScreenSize";
                width = 1024;
                height = 768;
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code == ReturnCode.SUCCESS)
                {
                    string[] dimensions = response.Split('_');
                    if (dimensions.Length == 3)
                    {
                        width = Convert.ToInt32(dimensions[1]);
                        height = Convert.ToInt32(dimensions[2]);
                    }
                }
                return ret_code;
            }
            /// <summary>
            /// Same defaults and three-part rule as GetScreenSize.
            /// </summary>
            public ReturnCode GetMonitorSize(out int width, out int height)
            {
                string command = "STATE_GetMonitorSize";
                width = 1024;
                height = 768;
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code == ReturnCode.SUCCESS)
                {
                    string[] dimensions = response.Split('_');
                    if (dimensions.Length == 3)
                    {
                        width = Convert.ToInt32(dimensions[1]);
                        height = Convert.ToInt32(dimensions[2]);
                    }
                }
                return ret_code;
            }
            /// <summary>
            /// Position starts at 0, 0 and follows the same three-part rule.
            /// </summary>
            public ReturnCode GetScreenPosition(out int x, out int y)
            {
                string command = "STATE_GetScreenPosition";
                x = 0;
                y = 0;
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code == ReturnCode.SUCCESS)
                {
                    string[] position = response.Split('_');
                    if (position.Length == 3)
                    {
                        x = Convert.ToInt32(position[1]);
                        y = Convert.ToInt32(position[2]);
                    }
                }
                return ret_code;
            }
            /// <summary>
            /// Needs exactly two parts; a non-integer revision is caught and reported as 0 with
            /// SUCCESS.
            /// </summary>
            public ReturnCode GetAcornBoardRevision(out int revision)
            {
                revision = 0;
                string command = "STATE_GetAcornBoardRevision";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code == ReturnCode.SUCCESS)
                {
                    string[] position = response.Split('_');
                    if (position.Length == 2)
                    {
                        try
                        {
                            revision = Convert.ToInt32(position[1]);
                        }
                        catch
                        {
                            revision = 0;
                        }
                    }
                }
                return ret_code;
            }
            /// <summary>
            /// Splits at most once, so underscores inside the path survive:
            /// "SUCCESS_C:\jobs\a_b.nc" gives "C:\jobs\a_b.nc", whereas FromString alone would stop
            /// at "C:\jobs\a".
            /// </summary>
            public ReturnCode GetFullPathJobNameCurrent(out string job_name)
            {
                string command = "STATE_GetFullPathJobNameCurrent";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    job_name = "";
                }
                else
                {
                    job_name = response.Split(new char[] { '_' }, 2)[1];
                }
                return ret_code;
            }
            public ReturnCode GetCurrentLineInfo(out int line_number, out int program_number, out int stack_level)
            {
                string command = "STATE_GetCurrentLineInfo";
                line_number = 0;
                program_number = 0;
                stack_level = 0;
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code == ReturnCode.SUCCESS)
                {
                    string[] info = response.Split(new char[] { '_' }, 4);
                    try
                    {
                        line_number = Int32.Parse(info[1]);
                        program_number = Int32.Parse(info[2]);
                        stack_level = Int32.Parse(info[3]);
                    }
                    catch (FormatException)
                    {
                        line_number = 0;
                        program_number = 0;
                        stack_level = 0;
                    }
                }
                return ret_code;
            }
            /// <summary>
            /// Everything after the status is split on underscores, one array entry per code.
            /// </summary>
            public ReturnCode GetActiveGCodes(out string[] active_g_codes)
            {
                string command = "STATE_GetActiveGCodes";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    active_g_codes = new string[0];
                }
                else
                {
                    string value = response.Split(new char[] { '_' }, 2)[1];
                    active_g_codes = value.Split('_');
                }
                return ret_code;
            }
            /// <summary>
            /// Only a failed request gives UNKNOWN; an unrecognised token is reported as
            /// FEED_HOLD_OFF.
            /// </summary>
            public ReturnCode GetFeedHoldState(out FeedHoldState feed_hold_state)
            {
                string command = "STATE_GetFeedHoldState";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    feed_hold_state = FeedHoldState.UNKNOWN;
                    return ret_code;
                }
                if (value == "FeedHoldOn")
                {
                    feed_hold_state = FeedHoldState.FEED_HOLD_ON;
                }
                else if (value == "FeedHoldOff")
                {
                    feed_hold_state = FeedHoldState.FEED_HOLD_OFF;
                }
                else
                {
                    feed_hold_state = FeedHoldState.FEED_HOLD_OFF;
                }
                return ret_code;
            }
            /// <summary>
            /// Like GetActiveGCodes, but any exception during the split, such as a reply with no
            /// underscore, gives an empty array while the code stays SUCCESS.
            /// </summary>
            public ReturnCode GetGCodeDisplay(out string[] g_code_display)
            {
                string command = "STATE_GetGCodeDisplay";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    g_code_display = new string[0];
                }
                else
                {
                    try
                    {
                        string value = response.Split(new char[] { '_' }, 2)[1];
                        g_code_display = value.Split('_');
                    }
                    catch (Exception)
                    {
                        g_code_display = new string[0];
                        return ret_code;
                    }
                }
                return ret_code;
            }
            /// <summary>
            /// Same single-split parsing as GetFullPathJobNameCurrent.
            /// </summary>
            public ReturnCode GetJobNameCurrent(out string job_name)
            {
                string command = "STATE_GetJobNameCurrent";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    job_name = "";
                }
                else
                {
                    job_name = response.Split(new char[] { '_' }, 2)[1];
                }
                return ret_code;
            }
            /// <summary>
            /// If loadcommand.txt exists at the fixed absolute path checked here, the job counts as
            /// running without a pipe request; RunCommand writes a file of that name when no cycle
            /// start is required. Otherwise a nonzero integer token means running, and a failed
            /// request means not running.
            /// </summary>
            internal bool CheckIfJobIsRunning()
            {
                if (System.IO.File.Exists("C:\\cncm\\loadcommand.txt")) { return true; }
                string command = "STATE_CheckIfJobIsRunning";
                m_parent.SendAndReceive(command, out string response);
                return FromString(response, out string value) == ReturnCode.SUCCESS && Convert.ToBoolean(Convert.ToInt32(value));
            }
            /// <summary>
            /// Uses the first two of up to four parts; a FormatException resets both to 0.
            /// </summary>
            public ReturnCode GetCurrentStackLevelZeroLineInfo(out int line_number, out int program_number)
            {
                string command = "STATE_GetCurrentStackLevelZeroLineInfo";
                line_number = 0;
                program_number = 0;
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code == ReturnCode.SUCCESS)
                {
                    string[] info = response.Split(new char[] { '_' }, 4);
                    try
                    {
                        line_number = Int32.Parse(info[1]);
                        program_number = Int32.Parse(info[2]);
                    }
                    catch (FormatException)
                    {
                        line_number = 0;
                        program_number = 0;
                    }
                }
                return ret_code;
            }
            /// <summary>
            /// Exact tokens "InMdi" and "NotInMdi"; anything else, or a failure, gives UNKNOWN.
            /// </summary>
            public ReturnCode GetMdiState(out MdiState mdi_state)
            {
                string command = "STATE_GetMdiState";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    mdi_state = MdiState.UNKNOWN;
                    return ret_code;
                }

                if (value == "InMdi")
                {
                    mdi_state = MdiState.IN_MDI;
                }
                else if (value == "NotInMdi")
                {
                    mdi_state = MdiState.NOT_IN_MDI;
                }
                else
                {
                    mdi_state = MdiState.UNKNOWN;
                }
                return ret_code;
            }
            /// <summary>
            /// Exact tokens RAPID, LINEAR, CW and CCW map to the four modes; any other gives
            /// UNKNOWN.
            /// </summary>
            public ReturnCode GetMoveMode(out MoveMode move_mode)
            {
                string command = "STATE_GetMoveMode";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    move_mode = MoveMode.UNKNOWN;
                    return ret_code;
                }
                if (value == "RAPID")
                {
                    move_mode = MoveMode.RAPID;
                    return ret_code;
                }
                if (value == "LINEAR")
                {
                    move_mode = MoveMode.LINEAR;
                    return ret_code;
                }
                if (value == "CW")
                {
                    move_mode = MoveMode.CW_ARC;
                    return ret_code;
                }
                if (value == "CCW")
                {
                    move_mode = MoveMode.CCW_ARC;
                    return ret_code;
                }
                move_mode = MoveMode.UNKNOWN;
                return ret_code;
            }
            /// <summary>
            /// ABSOLUTE and INCREMENTAL map directly; any other token gives UNKNOWN.
            /// </summary>
            public ReturnCode GetPositioningMode(out PositioningMode positioning_mode)
            {
                string command = "STATE_GetPositioningMode";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    positioning_mode = PositioningMode.UNKNOWN;
                    return ret_code;
                }
                if (value == "ABSOLUTE")
                {
                    positioning_mode = PositioningMode.ABSOLUTE;
                    return ret_code;
                }
                if (value == "INCREMENTAL")
                {
                    positioning_mode = PositioningMode.INCREMENTAL;
                    return ret_code;
                }
                positioning_mode = PositioningMode.UNKNOWN;
                return ret_code;
            }
            /// <summary>
            /// The code is not checked first. A failure leaves an empty token, so units become
            /// UNKNOWN and the failing code is returned.
            /// </summary>
            public ReturnCode GetUnitsOfMeasureDefault(out UnitsOfMeasure units)
            {
                string command = "STATE_GetUnitsOfMeasureDefault";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (value == "INCH")
                {
                    units = UnitsOfMeasure.INCH_UNITS;
                    return ret_code;
                }
                if (value == "METRIC")
                {
                    units = UnitsOfMeasure.METRIC_UNITS;
                    return ret_code;
                }
                units = UnitsOfMeasure.UNKNOWN;
                return ret_code;
            }
            /// <summary>
            /// Only INCH_UNITS selects imperial; METRIC_UNITS and UNKNOWN both send the metric
            /// command.
            /// </summary>
            private ReturnCode SetDefaultUnits(UnitsOfMeasure unitsOfMeasure)
            {
                string command;
                switch (unitsOfMeasure)
                {
                    case UnitsOfMeasure.INCH_UNITS:
                        {
                            command = "STATE_SetImperialUnits";
                            break;
                        }
                    default:
                        {
                            command = "STATE_SetMetricUnits";
                            break;
                        }
                }
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Same mapping, for the readout units.
            /// </summary>
            private ReturnCode SetDroUnits(UnitsOfMeasure unitsOfMeasure)
            {
                string command;
                switch (unitsOfMeasure)
                {
                    case UnitsOfMeasure.INCH_UNITS:
                        {
                            command = "STATE_SetDroImperialUnits";
                            break;
                        }
                    default:
                        {
                            command = "STATE_SetDroMetricUnits";
                            break;
                        }
                }
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// The public entry points fix the units argument for the private helpers.
            /// </summary>
            public ReturnCode SetImperialUnits()
            {
                return SetDefaultUnits(UnitsOfMeasure.INCH_UNITS);
            }
            public ReturnCode SetMetricUnits()
            {
                return SetDefaultUnits(UnitsOfMeasure.METRIC_UNITS);
            }
            public ReturnCode SetDroImperialUnits()
            {
                return SetDroUnits(UnitsOfMeasure.INCH_UNITS);
            }
            public ReturnCode SetDroMetricUnits()
            {
                return SetDroUnits(UnitsOfMeasure.METRIC_UNITS);
            }
            /// <summary>
            /// Checks the code first, then applies the same INCH/METRIC mapping as
            /// GetUnitsOfMeasureDefault.
            /// </summary>
            public ReturnCode GetUnitsOfMeasureDro(out UnitsOfMeasure units)
            {
                string command = "STATE_GetUnitsOfMeasureDro";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_value = FromString(response, out string value);
                if (ret_value != ReturnCode.SUCCESS)
                {
                    units = UnitsOfMeasure.UNKNOWN;
                    return ret_value;
                }
                if (value == "INCH")
                {
                    units = UnitsOfMeasure.INCH_UNITS;
                    return ret_value;
                }
                if (value == "METRIC")
                {
                    units = UnitsOfMeasure.METRIC_UNITS;
                    return ret_value;
                }
                units = UnitsOfMeasure.UNKNOWN;
                return ret_value;
            }
            /// <summary>
            /// Standard double getter pattern, with -999.9 as the failure value.
            /// </summary>
            public ReturnCode GetFeedrate(out double feedrate)
            {
                string command = "STATE_GetFeedrate";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_value = FromString(response, out string value);
                if (ret_value != ReturnCode.SUCCESS)
                {
                    feedrate = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out feedrate))
                {
                    ret_value = ReturnCode.ERROR_CONVERSION;
                    feedrate = -999.9;
                }
                return ret_value;
            }
            /// <summary>
            /// Spindle speed follows the same double pattern and -999.9 fallback.
            /// </summary>
            public ReturnCode GetSpindleSpeed(out double spindle_speed)
            {
                string command = "STATE_GetSpindleSpeed";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    spindle_speed = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out spindle_speed))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    spindle_speed = -999.9;
                }
                return ret_code;
            }
            public ReturnCode GetCurrentMachinePosition(out double[] machine_pos)
            {
                string command = "STATE_GetCurrentMachinePosition";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    machine_pos = new double[0];
                    return ret_code;
                }
                response = response.Substring(response.LastIndexOf('_') + 1);
                string[] pos_temp = response.Split(' ');
                machine_pos = new double[pos_temp.Count()];
                for (int i = 0; i < machine_pos.Count(); i++)
                {
                    machine_pos[i] = Convert.ToDouble(pos_temp[i], CultureInfo.InvariantCulture);
                }
                return ret_code;
            }
            /// <summary>
            /// Integer override value; -999 on failure.
            /// </summary>
            public ReturnCode GetFeedrateOverride(out int feedrate_override)
            {
                string command = "STATE_GetFeedrateOverride";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_value = FromString(response, out string value);
                if (ret_value != ReturnCode.SUCCESS)
                {
                    feedrate_override = -999;
                    return ret_value;
                }
                feedrate_override = Convert.ToInt32(value);
                return ret_value;
            }
            /// <summary>
            /// Same parsing as GetCurrentMachinePosition, for local coordinates.
            /// </summary>
            public ReturnCode GetCurrentLocalPosition(out double[] local_pos)
            {
                string command = "STATE_GetCurrentLocalPosition";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    local_pos = new double[0];
                    return ret_code;
                }
                response = response.Substring(response.LastIndexOf('_') + 1);
                string[] pos_temp = response.Split(' ');
                local_pos = new double[pos_temp.Count()];
                for (int i = 0; i < local_pos.Count(); i++)
                {
                    local_pos[i] = Convert.ToDouble(pos_temp[i], CultureInfo.InvariantCulture);
                }
                return ret_code;
            }
            /// <summary>
            /// Value selects the Max or Min command; an undefined Value returns ERROR_UNKNOWN
            /// without a request.
            /// </summary>
            public ReturnCode GetHighRangeSpindleSpeed(Value max_or_min, out double high_range_spindle_speed)
            {
                string command;
                switch (max_or_min)
                {
                    case Value.MAX:
                        {
                            command = "STATE_GetHighRangeSpindleSpeedMax";
                            break;
                        }
                    case Value.MIN:
                        {
                            command = "STATE_GetHighRangeSpindleSpeedMin";
                            break;
                        }
                    default:
                        {
                            high_range_spindle_speed = -999.99;
                            return ReturnCode.ERROR_UNKNOWN;
                        }
                }
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    high_range_spindle_speed = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out high_range_spindle_speed))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    high_range_spindle_speed = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// Setter mirror; the speed is appended in general format.
            /// </summary>
            public ReturnCode SetHighRangeSpindleSpeed(Value max_or_min, double value)
            {
                string command;
                switch (max_or_min)
                {
                    case Value.MAX:
                        {
                            command = "STATE_SetHighRangeSpindleSpeedMax_" + value.ToString(CultureInfo.InvariantCulture);
                            break;
                        }
                    case Value.MIN:
                        {
                            command = "STATE_SetHighRangeSpindleSpeedMin_" + value.ToString(CultureInfo.InvariantCulture);
                            break;
                        }
                    default:
                        {
                            return ReturnCode.ERROR_UNKNOWN;
                        }
                }
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// "0", "1" and "2" map to JOG, HOMESWITCH and REFMARKHS. Any other token gives UNKNOWN
            /// and turns a successful reply into ERROR_UNKNOWN.
            /// </summary>
            public ReturnCode GetMachineHomeAtPowerUp(out HomingType homing_type)
            {
                string command = "STATE_GetMachineHomeAtPowerUp";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    homing_type = HomingType.UNKNOWN;
                    return ret_code;
                }
                switch (value)
                {
                    case "0":
                        {
                            homing_type = HomingType.JOG;
                            break;
                        }
                    case "1":
                        {
                            homing_type = HomingType.HOMESWITCH;
                            break;
                        }
                    case "2":
                        {
                            homing_type = HomingType.REFMARKHS;
                            break;
                        }
                    default:
                        {
                            homing_type = HomingType.UNKNOWN;
                            return ReturnCode.ERROR_UNKNOWN;
                        }

                }
                return ret_code;
            }
            /// <summary>
            /// Only the exact token "true" gives true.
            /// </summary>
            public ReturnCode GetJogState(out bool jog_state)
            {
                string command = "STATE_GetJogState";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_value = FromString(response, out string value);
                if (ret_value != ReturnCode.SUCCESS)
                {
                    jog_state = false;
                    return ret_value;
                }
                if (value == "true")
                {
                    jog_state = true;
                }
                else
                {
                    jog_state = false;
                }
                return ret_value;
            }
            /// <summary>
            /// Each homing type has its own command with no argument; UNKNOWN returns ERROR_UNKNOWN
            /// without sending.
            /// </summary>
            public ReturnCode SetMachineHomeAtPowerUp(HomingType homing_type)
            {
                string command;
                switch (homing_type)
                {
                    case HomingType.HOMESWITCH:
                        {
                            command = "STATE_SetHomingTypeHomeSwitch";
                            break;
                        }
                    case HomingType.JOG:
                        {
                            command = "STATE_SetHomingTypeJog";
                            break;
                        }
                    case HomingType.REFMARKHS:
                        {
                            command = "STATE_SetHomingTypeRefMarkHS";
                            break;
                        }
                    default:
                        {
                            return ReturnCode.ERROR_UNKNOWN;
                        }
                }
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Both coordinates in general format: (1.5, -2) sends
            /// "STATE_SetPlasmaInterruptPoint_1.5_-2".
            /// </summary>
            public ReturnCode SetPlasmaInterruptPoint(double interrupt_x, double interrupt_y)
            {
                string command = "STATE_SetPlasmaInterruptPoint_" + interrupt_x.ToString(CultureInfo.InvariantCulture) + "_" + interrupt_y.ToString(CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// The token is returned as a string of bit characters; on failure the output is 32
            /// characters, all '1'.
            /// </summary>
            public ReturnCode GetUsbInputInversions(out string inversionBits)
            {
                string command = "STATE_GetUsbInputInversions";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    inversionBits = "11111111111111111111111111111111";
                    return ret_code;
                }
                else
                {
                    inversionBits = value;
                }
                return ret_code;
            }
            /// <summary>
            /// The characters are joined as given, with no length or content check.
            /// </summary>
            public ReturnCode SetUsbInputInversions(char[] inputInversions)
            {
                string bits = new String(inputInversions);
                string command = "STATE_SetUsbInputInversions_" + bits;
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// The input number is sent unchecked.
            /// </summary>
            public ReturnCode ToggleUsbInputInversionBit(int inpNum)
            {
                // inpNum 0 - 31
                string command = "STATE_ToggleUsbInputInversionBit_" + inpNum.ToString();
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }

            /// <summary>
            /// The output always has two entries; each character of the token sets one, '1' meaning
            /// true. Missing characters leave false, and a token longer than two characters indexes
            /// past the array and throws.
            /// </summary>
            public ReturnCode GetUsbOnlineBits(out bool[] onlineBits)
            {
                string command = "STATE_GetUsbOnlineBits";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                onlineBits = new bool[2];
                if (ret_code != ReturnCode.SUCCESS)
                {
                    onlineBits[0] = onlineBits[1] = false;
                }
                else
                {
                    for (int i = 0; i < value.Length; ++i)
                    {
                        onlineBits[i] = value[i] == '1';
                    }
                }
                return ret_code;
            }
            /// <summary>
            /// Only the exact token "true" gives true; failures report false.
            /// </summary>
            public ReturnCode IsPCPoweringOff(out bool isPCPoweringOff)
            {
                string command = "STATE_IsPCPoweringOff";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    isPCPoweringOff = false;
                    return ret_code;
                }
                else if (value == "true")
                {
                    isPCPoweringOff = true;
                    return ret_code;
                }
                isPCPoweringOff = false;
                return ret_code;
            }
            /// <summary>
            /// A failed request reports restricted (true); otherwise any nonzero integer means
            /// restricted.
            /// </summary>
            public ReturnCode IsAPIRestricted(out bool apiRestricted)
            {
                // This is used to check if the expected cycle start method is used to accept commands via the API / Pipe 
                // (if the API is in restricted mode and a command is requested, either use cycle start button or render "E-stop" then "System Reset")
                // Settable in the CNC configuration menu
                string command = "STATE_IsAPIRestricted";

                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    apiRestricted = true;
                    return ret_code;
                }
                apiRestricted = Convert.ToBoolean(Convert.ToInt32(value));
                return ret_code;
            }
            /// <summary>
            /// The integer is cast, so 0-3 map to JOGBOARD, LEGACY, VIRTUAL and OFFLINE; a failure
            /// reports OFFLINE.
            /// </summary>
            public ReturnCode GetConsoleType(out ConsoleTypes consoleType)
            {
                string command = "STATE_GetConsoleType";

                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    consoleType = ConsoleTypes.OFFLINE;
                    return ret_code;
                }
                consoleType = (ConsoleTypes)Convert.ToInt32(value);
                return ret_code;
            }
            /// <summary>
            /// Sends the enum position: VIRTUAL becomes "STATE_SetConsoleType_2".
            /// </summary>
            public ReturnCode SetConsoleType(ConsoleTypes consoleType)
            {
                string command = "STATE_SetConsoleType_" + (int)consoleType;
                m_parent.SendAndReceive(command, out string response);
                return FromString(response, out string value);
            }
        }

        public State state;

        /// <summary>
        /// System information, unlock level, expansion device counts and license import.
        /// </summary>
        public class Sys
        {
            private CNCPipe m_parent;
            /// <summary>
            /// GetMachineType maps reply words onto these; EMULATOR is chosen by the word DEMO.
            /// </summary>
            public enum MachineTypes { ACORN = 0, ACORNSIX, HICKORY, OAK, ALLINONEDC, EMULATOR, UNKNOWN }
            public enum UnlockVersions
            {
                UNKNOWN = 0, FREE_MILL, PRO_MILL, ULTIMATE_MILL, FREE_LATHE, PRO_LATHE, ULTIMATE_LATHE, FREE_ROUTER,
                PRO_ROUTER, ULTIMATE_ROUTER, FREE_PLASMA, PRO_PLASMA, ULTIMATE_PLASMA
            }
            /// <summary>
            /// DeviceNumber is nullable, but GetEth1616DevicesFromString adds only entries where
            /// both the address and the number parsed.
            /// </summary>
            public struct Ether1616Device
            {
                public IPAddress IP { get; set; }
                public int? DeviceNumber { get; set; }
            }

            public Sys(CNCPipe parent)
            {
                m_parent = parent;
            }

            /// <summary>
            /// The token after the status names the machine kind, and ParseUnlockVersion reads the
            /// tier from the third part. Trace: "SUCCESS_MILL_PRO" gives PRO_MILL, and
            /// "SUCCESS_LATHE" gives FREE_LATHE. The code is not checked first, so a failure falls
            /// through to UNKNOWN with the failing code.
            /// </summary>
            public ReturnCode GetUnlockVersion(out UnlockVersions unlocks)
            {
                string command = "SYS_GET_GetUnlockVersion";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (value == "PLASMA")
                {
                    int ver = ParseUnlockVersion(response);
                    if (ver == 1)
                    {
                        unlocks = UnlockVersions.PRO_PLASMA;
                        return ret_code;
                    }
                    else if (ver == 2)
                    {
                        unlocks = UnlockVersions.ULTIMATE_PLASMA;
                        return ret_code;
                    }
                    else
                    {
                        unlocks = UnlockVersions.FREE_PLASMA;
                        return ret_code;
                    }
                }
                if (value == "MILL")
                {
                    int ver = ParseUnlockVersion(response);
                    if (ver == 1)
                    {
                        unlocks = UnlockVersions.PRO_MILL;
                        return ret_code;
                    }
                    else if (ver == 2)
                    {
                        unlocks = UnlockVersions.ULTIMATE_MILL;
                        return ret_code;
                    }
                    else
                    {
                        unlocks = UnlockVersions.FREE_MILL;
                        return ret_code;
                    }
                }
                if (value == "ROUTER")
                {
                    int ver = ParseUnlockVersion(response);
                    if (ver == 1)
                    {
                        unlocks = UnlockVersions.PRO_ROUTER;
                        return ret_code;
                    }
                    else if (ver == 2)
                    {
                        unlocks = UnlockVersions.ULTIMATE_ROUTER;
                        return ret_code;
                    }
                    else
                    {
                        unlocks = UnlockVersions.FREE_ROUTER;
                        return ret_code;
                    }
                }
                if (value == "LATHE")
                {
                    int ver = ParseUnlockVersion(response);
                    if (ver == 1)
                    {
                        unlocks = UnlockVersions.PRO_LATHE;
                        return ret_code;
                    }
                    else if (ver == 2)
                    {
                        unlocks = UnlockVersions.ULTIMATE_LATHE;
                        return ret_code;
                    }
                    else
                    {
                        unlocks = UnlockVersions.FREE_LATHE;
                        return ret_code;
                    }
                }
                unlocks = UnlockVersions.UNKNOWN;
                return ret_code;
            }
            /// <summary>
            /// Reads the third underscore part: PRO gives 1, ULTIMATE gives 2, and anything else,
            /// or no third part, gives 0, which the caller treats as the free tier.
            /// </summary>
            private int ParseUnlockVersion(string response)
            {
                string[] arr = response.Split('_');
                string mode = "";
                if (arr.Length > 2)
                {
                    mode = arr[2];
                }
                if (mode == "PRO")
                {
                    return 1;
                }
                else if (mode == "ULTIMATE")
                {
                    return 2;
                }
                // no mode or default to free mode
                return 0;
            }
            /// <summary>
            /// Integer identifier, 0 on failure; Convert.ToInt64 throws on a non-integer token.
            /// </summary>
            public ReturnCode GetSystemIdentifier(out long identifier)
            {
                string command = "SYS_GET_GetSystemIdentifier";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    identifier = 0;
                    return ret_code;
                }
                identifier = Convert.ToInt64(value);
                return ret_code;
            }
            /// <summary>
            /// Word-by-word mapping without checking the code first; an unknown word or a failure
            /// gives UNKNOWN.
            /// </summary>
            public ReturnCode GetMachineType(out MachineTypes machine)
            {
                string command = "SYS_GET_GetMachineType";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (value == "ACORN")
                {
                    machine = MachineTypes.ACORN;
                    return ret_code;
                }
                if (value == "ACORNSIX")
                {
                    machine = MachineTypes.ACORNSIX;
                    return ret_code;
                }
                if (value == "HICKORY")
                {
                    machine = MachineTypes.HICKORY;
                    return ret_code;
                }
                if (value == "OAK")
                {
                    machine = MachineTypes.OAK;
                    return ret_code;
                }
                if (value == "ALLINONEDC")
                {
                    machine = MachineTypes.ALLINONEDC;
                    return ret_code;
                }
                if (value == "DEMO")
                {
                    machine = MachineTypes.EMULATOR;
                    return ret_code;
                }
                machine = MachineTypes.UNKNOWN;
                return ret_code;
            }
            /// <summary>
            /// Returns only the code; the reply token is discarded.
            /// </summary>
            public ReturnCode ExitSoftware()
            {
                string command = "SYS_GET_ExitSoftware";
                m_parent.SendAndReceive(command, out string response);
                return FromString(response, out string value);
            }
            /// <summary>
            /// A reply that contains FAILED gives zero devices with whatever code FromString
            /// assigned; otherwise the token is the count.
            /// </summary>
            public ReturnCode GetPLCEXP1616NumberofDevices(out int number_of_devices)
            {
                string command = "SYS_GET_PLCEXP1616NumberofDevices";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS || response.Contains("FAILED"))
                {
                    number_of_devices = 0;
                    return ret_code;
                }
                number_of_devices = Convert.ToInt32(value);
                return ret_code;
            }
            /// <summary>
            /// Same counting logic as GetPLCEXP1616NumberofDevices, with a different command.
            /// </summary>
            public ReturnCode GetECAT1616NumberOfDevices(out int number_of_devices)
            {
                string command = "SYS_GET_ECAT1616NumberOfDevices";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS || response.Contains("FAILED"))
                {
                    number_of_devices = 0;
                    return ret_code;
                }
                number_of_devices = Convert.ToInt32(value);
                return ret_code;
            }
            /// <summary>
            /// The device list is parsed from the token even when the request failed; an empty
            /// token gives an empty list. Because FromString stops at the first underscore, the
            /// list comes only from that one token.
            /// </summary>
            public ReturnCode GetEther1616DeviceInfo(out List<Ether1616Device> devices)
            {
                string command = "SYS_GET_Ether1616DeviceInfo";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode retCode = FromString(response, out string returnValue);
                devices = GetEth1616DevicesFromString(returnValue);
                return retCode;
            }
            /// <summary>
            /// Raw request. Convert.ToBoolean(string) accepts "True" or "False" in any case and
            /// throws on "1" or "0".
            /// </summary>
            public ReturnCode IsENCEXP12Connected(out bool encexp12Connected)
            {
                string command = "SYS_GET_IsENCEXP12Connected";
                m_parent.SendAndReceiveRaw(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                encexp12Connected = ret_code == ReturnCode.SUCCESS && Convert.ToBoolean(value);
                return ret_code;
            }
            /// <summary>
            /// Devices are separated by '-', and each holds an address number and a device number
            /// separated by ','. Empty pieces, pieces with fewer than two fields, and pieces where
            /// either field fails to parse are skipped.
            /// </summary>
            private List<Ether1616Device> GetEth1616DevicesFromString(string value)
            {
                string[] deviceStrings = value.Split('-');
                List<Ether1616Device> deviceList = new List<Ether1616Device>();
                foreach (string deviceString in deviceStrings)
                {
                    if (deviceString != String.Empty)
                    {
                        string[] DeviceComponents = deviceString.Split(',');
                        if (DeviceComponents.Length > 1)
                        {
                            IPAddress IP = ParseEther1616DeviceAddress(DeviceComponents[0]);
                            int? devicenum = ParseEther1616DeviceNumber(DeviceComponents[1]);
                            if (IP != null && devicenum != null)
                            {
                                deviceList.Add(new Ether1616Device
                                {
                                    IP = IP,
                                    DeviceNumber = devicenum
                                });
                            }
                        }
                    }
                }
                return deviceList;
            }
            /// <summary>
            /// The address arrives as an integer; the IPAddress(long) constructor throws for a
            /// value outside 0 to 0xFFFFFFFF, such as a negative number.
            /// </summary>
            private IPAddress ParseEther1616DeviceAddress(string value)
            {
                if (Int64.TryParse(value, out Int64 ip))
                {
                    return new IPAddress(ip);
                }
                return null;
            }
            /// <summary>
            /// Returns null rather than throwing for a non-integer device number.
            /// </summary>
            private int? ParseEther1616DeviceNumber(string value)
            {
                if (Int32.TryParse(value, out Int32 devnum))
                {
                    return devnum;
                }
                return null;
            }
            /// <summary>
            /// Raw request; the serial number is the token after the status, or empty on failure.
            /// </summary>
            public ReturnCode GetSerialNumber(out string serialNumber)
            {
                string command = "SYS_GET_GetSerialNumber";
                m_parent.SendAndReceiveRaw(command, out string response);
                return FromString(response, out serialNumber);
            }
            /// <summary>
            /// A null or empty path returns ERROR_LICENSE_GENERAL_FAILURE without a request;
            /// otherwise the path is appended verbatim.
            /// </summary>
            public ReturnCode ImportLicense(string licensePath)
            {
                ReturnCode ret_code;
                string command = "SYS_SET_ImportLicense_";
                if (!string.IsNullOrEmpty(licensePath))
                {
                    command += licensePath;
                    m_parent.SendAndReceiveRaw(command, out string response);
                    ret_code = FromString(response);
                }
                else
                {
                    ret_code = ReturnCode.ERROR_LICENSE_GENERAL_FAILURE;
                }
                return ret_code;
            }
        }

        public Sys system;

        /// <summary>
        /// Tool table access, either for the current tool or by tool number T.
        /// </summary>
        public class Tool
        {
            private CNCPipe m_parent;

            public enum Coolant { OFF, MIST, FLOOD, UNKNOWN }
            /// <summary>
            /// Fields of one tool table row; GetToolLibrary fills every field and SetToolLibrary
            /// sends every field.
            /// </summary>
            public struct Info
            {
                public int number;
                public int bin;
                public int h_number;
                public double height_offset;
                public int d_number;
                public double diameter_offset;
                public Coolant coolant;
                public SpindleDirection spindle_direction;
                public int spindle_speed;
                public string description;
            }
            /// <summary>
            /// Member names of this enum and Coolant are sent as text by SetSpindleDirection,
            /// SetCoolant and SetToolLibrary.
            /// </summary>
            public enum SpindleDirection { OFF, CW, CCW, UNKNOWN }
            public enum ToolWearAdjustmentType { TOOL_WEAR_ADJUSTMENT_X, TOOL_WEAR_ADJUSTMENT_Z }

            public Tool(CNCPipe parent)
            {
                m_parent = parent;
            }
            /// <summary>
            /// Current tool number; -999 on failure, and a non-integer token throws.
            /// </summary>
            public ReturnCode GetToolNumber(out int tool_number)
            {
                string command = "TOOL_GetToolNumber";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_value = FromString(response, out string value);
                if (ret_value != ReturnCode.SUCCESS)
                {
                    tool_number = -999;
                    return ret_value;
                }
                tool_number = Convert.ToInt32(value);
                return ret_value;
            }
            public ReturnCode GetCurrentHeightOffsetNumber(out int height_offset_number)
            {
                string command = "TOOL_GetCurrentHeightOffsetNumber";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_value = FromString(response, out string value);
                if (ret_value != ReturnCode.SUCCESS)
                {
                    height_offset_number = -999;
                    return ret_value;
                }
                height_offset_number = Convert.ToInt32(value);
                return ret_value;
            }
            /// <summary>
            /// Fills a row for the current tool by calling nine getters in turn, one request each.
            /// The return codes are ignored, so a failed field keeps that getter's failure value.
            /// number is not filled and stays 0.
            /// </summary>
            public Info GetToolInfo()
            {
                Info ToolInfo = new Info();
                GetToolBin(out ToolInfo.bin);
                GetToolHNumber(out ToolInfo.h_number);
                GetHeightOffsetAmount(out ToolInfo.height_offset);
                GetToolDNumber(out ToolInfo.d_number);
                GetDiameterOffsetAmount(out ToolInfo.diameter_offset);
                GetCoolant(out ToolInfo.coolant);
                GetToolSpindleDirection(out ToolInfo.spindle_direction);
                GetToolSpindleSpeed(out ToolInfo.spindle_speed);
                GetToolDescription(out ToolInfo.description);
                return ToolInfo;
            }
            /// <summary>
            /// Per-tool version. The H and D numbers are read first and then used to look up the
            /// height and diameter amounts, so those two requests depend on the earlier results.
            /// number is left at 0 here too.
            /// </summary>
            public Info GetToolInfo(int T)
            {
                Info ToolInfo = new Info();
                GetToolBin(T, out ToolInfo.bin);
                GetToolHNumber(T, out ToolInfo.h_number);
                GetHeightOffsetAmount(ToolInfo.h_number, out ToolInfo.height_offset);
                GetToolDNumber(T, out ToolInfo.d_number);
                GetDiameterOffsetAmount(ToolInfo.d_number, out ToolInfo.diameter_offset);
                GetCoolant(T, out ToolInfo.coolant);
                GetToolSpindleDirection(T, out ToolInfo.spindle_direction);
                GetToolSpindleSpeed(T, out ToolInfo.spindle_speed);
                GetToolDescription(T, out ToolInfo.description);
                return ToolInfo;
            }
            /// <summary>
            /// One request for the whole table. The first 8 characters, the length of "SUCCESS_",
            /// are removed, and the rest is split on the three-character separator backslash, 'a',
            /// ':'. Each remaining piece has ten underscore fields: number, bin, H number, height
            /// offset, D number, diameter offset, coolant code, spindle code, speed, description.
            /// </summary>
            public ReturnCode GetToolLibrary(out System.Collections.Generic.List<Info> ToolLibrary)
            {
                string command = "TOOL_GetToolLibrary";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_value = FromString(response);
                Info singleTool = new Info();
                System.Collections.Generic.List<Info> Library = new System.Collections.Generic.List<Info>();
                response = response.Remove(0, 8);
                System.Collections.Generic.List<string> Tools = response.Split(new string[] { "\\a:" }, StringSplitOptions.None).ToList();
                if (Tools.Count == 0)
                {
                    ToolLibrary = Library;
                    return ReturnCode.ERROR_UNKNOWN;
                }
                // Drops the piece ahead of the first separator. Trace:
                // "SUCCESS_\a:1_2_1_0.5_1_0.25_9_3_1000_Drill" leaves "\a:1_...", which splits
                // into {"", "1_2_..."} and yields tool 1 in bin 2, coolant OFF, spindle CW, speed
                // 1000, description Drill.
                Tools.RemoveAt(0);
                for (int i = 0; i < Tools.Count; i++)
                {
                    System.Collections.Generic.List<string> toolinfo = Tools[i].Split('_').ToList();
                    singleTool.number = Convert.ToInt32(toolinfo[0]);
                    singleTool.bin = Convert.ToInt32(toolinfo[1]);
                    singleTool.h_number = Convert.ToInt32(toolinfo[2]);
                    singleTool.height_offset = Convert.ToDouble(toolinfo[3], CultureInfo.InvariantCulture);
                    singleTool.d_number = Convert.ToInt32(toolinfo[4]);
                    singleTool.diameter_offset = Convert.ToDouble(toolinfo[5], CultureInfo.InvariantCulture);
                    // Coolant codes 7, 8 and 9 map to MIST, FLOOD and OFF, and any other code to
                    // UNKNOWN. The spindle codes below, 3, 4 and 5, map to CW, CCW and OFF.
                    if (Convert.ToInt32(toolinfo[6]) == 7)
                    {
                        singleTool.coolant = Coolant.MIST;
                    }
                    else if (Convert.ToInt32(toolinfo[6]) == 8)
                    {
                        singleTool.coolant = Coolant.FLOOD;
                    }
                    else if (Convert.ToInt32(toolinfo[6]) == 9)
                    {
                        singleTool.coolant = Coolant.OFF;
                    }
                    else
                    {
                        singleTool.coolant = Coolant.UNKNOWN;
                    }
                    if (Convert.ToInt32(toolinfo[7]) == 3)
                    {
                        singleTool.spindle_direction = SpindleDirection.CW;
                    }
                    else if (Convert.ToInt32(toolinfo[7]) == 4)
                    {
                        singleTool.spindle_direction = SpindleDirection.CCW;
                    }
                    else if (Convert.ToInt32(toolinfo[7]) == 5)
                    {
                        singleTool.spindle_direction = SpindleDirection.OFF;
                    }
                    else
                    {
                        singleTool.spindle_direction = SpindleDirection.UNKNOWN;
                    }
                    singleTool.spindle_speed = Convert.ToInt32(toolinfo[8]);
                    singleTool.description = toolinfo[9];
                    // Info is a struct, so Add stores a copy; reusing singleTool for the next row
                    // does not alter rows already added.
                    Library.Add(singleTool);
                }
                ToolLibrary = Library;
                return ret_value;
            }

            /// <summary>
            /// The token is unescaped: "&amp;#10;" becomes a line feed and "&amp;#13;" a carriage
            /// return, reversing SetToolDescription. Only the text up to the next underscore is
            /// returned.
            /// </summary>
            public ReturnCode GetToolDescription(out string description)
            {
                string command = "TOOL_GetToolDescription";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    description = "";
                }
                else
                {
                    description = value;
                }
                description = description.Replace("&#10;", "\n");
                description = description.Replace("&#13;", "\r");
                return ret_code;
            }
            /// <summary>
            /// Indexed form; the same unescaping and underscore cut-off apply.
            /// </summary>
            public ReturnCode GetToolDescription(int i, out string description)
            {
                string command = "TOOL_GetToolDescription_" + i.ToString();
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    description = "";
                }
                else
                {
                    description = value;
                }
                description = description.Replace("&#10;", "\n");
                description = description.Replace("&#13;", "\r");
                return ret_code;
            }

            /// <summary>
            /// Uses SendAndReceiveRaw, unlike the indexed overload, so this request carries no save
            /// flag.
            /// </summary>
            public ReturnCode GetHeightOffsetAmount(out double height_offset_amount)
            {
                string command = "TOOL_GetHeightOffsetAmount";
                m_parent.SendAndReceiveRaw(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    height_offset_amount = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out height_offset_amount))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    height_offset_amount = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// GetToolInfo(T) passes the h_number it read as H; the value is sent unchecked.
            /// </summary>
            public ReturnCode GetHeightOffsetAmount(int H, out double height_offset_amount)
            {
                string command = "TOOL_GetHeightOffsetAmount_" + H.ToString();
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    height_offset_amount = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out height_offset_amount))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    height_offset_amount = -999.9;
                }
                return ret_code;
            }

            /// <summary>
            /// Current-tool diameter amount; standard double pattern.
            /// </summary>
            public ReturnCode GetDiameterOffsetAmount(out double diameter_offset_amount)
            {
                string command = "TOOL_GetDiameterOffsetAmount";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    diameter_offset_amount = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out diameter_offset_amount))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    diameter_offset_amount = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// GetToolInfo(T) passes the d_number it read as D.
            /// </summary>
            public ReturnCode GetDiameterOffsetAmount(int D, out double diameter_offset_amount)
            {
                string command = "TOOL_GetDiameterOffsetAmount_" + D.ToString();
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    diameter_offset_amount = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out diameter_offset_amount))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    diameter_offset_amount = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// Integer speed; -999 on failure.
            /// </summary>
            public ReturnCode GetToolSpindleSpeed(out int tool_spindle_speed)
            {
                string command = "TOOL_GetSpindleSpeed";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    tool_spindle_speed = -999;
                    return ret_code;
                }
                tool_spindle_speed = Convert.ToInt32(value);
                return ret_code;
            }
            public ReturnCode GetToolSpindleSpeed(int T, out int tool_spindle_speed)
            {
                string command = "TOOL_GetSpindleSpeed_" + T.ToString();
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    tool_spindle_speed = -999;
                    return ret_code;
                }
                tool_spindle_speed = Convert.ToInt32(value);
                return ret_code;
            }
            /// <summary>
            /// Exact tokens OFF, MIST and FLOOD map directly, unlike the numeric codes in
            /// GetToolLibrary; anything else gives UNKNOWN.
            /// </summary>
            public ReturnCode GetCoolant(out Coolant coolant)
            {
                string command = "TOOL_GetCoolant";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_value = FromString(response, out string value);
                if (ret_value != ReturnCode.SUCCESS)
                {
                    coolant = Coolant.UNKNOWN;
                    return ret_value;
                }
                if (value == "OFF")
                {
                    coolant = Coolant.OFF;
                    return ret_value;
                }
                if (value == "MIST")
                {
                    coolant = Coolant.MIST;
                    return ret_value;
                }
                if (value == "FLOOD")
                {
                    coolant = Coolant.FLOOD;
                    return ret_value;
                }
                coolant = Coolant.UNKNOWN;
                return ret_value;
            }
            public ReturnCode GetCoolant(int T, out Coolant coolant)
            {
                string command = "TOOL_GetCoolant_" + T.ToString();
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_value = FromString(response, out string value);
                if (ret_value != ReturnCode.SUCCESS)
                {
                    coolant = Coolant.UNKNOWN;
                    return ret_value;
                }
                if (value == "OFF")
                {
                    coolant = Coolant.OFF;
                    return ret_value;
                }
                if (value == "MIST")
                {
                    coolant = Coolant.MIST;
                    return ret_value;
                }
                if (value == "FLOOD")
                {
                    coolant = Coolant.FLOOD;
                    return ret_value;
                }
                coolant = Coolant.UNKNOWN;
                return ret_value;
            }
            /// <summary>
            /// Exact tokens OFF, CW and CCW; anything else gives UNKNOWN.
            /// </summary>
            public ReturnCode GetToolSpindleDirection(out SpindleDirection spindle_direction)
            {
                string command = "TOOL_GetSpindleDirection";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_value = FromString(response, out string value);
                if (ret_value != ReturnCode.SUCCESS)
                {
                    spindle_direction = SpindleDirection.UNKNOWN;
                    return ret_value;
                }
                if (value == "OFF")
                {
                    spindle_direction = SpindleDirection.OFF;
                    return ret_value;
                }
                if (value == "CW")
                {
                    spindle_direction = SpindleDirection.CW;
                    return ret_value;
                }
                if (value == "CCW")
                {
                    spindle_direction = SpindleDirection.CCW;
                    return ret_value;
                }
                spindle_direction = SpindleDirection.UNKNOWN;
                return ret_value;
            }
            public ReturnCode GetToolSpindleDirection(int T, out SpindleDirection spindle_direction)
            {
                string command = "TOOL_GetSpindleDirection_" + T.ToString();
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_value = FromString(response, out string value);
                if (ret_value != ReturnCode.SUCCESS)
                {
                    spindle_direction = SpindleDirection.UNKNOWN;
                    return ret_value;
                }
                if (value == "OFF")
                {
                    spindle_direction = SpindleDirection.OFF;
                    return ret_value;
                }
                if (value == "CW")
                {
                    spindle_direction = SpindleDirection.CW;
                    return ret_value;
                }
                if (value == "CCW")
                {
                    spindle_direction = SpindleDirection.CCW;
                    return ret_value;
                }
                spindle_direction = SpindleDirection.UNKNOWN;
                return ret_value;
            }
            /// <summary>
            /// Bin of the current tool; -999 on failure.
            /// </summary>
            public ReturnCode GetToolBin(out int bin)
            {
                string command = "TOOL_GetToolBin";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    bin = -999;
                    return ret_code;
                }
                bin = Convert.ToInt32(value);
                return ret_code;
            }
            public ReturnCode GetToolBin(int T, out int bin)
            {
                string command = "TOOL_GetToolBin_" + T.ToString();
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    bin = -999;
                    return ret_code;
                }
                bin = Convert.ToInt32(value);
                return ret_code;
            }
            /// <summary>
            /// Sends the table in batches. Each row appends ten underscore fields, in this order:
            /// number, bin, coolant name, diameter offset, height offset, H number, D number,
            /// spindle direction name, speed, description. A batch is sent after row i whenever i
            /// is a nonzero multiple of 10, so the first batch holds rows 0-10 and later ones ten
            /// rows each. Trace with 25 rows: sends at i = 10 (11 rows), at i = 20 (10 rows), then
            /// rows 21-24 after the loop.
            /// </summary>
            public ReturnCode SetToolLibrary(System.Collections.Generic.List<Info> toolLibrary)
            {
                if (toolLibrary.Count == 0) { return ReturnCode.ERROR_INVALID_ARGUMENT; }

                // Format TOOL_SetToolLibrary_number1_bin1_coolant1_dia_offset1_height_offset1_h_number1_d_number1_spindle_dir1_spindle_speed1_description1_number2_bin2_coolant2...
                string command = "TOOL_SetToolLibrary";
                ReturnCode ret_code = ReturnCode.SUCCESS;
                for (int i = 0; i < toolLibrary.Count; i++)
                {
                    // Rewrites the caller's list in place: descriptions get line feeds and
                    // carriage returns escaped, the reverse of GetToolDescription's unescape.
                    if (!string.IsNullOrEmpty(toolLibrary[i].description))
                    {
                        string desc = toolLibrary[i].description.Replace("\n", "&#10;");
                        desc = desc.Replace("\r", "&#13;");
                        toolLibrary[i] = new Info()
                        {
                            number = toolLibrary[i].number,
                            bin = toolLibrary[i].bin,
                            coolant = toolLibrary[i].coolant,
                            diameter_offset = toolLibrary[i].diameter_offset,
                            height_offset = toolLibrary[i].height_offset,
                            h_number = toolLibrary[i].h_number,
                            d_number = toolLibrary[i].d_number,
                            spindle_direction = toolLibrary[i].spindle_direction,
                            spindle_speed = toolLibrary[i].spindle_speed,
                            description = desc
                        };
                    }
                    // An empty description is sent as NODESCRIPTION, and underscores inside a
                    // description become spaces so the field count stays at ten.
                    command = command + "_" + toolLibrary[i].number + "_" + toolLibrary[i].bin + "_" + toolLibrary[i].coolant + "_" + toolLibrary[i].diameter_offset.ToString(CultureInfo.InvariantCulture) +
                        "_" + toolLibrary[i].height_offset.ToString(CultureInfo.InvariantCulture) + "_" + toolLibrary[i].h_number + "_" + toolLibrary[i].d_number + "_" + toolLibrary[i].spindle_direction +
                        "_" + toolLibrary[i].spindle_speed + "_" + (string.IsNullOrEmpty(toolLibrary[i].description) ? "NODESCRIPTION" : toolLibrary[i].description.Replace('_', ' '));
                    // A failing batch returns at once; batches sent before it stay applied.
                    if (i != 0 && i % 10 == 0)
                    {
                        m_parent.SendAndReceive(command, out string response);
                        ret_code = FromString(response);
                        if (ret_code != ReturnCode.SUCCESS)
                        {
                            return ret_code;
                        }
                        command = "TOOL_SetToolLibrary";
                    }
                }
                // Sends the leftover rows only if any were appended since the last batch. With
                // exactly 11 rows the last batch went at i = 10, so this is skipped and that
                // batch's code is returned.
                if (!command.Equals("TOOL_SetToolLibrary"))
                {
                    m_parent.SendAndReceive(command, out string response);
                    ret_code = FromString(response);
                }
                return ret_code;
            }
            /// <summary>
            /// Info is a struct passed by value, so setting number changes only the local copy,
            /// which is sent as a one-row library.
            /// </summary>
            public ReturnCode SetToolInfo(int T, Info Tinfo)
            {
                Tinfo.number = T;
                return SetToolLibrary(new List<Info>() { Tinfo });
            }
            public ReturnCode SetBinNumber(int T, int value)
            {
                string command = "TOOL_SetBinNumber_" + T.ToString() + "_" + value.ToString();
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// The coolant goes in by enum name: (3, FLOOD) sends "TOOL_SetCoolant_3_FLOOD".
            /// </summary>
            public ReturnCode SetCoolant(int T, Coolant type)
            {
                string command = "TOOL_SetCoolant_" + T.ToString() + "_" + type.ToString();
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            public ReturnCode SetToolHeightOffsetAmout(int T, double value)
            {
                string command = "TOOL_SetToolHeightOffsetAmount_" + T.ToString() + "_" + value.ToString(CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            public ReturnCode SetToolDiameterOffsetAmout(int T, double value)
            {
                string command = "TOOL_SetToolDiameterOffsetAmount_" + T.ToString() + "_" + value.ToString(CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Direction by name, e.g. "TOOL_SetSpindleDirection_2_CW".
            /// </summary>
            public ReturnCode SetSpindleDirection(int T, SpindleDirection dir)
            {
                string command = "TOOL_SetSpindleDirection_" + T.ToString() + "_" + dir.ToString();
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            public ReturnCode SetSpindleSpeed(int T, long speed)
            {
                string command = "TOOL_SetSpindleSpeed_" + T.ToString() + "_" + speed.ToString();
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Escapes line breaks the same way SetToolLibrary does; underscores are left as given.
            /// </summary>
            public ReturnCode SetToolDescription(int T, string description)
            {
                description = description.Replace("\n", "&#10;");
                description = description.Replace("\r", "&#13;");
                string command = "TOOL_SetToolDescription_" + T.ToString() + "_" + description;
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            public ReturnCode SetToolDNumber(int T, int dia)
            {
                string command = "TOOL_SetToolDNumber_" + T.ToString() + "_" + dia.ToString();
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            public ReturnCode SetToolHNumber(int T, int height)
            {
                string command = "TOOL_SetToolHNumber_" + T.ToString() + "_" + height.ToString();
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Failure leaves a positive 999 here, unlike the -999 of the indexed overload.
            /// </summary>
            public ReturnCode GetToolHNumber(out int h_number)
            {
                string command = "TOOL_GetToolHNumber";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    h_number = 999;
                    return ret_code;
                }
                h_number = Convert.ToInt32(value);
                return ret_code;
            }
            public ReturnCode GetToolHNumber(int T, out int h_number)
            {
                string command = "TOOL_GetToolHNumber_" + T.ToString();
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    h_number = -999;
                    return ret_code;
                }
                h_number = Convert.ToInt32(value);
                return ret_code;
            }
            /// <summary>
            /// D number of the current tool; -999 on failure.
            /// </summary>
            public ReturnCode GetToolDNumber(out int d_number)
            {
                string command = "TOOL_GetToolDNumber";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    d_number = -999;
                    return ret_code;
                }
                d_number = Convert.ToInt32(value);
                return ret_code;
            }
            public ReturnCode GetToolDNumber(int T, out int d_number)
            {
                string command = "TOOL_GetToolDNumber_" + T.ToString();
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    d_number = -999;
                    return ret_code;
                }
                d_number = Convert.ToInt32(value);
                return ret_code;
            }
            /// <summary>
            /// X or Z picks the adjustment, and the value has four decimals: (2, X, 0.001) sends
            /// "TOOL_SetWearAdjustment_2_X_0.0010".
            /// </summary>
            public ReturnCode SetWearAdjustment(int T, ToolWearAdjustmentType type, double value)
            {
                string command = "TOOL_SetWearAdjustment_" + T.ToString() + "_" + ((type == ToolWearAdjustmentType.TOOL_WEAR_ADJUSTMENT_X) ? "X" : "Z") + "_" + value.ToString("F4", CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Same X/Z selector; standard double pattern with -999.9 on failure.
            /// </summary>
            public ReturnCode GetWearAdjustment(int T, ToolWearAdjustmentType type, out double value)
            {
                string command = "TOOL_GetWearAdjustment_" + T.ToString() + "_" + ((type == ToolWearAdjustmentType.TOOL_WEAR_ADJUSTMENT_X) ? "X" : "Z");
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string response_value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    value = -999.9;
                }
                else if (!Double.TryParse(response_value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    value = -999.9;
                }
                return ret_code;
            }
        }

        public Tool tool;

        /// <summary>
        /// Work coordinate selection, origin, reference and location.
        /// </summary>
        public class Wcs
        {
            private CNCPipe m_parent;

            /// <summary>
            /// Zero-based: WCS_1 is 0. GetActiveWcs converts the one-based reply by subtracting 1.
            /// </summary>
            public enum WCS
            {
                WCS_1 = 0,
                WCS_2 = 1,
                WCS_3 = 2,
                WCS_4 = 3,
                WCS_5 = 4,
                WCS_6 = 5,
                WCS_7 = 6,
                WCS_8 = 7,
                WCS_9 = 8,
                WCS_10 = 9,
                WCS_11 = 10,
                WCS_12 = 11,
                WCS_13 = 12,
                WCS_14 = 13,
                WCS_15 = 14,
                WCS_16 = 15,
                WCS_17 = 16,
                WCS_18 = 17,
                WCS_UNKNOWN = 18
            }

            public Wcs(CNCPipe parent)
            {
                m_parent = parent;
            }
            public ReturnCode GetActiveWcs(out WCS wcs_number)
            {
                string command = "WCS_WcsGetActive";
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    wcs_number = WCS.WCS_UNKNOWN;
                    return ret_code;
                }
                // Trace: token "3" gives 3 - 1 = 2, which is WCS_3. A token of 0 gives -1 cast to
                // WCS, a value with no name, and Convert.ToInt16 throws on non-integers.
                wcs_number = (WCS)(Convert.ToInt16(value) - 1);
                return ret_code;
            }
            /// <summary>
            /// axis is sent unchecked; the overload below puts a wcs index ahead of it.
            /// </summary>
            public ReturnCode GetWorkpieceOrigin(int axis, out double origin)
            {
                string command = "WCS_WcsGetOrigin_" + axis.ToString();
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    origin = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out origin))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    origin = -999.9;
                }
                return ret_code;
            }
            public ReturnCode GetWorkpieceOrigin(int wcs, int axis, out double origin)
            {
                string command = "WCS_WcsGetOrigin_" + wcs.ToString() + "_" + axis.ToString();
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    origin = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out origin))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    origin = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// ret and axis are both sent unchecked; the standard double parse follows.
            /// </summary>
            public ReturnCode GetWorkpieceReference(int ret, int axis, out double reference)
            {
                string command = "WCS_WcsGetReference_" + ret.ToString() + "_" + axis.ToString();
                m_parent.SendAndReceive(command, out string response);
                ReturnCode ret_code = FromString(response, out string value);
                if (ret_code != ReturnCode.SUCCESS)
                {
                    reference = -999.9;
                }
                else if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out reference))
                {
                    ret_code = ReturnCode.ERROR_CONVERSION;
                    reference = -999.9;
                }
                return ret_code;
            }
            /// <summary>
            /// Step commands with no arguments.
            /// </summary>
            public ReturnCode SelectNextWcs()
            {
                string command = "WCS_WcsSelectNext";
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            public ReturnCode SelectPrevWcs()
            {
                string command = "WCS_WcsSelectPrev";
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Point in general format: (1, 2, 0.5) sends "WCS_WcsSetReference_1_2_0.5".
            /// </summary>
            public ReturnCode SetWorkpieceReference(int ret, int axis, double point)
            {
                string command = "WCS_WcsSetReference_" + ret.ToString() + "_" + axis.ToString() + "_" + point.ToString(CultureInfo.InvariantCulture);
                m_parent.SendAndReceive(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// This and every SetWorkpiece overload use SendAndReceiveRaw, so no save flag is
            /// appended.
            /// </summary>
            public ReturnCode SetWorkpieceOrigin()
            {
                string command = "WCS_WcsSetOrigin";
                m_parent.SendAndReceiveRaw(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// axis must be 1-8; outside that range ERROR_INVALID_AXIS is returned without a
            /// request.
            /// </summary>
            public ReturnCode SetWorkpieceOrigin(int axis)
            {
                if (axis < 1 || axis > 8)
                {
                    return ReturnCode.ERROR_INVALID_AXIS;
                }
                string command = "WCS_WcsSetOrigin_" + axis.ToString();
                m_parent.SendAndReceiveRaw(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// axis is checked first, then wcs in 1-18, so (0, 0) reports ERROR_INVALID_AXIS, not
            /// ERROR_INVALID_ARGUMENT.
            /// </summary>
            public ReturnCode SetWorkpieceOrigin(int wcs, int axis)
            {
                if (axis < 1 || axis > 8)
                {
                    return ReturnCode.ERROR_INVALID_AXIS;
                }
                if (wcs < 1 || wcs > 18)
                {
                    return ReturnCode.ERROR_INVALID_ARGUMENT;
                }
                string command = "WCS_WcsSetOrigin_" + wcs.ToString() + "_" + axis.ToString();
                m_parent.SendAndReceiveRaw(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Same axis check; location in general format.
            /// </summary>
            public ReturnCode SetWorkpieceLocation(int axis, double location)
            {
                if (axis < 1 || axis > 8)
                {
                    return ReturnCode.ERROR_INVALID_AXIS;
                }
                string command = "WCS_WcsSetLocation_" + axis.ToString() + "_" + location.ToString(CultureInfo.InvariantCulture);
                m_parent.SendAndReceiveRaw(command, out string response);
                return FromString(response);
            }
            /// <summary>
            /// Same check order as SetWorkpieceOrigin(wcs, axis): (5, 9, 1.0) fails the axis test.
            /// </summary>
            public ReturnCode SetWorkpieceLocation(int wcs, int axis, double location)
            {
                if (axis < 1 || axis > 8)
                {
                    return ReturnCode.ERROR_INVALID_AXIS;
                }
                if (wcs < 1 || wcs > 18)
                {
                    return ReturnCode.ERROR_INVALID_ARGUMENT;
                }
                string command = "WCS_WcsSetLocation_" + wcs.ToString() + "_" + axis.ToString() + "_" + location.ToString(CultureInfo.InvariantCulture);
                m_parent.SendAndReceiveRaw(command, out string response);
                return FromString(response);
            }
        }

        public Wcs wcs;

        /********************************************************************************************************/
        /* VB-COMPATIBLE INTERFACE DEFINITIONS                                                                  */
        /********************************************************************************************************/

        public class VB_Axis : CNCPipe.Axis
        {
            /// <summary>
            /// Each VB_ class only forwards the parent to its base constructor and adds no members.
            /// </summary>
            public VB_Axis(CNCPipe parent) : base(parent) { }
        }
        public class VB_Csr : CNCPipe.Csr
        {
            public VB_Csr(CNCPipe parent) : base(parent) { }
        }
        public class VB_Dro : CNCPipe.Dro
        {
            public VB_Dro(CNCPipe parent) : base(parent) { }
        }
        public class VB_Job : CNCPipe.Job
        {
            public VB_Job(CNCPipe parent) : base(parent) { }
        }
        public class VB_MessageWindow : CNCPipe.MessageWindow
        {
            public VB_MessageWindow(CNCPipe parent) : base(parent) { }
        }
        public class VB_Parameter : CNCPipe.Parameter
        {
            public VB_Parameter(CNCPipe parent) : base(parent) { }
        }
        public class VB_Plc : CNCPipe.Plc
        {
            public VB_Plc(CNCPipe parent) : base(parent) { }
        }
        public class VB_Screen : CNCPipe.Screen
        {
            public VB_Screen(CNCPipe parent) : base(parent) { }
        }
        public class VB_State : CNCPipe.State
        {
            public VB_State(CNCPipe parent) : base(parent) { }
        }
        public class VB_System : CNCPipe.Sys
        {
            public VB_System(CNCPipe parent) : base(parent) { }
        }
        public class VB_Tool : CNCPipe.Tool
        {
            public VB_Tool(CNCPipe parent) : base(parent) { }
        }
        public class VB_Wcs : CNCPipe.Wcs
        {
            public VB_Wcs(CNCPipe parent) : base(parent) { }
        }

        // Ensures safe access to the pipe
        private System.Threading.Mutex m_mutex;
        // The named pipe
        private NamedPipeClientStream m_system_pipe;
        // Input from the VCP
        private StreamReader m_reader;
        // Output to the VCP
        private StreamWriter m_writer;
        // flag to let vcp know to stop looping api calls
        private bool m_constructed;
        // flag to disable vcp save configs
        private bool m_burst;

        /// <summary>
        /// Forwards to the full constructor with useVcpPipe false, so only the four pipes after the
        /// first are tried.
        /// </summary>
        public CNCPipe(int timeout = 1) : this(false, timeout) { }

        public CNCPipe() : this(false, 1) { }

        /// <summary>
        /// Tries the pipe names in order until one connects. Each attempt waits (1000 / 5) *
        /// timeout milliseconds, 200 ms for timeout 1. With useVcpPipe false the loop starts at
        /// index 1, so up to four attempts, about 800 ms in total, can pass before it gives up.
        /// </summary>
        public CNCPipe(bool useVcpPipe = false, int timeout = 1)
        {
            // Starts true. Any failed attempt sets it false, and only a successful connection that
            // reaches the end of the constructor sets it true again.
            m_constructed = true;
            string[] pipes = { "CNC12_VIRTUAL_CONTROL_PANEL", "CNC12_SKINNING_1", "CNC12_SKINNING_2", "CNC12_SKINNING_3", "CNC12_SKINNING_4" };
            bool connected = false;
            for (int i = (useVcpPipe) ? 0 : 1; !connected && i < pipes.Length; ++i)
            {
                m_system_pipe = new NamedPipeClientStream(pipes[i]);
                try
                {
                    // Integer division: 1000 / 5 = 200.
                    int timeout_per_pipe = 1000 / pipes.Length;
                    m_system_pipe.Connect(timeout_per_pipe * timeout);
                    connected = true;
                }
                catch (Exception)
                {
                    m_constructed = false;
                    connected = false;
                }
            }
            // On failure the constructor returns with the reader, writer, mutex and every group
            // field null, so callers must check IsConstructed before using any group.
            if (!connected) { return; }
            m_reader = new StreamReader(m_system_pipe);
            m_writer = new StreamWriter(m_system_pipe);
            // One unnamed mutex per instance serializes this object's requests across threads. A
            // Mutex is owned by the thread that waits on it, so each send method releases it on
            // the same thread.
            m_mutex = new System.Threading.Mutex();

            axis = new Axis(this);
            csr = new Csr(this);
            dro = new Dro(this);
            job = new Job(this);
            parameter = new Parameter(this);
            // Creating the Plc resets the static skinning data and buffer shared with any other
            // instance.
            plc = new Plc(this);
            screen = new Screen(this);
            state = new State(this);
            system = new Sys(this);
            tool = new Tool(this);
            wcs = new Wcs(this);
            message_window = new MessageWindow(this);
            m_constructed = true;
            m_burst = false;
        }
        /// <summary>
        /// Reports whether the last constructor run connected to a pipe.
        /// </summary>
        public bool IsConstructed()
        {
            return m_constructed;
        }

        /// <summary>
        /// While burst mode is on, SendAndReceive appends "_0" by default. Turning it off sends
        /// STATE_SAVE before clearing the flag, so the save request itself goes out as
        /// "STATE_SAVE_0"; setting false when already off sends "STATE_SAVE_1". Turning it on sends
        /// nothing.
        /// </summary>
        public bool BurstMode
        {
            get { return m_burst; }
            set
            {
                if (!value) // turning off burst mode, VCP will save settings
                {
                    string cmd = "STATE_SAVE";
                    SendAndReceive(cmd, out string _);
                }
                m_burst = value;
            }
        }
        /// <summary>
        /// Appends the save flag, then does one write-flush-read exchange under the mutex. Trace:
        /// with burst off, "TOOL_GetToolNumber" goes out as "TOOL_GetToolNumber_1". ReadLine blocks
        /// until a reply line arrives and returns null at end of stream, which FromString reports
        /// as ERROR_UNKNOWN. Any exception becomes "PIPEISBROKEN", so the mutex is released after
        /// the catch.
        /// </summary>
        private void SendAndReceive(string command, out string response, bool? save = null) //All commands received must be of the format ACTION_DATA_..._DATA
        {
            // An explicit save argument overrides the burst setting; GetVcpLedStates passes false.
            if (save == null) { save = !m_burst; } //If no explicit save request is made, wait to save until autosave timer triggers or Burst Mode is off.
            command = command + "_" + ((bool)save ? '1' : '0');
            m_mutex.WaitOne();
            try
            {
                m_writer.WriteLine(command);
                m_writer.Flush();
                response = m_reader.ReadLine();
            }
            catch (Exception)
            { response = "PIPEISBROKEN"; }
            m_mutex.ReleaseMutex();
        }
        /// <summary>
        /// Same exchange without the save suffix, so the command is sent exactly as built.
        /// </summary>
        private void SendAndReceiveRaw(string command, out string response)
        {
            m_mutex.WaitOne();
            try
            {
                m_writer.WriteLine(command);
                m_writer.Flush();
                response = m_reader.ReadLine();
            }
            catch (Exception)
            { response = "PIPEISBROKEN"; }
            m_mutex.ReleaseMutex();
        }
        /// <summary>
        /// Code only; the value is discarded.
        /// </summary>
        private static ReturnCode FromString(string response)
        {
            return FromString(response, out _);
        }
        /// <summary>
        /// Checks exact error strings first, then accepts any reply that contains SUCCESS anywhere.
        /// value is the second underscore part: "SUCCESS_12.5" gives "12.5", "SUCCESS_A_B" gives
        /// only "A", and "SUCCESS" gives "". A null reply gives ERROR_UNKNOWN and any other text
        /// STATUS_UNKNOWN, both with an empty value. The reply ERROR_LICENSE_MISMATCHED_SN maps to
        /// the member with the longer name. Being static, it is called from nested classes without
        /// a parent reference.
        /// </summary>
        private static ReturnCode FromString(string response, out string value)
        {
            value = "";
            if (response == null) { return ReturnCode.ERROR_UNKNOWN; }
            if (response == "PIPEISBROKEN") { return ReturnCode.ERROR_PIPE_IS_BROKEN; }
            if (response == "ERROR_INVALID_ARGUMENT") { return ReturnCode.ERROR_INVALID_ARGUMENT; }
            if (response == "ERROR_INVALID_AXIS") { return ReturnCode.ERROR_INVALID_AXIS; }
            if (response == "ERROR_JOB_IN_PROGRESS") { return ReturnCode.ERROR_JOB_IN_PROGRESS; }
            if (response == "ERROR_SEND_COMMAND") { return ReturnCode.ERROR_SEND_COMMAND; }
            if (response == "ERROR_SEND_PID_SETUPS") { return ReturnCode.ERROR_SEND_PID_SETUPS; }
            if (response == "ERROR_SEND_SETUPS") { return ReturnCode.ERROR_SEND_SETUPS; }
            if (response == "ERROR_OUT_OF_RANGE") { return ReturnCode.ERROR_OUT_OF_RANGE; }
            if (response == "ERROR_VALIDATION") { return ReturnCode.ERROR_VALIDATION; }
            if (response == "ERROR_INVALID_REQUEST") { return ReturnCode.ERROR_INVALID_REQUEST; }
            if (response == "ERROR_LICENSE_GENERAL_FAILURE") { return ReturnCode.ERROR_LICENSE_GENERAL_FAILURE; }
            if (response == "ERROR_LICENSE_MISMATCHED_VERSIONS") { return ReturnCode.ERROR_LICENSE_MISMATCHED_VERSIONS; }
            if (response == "ERROR_LICENSE_MISMATCHED_SN") { return ReturnCode.ERROR_LICENSE_MISMATCHED_SERIAL_NUMBER; }
            if (response == "ERROR_LICENSE_LOCKED") { return ReturnCode.ERROR_LICENSE_LOCKED; }
            if (response.IndexOf("SUCCESS") != -1)
            {
                string[] elements = response.Split('_');
                if (elements.Length > 1)
                {
                    value = elements[1];
                }
                return ReturnCode.SUCCESS;
            }
            return ReturnCode.STATUS_UNKNOWN;
        }
    }
}
