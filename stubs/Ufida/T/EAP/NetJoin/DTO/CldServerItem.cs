// Stand-in for the cloud link's database-server entry (the type of Ufida.T.EAP.NetJoin.DTO.ConfigItem.CldServer).
namespace Ufida.T.EAP.NetJoin.DTO
{
    [System.Serializable]
    public class CldServerItem
    {
        /// <summary>The name of the cloud's database (a database of the data stand-in's server).</summary>
        public string DataBase { get; set; }
    }
}
