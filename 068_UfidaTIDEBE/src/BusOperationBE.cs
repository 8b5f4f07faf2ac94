/*
 * Prepares business-operation DTOs before the base hooks save them. Create and update both run
 * Validate first and then shorten a ShortCut longer than one character to its last '+'-separated
 * part. Only create also looks up a non-blank Code to fill Idbusoperationmain. Each hook ends by
 * calling the matching base hook.
 */
using System;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.DTOSetting;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.IDE.BE
{
    public class BusOperationBE : BusinessEntityTemplate<Ufida.T.EAP.MetaInfo.BusOperationDTO>
    {
        protected override void Validate()
        {
            base.Validate();
        }
        protected override void OnCreating()
        {
            Validate();

            // Keeps only the key that follows the last '+'. For example, "Ctrl+S" is stored as
            // "S". A value with no '+' is kept as it is.
            if (this.DTO.ShortCut != null && this.DTO.ShortCut.Length > 1)
            {
                // "Ctrl+Shift+F5" yields "F5" rather than "Shift+F5", and a trailing '+' as in
                // "Ctrl+" leaves an empty string, because Last() takes the final split element.
                this.DTO.ShortCut = this.DTO.ShortCut.Split(new char[] { '+' }).Last();
                
            }
            if (!string.IsNullOrWhiteSpace(this.DTO.Code))
            {
                // {0} receives the escaped Code and {1} receives the fixed id chosen from ViewType
                // below; a ViewType other than 1, 2 or 4 sets no id.
                string oql = "select id from EAP_BusOperationMain  where code='{0}' and viewtype='{1}'";
                string BusOperationMainid="";
                if(this.DTO.ViewType==1)
                {
                    BusOperationMainid="10CBC494-559A-4C38-97E9-CC8523FB906A";
                }
                if(this.DTO.ViewType==2)
                {
                    BusOperationMainid="E9E4A568-D220-4860-819F-A467337C0EF2";
                }
                if(this.DTO.ViewType==4)
                {
                    BusOperationMainid="35169287-A366-4362-A622-5DE00014AB5C";
                }
                // Single quotes in Code are doubled so the value stays inside its quoted literal,
                // e.g. a'b becomes a''b.
                oql = string.Format(oql, this.DTO.Code.Replace("'", "''"), BusOperationMainid);
                DBSession session = DBSessionFactory.getDBSession();
                // The scalar returned by findValue is stored as text in Idbusoperationmain.
                string value = session.findValue(oql).ToString();
                this.DTO.Idbusoperationmain = value;

            }

            base.OnCreating();
        }



        protected override void OnUpdating()
        {


            Validate();
            // Updates skip the Code lookup, so Idbusoperationmain is not recomputed when Code or
            // ViewType change.
            if (this.DTO.ShortCut != null && this.DTO.ShortCut.Length > 1)
            {
                this.DTO.ShortCut = this.DTO.ShortCut.Split(new char[] { '+' }).Last();
                
            }
            base.OnUpdating();
        }


    }
}
