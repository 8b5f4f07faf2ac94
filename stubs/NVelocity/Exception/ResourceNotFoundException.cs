// Stand-in for NVelocity's ResourceNotFoundException (NVelocity.Exception; NVelocity is not served on NuGet).
namespace NVelocity.Exception
{
    public class ResourceNotFoundException : System.Exception
    {
        public ResourceNotFoundException(string message) : base(message)
        {
        }

        public ResourceNotFoundException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }
}
