/*
 * Declares a link that connects by string, exchanges opcode-tagged byte payloads, resets and
 * closes.
 */
using System;

namespace Obsaro.FPGAProgrammer
{
    interface F6XCommIface
    {
        void Connect(String val);
        byte[] SendReceive(UInt16 opcode, byte[] data);
        void ResetCPU();
        void Close();
        void SetIgnoreSystemErrors(Boolean Ignore);
    }
}
