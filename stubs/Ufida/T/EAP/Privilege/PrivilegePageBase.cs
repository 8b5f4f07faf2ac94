// Stand-in for the platform's page base of the rights pages (Ufida.T.EAP.Privilege.PrivilegePageBase): the user and role services.
namespace Ufida.T.EAP.Privilege
{
    public class PrivilegePageBase : System.Web.UI.Page
    {
        protected Interface.IUserService us = (Interface.IUserService)Aop.ServiceFactory.getService(typeof(Interface.IUserService));
        protected Interface.IGroupService gs = (Interface.IGroupService)Aop.ServiceFactory.getService(typeof(Interface.IGroupService));
    }
}
