/*
 * Contract that returns a light-app URL string for an org id and a current version number.
 */
namespace Ufida.T.EAP.Package.Interface
{
	public interface IPackageService
	{
		string GetLightAppUrl(string orgid, int curVersion);
	}
}
