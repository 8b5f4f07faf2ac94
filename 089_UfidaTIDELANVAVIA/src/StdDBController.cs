/*
 * Controller that answers a request by creating a fresh StdDBView and running it.
 */
using System;
using Ufida.T.BAP.Web.MVC;
using Ufida.T.EAP.AppBase;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IDE.LANVAVIA
{
    public class StdDBController : ITController, IAppHandler
    {
        #region ITController成员

        private IStdDBView view;
        /// <summary>
        /// The explicit interface member forwards to the virtual Execute, so subclasses can change
        /// it.
        /// </summary>
        void ITController.Execute(RequestContext requestContext)
        {
            this.Execute(requestContext);
        }

        #endregion

        #region IAppHandler成员

        public virtual void AppEventHandler(object sender, AppEventArgs e)
        {
        }

        #endregion

        protected virtual void Execute(RequestContext requestContext)
        {
            // Any exception from creating or running the view is caught and dropped, so the caller
            // never sees a failure from this controller.
            try
            {
                view = GetView();
                view.Run(requestContext);
            }
            catch (Exception)
            {
            }
        }

        private IStdDBView GetView()
        {
            return new StdDBView();
        }

    }
}
