// Stand-in for NVelocity's MethodInvocationException (NVelocity.Exception; NVelocity is not served on NuGet).
namespace NVelocity.Exception
{
    public class MethodInvocationException : System.Exception
    {
        public MethodInvocationException(string message) : base(message)
        {
        }

        public MethodInvocationException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }
}
