/*
 * Builds a C1Excel workbook for a report, lets the user save it as an .xlsx file and then offers
 * to open it. It first raises a start-export event with a nearly empty argument object, and what
 * the handlers leave there picks the path. A DataGridView in e.DGV becomes one sheet copied from
 * its visible cells. Otherwise e.DS must hold at least six tables, and each table is written to
 * its own sheet under per-table rules that drop technical columns and name the rest. Each sheet
 * gets a merged block of company and title rows above a row of column headers and then the data.
 */
using BazneKlase;
using BazneKlase.EpUtil;
using BibliotekaKlasa;
using C1.C1Excel;
using Europos;
using Europos.Excel;
using HubieDialogs = Europos.Windows.Controls.HubieDialogs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;




namespace SolreNo.UI.Stampa
{
    public static partial class EpH_C1_Helper
    {

        public static partial class EpH_ExportToExcel
        {

            /// <summary>
            /// Returns true once the workbook has been built and the save dialog has closed,
            /// whether or not the user saved. It returns false on a failing cell, a missing or too
            /// small data set, a failed save or any other exception. Errors are shown to the user
            /// here rather than thrown. The stop-export event fires on each of these exits because
            /// it sits in the outer finally block.
            /// </summary>
            public static bool EpH_EpSugerisanaProdaja_Preview_PregledUSP()
            {
                // Stays false unless execution reaches the end of the try block. The outer catch
                // leaves it untouched, so an unexpected exception yields false after its message
                // has been shown.
                bool result = false;
                try
                {
                    // The arguments start with null and empty values. Everything below reads its
                    // grid, data set, column list, sheet name, header lines and file name from
                    // this object after the event returns, so those values come from the handlers
                    // of the start-export event.
                    EpH_C1_StartExportEventArgs e = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<string>(), new List<EpH_ExcelColumnsData>(), null, null, null);
                    // Raised inside the try, so the matching stop-export event in the finally
                    // block still fires when building the sheets fails.
                    OnEpH_C1_StartExport(new object(), e);

                    // Declared outside both branches but only assigned in the data-set branch,
                    // where it holds the default view of the table being written.
                    DataView tableGroup = null;

                    // Background colours are parsed from HTML hex strings. clrHeaderBack feeds the
                    // Bold styles, and clrTotalBack is a lightened shade produced by
                    // ControlPaint.LightLight.
                    Color clrHeaderBack = ColorTranslator.FromHtml("#C5EFF7");
                    Color clrHeaderFore = Color.Black;

                    Color clrDetailBack = ColorTranslator.FromHtml("#c8f7c5");
                    Color clrDetailFore = Color.Black;

                    Color clrTotalBack = ControlPaint.LightLight(ColorTranslator.FromHtml("#4ECDC4"));

                    // The workbook is built entirely in memory and only reaches disk through
                    // book.Save, after the user picks a file name.
                    C1XLBook book = new C1XLBook();

                    // Clearing first makes the sheets added below the only ones in the book, so
                    // book.Sheets[0], used later for the print settings, is the first report
                    // sheet.
                    book.Sheets.Clear();

                    // "#,##0.00" shows two decimals with thousands grouping, so 1234.5 appears as
                    // 1,234.50. The Normal variants are the ones applied while g is 0, and the
                    // Bold variants carry the header background.
                    EpH_XLStyles.EpH_XLStyleBold xlStyleBold = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00", clrHeaderBack);
                    EpH_XLStyles.EpH_XLStyleNormal xlStyleNormal = new EpH_XLStyles.EpH_XLStyleNormal(book, "#,##0.00");
                    EpH_XLStyles.EpH_XLStyleBold xlStyleBold2 = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00", clrDetailBack);
                    EpH_XLStyles.EpH_XLStyleBold xlStyleStrBold = new EpH_XLStyles.EpH_XLStyleBold(book, "", clrHeaderBack);
                    // Styles with an empty format string are used for text and for dates, because
                    // dates are written as already formatted strings rather than date values.
                    EpH_XLStyles.EpH_XLStyleNormal xlStyleStrNormal = new EpH_XLStyles.EpH_XLStyleNormal(book, "");
                    EpH_XLStyles.EpH_XLStyleBold xlStyleStrBold2 = new EpH_XLStyles.EpH_XLStyleBold(book, "", clrDetailBack);
                    // "#" shows whole numbers without grouping, and Excel shows nothing for zero
                    // under it. An integer cell holding 0 therefore looks empty even though its
                    // value is written.
                    EpH_XLStyles.EpH_XLStyleBold xlStyleIntBold = new EpH_XLStyles.EpH_XLStyleBold(book, "#", clrHeaderBack);
                    EpH_XLStyles.EpH_XLStyleNormal xlStyleIntNormal = new EpH_XLStyles.EpH_XLStyleNormal(book, "#");
                    EpH_XLStyles.EpH_XLStyleBold xlStyleIntBold2 = new EpH_XLStyles.EpH_XLStyleBold(book, "#", clrDetailBack);
                    // These header styles format the top block of each sheet. xlHeaderReportName
                    // is used for the title row and xlHeaderHeader for the first header line.
                    // xlHeaderGroup is used for the company rows and, in the data-set branch, for
                    // the remaining header lines.
                    EpH_XLStyles.EpH_XLStyleHeader xlHeaderCompany = new EpH_XLStyles.EpH_XLStyleHeader(book, clrTotalBack);
                    EpH_XLStyles.EpH_XLStyleHeader xlHeaderReportName = new EpH_XLStyles.EpH_XLStyleHeader(book, 12.0f);
                    EpH_XLStyles.EpH_XLStyleHeader xlHeaderHeader = new EpH_XLStyles.EpH_XLStyleHeader(book, 8.0f);
                    EpH_XLStyles.EpH_XLStyleHeader xlHeaderGroup = new EpH_XLStyles.EpH_XLStyleHeader(book, 7.5f);
                    // The company and header-line rows are merged across all report columns, and
                    // left alignment keeps their text at the left edge of that wide merged range.
                    xlHeaderGroup.AlignHorz = XLAlignHorzEnum.Left;
                    EpH_XLStyles.EpH_XLStyleTotal xlTotalStr = new EpH_XLStyles.EpH_XLStyleTotal(book, clrTotalBack);
                    EpH_XLStyles.EpH_XLStyleTotal xlTotalInt = new EpH_XLStyles.EpH_XLStyleTotal(book, clrTotalBack);
                    xlTotalInt.Format = "#";
                    xlTotalInt.AlignHorz = XLAlignHorzEnum.Right;
                    EpH_XLStyles.EpH_XLStyleTotal xlTotalDecimal = new EpH_XLStyles.EpH_XLStyleTotal(book, clrTotalBack);
                    xlTotalDecimal.Format = "#,##0.00";
                    xlTotalDecimal.AlignHorz = XLAlignHorzEnum.Right;
                    EpH_XLStyles.EpH_XLStyleBold xlStyleBoldGroup = new EpH_XLStyles.EpH_XLStyleBold(book, "", Color.Empty);
                    xlStyleBoldGroup.AlignHorz = XLAlignHorzEnum.Left;
                    xlStyleBoldGroup.AlignVert = XLAlignVertEnum.Top;
                    xlStyleBoldGroup.BorderBottom = XLLineStyleEnum.Double;
                    EpH_XLStyles.EpH_XLStyleBold xlStyleBoldGroup2 = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00%", clrHeaderBack);
                    EpH_XLStyles.EpH_XLStyleNormal xlStyleBoldGroup3 = new EpH_XLStyles.EpH_XLStyleNormal(book, "#,##0.00%");
                    EpH_XLStyles.EpH_XLStyleBold xlStyleBoldGroup4 = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00%", clrDetailBack);
                    // A centred text style used for the check-mark columns of the data-set branch,
                    // so the mark sits in the middle of the narrow day and flag columns.
                    EpH_XLStyles.EpH_XLStyleNormal xlStyle2Normal = new EpH_XLStyles.EpH_XLStyleNormal(book, "");
                    xlStyle2Normal.AlignHorz = XLAlignHorzEnum.Center;



                    // A grid in e.DGV takes precedence. The data set is only looked at when no
                    // grid was supplied.
                    if (e.DGV != null)
                    {

                        // The header list starts from e.COLUMNS_DATA through EpH_DeepClone. The
                        // grid columns are appended to this local list only when it comes back
                        // empty.
                        List<EpH_ExcelColumnsData> tempSourceColumsData = e.COLUMNS_DATA.EpH_DeepClone<List<EpH_ExcelColumnsData>>();

                        string shName = "";
                        int rowIndex = 0;
                        int colIndex = 2;

                        // With no column list supplied, headers come from the visible grid columns
                        // in column index order. The cell loop below writes values in the same
                        // index order, so header and value positions line up. A supplied list must
                        // follow the order of the visible columns for the same reason, because
                        // each header goes to the sheet column matching its position in the list.
                        if (tempSourceColumsData.Count == 0)
                        {
                            if (e.DGV != null)
                            {
                                foreach (DataGridViewColumn col in e.DGV.Columns)
                                {
                                    if (col.Visible == true)
                                    {
                                        // Each entry records the header text, a width looked up by
                                        // GetColumnWidth from the column's DataPropertyName, and
                                        // the grid column index. That index later picks the header
                                        // style through GetHeaderStyle.
                                        tempSourceColumsData.Add(new EpH_ExcelColumnsData(col.HeaderText.ToString(), GetColumnWidth(col.DataPropertyName), null, col.Index));
                                        colIndex++;
                                    }
                                }
                            }
                        }

                        string sh = e.SHEET_NAME;

                        // A null or blank sheet name falls back to "Izvestaj". shName keeps the
                        // untrimmed name for the title row.
                        sh = e.SHEET_NAME.EpH_IsNullOrWhiteSpace() ? "Izvestaj" : e.SHEET_NAME;
                        shName = sh;
                        // Excel caps sheet names at 31 characters, and this keeps the first 30. A
                        // 45-character name therefore shows its first 30 characters on the tab,
                        // while the title row still shows all 45.
                        if (sh.Length > 30)
                            sh = sh.Substring(0, 30);

                        XLSheet sheet = book.Sheets.Add(sh);

                        // Columns outside the header list keep this default width. Each listed
                        // column gets its own width in the header loop below.
                        sheet.DefaultColumnWidth = 2000;


                        // Rows 0 to 6 are reserved for the header block: company rows 0-2, title
                        // row 4, header line row 5 and column headers row 6. Data starts at row 7,
                        // reached as 7 - 1 = 6 plus the increment below.
                        rowIndex = 7 - 1;
                        colIndex = 0;

                        rowIndex++;

                        int FirstDataRowIndex = rowIndex;

                        // Sets where outline summaries go for this sheet: not below their detail
                        // rows, and to the right of their detail columns.
                        sheet.OutlinesBelow = false;
                        sheet.OutlinesRight = true;

                        object val = null;
                        bool alt = false;

                        // g picks the style weight for every value cell. 0 selects the Normal
                        // styles, and any other value selects the Bold ones with the header
                        // background.
                        int g = 0;
                        // Rows are written in the grid's Rows order, one sheet row each, starting
                        // at FirstDataRowIndex.
                        foreach (DataGridViewRow dgvRow in e.DGV.Rows)
                        {
                            foreach (DataGridViewCell dgvCell in dgvRow.Cells)
                            {

                                try
                                {
                                    // Hidden cells are skipped before colIndex advances, so
                                    // visible values pack into consecutive sheet columns with no
                                    // gaps, matching the header list built from visible columns.
                                    if (dgvCell.Visible == false)
                                        continue;
                                    // Starts from the cell's formatted text, which is what text
                                    // columns end up writing, and the typed branches below replace
                                    // it. Indexing dgvRow.Cells by OwningColumn.Name reaches the
                                    // same cell by column name.
                                    val = dgvRow.Cells[dgvCell.OwningColumn.Name].FormattedValue.ToString();

                                    // Branches on the cell's ValueType rather than on its
                                    // contents. Integer columns are converted back from their
                                    // formatted text, so Excel receives numbers that the "#"
                                    // styles then format.
                                    if (dgvCell.ValueType == typeof(System.Int16))
                                    {
                                        val = dgvRow.Cells[dgvCell.OwningColumn.Name].FormattedValue.AspToInt16();
                                        if (g == 0)
                                            sheet[rowIndex, colIndex].Style = xlStyleIntNormal;
                                        else
                                            sheet[rowIndex, colIndex].Style = xlStyleIntBold;
                                    }
                                    else if (dgvCell.ValueType == typeof(int))
                                    {
                                        val = dgvRow.Cells[dgvCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                        if (g == 0)
                                            sheet[rowIndex, colIndex].Style = xlStyleIntNormal;
                                        else
                                            sheet[rowIndex, colIndex].Style = xlStyleIntBold;
                                    }
                                    else if (dgvCell.ValueType == typeof(System.Int64))
                                    {
                                        val = dgvRow.Cells[dgvCell.OwningColumn.Name].FormattedValue.AspToInt64();
                                        if (g == 0)
                                            sheet[rowIndex, colIndex].Style = xlStyleIntNormal;
                                        else
                                            sheet[rowIndex, colIndex].Style = xlStyleIntBold;
                                    }
                                    else if (dgvCell.ValueType == typeof(DateTime))
                                    {
                                        // Dates are written as text, not as Excel date values. A
                                        // year before 1900, as with DateTime.MinValue in year 1,
                                        // leaves the cell blank. Any other date becomes day, month
                                        // and four-digit year joined with dots.
                                        DateTime d = dgvRow.Cells[dgvCell.OwningColumn.Name].FormattedValue.AspToDateTime();
                                        if (d.Date.Year < 1900)
                                            val = "";
                                        else
                                            val = d.Date.ToString("dd.MM.yyyy");
                                        if (g == 0)
                                            sheet[rowIndex, colIndex].Style = xlStyleStrNormal;
                                        else
                                            sheet[rowIndex, colIndex].Style = xlStyleStrBold;
                                    }
                                    else if (dgvCell.ValueType == typeof(decimal))
                                    {
                                        // Decimals go in as numbers under the "#,##0.00" style, so
                                        // 1234.5 displays as 1,234.50 while the cell keeps the
                                        // full value for formulas.
                                        val = dgvRow.Cells[dgvCell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                        if (g == 0)
                                            sheet[rowIndex, colIndex].Style = xlStyleNormal;
                                        else
                                            sheet[rowIndex, colIndex].Style = xlStyleBold;
                                    }
                                    else
                                    {
                                        // Any other value type keeps the formatted text read
                                        // above.
                                        if (g == 0)
                                            sheet[rowIndex, colIndex].Style = xlStyleStrNormal;
                                        else
                                            sheet[rowIndex, colIndex].Style = xlStyleStrBold;
                                    }

                                    // The style is set first and then the value. val is an object,
                                    // so numbers stay numeric and strings stay text in the sheet.
                                    sheet[rowIndex, colIndex].Value = val;

                                    colIndex++;
                                }
                                catch (Exception ex)
                                {
                                    // A failure on any cell stops the whole export. The message is
                                    // shown and nothing is saved, and the return still passes
                                    // through the outer finally, which raises the stop-export
                                    // event.
                                    HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }

                            // Move to the next sheet row and back to the first column.
                            rowIndex++;
                            colIndex = 0;
                        }

                        // Leaves one empty row after the last data row.
                        rowIndex++;
                        colIndex = 0;
                        int rowTotalIndex = rowIndex;

                        // Merges each of rows 0-5 across all report columns, so the company and
                        // title text can run across the full width. With five header entries, each
                        // of these rows spans columns 0-4.
                        for (int irow = 0; irow < 6; irow++)
                        {
                            XLCellRange mrng = new XLCellRange(irow, irow, 0, tempSourceColumsData.Count - 1);
                            sheet.MergedCells.Add(mrng);
                        }

                        // Company name, address and place come from BazneKlase.Setuj for rows 0-2,
                        // and row 3 is left empty as a spacer.
                        sheet[0, 0].Value = BazneKlase.Setuj.pNazivAktivnogPreduzeca;
                        sheet[0, 0].Style = xlHeaderGroup;

                        sheet[1, 0].Value = BazneKlase.Setuj.pAdresaAktivnogPreduzeca;
                        sheet[1, 0].Style = xlHeaderGroup;

                        sheet[2, 0].Value = BazneKlase.Setuj.pMestoAktivnogPreduzeca;
                        sheet[2, 0].Style = xlHeaderGroup;

                        // The title shows the full sheet name, not the 30-character tab name,
                        // passed through EpH_ToUpperFirstLetter.
                        sheet[4, 0].Value = shName.EpH_ToUpperFirstLetter();
                        sheet[4, 0].Style = xlHeaderReportName;

                        // Needs at least one entry in e.REDOVI_ZAGLAVLJA. An empty list throws
                        // here and ends in the outer catch, which shows the message and returns
                        // false.
                        sheet[5, 0].Value = e.REDOVI_ZAGLAVLJA[0].ToString();
                        sheet[5, 0].Style = xlHeaderHeader;

                        colIndex = 0;
                        // Row 6 holds the column headers and gets an explicit height of 440 to
                        // give wrapped or styled header text room.
                        sheet.Rows[6].Height = (int)(440 * 1);
                        // Writes one header per entry, in list order, starting at column 0. The
                        // entry's position in the list, not its ColumnIndex, decides which sheet
                        // column it labels.
                        foreach (EpH_ExcelColumnsData item in tempSourceColumsData)
                        {
                            EpH_ExcelColumnsData currentColumn = item;

                            int iRow = 6;
                            int iCol = colIndex;

                            // ColumnIndex is passed to GetHeaderStyle together with the book, and
                            // the style it returns is set on this header cell.
                            XLStyle columnHeaderStyle = GetHeaderStyle(currentColumn.ColumnIndex, book);

                            sheet[iRow, iCol].Value = currentColumn.ColumnHeader;
                            sheet[iRow, iCol].Style = columnHeaderStyle;
                            // Sets the column width from the entry, overriding the sheet's
                            // DefaultColumnWidth for this column.
                            sheet.Columns[iCol].Width = currentColumn.ColumnWidth;

                            colIndex++;
                        }
                    }
                    else
                    {
                        // Without a grid the data set is required. A missing one shows message
                        // 5719 and returns false, and the finally still raises the stop-export
                        // event.
                        if (e.DS == null)
                        {
                            HubieDialogs.PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                            return false;
                        }
                        // A data set with fewer than six tables gets the same message and false,
                        // and no sheet is written.
                        if (e.DS.Tables.Count < 6)
                        {
                            HubieDialogs.PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                            return false;
                        }

                        // Each table gets its own sheet, in table order. Tables beyond index 5 are
                        // written too, but they match none of the per-table rules, so all of their
                        // columns are kept.
                        for (int i_Table = 0; i_Table <= e.DS.Tables.Count - 1; i_Table++)
                        {

                            // Rows are read through the table's DefaultView, so any sort or filter
                            // set on that view decides which rows appear and in what order.
                            tableGroup = e.DS.Tables[i_Table].DefaultView;
                            List<EpH_ExcelColumnsData> tempSourceColumsData = null;
                            string shName = "";
                            // tmpShName and colWidth are reset per table, not per column. A column
                            // matched by no branch below is added with the header and width left
                            // by the previous column. If no earlier column set them, it gets an
                            // empty header and width 2000.
                            string tmpShName = "";


                            int rowIndex = 0;

                            int colIndex = 2;
                            object val = null;
                            string groupName = "";
                            int groupVisibleIndex = 0;
                            int colWidth = (int)(2000 * 1);

                            // The sheet name for each table comes from GetSheetNameSUPR by table
                            // index. Unlike the grid branch, there is no fallback for a blank
                            // name.
                            shName = GetSheetNameSUPR(i_Table);

                            string sh = shName;
                            // Same 30-character trim as in the grid branch, keeping the name
                            // within Excel's limit.
                            if (sh.Length > 30)
                                sh = sh.Substring(0, 30);

                            XLSheet sheet = book.Sheets.Add(sh);

                            // Each table starts from e.COLUMNS_DATA again through EpH_DeepClone.
                            // This table's columns are appended to the local list only when it
                            // comes back empty.
                            tempSourceColumsData = e.COLUMNS_DATA.EpH_DeepClone<List<EpH_ExcelColumnsData>>();

                            // With no column list supplied, the header list is built from this
                            // table's columns in ordinal order. The data loop below walks the
                            // columns in the same order, so each header lands above its values as
                            // long as both loops skip the same columns.
                            if (tempSourceColumsData.Count == 0)
                            {
                                if (tableGroup != null)
                                {
                                    foreach (DataColumn col in tableGroup.Table.Columns)
                                    {
                                        // Table 0 skips its identifier, technical and grouping
                                        // columns. Each kept column gets a header text from
                                        // GetTekstLekseme by number, or from GetDayName for the
                                        // day columns, and a width, for example 3000 for Naziv
                                        // against 450 for each day column.
                                        if (i_Table == 0)
                                        {
                                            // Both key columns are left out of the report, and the
                                            // table-0 data pass skips them as well.
                                            if (col.IsContinue("Pk_Id"))
                                                continue;
                                            if (col.IsContinue("Id"))
                                                continue;

                                            if (col.IsContinue("Broj"))
                                            {
                                                tmpShName = GetTekstLekseme(2189); //Br.nal.
                                                colWidth = (int)(1050 * 1);
                                            }
                                            else if (col.IsContinue("Naziv"))
                                            {
                                                tmpShName = GetTekstLekseme(26); //Naziv
                                                colWidth = (int)(3000 * 1);
                                            }
                                            else if (col.IsContinue("DatumEvidencije"))
                                            {
                                                tmpShName = GetTekstLekseme(2067); //Dat.evidencije
                                                colWidth = (int)(1200 * 1);
                                            }
                                            else if (col.IsContinue("DatumVaznostiOd"))
                                            {
                                                tmpShName = GetTekstLekseme(327);//Važi od
                                                colWidth = (int)(1200 * 1);
                                            }
                                            else if (col.IsContinue("DatumVaznostiDo"))
                                            {
                                                tmpShName = GetTekstLekseme(2301);//Važi do
                                                colWidth = (int)(1200 * 1);
                                            }
                                            else if (col.IsContinue("VremeOd"))
                                            {
                                                tmpShName = GetTekstLekseme(2788);//Od
                                                colWidth = (int)(750 * 1);
                                            }
                                            else if (col.IsContinue("VremeDo"))
                                            {
                                                tmpShName = GetTekstLekseme(2789);//Do
                                                colWidth = (int)(750 * 1);
                                            }

                                            else if (col.IsContinue("VaziDanima"))
                                            {
                                                // These columns are dropped from the sheet. Each
                                                // name skipped here is also skipped in the table-0
                                                // data pass, which keeps headers and values aligned.
                                                continue;
                                            }
                                            else if (col.IsContinue("DaliVaziZaSveOJ"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("DaliKontrolaZaliha"))
                                            {
                                                // This header is the literal "KZ" rather than a text
                                                // from GetTekstLekseme.
                                                tmpShName = "KZ"; //Kontrola zaliha
                                                colWidth = (int)(450 * 1);
                                            }
                                            else if (col.IsContinue("Poruka"))
                                            {
                                                continue;
                                            }

                                            else if (col.IsContinue("fk_st_680"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Naziv_fk_st_680"))
                                            {
                                                tmpShName = GetTekstLekseme(12737); //Tip grupe zaliha
                                                colWidth = (int)(1500 * 1);
                                            }
                                            else if (col.IsContinue("k_Ins"))
                                            {
                                                continue;
                                            }

                                            else if (col.IsContinue("korisnik_sifra"))
                                            {
                                                tmpShName = GetTekstLekseme(10873); //Unet od
                                                colWidth = (int)(1050 * 1);
                                            }
                                            else if (col.IsContinue("korisnik_naziv"))
                                            {
                                                tmpShName = GetTekstLekseme(1120); //Prezime i ime
                                                colWidth = (int)(2250 * 1);
                                            }
                                            else if (col.IsContinue("Po"))
                                            {
                                                // The day columns pass GetDayName the numbers 1 for
                                                // Po through 6 for Su, and 0 for Ne.
                                                tmpShName = GetDayName(1);
                                                colWidth = (int)(450 * 1);
                                            }
                                            else if (col.IsContinue("Ut"))
                                            {
                                                tmpShName = GetDayName(2);
                                                colWidth = (int)(450 * 1);
                                            }
                                            else if (col.IsContinue("Sr"))
                                            {
                                                tmpShName = GetDayName(3);
                                                colWidth = (int)(450 * 1);
                                            }
                                            else if (col.IsContinue("Ce"))
                                            {
                                                tmpShName = GetDayName(4);
                                                colWidth = (int)(450 * 1);
                                            }
                                            else if (col.IsContinue("Pe"))
                                            {
                                                tmpShName = GetDayName(5);
                                                colWidth = (int)(450 * 1);
                                            }
                                            else if (col.IsContinue("Su"))
                                            {
                                                tmpShName = GetDayName(6);
                                                colWidth = (int)(450 * 1);
                                            }
                                            else if (col.IsContinue("Ne"))
                                            {
                                                tmpShName = GetDayName(0);
                                                colWidth = (int)(450 * 1);
                                            }
                                            else if (col.IsContinue("Svi"))
                                            {
                                                tmpShName = GetTekstLekseme(2797); //Svi dani
                                                colWidth = (int)(450 * 1);
                                            }

                                            else if (col.IsContinue("grouping"))
                                            {
                                                // Grouping helper columns are skipped for this
                                                // table: the exact names grouping, group, expand and
                                                // Visible, and any column whose name starts with
                                                // group_.
                                                continue;
                                            }
                                            else if (col.IsContinue("group"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("expand"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Visible"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsStartsWith("group_"))
                                            {
                                                continue;
                                            }
                                        }
                                        else if (i_Table == 1)
                                        {
                                            // Table 1 names only Sifra_Prikaz and Naziv. Its other
                                            // columns, apart from the two keys, are kept with the
                                            // carried-over header and width, and no grouping
                                            // columns are skipped here or in its data pass.
                                            if (col.IsContinue("Pk_Id"))
                                                continue;
                                            if (col.IsContinue("ID"))
                                                continue;

                                            if (col.IsContinue("Sifra_Prikaz"))
                                            {
                                                tmpShName = GetTekstLekseme(25); //Šifra
                                                colWidth = (int)(1050 * 1);
                                            }
                                            else if (col.IsContinue("Naziv"))
                                            {
                                                tmpShName = GetTekstLekseme(2374); //Posebna privilegija
                                                colWidth = (int)(9000 * 1);
                                            }
                                        }
                                        else if (i_Table == 2)
                                        {
                                            // Table 2 hides the foreign-key id columns and keeps
                                            // their Naziv_ counterparts, Naziv_Fk_St_681 and
                                            // Naziv_Fk_St_22, with their own headers.
                                            // KolicinaUslov is labelled as its quantity column.
                                            if (col.IsContinue("Pk_Id"))
                                                continue;
                                            if (col.IsContinue("ID"))
                                                continue;

                                            if (col.IsContinue("Sifra_Prikaz"))
                                            {
                                                tmpShName = GetTekstLekseme(25); //Šifra
                                                colWidth = (int)(1200 * 1);
                                            }
                                            else if (col.IsContinue("Naziv"))
                                            {
                                                tmpShName = GetTekstLekseme(169);
                                                colWidth = (int)(3000 * 1);
                                            }

                                            else if (col.IsContinue("Fk_St_681"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Naziv_Fk_St_681"))
                                            {
                                                tmpShName = GetTekstLekseme(357); //Proizvođač
                                                colWidth = (int)(1200 * 1);
                                            }

                                            else if (col.IsContinue("Fk_St_22"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Naziv_Fk_St_22"))
                                            {
                                                tmpShName = GetTekstLekseme(801); //Kategorija artikala
                                                colWidth = (int)(1500 * 1);
                                            }

                                            else if (col.IsContinue("KolicinaUslov"))
                                            {
                                                tmpShName = GetTekstLekseme(183); //Količina
                                                colWidth = (int)(1500 * 1);
                                            }

                                            else if (col.IsContinue("Fk_SugerisanaProdaja"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Fk_AnalitikaUslov"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Fk_SugerisanaProdaja_Text"))
                                            {
                                                tmpShName = GetTekstLekseme(16481);//Ko ima pravo
                                                colWidth = (int)(1800 * 1);
                                            }

                                            else if (col.IsContinue("grouping"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("group"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("expand"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Visible"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsStartsWith("group_"))
                                            {
                                                continue;
                                            }

                                        }

                                        else if (i_Table == 3)
                                        {
                                            // Table 3 differs from table 2 in two ways: it also
                                            // drops Naziv_Fk_St_681, and it adds
                                            // Fk_AnalitikaUslov_Text with a header built from two
                                            // lexicon texts.
                                            if (col.IsContinue("Pk_Id"))
                                                continue;
                                            if (col.IsContinue("ID"))
                                                continue;

                                            if (col.IsContinue("Sifra_Prikaz"))
                                            {
                                                tmpShName = GetTekstLekseme(25); //Šifra
                                                colWidth = (int)(1200 * 1);
                                            }
                                            else if (col.IsContinue("Naziv"))
                                            {
                                                tmpShName = GetTekstLekseme(397); //Popust
                                                colWidth = (int)(3000 * 1);
                                            }

                                            else if (col.IsContinue("Fk_St_681"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Naziv_Fk_St_681"))
                                            {
                                                continue;
                                            }

                                            else if (col.IsContinue("Fk_St_22"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Naziv_Fk_St_22"))
                                            {
                                                tmpShName = GetTekstLekseme(801); //Kategorija artikala
                                                colWidth = (int)(1500 * 1);
                                            }

                                            else if (col.IsContinue("Fk_SugerisanaProdaja"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Fk_AnalitikaUslov"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Fk_SugerisanaProdaja_Text"))
                                            {
                                                tmpShName = GetTekstLekseme(16481);//Ko ima pravo
                                                colWidth = (int)(1800 * 1);
                                            }
                                            else if (col.IsContinue("Fk_AnalitikaUslov_Text"))
                                            {
                                                // The header joins two GetTekstLekseme texts with a
                                                // single space.
                                                tmpShName = GetTekstLekseme(104) + " " + GetTekstLekseme(617); //Analitika uslov
                                                colWidth = (int)(1800 * 1);
                                            }

                                            else if (col.IsContinue("grouping"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("group"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("expand"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Visible"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsStartsWith("group_"))
                                            {
                                                continue;
                                            }

                                        }

                                        else if (i_Table == 4)
                                        {
                                            // Table 4 drops Fk_St_682 and keeps Naziv_Fk_St_682
                                            // with its own header. KolicinaPonuda is labelled as
                                            // its quantity column.
                                            if (col.IsContinue("Pk_Id"))
                                                continue;
                                            if (col.IsContinue("ID"))
                                                continue;

                                            if (col.IsContinue("Sifra_Prikaz"))
                                            {
                                                tmpShName = GetTekstLekseme(25); //Šifra
                                                colWidth = (int)(1200 * 1);
                                            }
                                            else if (col.IsContinue("Naziv"))
                                            {
                                                tmpShName = GetTekstLekseme(169);
                                                colWidth = (int)(3000 * 1);
                                            }

                                            else if (col.IsContinue("Fk_St_681"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Naziv_Fk_St_681"))
                                            {
                                                tmpShName = GetTekstLekseme(357); //Proizvođač
                                                colWidth = (int)(1200 * 1);
                                            }

                                            else if (col.IsContinue("Fk_St_22"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Naziv_Fk_St_22"))
                                            {
                                                tmpShName = GetTekstLekseme(801); //Kategorija artikala
                                                colWidth = (int)(1500 * 1);
                                            }

                                            else if (col.IsContinue("KolicinaPonuda"))
                                            {
                                                tmpShName = GetTekstLekseme(183); //Količina
                                                colWidth = (int)(1500 * 1);
                                            }

                                            else if (col.IsContinue("Fk_SugerisanaProdaja"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Fk_AnalitikaPonuda"))
                                            {
                                                continue;
                                            }

                                            else if (col.IsContinue("Fk_St_682"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Naziv_Fk_St_682"))
                                            {
                                                tmpShName = GetTekstLekseme(6569); //Okvir
                                                colWidth = (int)(1500 * 1);
                                            }

                                            else if (col.IsContinue("Fk_SugerisanaProdaja_Text"))
                                            {
                                                tmpShName = GetTekstLekseme(16481);//Ko ima pravo
                                                colWidth = (int)(1800 * 1);
                                            }

                                            else if (col.IsContinue("grouping"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("group"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("expand"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Visible"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsStartsWith("group_"))
                                            {
                                                continue;
                                            }

                                        }

                                        else if (i_Table == 5)
                                        {
                                            // Table 5 follows table 3 but uses the offer analytics
                                            // columns. Its key is spelled FK_AnalitikaPonuda both
                                            // here and in its data pass, so the two passes skip
                                            // the same column.
                                            if (col.IsContinue("Pk_Id"))
                                                continue;
                                            if (col.IsContinue("ID"))
                                                continue;

                                            if (col.IsContinue("Sifra_Prikaz"))
                                            {
                                                tmpShName = GetTekstLekseme(25); //Šifra
                                                colWidth = (int)(1200 * 1);
                                            }
                                            else if (col.IsContinue("Naziv"))
                                            {
                                                tmpShName = GetTekstLekseme(397); //Popust
                                                colWidth = (int)(3000 * 1);
                                            }

                                            else if (col.IsContinue("Fk_St_681"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Naziv_Fk_St_681"))
                                            {
                                                continue;
                                            }

                                            else if (col.IsContinue("Fk_St_22"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Naziv_Fk_St_22"))
                                            {
                                                tmpShName = GetTekstLekseme(801); //Kategorija artikala
                                                colWidth = (int)(1500 * 1);
                                            }

                                            else if (col.IsContinue("Fk_SugerisanaProdaja"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("FK_AnalitikaPonuda"))
                                            {
                                                continue;
                                            }

                                            else if (col.IsContinue("Fk_SugerisanaProdaja_Text"))
                                            {
                                                tmpShName = GetTekstLekseme(16481);//Ko ima pravo
                                                colWidth = (int)(1800 * 1);
                                            }
                                            else if (col.IsContinue("Fk_AnalitikaPonuda_Text"))
                                            {
                                                tmpShName = GetTekstLekseme(104) + " " + GetTekstLekseme(1271); //Analitika ponuda
                                                colWidth = (int)(1800 * 1);
                                            }

                                            else if (col.IsContinue("grouping"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("group"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("expand"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsContinue("Visible"))
                                            {
                                                continue;
                                            }
                                            else if (col.IsStartsWith("group_"))
                                            {
                                                continue;
                                            }

                                        }


                                        // Every column that reaches this line, whichever branch it
                                        // passed, becomes a header entry. Its ordinal is stored as
                                        // ColumnIndex for GetHeaderStyle.
                                        tempSourceColumsData.Add(new EpH_ExcelColumnsData(tmpShName, colWidth, null, col.Ordinal));
                                    }
                                }
                            }

                            // Rows 0-10 hold the header block here: company rows 0-2, title row 4,
                            // header lines rows 5-8 and column headers row 10. Data therefore
                            // starts at row 11.
                            rowIndex = 11;
                            colIndex = 0;
                            sheet.OutlinesBelow = false;
                            sheet.OutlinesRight = true;

                            int FirstDataRowIndex = rowIndex;

                            val = null;
                            groupName = "";
                            bool alt = false;

                            groupVisibleIndex = -1;
                            int g = 0;

                            // Each row of the view becomes one sheet row, and its values are
                            // written column by column from colIndex 0.
                            foreach (DataRowView row in tableGroup)
                            {
                                foreach (DataColumn col in tableGroup.Table.Columns)
                                {

                                    try
                                    {
                                        // The skip lists for each table repeat those of the header
                                        // pass above. A column dropped in one pass but not the
                                        // other would shift every following value under the wrong
                                        // header.
                                        if (i_Table == 0)
                                        {
                                            if (col.IsContinue("Id"))
                                                continue;
                                            if (col.IsContinue("Pk_Id"))
                                                continue;

                                            if (col.IsContinue("DaliVaziZaSveOJ"))
                                                continue;
                                            if (col.IsContinue("Poruka"))
                                                continue;

                                            if (col.IsContinue("fk_st_680"))
                                                continue;

                                            if (col.IsContinue("VaziDanima"))
                                                continue;

                                            if (col.IsContinue("k_Ins"))
                                                continue;


                                            if (col.IsContinue("grouping"))
                                                continue;
                                            if (col.IsContinue("group"))
                                                continue;
                                            if (col.IsContinue("expand"))
                                                continue;
                                            if (col.IsContinue("Visible"))
                                                continue;
                                            if (col.IsStartsWith("group_"))
                                                continue;

                                        }
                                        else if (i_Table == 1)
                                        {
                                            // Table 1 skips only its two key columns, matching its
                                            // header pass.
                                            if (col.IsContinue("Pk_Id"))
                                                continue;
                                            if (col.IsContinue("ID"))
                                                continue;
                                        }

                                        else if (i_Table == 2)
                                        {
                                            if (col.IsContinue("Pk_Id"))
                                                continue;
                                            if (col.IsContinue("ID"))
                                                continue;

                                            if (col.IsContinue("Fk_St_681"))
                                                continue;

                                            if (col.IsContinue("Fk_St_22"))
                                                continue;

                                            if (col.IsContinue("Fk_SugerisanaProdaja"))
                                                continue;
                                            if (col.IsContinue("Fk_AnalitikaUslov"))
                                                continue;


                                            if (col.IsContinue("grouping"))
                                                continue;
                                            if (col.IsContinue("group"))
                                                continue;
                                            if (col.IsContinue("expand"))
                                                continue;
                                            if (col.IsContinue("Visible"))
                                                continue;
                                            if (col.IsStartsWith("group_"))
                                                continue;
                                        }
                                        else if (i_Table == 3)
                                        {
                                            if (col.IsContinue("Pk_Id"))
                                                continue;
                                            if (col.IsContinue("ID"))
                                                continue;

                                            if (col.IsContinue("Fk_St_681"))
                                                continue;
                                            if (col.IsContinue("Naziv_Fk_St_681"))
                                                continue;

                                            if (col.IsContinue("Fk_St_22"))
                                                continue;

                                            if (col.IsContinue("Fk_SugerisanaProdaja"))
                                                continue;
                                            if (col.IsContinue("Fk_AnalitikaUslov"))
                                                continue;

                                            if (col.IsContinue("grouping"))
                                                continue;
                                            if (col.IsContinue("group"))
                                                continue;
                                            if (col.IsContinue("expand"))
                                                continue;
                                            if (col.IsContinue("Visible"))
                                                continue;
                                            if (col.IsStartsWith("group_"))
                                                continue;
                                        }

                                        else if (i_Table == 4)
                                        {
                                            if (col.IsContinue("Pk_Id"))
                                                continue;
                                            if (col.IsContinue("ID"))
                                                continue;

                                            if (col.IsContinue("Fk_St_681"))
                                                continue;

                                            if (col.IsContinue("Fk_St_22"))
                                                continue;

                                            if (col.IsContinue("Fk_SugerisanaProdaja"))
                                                continue;
                                            if (col.IsContinue("Fk_AnalitikaPonuda"))
                                                continue;

                                            if (col.IsContinue("Fk_St_682"))
                                                continue;

                                            if (col.IsContinue("grouping"))
                                                continue;
                                            if (col.IsContinue("group"))
                                                continue;
                                            if (col.IsContinue("expand"))
                                                continue;
                                            if (col.IsContinue("Visible"))
                                                continue;
                                            if (col.IsStartsWith("group_"))
                                                continue;
                                        }

                                        else if (i_Table == 5)
                                        {
                                            if (col.IsContinue("Pk_Id"))
                                                continue;
                                            if (col.IsContinue("ID"))
                                                continue;

                                            if (col.IsContinue("Fk_St_681"))
                                                continue;
                                            if (col.IsContinue("Naziv_Fk_St_681"))
                                                continue;

                                            if (col.IsContinue("Fk_St_22"))
                                                continue;

                                            if (col.IsContinue("Fk_SugerisanaProdaja"))
                                                continue;
                                            if (col.IsContinue("FK_AnalitikaPonuda"))
                                                continue;

                                            if (col.IsContinue("grouping"))
                                                continue;
                                            if (col.IsContinue("group"))
                                                continue;
                                            if (col.IsContinue("expand"))
                                                continue;
                                            if (col.IsContinue("Visible"))
                                                continue;
                                            if (col.IsStartsWith("group_"))
                                                continue;
                                        }


                                        // The default value is the column's text. The branches
                                        // below replace it for flag and typed columns.
                                        val = row[col.ColumnName].ToString();

                                        // Flag and day columns are matched by name before any type
                                        // check, so their DataType does not matter. They become
                                        // CHECK_MARK when AspToBoolean reads the text as true, and
                                        // an empty string otherwise, centred with xlStyle2Normal.
                                        if (col.IsContinue("DaliKontrolaZaliha"))
                                        {
                                            val = val.AspToBoolean() ? CHECK_MARK : "";
                                            sheet[rowIndex, colIndex].Style = xlStyle2Normal;
                                        }
                                        else if (col.IsContinue("Po"))
                                        {
                                            val = val.AspToBoolean() ? CHECK_MARK : "";
                                            sheet[rowIndex, colIndex].Style = xlStyle2Normal;
                                        }
                                        else if (col.IsContinue("Ut"))
                                        {
                                            val = val.AspToBoolean() ? CHECK_MARK : "";
                                            sheet[rowIndex, colIndex].Style = xlStyle2Normal;
                                        }
                                        else if (col.IsContinue("Sr"))
                                        {
                                            val = val.AspToBoolean() ? CHECK_MARK : "";
                                            sheet[rowIndex, colIndex].Style = xlStyle2Normal;
                                        }
                                        else if (col.IsContinue("Ce"))
                                        {
                                            val = val.AspToBoolean() ? CHECK_MARK : "";
                                            sheet[rowIndex, colIndex].Style = xlStyle2Normal;
                                        }
                                        else if (col.IsContinue("Pe"))
                                        {
                                            val = val.AspToBoolean() ? CHECK_MARK : "";
                                            sheet[rowIndex, colIndex].Style = xlStyle2Normal;
                                        }
                                        else if (col.IsContinue("Su"))
                                        {
                                            val = val.AspToBoolean() ? CHECK_MARK : "";
                                            sheet[rowIndex, colIndex].Style = xlStyle2Normal;
                                        }
                                        else if (col.IsContinue("Ne"))
                                        {
                                            val = val.AspToBoolean() ? CHECK_MARK : "";
                                            sheet[rowIndex, colIndex].Style = xlStyle2Normal;
                                        }
                                        else if (col.IsContinue("Svi"))
                                        {
                                            val = val.AspToBoolean() ? CHECK_MARK : "";
                                            sheet[rowIndex, colIndex].Style = xlStyle2Normal;
                                        }
                                        else if (col.DataType == typeof(System.Int16))
                                        {
                                            // Integer values are read from the row itself rather
                                            // than from the text above, and written as numbers
                                            // under the "#" style.
                                            val = row[col.ColumnName].AspToInt16();
                                            if (g == 0)
                                                sheet[rowIndex, colIndex].Style = xlStyleIntNormal;
                                            else
                                                sheet[rowIndex, colIndex].Style = xlStyleIntBold;
                                        }
                                        else if (col.DataType == typeof(int))
                                        {
                                            val = row[col.ColumnName].AspToInt32();
                                            // VremeOd and VremeDo are turned into text with the
                                            // custom format "00:00", which pads to four digits and
                                            // puts a colon between the second and third. So 830
                                            // becomes "08:30" and 5 becomes "00:05". The name
                                            // check here is exact and case-sensitive.
                                            if (col.ColumnName == "VremeOd" || col.ColumnName == "VremeDo")
                                                val = val.AspToInt32().ToString("00:00");

                                            if (g == 0)
                                                sheet[rowIndex, colIndex].Style = xlStyleIntNormal;
                                            else
                                                sheet[rowIndex, colIndex].Style = xlStyleIntBold;
                                        }
                                        else if (col.DataType == typeof(System.Int64))
                                        {
                                            val = row[col.ColumnName].AspToInt64();
                                            if (g == 0)
                                                sheet[rowIndex, colIndex].Style = xlStyleIntNormal;
                                            else
                                                sheet[rowIndex, colIndex].Style = xlStyleIntBold;
                                        }
                                        else if (col.DataType == typeof(DateTime))
                                        {
                                            // Same rule as the grid branch: a year before 1900
                                            // gives a blank cell, and any other date becomes
                                            // dot-separated day, month and year text.
                                            DateTime d = row[col.ColumnName].AspToDateTime();

                                            if (d.Date.Year < 1900)
                                                val = "";
                                            else
                                                val = d.Date.ToString("dd.MM.yyyy");

                                            if (g == 0)
                                                sheet[rowIndex, colIndex].Style = xlStyleStrNormal;
                                            else
                                                sheet[rowIndex, colIndex].Style = xlStyleStrBold;
                                        }
                                        else if (col.DataType == typeof(decimal))
                                        {
                                            // Decimals are written as numbers under the
                                            // two-decimal grouped format.
                                            val = row[col.ColumnName].AspToDecimal();
                                            if (g == 0)
                                                sheet[rowIndex, colIndex].Style = xlStyleNormal;
                                            else
                                                sheet[rowIndex, colIndex].Style = xlStyleBold;
                                        }
                                        else if (col.DataType == typeof(bool))
                                        {
                                            // Boolean columns not caught by the name checks are
                                            // written as bool values under the integer styles.
                                            val = row[col.ColumnName].AspToBoolean();
                                            sheet[rowIndex, colIndex].Style = g == 0 ? xlStyleIntNormal : xlStyleIntBold;
                                        }
                                        else
                                        {
                                            // Other types keep the text read above.
                                            if (g == 0)
                                                sheet[rowIndex, colIndex].Style = xlStyleStrNormal;
                                            else
                                                sheet[rowIndex, colIndex].Style = xlStyleStrBold;
                                        }


                                        sheet[rowIndex, colIndex].Value = val;

                                        colIndex++;


                                    }
                                    catch (Exception ex)
                                    {
                                        // As in the grid branch, a single failing cell stops the
                                        // whole export, and false is returned after the message.
                                        HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                        return false;
                                    }
                                }

                                // Move to the next sheet row and back to the first column.
                                rowIndex++;
                                colIndex = 0;
                            }

                            // Leaves one empty row after the last data row.
                            rowIndex++;
                            colIndex = 0;
                            int rowTotalIndex = rowIndex;

                            // Merges rows 0-9 across all report columns. That is four more rows
                            // than the grid branch, to fit the extra header lines.
                            for (int irow = 0; irow < 10; irow++)
                            {
                                XLCellRange mrng = new XLCellRange(irow, irow, 0, tempSourceColumsData.Count - 1);
                                sheet.MergedCells.Add(mrng);
                            }
                            // Company name, address and place fill rows 0-2 as in the grid branch,
                            // and row 3 stays empty.
                            sheet[0, 0].Value = BazneKlase.Setuj.pNazivAktivnogPreduzeca;
                            sheet[0, 0].Style = xlHeaderGroup;

                            sheet[1, 0].Value = BazneKlase.Setuj.pAdresaAktivnogPreduzeca;
                            sheet[1, 0].Style = xlHeaderGroup;

                            sheet[2, 0].Value = BazneKlase.Setuj.pMestoAktivnogPreduzeca;
                            sheet[2, 0].Style = xlHeaderGroup;

                            // The title comes from e.DODATNI_PODACI by table index, so that list
                            // needs an entry for every table in the data set. A shorter list
                            // throws and ends in the outer catch.
                            sheet[4, 0].Value = e.DODATNI_PODACI[i_Table].ToString();
                            sheet[4, 0].Style = xlHeaderReportName;

                            // Rows 5-8 take the first four entries of e.REDOVI_ZAGLAVLJA, so it
                            // needs at least four. Row 9 stays empty as a spacer above the column
                            // headers.
                            sheet[5, 0].Value = e.REDOVI_ZAGLAVLJA[0].ToString();
                            sheet[5, 0].Style = xlHeaderHeader;

                            sheet[6, 0].Value = e.REDOVI_ZAGLAVLJA[1].ToString();
                            sheet[6, 0].Style = xlHeaderGroup;

                            sheet[7, 0].Value = e.REDOVI_ZAGLAVLJA[2].ToString();
                            sheet[7, 0].Style = xlHeaderGroup;

                            sheet[8, 0].Value = e.REDOVI_ZAGLAVLJA[3].ToString();
                            sheet[8, 0].Style = xlHeaderGroup;

                            colIndex = 0;
                            // Row 10 holds the column headers and gets the same 440 height as the
                            // grid branch's header row.
                            sheet.Rows[10].Height = (int)(440 * 1);
                            foreach (EpH_ExcelColumnsData item in tempSourceColumsData)
                            {
                                EpH_ExcelColumnsData currentColumn = item;

                                int iRow = 10;
                                int iCol = colIndex;

                                // Header placement works as in the grid branch: the list position
                                // picks the sheet column, and ColumnIndex picks the style.
                                XLStyle columnHeaderStyle = GetHeaderStyle(currentColumn.ColumnIndex, book);

                                sheet[iRow, iCol].Value = currentColumn.ColumnHeader;
                                sheet[iRow, iCol].Style = columnHeaderStyle;
                                // The entry's width overrides the sheet default for this column.
                                sheet.Columns[iCol].Width = currentColumn.ColumnWidth;

                                colIndex++;
                            }
                        }
                    }
                    // Print settings are applied to the first sheet only. The other sheets written
                    // by the data-set branch keep their own settings.
                    XLSheet currentSheet = book.Sheets[0];
                    XLPrintSettings p = currentSheet.PrintSettings;
                    // Printing is black and white, two copies, portrait and centred horizontally,
                    // with top and bottom margins of 1 and no side margins.
                    p.BlackAndWhite = true;
                    p.Copies = 2;
                    p.MarginTop = 1;
                    p.MarginBottom = 1;
                    p.MarginLeft = 0;
                    p.MarginRight = 0;
                    p.Landscape = false;

                    p.CenterHorizontal = true;

                    // Fixed to true, so the dialog offers only the .xlsx filter below.
                    bool OpenExel2007 = true;

                    // The dialog is disposed when the using block ends.
                    using (SaveFileDialog sf = new SaveFileDialog())
                    {
                        try
                        {
                            // The dialog opens in the user's Personal folder.
                            sf.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                            // The file name is e.FILE_NAME, then " - ", then the current time as
                            // dd.MM.yyyy HH:mm:ss. Only the timestamp goes through
                            // EpH_RemoveInvalidFilePathCharacters with "_", because its colons are
                            // not allowed in Windows file names. The timestamp gives repeated
                            // exports distinct default names down to the second.
                            sf.FileName = e.FILE_NAME + " - " + System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_");
                            if (!OpenExel2007)
                            {
                                sf.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                            }
                            else
                            {
                                sf.Filter = "Excel 2010|*.xlsx";
                            }
                            // FilterIndex is 1-based, so this selects the first entry of the
                            // filter string.
                            sf.FilterIndex = 1;


                            // Cancelling skips saving and all further messages, yet the method
                            // still returns true.
                            if (sf.ShowDialog() == DialogResult.OK)
                            {
                                try
                                {
                                    // book.Save writes the file to the path the user chose.
                                    book.Save(sf.FileName);
                                }
                                catch (Exception ex)
                                {
                                    // This failure is recognised by its exact message text and
                                    // shows message 6829 as information. Any other save error
                                    // shows its raw message. Both paths return false.
                                    if (ex.Message == "Failed to create storage file.")
                                    {
                                        HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                        return false;
                                    }
                                    HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }

                                // After a successful save the user is asked, with message 6915,
                                // whether to open the file. Yes opens it through
                                // EpH_OtvoriDokument, and No shows an information box instead.
                                if (HubieDialogs.PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                {
                                    BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(sf.FileName);
                                }
                                else

                                    EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true,
                                               EpMessageBoxType.OK, EpMessageBoxIcon.Information);

                            }
                        }

                        finally
                        {
                            if (sf != null) ((System.IDisposable)sf).Dispose();
                        }


                    }

                    // Reached after the dialog closes, whether or not the user saved.
                    result = true;

                }
                catch (Exception ex)
                {
                    // Any exception not handled closer shows its message here, and result stays
                    // false.
                    HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Runs on every exit from the try, including the early returns, so listeners
                    // of the start-export event get the matching stop-export event.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }

                // True only when the end of the try block was reached, false on every error path.
                return result;
            }


        }

    }
}
