// Stand-in for the ledger formula keyword DTO (Ufida.T.GL.DTO.AccessDataFunc.KeyWordDTO): a word of GL_KeyWord (借, 贷, 原币, ...), its code and whether it is in use.
using System;

namespace Ufida.T.GL.DTO.AccessDataFunc
{
    [Serializable]
    public class KeyWordDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Word { get; set; }
        /// <summary>1 while the keyword is in use (GL_KeyWord.isUsed).</summary>
        public int IsUsed { get; set; }
    }
}
