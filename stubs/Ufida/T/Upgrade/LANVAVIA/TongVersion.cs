// Stand-in for the platform's product version number (Ufida.T.Upgrade.LANVAVIA.TongVersion): "major.minor.build.revision", e.g.
// "11.300.000.0000"; the empty version is "0.000.000.0000".
using System;

namespace Ufida.T.Upgrade.LANVAVIA
{
    [Serializable]
    public struct TongVersion : IComparable<TongVersion>
    {
        private readonly int[] parts;

        public TongVersion(string version)
        {
            parts = new int[4];
            string[] texts = (version ?? "").Split('.');
            for (int i = 0; i < 4 && i < texts.Length; i++)
                int.TryParse(texts[i], out parts[i]);
        }

        private int Part(int i)
        {
            return parts == null ? 0 : parts[i];
        }

        public int MajorVersion { get { return Part(0); } }
        public int MinorVersion { get { return Part(1); } }

        public int CompareTo(TongVersion other)
        {
            for (int i = 0; i < 4; i++)
                if (Part(i) != other.Part(i))
                    return Part(i).CompareTo(other.Part(i));
            return 0;
        }

        public override bool Equals(object obj)
        {
            return obj is TongVersion && CompareTo((TongVersion)obj) == 0;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0}.{1:000}.{2:000}.{3:0000}", Part(0), Part(1), Part(2), Part(3));
        }
    }
}
