-- Report metadata of the sales analysis reports (093 NewSaleReportFactory, their pages in 094): each report's public default
-- solution (its columns: the fields its code, SQL and page name, amounts and quantities summed where the code sums them), the
-- public default plan of its search (the items its code reads by key, and the date range), and, for a report whose code gives
-- no tables of its own, its relation entities. Fixed ids (md5 of report and field) and "on conflict do nothing": a user's
-- change stays. Loaded by scripts/db.sh on every start.

-- solutions (each searches by the plan of its own name)
insert into eap_reportsolution (id, code, name, reporttitle, searchname, ispublic, isdefault)
select md5(r), r, r, r, r, 1, 1 from (values
  ('SA_InOutTaxContrastQueryRpt'),
  ('SA_SalesReportMessageRpt'),
  ('SA_SaleOrderRankRpt'),
  ('AA_StoctInventoryGrossProfitEstimateRpt'),
  ('SA_BusinessGrossProfitSumRpt'),
  ('SA_GrossProfitAnalysisRpt'),
  ('SA_PriceFluctuationRpt'),
  ('SA_CustomerCreditQueryRpt'),
  ('SA_SaleSumAnalysisRpt'),
  ('SA_PurchaseSaleStockSumRpt'),
  ('SA_SalesComprehensiveRankRpt'),
  ('SA_SaleDispatchBilledExecuteRpt')
) v(r) on conflict (id) do nothing;

