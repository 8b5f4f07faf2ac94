// Stand-in for the cloud link's light-app package record (Ufida.T.EAP.NetJoin.DTO.LightAppDTO).
namespace Ufida.T.EAP.NetJoin.DTO
{
    public class LightAppDTO
    {
        /// <summary>The server version the package is for.</summary>
        public string MelrilinVersionNo { get; set; }

        /// <summary>The package's own (client) version number; 0 when none was found.</summary>
        public int VersionNo { get; set; }

        /// <summary>"androidFile;iosFile" on this server.</summary>
        public string AccPath { get; set; }
    }
}
