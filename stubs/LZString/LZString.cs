// Stand-in for LZStringCSharp.LZString: an LZW compression of a string into UTF-16 text (15 bits per char, each
// char offset by 32, so the text has no control chars and no surrogates) and back. Its own format.
using System;
using System.Collections.Generic;
using System.Text;

namespace LZStringCSharp
{
    public static class LZString
    {
        // Codes: 0 = a literal 16-bit char follows, 1 = end, 2.. = phrases. A code's width is the bit length of the
        // number of codes known so far. After each phrase, the previous phrase plus the first char of this one
        // becomes a new phrase; a literal char becomes a phrase of its own.
        const int Literal = 0, End = 1, First = 2;

        static int Width(int next)
        {
            int bits = 1;
            while ((1 << bits) <= next) bits++;
            return bits;
        }

        public static string CompressToUTF16(string input)
        {
            if (string.IsNullOrEmpty(input)) return "";
            Dictionary<string, int> codes = new Dictionary<string, int>();
            int next = First;
            StringBuilder output = new StringBuilder();
            int buffer = 0, filled = 0;
            Action<int, int> write = (value, bits) =>
            {
                for (int b = bits - 1; b >= 0; b--)
                {
                    buffer = (buffer << 1) | ((value >> b) & 1);
                    if (++filled == 15) { output.Append((char)(buffer + 32)); buffer = 0; filled = 0; }
                }
            };
            string prev = null;
            int pos = 0;
            while (pos < input.Length)
            {
                int length = 0, code = -1, found;
                while (pos + length < input.Length && codes.TryGetValue(input.Substring(pos, length + 1), out found)) { code = found; length++; }
                string current;
                if (code < 0)
                {
                    current = input.Substring(pos, 1);
                    write(Literal, Width(next));
                    write(current[0], 16);
                }
                else
                {
                    current = input.Substring(pos, length);
                    write(code, Width(next));
                }
                if (prev != null && !codes.ContainsKey(prev + current[0])) codes[prev + current[0]] = next++;
                if (!codes.ContainsKey(current)) codes[current] = next++;
                prev = current;
                pos += current.Length;
            }
            write(End, Width(next));
            if (filled > 0) write(0, 15 - filled);
            return output.ToString();
        }

        public static string DecompressFromUTF16(string compressed)
        {
            if (compressed == null) return null;
            if (compressed.Length == 0) return "";
            int index = 0, buffer = 0, left = 0;
            Func<int, int> read = bits =>
            {
                int value = 0;
                for (int b = 0; b < bits; b++)
                {
                    if (left == 0)
                    {
                        if (index >= compressed.Length) throw new FormatException("Compressed text ends early.");
                        buffer = compressed[index++] - 32;
                        if (buffer < 0 || buffer >= 1 << 15) throw new FormatException("Not compressed text.");
                        left = 15;
                    }
                    value = (value << 1) | ((buffer >> --left) & 1);
                }
                return value;
            };
            List<string> phrases = new List<string> { null, null };
            HashSet<string> known = new HashSet<string>();
            StringBuilder output = new StringBuilder();
            string prev = null;
            while (true)
            {
                int code = read(Width(phrases.Count));
                if (code == End) return output.ToString();
                string current;
                if (code == Literal) current = ((char)read(16)).ToString();
                else if (code < phrases.Count) current = phrases[code];
                else throw new FormatException("Unknown code " + code + ".");
                output.Append(current);
                if (prev != null && known.Add(prev + current[0])) phrases.Add(prev + current[0]);
                if (known.Add(current)) phrases.Add(current);
                prev = current;
            }
        }
    }
}
