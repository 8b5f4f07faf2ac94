/*
 * Entry point: passes the detected IIS version and the command-line arguments to
 * IISConfigManager.Handle.
 */
namespace Ufida.T.BAP.Setup
{
    class Program
    {
        static void Main(string[] args)
        {
           
                IISConfigManager.Handle(IISConfigManager.GetIISServerVersion(), args);
            
        }
    }
}
