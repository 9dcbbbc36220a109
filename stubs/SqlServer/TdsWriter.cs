// Part of the SQL Server stand-in: TDS token encoding (little-endian unless named BE).
using System.Text;

namespace SqlServerStandIn
{
    public class TdsWriter
    {
        // SQL_Latin1_General_CP1_CI_AS
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly MemoryStream buffer = new MemoryStream();

        public void Byte(int b) => buffer.WriteByte((byte)b);
        public void Bytes(byte[] b) => buffer.Write(b);
        public void UShort(int v) => Bytes(BitConverter.GetBytes((ushort)v));
        public void UShortBE(int v) => Bytes(new[] { (byte)(v >> 8), (byte)v });
        public byte[] ToArray() => buffer.ToArray();

        public void BVarchar(string s)
        {
            Byte(s.Length);
            Bytes(Encoding.Unicode.GetBytes(s));
        }

        public void EnvChange(int type, string newValue, string oldValue)
        {
            Byte(0xE3);
            UShort(3 + 2 * (newValue.Length + oldValue.Length));
            Byte(type);
            BVarchar(newValue);
            BVarchar(oldValue);
        }

        public void Error(string message)
        {
            byte[] msg = Encoding.Unicode.GetBytes(message);
            Byte(0xAA);
            UShort(4 + 1 + 1 + 2 + msg.Length + 1 + 1 + 4);
            Bytes(BitConverter.GetBytes(50000));
            Byte(1);
            Byte(16);
            UShort(message.Length);
            Bytes(msg);
            Byte(0);
            Byte(0);
            Bytes(BitConverter.GetBytes(1));
        }
    }
}
