namespace MivoLor
{
    // System-variable bits that the PC sends to the MPU; CNCPipe.Plc.GetPcSystemVariableBit takes the bit number.
    public enum PcToMpuSysVarBit { }

    // System-variable bits that the PLC sends to the PC; CNCPipe.Plc.GetPlcSystemVariableBit takes the bit number.
    public enum MpuToPcSysVarBit { }
}
