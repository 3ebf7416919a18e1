// Stands in for Unity.Collections: FixedString64Bytes (at most 61 UTF-8 bytes).
using System;
using System.Text;

namespace Unity.Collections
{
    public struct FixedString64Bytes : IEquatable<FixedString64Bytes>
    {
        private string value;

        public static implicit operator FixedString64Bytes(string s)
        {
            s = s ?? "";
            int bytes = 0, chars = 0;
            foreach (Rune r in s.EnumerateRunes())
            {
                if (bytes + r.Utf8SequenceLength > 61) break;
                bytes += r.Utf8SequenceLength;
                chars += r.Utf16SequenceLength;
            }
            return new FixedString64Bytes { value = s.Substring(0, chars) };
        }

        public override string ToString() => value ?? "";
        public bool Equals(FixedString64Bytes other) => ToString() == other.ToString();
        public override bool Equals(object obj) => obj is FixedString64Bytes o && Equals(o);
        public override int GetHashCode() => ToString().GetHashCode();
        public static bool operator ==(FixedString64Bytes a, FixedString64Bytes b) => a.Equals(b);
        public static bool operator !=(FixedString64Bytes a, FixedString64Bytes b) => !a.Equals(b);
    }
}
