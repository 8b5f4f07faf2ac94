// Stand-in for the platform's find levels (FindOption): how deep a find loads a DTO (1 itself, 2 and 3 its child collections too).
namespace Ufida.T.EAP.Dal
{
    public static class FindOption
    {
        public const int FIND_SELF = 1;
        public const int FIND_LEVEL2 = 2;
        public const int FIND_LEVEL3 = 3;
    }
}
