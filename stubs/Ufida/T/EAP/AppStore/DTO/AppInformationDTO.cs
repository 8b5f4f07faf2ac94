// Stand-in for the app store's app record (Ufida.T.EAP.AppStore.DTO.AppInformationDTO): the fields the store page lists.
using System;

namespace Ufida.T.EAP.AppStore.DTO
{
    [Serializable]
    public class AppInformationDTO
    {
        public string AppID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string Url { get; set; }
        public string ImgUrl { get; set; }
        public string CompanyName { get; set; }
        public int SetupNum { get; set; }
        public int AppType { get; set; }
        public int AppState { get; set; }
        public int SaleType { get; set; }
        public int GetWay { get; set; }
        public bool Isfree { get; set; }
        public string EndDate { get; set; }
        public string CooperationCategory { get; set; }
        public SetupAppDTO CurrentAccountSetupApp { get; set; }
    }
}
