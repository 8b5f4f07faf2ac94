/*
 * Handles voucher body tables. Most methods pass straight through to the entity for DTO lookup,
 * the summary-detail flag, table IDs and creating a sum table. The anchor types for child grids
 * are the one fixed list built here.
 */
using System;
using System.Collections.Generic;

using Ufida.T.IDE.Interface;
using Ufida.T.IDE.BE;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.BusinessApplication.Entity;

namespace Ufida.T.IDE.BP
{
	public class VoucherTableBP : BusinessEntityBpBase<VoucherTable, TableInfo>, IVoucherTableService
	{
        public DTOPropertyDTO GetDTOObjByDTOName(string dtoName)
        {
            return Be.GetDTOObjByDTOName(dtoName);
        }

        public IList<ChildGridAncherType> GetChildGridAncherTypes()
        {
          // Builds a new list on every call, with five anchor types coded 0 to 4 in order. The IDs
          // are fixed GUIDs, so the same type keeps the same ID across calls and callers can match
          // on either ID or Code.
          return new List<ChildGridAncherType>()
        {
          new ChildGridAncherType() { ID=new Guid("15FD6C76-EB2A-4E64-8B91-302471661C53"), Code=0,Name="弹出可停靠"},
          new ChildGridAncherType() { ID=new Guid("00E106FA-9CFE-4DEB-BE01-999E7E0D070A"), Code=1,Name="停靠底部"},
          new ChildGridAncherType() { ID=new Guid("5C87277C-0BB2-438E-83CD-E06AD8443AB1"), Code=2,Name="停靠右侧"},
          new ChildGridAncherType() { ID=new Guid("151D29BA-8910-4D24-A45E-E7E79C7D9743"), Code=3,Name="弹出不可停靠"},
          new ChildGridAncherType() { ID=new Guid("1620A547-F922-45F4-B787-0BCFC5A3F12A"), Code=4,Name="固定在底部"}
        };
        }

        public bool GetIsSumDetail(string tableName,string voucherId)
        {
            return Be.GetIsSumDetail(tableName,voucherId);
        }

        /// <summary>
        /// 获取单据表体的ID
        /// </summary>
        /// <param name="voucherId">单据ID</param>
        /// <param name="tableName">表体名称</param>
        /// <returns></returns>
        public string GetVoucherTableId(string voucherId, string tableName)
        {
            return Be.GetVoucherTableId(voucherId, tableName);
        }
        /// <summary>
        /// 单据增加合计表体
        /// </summary>
        /// <param name="tableInfo"></param>
        public TableInfo CreateSumTable(TableInfo tableInfo)
        {
          return Be.CreateSumTable(tableInfo);
        }
	}
}