-- columns: report, order, field, title, summed (1), the expression it selects (the field itself when none)
insert into eap_reporttablecol (id, ideap_reportsolution, fieldname, selectfieldname, title, candisplay, display, cansum, totalsum, showindex)
select md5(r || '|' || f), md5(r), f, x, t, 1, 1, s, s, i from (values
  ('SA_InOutTaxContrastQueryRpt', 1, 'Inventory.code', '存货编码', 0, null),
  ('SA_InOutTaxContrastQueryRpt', 2, 'Inventory.name', '存货名称', 0, null),
  ('SA_InOutTaxContrastQueryRpt', 3, 'RetainedAmount', '期初金额', 1, null),
  ('SA_InOutTaxContrastQueryRpt', 4, 'MainTable.CurInInvoiceAmount', '本期来票金额', 1, null),
  ('SA_InOutTaxContrastQueryRpt', 5, 'MainTable.CurOutInvoiceAmount', '本期开票金额', 1, null),
  ('SA_InOutTaxContrastQueryRpt', 6, 'BalanceAmount', '结存金额', 1, null),
  ('SA_SalesReportMessageRpt', 1, 'Sales.voucherdate', '单据日期', 0, null),
  ('SA_SalesReportMessageRpt', 2, 'Sales.code', '单据编号', 0, null),
  ('SA_SalesReportMessageRpt', 3, 'Inventory.code', '存货编码', 0, null),
  ('SA_SalesReportMessageRpt', 4, 'Inventory.name', '存货名称', 0, null),
  ('SA_SalesReportMessageRpt', 5, 'isPresent', '赠品', 0, null),
  ('SA_SalesReportMessageRpt', 6, 'Sales_b.basequantity', '数量', 1, null),
  ('SA_SalesReportMessageRpt', 7, 'Sales_b.taxamount', '含税金额', 1, null),
  ('SA_SaleOrderRankRpt', 1, 'SaleDelivery_Customer.code', '客户编码', 0, null),
  ('SA_SaleOrderRankRpt', 2, 'SaleDelivery_Customer.name', '客户', 0, null),
  ('SA_SaleOrderRankRpt', 3, 'SaleDeliveryDetailDTO.discountAmount', '金额', 1, null),
  ('SA_SaleOrderRankRpt', 4, 'SaleDeliveryDetailDTO.taxAmount', '含税金额', 1, null),
  ('SA_SaleOrderRankRpt', 5, 'costAmount', '成本金额', 1, null),
  ('SA_SaleOrderRankRpt', 6, 'grossProfit', '毛利', 0, null),
  ('SA_SaleOrderRankRpt', 7, 'grossProfitRate', '毛利率', 0, null),
  ('SA_SaleOrderRankRpt', 8, 'grossProfitPercent', '毛利占比', 0, null),
  ('SA_SaleOrderRankRpt', 9, 'saleIncomePercent', '销售收入占比', 0, null),
  ('AA_StoctInventoryGrossProfitEstimateRpt', 1, 'Inventory.code', '存货编码', 0, null),
  ('AA_StoctInventoryGrossProfitEstimateRpt', 2, 'Inventory.name', '存货名称', 0, null),
  ('AA_StoctInventoryGrossProfitEstimateRpt', 3, 'quantity', '数量', 1, null),
  ('AA_StoctInventoryGrossProfitEstimateRpt', 4, 'salePrice', '售价', 0, null),
  ('AA_StoctInventoryGrossProfitEstimateRpt', 5, 'taxAmount', '金额', 1, null),
  ('SA_BusinessGrossProfitSumRpt', 1, 'inventoryCode', '存货编码', 0, 'Inventory.code'),
  ('SA_BusinessGrossProfitSumRpt', 2, 'inventoryName', '存货名称', 0, 'Inventory.name'),
  ('SA_BusinessGrossProfitSumRpt', 3, 'quantity', '数量', 1, 'SaleDeliveryDetailDTO.baseQuantity'),
  ('SA_BusinessGrossProfitSumRpt', 4, 'saleAmount', '销售收入', 1, 'SaleDeliveryDetailDTO.discountAmount'),
  ('SA_BusinessGrossProfitSumRpt', 5, 'costAmount', '成本', 1, 'SaleDeliveryDetailDTO.baseQuantity*Inventory.invSCost'),
  ('SA_BusinessGrossProfitSumRpt', 6, 'grossProfit', '毛利', 1, 'SaleDeliveryDetailDTO.discountAmount-SaleDeliveryDetailDTO.baseQuantity*Inventory.invSCost'),
  ('SA_GrossProfitAnalysisRpt', 1, 'saleDeliveryCode', '销货单号', 0, 'SaleDelivery.code'),
  ('SA_GrossProfitAnalysisRpt', 2, 'inventoryCode', '存货编码', 0, 'Inventory.code'),
  ('SA_GrossProfitAnalysisRpt', 3, 'inventoryName', '存货名称', 0, 'Inventory.name'),
  ('SA_GrossProfitAnalysisRpt', 4, 'retailPrice', '零售价', 0, 'max(InventoryPrice.retailPriceNew)'),
  ('SA_GrossProfitAnalysisRpt', 5, 'quantity', '数量', 1, 'SaleDeliveryDetailDTO.baseQuantity'),
  ('SA_GrossProfitAnalysisRpt', 6, 'saleAmount', '销售收入', 1, 'SaleDeliveryDetailDTO.discountAmount'),
  ('SA_GrossProfitAnalysisRpt', 7, 'costAmount', '成本', 1, 'SaleDeliveryDetailDTO.baseQuantity*Inventory.invSCost'),
  ('SA_GrossProfitAnalysisRpt', 8, 'grossProfit', '毛利', 1, 'SaleDeliveryDetailDTO.discountAmount-SaleDeliveryDetailDTO.baseQuantity*Inventory.invSCost'),
  ('SA_PriceFluctuationRpt', 1, 'voucherDate', '单据日期', 0, 'SaleDelivery.voucherdate'),
  ('SA_PriceFluctuationRpt', 2, 'voucherCode', '单据编号', 0, 'SaleDelivery.code'),
  ('SA_PriceFluctuationRpt', 3, 'inventoryCode', '存货编码', 0, 'Inventory.code'),
  ('SA_PriceFluctuationRpt', 4, 'inventoryName', '存货名称', 0, 'Inventory.name'),
  ('SA_PriceFluctuationRpt', 5, 'origPrice', '单价', 0, 'SaleDeliveryDetailDTO.origPrice'),
  ('SA_PriceFluctuationRpt', 6, 'origTaxPrice', '含税单价', 0, 'SaleDeliveryDetailDTO.origTaxPrice'),
  ('SA_CustomerCreditQueryRpt', 1, 'customerCode', '客户编码', 0, 'Customer.code'),
  ('SA_CustomerCreditQueryRpt', 2, 'customerName', '客户', 0, 'Customer.name'),
  ('SA_CustomerCreditQueryRpt', 3, 'amount', '应收金额', 1, 'ArapDetail.origamount'),
  ('SA_CustomerCreditQueryRpt', 4, 'settleAmount', '已收金额', 1, 'ArapDetail.origsettleamount'),
  ('SA_CustomerCreditQueryRpt', 5, 'balanceAmount', '应收余额', 1, 'isnull(ArapDetail.origamount,0)-isnull(ArapDetail.origsettleamount,0)'),
  ('SA_SaleSumAnalysisRpt', 1, 'inventoryCode', '存货编码', 0, 'Inventory.code'),
  ('SA_SaleSumAnalysisRpt', 2, 'inventoryName', '存货名称', 0, 'Inventory.name'),
  ('SA_SaleSumAnalysisRpt', 3, 'sa_order_b_basequantity', '订单数量', 1, 'SaleSum.sa_order_b_basequantity'),
  ('SA_SaleSumAnalysisRpt', 4, 'sa_saleorder_OrigTaxAmount', '订单含税金额', 1, 'SaleSum.sa_saleorder_OrigTaxAmount'),
  ('SA_SaleSumAnalysisRpt', 5, 'sa_delivery1_b_basequantity', '销货数量', 1, 'SaleSum.sa_delivery1_b_basequantity'),
  ('SA_SaleSumAnalysisRpt', 6, 'sa_saledelivery1_OrigTaxAmount', '销货含税金额', 1, 'SaleSum.sa_saledelivery1_OrigTaxAmount'),
  ('SA_SaleSumAnalysisRpt', 7, 'sa_invoice_b_basequantity', '开票数量', 1, 'SaleSum.sa_invoice_b_basequantity'),
  ('SA_SaleSumAnalysisRpt', 8, 'sa_saleinvoice_OrigTaxAmount', '开票含税金额', 1, 'SaleSum.sa_saleinvoice_OrigTaxAmount'),
  ('SA_PurchaseSaleStockSumRpt', 1, 'inventoryCode', '存货编码', 0, null),
  ('SA_PurchaseSaleStockSumRpt', 2, 'inventoryName', '存货', 0, null),
  ('SA_PurchaseSaleStockSumRpt', 3, 'arrivalBaseQuantity', '进货数量', 1, null),
  ('SA_PurchaseSaleStockSumRpt', 4, 'arrivalTaxAmount', '进货金额', 1, null),
  ('SA_PurchaseSaleStockSumRpt', 5, 'deliveryBaseQuantity', '销售数量', 1, null),
  ('SA_PurchaseSaleStockSumRpt', 6, 'deliveryTaxAmount', '销售金额', 1, null),
  ('SA_PurchaseSaleStockSumRpt', 7, 'disPatchCost', '出库成本', 1, null),
  ('SA_PurchaseSaleStockSumRpt', 8, 'stockBaseQuantity', '库存数量', 1, null),
  ('SA_SalesComprehensiveRankRpt', 1, 'Inventory.code', '存货编码', 0, null),
  ('SA_SalesComprehensiveRankRpt', 2, 'Inventory.name', '存货名称', 0, null),
  ('SA_SalesComprehensiveRankRpt', 3, 'SaleQuantity', '销售数量', 1, null),
  ('SA_SalesComprehensiveRankRpt', 4, 'SaleAmount', '销售金额', 1, null),
  ('SA_SalesComprehensiveRankRpt', 5, 'SaleGrossProfit', '销售毛利', 1, null),
  ('SA_SalesComprehensiveRankRpt', 6, 'RetailQuantity', '零售数量', 1, null),
  ('SA_SalesComprehensiveRankRpt', 7, 'RetailAmount', '零售金额', 1, null),
  ('SA_SalesComprehensiveRankRpt', 8, 'RetailGrossProfit', '零售毛利', 1, null),
  ('SA_SalesComprehensiveRankRpt', 9, 'TotalAmount', '合计金额', 1, null),
  ('SA_SalesComprehensiveRankRpt', 10, 'TotalGrossProfit', '合计毛利', 1, null),
  ('SA_SalesComprehensiveRankRpt', 11, 'TotalGrossProfitRate', '毛利率', 0, null),
  ('SA_SalesComprehensiveRankRpt', 12, 'TotalAmount_Y', '金额占比', 0, null),
  ('SA_SaleDispatchBilledExecuteRpt', 1, 'RDRecord.code', '单据编号', 0, null),
  ('SA_SaleDispatchBilledExecuteRpt', 2, 'RDRecord.voucherdate', '单据日期', 0, null),
  ('SA_SaleDispatchBilledExecuteRpt', 3, 'Inventory.code', '存货编码', 0, null),
  ('SA_SaleDispatchBilledExecuteRpt', 4, 'Inventory.name', '存货名称', 0, null),
  ('SA_SaleDispatchBilledExecuteRpt', 5, 'RDRecordDetailDTO.basequantity', '出库数量', 1, null),
  ('SA_SaleDispatchBilledExecuteRpt', 6, 'noSaleInvoiceBaseQuantity', '未开票数量', 1, null)
) v(r, i, f, t, s, x) on conflict (id) do nothing;
-- the rankings rank by their amount, the biggest first (a column's sort: 1 up, 2 down), unless a user sorts otherwise
update eap_reporttablecol set sqlsort = 2 where sqlsort is null
  and id in (md5('SA_SaleOrderRankRpt|SaleDeliveryDetailDTO.discountAmount'), md5('SA_SalesComprehensiveRankRpt|TotalAmount'));

-- header items whose values the page works out (InOutTaxContrastQueryRpt.HandleTable_UserDef, by key): report, key, title
insert into eap_reportcarrieditem (id, ideap_reportsolution, reportname, columnname, itemkey, showedname, display, position, showindex)
select md5(r || '|item|' || k), md5(r), r, k, k, t, 1, 0, i from (values
  ('SA_InOutTaxContrastQueryRpt', 1, 'TotalRetainedAmount', '期初金额'),
  ('SA_InOutTaxContrastQueryRpt', 2, 'TotalCurInInvoiceAmount', '本期来票金额'),
  ('SA_InOutTaxContrastQueryRpt', 3, 'TotalCurOutInvoiceAmount', '本期开票金额'),
  ('SA_InOutTaxContrastQueryRpt', 4, 'TotalBalanceAmount', '结存金额')
) v(r, i, k, t) on conflict (id) do nothing;

-- the tables of the reports whose code gives none (a report over a query names it as its template's ReportSql): report, entity,
-- table, main (1), join, its condition, the entity it joins
insert into eap_reporttemplate (id, code, name, title, mainentity, reportsql)
values (md5('SA_SaleSumAnalysisRpt'), 'SA_SaleSumAnalysisRpt', 'SA_SaleSumAnalysisRpt', 'SA_SaleSumAnalysisRpt', 'SaleSum',
  'select b.idinventory, h.voucherdate, b.basequantity as sa_order_b_basequantity, b.origtaxamount as sa_saleorder_OrigTaxAmount,'
  || ' 0 as sa_delivery1_b_basequantity, 0 as sa_saledelivery1_OrigTaxAmount, 0 as sa_invoice_b_basequantity, 0 as sa_saleinvoice_OrigTaxAmount'
  || ' from SA_SaleOrder_b b inner join SA_SaleOrder h on h.id = b.idSaleOrderDTO'
  || ' union all select b.idinventory, h.voucherdate, 0, 0, b.basequantity, b.origtaxamount, 0, 0'
  || ' from SA_SaleDelivery_b b inner join SA_SaleDelivery h on h.id = b.idSaleDeliveryDTO'
  || ' union all select b.idinventory, h.voucherdate, 0, 0, 0, 0, b.basequantity, b.origtaxamount'
  || ' from SA_SaleInvoice_b b inner join SA_SaleInvoice h on h.id = b.idSaleInvoiceDTO') on conflict (id) do nothing;
insert into eap_reportrelationentity (id, ideap_reporttemplate, reportname, entityname, dtoname, ismainentity, jointype, joinwhere, relationentity)
select md5(r || '|' || e), case when r = 'SA_SaleSumAnalysisRpt' then md5(r) end, r, e, d, m, j, w, p from (values
  ('SA_BusinessGrossProfitSumRpt', 'SaleDeliveryDetailDTO', 'SA_SaleDelivery_b', 1, 'from', '', ''),
  ('SA_BusinessGrossProfitSumRpt', 'SaleDelivery', 'SA_SaleDelivery', 0, 'inner join', 'SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id', 'SaleDeliveryDetailDTO'),
  ('SA_BusinessGrossProfitSumRpt', 'Inventory', 'AA_Inventory', 0, 'inner join', 'SaleDeliveryDetailDTO.idinventory=Inventory.id', 'SaleDeliveryDetailDTO'),
  ('SA_GrossProfitAnalysisRpt', 'SaleDeliveryDetailDTO', 'SA_SaleDelivery_b', 1, 'from', '', ''),
  ('SA_GrossProfitAnalysisRpt', 'SaleDelivery', 'SA_SaleDelivery', 0, 'inner join', 'SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id', 'SaleDeliveryDetailDTO'),
  ('SA_GrossProfitAnalysisRpt', 'Inventory', 'AA_Inventory', 0, 'inner join', 'SaleDeliveryDetailDTO.idinventory=Inventory.id', 'SaleDeliveryDetailDTO'),
  ('SA_GrossProfitAnalysisRpt', 'InventoryPrice', 'AA_InventoryPrice', 0, 'left join', 'InventoryPrice.idinventory=Inventory.id and InventoryPrice.idunit=Inventory.idunit', 'Inventory'),
  ('SA_PriceFluctuationRpt', 'SaleDeliveryDetailDTO', 'SA_SaleDelivery_b', 1, 'from', '', ''),
  ('SA_PriceFluctuationRpt', 'SaleDelivery', 'SA_SaleDelivery', 0, 'inner join', 'SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id', 'SaleDeliveryDetailDTO'),
  ('SA_PriceFluctuationRpt', 'Inventory', 'AA_Inventory', 0, 'inner join', 'SaleDeliveryDetailDTO.idinventory=Inventory.id', 'SaleDeliveryDetailDTO'),
  ('SA_CustomerCreditQueryRpt', 'ArapDetail', 'ARAP_Detail', 1, 'from', '', ''),
  ('SA_CustomerCreditQueryRpt', 'Customer', 'AA_Partner', 0, 'inner join', 'ArapDetail.idpartner=Customer.id and ArapDetail.isarflag=1', 'ArapDetail'),
  ('SA_SaleSumAnalysisRpt', 'SaleSum', 'SaleSum', 1, 'from', '', ''),
  ('SA_SaleSumAnalysisRpt', 'Inventory', 'AA_Inventory', 0, 'inner join', 'SaleSum.idinventory=Inventory.id', 'SaleSum')
) v(r, e, d, m, j, w, p) on conflict (id) do nothing;

-- group items of a solution (a ranking sums per group): report, field
insert into eap_searchplanitemgroupinfo_ext (id, ideap_reportsolution, fieldname, columnname, grouptitle, isgroup, issum, begingrouplevel)
select md5(r || '|group|' || f), md5(r), f, f, t, 1, 1, 1 from (values
  ('SA_SaleOrderRankRpt', 'SaleDelivery_Customer.name', '客户'),
  ('SA_PurchaseSaleStockSumRpt', 'inventoryCode', '存货编码')
) v(r, f, t) on conflict (id) do nothing;

-- searches and their public default plans: search, order, field, title, control, range (1), read by the SQL (16),
-- default (begin|end; a report whose code needs a date range opens on all dates)
create temp table sales_analysis_search as select * from (values
  ('SA_InOutTaxContrastQueryRpt', 1, 'VoucherDate', '单据日期', 'DateTime', 1, 0, '2000-01-01|2099-12-31'),
  ('SA_InOutTaxContrastQueryRpt', 2, 'Inventory.code', '存货编码', 'TextBox', 0, 16, null),
  ('SA_InOutTaxContrastQueryRpt', 3, 'hasUnAudit', '含未审核', 'CheckBox', 0, 0, '0'),
  ('SA_SalesReportMessageRpt', 1, 'Sales.voucherdate', '单据日期', 'DateTime', 1, 16, null),
  ('SA_SalesReportMessageRpt', 2, 'DataSource', '数据来源', 'EnumComboBox', 0, 0, 'DD4F2C12-2BA7-4A04-9E4D-4F5D42A0C193'),
  ('SA_SalesReportMessageRpt', 3, 'Inventory.code', '存货编码', 'TextBox', 0, 16, null),
  ('SA_SaleOrderRankRpt', 1, 'SaleDelivery.voucherdate', '单据日期', 'DateTime', 1, 16, null),
  ('SA_SaleOrderRankRpt', 2, 'Cost', '成本', 'EnumComboBox', 0, 0, '01'),
  ('SA_SaleOrderRankRpt', 3, 'XNum', '排行数', 'NumberEdit', 0, 0, '10'),
  ('AA_StoctInventoryGrossProfitEstimateRpt', 1, 'Inventory.code', '存货编码', 'TextBox', 0, 16, null),
  ('AA_StoctInventoryGrossProfitEstimateRpt', 2, 'price', '售价', 'EnumComboBox', 0, 0, 'latestSalePrice'),
  ('AA_StoctInventoryGrossProfitEstimateRpt', 3, 'cost', '成本', 'EnumComboBox', 0, 0, '01'),
  ('AA_StoctInventoryGrossProfitEstimateRpt', 4, 'unit', '单位', 'EnumComboBox', 0, 0, '01'),
  ('SA_BusinessGrossProfitSumRpt', 1, 'SaleDelivery.voucherdate', '单据日期', 'DateTime', 1, 16, null),
  ('SA_BusinessGrossProfitSumRpt', 2, 'Inventory.code', '存货编码', 'TextBox', 0, 16, null),
  ('SA_GrossProfitAnalysisRpt', 1, 'SaleDelivery.voucherdate', '单据日期', 'DateTime', 1, 16, null),
  ('SA_GrossProfitAnalysisRpt', 2, 'SaleDelivery.voucherState', '单据状态', 'TextBox', 0, 16, null),
  ('SA_GrossProfitAnalysisRpt', 3, 'Inventory.code', '存货编码', 'TextBox', 0, 16, null),
  ('SA_PriceFluctuationRpt', 1, 'SaleDelivery.voucherdate', '单据日期', 'DateTime', 1, 16, null),
  ('SA_PriceFluctuationRpt', 2, 'Inventory.code', '存货编码', 'TextBox', 0, 16, null),
  ('SA_CustomerCreditQueryRpt', 1, 'AnalysisBy', '分析方向', 'Reference', 0, 0, null),
  ('SA_CustomerCreditQueryRpt', 2, 'ArapDetail.voucherdate', '单据日期', 'DateTime', 1, 16, null),
  ('SA_CustomerCreditQueryRpt', 3, 'Customer.code', '客户编码', 'TextBox', 0, 16, null),
  ('SA_SaleSumAnalysisRpt', 1, 'SaleSum.voucherdate', '单据日期', 'DateTime', 1, 16, null),
  ('SA_SaleSumAnalysisRpt', 2, 'Inventory.code', '存货编码', 'TextBox', 0, 16, null),
  ('SA_PurchaseSaleStockSumRpt', 1, 'CommanTable.voucherdate', '单据日期', 'DateTime', 1, 0, null),
  ('SA_PurchaseSaleStockSumRpt', 2, 'hasUnAudit', '含未审核', 'CheckBox', 0, 0, '0'),
  ('SA_PurchaseSaleStockSumRpt', 3, 'IsLaborCost', '劳务', 'EnumComboBox', 0, 0, '01'),
  ('SA_PurchaseSaleStockSumRpt', 4, 'warehouse.code', '仓库', 'MultiRefTextBox', 0, 0, null),
  ('SA_SalesComprehensiveRankRpt', 1, 'SaleDeliveryDTO.voucherdate', '单据日期', 'DateTime', 1, 16, null),
  ('SA_SalesComprehensiveRankRpt', 2, 'XNum', '排行数', 'NumberEdit', 0, 0, '10'),
  ('SA_SalesComprehensiveRankRpt', 3, 'CostPriceType', '成本', 'EnumComboBox', 0, 0, null),
  ('SA_SaleDispatchBilledExecuteRpt', 1, 'RDRecord.voucherdate', '单据日期', 'DateTime', 1, 16, null),
  ('SA_SaleDispatchBilledExecuteRpt', 2, 'Inventory.code', '存货编码', 'TextBox', 0, 16, null)
) v(s, i, f, t, c, b, q, d);
insert into eap_searchinfo_ext (id, name, title) select distinct md5(s), s, s from sales_analysis_search on conflict (id) do nothing;
insert into eap_searchplaninfo_ext (id, searchid, searchname, planname, isdefault, ispublicplan)
select distinct md5(s), md5(s), s, s, 1, 1 from sales_analysis_search on conflict (id) do nothing;
insert into eap_searchitem_ext (id, searchid, fieldname, fieldtitle, ordernum, controltype, isbetween, status1)
select md5(s || '|' || f), md5(s), f, t, i, c, b, q from sales_analysis_search on conflict (id) do nothing;
insert into eap_searchplanitem_ext (id, planid, searchitemid, fieldname, ordernum, beginvalue, begintext, endvalue, endtext)
select md5(s || '|' || f), md5(s), md5(s || '|' || f), f, i, split_part(d, '|', 1), split_part(d, '|', 1), nullif(split_part(d, '|', 2), ''),
  nullif(split_part(d, '|', 2), '') from sales_analysis_search on conflict (id) do nothing;
drop table sales_analysis_search;
