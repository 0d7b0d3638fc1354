// Stand-in for the PC/SC library (namespace PCSC): one virtual reader "ACS ACR122 0" holding one card.
namespace PCSC
{
    public enum SCardScope { System }
    public enum SCardShareMode { Shared }
    public enum SCardProtocol { Any }

    public interface IContextFactory { ISCardContext Establish(SCardScope scope); }

    public class ContextFactory : IContextFactory
    {
        public ISCardContext Establish(SCardScope scope) => new SCardContext();
    }

    public interface ISCardContext : IDisposable
    {
        string[] GetReaders();
        ICardReader ConnectReader(string readerName, SCardShareMode mode, SCardProtocol protocol);
    }

    public interface ICardReader : IDisposable
    {
        /// <summary>Sends an APDU; returns the number of bytes written to receiveBuffer (data + SW1 SW2).</summary>
        int Transmit(byte[] sendBuffer, byte[] receiveBuffer);
    }

    class SCardContext : ISCardContext
    {
        public string[] GetReaders() => [VirtualReader.Name];
        public ICardReader ConnectReader(string readerName, SCardShareMode mode, SCardProtocol protocol) =>
            readerName == VirtualReader.Name ? new VirtualReader() : throw new InvalidOperationException("Unknown reader " + readerName);
        public void Dispose() { }
    }

    /// <summary>The reader and its card: 64 blocks of 16 bytes, blank at start, shared by the process.</summary>
    class VirtualReader : ICardReader
    {
        public const string Name = "ACS ACR122 0";
        static readonly byte[] Memory = new byte[64 * 16];
        static readonly byte[] Uid = [0x04, 0x5A, 0x21, 0x7C];

        // ACR122 pseudo-APDUs: FF B0 00 bb 10 read binary, FF D6 00 bb 10 <16> update binary, FF CA 00 00 00 get UID
        public int Transmit(byte[] s, byte[] r)
        {
            byte[] data = [];
            ushort sw = 0x9000;
            lock (Memory)
            {
                if (s.Length < 5 || s[0] != 0xFF) sw = 0x6E00;
                else if (s[1] == 0xCA) data = Uid;
                else if (s[1] != 0xB0 && s[1] != 0xD6) sw = 0x6D00;
                else if (s[3] >= 64 || s[4] != 16 || (s[1] == 0xD6 && s.Length != 21)) sw = 0x6A82;
                else if (s[1] == 0xB0) data = Memory[(s[3] * 16)..(s[3] * 16 + 16)];
                else Array.Copy(s, 5, Memory, s[3] * 16, 16);
            }
            data.CopyTo(r, 0);
            r[data.Length] = (byte)(sw >> 8);
            r[data.Length + 1] = (byte)sw;
            return data.Length + 2;
        }

        public void Dispose() { }
    }
}
