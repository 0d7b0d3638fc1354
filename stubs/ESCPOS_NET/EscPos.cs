// Replaces ESCPOS_NET: the EPSON emitter builds ESC/POS bytes (text in code page 858); SerialPrinter writes them to a file named after its port
using System.Text;

namespace ESCPOS_NET
{
    // Like a serial port, the file is opened by the constructor and held by this printer alone until Dispose
    public class SerialPrinter : IDisposable
    {
        readonly System.IO.FileStream port;
        public SerialPrinter(string portName, int baudRate) => port = new(portName, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.None);
        public void Write(byte[] bytes) { port.Write(bytes); port.Flush(); }
        public void Dispose() => port.Dispose();
    }
}

namespace ESCPOS_NET.Emitters
{
    [Flags]
    public enum PrintStyle { None = 0, FontB = 1, Italics = 2 }

    public class EPSON
    {
        const byte Esc = 0x1B, Gs = 0x1D;
        public byte[] CenterAlign() => [Esc, (byte)'a', 1];
        public byte[] LeftAlign() => [Esc, (byte)'a', 0];
        public byte[] SetStyles(PrintStyle style) => [Esc, (byte)'!', (byte)style];
        public byte[] PrintLine(string line) => [.. Encoding.GetEncoding(858).GetBytes(line ?? ""), (byte)'\n'];
        public byte[] FeedLines(int lines) => [Esc, (byte)'d', (byte)lines];
        public byte[] FullCut() => [Gs, (byte)'V', 0];
    }
}

namespace ESCPOS_NET.Utilities
{
    public static class ByteSplicer
    {
        public static byte[] Combine(params byte[][] parts) => parts.SelectMany(p => p).ToArray();
    }
}
