/*
 * Supplies two constant GUID-format strings used as keys for the standard and manual upgrade
 * modes; the class holds nothing else.
 */
namespace Ufida.T.ME.DTO
{
    public class MemberUpgradeTypeEnum
    {
        /// <summary>
        /// 标准升级
        /// </summary>
        public const string StandardUpgrade = "553791A9-9091-4B9E-BB2D-A85207D0CDAC";

        /// <summary>
        /// 手工升级
        /// </summary>
        public const string ManualUpgrade = "2C41B72F-C357-47BD-B2D3-051B4DBE4EC4";
    }
}
