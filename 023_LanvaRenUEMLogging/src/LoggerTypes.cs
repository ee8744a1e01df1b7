/*
 * Bit flags choosing log outputs; ConsoleAndFile combines the Console and File bits.
 */
using System;

namespace LanvaRen.UEM.Logging;

[Flags]
public enum LoggerTypes
{
    None = 0b0000_0000,
    Console = 0b0000_0001,
    File = 0b0000_0010,
    FilePlainText = 0b0000_0100,
    ConsoleAndFile = Console | File
}
