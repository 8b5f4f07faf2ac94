/*
 * Saves a voucher together with its tabs, the label and web controls on each tab, its tables and
 * their columns. It builds one SQL batch and runs it directly in a transaction instead of through
 * the aggregate persister. Create assigns fresh IDs and parent keys from the top down; Update
 * turns each child's Status into an insert, delete or update statement. Both bracket the Top and
 * Left column names, then rewrite the voucher's eap_VoucherTree row in the same transaction. The
 * customer-development flag check from Utility runs before either save and on delete.
 */
namespace Ufida.T.IDE.BE
{
    using System;
    using System.Linq;
    using System.Text;
    using Ufida.T.BAP.BusinessApplication.Entity;
    using Ufida.T.EAP.Dal;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.ErrorInfo;
    using Ufida.T.EAP.SystemObject;

    /// <summary>单据
    /// </summary>
    public class Voucher : BusinessEntityTemplate<VoucherInfo>
    {
        /// <summary>
        /// 转为 SQL 字符串字面量内容（单引号转义）
        /// </summary>
        private static string ToSqlLiteral(object value)
        {
            // Null becomes an empty string; otherwise each single quote is doubled, so a'b becomes
            // a''b and the value can sit between quotes in the tree statements.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 创建实体
        /// </summary>
        protected override void Create()
        {
            // The flag check runs first, so a New voucher may receive TFlag 1 before its insert
            // statement is generated.
            Utility.ProcessCustomerDevelopFlag(this.DTO);
            StringBuilder sql = new StringBuilder();

            // One builder per entity kind lets the loops nest freely while the final batch is
            // still grouped by kind.
            StringBuilder sqlVoucher = new StringBuilder();
            StringBuilder sqlTab = new StringBuilder();
            StringBuilder sqlTable = new StringBuilder();
            StringBuilder sqlColumn = new StringBuilder();
            StringBuilder sqlLabelControl = new StringBuilder();
            StringBuilder sqlViewItem = new StringBuilder();

            //判断单据名称是否重复
            try
            {
                // A name clash throws a plain Exception, which the PlatformException handler below
                // does not catch.
                if (new NewDTOPersister().CheckUnqueForCreate(DTO, new OqlCommand { OPathStr = "name" }))
                    throw new Exception("单据名称不能重复");
            }
            catch (PlatformException ex)
            {
                // The platform error DTOManage1003 is reported as business error AA0351.
                if (ex.ErrorCode == "DTOManage1003")
                    throw new BusinessException("AA0351");
            }
            // OnCreating runs after the name check and before any SQL is generated, so any change
            // it makes to the DTO reaches the insert.
            OnCreating();
            DBSession dBSession = DBSessionFactory.getDBSession();
            // The header insert uses DTO.ID as it already stands; only child rows get IDs
            // generated in this method.
            sqlVoucher.Append(NewDTOSqlHelper.getCreateString(dBSession, DTO, null, new OqlCommand()));
            sqlVoucher.Append("\r\n");
            foreach (var tab in DTO.Tabs)
            {
                // The tab ID is created before its controls are visited, because each control
                // copies it into TabID.
                tab.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID().ToString();
                tab.VoucherID = this.DTO.ID;
                sqlTab.Append(" " + NewDTOSqlHelper.getCreateString(dBSession, tab, null, new OqlCommand()));
                sqlTab.Append("\r\n");
                //标签页下控件
                foreach (var labResult in tab.LabelControls)
                {
                    labResult.VoucherID = this.DTO.ID;
                    labResult.TabID = tab.ID;
                    // TabPageName is a copy of the tab name; Update rewrites it when the tab is
                    // renamed.
                    labResult.TabPageName = tab.Name;
                    labResult.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID().ToString();
                    sqlLabelControl.Append(" " + NewDTOSqlHelper.getCreateString(dBSession, labResult, null, new OqlCommand()));
                    sqlLabelControl.Append("\r\n");
                }
                //视图控件
                foreach (var webControl in tab.WebControls)
                {
                    webControl.VoucherID = this.DTO.ID;
                    webControl.TabID = tab.ID;
                    // Parent likewise copies the tab name and is kept in step by Update.
                    webControl.Parent = tab.Name;
                    webControl.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID().ToString();
                    sqlViewItem.Append(" " + NewDTOSqlHelper.getCreateString(dBSession, webControl, null, new OqlCommand()));
                    sqlViewItem.Append("\r\n");
                }
            }
            //表
            foreach (var table in DTO.Tables)
            {
                // Tables follow the same pattern: the table ID is set first, then each column
                // takes it as TableID.
                table.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID().ToString();
                table.VoucherID = this.DTO.ID;
                sqlTable.Append(" " + NewDTOSqlHelper.getCreateString(dBSession, table, null, new OqlCommand()));
                sqlTable.Append("\r\n");
                //表中列
                foreach (var column in table.Columns)
                {
                    column.VoucherID = this.DTO.ID;
                    column.TableID = table.ID;
                    column.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID().ToString();
                    sqlColumn.Append(" " + NewDTOSqlHelper.getCreateString(dBSession, column, null, new OqlCommand()));
                    sqlColumn.Append("\r\n");
                }
            }

            // Final order is voucher, tabs, tables, columns, label controls, then view items, so
            // parent rows come before the rows that reference them.
            sql.Append(sqlVoucher).Append(" \r\n")
                .Append(sqlTab).Append(" \r\n")
                .Append(sqlTable).Append(" ")
                .Append(sqlColumn).Append(" \r\n")
                .Append(sqlLabelControl).Append(" \r\n")
                .Append(sqlViewItem);
            string sqlPara = sql.ToString();
            // Top and Left are bracketed in the column lists because both are T-SQL keywords. For
            // example, ",Width,Top,Left)" becomes ",Width,[Top],Left)" after this line and
            // ",Width,[Top],[Left])" after the ",Left)" replace.
            sqlPara = sqlPara.Replace(",Top,", ",[Top],");
            sqlPara = sqlPara.Replace(",Left,", ",[Left],");
            sqlPara = sqlPara.Replace(",Top)", ",[Top])");
            sqlPara = sqlPara.Replace(",Left)", ",[Left])");

            //直接执行SQL，不采用聚合
            dBSession.beginTransaction();
            try
            {
                // All the inserts run as one batch inside the transaction. A failure in any statement
                // rolls the whole save back and is rethrown.
                dBSession.executeNonQuery(sqlPara);

                // After the batch, one eap_VoucherTree row is added with a new GUID, a constant
                // ParentID, the voucher's Name, Title and ID, and a null TableID; it shares the
                // transaction, so it rolls back with the voucher.
                string CreatesqlPara = "INSERT INTO [dbo].[eap_VoucherTree]([ID],[ParentID],[Name],[Title],[VoucherID],[TableID])VALUES(newid(),'9F1C85D8-FCE1-4227-8B6B-B87C90FFDE59','" + ToSqlLiteral(DTO.Name) + "','" + ToSqlLiteral(DTO.Title) + "','" + ToSqlLiteral(DTO.ID) + "',Null)";
                dBSession.executeNonQuery(CreatesqlPara);
                dBSession.endTransaction();
            }
            catch
            {
                dBSession.rollback();
                throw;
            }
            // OnCreated runs only after the commit; a rethrown failure skips it.
            OnCreated();
        }

        /// <summary>
        /// 删除前处理客开标识。
        /// </summary>
        protected override void OnDeleting()
        {
            // The base deleting logic runs before the flag check, which may throw to stop the
            // deletion of system data.
            base.OnDeleting();
            Utility.ProcessCustomerDevelopFlag(this.DTO);
        }

        /// <summary>
        /// 更新实体
        /// </summary>
        protected override void Update()
        {
            // The flag check precedes OnUpdating and SQL building, so a blocked system voucher
            // throws before any statement is produced.
            Utility.ProcessCustomerDevelopFlag(this.DTO);
            StringBuilder sql = new StringBuilder();
            StringBuilder sqlVoucher = new StringBuilder();
            StringBuilder sqlTab = new StringBuilder();
            StringBuilder sqlTable = new StringBuilder();
            StringBuilder sqlColumn = new StringBuilder();
            StringBuilder sqlLabelControl = new StringBuilder();
            StringBuilder sqlViewItem = new StringBuilder();

            OnUpdating();
            DBSession dBSession = DBSessionFactory.getDBSession();

            //更新
            sqlVoucher.Append(NewDTOSqlHelper.getUpdateString(new OqlCommand(), dBSession, DTO, false, this.DTO.ChangedProperty.Cast<string>().ToList(), null));

            foreach (var tab in DTO.Tabs)
            {
                // Each tab is handled by its own Status. A tab with any other status adds no tab
                // statement, but its controls and tables are still visited and judged by their own
                // statuses.
                if (tab.Status == DTOStatus.New)//新增
                {
                    tab.VoucherID = this.DTO.ID;
                    sqlTab.Append(" " + NewDTOSqlHelper.getCreateString(dBSession, tab, null, new OqlCommand()));
                }
                if (tab.Status == DTOStatus.ToDelete)//删除
                {
                    sqlTab.Append(" " + NewDTOSqlHelper.getDeleteString(tab, false));
                }
                if (tab.Status == DTOStatus.Updated)//修改
                {
                    sqlTab.Append(" " + NewDTOSqlHelper.getUpdateString(new OqlCommand(), dBSession, tab, false, tab.ChangedProperty.Cast<string>().ToList(), null));
                }

                #region 标签页下控件

                foreach (var labResult in tab.LabelControls)
                {
                    if (labResult.Status == DTOStatus.New)//新增
                    {
                        labResult.VoucherID = this.DTO.ID;
                        labResult.TabID = tab.ID;
                        labResult.TabPageName = tab.Name;
                        labResult.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID().ToString();
                        sqlLabelControl.Append(" " + NewDTOSqlHelper.getCreateString(dBSession, labResult, null, new OqlCommand()));
                    }
                    if (labResult.Status == DTOStatus.ToDelete)//删除
                    {
                        sqlLabelControl.Append(" " + NewDTOSqlHelper.getDeleteString(labResult, false));
                    }
                    // This branch also fires whenever the owning tab's Name changed, so every
                    // label control under a renamed tab gets TabPageName refreshed and an update
                    // statement.
                    if (labResult.Status == DTOStatus.Updated || tab.IsUpdated("Name")) //tab页名称修改，此处做相应修改
                    {
                        labResult.TabPageName = tab.Name;
                        sqlLabelControl.Append(" " + NewDTOSqlHelper.getUpdateString(new OqlCommand(), dBSession, labResult, false, labResult.ChangedProperty.Cast<string>().ToList(), null));
                    }
                }

                #endregion 标签页下控件

                #region 视图控件

                foreach (var webControl in tab.WebControls)
                {
                    if (webControl.Status == DTOStatus.New)//新增
                    {
                        webControl.VoucherID = this.DTO.ID;
                        webControl.TabID = tab.ID;
                        webControl.Parent = tab.Name;
                        webControl.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID().ToString();
                        sqlViewItem.Append(" " + NewDTOSqlHelper.getCreateString(dBSession, webControl, null, new OqlCommand()));
                    }
                    if (webControl.Status == DTOStatus.ToDelete)//删除
                    {
                        sqlViewItem.Append(" " + NewDTOSqlHelper.getDeleteString(webControl, false));
                    }
                    // View controls follow the same rule: a renamed tab pushes its new Name into
                    // Parent on each of them.
                    if (webControl.Status == DTOStatus.Updated || tab.IsUpdated("Name")) //tab页名称修改，此处做相应修改
                    {
                        webControl.Parent = tab.Name;
                        sqlViewItem.Append(" " + NewDTOSqlHelper.getUpdateString(new OqlCommand(), dBSession, webControl, false, webControl.ChangedProperty.Cast<string>().ToList(), null));
                    }
                }

                #endregion 视图控件
            }
            //表
            foreach (var table in DTO.Tables)
            {
                if (table.Status == DTOStatus.New)//新增
                {
                    table.VoucherID = this.DTO.ID;
                    sqlTable.Append(" " + NewDTOSqlHelper.getCreateString(dBSession, table, null, new OqlCommand()));
                }
                if (table.Status == DTOStatus.ToDelete)//删除
                {
                    sqlTable.Append(" " + NewDTOSqlHelper.getDeleteString(table, false));
                }
                if (table.Status == DTOStatus.Updated)//修改
                {
                    sqlTable.Append(" " + NewDTOSqlHelper.getUpdateString(new OqlCommand(), dBSession, table, false, table.ChangedProperty.Cast<string>().ToList(), null));
                }
                #region 表中列
                foreach (var column in table.Columns)
                {
                    if (column.Status == DTOStatus.New)//新增
                    {
                        column.VoucherID = this.DTO.ID;
                        column.TableID = table.ID;
                        // A new column keeps any caller-supplied ID and gets a generated one only
                        // when its ID prints as an empty string.
                        if (column.ID.ToString() == "")
                        {
                            column.ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID().ToString();
                        }
                        sqlColumn.Append(" " + NewDTOSqlHelper.getCreateString(dBSession, column, null, new OqlCommand()));
                    }
                    if (column.Status == DTOStatus.ToDelete)//删除
                    {
                        sqlColumn.Append(" " + NewDTOSqlHelper.getDeleteString(column, false));
                    }
                    if (column.Status == DTOStatus.Updated)//修改
                    {
                        sqlColumn.Append(" " + NewDTOSqlHelper.getUpdateString(new OqlCommand(), dBSession, column, false, column.ChangedProperty.Cast<string>().ToList(), null));
                    }
                }
                #endregion
            }
            // Uses the same parent-first grouping as Create, joined by spaces.
            sql.Append(sqlVoucher).Append(" ")
                .Append(sqlTab).Append(" ")
                .Append(sqlTable).Append(" ")
                .Append(sqlColumn).Append(" ")
                .Append(sqlLabelControl).Append(" ")
                .Append(sqlViewItem);
            string temp = sql.ToString();
            // Top and Left are bracketed in both mid-list and last-column forms. Update SET clauses
            // need the comma-delimited forms.
            temp = temp.Replace(",Top,", ",[Top],");
            temp = temp.Replace(",Left,", ",[Left],");
            temp = temp.Replace(",Top)", ",[Top])");
            temp = temp.Replace(",Left)", ",[Left])");

            //直接执行SQL，不采用聚合
            dBSession.beginTransaction();
            try
            {
                dBSession.executeNonQuery(temp);

                // Deletes the voucher's tree rows and inserts one fresh row in a single statement
                // string, so Name or Title edits show in the tree; it runs in the same transaction
                // as the batch.
                string DeletesqlPara = "delete from [dbo].[eap_VoucherTree] where VoucherID = '" + ToSqlLiteral(DTO.ID) + "'   INSERT INTO [dbo].[eap_VoucherTree]([ID],[ParentID],[Name],[Title],[VoucherID],[TableID])VALUES(newid(),'9F1C85D8-FCE1-4227-8B6B-B87C90FFDE59','" + ToSqlLiteral(DTO.Name) + "','" + ToSqlLiteral(DTO.Title) + "','" + ToSqlLiteral(DTO.ID) + "',Null)";
                dBSession.executeNonQuery(DeletesqlPara);

                dBSession.endTransaction();
            }
            catch
            {
                // Any failure rolls back both the entity SQL and the tree rewrite; the original
                // exception is then rethrown and OnUpdated is skipped.
                dBSession.rollback();
                throw;
            }
            OnUpdated();
        }
    }
}
