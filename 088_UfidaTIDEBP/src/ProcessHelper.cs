/*
 * Finds menus, vouchers, entities and relations in the metadata tables for the quick-build
 * process, and inserts the rows a newly built voucher or archive needs: a voucher type,
 * coding-rule relations, a designer-tree entry and a print setting. Lookups either go through
 * service interfaces resolved from ServiceFactory or run raw SQL on a DBSession from
 * DBSessionFactory. Text placed inside SQL literals passes through EscapeSqlValue first. Each
 * insert helper counts matching rows and returns early if one exists, so repeated calls add
 * nothing, then writes inside a transaction that is rolled back and rethrown on failure. The two
 * GetBaseChangedDtoObjDto overloads turn a template entity into a new one with fresh IDs and fill
 * in missing relation metadata; the longer one also records old-to-new ID mappings in dictionaries
 * the caller supplies. The class has no fields, so calls share state only through the database.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Dal;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.SystemObject;
using IVoucherService = Ufida.T.IDE.Interface.IVoucherService; // both namespaces imported have an IVoucherService: this file means the IDE one

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// process帮助方法
    /// </summary>
    class ProcessHelper
    {

        /// <summary>
        /// 根据单据类型ID和快速构建类型；查找具体的树形菜单或列表菜单
        /// </summary>
        /// <param name="voucherid"></param>
        /// <param name="idemenuyype">IDE菜单类型；1=单据树，2=单据列表，3=档案树</param>
        /// <returns></returns>
        public static MenuInfoDTO FindMenuDTOByVoucherID(string voucherid, int idemenuyype)
        {
            // A null or empty voucher ID returns null before any service is resolved or any query
            // runs.
            if (string.IsNullOrEmpty(voucherid))
                return null;

            // ModuleId decides which view module's view sets are scanned. It is set only by the
            // switch below, which is why it can be formatted into the filter without escaping.
            string ModuleId = string.Empty;

            //取出单据目录对应的ModuleID
            MenuInfoDTO menudto = new MenuInfoDTO();
            // Menu types 1, 2 and 3 each map to one fixed module ID. The type-1 ID is the same one
            // that GetModuleIdByVoucherStyle returns for styles 2 and 6, and the type-2 ID is the
            // one it returns for styles 1 and 5.
            switch (idemenuyype)
            {
                //单据树
                case 1:
                    ModuleId = "3A776A05-C253-4AFE-94D2-600F33D38FB9";
                    break;
                //单据列表
                case 2:
                    ModuleId = "B6D7170F-03BA-4F94-8E2D-CA861B8D7673";
                    break;
                //档案树
                case 3:
                    ModuleId = "F3E59163-D5D3-4B9C-ABA6-41A0C59AFFF8";
                    break;
                // Any menu type outside 1 to 3 ends the search with null, before the voucher is
                // looked up.
                default:
                    return null;
            }

            //找到单据名
            var voucherService = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            // Only the voucher's Name is used from here on. It is matched against view-set item
            // values and, in the fallback, against menu names.
            VoucherInfo voucherinfo = voucherService.FindById(voucherid);



            //在视图集表中查找单据目录对应的目录项--条件为视图ID为单据目录的Id，并且DTOName在视图集表中的视图集内容中的名称会有对应的单据名的
            var viewSetService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;

            // Loads every view set of the chosen module. Matching happens in memory below, not in
            // the SQL filter.
            IList viewsetlist = viewSetService.FindList("", string.Format("IDViewModule='{0}'", ModuleId));           

            //单据名，单据dto名相同
            string dtoname = voucherinfo.Name;
            // voucherviewsetname is assigned nowhere else in this method.
            string voucherviewsetname = string.Empty;

            // Set once a matching item belongs to a view set without a menu. From then on no more
            // view sets are examined, and the method goes straight to the name-based menu lookup.
            bool IgnoreMenu = false;
            // View sets are visited in the order FindList returns them. The first match that
            // resolves to an existing menu wins.
            foreach (ViewSetDTO viewsetdto in viewsetlist)
            {
                // Tested at the top of each outer pass because the inner break only leaves the
                // inner loop.
                if (IgnoreMenu)
                {
                    break;
                }
                // An item matches when its parameter code ID, upper-cased to meet the upper-case
                // constant, is the fixed DTO-name parameter ID, and its value equals dtoname
                // ignoring case.
                foreach (ViewSetItemDTO viewsetitemdto in viewsetdto.ViewSetItemDTOs)
                {
                    //DtoName 条件过滤
                    if (viewsetitemdto.ParameterCode.Id.ToUpper() == "2459037C-69CC-40EA-8C36-91D3CCA74E78"
                        &&string.Compare(dtoname,viewsetitemdto.ParameterValue,true)==0)
                    {
                        // When the matching view set has a menu, that menu is returned if the menu
                        // service finds it. If the service returns null, scanning carries on with
                        // the remaining items and view sets.
                        if (viewsetdto.IDMenu != null)
                        {
                            // The menu service is resolved only when a match with a menu ID is
                            // found.
                            var iIDEMenuSrv = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
                            // IDMenu is converted with ToString, so FindById receives the ID in
                            // its default text form.
                            MenuInfoDTO _menudto = iIDEMenuSrv.FindById(viewsetdto.IDMenu.ToString());
                            if (_menudto != null)
                                return _menudto;
                        }
                        else
                        {
                            //这个视图配置的视图级别是单据级别 要替换
                            IgnoreMenu = true;
                            // Leaves the item loop only. IgnoreMenu then stops the view-set loop
                            // at its next pass.
                            break;
                        }
                    }
                }
            }

            //在菜单表中查找名称等于单据名的菜单
            var iIDEMenuService = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            // Fallback when no view set yields a menu: the first menu whose name equals the
            // voucher name, with quotes doubled by EscapeSqlValue. If several menus share the
            // name, the one returned depends on FindList's order.
            IList menuList = iIDEMenuService.FindList("", string.Format("name='{0}'", EscapeSqlValue(dtoname)));
            if (menuList.Count > 0)
            {
                // The element is cast with as, so an element of another type would give null here.
                return menuList[0] as MenuInfoDTO;
            }

            // Null when neither the view sets nor the menu names give a menu.
            return null;
        }

        /// <summary>
        /// 根据单据名称找到单据明细表实体名
        /// </summary>
        /// <param name="VoucherName"></param>
        /// <returns></returns>
        public static string GetVoucherDetailDtoNameByVoucherName(string VoucherName)
        {
            // Picks the DTO name of the lowest-TabIndex table of type 'Table' belonging to the
            // voucher with this name, skipping tables whose name contains "_Sum". The subquery is
            // compared with '=', so SQL Server raises an error if two vouchers share the name.
            string strsql = "select top 1 dtoname from eap_VoucherTable where TableType='Table' and charindex('_Sum',name)=0 and " + " VoucherID=(select id from eap_Voucher where Name='" + EscapeSqlValue(VoucherName) + "') order by TabIndex";
            DBSession dBSession = DBSessionFactory.getDBSession();
            // findValue gives null when the query returns no row, which happens for an unknown
            // voucher or one without a qualifying table.
            object objValue = dBSession.findValue(strsql);
            // A missing value becomes an empty string rather than null, so callers test with
            // string.IsNullOrEmpty.
            if (objValue != null)
            {
                return objValue.ToString();
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// 根据实体名，如果能够找到自身组合关系的属性字段名，就返回
        /// </summary>
        /// <param name="dtoname"></param>
        /// <returns></returns>
        public static string FindFreeParentFieldByDtoName(string dtoname)
        {
            // Entity metadata comes from the dictionary service, not from direct SQL as in the
            // neighbouring helpers.
            IDTODictService dtoSrv = ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;
            DTOInfo dto = dtoSrv.getDtoByName(dtoname);
            // An unknown entity name throws instead of returning empty, so callers need not tell
            // "no entity" apart from "no self relation".
            if (dto == null)
                throw new Exception("不存在实体" + dtoname);

            // Only relations returned for this entity are searched.
            DTORelation[] relations = dtoSrv.getRelations(dto);

            foreach (DTORelation relation in relations)
            {
                // Looks for a self-composition: a Combination relation whose source and target are
                // both this entity, with IDs compared ignoring case. This is the shape of a parent
                // link inside a tree-like entity.
                if (string.Compare(dto.Id, relation.IdFromDto, true) == 0 && string.Compare(dto.Id, relation.IdToDto, true) == 0
                    && relation.RelationType == RelationType.Combination)
                {
                    string fromProp = relation.IdFromProperty;
                    // Properties are loaded only once such a relation is found. An empty property
                    // set throws rather than returning empty.
                    DTOPropertyInfo[] dtoPropertyInfos = dtoSrv.getDtoProperties(dto);
                    if (dtoPropertyInfos == null || dtoPropertyInfos.Length == 0)
                        throw new Exception("对应的eap_Dtoproperty表中不存在该实体" + dto.Title + "的属性！");
                    // The property whose Id equals the relation's source property gives the
                    // returned FieldName. If none matches, the outer loop moves on to the next
                    // relation.
                    foreach (DTOPropertyInfo propertyinfo in dtoPropertyInfos)
                    {
                        if (string.Compare(relation.IdFromProperty, propertyinfo.Id, true) == 0)
                        {
                            return propertyinfo.FieldName;
                        }
                    }
                }
            }

            // Empty string when the entity has no self-composition or its source property isn't
            // among the entity's properties.
            return string.Empty;
        }

        /// <summary>
        /// 根据单据名称 找到单据的Id
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetVoucherIdByVoucherName(string name)
        {
            // Stays empty when no voucher matches.
            string strid = string.Empty;
            DBSession session = DBSessionFactory.getDBSession();
            // Only vouchers whose VoucherStyle is 2 or 6 match. GetModuleIdByVoucherStyle maps
            // exactly these two styles to the module ID of the voucher tree.
            string strsql = string.Format("select Id from eap_voucher where name = '{0}' "
                +
                //定义修改
                "and VoucherStyle in(2,6) "
                , EscapeSqlValue(name));

            // findDataTable is used instead of findValue, so an empty result is detected through
            // the row count.
            System.Data.DataTable dt = session.findDataTable(strsql);
            if (dt != null && dt.Rows.Count > 0)
            {
                // With several matching vouchers, the first row the server returns is taken; the
                // query has no ORDER BY.
                strid = dt.Rows[0][0].ToString();
            }
            return strid;
        }

        /// <summary>
        /// 根据实体名和实体Id，如果能够找到关联此实体的属性名，就返回
        /// </summary>
        /// <param name="fromDtoName"></param>
        /// <param name="toDtoId"></param>
        /// <returns></returns>
        public static string GetRelationPropName(string fromDtoName, string toDtoId)
        {
            // Three nested lookups: the entity ID for fromDtoName, then the relation from that
            // entity to toDtoId, then the name of the relation's idProperty. Each subquery uses
            // '=', so two matching entities or two relations between the same pair make the
            // statement fail instead of picking one.
            string strsql = "select name from eap_DTOProperty where id =" +
                "(select idProperty from eap_DTORelation where idfromdto=(select id from eap_Dto where name='"
                + EscapeSqlValue(fromDtoName) + "' ) and idtodto='" + EscapeSqlValue(toDtoId) + "')";

            DBSession dBSession = DBSessionFactory.getDBSession();
            // Null when any step of the chain finds nothing.
            object objValue = dBSession.findValue(strsql);
            if (objValue != null)
            {
                // A found name is returned as text; a missing one becomes an empty string.
                return objValue.ToString();
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// 保存单据类型（目前菜单快速构建 并不要求快速构建单据时 自动填充单据类型）
        /// </summary>
        /// <param name="newVoucherTypeID">单据类型ID</param>
        /// <param name="code">编码</param>
        /// <param name="name">名称</param>
        /// <param name="moduleCode">所属模块（快速构建菜单时是单据的模块）</param>
        /// <param name="dtoName">单据实体</param>
        /// <param name="isAudingVisible">是否需要审核</param>
        /// <param name="isMessageCenterVisible">消息中心是否可见</param>
        public static void SaveVoucherType(string newVoucherTypeID, string code, string name,
             string moduleCode, string dtoName, bool isAudingVisible,bool isMessageCenterVisible)
        {
            // This session serves only the existence check and the display-order lookup; the
            // insert takes a fresh session further down.
            DBSession dbSession = DBSessionFactory.getDBSession();

            StringBuilder sqlBuffer = null;
            SqlParameter[] pms = null;

            //检查是否已存在记录
            int recordcount = dbSession.getCount("SM_VoucherType", string.Format("Code='{0}'", EscapeSqlValue(code)));
            if (recordcount > 0)
                return;

            //将新单据存入 单据类型表
            object displayorder = dbSession.findValue("select top 1 displayorder from sm_vouchertype  order by displayorder desc");
            int newDislayOrder = 0;
            if (displayorder != null)
            {
                // The cast unboxes, so the column must come back as a boxed Int32.
                newDislayOrder = (int)displayorder + 1;
            }

            #region 将新单据存入 单据类型表 定义VoucherType sql后演化
            sqlBuffer = new StringBuilder();

            // The column list and the VALUES list pair up by parameter name. The array below pairs
            // names with values by index.
            sqlBuffer.Append("INSERT INTO [SM_VoucherType]");
            sqlBuffer.Append("(");
            sqlBuffer.Append(" [Id],[code],[name],[modulename] ,[AuditModule],[isautofillbreakpoint],[iseditable],[isneedaudit]");
            sqlBuffer.Append(",[prefixion1],[prefixion1length],[prefixion1content],[iscreatorderbyprefixion1]");
            sqlBuffer.Append(",[prefixion2],[prefixion2content] ,[prefixion2length],[iscreatorderbyprefixion2]");
            sqlBuffer.Append(",[prefixion3],[prefixion3content] ,[prefixion3length],[iscreatorderbyprefixion3]");
            sqlBuffer.Append(",[separator],[serialnolength],[startordenalnumber],[disabled],[issystem],[isCodingVisible],[isAudingVisible]");
            sqlBuffer.Append(",[vouchertypealias],[isautocreate],[DisplayOrder],[DtoName],[VoucherName],[DataType],[isMessageCenterVisible],[isVoucherSearchVisible]");
            sqlBuffer.Append(",[prefixion1InterceptType],[prefixion2InterceptType],[prefixion3InterceptType]");
            sqlBuffer.Append(",[IsNeedWorkFlow],[CodeManner],[IsPrefix1ReadOnly],[SysPropFields],[isAuditPrint]");
            sqlBuffer.Append(")");
            sqlBuffer.Append("VALUES");
            sqlBuffer.Append(" (");
            sqlBuffer.Append(" @Id,@code,@name,@modulename,@AuditModule,@isautofillbreakpoint,@iseditable,@isneedaudit");
            sqlBuffer.Append(",@prefixion1,@prefixion1length,@prefixion1content,@iscreatorderbyprefixion1");
            sqlBuffer.Append(",@prefixion2,@prefixion2content ,@prefixion2length,@iscreatorderbyprefixion2");
            sqlBuffer.Append(",@prefixion3,@prefixion3content ,@prefixion3length,@iscreatorderbyprefixion3");
            sqlBuffer.Append(",@separator,@serialnolength,@startordenalnumber,@disabled,@issystem,@isCodingVisible,@isAudingVisible");
            sqlBuffer.Append(",@vouchertypealias,@isautocreate,@DisplayOrder,@DtoName,@VoucherName,@DataType,@isMessageCenterVisible,@isVoucherSearchVisible");
            sqlBuffer.Append(",@prefixion1InterceptType,@prefixion2InterceptType,@prefixion3InterceptType");
            sqlBuffer.Append(",@IsNeedWorkFlow,@CodeManner,@IsPrefix1ReadOnly,@SysPropFields,@isAuditPrint");
            sqlBuffer.Append(" )");

            // Holds 43 parameters. Values are assigned below by index, so moving an entry here
            // moves its value to another column. For prefixes 2 and 3 the length comes before the
            // content, unlike in the SQL text; binding is by name, so only the index-to-name
            // pairing here counts.
            pms = new SqlParameter[] {
				new SqlParameter("@Id",SqlDbType.UniqueIdentifier),				new SqlParameter("@code",SqlDbType.NVarChar),				new SqlParameter("@name",SqlDbType.NVarChar),
				new SqlParameter("@modulename",SqlDbType.NVarChar),new SqlParameter("@AuditModule",SqlDbType.NVarChar),new SqlParameter("@isautofillbreakpoint",SqlDbType.TinyInt),new SqlParameter("@iseditable",SqlDbType.TinyInt),new SqlParameter("@isneedaudit",SqlDbType.TinyInt),new SqlParameter("@prefixion1",SqlDbType.NVarChar),new SqlParameter("@prefixion1length",SqlDbType.Int),new SqlParameter("@prefixion1content",SqlDbType.NVarChar),new SqlParameter("@iscreatorderbyprefixion1",SqlDbType.TinyInt),new SqlParameter("@prefixion2",SqlDbType.NVarChar),new SqlParameter("@prefixion2length",SqlDbType.Int),
				new SqlParameter("@prefixion2content",SqlDbType.NVarChar),new SqlParameter("@iscreatorderbyprefixion2",SqlDbType.TinyInt),new SqlParameter("@prefixion3",SqlDbType.NVarChar),new SqlParameter("@prefixion3length",SqlDbType.Int),new SqlParameter("@prefixion3content",SqlDbType.NVarChar),new SqlParameter("@iscreatorderbyprefixion3",SqlDbType.TinyInt),new SqlParameter("@separator",SqlDbType.NVarChar),new SqlParameter("@serialnolength",SqlDbType.Int),new SqlParameter("@startordenalnumber",SqlDbType.Decimal),new SqlParameter("@disabled",SqlDbType.TinyInt),new SqlParameter("@issystem",SqlDbType.TinyInt),new SqlParameter("@isCodingVisible",SqlDbType.TinyInt),
				new SqlParameter("@isAudingVisible",SqlDbType.TinyInt),new SqlParameter("@vouchertypealias",SqlDbType.NVarChar),new SqlParameter("@isautocreate",SqlDbType.TinyInt),new SqlParameter("@DisplayOrder",SqlDbType.Int),
                new SqlParameter("@DtoName",SqlDbType.NVarChar),new SqlParameter("@VoucherName",SqlDbType.NVarChar),new SqlParameter("@DataType",SqlDbType.NVarChar),
                new SqlParameter("@isMessageCenterVisible",SqlDbType.TinyInt),new SqlParameter("@isVoucherSearchVisible",SqlDbType.TinyInt),
                new SqlParameter("@prefixion1InterceptType",SqlDbType.Int),new SqlParameter("@prefixion2InterceptType",SqlDbType.Int),
                new SqlParameter("@prefixion3InterceptType",SqlDbType.Int),
                new SqlParameter("@IsNeedWorkFlow",SqlDbType.TinyInt),new SqlParameter("@CodeManner",SqlDbType.Int),
                new SqlParameter("@IsPrefix1ReadOnly",SqlDbType.Int),new SqlParameter("@SysPropFields",SqlDbType.NVarChar),
                new SqlParameter("@isAuditPrint",SqlDbType.TinyInt)
			};

            // Guid.Parse throws FormatException for a malformed ID before anything is written.
            pms[0].Value = Guid.Parse(newVoucherTypeID);
            pms[1].Value = code;
            pms[2].Value = name;
            // moduleCode fills both modulename and AuditModule.
            pms[3].Value = moduleCode;
            pms[4].Value = moduleCode;
            pms[5].Value = 0;
            pms[6].Value = 1;
            // isneedaudit follows isAudingVisible, as does the isAudingVisible column further
            // down.
            pms[7].Value = isAudingVisible ? 1 : 0;
            // Prefix 1 is "VC01", with the voucher code as its content and the code's length as
            // its prefix length. For example, code "PO" gives content "PO" and length 2.
            pms[8].Value = "VC01";
            pms[9].Value = code.Length;
            pms[10].Value = code;
            // true ? 1 : 0 always yields 1. The same pattern is used for the other flags set this
            // way.
            pms[11].Value = true ? 1 : 0;
            // Prefix 2 is "VC02", with length 7 and content "YM". Like prefix 1, it is flagged to
            // take part in number creation.
            pms[12].Value = "VC02";
            pms[13].Value = 7;
            pms[14].Value = "YM";
            pms[15].Value = true ? 1 : 0;

            // Prefix 3 is left empty: all four of its columns are NULL.
            pms[16].Value = DBNull.Value;
            pms[17].Value = DBNull.Value;
            pms[18].Value = DBNull.Value;
            pms[19].Value = DBNull.Value;

            // The separator is "-", with a serial length of 4 starting at 1.
            pms[20].Value = "-";
            pms[21].Value = 4;
            pms[22].Value = 1;
            // The new type is neither disabled nor a system type.
            pms[23].Value = 0;
            pms[24].Value = 0;
            pms[25].Value = true ? 1 : 0;


            pms[26].Value = isAudingVisible ? 1 : 0;
            // The code is reused as the alias here and as VoucherName at index 31.
            pms[27].Value = code;
            pms[28].Value = true ? 1 : 0;
            // Index 29 is the DisplayOrder worked out above.
            pms[29].Value = newDislayOrder;

            pms[30].Value = dtoName;
            pms[31].Value = code;
            // DataType is 1 for vouchers; SaveVoucherType_Archive writes 2.
            pms[32].Value = 1;            

            // Message-centre visibility comes from the caller. Voucher search visibility is always
            // on.
            pms[33].Value = isMessageCenterVisible ? 1 : 0;
            pms[34].Value = true ? 1 : 0;

            // The intercept type is 0 for all three prefixes.
            pms[35].Value = 0;
            pms[36].Value = 0;
            pms[37].Value = 0;

            // The workflow, code manner, prefix-1 read-only, system property fields and
            // audit-print columns are left NULL.
            pms[38].Value = DBNull.Value;
            pms[39].Value = DBNull.Value;
            pms[40].Value = DBNull.Value;
            pms[41].Value = DBNull.Value;

            pms[42].Value = DBNull.Value;

            #endregion

            // The insert runs on a session taken from the factory at this point.
            dbSession = DBSessionFactory.getDBSession();
            try
            {
                // A single insert inside a transaction. On any exception it rolls back and
                // rethrows with throw;, which keeps the original stack trace. The session is
                // closed in every case.
                dbSession.beginTransaction();
                dbSession.executeNonQuery(sqlBuffer.ToString(), pms);
                dbSession.commit();

            }
            catch
            {
                dbSession.rollback();
                throw;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        ///  保存单据类型编码规则关联表的关系
        /// </summary>
        /// <param name="voucherTitle">标题</param>
        /// <param name="voucherTypeID">单据类型ID</param>
        /// <param name="dtoID">单据实体Id</param>
        public static void SaveCodingRuleRelationWithPrefixion(string voucherTitle, string voucherTypeID, string dtoID)
        {
            DBSession dbSession = DBSessionFactory.getDBSession();

            //检查是否已存在记录
            int recordcount = dbSession.getCount("SM_CodingRuleRelationWithPrefixion", string.Format("idvouchertype='{0}'", EscapeSqlValue(voucherTypeID)));
            if (recordcount > 0)
                return;

            // Escaped once here because both values are formatted straight into the SQL literals
            // below. The count check escapes the type ID separately.
            voucherTitle = EscapeSqlValue(voucherTitle);
            voucherTypeID = EscapeSqlValue(voucherTypeID);

            StringBuilder sqlBuffer = new StringBuilder();
            // Template for one row. Each row is formatted and appended, ending with ';', so all
            // rows travel to the server as one batch.
            string sql = "INSERT INTO [SM_CodingRuleRelationWithPrefixion] ([Id],[Code],[Name],[idvouchertype],[idcodingprefixion],[ddlorder],[issystem],[updatedby]) " +
                "values ( '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}');";

            //单据号
            var datas = new string[] { ObjectID.NewObjectID().ToString(), "单据代码", voucherTitle, voucherTypeID, "E08D0ADC-CDDE-4E29-AE93-F182A23C11BA", "110", "1", "system" };
            // Each row gets a fresh ObjectID, issystem "1" and updatedby "system". The ddlorder
            // values run 110, 120, 130, 140, 150 and 999 in the order the rows are appended.
            var _sql = string.Format(sql, datas[0], datas[1], datas[2], datas[3], datas[4], datas[5], datas[6], datas[7]);
            sqlBuffer.Append(_sql);

            //单据日期
            datas = new string[] { ObjectID.NewObjectID().ToString(), "单据日期", voucherTitle, voucherTypeID, "01E0F255-2CB8-4553-8C0C-B82B46750460", "120", "1", "system" };
            _sql = string.Format(sql, datas[0], datas[1], datas[2], datas[3], datas[4], datas[5], datas[6], datas[7]);
            sqlBuffer.Append(_sql);

            //其他内嵌控件
            string strUserControlID;
            // The department and partner rows are added only if the voucher's entity relates to
            // DepartmentDTO or PartnerDTO.
            IDTODictService idtoDictService = ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;

            //单据中如果存在部门，就加植
            strUserControlID = string.Empty;
            var dtoDepartment = idtoDictService.getDtoByName("DepartmentDTO");
            // A DTODictService instance is created directly here. Its IsExistRelation result for
            // dtoID and the looked-up entity's Id decides whether the row is added.
            var daodictService = new DTODictService();
            bool isExistDepartmentField = daodictService.IsExistRelation(dtoID, dtoDepartment.Id.ToString());
            if (isExistDepartmentField)
            {
                datas = new string[] { ObjectID.NewObjectID().ToString(), "部门", voucherTitle, voucherTypeID, "8F7F740B-ECC6-4C36-B677-62C7744F3F0C", "130", "1", "system" };
                _sql = string.Format(sql, datas[0], datas[1], datas[2], datas[3], datas[4], datas[5], datas[6], datas[7]);
                sqlBuffer.Append(_sql);
            }

            //单据中如果存在往来单位，就加植
            var dtoPartner = idtoDictService.getDtoByName("PartnerDTO");
            // Same test as for the department, against PartnerDTO's Id.
            var isExistPartnerField = daodictService.IsExistRelation(dtoID, dtoPartner.Id.ToString());
            if (isExistPartnerField)
            {
                datas = new string[] { ObjectID.NewObjectID().ToString(), "往来单位", voucherTitle, voucherTypeID, "982A84C9-DA05-40EC-8DC2-B5F27F62D0BE", "140", "1", "system" };
                _sql = string.Format(sql, datas[0], datas[1], datas[2], datas[3], datas[4], datas[5], datas[6], datas[7]);
                sqlBuffer.Append(_sql);
            }

            //会计期间
            datas = new string[] { ObjectID.NewObjectID().ToString(), "会计期间", voucherTitle, voucherTypeID, "7FAD2E18-65DF-4E2A-8CDF-405FE111EC6D", "150", "1", "system" };
            // The period row and the final row are appended unconditionally, so every call writes
            // between four and six rows.
            _sql = string.Format(sql, datas[0], datas[1], datas[2], datas[3], datas[4], datas[5], datas[6], datas[7]);
            sqlBuffer.Append(_sql);

            //空
            datas = new string[] { ObjectID.NewObjectID().ToString(), "空", voucherTitle, voucherTypeID, "8E88E2A0-BA91-4018-9739-E2D00AE2E3FE", "999", "1", "system" };
            _sql = string.Format(sql, datas[0], datas[1], datas[2], datas[3], datas[4], datas[5], datas[6], datas[7]);
            sqlBuffer.Append(_sql);

            // All rows go in one transaction, so either every row is stored or none is.
            dbSession = DBSessionFactory.getDBSession();
            try
            {
                dbSession.beginTransaction();
                // The batch has no parameters because every value is already inside the text.
                dbSession.executeNonQuery(sqlBuffer.ToString());
                dbSession.commit();

            }
            catch
            {
                dbSession.rollback();
                throw;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// 将新单据存入 树设计顺序表
        /// </summary>
        /// <param name="voucherID">单据ID</param>
        /// <param name="moduleID">树上模块Id 放的是挪用的那个模块的所属模块Id 比如 菜单管理的模块Id</param>
        public static void SaveVoucherDesignerTree(string voucherID, string moduleID)
        {
            // This session is used only for the existence check and the IndexOrder lookup.
            DBSession dbSession = DBSessionFactory.getDBSession();

            StringBuilder sqlBuffer = null;
            SqlParameter[] pms = null;

            //检查是否已存在记录
            int recordcount = dbSession.getCount("eap_VoucherDesignTree", string.Format("VoucherInfoID='{0}'", EscapeSqlValue(voucherID)));
            if (recordcount > 0)
                return;

            //将新单据存入 树设计表
            object displayorder = dbSession.findValue("select top 1 indexorder from eap_VoucherDesignTree  order by indexorder desc");
            int newDislayOrder = 0;
            if (displayorder != null)
            {
                newDislayOrder = (int)displayorder + 1;
            }

            #region 将新单据存入 树设计顺序表 VoucherDesignTree

            sqlBuffer = new StringBuilder();
            sqlBuffer.Append("INSERT INTO [eap_VoucherDesignTree]");
            sqlBuffer.Append("(");
            sqlBuffer.Append(" [Id],[VoucherInfoID],[ModuleID],[IndexOrder] ,[IsSystem]");
            sqlBuffer.Append(")");
            sqlBuffer.Append("VALUES");
            sqlBuffer.Append(" (");
            sqlBuffer.Append(" @Id,@VoucherInfoID,@ModuleID,@IndexOrder,@IsSystem");
            sqlBuffer.Append(" )");
            
            pms = new SqlParameter[] {
                new SqlParameter("@Id",SqlDbType.UniqueIdentifier),				
                new SqlParameter("@VoucherInfoID",SqlDbType.UniqueIdentifier),
                new SqlParameter("@ModuleID",SqlDbType.UniqueIdentifier),
                new SqlParameter("@IndexOrder",SqlDbType.Int),
                new SqlParameter("@IsSystem",SqlDbType.TinyInt)
			};

            // The row ID comes from ObjectID, while both foreign IDs are parsed from the caller's
            // strings.
            pms[0].Value = ObjectID.NewObjectID();
            // Guid.Parse throws FormatException for a malformed voucher or module ID before the
            // insert runs.
            pms[1].Value = Guid.Parse(voucherID);
            pms[2].Value = Guid.Parse(moduleID);
            pms[3].Value = newDislayOrder;
            // Rows added here are never marked as system rows.
            pms[4].Value = 0;

            #endregion

            // The insert gets its own session and transaction: rollback and rethrow on failure,
            // close in every case.
            dbSession = DBSessionFactory.getDBSession();
            try
            {
                dbSession.beginTransaction();
                dbSession.executeNonQuery(sqlBuffer.ToString(), pms);
                dbSession.commit();

            }
            catch
            {
                dbSession.rollback();
                throw;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// 是否进行高级字段的视图配置
        /// </summary>
        /// <param name="pc"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool GetAdvanceConfig(ParamContext pc, string key)
        {
            // Returns the flag stored under key in the context's dynamic properties and defaults
            // to true when the key is absent. A stored value that is not a boxed bool makes the
            // cast throw InvalidCastException.
            if (pc.DynamicPropertys.ContainsKey(key))
                return (bool)pc.DynamicPropertys[key];

            return true;
        }

        #region 公共方法

        /// <summary>
        /// 通过模块编码查找模块id
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string FindModuleIDByCode(string code)
        {
            // A null or empty code returns an empty string without opening a session.
            if (string.IsNullOrEmpty(code))
                return string.Empty;

            DBSession dbSession = null;
            object objValue = null;
            try
            {
                dbSession = DBSessionFactory.getDBSession();
                // top 1 takes one module even if several share the code; which one is up to the
                // server, as there is no ORDER BY.
                objValue = dbSession.findValue("select top 1 ID from [eap_VoucherModule] where code='" + EscapeSqlValue(code) + "'");
            }
            catch
            {
                // The catch rethrows unchanged; it exists only so the finally block closes the
                // session.
                throw;
            }
            finally
            {
                dbSession.close();
            }

            // An unknown code gives an empty string rather than null.
            return objValue == null ? string.Empty : objValue.ToString();
        }

        /// <summary>
        /// 查找DTO信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static DTOObjDTO GetDtoObjDto(string id)
        {
            //DTO信息
            var idtoObjSrv = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.IDE.Interface.IDTOObjService)) as Ufida.T.IDE.Interface.IDTOObjService;

            // Thin wrapper: the entity is fetched through the IDE entity service by its ID.
            var dtoObj = idtoObjSrv.FindById(id);

            return dtoObj;
        }

        /// <summary>
        /// 找到信息及基本设置的主表实体信息
        /// </summary>
        /// <param name="templateDto"></param>
        /// <param name="pc"></param>
        /// <returns></returns>
        public static DTOObjDTO GetBaseChangedDtoObjDto(DTOObjDTO templateDto, ParamContext pc)
        {
            // All further changes are made on the object returned by Clone, which becomes the new
            // entity.
            var baseDto = (templateDto.Clone() as DTOObjDTO);

            // The new entity takes its identity from the context. For example, ModuleCode "SA" and
            // EntityCode "Order" give Name "Order", TableName "SA_Order" and a ClassName of the
            // template package's namespace plus ".Order". The menu name becomes the Title.
            baseDto.ID = ObjectID.NewObjectID();
            baseDto.Name = pc.EntityCode;
            baseDto.Title = pc.Menudto.Name;
            baseDto.TableName = pc.ModuleCode + "_" + pc.EntityCode;
            baseDto.ClassName = templateDto.Package.Ns + "." + pc.EntityCode;
            baseDto.Status = DTOStatus.New;
            // Used only to find the relation stored for a property ID.
            DTODictService dto = new DTODictService();
            IDTOPropertyService propService = ServiceFactory.getService(typeof(IDTOPropertyService)) as IDTOPropertyService;
            IDTOObjService dtoService = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
            // Every property is visited; only relation-typed ones get metadata filled before all
            // of them are given new IDs.
            foreach (var p in baseDto.DTOPropertyDTOs)
            {
                // Only properties that point at another entity, singly or as a collection, carry
                // relation metadata. Plain properties skip straight to getting new IDs.
                if (p.Type == "DTO" || p.Type == "DTOCollection")
                {
                    // A missing RelationType defaults to "关联关系" for a single reference and "组合关系"
                    // for a collection.
                    if (string.IsNullOrEmpty(p.RelationType))
                    {
                        if (p.Type == "DTO")
                        {
                            p.RelationType = "关联关系";
                        }
                        else
                        {
                            p.RelationType = "组合关系";
                        }
                    }

                    // A missing type item is looked up by code "DTO" or "DTOCollection" in a fixed
                    // enum. GetEnumItem returns null if no item has that code, which leaves the
                    // property unchanged.
                    if (p.Typeemu == null)
                    {
                        if (p.Type == "DTO")
                        {
                            p.Typeemu = GetEnumItem("7563B947-294A-4CDC-9B32-EFA631377E81", "DTO");
                        }
                        else
                        {
                            p.Typeemu = GetEnumItem("7563B947-294A-4CDC-9B32-EFA631377E81", "DTOCollection");
                        }
                    }

                    // A missing define-level item is filled with the item coded "1" from another
                    // fixed enum.
                    if (p.DefineLevelEmu == null)
                    {
                        p.DefineLevelEmu = GetEnumItem("972BFAC1-8DB8-4F54-A0F6-CA5878FAB250", "1");
                    }

                    // Case one: the target ID is known but the target object isn't loaded. The
                    // target is loaded, and the missing source and target property names are read
                    // from the relation stored for this property.
                    if (p.IdToDTO != null && p.ToDTO == null)
                    {
                        p.ToDTO = dtoService.FindById(p.IdToDTO.ToString());
                        DTORelationDTO relation = null;
                        if (string.IsNullOrEmpty(p.FromProperty))
                        {
                            // p.ID is still the template's property ID here. This is why the
                            // relation lookups must run before the ID is replaced at the end of
                            // the loop body.
                            relation = dto.GetRelationByIdProperty(p.ID.ToString());
                            DTOPropertyDTO fromProp = propService.FindById(relation.IdFromProperty.ToString());
                            p.FromProperty = fromProp.Name;
                        }

                        if (string.IsNullOrEmpty(p.ToProperty))
                        {
                            // The relation is fetched at most once per property and reused for the
                            // target name.
                            if (relation == null)
                            {
                                relation = dto.GetRelationByIdProperty(p.ID.ToString());
                            }
                            DTOPropertyDTO toProp = propService.FindById(relation.IdToProperty.ToString());
                            p.ToProperty = toProp.Name;
                        }
                    }
                    else if (p.IdToDTO == null)
                    {
                        var relation = dto.GetRelationByIdProperty(p.ID.ToString());
                        if (relation != null)
                        {
                            p.IdToDTO = relation.IdToDTO;
                            p.ToDTO = dtoService.FindById(p.IdToDTO.ToString());
                            if (string.IsNullOrEmpty(p.FromProperty))
                            {
                                DTOPropertyDTO fromProp = propService.FindById(relation.IdFromProperty.ToString());
                                p.FromProperty = fromProp.Name;
                            }

                            if (string.IsNullOrEmpty(p.ToProperty))
                            {
                                DTOPropertyDTO toProp = propService.FindById(relation.IdToProperty.ToString());
                                p.ToProperty = toProp.Name;
                            }
                        }
                    }
                }

                // Each property then gets a new ID, points at the new entity and is marked New.
                // This must stay after the lookups above, which still need the template IDs.
                p.ID = ObjectID.NewObjectID();
                p.IdDTO = baseDto.ID;
                p.Status = DTOStatus.New;
            }
            return baseDto;
        }

        /// <summary>
        /// The ref dictionaries collect mappings across several calls: old entity ID to new, old
        /// property ID to new, and old entity ID to the target IDs of its collection properties.
        /// Dictionary.Add throws ArgumentException on a repeated key, so cloning the same template
        /// twice into the same dictionaries fails.
        /// </summary>
        public static DTOObjDTO GetBaseChangedDtoObjDto(DTOObjDTO templateDto, ParamContext pc, ref Dictionary<string, string> OldDtoId_NewDtoId_DIC, ref Dictionary<string, string> OldPropId_NewPropId_DIC
             , ref Dictionary<string, List<string>> oldMasterVchDtoId_OldDetailDtoIdList_DIC)
        {
            var baseDto = (templateDto.Clone() as DTOObjDTO);
            // Captured before the ID is overwritten, so the old ID can key the mappings.
            var oldDtoId = baseDto.ID.ToString();
            baseDto.ID = ObjectID.NewObjectID();
            baseDto.Name = pc.EntityCode;
            baseDto.Title = pc.Menudto.Name;
            baseDto.TableName = pc.ModuleCode + "_" + pc.EntityCode;
            baseDto.ClassName = templateDto.Package.Ns + "." + pc.EntityCode;
            baseDto.Status = DTOStatus.New;
            // Recorded as soon as the new entity ID exists, before any property is processed.
            OldDtoId_NewDtoId_DIC.Add(oldDtoId, baseDto.ID.ToString());
            DTODictService dto = new DTODictService();
            IDTOPropertyService propService = ServiceFactory.getService(typeof(IDTOPropertyService)) as IDTOPropertyService;
            IDTOObjService dtoService = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
            string oldPropId = string.Empty;
            foreach (var p in baseDto.DTOPropertyDTOs)
            {
                // Read before the property's ID is replaced near the end of the loop body.
                oldPropId = p.ID.ToString();
                if (p.Type == "DTO" || p.Type == "DTOCollection")
                {
                    if (string.IsNullOrEmpty(p.RelationType))
                    {
                        if (p.Type == "DTO")
                        {
                            p.RelationType = "关联关系";
                        }
                        else
                        {
                            p.RelationType = "组合关系";
                        }
                    }

                    if (p.Typeemu == null)
                    {
                        if (p.Type == "DTO")
                        {
                            p.Typeemu = GetEnumItem("7563B947-294A-4CDC-9B32-EFA631377E81", "DTO");
                        }
                        else
                        {
                            p.Typeemu = GetEnumItem("7563B947-294A-4CDC-9B32-EFA631377E81", "DTOCollection");
                        }
                    }

                    if (p.DefineLevelEmu == null)
                    {
                        p.DefineLevelEmu = GetEnumItem("972BFAC1-8DB8-4F54-A0F6-CA5878FAB250", "1");
                    }

                    if (p.IdToDTO != null && p.ToDTO == null)
                    {
                        p.ToDTO = dtoService.FindById(p.IdToDTO.ToString());
                        DTORelationDTO relation = null;
                        if (string.IsNullOrEmpty(p.FromProperty))
                        {
                            relation = dto.GetRelationByIdProperty(p.ID.ToString());
                            DTOPropertyDTO fromProp = propService.FindById(relation.IdFromProperty.ToString());
                            p.FromProperty = fromProp.Name;
                        }

                        if (string.IsNullOrEmpty(p.ToProperty))
                        {
                            if (relation == null)
                            {
                                relation = dto.GetRelationByIdProperty(p.ID.ToString());
                            }
                            DTOPropertyDTO toProp = propService.FindById(relation.IdToProperty.ToString());
                            p.ToProperty = toProp.Name;
                        }
                    }
                    else if (p.IdToDTO == null)
                    {
                        var relation = dto.GetRelationByIdProperty(p.ID.ToString());
                        if (relation != null)
                        {
                            p.IdToDTO = relation.IdToDTO;
                            p.ToDTO = dtoService.FindById(p.IdToDTO.ToString());
                            if (string.IsNullOrEmpty(p.FromProperty))
                            {
                                DTOPropertyDTO fromProp = propService.FindById(relation.IdFromProperty.ToString());
                                p.FromProperty = fromProp.Name;
                            }

                            if (string.IsNullOrEmpty(p.ToProperty))
                            {
                                DTOPropertyDTO toProp = propService.FindById(relation.IdToProperty.ToString());
                                p.ToProperty = toProp.Name;
                            }
                        }
                    }
                }

                // As in the shorter overload, new IDs are assigned only after the relation lookups
                // have used the old ones.
                p.ID = ObjectID.NewObjectID();
                p.IdDTO = baseDto.ID;
                p.Status = DTOStatus.New;
                // Pairs each template property ID with its replacement, for every property and not
                // only relation ones.
                OldPropId_NewPropId_DIC.Add(oldPropId, p.ID.ToString());
                // For a collection property, the target entity ID is appended under the old master
                // ID, creating the list on first use. For example, a master with two collection
                // properties ends up with a list of two detail IDs.
                if (p.Type == "DTOCollection")
                {
                    if (oldMasterVchDtoId_OldDetailDtoIdList_DIC.ContainsKey(oldDtoId))
                    {
                        oldMasterVchDtoId_OldDetailDtoIdList_DIC[oldDtoId].Add(p.IdToDTO.ToString());
                    }
                    else
                    {
                        oldMasterVchDtoId_OldDetailDtoIdList_DIC.Add(oldDtoId, new List<string>() { p.IdToDTO.ToString() });
                    }
                }
            }

            return baseDto;
        }

        /// <summary>
        /// 查找枚举项
        /// </summary>
        /// <param name="enumid"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public static EnumItem GetEnumItem(string enumid, string code)
        {
            // Loads the items of the given enum and returns the first whose Code matches ignoring
            // case. Returns null when none matches.
            var enumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            var enumitems = enumService.GetEnumItems(enumid, 0);
            foreach (var item in enumitems)
            {
                if (string.Compare(item.Code, code, true) == 0)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the target entity ID of the first collection property named detailName,
        /// comparing the type and the name ignoring case. Returns an empty string when no property
        /// matches.
        /// </summary>
        public static string GetFirstDetailDTOId(DTOObjDTO masterDTO, string detailName)
        {
            foreach (var p in masterDTO.DTOPropertyDTOs)
            {
                if (string.Compare(p.Type, "DTOCollection", true) == 0 && string.Compare(p.Name, detailName, true) == 0)
                {
                    return p.IdToDTO.ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 必须要挪用过单据且有必要信息后才能添加
        /// eap_printcountset   
        /// OrderIndex    
        /// voucherInfoID
        /// </summary>       
        public static void AddPrintSetting(string voucherID, string voucherTitle)
        {
            // A voucher that already has a print setting row is left alone.
            var count = GetCount("eap_printcountset", " voucherInfoID='" + EscapeSqlValue(voucherID) + "'");
            if (count != 0)
                return;

            var sql = "select max(OrderIndex) from eap_printcountset";
            // The new print setting is ordered one past the highest existing OrderIndex; for
            // example, 7 gives 8. An empty table gives 0.
            var maxValue = FindValue(sql);
            // MAX over an empty table returns NULL, which arrives as DBNull. Both null and DBNull
            // are mapped to -1, so that adding one gives the first index.
            var maxIndex = (maxValue == null || Convert.IsDBNull(maxValue)) ? -1 : (int)maxValue;
            var sqlInsert = "Insert into eap_printcountset(ID,voucherInfoID,isControl,isSystem,description,orderIndex,printOccasion) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}')";
            // isControl and isSystem are 0, the description is the title, and printOccasion is a
            // fixed ID. Every value is formatted inline, with the voucher ID and title escaped
            // first.
            var sqlTemp = string.Format(sqlInsert, ObjectID.NewObjectID().ToString(), EscapeSqlValue(voucherID), 0, 0, EscapeSqlValue(voucherTitle), maxIndex + 1, "FA661C3A-34C8-4596-978C-1E9F3678D2A9");
            // The insert runs in its own transaction through ExecuteSql.
            ExecuteSql(sqlTemp);
        }

        /// <summary>
        /// 获取指定条件下的数据条数
        /// </summary>
        /// <param name="tbName"></param>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public static int GetCount(string tbName, string whereSql)
        {
            // whereSql is passed on as it is, so callers escape any values they put into it.
            var dbSession = DBSessionFactory.getDBSession();

            return dbSession.getCount(tbName, whereSql);
        }

        /// <summary>
        /// 根据sql获取数据源
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static object FindValue(string sql)
        {
            // Returns whatever findValue yields. Callers treat null as "no row".
            var dbSession = DBSessionFactory.getDBSession();
            return dbSession.findValue(sql);
        }

        /// <summary>
        /// 执行SQL
        /// </summary>
        /// <param name="sql"></param>
        public static void ExecuteSql(string sql)
        {
            // Runs the statement in a transaction: rollback and rethrow on failure, close in every
            // case. Callers build the SQL text and escape its values themselves.
            var dbSession = DBSessionFactory.getDBSession();
            try
            {
                dbSession.beginTransaction();
                dbSession.executeNonQuery(sql);
                dbSession.commit();
            }
            catch
            {
                dbSession.rollback();
                throw;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// 持久化主表实体
        /// </summary>
        /// <param name="dto"></param>
        public static void PersistDtoObjDto(DTOObjDTO dto)
        {
            // Persists the entity and its properties as they stand, so IDs and Status must already
            // be set, as GetBaseChangedDtoObjDto does.
            IDTOObjService dtoObjService = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
            dtoObjService.Create(dto);
        }

        /// <summary>
        /// 根据实体名查找Id
        /// </summary>
        /// <param name="dtoname"></param>
        /// <returns></returns>
        public static string GetDtoId(string dtoname)
        {
            // The lookup runs inside a transaction, and the nolock hint reads eap_Dto without
            // taking shared locks.
            var session = DBSessionFactory.getDBSession();
            string strDtoId = string.Empty;

            try
            {
                session.beginTransaction();
                var idResult = session.findValue("select id from eap_Dto with (nolock) where  name='" + EscapeSqlValue(dtoname) + "'");
                // An unknown name gives an empty string.
                strDtoId = idResult != null ? idResult.ToString() : string.Empty;

                session.commit();
            }
            catch (Exception ex)
            {
                session.rollback();
                throw ex;
            }
            finally
            {
                session.close();
            }

            return strDtoId;
        }

        /// <summary>
        /// 属性排序
        /// </summary>
        /// <param name="dto"></param>
        public static void SortDtoProperties(DTOObjDTO dto)
        {
            // Sorts the properties in place by ascending SortNo with an exchange sort: after pass
            // i, position i holds the smallest remaining SortNo. Equal values can change order.
            // For example, SortNo 2a, 2b, 1 becomes 1, 2b, 2a. Lists of zero or one element are
            // untouched.
            DTOPropertyDTO temp = null;
            for (int i = 0; i < dto.DTOPropertyDTOs.Count - 1; i++)
            {
                for (int j = i + 1; j < dto.DTOPropertyDTOs.Count; j++)
                {
                    if (dto.DTOPropertyDTOs[i].SortNo > dto.DTOPropertyDTOs[j].SortNo)
                    {
                        temp = dto.DTOPropertyDTOs[i];
                        dto.DTOPropertyDTOs[i] = dto.DTOPropertyDTOs[j];
                        dto.DTOPropertyDTOs[j] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// 添加基础档案的编码规则关系
        /// </summary>
        public static void SaveArchiveCodingRuleRelationWithPrefixion(ParamContext pc)
        {
            // A new voucher-type ID is generated here. Both the coding-rule row and the
            // voucher-type row use it, which links them.
            var voucherTypeId = ObjectID.NewObjectID().ToString();
            //检查是否已存在记录
            int recordcount = GetCount("SM_CodingRuleRelationWithPrefixion", string.Format("idvouchertype='{0}'", voucherTypeId));
            if (recordcount > 0)
                return;

            string sql = "INSERT INTO [SM_CodingRuleRelationWithPrefixion] ([Id],[Code],[Name],[idvouchertype],[idcodingprefixion],[ddlorder],[issystem],[updatedby]) " +
                "values ( '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}');";
            // A single row with code "档案代码", the menu name escaped as its name, a fixed prefix ID,
            // ddlorder 110 and system flags.
            var datas = new string[] { ObjectID.NewObjectID().ToString(), "档案代码", EscapeSqlValue(pc.Menudto.Name), voucherTypeId, "5F1CA714-9857-41AB-90D9-66E5A6700411", "110", "1", "system" };
            var sqlTemp = string.Format(sql, datas[0], datas[1], datas[2], datas[3], datas[4], datas[5], datas[6], datas[7]);
            // The coding-rule row is committed in its own transaction, and the voucher type is
            // written in a separate one. A failure in the second does not undo the first.
            ExecuteSql(sqlTemp);

            // The menu code is used as the type code and EntityCode as the entity name.
            SaveVoucherType_Archive(voucherTypeId, pc.Menudto.Code, pc.Menudto.Name, pc.ModuleCode, pc.EntityCode);
        }

        /// <summary>
        /// 将档案类保存的单据类型表中
        /// </summary>
        /// <param name="newVoucherTypeID"></param>
        /// <param name="code"></param>
        /// <param name="name"></param>
        /// <param name="moduleCode"></param>
        /// <param name="dtoName"></param>
        public static void SaveVoucherType_Archive(string newVoucherTypeID, string code, string name,
             string moduleCode, string dtoName)
        {
            StringBuilder sqlBuffer = null;
            SqlParameter[] pms = null;

            //检查是否已存在记录
            int recordcount = GetCount("SM_VoucherType", string.Format("Code='{0}'", EscapeSqlValue(code)));
            if (recordcount > 0)
                return;

            //找到当前单据类型菜单的排序
            object displayorder = FindValue("select top 1 displayorder from sm_vouchertype  order by displayorder desc");
            int newDislayOrder = 0;
            if (displayorder != null)
            {
                newDislayOrder = (int)displayorder + 1;
            }

            #region 构建单据类型插入SQL
            sqlBuffer = new StringBuilder();

            sqlBuffer.Append("INSERT INTO [SM_VoucherType]");
            sqlBuffer.Append("(");
            sqlBuffer.Append(" [Id],[code],[name],[modulename] ,[AuditModule],[isautofillbreakpoint],[iseditable],[isneedaudit]");
            sqlBuffer.Append(",[prefixion1],[prefixion1length],[prefixion1content],[iscreatorderbyprefixion1]");
            sqlBuffer.Append(",[prefixion2],[prefixion2content] ,[prefixion2length],[iscreatorderbyprefixion2]");
            sqlBuffer.Append(",[prefixion3],[prefixion3content] ,[prefixion3length],[iscreatorderbyprefixion3]");
            sqlBuffer.Append(",[separator],[serialnolength],[startordenalnumber],[disabled],[issystem],[isCodingVisible],[isAudingVisible]");
            sqlBuffer.Append(",[vouchertypealias],[isautocreate],[DisplayOrder],[DtoName],[VoucherName],[DataType],[isMessageCenterVisible],[isVoucherSearchVisible]");
            sqlBuffer.Append(",[prefixion1InterceptType],[prefixion2InterceptType],[prefixion3InterceptType]");
            sqlBuffer.Append(",[IsNeedWorkFlow],[CodeManner],[IsPrefix1ReadOnly],[SysPropFields],[isAuditPrint]");
            sqlBuffer.Append(")");
            sqlBuffer.Append("VALUES");
            sqlBuffer.Append(" (");
            sqlBuffer.Append(" @Id,@code,@name,@modulename,@AuditModule,@isautofillbreakpoint,@iseditable,@isneedaudit");
            sqlBuffer.Append(",@prefixion1,@prefixion1length,@prefixion1content,@iscreatorderbyprefixion1");
            sqlBuffer.Append(",@prefixion2,@prefixion2content ,@prefixion2length,@iscreatorderbyprefixion2");
            sqlBuffer.Append(",@prefixion3,@prefixion3content ,@prefixion3length,@iscreatorderbyprefixion3");
            sqlBuffer.Append(",@separator,@serialnolength,@startordenalnumber,@disabled,@issystem,@isCodingVisible,@isAudingVisible");
            sqlBuffer.Append(",@vouchertypealias,@isautocreate,@DisplayOrder,@DtoName,@VoucherName,@DataType,@isMessageCenterVisible,@isVoucherSearchVisible");
            sqlBuffer.Append(",@prefixion1InterceptType,@prefixion2InterceptType,@prefixion3InterceptType");
            sqlBuffer.Append(",@IsNeedWorkFlow,@CodeManner,@IsPrefix1ReadOnly,@SysPropFields,@isAuditPrint");
            sqlBuffer.Append(" )");

            // The same 43 parameters in the same index order as in SaveVoucherType. Keep the two
            // lists aligned, since both are filled by index.
            pms = new SqlParameter[] {
				new SqlParameter("@Id",SqlDbType.UniqueIdentifier),				new SqlParameter("@code",SqlDbType.NVarChar),				new SqlParameter("@name",SqlDbType.NVarChar),
				new SqlParameter("@modulename",SqlDbType.NVarChar),new SqlParameter("@AuditModule",SqlDbType.NVarChar),new SqlParameter("@isautofillbreakpoint",SqlDbType.TinyInt),new SqlParameter("@iseditable",SqlDbType.TinyInt),new SqlParameter("@isneedaudit",SqlDbType.TinyInt),new SqlParameter("@prefixion1",SqlDbType.NVarChar),new SqlParameter("@prefixion1length",SqlDbType.Int),new SqlParameter("@prefixion1content",SqlDbType.NVarChar),new SqlParameter("@iscreatorderbyprefixion1",SqlDbType.TinyInt),new SqlParameter("@prefixion2",SqlDbType.NVarChar),new SqlParameter("@prefixion2length",SqlDbType.Int),
				new SqlParameter("@prefixion2content",SqlDbType.NVarChar),new SqlParameter("@iscreatorderbyprefixion2",SqlDbType.TinyInt),new SqlParameter("@prefixion3",SqlDbType.NVarChar),new SqlParameter("@prefixion3length",SqlDbType.Int),new SqlParameter("@prefixion3content",SqlDbType.NVarChar),new SqlParameter("@iscreatorderbyprefixion3",SqlDbType.TinyInt),new SqlParameter("@separator",SqlDbType.NVarChar),new SqlParameter("@serialnolength",SqlDbType.Int),new SqlParameter("@startordenalnumber",SqlDbType.Decimal),new SqlParameter("@disabled",SqlDbType.TinyInt),new SqlParameter("@issystem",SqlDbType.TinyInt),new SqlParameter("@isCodingVisible",SqlDbType.TinyInt),
				new SqlParameter("@isAudingVisible",SqlDbType.TinyInt),new SqlParameter("@vouchertypealias",SqlDbType.NVarChar),new SqlParameter("@isautocreate",SqlDbType.TinyInt),new SqlParameter("@DisplayOrder",SqlDbType.Int),
                new SqlParameter("@DtoName",SqlDbType.NVarChar),new SqlParameter("@VoucherName",SqlDbType.NVarChar),new SqlParameter("@DataType",SqlDbType.NVarChar),
                new SqlParameter("@isMessageCenterVisible",SqlDbType.TinyInt),new SqlParameter("@isVoucherSearchVisible",SqlDbType.TinyInt),
                new SqlParameter("@prefixion1InterceptType",SqlDbType.Int),new SqlParameter("@prefixion2InterceptType",SqlDbType.Int),
                new SqlParameter("@prefixion3InterceptType",SqlDbType.Int),
                new SqlParameter("@IsNeedWorkFlow",SqlDbType.TinyInt),new SqlParameter("@CodeManner",SqlDbType.Int),
                new SqlParameter("@IsPrefix1ReadOnly",SqlDbType.Int),new SqlParameter("@SysPropFields",SqlDbType.NVarChar),
                new SqlParameter("@isAuditPrint",SqlDbType.TinyInt)
			};

            // The values differ from SaveVoucherType as follows: no audit, empty prefixes 1 and 2
            // that don't build numbers, DataType 2, and message-centre visibility always on.
            pms[0].Value = Guid.Parse(newVoucherTypeID);
            pms[1].Value = code;
            pms[2].Value = name;
            pms[3].Value = moduleCode;
            pms[4].Value = moduleCode;
            pms[5].Value = 0;
            pms[6].Value = 1;
            // isneedaudit is 0, and isAudingVisible at index 26 is also 0.
            pms[7].Value = 0;
            // Prefixes 1 and 2 get empty text, length 0 and no part in number creation.
            pms[8].Value = "";
            pms[9].Value = 0;
            pms[10].Value = "";
            pms[11].Value = 0;
            pms[12].Value = "";
            pms[13].Value = 0;
            pms[14].Value = "";
            pms[15].Value = 0;

            pms[16].Value = DBNull.Value;
            pms[17].Value = DBNull.Value;
            pms[18].Value = DBNull.Value;
            pms[19].Value = DBNull.Value;

            pms[20].Value = "-";
            pms[21].Value = 4;
            pms[22].Value = 1;
            pms[23].Value = 0;
            pms[24].Value = 0;
            pms[25].Value = 1;
            pms[26].Value = 0;
            pms[27].Value = code;
            pms[28].Value = 1;
            pms[29].Value = newDislayOrder;

            pms[30].Value = dtoName;
            pms[31].Value = code;
            // DataType is 2 here, against 1 for vouchers.
            pms[32].Value = 2;
            pms[33].Value = 1;
            pms[34].Value = 1;

            pms[35].Value = 0;
            pms[36].Value = 0;
            pms[37].Value = 0;

            pms[38].Value = DBNull.Value;
            pms[39].Value = DBNull.Value;
            pms[40].Value = DBNull.Value;
            pms[41].Value = DBNull.Value;

            pms[42].Value = DBNull.Value;

            #endregion

            // The parameterised ExecuteSql overload gives the insert its own transaction and
            // session.
            ExecuteSql(sqlBuffer.ToString(), pms);
        }

        /// <summary>
        /// 带参数的sql执行
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        public static void ExecuteSql(string sql, IDataParameter[] parameters)
        {
            // The same transaction pattern as the plain overload; the parameters are passed
            // through to executeNonQuery.
            var dbSession = DBSessionFactory.getDBSession();
            try
            {
                dbSession.beginTransaction();
                dbSession.executeNonQuery(sql, parameters);
                dbSession.commit();
            }
            catch
            {
                dbSession.rollback();
                throw;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// 根据实体名称查找对应的单据Id
        /// </summary>
        /// <param name="dtoname"></param>
        /// <returns></returns>
        public static string GetVoucherIdByDtoName(string dtoname)
        {
            var vocherId = string.Empty;
            DBSession session = DBSessionFactory.getDBSession();
            // The same VoucherStyle 2 or 6 filter as GetVoucherIdByVoucherName, but matched on the
            // entity name.
            string strsql = string.Format("select Id from eap_voucher where dtoname = '{0}' "
                +
                //定义修改
                "and VoucherStyle in(2,6) "
                , EscapeSqlValue(dtoname));

            System.Data.DataTable dt = session.findDataTable(strsql);
            if (dt != null && dt.Rows.Count > 0)
            {
                // The first row's ID is taken when several vouchers share the entity; an empty
                // string is returned when none do.
                vocherId = dt.Rows[0][0].ToString();
            }

            return vocherId;
        }

        /// <summary>
        /// 查找树实体与明细表之间的关系字段
        /// </summary>
        /// <param name="treeDto">树实体名</param>
        /// <param name="listDto">明细实体名</param>
        /// <returns></returns>
        public static Hashtable FindIddtoAndRelField(string treeDto, string listDto)
        {
            // Stays empty when no matching relation is found. Otherwise it gets two keys:
            // "leftTreeDTOId", holding the tree entity's Id, and "leftTreeDTOPropertyId", holding
            // the matching property's FieldName.
            Hashtable resultHashtable = new Hashtable();

            IDTODictService dtoSrv = ServiceFactory.getService(typeof(IDTODictService)) as IDTODictService;
            DTOInfo listDTO = dtoSrv.getDtoByName(listDto);
            // Both names must resolve, or an exception names the missing entity.
            if (listDTO == null)
                throw new Exception("不存在实体" + listDto);
            DTOInfo treeDTO = dtoSrv.getDtoByName(treeDto);
            if (treeDTO == null)
                throw new Exception("不存在实体" + treeDto);

            // Only the list entity's relations are searched.
            DTORelation[] relations = dtoSrv.getRelations(listDTO);

            foreach (DTORelation relation in relations)
            {
                // The relation must be a Combination from the list entity to the tree entity, with
                // IDs compared ignoring case.
                if (string.Compare(listDTO.Id, relation.IdFromDto, true) == 0 && string.Compare(treeDTO.Id, relation.IdToDto, true) == 0
                    && relation.RelationType == RelationType.Combination)
                {
                    string fromProp = relation.IdFromProperty;
                    DTOPropertyInfo[] dtoPropertyInfos = dtoSrv.getDtoProperties(listDTO);
                    // An empty property set for the list entity throws instead of returning an
                    // empty table.
                    if (dtoPropertyInfos == null || dtoPropertyInfos.Length == 0)
                        throw new Exception("对应的eap_Dtoproperty表中不存在该实体" + listDTO.Title + "的属性！");
                    foreach (DTOPropertyInfo propertyinfo in dtoPropertyInfos)
                    {
                        if (string.Compare(relation.IdFromProperty, propertyinfo.Id, true) == 0)
                        {
                            resultHashtable.Add("leftTreeDTOId", treeDTO.Id);
                            resultHashtable.Add("leftTreeDTOPropertyId", propertyinfo.FieldName);
                            // The first matching relation and property end the search.
                            return resultHashtable;
                        }
                    }
                }
            }

            return resultHashtable;

        }

        /// <summary>
        /// 查找菜单列表
        /// </summary>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public static IList FindMenuInfoDtoList(string whereSql)
        {
            // whereSql is passed to FindList unchanged; callers escape their own values.
            IIDEMenuService menuService = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            return menuService.FindList("", whereSql);
        }

        /// <summary>
        /// 根据菜单Id找到单据Id
        /// </summary>
        /// <param name="menuID"></param>
        /// <returns></returns>
        public static string FindVoucherIDByMenuID(string menuID)
        {
            // The same module ID that menu type 1 uses in FindMenuDTOByVoucherID.
            string IDViewModule = "3A776A05-C253-4AFE-94D2-600F33D38FB9";
            var viewSetService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
            IList viewsetlist = viewSetService.FindList("", string.Format("IDViewModule='{0}' and IDMenu='{1}'", IDViewModule, EscapeSqlValue(menuID)));

            // Only the first view set returned for the menu is examined.
            if (viewsetlist != null && viewsetlist.Count > 0)
            {
                var viewsetdto = viewsetlist[0] as ViewSetDTO;
                foreach (ViewSetItemDTO viewsetitemdto in viewsetdto.ViewSetItemDTOs)
                {
                    //DtoName 条件过滤
                    if (viewsetitemdto.ParameterCode.Id.ToUpper() == "2459037C-69CC-40EA-8C36-91D3CCA74E78")
                    {
                        // The first item that has the DTO-name parameter and a non-empty value
                        // decides. Its value is used as the voucher name, so the result is limited
                        // to styles 2 and 6 and may be empty.
                        if (!string.IsNullOrEmpty(viewsetitemdto.ParameterValue))
                        {
                            return GetVoucherIdByVoucherName(viewsetitemdto.ParameterValue);
                        }
                    }
                }
            }

            // An empty string is returned when no view set or usable item exists.
            return string.Empty;
        }

        /// <summary>
        /// 根据单据Id查找单据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static VoucherInfo FindVoucherInfo(string id)
        {
            var voucherService = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            // Returns whatever the voucher service yields for this ID.
            VoucherInfo voucherinfo = voucherService.FindById(id);
            return voucherinfo;
        }

        /// <summary>
        /// 根据单据类型获取单据模块Id
        /// </summary>
        /// <param name="voucherStyle"></param>
        /// <returns></returns>
        public static string GetModuleIdByVoucherStyle(int voucherStyle)
        {
            // Styles 2 and 6 map to the module used for menu type 1, and styles 1 and 5 to the one
            // for type 2. For example, style 5 gives the second ID. Any other style throws an
            // exception whose message is "voucherStyle".
            if (voucherStyle == 2 || voucherStyle == 6)
                return "3A776A05-C253-4AFE-94D2-600F33D38FB9";
            else if (voucherStyle == 1 || voucherStyle == 5)
                return "B6D7170F-03BA-4F94-8E2D-CA861B8D7673";
            else
                throw new Exception("voucherStyle");
        }

        /// <summary>
        /// 查询视图集表
        /// </summary>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public static IList FindViewSetDtoList(string whereSql)
        {
            var viewSetService = ServiceFactory.getService(typeof(IViewSetService)) as IViewSetService;
            // whereSql is passed to FindList unchanged.
            return viewSetService.FindList("", whereSql);
        }

        /// <summary>
        /// 根据Id找到菜单对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static MenuInfoDTO FindMenuInfoDto(string id)
        {
            var iIDEMenuSrv = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            // Returns whatever the menu service yields for this ID.
            MenuInfoDTO dto = iIDEMenuSrv.FindById(id);
            return dto;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so that the value fits inside a '...' SQL literal; for
            // example, it's becomes it''s. Null stays null, and string.Format and concatenation
            // turn null into an empty string, giving ''.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion  
    }
}
