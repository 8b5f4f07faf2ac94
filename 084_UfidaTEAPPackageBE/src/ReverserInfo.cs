/*
 * Property name and direction for a Reverser; direction defaults to ASC.
 */
namespace Ufida.T.EAP.Package.BE
{
    public struct ReverserInfo
    {
        public string name;
        public Direction direction;
        public enum Direction { ASC, DESC };
    }
}
