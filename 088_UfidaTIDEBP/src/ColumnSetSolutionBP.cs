/*
 * Business logic for column set solutions. Create and update stamp each child column with the
 * solution ID, and copy gives every child a new ID so none keeps the source row's identity.
 * Copy(name, context) reads the menutype value from the context DTO, then clones a stored solution
 * either as an archive or as a voucher. Both paths look the source up by name, give the clone a
 * fresh ID and the new DTO's names, and save it through the service from ServiceFactory. The
 * voucher path also rewrites field, DTO-property and reference prefixes from the old voucher's
 * names to the new ones.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.IDE.BE;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Dal;
using System.Collections;
using Ufida.T.EAP.Aop;
using System.Data;

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// 列集业务逻辑
    /// </summary>
    public class ColumnSetSolutionBP : BusinessEntityBpBase<ColumnSetSolution,ColumnSetSolutionDTO>, IColumnSetSolutionService
    {
        /// <summary>
        /// Numbers columns 0, 1, 2 ... in list order, so a three-column solution gets positions 0
        /// to 2, and links each column to this solution.
        /// </summary>
        public override void Create(ColumnSetSolutionDTO dto)
        {
            int i = 0;
            foreach (ColumnSetDTO columnDto in dto.ColumnSetDTOs)
            {
                columnDto.SolutionID = dto.ID;
                columnDto.ColPos = i;
                i++;
            }

            base.Create(dto);
        }

        /// <summary>
        /// Only re-links the columns to the solution; their positions are kept as given.
        /// </summary>
        public override void Update(ColumnSetSolutionDTO dto)
        {
            foreach (ColumnSetDTO columnDto in dto.ColumnSetDTOs)
            {
                columnDto.SolutionID = dto.ID;
            }

            base.Update(dto);
        }

        public override ColumnSetSolutionDTO Copy(ColumnSetSolutionDTO dto)
        {
            ColumnSetSolutionDTO newCSDto = base.Copy(dto);
            // A null or empty column list is returned unchanged.
            if (newCSDto.ColumnSetDTOs != null && newCSDto.ColumnSetDTOs.Count !=0)
            {
                foreach (ColumnSetDTO newColumnSetDTO in newCSDto.ColumnSetDTOs)
                {
                    // Each child gets a new ID, New status and a cleared Ts.
                    newColumnSetDTO.ID = ObjectID.NewObjectID();
                    newColumnSetDTO.Status = DTOStatus.New;
                    newColumnSetDTO.Ts = null;
                }
            }
            return newCSDto;
        }

        public IList FindExportList()
        {
            return Be.FindList("", "");
        }

        /// <summary>
        /// 通过DtoInfo创建CsultionSolution
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ColumnSetSolutionDTO CreateByDtoInfo(DTOObjDTO dto)
        {
            return Be.CreateByDtoInfo(dto);
        }

        /// <summary>
        /// 复制一份列集方案
        /// </summary>
        /// <param name="sourceSolutionName">复制列集方案的原方案名</param>
        /// <param name="pc">执行复制的上下文信息对象</param>
        /// <returns></returns>
        public ColumnSetSolutionDTO Copy(string sourceSolutionName, ParamContext pc)
        {
            // The "as string" cast gives null for a missing or non-string value, which falls
            // through to the final null. A value of "1" copies an archive-type solution and "2" a
            // voucher-type one.
            string tplType = pc.Dtoobjdto.GetDynamicFieldValue("menutype") as string;

            if (tplType == "1")
            {
                return CopyArch(sourceSolutionName, pc);
            }
            else if (tplType == "2")
            {
                return CopyVoucher(sourceSolutionName, pc);
            }
            else return null;
        }

        /// <summary>
        /// 复制一份档案类型的列集方案
        /// </summary>
        /// <param name="sourceSolutionName">复制列集方案的原方案名</param>
        /// <param name="pc">执行复制的上下文信息对象</param>
        /// <returns></returns>
        private ColumnSetSolutionDTO CopyArch(string sourceSolutionName, ParamContext pc)
        {
            // Returns null when the context has no source voucher info, no DTO, or no solution
            // with the source name exists.
            ColumnSetSolutionDTO solutionDto = null;
            if (pc.SourceVoucherInfo != null)
            {
                string solutionId = ObjectID.NewObjectID().ToString();

                if (pc.Dtoobjdto == null)
                {
                    return null;
                }

                IColumnSetSolutionService bussService = ServiceFactory.getService(typeof(IColumnSetSolutionService)) as IColumnSetSolutionService;

                //根据原方案名查找出原来对应的列集方案
                IList list = bussService.FindList("", "name='" + (sourceSolutionName ?? string.Empty).Replace("'", "''") + "'");
                // Doubling single quotes keeps the name inside the SQL string literal. Only the
                // first match is copied.
                if (list.Count == 0)
                {
                    return null;
                }

                // The copy is made from a clone, so the found solution is left unchanged; the ID,
                // names and class name come from the new DTO.
                solutionDto = (list[0] as ColumnSetSolutionDTO).Clone() as ColumnSetSolutionDTO;
                solutionDto.ID = solutionId;
                solutionDto.Name = pc.Dtoobjdto.Name;
                solutionDto.Title = pc.Dtoobjdto.Name;
                solutionDto.DtoName = pc.Dtoobjdto.Name;
                solutionDto.ClassFullName = pc.Dtoobjdto.ClassName;
                solutionDto.Status = DTOStatus.New;

                //将每项控件DTO的主键ID都(重新)生成一个唯一的ID
                for (int i = 0; i < solutionDto.ColumnSetDTOs.Count; i++)
                {
                    // Every child gets a new ID, New status and the new solution's ID.
                    solutionDto.ColumnSetDTOs[i].ID = ObjectID.NewObjectID().ToString();
                    solutionDto.ColumnSetDTOs[i].Status = DTOStatus.New;
                    solutionDto.ColumnSetDTOs[i].SolutionID = solutionId;

                    // Columns keyed "ID" lose their precision setting.
                    if (solutionDto.ColumnSetDTOs[i].Field == "ID")
                    {
                        solutionDto.ColumnSetDTOs[i].SetFieldValue("precision", null);
                    }
                }

                //保存拷贝的列集方案
                bussService.Create(solutionDto);
            }
            return solutionDto;
        }


        /// <summary>
        /// 复制一份单据类型的列集方案
        /// </summary>
        /// <param name="sourceSolutionName">复制列集方案的原方案名</param>
        /// <param name="pc">执行复制的上下文信息对象</param>
        /// <returns></returns>
        private ColumnSetSolutionDTO CopyVoucher(string sourceSolutionName, ParamContext pc)
        {
            // Returns null under the same conditions as the archive copy. It also reads the old
            // voucher DTO from the context, whose name is required.
            ColumnSetSolutionDTO solutionDto = null;
            if (pc.SourceVoucherInfo != null)
            {
                string solutionId = ObjectID.NewObjectID().ToString();

                if (pc.Dtoobjdto == null)
                {
                    return null;
                }

                //表体对应DTO的关联属性名称
                string oldVchDetailDtoName = pc.Dtoobjdto.GetDynamicFieldValue("oldVchDetailDtoName") as string;
                string newVchDetailDtoName = pc.Dtoobjdto.GetDynamicFieldValue("newVchDetailDtoName") as string;

                //表体->表头关联字段名
                string oldDetail_Master_RelationPropName = pc.Dtoobjdto.GetDynamicFieldValue("oldDetail_Master_RelationPropName") as string;
                string newDetail_Master_RelationPropName = pc.Dtoobjdto.GetDynamicFieldValue("newDetail_Master_RelationPropName") as string;

                //表头->表体关联字段名
                string oldMaster_Detail_RelationPropName = pc.Dtoobjdto.GetDynamicFieldValue("oldMaster_Detail_RelationPropName") as string;
                string newMaster_Detail_RelationPropName = pc.Dtoobjdto.GetDynamicFieldValue("newMaster_Detail_RelationPropName") as string;

                string newVoucherDtoName = pc.Dtoobjdto.GetDynamicFieldValue("vouchername") as string;
                string oldModuleName = pc.SourceVoucherInfo.Name;

                //原单据DTO
                DTOObjDTO oldVoucherDtoObj = pc.Dtoobjdto.GetDynamicFieldValue("oldvoucherdto") as DTOObjDTO;
                string oldVoucherDtoName = oldVoucherDtoObj.Name;
                string newVoucherDtoName_v1 = pc.Dtoobjdto.Name;

                //原bp名
                string oldModuleBPName1 = oldModuleName + "." + oldMaster_Detail_RelationPropName + ".";
                // Example: module "SaleOrder", old master-to-detail relation "Details", new
                // voucher "MyOrder" and new relation "Items" turn "SaleOrder.Details." into
                // "MyOrder.Items.".
                string newModuleBPName1 = newVoucherDtoName + "." + newMaster_Detail_RelationPropName + ".";

                // The old module plus old voucher DTO name maps to the new voucher name plus the
                // new DTO name.
                string oldModuleBPName2 = oldModuleName + "." + oldVoucherDtoName + ".";
                string newModuleBPName2 = newVoucherDtoName + "." + newVoucherDtoName_v1 + ".";

                // The same pairing, for the old and new detail DTO names.
                string oldModuleBPName3 = oldModuleName + "." + oldVchDetailDtoName + ".";
                string newModuleBPName3 = newVoucherDtoName + "." + newVchDetailDtoName + ".";

                IColumnSetSolutionService bussService = ServiceFactory.getService(typeof(IColumnSetSolutionService)) as IColumnSetSolutionService;

                //根据原方案名查找出原来对应的列集方案
                IList list = bussService.FindList("", "name='" + (sourceSolutionName ?? string.Empty).Replace("'", "''") + "'");
                if (list.Count == 0)
                {
                    return null;
                }

                solutionDto = (list[0] as ColumnSetSolutionDTO).Clone() as ColumnSetSolutionDTO;
                solutionDto.ID = solutionId;
                solutionDto.Name = pc.Dtoobjdto.Name;
                solutionDto.Title = pc.Dtoobjdto.Name;
                solutionDto.DtoName = pc.Dtoobjdto.Name;
                solutionDto.ClassFullName = pc.Dtoobjdto.ClassName;
                solutionDto.Status = DTOStatus.New;

                //将每项控件DTO的主键ID都(重新)生成一个唯一的ID
                for (int i = 0; i < solutionDto.ColumnSetDTOs.Count; i++)
                {
                    solutionDto.ColumnSetDTOs[i].ID = ObjectID.NewObjectID().ToString();
                    solutionDto.ColumnSetDTOs[i].Status = DTOStatus.New;
                    solutionDto.ColumnSetDTOs[i].SolutionID = solutionId;

                    //将Field属性包含原表体->表头关联字段名的替换为新表体->表头关联字段名
                    string field = solutionDto.ColumnSetDTOs[i].Field;
                    if (!string.IsNullOrEmpty(field))
                    {
                        // Only a match at the start counts. With old relation "Master" and new
                        // "Head", "Master.Code" becomes "Head.Code"; the dot survives because only
                        // the old name's length is cut off.
                        int pos = field.IndexOf(oldDetail_Master_RelationPropName + '.');
                        if (pos == 0)
                        {
                            solutionDto.ColumnSetDTOs[i].Field = newDetail_Master_RelationPropName + field.Substring(oldDetail_Master_RelationPropName.Length);
                        }
                    }


                    //将DTO属性替换掉
                    string dtoProp = solutionDto.ColumnSetDTOs[i].DTOProp;
                    if (!string.IsNullOrEmpty(dtoProp))
                    {
                        // The longest prefix is tried first: "SaleOrder.Details.Qty" becomes
                        // "MyOrder.Items.Qty", whereas the bare module check would have produced
                        // "MyOrder.Details.Qty".
                        int pos = dtoProp.IndexOf(oldModuleBPName1);
                        if (pos == 0)
                        {
                            solutionDto.ColumnSetDTOs[i].DTOProp = newModuleBPName1 + dtoProp.Substring(oldModuleBPName1.Length);
                        }
                        else
                        {
                            // Next, a property rooted at the old voucher DTO name is moved to the
                            // new DTO name, keeping the rest, dot included.
                            pos = dtoProp.IndexOf(oldVoucherDtoName + ".");
                            if (pos == 0)
                            {
                                solutionDto.ColumnSetDTOs[i].DTOProp = newVoucherDtoName_v1 + dtoProp.Substring(oldVoucherDtoName.Length);
                            }
                            else
                            {
                                // Last, a property still under the old module name is moved under
                                // the new voucher name.
                                pos = dtoProp.IndexOf(oldModuleName + ".");
                                if (pos == 0)
                                {
                                    solutionDto.ColumnSetDTOs[i].DTOProp = newVoucherDtoName + dtoProp.Substring(oldModuleName.Length);
                                }
                            }
                        }
                    }

                    //将引用DTO属性替换掉
                    string refdto = solutionDto.ColumnSetDTOs[i].RefDtoProp;
                    if (!string.IsNullOrEmpty(refdto))
                    {
                        // A reference path under the old module and voucher DTO, or failing that
                        // under the old module and detail DTO, moves to the matching new prefix.
                        // Any other path stays as it is.
                        int pos = refdto.IndexOf(oldModuleBPName2);
                        if (pos == 0)
                        {
                            solutionDto.ColumnSetDTOs[i].RefDtoProp = newModuleBPName2 + refdto.Substring(oldModuleBPName2.Length);
                        }
                        else
                        {
                            pos = refdto.IndexOf(oldModuleBPName3);
                            if (pos == 0)
                            {
                                solutionDto.ColumnSetDTOs[i].RefDtoProp = newModuleBPName3 + refdto.Substring(oldModuleBPName3.Length);
                            }
                        }
                    }

                    // As in the archive copy, columns keyed "ID" lose their precision.
                    if (solutionDto.ColumnSetDTOs[i].Field == "ID")
                    {
                        solutionDto.ColumnSetDTOs[i].SetFieldValue("precision", null);
                    }
                }

                //保存拷贝的列集方案
                bussService.Create(solutionDto);
            }
            return solutionDto;
        }

        /// <summary>
        /// Returns the ID of the first solution row with this name, or an empty string when no row
        /// is found. Quotes are doubled to keep the name inside the SQL literal.
        /// </summary>
        private string GetSolutionByName(string dtoName)
        {
            string rtnStr = string.Empty;
            DBSession dbSession = DBSessionFactory.getDBSession();
            string sql = string.Format("select id from eap_columnsetsolution where name = '{0}'", (dtoName ?? string.Empty).Replace("'", "''"));
            DataTable dtb = dbSession.findDataTable(sql);
            if (dtb != null && dtb.Rows.Count >0)
            {
                rtnStr = dtb.Rows[0][0].ToString();
            }
            return rtnStr;
        }

        /// <summary>
        /// Returns the name of the voucher with this ID, or an empty string when there is no row.
        /// </summary>
        private string GetVoucherNameById(string voucherId)
        {
            string rtnStr = string.Empty;
            DBSession dbSession = DBSessionFactory.getDBSession();
            string sql = string.Format("select name from eap_voucher where id = '{0}'", (voucherId ?? string.Empty).Replace("'", "''"));
            DataTable dtb = dbSession.findDataTable(sql);
            if (dtb != null && dtb.Rows.Count > 0)
            {
                rtnStr = dtb.Rows[0][0].ToString();
            }
            return rtnStr;
        }
    }
}
