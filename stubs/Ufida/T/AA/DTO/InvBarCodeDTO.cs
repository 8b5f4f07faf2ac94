// Stand-in for the platform archives' barcode of an inventory (Ufida.T.AA.DTO.InvBarCodeDTO).
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class InvBarCodeDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdinventoryDTO { get; set; }
        public object Idunit { get; set; }
        public string BarCode { get; set; }
        public UnitDTO Unit { get; set; }
    }
}
