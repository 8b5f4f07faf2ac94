// Stand-in for NVelocity's ParseErrorException (NVelocity.Exception; NVelocity is not served on NuGet).
namespace NVelocity.Exception
{
    public class ParseErrorException : System.Exception
    {
        public ParseErrorException(string message) : base(message)
        {
        }

        public ParseErrorException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }
}
