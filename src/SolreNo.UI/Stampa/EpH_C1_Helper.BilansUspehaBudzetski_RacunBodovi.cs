using BazneKlase;
using BazneKlase.EpUtil;
using BibliotekaKlasa;
using C1.C1Excel;
using Europos.Windows.Controls.HubieDialogs;
using PdfSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace SolreNo.UI.Stampa
{
    public static partial class EpH_C1_Helper
    {
        public static partial class EpH_ExportToExcel
        {
            /// <summary>
            /// Exports DT's default view to a one-sheet xlsx with the company block, two title
            /// lines and one header row, then offers to save and open it. Returns false when the
            /// table is missing or empty, or when a cell or the save fails. Otherwise it returns
            /// true, including when the dialog is cancelled.
            /// </summary>
            public static bool EpH_RptBilansUspehaBudzetski()
            {
                bool resultSucceeded = false;

                try
                {
                    EpH_C1_StartExportEventArgs e = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<string>(), new List<EpH_ExcelColumnsData>(), null, null, null);
                    // Subscribers fill e. Everything below reads DT, DGV, COLUMNS_DATA,
                    // SHEET_NAME, FILE_NAME and REDOVI_ZAGLAVLJA from it.
                    OnEpH_C1_StartExport(new object(), e);

                    DataView tempColumnView = null;

                    // A missing or empty table ends here with a message. The finally block still
                    // raises the stop event.
                    if (e.DT == null)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }

                    if (!(e.DT.Rows.Count > 0))
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }

                    System.Drawing.Color previewHeaderBackColor = System.Drawing.ColorTranslator.FromHtml("#C5EFF7");
                    System.Drawing.Color previewHeaderForeColor = System.Drawing.Color.Black;

                    System.Drawing.Color previewSubHeaderBackColor = System.Drawing.ColorTranslator.FromHtml("#C8F7C5");
                    System.Drawing.Color previewSubHeaderForeColor = System.Drawing.Color.Black;

                    System.Drawing.Color previewOtherHeaderBackColor = System.Windows.Forms.ControlPaint.LightLight(System.Drawing.ColorTranslator.FromHtml("#4ECDC4"));

                    C1XLBook excelBook = new C1.C1Excel.C1XLBook();
                    excelBook.Sheets.Clear();

                    C1.C1Excel.XLStyle XLStyle_Header = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "#,##0.00", previewHeaderBackColor);
                    C1.C1Excel.XLStyle XLStyle_Cell = new EpH_XLStyles.EpH_XLStyleNormal(excelBook, "#,##0.00");

                    C1.C1Excel.XLStyle XLStyle_SubHeader = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "#,##0.00", previewSubHeaderBackColor);
                    C1.C1Excel.XLStyle XLStyle_SubHeader_Cell = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "", previewHeaderBackColor);
                    C1.C1Excel.XLStyle XLStyle_SubHeader_Cell_Nonbold = new EpH_XLStyles.EpH_XLStyleNormal(excelBook, "");
                    C1.C1Excel.XLStyle XLStyle_SubHeader_Cell_SubHead = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "", previewSubHeaderBackColor);

                    C1.C1Excel.XLStyle XLStyle_SubHeader_Cell_Conto_Header = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "#", previewHeaderBackColor);
                    C1.C1Excel.XLStyle XLStyle_SubHeader_Cell_Conto_Header_NonBold = new EpH_XLStyles.EpH_XLStyleNormal(excelBook, "#");
                    C1.C1Excel.XLStyle XLStyle_SubHeader_Cell_Conto_SubHeader = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "#", previewSubHeaderBackColor);

                    C1.C1Excel.XLStyle XLStyle_Colors_Header = new EpH_XLStyles.EpH_XLStyleHeader(excelBook, previewOtherHeaderBackColor);

                    C1.C1Excel.XLStyle XLStyle_Font_Title = new EpH_XLStyles.EpH_XLStyleHeader(excelBook, 12);
                    C1.C1Excel.XLStyle XLStyle_Font_Data = new EpH_XLStyles.EpH_XLStyleHeader(excelBook, 8);
                    C1.C1Excel.XLStyle XLStyle_Font_Info = new EpH_XLStyles.EpH_XLStyleHeader(excelBook, 7.5f);
                    XLStyle_Font_Info.AlignHorz = XLAlignHorzEnum.Left;

                    C1.C1Excel.XLStyle XLStyle_Total = new EpH_XLStyles.EpH_XLStyleTotal(excelBook, previewOtherHeaderBackColor);
                    C1.C1Excel.XLStyle XLStyle_Total_Int = new EpH_XLStyles.EpH_XLStyleTotal(excelBook, previewOtherHeaderBackColor);
                    XLStyle_Total_Int.Format = "#";
                    XLStyle_Total_Int.AlignHorz = XLAlignHorzEnum.Right;
                    C1.C1Excel.XLStyle XLStyle_Total_NumberTwoDecimal = new EpH_XLStyles.EpH_XLStyleTotal(excelBook, previewOtherHeaderBackColor);
                    XLStyle_Total_NumberTwoDecimal.Format = "#,##0.00";
                    XLStyle_Total_NumberTwoDecimal.AlignHorz = XLAlignHorzEnum.Right;

                    C1.C1Excel.XLStyle XLStyle_BackColor_Total = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "", System.Drawing.Color.Empty);
                    XLStyle_BackColor_Total.AlignHorz = XLAlignHorzEnum.Left;
                    XLStyle_BackColor_Total.AlignVert = XLAlignVertEnum.Top;
                    XLStyle_BackColor_Total.BorderBottom = XLLineStyleEnum.Double;

                    C1.C1Excel.XLStyle XLStyle_Percentage = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "#,##0.00%", previewHeaderBackColor);
                    C1.C1Excel.XLStyle XLStyle_PercentageCell = new EpH_XLStyles.EpH_XLStyleNormal(excelBook, "#,##0.00%");
                    C1.C1Excel.XLStyle XLStyle_PercentageSubHeader = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "#,##0.00%", previewSubHeaderBackColor);

                    // The grid columns added below go into this deep copy, not into the caller's
                    // list.
                    List<EpH_ExcelColumnsData> COLUMNS_DATA = BibliotekaKlasa.EpExtendedMethodes.EpH_DeepClone<List<EpH_ExcelColumnsData>>(e.COLUMNS_DATA);
                    String columnName = "";
                    int currentRow = 8;
                    int currentCol = 0;
                    int lastColNum = 2;

                    #region ColumnsData
                    // Header columns come from the grid only when the caller supplied none. The
                    // header step skips columns with IsContinue and the data step with
                    // IsContaining, both on "Konta". If the two disagree on a column, every later
                    // header sits over the wrong data.
                    if (COLUMNS_DATA.Count == 0)
                    {
                        if (e.DGV != null)
                        {
                            foreach (DataGridViewColumn column in e.DGV.Columns)
                            {
                                if (IsContinue(column, "Konta"))
                                    continue;

                                // Width is pixels times 10. ColumnIndex is the grid index,
                                // counting hidden columns, and is used only to pick the header
                                // style.
                                COLUMNS_DATA.Add(new EpH_ExcelColumnsData(column.HeaderText.ToString(), column.Width * 10, null, column.Index));
                                currentCol++;
                            }
                        }
                    }
                    #endregion

                    #region Manage Excel
                    String sheetName = e.SHEET_NAME;
                    columnName = sheetName;
                    // Excel caps sheet names at 31 characters, and the name is cut to 30.
                    // columnName keeps the full name.
                    if (sheetName.Length > 30)
                        sheetName = sheetName.Substring(0, 30);

                    XLSheet sheet = excelBook.Sheets.Add(sheetName);

                    // Row 7 is the header row, and data starts at row 8.
                    currentRow = 7;
                    currentCol = 0;

                    currentRow++;
                    int dataStartRow = currentRow;

                    sheet.OutlinesBelow = false;
                    sheet.OutlinesRight = true;

                    object value = null;
                    bool isGroupRow = false;

                    int totalGroupID = -1;
                    int summType = 0;

                    tempColumnView = e.DT.DefaultView;

                    // Iterating the DefaultView keeps its RowFilter and Sort, so the sheet holds
                    // the view's subset in the view's order.
                    foreach (DataRowView row in tempColumnView)
                    {
                        foreach (DataColumn column in tempColumnView.Table.Columns)
                        {
                            try
                            {
                                // Every table column not matched here becomes a sheet column, in
                                // table order. That order must match COLUMNS_DATA for the headers
                                // to line up.
                                if (IsContaining(column, "Konta"))
                                {
                                    continue;
                                }

                                // The text form stays as the value for types not converted below.
                                value = row[column.ColumnName].ToString();

                                if (column.DataType == typeof(Int16))
                                {
                                    value = BibliotekaKlasa.AspExt.AspToInt16(row[column.ColumnName]);

                                    // summType stays 0 in this loop, so the plain styles apply.
                                    // The other branch picks the bold shaded variant.
                                    sheet[currentRow, currentCol].Style = (summType == 0 ? XLStyle_SubHeader_Cell_Conto_Header_NonBold : XLStyle_SubHeader_Cell_Conto_Header);
                                }
                                else if (column.DataType == typeof(Int32))
                                {
                                    value = BibliotekaKlasa.AspExt.AspToInt32(row[column.ColumnName]);

                                    sheet[currentRow, currentCol].Style = (summType == 0 ? XLStyle_SubHeader_Cell_Conto_Header_NonBold : XLStyle_SubHeader_Cell_Conto_Header);
                                }
                                else if (column.DataType == typeof(Int64))
                                {
                                    value = BibliotekaKlasa.AspExt.AspToInt64(row[column.ColumnName]);

                                    sheet[currentRow, currentCol].Style = (summType == 0 ? XLStyle_SubHeader_Cell_Conto_Header_NonBold : XLStyle_SubHeader_Cell_Conto_Header);
                                }
                                else if (column.DataType == typeof(DateTime))
                                {
                                    // A year before 1900, such as DateTime.MinValue, exports as an
                                    // empty cell. Other dates become "dd.MM.yyyy" text.
                                    DateTime dateValue = BibliotekaKlasa.AspExt.AspToDateTime(row[column.ColumnName]);
                                    value = dateValue.Date.Year < 1900 ? "" : dateValue.Date.ToString("dd.MM.yyyy");

                                    sheet[currentRow, currentCol].Style = (summType == 0 ? XLStyle_SubHeader_Cell_Nonbold : XLStyle_SubHeader_Cell);
                                }
                                else if (column.DataType == typeof(Decimal))
                                {
                                    value = BibliotekaKlasa.AspExt.AspToDecimal(row[column.ColumnName]);
                                    sheet[currentRow, currentCol].Style = (summType == 0 ? XLStyle_Cell : XLStyle_Header);
                                }
                                else
                                    sheet[currentRow, currentCol].Style = (summType == 0 ? XLStyle_SubHeader_Cell_Nonbold : XLStyle_SubHeader_Cell);

                                sheet[currentRow, currentCol].Value = value;

                                currentCol++;
                            }
                            catch (Exception exc)
                            {
                                // One failing cell aborts the export before anything is saved.
                                PorukaDlg.PrikaziGresku(exc.Message);
                                return false;
                            }
                        }

                        currentRow++;
                        currentCol = 0;
                    }

                    // This leaves one empty row after the data. With 3 data rows at 8-10, row 11
                    // stays empty and dataEndRow is 12.
                    currentRow++;
                    currentCol = 0;

                    int dataEndRow = currentRow;
                    int columnsIndex = 0;
                    int columnsIndex1 = 0;

                    //add merge and header data
                    for (columnsIndex = 0; columnsIndex < 7; columnsIndex++)
                    {
                        // Rows 0-6 are merged across all columns (columnsIndex < 7). At least one
                        // column is needed, otherwise the range ends at -1.
                        XLCellRange mergeRange = new XLCellRange(columnsIndex, columnsIndex, 0, COLUMNS_DATA.Count - 1);
                        sheet.MergedCells.Add(mergeRange);
                    }
                    sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                    sheet[0, 0].Style = XLStyle_Font_Info;
                    sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                    sheet[1, 0].Style = XLStyle_Font_Info;
                    sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                    sheet[2, 0].Style = XLStyle_Font_Info;
                    // REDOVI_ZAGLAVLJA needs two entries here, the title in row 4 and a line in
                    // row 5. Rows 3 and 6 stay empty.
                    sheet[4, 0].Value = e.REDOVI_ZAGLAVLJA[0];
                    sheet[4, 0].Style = XLStyle_Font_Title;
                    sheet[5, 0].Value = e.REDOVI_ZAGLAVLJA[1];
                    sheet[5, 0].Style = XLStyle_Font_Data;

                    currentCol = 0;
                    // 440 twips is 22 points, for the header row only.
                    sheet.Rows[7].Height = 440;

                    XLStyle headerStyle;

                    foreach (EpH_ExcelColumnsData columnData in COLUMNS_DATA)
                    {
                        headerStyle = GetHeaderStyle(columnData.ColumnIndex, excelBook);

                        sheet[7, currentCol].Value = columnData.ColumnHeader;
                        sheet[7, currentCol].Style = headerStyle;

                        // Widths follow header position, not ColumnIndex, so the n-th entry sizes
                        // sheet column n.
                        sheet.Columns[currentCol].Width = columnData.ColumnWidth;

                        currentCol++;
                    }
                    #endregion

                    XLPrintSettings ps = sheet.PrintSettings;
                    ps.BlackAndWhite = true;
                    ps.Copies = 2;
                    ps.MarginTop = 1;
                    ps.MarginBottom = 1;
                    ps.MarginLeft = 0;
                    ps.MarginRight = 0;
                    ps.Landscape = false;
                    ps.CenterHorizontal = true;

                    // This is fixed to true, so only the xlsx filter is offered.
                    bool saveAsXLSX = true;

                    // The using block disposes the dialog on every exit, including the returns
                    // inside it.
                    using (SaveFileDialog fileSave = new System.Windows.Forms.SaveFileDialog())
                    {
                        fileSave.InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal);
                        // The conditional covers the whole concatenation. A blank FILE_NAME gives
                        // just "Report" with no time. Otherwise it is the trimmed name, " - " and
                        // the time with its colons replaced by "_".
                        fileSave.FileName = BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(e.FILE_NAME) ? "Report" : e.FILE_NAME.Trim() + " - " + BibliotekaKlasa.EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");

                        if (!saveAsXLSX)
                            fileSave.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        else
                            fileSave.Filter = "Excel 2010|*.xlsx";

                        fileSave.FilterIndex = 1;

                        if (fileSave.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            try
                            {
                                excelBook.Save(fileSave.FileName);
                            }
                            catch (Exception exc)
                            {
                                // Only this exact message text gets the info message, and any
                                // other save error shows the raw text. Both return false.
                                if (exc.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }
                                else
                                {
                                    PorukaDlg.PrikaziGresku(exc.Message);
                                    return false;
                                }
                            }

                            // After a successful save, the user is asked whether to open the file.
                            // Declining shows another message instead.
                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == System.Windows.Forms.DialogResult.Yes)
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(fileSave.FileName);
                            }
                            else
                            {
                                EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"), BazneKlase.BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.Info, EpMessageBoxIcon.Information);
                            }
                        }
                    }

                    // Also reached when the user cancels the save dialog.
                    resultSucceeded = true;
                }
                catch (Exception exc)
                {
                    PorukaDlg.PrikaziGresku(exc.Message);
                }
                finally
                {
                    // Raised on every exit, including the early returns above.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }

                return resultSucceeded;
            }

            /// <summary>
            /// Same flow as EpH_RptBilansUspehaBudzetski, with a fixed list of skipped columns and
            /// four lines under the title. The header is in row 10, and percent formatting applies
            /// to some decimal columns.
            /// </summary>
            public static bool EpH_EpRacunBodoviPreview()
            {
                bool resultSucceeded = false;

                try
                {
                    EpH_C1_StartExportEventArgs e = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<string>(), new List<EpH_ExcelColumnsData>(), null, null, null);
                    // Subscribers fill e. DT, DGV, COLUMNS_DATA, SHEET_NAME and REDOVI_ZAGLAVLJA
                    // are read from it afterwards.
                    OnEpH_C1_StartExport(new object(), e);

                    DataView tempColumnView = null;

                    if (e.DT == null)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }

                    if (!(e.DT.Rows.Count > 0))
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }

                    System.Drawing.Color previewHeaderBackColor = System.Drawing.ColorTranslator.FromHtml("#C5EFF7");
                    System.Drawing.Color previewHeaderForeColor = System.Drawing.Color.Black;

                    System.Drawing.Color previewSubHeaderBackColor = System.Drawing.ColorTranslator.FromHtml("#C8F7C5");
                    System.Drawing.Color previewSubHeaderForeColor = System.Drawing.Color.Black;

                    // ControlPaint.LightLight gives a much lighter shade of the base colour, used
                    // behind header and total styles.
                    System.Drawing.Color previewOtherHeaderBackColor = System.Windows.Forms.ControlPaint.LightLight(System.Drawing.ColorTranslator.FromHtml("#4ECDC4"));

                    C1XLBook excelBook = new C1.C1Excel.C1XLBook();
                    excelBook.Sheets.Clear();

                    C1.C1Excel.XLStyle XLStyle_Header = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "#,##0.00", previewHeaderBackColor);
                    C1.C1Excel.XLStyle XLStyle_Cell = new EpH_XLStyles.EpH_XLStyleNormal(excelBook, "#,##0.00");

                    C1.C1Excel.XLStyle XLStyle_SubHeader = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "#,##0.00", previewSubHeaderBackColor);
                    C1.C1Excel.XLStyle XLStyle_SubHeader_Cell = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "", previewHeaderBackColor);
                    C1.C1Excel.XLStyle XLStyle_SubHeader_Cell_Nonbold = new EpH_XLStyles.EpH_XLStyleNormal(excelBook, "");
                    C1.C1Excel.XLStyle XLStyle_SubHeader_Cell_SubHead = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "", previewSubHeaderBackColor);

                    C1.C1Excel.XLStyle XLStyle_SubHeader_Cell_Conto_Header = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "#", previewHeaderBackColor);
                    C1.C1Excel.XLStyle XLStyle_SubHeader_Cell_Conto_Header_NonBold = new EpH_XLStyles.EpH_XLStyleNormal(excelBook, "#");
                    C1.C1Excel.XLStyle XLStyle_SubHeader_Cell_Conto_SubHeader = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "#", previewSubHeaderBackColor);

                    C1.C1Excel.XLStyle XLStyle_Colors_Header = new EpH_XLStyles.EpH_XLStyleHeader(excelBook, previewOtherHeaderBackColor);

                    C1.C1Excel.XLStyle XLStyle_Font_Title = new EpH_XLStyles.EpH_XLStyleHeader(excelBook, 12);
                    C1.C1Excel.XLStyle XLStyle_Font_Data = new EpH_XLStyles.EpH_XLStyleHeader(excelBook, 8);
                    C1.C1Excel.XLStyle XLStyle_Font_Info = new EpH_XLStyles.EpH_XLStyleHeader(excelBook, 7.5f);
                    XLStyle_Font_Info.AlignHorz = XLAlignHorzEnum.Left;

                    C1.C1Excel.XLStyle XLStyle_Total = new EpH_XLStyles.EpH_XLStyleTotal(excelBook, previewOtherHeaderBackColor);
                    C1.C1Excel.XLStyle XLStyle_Total_Int = new EpH_XLStyles.EpH_XLStyleTotal(excelBook, previewOtherHeaderBackColor);
                    XLStyle_Total_Int.Format = "#";
                    XLStyle_Total_Int.AlignHorz = XLAlignHorzEnum.Right;
                    C1.C1Excel.XLStyle XLStyle_Total_NumberTwoDecimal = new EpH_XLStyles.EpH_XLStyleTotal(excelBook, previewOtherHeaderBackColor);
                    XLStyle_Total_NumberTwoDecimal.Format = "#,##0.00";
                    XLStyle_Total_NumberTwoDecimal.AlignHorz = XLAlignHorzEnum.Right;

                    C1.C1Excel.XLStyle XLStyle_BackColor_Total = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "", System.Drawing.Color.Empty);
                    XLStyle_BackColor_Total.AlignHorz = XLAlignHorzEnum.Left;
                    XLStyle_BackColor_Total.AlignVert = XLAlignVertEnum.Top;
                    XLStyle_BackColor_Total.BorderBottom = XLLineStyleEnum.Double;

                    C1.C1Excel.XLStyle XLStyle_Percentage = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "#,##0.00%", previewHeaderBackColor);
                    C1.C1Excel.XLStyle XLStyle_PercentageCell = new EpH_XLStyles.EpH_XLStyleNormal(excelBook, "#,##0.00%");
                    C1.C1Excel.XLStyle XLStyle_PercentageSubHeader = new EpH_XLStyles.EpH_XLStyleBold(excelBook, "#,##0.00%", previewSubHeaderBackColor);

                    List<EpH_ExcelColumnsData> COLUMNS_DATA = BibliotekaKlasa.EpExtendedMethodes.EpH_DeepClone<List<EpH_ExcelColumnsData>>(e.COLUMNS_DATA);
                    String columnName = "";
                    int currentRow = 7;
                    int currentCol = 0;
                    int lastColNum = 2;

                    #region ColumnsData
                    // The twelve names skipped here must stay identical to the list in the data
                    // loop. A name in only one list shifts every later header against its data.
                    if (COLUMNS_DATA.Count == 0)
                    {
                        if (e.DGV != null)
                        {
                            foreach (DataGridViewColumn column in e.DGV.Columns)
                            {
                                if (IsContinue(column, "Pk_Id"))
                                    continue;
                                else
                                    if (IsContinue(column, "ID"))
                                        continue;
                                    else
                                        if (IsContinue(column, "Fk_St_668"))
                                            continue;
                                        else
                                            if (IsContinue(column, "Fk_OrgJedinica"))
                                                continue;
                                            else
                                                if (IsContinue(column, "ID_Racuna"))
                                                    continue;
                                                else
                                                    if (IsContinue(column, "ID_Kartice"))
                                                        continue;
                                                    else
                                                        if (IsContinue(column, "Fk_Kasir"))
                                                            continue;
                                                        else
                                                            if (IsContinue(column, "Fk_FizickoLice"))
                                                                continue;
                                                            else
                                                                if (IsContinue(column, "grouping"))
                                                                    continue;
                                                                else
                                                                    if (IsContinue(column, "group"))
                                                                        continue;
                                                                    else
                                                                        if (IsContinue(column, "expand"))
                                                                            continue;
                                                                        else
                                                                            if (IsContinue(column, "Visible"))
                                                                                continue;

                                // Width comes from GetColumnWidth by DataPropertyName. ColumnIndex
                                // is the grid index and only picks the header style.
                                COLUMNS_DATA.Add(new EpH_ExcelColumnsData(column.HeaderText.ToString(), GetColumnWidth(column.DataPropertyName), null, column.Index));
                                currentCol++;
                            }
                        }
                    }
                    #endregion

                    #region Manage Excel

                    String sheetName = e.SHEET_NAME;
                    columnName = sheetName;
                    if (sheetName.Length > 30)
                        sheetName = sheetName.Substring(0, 30);

                    XLSheet sheet = excelBook.Sheets.Add(sheetName);

                    // Every sheet column keeps this width, because this method sets no per-column
                    // width.
                    sheet.DefaultColumnWidth = 2000;

                    // Rows 0-8 hold the company block, title and header lines, and row 9 stays
                    // empty. Row 10 holds the column headers, and data starts at row 11.
                    currentRow = 10;
                    currentCol = 0;

                    currentRow++;
                    int dataStartRow = currentRow;

                    sheet.OutlinesBelow = false;
                    sheet.OutlinesRight = true;

                    object value = null;
                    bool isGroupRow = false;

                    int summType = 0;

                    // The DefaultView keeps its RowFilter and Sort, so only the view's rows are
                    // written, in its order.
                    tempColumnView = e.DT.DefaultView;

                    foreach (DataRowView row in tempColumnView)
                    {
                        foreach (DataColumn column in tempColumnView.Table.Columns)
                        {
                            try
                            {

                                // These are the same twelve names as the header list, checked in
                                // the same order.
                                if (IsContinue(column, "Pk_Id"))
                                    continue;

                                if (IsContinue(column, "ID"))
                                    continue;

                                if (IsContinue(column, "Fk_St_668"))
                                    continue;

                                if (IsContinue(column, "Fk_OrgJedinica"))
                                    continue;

                                if (IsContinue(column, "ID_Racuna"))
                                    continue;

                                if (IsContinue(column, "ID_Kartice"))
                                    continue;

                                if (IsContinue(column, "Fk_Kasir"))
                                    continue;

                                if (IsContinue(column, "Fk_FizickoLice"))
                                    continue;

                                if (IsContinue(column, "grouping"))
                                    continue;

                                if (IsContinue(column, "group"))
                                    continue;

                                if (IsContinue(column, "expand"))
                                    continue;

                                if (IsContinue(column, "Visible"))
                                    continue;

                                // The text form stays as the value for types not converted below.
                                value = row[column.ColumnName].ToString();


                                // This loop has no DateTime branch. Dates fall to the last branch
                                // and are written as the row's ToString() text.
                                if (column.DataType == typeof(Int16))
                                {
                                    value = BibliotekaKlasa.AspExt.AspToInt16(row[column.ColumnName]);

                                    sheet[currentRow, currentCol].Style = (summType == 0 ? XLStyle_SubHeader_Cell_Conto_Header_NonBold : XLStyle_SubHeader_Cell_Conto_Header);
                                }
                                else if (column.DataType == typeof(Int32))
                                {
                                    value = BibliotekaKlasa.AspExt.AspToInt32(row[column.ColumnName]);

                                    sheet[currentRow, currentCol].Style = (summType == 0 ? XLStyle_SubHeader_Cell_Conto_Header_NonBold : XLStyle_SubHeader_Cell_Conto_Header);
                                }
                                else if (column.DataType == typeof(Int64))
                                {
                                    value = BibliotekaKlasa.AspExt.AspToInt64(row[column.ColumnName]);

                                    sheet[currentRow, currentCol].Style = (summType == 0 ? XLStyle_SubHeader_Cell_Conto_Header_NonBold : XLStyle_SubHeader_Cell_Conto_Header);
                                }
                                else if (column.DataType == typeof(Decimal))
                                {
                                    value = BibliotekaKlasa.AspExt.AspToDecimal(row[column.ColumnName]);

                                    // Any decimal column whose name contains "_1" anywhere, "_10"
                                    // included, gets the "%" format. That format shows the value
                                    // times 100, so 0.125 appears as 12.50%, and values must
                                    // arrive as fractions.
                                    if (column.ColumnName.ToLower().Contains("_1".ToLower()))
                                    {
                                        sheet[currentRow, currentCol].Style = (summType == 0 ? XLStyle_PercentageCell : XLStyle_Percentage);
                                    }
                                    else
                                    {
                                        sheet[currentRow, currentCol].Style = (summType == 0 ? XLStyle_Cell : XLStyle_Header);
                                    }
                                }
                                else
                                    sheet[currentRow, currentCol].Style = (summType == 0 ? XLStyle_SubHeader_Cell_Nonbold : XLStyle_SubHeader_Cell);

                                sheet[currentRow, currentCol].Value = value;

                                currentCol++;
                            }
                            catch (Exception exc)
                            {
                                PorukaDlg.PrikaziGresku(exc.Message);
                                // One failing cell aborts the export before anything is saved.
                                return false;
                            }
                        }

                        currentRow++;
                        currentCol = 0;
                    }

                    currentRow++;
                    currentCol = 0;

                    int dataEndRow = currentRow;
                    int columnsIndex = 0;
                    int columnsIndex1 = 0;

                    //add merge and header data
                    for (columnsIndex = 0; columnsIndex < 9; columnsIndex++)
                    {
                        // Rows 0-8 are merged across all columns (columnsIndex < 9). At least one
                        // column is needed.
                        XLCellRange mergeRange = new XLCellRange(columnsIndex, columnsIndex, 0, COLUMNS_DATA.Count - 1);
                        sheet.MergedCells.Add(mergeRange);
                    }
                    sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                    sheet[0, 0].Style = XLStyle_Font_Info;
                    sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                    sheet[1, 0].Style = XLStyle_Font_Info;
                    sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                    sheet[2, 0].Style = XLStyle_Font_Info;
                    // The title uses the uncut sheet name, while the file name below uses the cut
                    // one.
                    sheet[4, 0].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter(columnName);
                    sheet[4, 0].Style = XLStyle_Font_Title;
                    // REDOVI_ZAGLAVLJA needs four entries, for rows 5-8. Fewer throws into the
                    // outer catch.
                    sheet[5, 0].Value = e.REDOVI_ZAGLAVLJA[0].ToString();
                    sheet[5, 0].Style = XLStyle_Font_Data;

                    currentCol = 0;
                    sheet[6, 0].Value = e.REDOVI_ZAGLAVLJA[1].ToString();
                    sheet[6, 0].Style = XLStyle_Font_Info;
                    sheet[7, 0].Value = e.REDOVI_ZAGLAVLJA[2].ToString();
                    sheet[7, 0].Style = XLStyle_Font_Info;
                    sheet[8, 0].Value = e.REDOVI_ZAGLAVLJA[3].ToString();
                    sheet[8, 0].Style = XLStyle_Font_Info;

                    // 440 twips is 22 points, for the header row only.
                    sheet.Rows[10].Height = 440;

                    XLStyle headerStyle;

                    foreach (EpH_ExcelColumnsData columnData in COLUMNS_DATA)
                    {
                        headerStyle = GetHeaderStyle(columnData.ColumnIndex, excelBook);

                        sheet[10, currentCol].Value = columnData.ColumnHeader;
                        sheet[10, currentCol].Style = headerStyle;

                        currentCol++;
                    }
                    #endregion

                    XLPrintSettings ps = sheet.PrintSettings;
                    ps.BlackAndWhite = true;
                    ps.Copies = 2;
                    ps.MarginTop = 1;
                    ps.MarginBottom = 1;
                    ps.MarginLeft = 0;
                    ps.MarginRight = 0;
                    ps.Landscape = false;
                    ps.CenterHorizontal = true;

                    bool saveAsXLSX = true;

                    using (SaveFileDialog fileSave = new System.Windows.Forms.SaveFileDialog())
                    {
                        fileSave.InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal);
                        // The cut sheet name is followed by " - " and the time, with colons
                        // replaced by "_" because file names may not contain them.
                        fileSave.FileName = sheetName + " - " + BibliotekaKlasa.EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");

                        if (!saveAsXLSX)
                            fileSave.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        else
                            fileSave.Filter = "Excel 2010|*.xlsx";

                        fileSave.FilterIndex = 1;

                        if (fileSave.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            try
                            {
                                excelBook.Save(fileSave.FileName);
                            }
                            catch (Exception exc)
                            {
                                // Only this exact message text is shown as info, and other save
                                // errors show the raw text. Either way the result is false.
                                if (exc.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }
                                else
                                {
                                    PorukaDlg.PrikaziGresku(exc.Message);
                                    return false;
                                }
                            }

                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == System.Windows.Forms.DialogResult.Yes)
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(fileSave.FileName);
                            }
                            else
                            {
                                EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"), BazneKlase.BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.Info, EpMessageBoxIcon.Information);
                            }
                        }
                    }

                    // Also reached when the user cancels the save dialog.
                    resultSucceeded = true;
                }
                catch (Exception exc)
                {
                    PorukaDlg.PrikaziGresku(exc.Message);
                }
                finally
                {
                    // Raised on every exit, including the early returns above.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }

                return resultSucceeded;
            }

        }
    }
}
