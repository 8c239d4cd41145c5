// Stand-in for the string hashing behind Unity's Animator.StringToHash and Shader.PropertyToID.
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// 32-bit FNV-1a over the UTF-8 bytes: the same id in every run and on every machine, since the
    /// game saves these ids in files. A null string hashes like the empty one.
    /// </summary>
    internal static class StableHash
    {
        private const uint OffsetBasis = 2166136261;
        private const uint Prime = 16777619;

        internal static int Of(string text)
        {
            uint hash = OffsetBasis;

            foreach (byte b in Encoding.UTF8.GetBytes(text ?? ""))
            {
                hash ^= b;
                hash *= Prime;
            }

            return unchecked((int)hash);
        }
    }
}
