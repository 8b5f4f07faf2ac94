/*
 * Copies delete identifiers from a VoucherInfo, passed as event data, onto the rendered parts of a
 * WebVoucher as "delid" attributes. Visible labels are looked up by ID, visible head and body tabs
 * by the name segment of their ID, and each grid takes its table's DeleteID. Each grid column gets
 * a DelID from the table column info with the same name, preferring the "TableColumnID" field over
 * the column info's ID. When a grid has a multirow header, its XML is parsed, each "col" element
 * is tagged the same way, and the rewritten XML replaces the original string.
 */
using System;
using Ufida.T.EAP.AppBase;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Controller;
using Ufida.T.EAP.WebControls.Grid;

namespace Ufida.T.IDE.Voucher
{
    public class LoadIDELoadVoucherInfo : IAppHandler
    {
        public LoadIDELoadVoucherInfo()
        { }

        #region IAppHandler 成员

        /// <summary>
        /// Expects the sender to be a WebVoucher and e.Data to be the VoucherInfo describing that
        /// voucher.
        /// </summary>
        public void AppEventHandler(object sender, AppEventArgs e)
        {
            WebVoucher objSender = sender as WebVoucher;
            VoucherInfo objVoucherInfo = e.Data as VoucherInfo;
            object objTempDelId = null;
            if (objSender.LabelControls!=null && objSender.LabelControls.Count > 0)
            {
                foreach (LabelControl objLabel in objSender.LabelControls)
                {
                    // Labels with no ID and hidden labels are skipped; for the rest, the matching
                    // label info's DeleteID is written on the inner control, and nothing is added
                    // when it is null.
                    if (objLabel.ID != null && objLabel.Visible)
                    {
                        objTempDelId = objVoucherInfo.FindLabelControl(objLabel.ID).DeleteID;
                        if (objTempDelId != null)
                        {
                            objLabel.ctlControl.Attributes.Add("delid", objTempDelId.ToString());
                        }
                    }
                }
                objTempDelId = null;
            }

            if (objSender.HeadTabs.Tabs != null && objSender.HeadTabs.Tabs.Count > 0)
            {
                foreach (Ufida.T.EAP.WebControls.Tab objTab in objSender.HeadTabs.Tabs)
                {
                    if (objTab.Visible)
                    {
                        objTempDelId = null;
                        if (objVoucherInfo.Tabs != null && objVoucherInfo.Tabs.Count>0)
                        {
                            // The segment after the first underscore is the tab name, so an ID
                            // such as "tab_Main_1" yields "Main"; tab IDs must contain an
                            // underscore.
                            string strTabName = objTab.ID.Split('_')[1];
                            foreach (Ufida.T.EAP.SystemObject.TabInfo objTabInfo in objVoucherInfo.Tabs)
                            {
                                // The comparison is case-sensitive, and the first TabInfo with
                                // that name wins.
                                if (string.Compare(objTabInfo.Name, strTabName) == 0)
                                {
                                    objTempDelId = objTabInfo.DeleteID;
                                    break;
                                }
                            }
                        }

                        // objTempDelId is cleared for each tab, so a tab with no matching name
                        // gets no identifier.
                        if (objTempDelId != null)
                        {
                            objTab.Attributes.Add("delid", objTempDelId.ToString());
                        }
                    }
                }
                objTempDelId = null;
            }

            // Body tabs follow the same rule as head tabs and look names up in the same
            // VoucherInfo.Tabs list, so a head tab and a body tab with the same name get the same
            // identifier.
            if (objSender.BodyTabs.Tabs != null && objSender.BodyTabs.Tabs.Count > 0)
            {
                foreach (Ufida.T.EAP.WebControls.Tab objTab in objSender.BodyTabs.Tabs)
                {
                    if (objTab.Visible)
                    {
                        objTempDelId = null;
                        if (objVoucherInfo.Tabs != null && objVoucherInfo.Tabs.Count > 0)
                        {
                            string strTabName = objTab.ID.Split('_')[1];
                            foreach (Ufida.T.EAP.SystemObject.TabInfo objTabInfo in objVoucherInfo.Tabs)
                            {
                                if (string.Compare(objTabInfo.Name, strTabName) == 0)
                                {
                                    objTempDelId = objTabInfo.DeleteID;
                                    break;
                                }
                            }
                        }

                        if (objTempDelId != null)
                        {
                            objTab.Attributes.Add("delid", objTempDelId.ToString());
                        }
                    }                    
                }
                objTempDelId = null;
            }

            if (objSender.Grids !=null && objSender.Grids.Count>0)
            {
                TongGrid objGrid = new TongGrid();
                foreach (TongGrid objG in objSender.Grids)
                {
                    // The grid element itself is tagged with its table's DeleteID.
                    objTempDelId = objG.TableInfo.DeleteID;
                    if (objTempDelId != null)
                    {
                        objG.Attributes.Add("delid", objTempDelId.ToString());
                    }

                    // Both the grid's columns and the table's column metadata must be non-empty;
                    // otherwise neither the columns nor the multirow header of this grid are
                    // tagged.
                    if (objG.Columns != null && objG.Columns.Count > 0 && objG.TableInfo.Columns != null && objG.TableInfo.Columns.Count > 0)
                    {
                        string strTableColumnId = string.Empty;
                        foreach (Smart.Web.UI.WebControls.SmartGridColumn objColumn in objG.Columns)
                        {
                            foreach (Ufida.T.EAP.SystemObject.TongGrid.TableColumnInfo objTongGridColumn in objG.TableInfo.Columns)
                            {
                                // Columns match on the exact name, and the break stops at the
                                // first matching column info.
                                if (string.Compare(objColumn.ColumnName,objTongGridColumn.Name)==0)
                                {
                                    // A non-empty "TableColumnID" field wins; otherwise the column
                                    // info's ID is used, or an empty string when that is null too.
                                    strTableColumnId = objTongGridColumn.GetFieldValue("TableColumnID") == null ? string.Empty : objTongGridColumn.GetFieldValue("TableColumnID").ToString();
                                    if (!string.IsNullOrEmpty(strTableColumnId))
                                    {
                                        objColumn.DelID = strTableColumnId;
                                    }
                                    else
                                    {
                                        objColumn.DelID = objTongGridColumn.ID == null ? string.Empty : objTongGridColumn.ID.ToString();
                                    }
                                    break;
                                }
                            }
                        }

                        strTableColumnId=string.Empty;
                        if (!string.IsNullOrEmpty(objG.MultirowHeaderXml))
                        {
                            System.Xml.XmlDocument xmlDoc = null;
                            xmlDoc = new System.Xml.XmlDocument();
                            // Keeps LoadXml from resolving external resources, such as a DTD
                            // referenced by the header markup.
                            xmlDoc.XmlResolver = null;
                            xmlDoc.LoadXml(objG.MultirowHeaderXml);
                            // Returns "col" elements at any depth, so nested header columns are
                            // visited too.
                            System.Xml.XmlNodeList nodeList = xmlDoc.GetElementsByTagName("col");
                            foreach (System.Xml.XmlElement objCol in nodeList)
                            {
                                string strName = objCol.Attributes["Name"] == null ? null : objCol.Attributes["Name"].Value;
                                string strParentColumn = objCol.Attributes["parentColumnName"] == null ? null : objCol.Attributes["parentColumnName"].Value;
                                string strNewColumnName = null;
                                if (strName != null && strParentColumn != null)
                                {
                                    // Child header column names are built from the parent name and
                                    // the element's own name, each without its first character,
                                    // plus the element text: parent "_Price", name "_Qty" and text
                                    // "1" give "PriceQty_1".
                                    strNewColumnName = strParentColumn.Substring(1) + strName.Substring(1) + "_" + objCol.InnerText;
                                }

                                // There is no break here, so if several column infos match, the
                                // last one sets the attribute.
                                foreach (Ufida.T.EAP.SystemObject.TongGrid.TableColumnInfo objTongGridColumn in objG.TableInfo.Columns)
                                {
                                    bool isOk = false;
                                    // A top-level col matches when its Name is the column name
                                    // with a leading underscore, for example "_Amount" for the
                                    // column "Amount"; a child col matches on the composed name.
                                    if (strParentColumn == null)
                                    {
                                        if (string.Compare(strName, string.Format("_{0}", objTongGridColumn.Name)) == 0)
                                            isOk = true;
                                    }
                                    else
                                    {
                                        if (string.Compare(strNewColumnName, objTongGridColumn.Name) == 0)
                                            isOk = true;
                                    }

                                    if (isOk)
                                    {
                                        // Uses the same preference as for grid columns: the
                                        // TableColumnID field first, then the column info's ID.
                                        strTableColumnId = objTongGridColumn.GetFieldValue("TableColumnID") == null ? string.Empty : objTongGridColumn.GetFieldValue("TableColumnID").ToString();
                                        if (!string.IsNullOrEmpty(strTableColumnId))
                                        {
                                            objCol.SetAttribute("delid", strTableColumnId);
                                        }
                                        else
                                        {
                                            objCol.SetAttribute("delid", objTongGridColumn.ID.ToString());
                                        }
                                    }
                                }
                            }

                            // The edits exist only in the parsed document, so it is serialized
                            // back to replace the grid's header markup.
                            objG.MultirowHeaderXml = xmlDoc.OuterXml;
                        }
                    }
                }
                objTempDelId = null;
            }
        }

        #endregion
    }
}
