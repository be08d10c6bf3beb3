// Stand-in for the FSUIPC client library and for the flight simulator behind it.
// The sim's 64 KiB of FSUIPC offsets are the file FSX.sim in the working directory,
// each value little-endian at its offset; the sim runs while that file is there.
using System;
using System.Collections.Generic;
using System.IO;

namespace FSUIPC
{
    public enum FSUIPCError
    {
        FSUIPC_ERR_OPEN = 1,
        FSUIPC_ERR_NOFS = 2,
        FSUIPC_ERR_NOTOPEN = 9,
        FSUIPC_ERR_SENDMSG = 12
    }

    public class FSUIPCException : Exception
    {
        public FSUIPCException(FSUIPCError code, String text)
            : base("FSUIPC Error #" + (int)code + ": " + code + ". " + text)
        {
            FSUIPCErrorCode = code;
        }

        public FSUIPCError FSUIPCErrorCode { get; private set; }
    }

    internal interface IOffset
    {
        void Write(Stream sim);
        void Read(byte[] sim);
    }

    public class Offset<T> : IOffset where T : struct
    {
        private readonly int _address;
        private readonly T[] _value = new T[1];
        private Boolean _changed = false;

        public Offset(int address)
        {
            _address = address;
            FSUIPCConnection.Offsets.Add(this);
        }

        public T Value
        {
            get { return _value[0]; }
            set
            {
                _value[0] = value;
                _changed = true;
            }
        }

        void IOffset.Write(Stream sim)
        {
            if (!_changed) return;
            byte[] bytes = new byte[Buffer.ByteLength(_value)];
            Buffer.BlockCopy(_value, 0, bytes, 0, bytes.Length);
            sim.Position = _address;
            sim.Write(bytes, 0, bytes.Length);
            _changed = false;
        }

        void IOffset.Read(byte[] sim)
        {
            Buffer.BlockCopy(sim, _address, _value, 0, Buffer.ByteLength(_value));
        }
    }

    public static class FSUIPCConnection
    {
        private const String SimFile = "FSX.sim";
        internal static readonly List<IOffset> Offsets = new List<IOffset>();
        private static Boolean _open = false;

        public static void Open()
        {
            if (_open) throw new FSUIPCException(FSUIPCError.FSUIPC_ERR_OPEN, "The connection to FSUIPC is already open.");
            if (!File.Exists(SimFile)) throw new FSUIPCException(FSUIPCError.FSUIPC_ERR_NOFS, "Flight Simulator is not running.");
            _open = true;
        }

        public static void Close()
        {
            _open = false;
        }

        public static void Process()
        {
            if (!_open) throw new FSUIPCException(FSUIPCError.FSUIPC_ERR_NOTOPEN, "The connection to FSUIPC is not open.");
            if (!File.Exists(SimFile)) throw new FSUIPCException(FSUIPCError.FSUIPC_ERR_SENDMSG, "Flight Simulator has gone.");
            using (FileStream sim = File.Open(SimFile, FileMode.Open))
            {
                foreach (IOffset offset in Offsets) offset.Write(sim);
                byte[] bytes = new byte[sim.Length];
                sim.Position = 0;
                sim.Read(bytes, 0, bytes.Length);
                foreach (IOffset offset in Offsets) offset.Read(bytes);
            }
        }
    }
}
