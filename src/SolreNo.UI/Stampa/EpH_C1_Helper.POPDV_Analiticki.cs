/*
 * Builds and saves an Excel workbook for the analytic POPDV report from a DataSet handed over by
 * the start-export event. The only method raises OnEpH_C1_StartExport so a receiver can fill the
 * event args (dataset, sheet name, file name, header rows). It then walks the dataset's tables in
 * order, writing a header block chosen by table name followed by one sheet row per data row. A
 * single running row counter, poRowNumber, is shared by all sections, and several cases step it
 * back so that sections join without a blank row. After the sections it writes the company and
 * report header rows at the top, an optional note below, column widths and print settings, then
 * asks for a file name and saves, raising the stop-export event from a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using C1.C1Excel;
using BibliotekaKlasa;
using BazneKlase;
using Albeno.Windows.Controls.GalromexDialogs;
using System.Windows.Forms;
using BazneKlase.EpUtil;

namespace SolreNo.UI.Stampa
{
    /// <summary>
    ///   This class represents all set of helper methods for set C1 object
    /// usage.
    /// </summary>
    /// <remarks>
    /// All public methods of C1 set object can be called at form that implemets
    /// C1 element throu this class. This is done cause help set methods behind to 
    /// handle double C1Events (StartExport StopExport) also called.
    /// </remarks>
    public static partial class EpH_C1_Helper
    {
        /// <summary>
        ///   This class represents all set of helper methods for set C1 object
        /// export to excel usage.
        /// </summary>
        /// <remarks>
        /// All public methods of C1 set export object can be called at form that implemets
        /// C1 element throu this class. This is done cause help set methods behind to 
        /// handle double C1Events (StartExport StopExport) also called.
        /// </remarks>
        public static partial class EpH_ExportToExcel
        {
            /// <summary>
            /// Exports POPDV report to Excel file.
            /// </summary>
            /// <returns>bool.</returns>
            public static bool EpH_POPDV_Analiticki()
            {
                // flag starts true and is set true again after the save step; only the explicit
                // return false statements yield false, while an exception reaching the outer catch
                // shows its message and the method still returns true.
                bool flag = true;
                // Sheet rows 0 to 11 form the report header block; the loop after the sections
                // merges each of these twelve rows across columns 0 to 5, and the body starts
                // below them.
                const int dataStartRow = 12;
                try
                {
                    // The args start out empty; DS, SHEET_NAME, FILE_NAME and REDOVI_ZAGLAVLJA are
                    // read below only after the start-export call, so the receiver of that event
                    // must set them there.
                    var evh = new EpH_C1_StartExportEventArgs(null, null, string.Empty, string.Empty, new List<string>(), new List<EpH_ExcelColumnsData>(), null, null, null);

                    // Event properties set in event receiver
                    OnEpH_C1_StartExport(new object(), evh);

                    // dw is assigned each table's default view inside the section loop before any
                    // read, so its initial null is never used.
                    DataView dw = null;
                    // A null dataset and a dataset without tables both show message 5719 and
                    // return false; these returns sit inside the try, so the finally block still
                    // raises the stop-export event.
                    if (evh.DS == null)
                    {
                        PorukaDlg.PrikaziGresku(EpH_C1_Helper.GetTekstPoruke(5719));
                        return false;
                    }

                    // Checked after the null test so that DS.Tables is only touched once DS is
                    // known to be non-null.
                    if (evh.DS.Tables.Count <= 0)
                    {
                        PorukaDlg.PrikaziGresku(EpH_C1_Helper.GetTekstPoruke(5719));
                        return false;
                    }

                    // poGray and poCoconut are both Color.Empty here and are passed as the colour
                    // argument of the bold styles below.
                    var poGray = Color.Empty;
                    var poSilver = Color.Black;
                    var poCoconut = Color.Empty;
                    var poMistyFog = ColorTranslator.FromHtml("#C8F7C5");
                    var poSoftBlack = Color.Black;

                    var poTransparent = Color.Empty;

                    // A fresh workbook is built on each call; once its default sheet is cleared,
                    // the sheet added from SHEET_NAME is its only sheet.
                    C1XLBook workbook = new C1XLBook();

                    // Remove the default sheet so you can make your own...
                    workbook.Sheets.Clear();

                    // Excel 2007 compatibility mode matches the .xlsx-only filter that the save
                    // dialog offers later on.
                    workbook.CompatibilityMode = CompatibilityMode.Excel2007;

                    // region Style Definitions
                    XLStyle reportNummericRowBold = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#,##0.00", poGray);
                    // Each cell style comes in a normal and a bold variant, and the data loop
                    // picks one by isBolded. "#,##0.00" shows decimals with two places and
                    // grouping, so 1234.5 appears as 1,234.50.
                    XLStyle reportNummericRowNormal = new EpH_XLStyles.EpH_XLStyleNormal(workbook, "#,##0.00");
                    XLStyle reportNummericRowSelected = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#,##0.00", poCoconut);

                    // The empty format is used for text columns and for any column type that is
                    // not Int16, Int32, Int64 or Decimal.
                    XLStyle reportStringRowBold = new EpH_XLStyles.EpH_XLStyleBold(workbook, "", poGray);
                    XLStyle reportStringRowNormal = new EpH_XLStyles.EpH_XLStyleNormal(workbook, "");
                    XLStyle reportStringRowSelected = new EpH_XLStyles.EpH_XLStyleBold(workbook, "", poCoconut);

                    // "#" shows integer columns without decimals or grouping, so 1234 appears as
                    // 1234.
                    XLStyle reportIDNumericRowBold = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#", poGray);
                    XLStyle reportIDNumericRowNormal = new EpH_XLStyles.EpH_XLStyleNormal(workbook, "#");
                    XLStyle reportIDNumericRowSelected = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#", poCoconut);

                    // The 12, 8 and 7.5 point header styles are used only for the top header block
                    // and the note title, never for section headers.
                    XLStyle poXLHeadStyle12pt = new EpH_XLStyles.EpH_XLStyleHeader(workbook, 12f);
                    XLStyle poXLHeadStyle8pt = new EpH_XLStyles.EpH_XLStyleHeader(workbook, 8f);
                    XLStyle poXLHeadStyle75pt = new EpH_XLStyles.EpH_XLStyleHeader(workbook, 7.5f);
                    // Left alignment is set on the 7.5 point style because it carries the company
                    // lines, most header rows and the note title, all of which hold text.
                    poXLHeadStyle75pt.AlignHorz = XLAlignHorzEnum.Left;

                    XLStyle poXLTotalStyle1 = new EpH_XLStyles.EpH_XLStyleTotal(workbook, System.Drawing.Color.White);
                    poXLTotalStyle1.Format = "#";
                    poXLTotalStyle1.AlignHorz = XLAlignHorzEnum.Right;

                    // poXLTotalStyle2 and poXLTotalStyle3 mark total rows (codes 6.3, 6.4, 8dj, 9
                    // and 10) with a thin top border. The first right-aligns decimals with two
                    // places; the second left-aligns every other cell in such a row.
                    XLStyle poXLTotalStyle2 = new EpH_XLStyles.EpH_XLStyleTotal(workbook, System.Drawing.Color.White);
                    poXLTotalStyle2.Format = "#,##0.00";
                    poXLTotalStyle2.AlignHorz = XLAlignHorzEnum.Right;
                    poXLTotalStyle2.BorderTop = XLLineStyleEnum.Thin;

                    XLStyle poXLTotalStyle3 = new EpH_XLStyles.EpH_XLStyleTotal(workbook, System.Drawing.Color.White);
                    poXLTotalStyle3.AlignHorz = XLAlignHorzEnum.Left;
                    poXLTotalStyle3.BorderTop = XLLineStyleEnum.Thin;

                    // The clone of COLUMNS_DATA is taken here, while the layout below is driven by
                    // the DataTable columns themselves.
                    List<EpH_ExcelColumnsData> dgc = BibliotekaKlasa.EpExtendedMethodes.EpH_DeepClone(evh.COLUMNS_DATA);

                    var best_string = "";
                    var poRowNumber = 8;
                    var poXLcolumn = 0;
                    var poR = 2; // beginigng of data grid rows

                    // SHEET_NAME is read without a null check, so the event receiver must set it.
                    // The name is cut to at most 30 characters, since Excel rejects sheet names
                    // longer than 31; a 42-character name keeps only its first 30.
                    var poXLSheetName = evh.SHEET_NAME;
                    best_string = poXLSheetName;
                    if (poXLSheetName.Length > 30)
                    {
                        poXLSheetName = poXLSheetName.Substring(0, 30);
                    }

                    // Add new sheet
                    XLSheet poXLSheet = workbook.Sheets.Add(poXLSheetName);

                    // Set up columns to have a specified width....
                    poXLSheet.DefaultColumnWidth = 2000;

                    // Row arithmetic: 8 + 4 = 12, and the increment below makes it 13. The first
                    // section header therefore lands on row 13, leaving row 12 empty between the
                    // header rows 0 to 11 and the report body.
                    poRowNumber = 8 + 4;
                    poXLcolumn = 0;

                    poRowNumber = poRowNumber + 1;
                    var startingRow = poRowNumber;

                    //Ovim definišem da prika se obaju grupe kolona
                    poXLSheet.OutlinesBelow = false;
                    //Ovim definišem da se prikazuju sumirane vrednosti
                    poXLSheet.OutlinesRight = true;

                    // poMergeColumn and cr are reused by the merges below. After each range is
                    // added, every cell from ColumnFrom to ColumnTo gets the same style, so the
                    // merged area is styled across its full width and not only in its first cell.
                    int poMergeColumn = 0;
                    XLCellRange cr = null;

                    //Select the proper output schema based on the current page selection
                    foreach (DataTable poOutPutTable in evh.DS.Tables)
                    {
                        object valueOutput = null;
                        string poHAlignment = "";
                        int isBolded = 0;

                        // Rows are read through the table's DefaultView, so any sort or filter set
                        // on that view decides which rows appear and in what order.
                        DataView poOutputView = poOutPutTable.DefaultView;
                        dw = poOutputView;

                        // A header style is fetched for each section and applied to every header
                        // cell that the matching case writes.
                        XLStyle groupHeader = EpH_C1_Helper.GetHeaderStyle(0, workbook);
                        cr = null;

                        // The table name picks the section header. A name not listed falls to
                        // default, writes no header and leaves poRowNumber unchanged, so after the
                        // increment below its data starts two blank rows under the previous
                        // section.
                        switch (dw.Table.TableName)
                        {
                            case "pp_1":

                                // One header row: the title is merged over columns 0 and 1 and a
                                // single caption over columns 2 to 5. The 500 height gives the
                                // long title room to wrap.
                                poXLSheet.Rows[poRowNumber].Height = 500;
                                //1. Promet Dobara i usluga za koje je propisano poresko oslobođenje sa pravom na odbitak prethodnog poreza
                                poXLSheet[poRowNumber, 0].Value = "1. " + EpExtendedMethodes.EpH_ToUpperFirstLetter("PROMET DOBARA I USLUGA ZA KOJI JE PROPISANO PORESKO OSLOBOĐENјE SA PRAVOM NA ODBITAK PRETHODNOG POREZA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                //Ispisivanje valute za razmenu iznosa Naknada / vrednost sa nasleđenom uspravnom desnom ivicom
                                poXLSheet[poRowNumber, 2].Value = "Naknada / vrednost";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 2, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                break;

                            // Same single-row layout as pp_1, written without stepping back, so
                            // one blank row remains between the previous section and this header.
                            case "pp_2":

                                poXLSheet.Rows[poRowNumber].Height = 500;
                                //2. Promet dobara i usluga za koji je propisano poresko oslobođenje bez prava na odbitak prethodnog poreza
                                poXLSheet[poRowNumber, 0].Value = "2. " + EpExtendedMethodes.EpH_ToUpperFirstLetter("PROMET DOBARA I USLUGA ZA KOJI JE PROPISANO PORESKO OSLOBOĐENјE BEZ PRAVA NA ODBITAK PRETHODNOG POREZA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                //Ispisivanje valute za razmenu iznosa Naknada / vrednost sa nasleđenom uspravnom desnom ivicom
                                poXLSheet[poRowNumber, 2].Value = "Naknada / vrednost";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 2, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                break;

                            case "pp_3":

                                // Declared in this case but in scope for the whole switch block.
                                // pp_3a, pp_42, pp_8a, pp_8b and pp_8g reuse doubleRowStartNum and
                                // doubleRowEndNum, and each assigns them before use.
                                int doubleRowStartNum = poRowNumber;

                                // Two-row header starting at row R: the title is merged over rows
                                // R and R+1 in columns 0 and 1. Row R carries two captions over
                                // columns 2-3 and 4-5, and row R+1 names each of columns 2 to 5.
                                // poRowNumber is left at R+1, so data starts at R+2.
                                poXLSheet.Rows[poRowNumber].Height = 440;

                                poRowNumber = poRowNumber + 1;
                                poXLSheet.Rows[poRowNumber].Height = 440;

                                int doubleRowEndNum = poRowNumber;

                                //3. Oporezivi promet dobara i usluga koji vrši obveznik PDV i obračunati PDV
                                poXLSheet[doubleRowStartNum, 0].Value = "3." + EpExtendedMethodes.EpH_ToUpperFirstLetter("OPOREZIVI PROMET DOBARA I USLUGA KOJI VRŠI OBVEZNIK PDV I OBRAČUNATI PDV".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowEndNum, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                // Both rows of the vertically merged title get the header style,
                                // so the style covers the whole merged block.
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                    poXLSheet[doubleRowEndNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowStartNum, 2].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowStartNum, 2, 3);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowStartNum, 4].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowStartNum, 4, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                }

                                // The lower header row puts one caption in each of columns 2 to 5
                                // without merging.
                                poXLSheet[doubleRowEndNum, 2].Value = "Osnovica";
                                poXLSheet[doubleRowEndNum, 2].Style = groupHeader;
                                poXLSheet[doubleRowEndNum, 3].Value = "PDV";
                                poXLSheet[doubleRowEndNum, 3].Style = groupHeader;

                                poXLSheet[doubleRowEndNum, 4].Value = "Osnovica";
                                poXLSheet[doubleRowEndNum, 4].Style = groupHeader;
                                poXLSheet[doubleRowEndNum, 5].Value = "PDV";
                                poXLSheet[doubleRowEndNum, 5].Style = groupHeader;

                                break;

                            case "pp_3a":

                                // Stepping back one row puts this header on the blank row left by
                                // the previous section, so the two sections join without a gap. If
                                // the previous last data row was 30, poRowNumber is 32 on entry,
                                // the header takes rows 31 and 32, and data starts at 33.
                                poRowNumber = poRowNumber - 1;

                                doubleRowStartNum = poRowNumber;
                                poXLSheet.Rows[poRowNumber].Height = 440;

                                poRowNumber = poRowNumber + 1;
                                poXLSheet.Rows[poRowNumber].Height = 440;

                                doubleRowEndNum = poRowNumber;

                                //3a Obračunati PDV za promet drugog lica
                                poXLSheet[doubleRowStartNum, 0].Value = "3a " + EpExtendedMethodes.EpH_ToUpperFirstLetter("OBRAČUNATI PDV ZA PROMET DRUGOG LICA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowEndNum, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                    poXLSheet[doubleRowEndNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowStartNum, 2].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowStartNum, 2, 3);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowStartNum, 4].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowStartNum, 4, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                }

                                // Unlike pp_3, the lower row holds two captions, each merged over
                                // two columns.
                                poXLSheet[doubleRowEndNum, 2].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("PDV");
                                cr = new C1.C1Excel.XLCellRange(doubleRowEndNum, doubleRowEndNum, 2, 3);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowEndNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowEndNum, 4].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("PDV");
                                cr = new C1.C1Excel.XLCellRange(doubleRowEndNum, doubleRowEndNum, 4, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowEndNum, poMergeColumn].Style = groupHeader;
                                }

                                break;

                            case "pp_41":

                                // Two stacked single-row headers. Row R holds the section title
                                // merged over all six columns; row R+1 holds the 4.1 title plus
                                // captions over columns 2-3 and 4-5. poRowNumber ends at R+1, so
                                // data starts at R+2.
                                poXLSheet.Rows[poRowNumber].Height = 500;
                                //4. Posebni postupci oporezivanja
                                poXLSheet[poRowNumber, 0].Value = "4. " + EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNI POSTUPCI OPOREZIVANјA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                // Moves to the subsection row; without this step the 4.1 header
                                // would overwrite the section title.
                                poRowNumber = poRowNumber + 1;
                                poXLSheet.Rows[poRowNumber].Height = 500;
                                //4.1 Turističke agencije

                                poXLSheet[poRowNumber, 0].Value = "4.1 Turističke agencije";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[poRowNumber, 2].Value = "Utvrđivanje osnovice";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 2, 3);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[poRowNumber, 4].Value = "PDV";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 4, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                break;

                            case "pp_42":

                                // Like pp_3a, this steps back onto the previous section's blank
                                // row and writes a two-row header. The upper row has captions over
                                // columns 2-3 and 4-5, and the lower row names each of columns 2
                                // to 5.
                                poRowNumber = poRowNumber - 1;

                                doubleRowStartNum = poRowNumber;
                                poXLSheet.Rows[poRowNumber].Height = 440;

                                poRowNumber = poRowNumber + 1;
                                poXLSheet.Rows[poRowNumber].Height = 440;

                                doubleRowEndNum = poRowNumber;

                                // 4.2 Polovna dobra, umetnička dela, kolekcionarska dobra i antikviteti; 
                                poXLSheet[doubleRowStartNum, 0].Value = "4.2 " + EpExtendedMethodes.EpH_ToUpperFirstLetter("POLOVNA DOBRA, UMETNIČKA DELA, KOLEKCIONARSKA DOBRA I ANTIKVITETI".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowEndNum, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                    poXLSheet[doubleRowEndNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowStartNum, 2].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("Utvrđivanje osnovice");
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowStartNum, 2, 3);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowStartNum, 4].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("PDV");
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowStartNum, 4, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowEndNum, 2].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower());
                                poXLSheet[doubleRowEndNum, 2].Style = groupHeader;
                                poXLSheet[doubleRowEndNum, 3].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                poXLSheet[doubleRowEndNum, 3].Style = groupHeader;

                                poXLSheet[doubleRowEndNum, 4].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower());
                                poXLSheet[doubleRowEndNum, 4].Style = groupHeader;
                                poXLSheet[doubleRowEndNum, 5].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                poXLSheet[doubleRowEndNum, 5].Style = groupHeader;

                                break;

                            case "pp_5":

                                // Single header row at the current position: the title in columns
                                // 0 and 1 and one caption across columns 2 to 5.
                                poXLSheet.Rows[poRowNumber].Height = 500;
                                //5. Ukupan promet dobara i usluga i ukupno obračunati pdv
                                poXLSheet[poRowNumber, 0].Value = "5. " + EpExtendedMethodes.EpH_ToUpperFirstLetter("UKUPAN PROMET DOBARA I USLUGA I UKUPNO OBRAČUNATI".ToLower()) + " PDV";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[poRowNumber, 2].Value = "Iznos";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 2, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }
                                break;

                            case "pp_61":

                                // Only a title row merged over all six columns, with no value
                                // captions; the data follows on the next row.
                                poXLSheet.Rows[poRowNumber].Height = 500;
                                //6. Uvoz dobara stavljenih u slobodan promet u skladu sa carinskim propisima
                                poXLSheet[poRowNumber, 0].Value = "6. " + EpExtendedMethodes.EpH_ToUpperFirstLetter("UVOZ DOBARA STAVLjENIH U SLOBODAN PROMET U SKLADU SA CARINSKIM PROPISIMA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                break;

                            case "pp_62":

                                // Steps back one row so the 6.2 header sits directly under the
                                // last row of the previous section, with no blank row between.
                                poRowNumber = poRowNumber - 1;

                                poXLSheet.Rows[poRowNumber].Height = 500;
                                //6.2 Uvoz dobara na koji se plaća PDV
                                poXLSheet[poRowNumber, 0].Value = "6.2 Uvoz dobara na koji se plaća PDV";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[poRowNumber, 2].Value = "Opšta stopa";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 2, 3);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[poRowNumber, 4].Value = "Posebna stopa";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 4, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                break;

                            case "pp_634":
                                // No header. Stepping back two rows starts the data on the row
                                // right after the previous section's last data row, as if both
                                // tables were one block: a last row of 40 leaves poRowNumber at
                                // 42, which becomes 40 here and 41 after the increment.
                                poRowNumber = poRowNumber - 2;
                                break;

                            case "pp_7":
                                // Single header row without stepping back: the title in columns 0
                                // and 1 and two captions over columns 2-3 and 4-5.
                                poXLSheet.Rows[poRowNumber].Height = 500;
                                //7. Nabavka dobara i usluga od poljoprivrednika
                                poXLSheet[poRowNumber, 0].Value = "7. " + EpExtendedMethodes.EpH_ToUpperFirstLetter("NABAVKA DOBARA I USLUGA OD POLjOPRIVREDNIKA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[poRowNumber, 2].Value = "Vrednost dobara i usluga";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 2, 3);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[poRowNumber, 4].Value = "PDV nadoknada";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 4, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }
                                break;

                            case "pp_8a":

                                // Three header rows. Row R holds the section title over all six
                                // columns. Rows R+1 and R+2 form the 8a two-row header, with
                                // captions over 2-3 and 4-5 above per-column captions. Data starts
                                // at R+3.
                                poXLSheet.Rows[poRowNumber].Height = 500;

                                //8. Nabavka dobara i usluga, osim nabavke dobara i usluga od poljoprivrednika
                                poXLSheet[poRowNumber, 0].Value = "8. " + EpExtendedMethodes.EpH_ToUpperFirstLetter("NABAVKA DOBARA I USLUGA, OSIM NABAVKE DOBARA I USLUGA OD POLjOPRIVREDNIKA OPŠTA STOPA POSEBNA STOPA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                // Moves below the section title before the two-row subsection
                                // header is laid out.
                                poRowNumber = poRowNumber + 1;

                                doubleRowStartNum = poRowNumber;
                                poXLSheet.Rows[poRowNumber].Height = 440;

                                poRowNumber = poRowNumber + 1;
                                poXLSheet.Rows[poRowNumber].Height = 440;

                                doubleRowEndNum = poRowNumber;

                                //8a Nabavka dobara i usluga u Republici od obveznika PDV - promet za koji je poreski dužnik isporučilac dobara, odnosno pružalac usluga
                                poXLSheet[doubleRowStartNum, 0].Value = "8a Nabavka dobara i usluga u Republici od obveznika PDV-promet za koji je poreski dužnik isporučilac dobara, odnosno pružalac usluga";
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowEndNum, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                    poXLSheet[doubleRowEndNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowStartNum, 2].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowStartNum, 2, 3);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowStartNum, 4].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowStartNum, 4, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowEndNum, 2].Value = "Osnovica";
                                poXLSheet[doubleRowEndNum, 2].Style = groupHeader;
                                poXLSheet[doubleRowEndNum, 3].Value = "PDV";
                                poXLSheet[doubleRowEndNum, 3].Style = groupHeader;

                                poXLSheet[doubleRowEndNum, 4].Value = "Osnovica";
                                poXLSheet[doubleRowEndNum, 4].Style = groupHeader;
                                poXLSheet[doubleRowEndNum, 5].Value = "PDV";
                                poXLSheet[doubleRowEndNum, 5].Style = groupHeader;
                                break;

                            case "pp_8b":

                                // Steps back onto the previous section's blank row. The upper
                                // header row holds one caption over columns 2 to 5, and the lower
                                // row holds two captions over 2-3 and 4-5.
                                poRowNumber = poRowNumber - 1;

                                doubleRowStartNum = poRowNumber;
                                poXLSheet.Rows[poRowNumber].Height = 440;

                                poRowNumber = poRowNumber + 1;
                                poXLSheet.Rows[poRowNumber].Height = 440;

                                doubleRowEndNum = poRowNumber;

                                //8b Nabavka dobara i usluga u Republici od obveznika PDV - promet za koji je poreski dužnik primalac dobara, odnosno usluga
                                poXLSheet[doubleRowStartNum, 0].Value = "8b Nabavka dobara i usluga u Republici od obveznika PDV-promet za koji je poreski dužnik primalac dobara, odnosno usluga";
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowEndNum, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                    poXLSheet[doubleRowEndNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowStartNum, 2].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("Osnovica".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowStartNum, 2, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowEndNum, 2].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowEndNum, doubleRowEndNum, 2, 3);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowEndNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowEndNum, 4].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowEndNum, doubleRowEndNum, 4, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowEndNum, poMergeColumn].Style = groupHeader;
                                }

                                break;

                            case "pp_8v":

                                // Single header row without stepping back, so one blank row stays
                                // above it. "PDV" is joined outside the lowercased parts, so those
                                // letters are not passed through ToLower.
                                poXLSheet.Rows[poRowNumber].Height = 500;

                                //8v Nabavka dobara i usluga u Republici od obveznika PDV, osim po osnovu prometa za koji postoji obaveza obračunavanja PDV iz tačke 8a i 8b
                                poXLSheet[poRowNumber, 0].Value = "8v " + EpExtendedMethodes.EpH_ToUpperFirstLetter("NABAVKA DOBARA I USLUGA U REPUBLICI OD OBVEZNIKA".ToLower()) 
                                    + " PDV" + EpExtendedMethodes.EpH_ToUpperFirstLetter(", OSIM PO OSNOVU PROMETA ZA KOJI POSTOJI OBAVEZA OBRAČUNAVANјA".ToLower())
                                    + " PDV " + EpExtendedMethodes.EpH_ToUpperFirstLetter(" IZ TAČKE 8a I 8b".ToLower());
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[poRowNumber, 2].Value = "Naknada / vrednost";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 2, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                break;

                            case "pp_8g":

                                // Same placement and layout as pp_8b: it steps back onto the blank
                                // row and writes two header rows with one caption over columns 2
                                // to 5 above two rate captions.
                                poRowNumber = poRowNumber - 1;

                                doubleRowStartNum = poRowNumber;
                                poXLSheet.Rows[poRowNumber].Height = 440;

                                poRowNumber = poRowNumber + 1;
                                poXLSheet.Rows[poRowNumber].Height = 440;

                                doubleRowEndNum = poRowNumber;

                                //8g Nabavka dobara i usluga u Republici od stranih lica koja nisu obveznici PDV - promet za koji postoji obaveza obračunavanja PDV
                                poXLSheet[doubleRowStartNum, 0].Value = "8g " + EpExtendedMethodes.EpH_ToUpperFirstLetter("NABAVKA DOBARA I USLUGA U REPUBLICI OD STRANIH LICA KOJA NISU OBVEZNICI".ToLower()) 
                                    + " PDV" + EpExtendedMethodes.EpH_ToUpperFirstLetter("- PROMET ZA KOJI POSTOJI OBAVEZA OBRAČUNAVANјA".ToLower()) + " PDV";
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowEndNum, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                    poXLSheet[doubleRowEndNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowStartNum, 2].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("Osnovica".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowStartNum, doubleRowStartNum, 2, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowStartNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowEndNum, 2].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowEndNum, doubleRowEndNum, 2, 3);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowEndNum, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[doubleRowEndNum, 4].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(doubleRowEndNum, doubleRowEndNum, 4, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[doubleRowEndNum, poMergeColumn].Style = groupHeader;
                                }
                                break;

                            case "pp_8d":

                                // Steps back one row and writes a single header row, with one
                                // caption across columns 2 to 5, directly under the previous
                                // section.
                                poRowNumber = poRowNumber - 1;

                                poXLSheet.Rows[poRowNumber].Height = 500;

                                //8d Nabavka dobara i usluga, osim iz tačke 8a do 8g
                                poXLSheet[poRowNumber, 0].Value = "8d " + EpExtendedMethodes.EpH_ToUpperFirstLetter("NABAVKA DOBARA I USLUGA, OSIM IZ TAČKE 8a do 8g".ToLower());
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[poRowNumber, 2].Value = "Iznos";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 2, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }
                                break;

                            case "pp_8dj":

                                // No header. As in pp_634, stepping back two rows joins this
                                // table's data to the previous section's last data row. Rows coded
                                // 8dj are both bolded and given the total styles.
                                poRowNumber = poRowNumber - 2;
                                break;

                            case "pp_8e":

                                // Steps back one row and writes a single header row, with one
                                // caption across columns 2 to 5, directly under the previous
                                // section.
                                poRowNumber = poRowNumber - 1;

                                poXLSheet.Rows[poRowNumber].Height = 500;

                                //8e PDV za promet dobara i usluga koji se može odbiti kao prethodni porez i ispravke odbitka prethodnog poreza
                                poXLSheet[poRowNumber, 0].Value = "8ePDV " + EpExtendedMethodes.EpH_ToUpperFirstLetter("ZA PROMET DOBARA I USLUGA KOJI SE MOŽE ODBITI KAO PRETHODNI POREZ I ISPRAVKE ODBITKA PRETHODNOG POREZA".ToLower());
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[poRowNumber, 2].Value = "Iznos";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 2, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }
                                break;

                            case "pp_9":

                                //9 PDV koji se plaća na osnovu obračuna
                                poRowNumber = poRowNumber - 1;
                                break;

                            case "pp_9a":

                                // Steps back one row and writes a single header row, with one
                                // caption across columns 2 to 5, directly under the previous
                                // section.
                                poRowNumber = poRowNumber - 1;

                                poXLSheet.Rows[poRowNumber].Height = 500;

                                //9a PDV koji se u poreskoj prijavi iskazuje kao prethodni porez
                                poXLSheet[poRowNumber, 0].Value = "9a PDV " + EpExtendedMethodes.EpH_ToUpperFirstLetter("KOJI SE U PORESKOJ PRIJAVI ISKAZUJE KAO PRETHODNI POREZ".ToLower());
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[poRowNumber, 2].Value = "Iznos";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 2, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }
                                break;

                            case "pp_10":

                                //10 PDV koji se plaća u skladu sa posebnim propisima
                                poRowNumber = poRowNumber - 1;
                                break;

                            case "pp_11":
                                // Single header row without stepping back, so one blank row
                                // separates it from the previous section.
                                poXLSheet.Rows[poRowNumber].Height = 500;
                                //11. Promet dobara i usluga izvršen van Republike i drugi promet koji ne podleže PDV
                                poXLSheet[poRowNumber, 0].Value = "11. " + EpExtendedMethodes.EpH_ToUpperFirstLetter("PROMET DOBARA I USLUGA IZVRŠEN VAN REPUBLIKE I DRUGI PROMET KOJI NE PODLEŽE".ToLower()) + " PDV";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 1);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }

                                poXLSheet[poRowNumber, 2].Value = "Iznos";
                                cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 2, 5);
                                poXLSheet.MergedCells.Add(cr);
                                for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                {
                                    poXLSheet[poRowNumber, poMergeColumn].Style = groupHeader;
                                }
                                break;

                            default:
                                break;
                        }
                        // Moves past the last header row, or, when the case wrote none, past the
                        // current position, to the first data row.
                        poRowNumber = poRowNumber + 1;

                        // One sheet row per view row. poXLcolumn restarts at 0 for each row and
                        // advances only for columns actually written.
                        foreach (DataRowView poOutputDataRow in poOutputView)
                        {
                            // Every table needs a Sifra column. This lookup sits outside the
                            // per-cell try, so a missing column goes to the outer catch, which
                            // shows the message and skips saving.
                            string poTestNumberString = poOutputDataRow["Sifra"].ToString();

                            // Counts every column of the table, including the ones skipped below,
                            // and this count selects the merge layout: 4 columns give one value
                            // merged across columns 2 to 5, and 5 columns give two values each
                            // merged over two columns.
                            int DataColumnsCount = dw.Table.Columns.Count;

                            // Rows whose code appears in this list get bold styles. Most checks
                            // are exact matches, but "5." and "9a." are substring tests, so "5.1",
                            // "9a.2" and any other code containing those characters are bolded
                            // too.
                            if (poTestNumberString.Equals("1.5") || poTestNumberString.Equals("2.5") ||
                                poTestNumberString.Equals("3.8") || poTestNumberString.Equals("3.10") ||
                                poTestNumberString.Equals("3a.7") || poTestNumberString.Equals("3a.9") || poTestNumberString.Contains("5.") ||
                                poTestNumberString.Equals("6.1") || poTestNumberString.Equals("6.3") || poTestNumberString.Equals("6.4") ||
                                poTestNumberString.Equals("7.4") ||
                                poTestNumberString.Equals("8a.6") || poTestNumberString.Equals("8a.8") || poTestNumberString.Equals("8b.6") ||
                                poTestNumberString.Equals("8v.4") || poTestNumberString.Equals("8g.5") ||
                                poTestNumberString.Equals("8dj") || poTestNumberString.Equals("8e.5") || poTestNumberString.Equals("8e.6") ||
                                poTestNumberString.Contains("9a.")
                                )
                            {
                                isBolded = 1;//red koji nije sumiran sa numberičkim podacima
                            }
                            else
                            {
                                isBolded = 0;
                            }

                            foreach (DataColumn poCol in dw.Table.Columns)
                            {
                                try
                                {
                                    // When IsContinue returns true for "pk_id" or "boldovano", the
                                    // column is skipped before poXLcolumn advances, so it takes no
                                    // sheet column.
                                    if (IsContinue(poCol, "Pk_id".ToLower()))
                                    {
                                        continue;
                                    }
                                    if (IsContinue(poCol, "boldovano".ToLower()))
                                    {
                                        continue;
                                    }
                                    // The default value is the field's text form, and a DBNull
                                    // field becomes an empty string. The integer and decimal
                                    // branches below replace it with the result of the matching
                                    // AspExt conversion.
                                    valueOutput = poOutputDataRow[poCol.ColumnName].ToString();

                                    // The style follows the DataTable column type: Int16, Int32
                                    // and Int64 get the "#" style, Decimal gets the two-place
                                    // style, and every other type gets the text style. isBolded
                                    // picks normal or bold in each case.
                                    if (poCol.DataType == typeof(System.Int16))
                                    {
                                        valueOutput = BibliotekaKlasa.AspExt.AspToInt16(poOutputDataRow[poCol.ColumnName]);
                                        poXLSheet[poRowNumber, poXLcolumn].Style = isBolded == 0 ? reportIDNumericRowNormal : reportIDNumericRowBold;
                                    }
                                    else if (poCol.DataType == typeof(System.Int32))
                                    {
                                        valueOutput = BibliotekaKlasa.AspExt.AspToInt32(poOutputDataRow[poCol.ColumnName]);
                                        poXLSheet[poRowNumber, poXLcolumn].Style = isBolded == 0 ? reportIDNumericRowNormal : reportIDNumericRowBold;
                                    }
                                    else if (poCol.DataType == typeof(System.Int64))
                                    {
                                        valueOutput = BibliotekaKlasa.AspExt.AspToInt64(poOutputDataRow[poCol.ColumnName]);
                                        poXLSheet[poRowNumber, poXLcolumn].Style = isBolded == 0 ? reportIDNumericRowNormal : reportIDNumericRowBold;
                                    }
                                    else if (poCol.DataType == typeof(System.Decimal))
                                    {
                                        valueOutput = BibliotekaKlasa.AspExt.AspToDecimal(poOutputDataRow[poCol.ColumnName]);
                                        poXLSheet[poRowNumber, poXLcolumn].Style = isBolded == 0 ? reportNummericRowNormal : reportNummericRowBold;
                                    }
                                    else
                                    {
                                        poXLSheet[poRowNumber, poXLcolumn].Style = isBolded == 0 ? reportStringRowNormal : reportStringRowBold;
                                    }
                                    poXLSheet[poRowNumber, poXLcolumn].Value = valueOutput;

                                    // Column 1 gets a clone of its style with word wrap added, so
                                    // the shared style object that other cells use stays
                                    // unchanged.
                                    if (poXLcolumn == 1)
                                    {
                                        var style = poXLSheet[poRowNumber, poXLcolumn].Style.Clone();
                                        style.WordWrap = true;
                                        poXLSheet[poRowNumber, poXLcolumn].Style = style;
                                    }

                                    // With four table columns, the value at column 2 is merged
                                    // through column 5. Every cell in that range, including the
                                    // value cell, takes the numeric style whatever the column's
                                    // type.
                                    if (DataColumnsCount == 4)
                                    {
                                        if (poXLcolumn == 2) //popdv   DataColumnsCount == 4
                                        {
                                            cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, poXLcolumn, poXLcolumn + 3);
                                            poXLSheet.MergedCells.Add(cr);
                                            for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                            {
                                                poXLSheet[poRowNumber, poMergeColumn].Style = isBolded == 0 ? reportNummericRowNormal : reportNummericRowBold;
                                            }
                                        }
                                    }
                                    else if (DataColumnsCount == 5)
                                    {
                                        // With five table columns, the value at column 2 is merged
                                        // with column 3, and poXLcolumn is bumped here and again
                                        // below, so the next value lands in column 4. The result
                                        // is values at 2 and 4 with merges 2-3 and 4-5.
                                        if (poXLcolumn == 2) // 2 , 3 spajanje kolona za popdv   DataColumnsCount == 5
                                        {
                                            cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, poXLcolumn, poXLcolumn + 1);
                                            poXLSheet.MergedCells.Add(cr);
                                            for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                            {
                                                poXLSheet[poRowNumber, poMergeColumn].Style = isBolded == 0 ? reportNummericRowNormal : reportNummericRowBold;
                                            }
                                            poXLcolumn++;// ako je spojeno prvo polje ide druga grupa
                                        }
                                        else if (poXLcolumn == 4) // 4 , 5 spajanje kolona za popdv   DataColumnsCount == 5
                                        {
                                            cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, poXLcolumn, poXLcolumn + 1);
                                            poXLSheet.MergedCells.Add(cr);
                                            for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                                            {
                                                poXLSheet[poRowNumber, poMergeColumn].Style = isBolded == 0 ? reportNummericRowNormal : reportNummericRowBold;
                                            }

                                        }
                                    }

                                    //style za totale prikazane numeričkim podacima
                                    if (poTestNumberString.Equals("6.3") || poTestNumberString.Equals("6.4") || poTestNumberString.Equals("8dj") || poTestNumberString.Equals("9") || poTestNumberString.Equals("10"))
                                    {
                                        if (poCol.DataType == typeof(System.Decimal))
                                        {
                                            poXLSheet[poRowNumber, poXLcolumn].Style = poXLTotalStyle2;
                                        }
                                        else
                                        {
                                            poXLSheet[poRowNumber, poXLcolumn].Style = poXLTotalStyle3;
                                        }
                                    }

                                    // Advances only after a cell has been written, which keeps
                                    // skipped columns out of the sheet.
                                    poXLcolumn = poXLcolumn + 1;

                                }
                                catch (Exception ex)
                                {
                                    // A failure on any single cell shows the exception message and
                                    // returns false without saving; the method's finally block
                                    // still raises the stop-export event.
                                    PorukaDlg.PrikaziGresku(ex.Message);

                                    return false;
                                }
                            }

                            // The next view row goes one sheet row lower, and its cells restart at
                            // column 0.
                            poRowNumber = poRowNumber + 1;
                            poXLcolumn = 0;
                        }

                        //C1 sheet between report sections
                        poRowNumber = poRowNumber + 1;
                        poXLcolumn = 0;
                        int poEndRow = poRowNumber;
                    }

                    // Rows 0 to 11 are each merged across columns 0 to 5 so the header lines span
                    // the report's width. The merges are added after the sections, but those rows
                    // were kept free because the body starts at row 13.
                    int i = 0;
                    for (i = 0; i < dataStartRow; i++)
                    {
                        XLCellRange mergeCells = new C1.C1Excel.XLCellRange(i, i, 0, 5);
                        poXLSheet.MergedCells.Add(mergeCells);
                    }

                    // Rows 0 to 2 hold the active company's name, address and place from Setuj;
                    // row 3 is left empty as a spacer.
                    poXLSheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                    poXLSheet[0, 0].Style = poXLHeadStyle75pt;

                    poXLSheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                    poXLSheet[1, 0].Style = poXLHeadStyle75pt;

                    poXLSheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                    poXLSheet[2, 0].Style = poXLHeadStyle75pt;

                    // Rows 4 to 11 take REDOVI_ZAGLAVLJA entries 0 to 7 in order: entry 0 in 12
                    // point, entry 1 in 8 point and the rest in 7.5 point. The collection must
                    // hold at least ten entries, since index 9 is read below; a shorter collection
                    // or a null entry throws and ends in the outer catch.
                    poXLSheet[4, 0].Value = evh.REDOVI_ZAGLAVLJA[0].ToString();
                    poXLSheet[4, 0].Style = poXLHeadStyle12pt;

                    poXLSheet[5, 0].Value = evh.REDOVI_ZAGLAVLJA[1].ToString();
                    poXLSheet[5, 0].Style = poXLHeadStyle8pt;

                    poXLSheet[6, 0].Value = evh.REDOVI_ZAGLAVLJA[2].ToString();
                    poXLSheet[6, 0].Style = poXLHeadStyle75pt;

                    poXLSheet[7, 0].Value = evh.REDOVI_ZAGLAVLJA[3].ToString();
                    poXLSheet[7, 0].Style = poXLHeadStyle75pt;

                    poXLSheet[8, 0].Value = evh.REDOVI_ZAGLAVLJA[4].ToString();
                    poXLSheet[8, 0].Style = poXLHeadStyle75pt;

                    poXLSheet[9, 0].Value = evh.REDOVI_ZAGLAVLJA[5].ToString();
                    poXLSheet[9, 0].Style = poXLHeadStyle75pt;

                    poXLSheet[10, 0].Value = evh.REDOVI_ZAGLAVLJA[6].ToString();
                    poXLSheet[10, 0].Style = poXLHeadStyle75pt;

                    poXLSheet[11, 0].Value = evh.REDOVI_ZAGLAVLJA[7].ToString();
                    poXLSheet[11, 0].Style = poXLHeadStyle75pt;


                    //PoNapomena    
                    if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(evh.REDOVI_ZAGLAVLJA[9]))
                    {
                        poXLSheet[poRowNumber, 0].Value = evh.REDOVI_ZAGLAVLJA[8].ToString();
                        cr = new C1.C1Excel.XLCellRange(poRowNumber, poRowNumber, 0, 5);
                        poXLSheet.MergedCells.Add(cr);
                        for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                        {
                            poXLSheet[poRowNumber, poMergeColumn].Style = poXLHeadStyle75pt;
                        }

                        poXLSheet[poRowNumber + 1, 0].Value = evh.REDOVI_ZAGLAVLJA[9].ToString();
                        cr = new C1.C1Excel.XLCellRange(poRowNumber + 1, poRowNumber + 1, 0, 5);
                        poXLSheet.MergedCells.Add(cr);

                        // Column 0 of the body row gets a cloned normal text style that wraps and
                        // aligns to the top left; cloning leaves the shared reportStringRowNormal
                        // unchanged.
                        for (poMergeColumn = cr.ColumnFrom; poMergeColumn <= cr.ColumnTo; poMergeColumn++)
                        {
                            var style = reportStringRowNormal.Clone();
                            style.WordWrap = true;
                            style.AlignHorz = XLAlignHorzEnum.Left;
                            style.AlignVert = XLAlignVertEnum.Top;
                            poXLSheet[poRowNumber + 1, 0].Style = style;
                        }
                        // The tall body row leaves room for several wrapped lines of note text.
                        poXLSheet.Rows[poRowNumber + 1].Height = 2000;
                    }

                    poXLcolumn = 0;

                    //C1 sheet settings
                    poXLSheet.Columns[0].Width = 400;
                    // Column 1 is wide and has a wrapping column style, which adds to the per-cell
                    // wrap set in the data loop; column 0 stays narrow.
                    poXLSheet.Columns[1].Width = 8000;
                    poXLSheet.Columns[1].Style = new XLStyle(workbook);
                    poXLSheet.Columns[1].Style.WordWrap = true;
                    // Columns 2 to 5 share one width; they hold the values and the merged captions
                    // above them.
                    poXLSheet.Columns[2].Width = 1200;
                    poXLSheet.Columns[3].Width = 1200;
                    poXLSheet.Columns[4].Width = 1200;
                    poXLSheet.Columns[5].Width = 1200;


                    // Print setup: black and white, one copy, equal margins on all four sides,
                    // portrait, centred on the page both ways and scaled to 80 percent.
                    XLPrintSettings poSheetPS = poXLSheet.PrintSettings;
                    poSheetPS.BlackAndWhite = true;
                    poSheetPS.Copies = 1;
                    poSheetPS.MarginTop = 0.25;
                    poSheetPS.MarginBottom = 0.25;
                    poSheetPS.MarginLeft = 0.25;
                    poSheetPS.MarginRight = 0.25;
                    poSheetPS.Landscape = false;
                    poSheetPS.CenterHorizontal = true;
                    poSheetPS.CenterVertical = true;
                    poSheetPS.ScalingFactor = 80;

                    // With crDocument set to true, the dialog offers only the .xlsx filter,
                    // matching the workbook's Excel 2007 mode; FilterIndex 1 selects that entry.
                    bool crDocument = true;
                    using (SaveFileDialog poSF = new SaveFileDialog())
                    {
                        // The dialog starts in the user's Personal (Documents) folder.
                        poSF.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                        // The default name is FILE_NAME trimmed, a dash, and the current time as
                        // "dd.MM.yyyy HH:mm:ss". That text contains colons, which Windows file
                        // names do not allow, so it passes through
                        // EpH_RemoveInvalidFilePathCharacters with "_" as the replacement
                        // argument.
                        poSF.FileName = evh.FILE_NAME.Trim() + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");

                        if (!crDocument)
                        {
                            poSF.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        }
                        else
                        {
                            poSF.Filter = "Excel 2010|*.xlsx";

                        }
                        poSF.FilterIndex = 1;

                        // Cancelling the dialog skips both the save and the question below, and
                        // the method goes on to return true.
                        if (poSF.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                // Save the document
                                workbook.Save(poSF.FileName);
                            }
                            catch (Exception ex1)
                            {
                                // A failure with exactly this message text shows message 6829 as
                                // information instead of the raw error. Any other wording falls
                                // through to the generic error dialog, and both paths return
                                // false.
                                if (ex1.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }
                                PorukaDlg.PrikaziGresku(ex1.Message);
                                return false;
                            }

                            // After a successful save, message 6915 asks whether to open the file.
                            // Yes passes the saved path to EpH_OtvoriDokument; No shows messages 4
                            // and 4389.
                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(poSF.FileName);
                            }
                            else
                            {
                                EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"), BazneKlase.BazneFunkcije.dajTextPoruke("4389"), true);
                            }

                        }
                    }

                    flag = true;
                }
                catch (Exception ex)
                {
                    // Errors outside the per-cell try end here, such as a missing Sifra column or
                    // a short header collection. The message is shown and flag keeps its value of
                    // true.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Runs on every exit from the try, including each return false, so the
                    // stop-export event fires whether the export succeeds, fails or is cancelled.
                    EpH_ExportToExcel.OnEpH_C1_StopExport(new object(), new EpH_C1_Helper.EpH_C1_StopExportEventArgs());
                }
                // Returns true after a save, after a cancelled dialog and after an exception
                // handled by the outer catch; false comes only from the return statements inside
                // the try.
                return flag;
            }
        }
    }
}
