using System;

namespace RawInputLibrary
{
    public static class Hash
    {
        /// <summary>
        /// 64-bit FNV-1a over the characters of Text. Unlike String.GetHashCode it gives the same
        /// number for the same device name in every run and on every machine.
        /// </summary>
        public static long GetHash(string Text)
        {
            ulong hash = 14695981039346656037;
            foreach (char c in Text)
            {
                hash ^= c;
                hash *= 1099511628211;
            }
            return (long)hash;
        }
    }
}
