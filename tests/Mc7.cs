using System;

namespace S7SDDnet.Tests
{
    /// <summary>
    /// Builds a loadable block in the MC7 layout the plant keeps: 36-byte header, code, and a
    /// footer of author, family, name (8 bytes each), version, checksum u16, PLC type u16.
    /// </summary>
    internal static class Mc7
    {
        internal const byte OB = 0x08, DB = 0x0A, SDB = 0x0B, FC = 0x0C, SFC = 0x0D, FB = 0x0E, SFB = 0x0F;

        internal static byte[] Build(byte typeCode, int number, byte[] code, string name = "BLOCK", byte language = 1)
        {
            int total = 36 + code.Length + 30;
            byte[] b = new byte[total];
            b[0] = 0x70; b[1] = 0x70; b[2] = 1; b[3] = 0; b[4] = language; b[5] = typeCode;
            b[6] = (byte) (number >> 8); b[7] = (byte) number;
            b[8] = (byte) (total >> 24); b[9] = (byte) (total >> 16); b[10] = (byte) (total >> 8); b[11] = (byte) total;
            b[34] = (byte) (code.Length >> 8); b[35] = (byte) code.Length;
            Array.Copy(code, 0, b, 36, code.Length);
            int f = 36 + code.Length;
            WriteText(b, f, "AUTHOR");
            WriteText(b, f + 8, "FAMILY");
            WriteText(b, f + 16, name);
            b[f + 24] = 0x11;
            return b;
        }

        private static void WriteText(byte[] b, int offset, string text)
        {
            for (int i = 0; i < text.Length && i < 8; i++)
            {
                b[offset + i] = (byte) text[i];
            }
        }
    }
}
