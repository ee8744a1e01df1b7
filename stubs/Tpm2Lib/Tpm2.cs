using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Tpm2Lib
{
    public enum TpmAlgId : ushort
    {
        Sha1 = 0x0004,
        Sha256 = 0x000B,
    }

    public enum Behavior
    {
        Default,
        Strict,
    }

    /// <summary>A PCR bank and the PCR indices selected in it.</summary>
    public class PcrSelection : IEquatable<PcrSelection>
    {
        public PcrSelection(TpmAlgId hash, uint[] pcrs)
        {
            this.hash = hash;
            this.pcrSelect = new byte[3];
            foreach (var pcr in pcrs)
            {
                this.pcrSelect[pcr / 8] |= (byte)(1 << (int)(pcr % 8));
            }
        }

        internal PcrSelection(TpmAlgId hash, byte[] pcrSelect)
        {
            this.hash = hash;
            this.pcrSelect = pcrSelect;
        }

        public TpmAlgId hash { get; }

        public byte[] pcrSelect { get; }

        public bool Equals(PcrSelection other) => other is object && hash == other.hash && pcrSelect.SequenceEqual(other.pcrSelect);

        public override bool Equals(object obj) => Equals(obj as PcrSelection);

        public override int GetHashCode() => (int)hash ^ pcrSelect.Aggregate(0, (h, b) => h * 31 + b);

        public static bool operator ==(PcrSelection a, PcrSelection b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(PcrSelection a, PcrSelection b) => !(a == b);
    }

    public class Tpm2bDigest
    {
        public byte[] buffer;
    }

    /// <summary>The TPM reached through TPM Base Services (tbs.dll).</summary>
    public class TbsDevice : IDisposable
    {
        private IntPtr context;

        public TbsDevice(bool hasRM = true)
        {
        }

        public void Connect()
        {
            var parameters = new TBS_CONTEXT_PARAMS2 { version = 2, flags = 1 << 2 };
            var result = Tbsi_Context_Create(ref parameters, out context);
            if (result != 0)
            {
                throw new InvalidOperationException($"Tbsi_Context_Create failed with 0x{result:X8}");
            }
        }

        internal byte[] Submit(byte[] command)
        {
            var response = new byte[4096];
            var length = (uint)response.Length;
            var result = Tbsip_Submit_Command(context, 0, 200, command, (uint)command.Length, response, ref length);
            if (result != 0)
            {
                throw new InvalidOperationException($"Tbsip_Submit_Command failed with 0x{result:X8}");
            }

            return response.Take((int)length).ToArray();
        }

        public void Dispose()
        {
            if (context != IntPtr.Zero)
            {
                Tbsip_Context_Close(context);
                context = IntPtr.Zero;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct TBS_CONTEXT_PARAMS2
        {
            public uint version;
            public uint flags;
        }

        [DllImport("tbs.dll")]
        private static extern uint Tbsi_Context_Create(ref TBS_CONTEXT_PARAMS2 parameters, out IntPtr context);

        [DllImport("tbs.dll")]
        private static extern uint Tbsip_Submit_Command(IntPtr context, uint locality, uint priority, byte[] command, uint commandLength, byte[] result, ref uint resultLength);

        [DllImport("tbs.dll")]
        private static extern uint Tbsip_Context_Close(IntPtr context);
    }

    /// <summary>TPM 2.0 commands over a <see cref="TbsDevice"/>.</summary>
    public class Tpm2 : IDisposable
    {
        private const ushort TpmStNoSessions = 0x8001;
        private const uint TpmCcPcrRead = 0x0000017E;

        private readonly TbsDevice device;

        public Tpm2(TbsDevice device, Behavior behavior = Behavior.Default)
        {
            this.device = device;
        }

        /// <summary>TPM2_PCR_Read.</summary>
        public uint PcrRead(PcrSelection[] pcrSelectionIn, out PcrSelection[] pcrSelectionOut, out Tpm2bDigest[] pcrValues)
        {
            var body = new List<byte>();
            AddUInt32(body, (uint)pcrSelectionIn.Length);
            foreach (var selection in pcrSelectionIn)
            {
                AddUInt16(body, (ushort)selection.hash);
                body.Add((byte)selection.pcrSelect.Length);
                body.AddRange(selection.pcrSelect);
            }

            var command = new List<byte>();
            AddUInt16(command, TpmStNoSessions);
            AddUInt32(command, (uint)(10 + body.Count));
            AddUInt32(command, TpmCcPcrRead);
            command.AddRange(body);

            var response = device.Submit(command.ToArray());
            var offset = 6;
            var responseCode = ReadUInt32(response, ref offset);
            if (responseCode != 0)
            {
                throw new InvalidOperationException($"TPM2_PCR_Read failed with 0x{responseCode:X8}");
            }

            ReadUInt32(response, ref offset); // pcrUpdateCounter
            pcrSelectionOut = new PcrSelection[ReadUInt32(response, ref offset)];
            for (var i = 0; i < pcrSelectionOut.Length; i++)
            {
                var hash = (TpmAlgId)ReadUInt16(response, ref offset);
                var size = response[offset++];
                pcrSelectionOut[i] = new PcrSelection(hash, response.Skip(offset).Take(size).ToArray());
                offset += size;
            }

            pcrValues = new Tpm2bDigest[ReadUInt32(response, ref offset)];
            for (var i = 0; i < pcrValues.Length; i++)
            {
                var size = ReadUInt16(response, ref offset);
                pcrValues[i] = new Tpm2bDigest { buffer = response.Skip(offset).Take(size).ToArray() };
                offset += size;
            }

            return responseCode;
        }

        public void Dispose()
        {
            device.Dispose();
        }

        private static void AddUInt16(List<byte> buffer, ushort value)
        {
            buffer.Add((byte)(value >> 8));
            buffer.Add((byte)value);
        }

        private static void AddUInt32(List<byte> buffer, uint value)
        {
            AddUInt16(buffer, (ushort)(value >> 16));
            AddUInt16(buffer, (ushort)value);
        }

        private static ushort ReadUInt16(byte[] buffer, ref int offset)
        {
            var value = (ushort)((buffer[offset] << 8) | buffer[offset + 1]);
            offset += 2;
            return value;
        }

        private static uint ReadUInt32(byte[] buffer, ref int offset)
        {
            var value = ((uint)ReadUInt16(buffer, ref offset) << 16) | ReadUInt16(buffer, ref offset);
            return value;
        }
    }
}
