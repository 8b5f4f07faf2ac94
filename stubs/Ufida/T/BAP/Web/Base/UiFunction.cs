// Stand-in for the platform's toolbar functions of a voucher page (Ufida.T.BAP.Web.Base.UiFunction).
namespace Ufida.T.BAP.Web.Base
{
    public class UiFunction
    {
        /// <summary>The page has a toolbar of voucher functions (new, save, delete, ...).</summary>
        public virtual bool HasFunctions
        {
            get { return true; }
        }

        /// <summary>The state each toolbar function was given, by name.</summary>
        public System.Collections.Generic.Dictionary<string, FunctionState> States { get; } = new System.Collections.Generic.Dictionary<string, FunctionState>();

        public void SetFunction(string name, FunctionState state)
        {
            States[name] = state;
        }
    }
}
