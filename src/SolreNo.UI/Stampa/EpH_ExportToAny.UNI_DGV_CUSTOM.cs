/*
 * Builds an Excel workbook from a DataGridView and saves it, either to the temp folder or through
 * a save dialog, and can open it afterwards. EpH_ExportExcel_UNI_DGV_CUSTOM first raises
 * OnEpH_StartExport with one EpH_StartExportEventArgs object. Every later step reads that object
 * for the grid, column data, header lines, group list, names, custom format and save options. The
 * sheet is filled in a fixed order: header comments, body rows with optional group header rows, a
 * totals row from a second grid supplied through OnEpH_InitExportTotal, footer ranges, the
 * document header, and then the column header block and print settings. All row offsets are
 * computed first, so the body is written below space that the header steps fill in later.
 * OnEpH_StopExport is raised on every path with a failure flag and the saved path.
 */
using BazneKlase;
using BazneKlase.EpUtil;
using BibliotekaKlasa;
using C1.C1Excel;
using EpControls;
using Europos.Windows.Controls;
using Europos.Windows.Controls.GalromexDialogs;
using SolreNo.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {
        //------------------------------------------------------------------------------------
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {
            /// <summary>
            /// Returns true once the workbook is built and the chosen save branch has run, and that
            /// includes the case where the user cancels a save dialog. Returns false when the start
            /// arguments carry no grid, when a body cell or a save throws, or when any other
            /// exception reaches the outer catch. Errors are shown through PorukaDlg. The finally
            /// block raises OnEpH_StopExport on every path, including the early returns inside the
            /// save branches.
            /// </summary>
            public bool EpH_ExportExcel_UNI_DGV_CUSTOM()
            {
                // Becomes true only at the very end of the grid branch. The finally block passes
                // its negation to OnEpH_StopExport as the failure flag, so any early return or
                // exception reports failure.
                bool uspesno = false;
                // Is set only after a Save call succeeds. If nothing was written, for example
                // because the user cancelled a dialog, OnEpH_StopExport receives an empty path.
                string path = "";
                // Holds the comment text of the header cell currently being read while column data
                // is built from the grid.
                string epComentarHedera = "";

                C1XLBook c1ExcelFile;

                try
                {
                    c1ExcelFile = new C1XLBook();
                    // Excel 2007 compatibility matches the .xlsx extension used by every save
                    // branch below.
                    c1ExcelFile.CompatibilityMode = CompatibilityMode.Excel2007;

                    // After the sheet collection is cleared, the one sheet added later is
                    // Sheets[0], and that is the sheet the print settings read.
                    c1ExcelFile.Sheets.Clear();

                    // These are only defaults: one column header row, 23 points high. They are
                    // passed into the start arguments, and the layout reads the values back from
                    // there, so event handlers decide the final numbers.
                    int pocetniRowIndex = 1;
                    int rowZaglavlja = 23;

                    // Inicijalizacija argumenata za start exporta

                    var exportType = EXPORT_TYPE;
                    var exportMethodName = EpH_ExportMethodName;

                    var epTableAlias = string.Empty;
                    var epReportHeader = new List<string> { };

                    var epColumns = new List<EpH_DGV_Columns_Data>();

                    // This grid is only the starting value handed to the arguments. From here on
                    // the export reads startExportEventArgs.EpH_DGV and never this local.
                    var epDGV = this.DGV;
                    EpH_DGV_GroupedRowsItemList epDgvGroupedRowItem = null;

                    var epBrojRedovaZaglavlja = pocetniRowIndex;
                    var epRowZaglavljaHeight = rowZaglavlja;

                    // Default separators and flags are handed to the start arguments. The save
                    // options and custom format are read back from the arguments after the event,
                    // not from these locals.
                    object[] epCustomObjExport = { };
                    var epCustomCommaExcel = ",";
                    var epCustomCommaCSV = ",";
                    var epStampaTestStranice = false;
                    var epExportSaZaglavljemDokumenta = true;
                    bool epSheetStyleRegular = false;

                    var epH_SetReportFooter = false;

                    // 08.10.2018. C1 Export
                    var epH_ExcelCustomFormat = new EpH_CustomFormatExcelDocument();

                    // One arguments object is built here and then passed to the start event. Sheet
                    // name, file name, column data, header lines, group list, custom format and
                    // save options are all taken from whatever it holds once the event returns.
                    EpH_StartExportEventArgs startExportEventArgs = new EpH_StartExportEventArgs(exportType,
                        exportMethodName, false, null, null, EpH_ExportToAny.NASLOV_IZVESTAJA, epTableAlias, epReportHeader, epColumns,
                        epDGV, epDgvGroupedRowItem, epBrojRedovaZaglavlja, epRowZaglavljaHeight, epCustomObjExport, epCustomCommaExcel, epCustomCommaCSV,
                        epStampaTestStranice, epExportSaZaglavljemDokumenta, epSheetStyleRegular, epH_SetReportFooter, epH_ExcelCustomFormat);
                    // The sender is a fresh object, not this helper, so handlers cannot identify
                    // the exporter from the sender.
                    OnEpH_StartExport(new object(), startExportEventArgs);

                    // Runs with this book before any EpH_StylesUNI style is given to a cell. Every
                    // style assignment below uses those shared style instances.
                    EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(c1ExcelFile);

                    #region  Zaglavlje dokumenta

                    #region Init Zaglavlja dokumenta ( kao argument procedure lja za pripremu )

                    // All sheet building and saving happens inside this block. If the arguments
                    // carry no grid, nothing is written, no file is created and the method returns
                    // false.
                    if (startExportEventArgs.EpH_DGV != null)
                    {
                        // Works on the result of EpH_DeepClone instead of the list held by the
                        // arguments. Columns added below when the list is empty therefore go into
                        // this copy.
                        List<EpH_DGV_Columns_Data> DGV_COLUMNS_DATA = startExportEventArgs.EpH_COLUMNS_DATA.EpH_DeepClone<List<EpH_DGV_Columns_Data>>();

                        string nazivDokumenta = "";

                        #region Zaglavlje

                        // This is the number of rows in the column header block. It sets the gap
                        // between the header start row and the first body row.
                        int RBroj_ZaglavljaTable = startExportEventArgs.EpH_BrojRedovaZaglavlja;

                        // Row height of the column header block, in points. It is multiplied by 20
                        // further down, because the sheet measures heights in twips (20 per
                        // point).
                        int RowZaglavljaHeight = startExportEventArgs.EpH_RowZaglavljaHeight;


                        // Layout offsets: rbStartRowReportHeader is where the filter header lines
                        // start, rbStartRowFilterDataHeader is where the column header block
                        // starts, and rbStartDataGrid is where grid rows start. The default of 5
                        // leaves rows 0 to 2 for company lines and row 4 for the document title.
                        int rbStartRowReportHeader = 5; // Default Start je 5 zbog logo - a firme

                        try
                        {
                            // With custom header lines, those lines take rows 0 to Count-1 and the
                            // title goes in row Count+1. The filter lines then start at Count+2.
                            // For example, 3 lines put the title in row 4 and the filter lines
                            // from row 5. If reading the custom format throws, the catch keeps the
                            // default of 5.
                            if (startExportEventArgs.XCustomFormat.XCustomReportHeader.Count > 0)
                            {
                                rbStartRowReportHeader = startExportEventArgs.XCustomFormat.XCustomReportHeader.Count + 2;
                            }
                        }
                        catch
                        {
                        }

                        // Reserves one row for each filter header line plus one spacer row. For
                        // example, 2 lines give 3.
                        int rbStartRowFilterDataHeader = startExportEventArgs.EpH_REDOVI_ZAGLAVLJA.Count + 1;


                        // When the arguments say there is no document header, both offsets become
                        // zero. The column header block then starts at row 0 and the
                        // header-filling step further down is skipped.
                        if (startExportEventArgs.EpH_ExportSaZaglavljemDokumenta == false)// Ako nema zaglavlja dokumenta
                        {
                            rbStartRowReportHeader = 0;
                            rbStartRowFilterDataHeader = 0;
                        }

                        // Turns the relative count into an absolute row. Example: 5 + 3 gives row
                        // 8 for the first column header row.
                        rbStartRowFilterDataHeader = rbStartRowReportHeader + rbStartRowFilterDataHeader;

                        // Example: 8 plus a one-row header block puts the first grid row at row 9.
                        int rbStartDataGrid = rbStartRowFilterDataHeader + RBroj_ZaglavljaTable;

                        // Sheet column cursor. Each later pass (comments, body, totals, headers)
                        // resets it to 0 and moves it only for the columns it actually exports.
                        int columnIndex = 0;
                        #endregion

                        #region ========= PRIPREMA SHEET ZA RAD =============

                        try
                        {
                            // Both names are cleaned by EpH_RemoveInvalidFilePathCharacters with
                            // "_" before use. If cleaning throws, for example on a null name, the
                            // names are left as they were.
                            startExportEventArgs.EpH_SHEET_NAME = startExportEventArgs.EpH_SHEET_NAME.EpH_RemoveInvalidFilePathCharacters("_");
                            startExportEventArgs.EpH_FILE_NAME = startExportEventArgs.EpH_FILE_NAME.EpH_RemoveInvalidFilePathCharacters("_");
                        }
                        catch
                        {
                        }


                        // SET SHEET NAME ( TAB NAME )
                        string shName = startExportEventArgs.EpH_SHEET_NAME.EpH_IsNullOrWhiteSpace() ? "Izvestaj" : startExportEventArgs.EpH_SHEET_NAME;
                        // The file name is used twice: as the document title row in the sheet and
                        // as the base of the saved file name.
                        nazivDokumenta = startExportEventArgs.EpH_FILE_NAME;

                        // Sheet names longer than 30 characters are cut to their first 30. A
                        // 45-character name keeps characters 0 to 29.
                        if (shName.Length > 30)
                        {
                            shName = shName.Substring(0, 30);
                        }

                        XLSheet sheet = c1ExcelFile.Sheets.Add(shName); // dodaje shet po zadatom imenu

                        // 2000 twips applies only to columns that get no explicit width. The
                        // header pass sets every exported column's width from COLUMN_WIDTH.
                        sheet.DefaultColumnWidth = 2000;
                        sheet.Scale = 100;

                        // Whether zero values are displayed comes from the custom format in the
                        // start arguments.
                        sheet.ShowZeros = startExportEventArgs.XCustomFormat.XShowZeros;

                        #endregion

                        #region  Priprema naziva Kolone ( samo ako DGV_COLUMNS_DATA nema podatke od ranije (tj. Count = 0  )


                        // Column data is built from the grid only when no handler supplied any. It
                        // then holds the visible columns in grid order, the same order the body
                        // loop uses when it skips hidden cells.
                        if (DGV_COLUMNS_DATA.Count == 0)
                        {
                            if (startExportEventArgs.EpH_DGV != null)
                            {
                                foreach (DataGridViewColumn dgvColumn in startExportEventArgs.EpH_DGV.Columns)
                                {
                                    if (dgvColumn.Visible == false)
                                    {
                                        continue;
                                    }

                                    // Each entry built from a grid column supplies the width,
                                    // header text and IDs used later for header layout, column
                                    // widths and image sizing.
                                    DGV_COLUMNS_DATA.Add(new EpH_DGV_Columns_Data(dgvColumn));

                                    # region Epica Comment Header Test


                                    // Only header cells that implement IEpDGV_ColumnHeaderCell
                                    // carry comment text. Other columns get no comment, but
                                    // columnIndex still advances for them.
                                    if (dgvColumn.HeaderCell is IEpDGV_ColumnHeaderCell)
                                    {
                                        epComentarHedera = ((IEpDGV_ColumnHeaderCell)dgvColumn.HeaderCell).EpKomentarKolone;

                                        if (!epComentarHedera.EpH_IsNullOrWhiteSpace())
                                        {
                                            #region RAČUNANJE DUŽINE IZVRŠENJA KOMENTARA POLJA U EXCELU

                                            // The line count is the number of pieces after
                                            // splitting on any newline form, plus one spare. For
                                            // example, "A\r\nB" gives 2 pieces, so 3 lines.
                                            int brojLinijaTeksta = epComentarHedera.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;

                                            #endregion

                                            //[2]
                                            sheet.Comments.Add(rbStartRowFilterDataHeader, columnIndex, dgvColumn.HeaderText, epComentarHedera, true);
                                            // The comment just added is the last one in the
                                            // collection and sits on the first column header row
                                            // of this column. Its box keeps its X and Y but is
                                            // resized to width 5000 and height lines*220+320. For
                                            // example, 3 lines give 980.
                                            sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(
                                                      sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X,
                                                      sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y,
                                                      5000,
                                                      (brojLinijaTeksta * 220) + 320);
                                            #endregion
                                        }
                                    }

                                    // Moves only for visible columns, so each comment lands in the
                                    // same sheet column the body will use for that grid column.
                                    columnIndex++;
                                }
                            }
                        }

                        #endregion


                        #region BODY Export ( punjenje sheta sa podacima DGV ) 
                        // Value of the current cell. Depending on the branch it is a string, a
                        // number or an Image. It is reassigned for every cell and every aggregate.
                        object exportVal = null;

                        // Chooses between the regular and bold style variants in the body. When
                        // true, it also adds a bold font and the group back colour after the type
                        // styling.
                        bool backGroundColorChange = false;
                        // Sheet column that holds a group row's label, computed as 100 minus the
                        // group's GROUP_INDEX.
                        int IsGroupingSum = 0;

                        columnIndex = 0;
                        // Grouping value of the current row, read from the grouping column. It
                        // keeps its previous value for rows that skip the group block, and it also
                        // picks the back colour for bold rows.
                        int grouping = 0;

                        // Outline summary rows sit above their detail rows, and the outline
                        // buttons appear on the right.
                        sheet.OutlinesBelow = false;
                        sheet.OutlinesRight = true;

                        // Last column of the group label merge. It defaults to the last exported
                        // column and is narrowed to end before the first aggregate column when
                        // aggregates exist.
                        int maxWidth = DGV_COLUMNS_DATA.Count - 1;

                        #region  Body - kreiranje

                        // Every grid row, including hidden ones, becomes one sheet row at
                        // rbStartDataGrid. That row is either a group header row or a data row,
                        // never both.
                        foreach (DataGridViewRow drEpicaExport in startExportEventArgs.EpH_DGV.Rows)
                        {

                            #region Group and Aggregate  Options 



                            // Group handling runs only when the group list has items and names a
                            // grouping column. Otherwise every row goes straight to the data cell
                            // loop.
                            if (startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)    // Limited automatic GroupsChange and Group Filter
                            {
                                if (!startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME.EpH_IsNullOrWhiteSpace())
                                {
                                    // The grouping value is converted from the formatted value of
                                    // the grouping column. For example, "2" becomes 2.
                                    grouping = AspExt.AspToInt32(drEpicaExport.Cells[startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue);

                                    // redefinisanje maksimalne sirine ( sada je 100 pa se promeni na sirinu - jedan element od prve indeksirane aggregacije minus jedan na dole

                                    try
                                    {
                                        // Narrows the label merge so it stops just before the
                                        // first aggregate. For example, aggregate INDEX 5 gives
                                        // maxWidth 4. When the aggregate list is empty, the
                                        // indexer throws, the catch swallows it and maxWidth keeps
                                        // its previous value.
                                        maxWidth = startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.AGGREGATE_ITEMS_LIST[0].INDEX - 1;
                                    }
                                    catch
                                    {

                                    }

                                    if (startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST != null)
                                    {
                                        if (startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                        {
                                            {
                                                // Rows whose grouping value is below 100 get the
                                                // outline level returned by GetOutlineLevelByGroup.
                                                // Rows with 100 or more are not given an outline
                                                // level here.
                                                if (grouping < 100)
                                                {
                                                    sheet.Rows[rbStartDataGrid].OutlineLevel = startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GetOutlineLevelByGroup(grouping);
                                                }
                                            }
                                        }
                                    }

                                    // Finds the group item whose GROUPING_COLUMN_VALUE equals this
                                    // row's grouping value, with a new EpH_DGV_GroupedRowItem as
                                    // the fallback. The row becomes a group header only when the
                                    // item found has a non-zero GROUP_INDEX.
                                    EpH_DGV_GroupedRowItem groupPosition = startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.EpH_FirstOrDefault(xGroup => xGroup.GROUPING_COLUMN_VALUE == grouping, new EpH_DGV_GroupedRowItem());

                                    if (groupPosition.GROUP_INDEX != 0)
                                    {
                                        // The label column is 100 minus GROUP_INDEX. GROUP_INDEX
                                        // 100 puts the label in column 0. GROUP_INDEX 98 puts it
                                        // in column 2 and leaves columns 0 and 1 as an indent.
                                        IsGroupingSum = 100 - groupPosition.GROUP_INDEX;

                                        // The label is the group's header text, then " : ", then
                                        // the formatted value of the grouped column in this row.
                                        sheet[rbStartDataGrid, IsGroupingSum].Value = groupPosition.HEADER_TEXT + " : " + drEpicaExport.Cells[groupPosition.GROUPED_COLUMN_NAME].FormattedValue.ToString();

                                        if (IsGroupingSum > 0)
                                        {
                                            // When there is an indent, the cells before the label
                                            // column are merged into one block and get the group
                                            // style.
                                            XLCellRange cellNilToGroup = new XLCellRange(rbStartDataGrid, rbStartDataGrid, 0, IsGroupingSum - 1);
                                            sheet.MergedCells.Add(cellNilToGroup);

                                            for (int R = 0; R <= (IsGroupingSum - 1); R++)
                                            {
                                                // Top-level groups (GROUP_INDEX 100) use ST_TOP_GRP.
                                                // All other levels use ST_TOP1_GRP.
                                                sheet[rbStartDataGrid, R].Style = groupPosition.GROUP_INDEX == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP;
                                            }
                                        }



                                        // The label itself is merged from its own column to
                                        // maxWidth, so aggregate cells to the right stay separate.
                                        XLCellRange cellToGroup = new XLCellRange(rbStartDataGrid, rbStartDataGrid, IsGroupingSum, maxWidth);
                                        sheet.MergedCells.Add(cellToGroup);

                                        // Gives every exported column in the row the same group
                                        // style, across the full width. This includes the indent
                                        // cells styled just above.
                                        for (int R = 0; R <= DGV_COLUMNS_DATA.Count - 1; R++)
                                        {
                                            sheet[rbStartDataGrid, R].Style = groupPosition.GROUP_INDEX == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP;
                                        }

                                        // Aggregate cells of the group row: each aggregate's INDEX
                                        // is used both as the grid cell index and as the sheet
                                        // column.
                                        if (startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.AGGREGATE_ITEMS_LIST.Count > 0)
                                        {
                                            // The template style is cloned from column 0 of the
                                            // group row, so it carries the group colours. Only
                                            // format and horizontal alignment are replaced for
                                            // each data type.
                                            XLStyle st = sheet[rbStartDataGrid, 0].Style.Clone();

                                            foreach (EpH_DGV_AggregationItem xAggregation in startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.AGGREGATE_ITEMS_LIST)
                                            {

                                                // The default value is the formatted text. Data
                                                // types the switch does not list keep this text with
                                                // the template's current format.
                                                exportVal = drEpicaExport.Cells[xAggregation.INDEX].FormattedValue.ToString();

                                                switch (xAggregation.DATA_TYPE)
                                                {
                                                    case EpAggregationDataType.EpDate:
                                                        {
                                                            DateTime dateValueGroup = AspExt.AspToDateTime(drEpicaExport.Cells[xAggregation.INDEX].FormattedValue);
                                                            // Years below 1900, such as DateTime.MinValue,
                                                            // export as an empty cell. Any other date is written
                                                            // as "dd.MM.yyyy" text, not as an Excel date value.
                                                            exportVal = dateValueGroup.Date.Year < 1900 ? "" : dateValueGroup.Date.ToString("dd.MM.yyyy");
                                                            st.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Format;
                                                            st.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.AlignHorz;
                                                        }
                                                        break;

                                                    case EpAggregationDataType.EpDouble:
                                                        {
                                                            // Decimal aggregates are converted with
                                                            // AspExt.AspToDecimal and take the bold decimal
                                                            // format and alignment.
                                                            exportVal = AspExt.AspToDecimal(drEpicaExport.Cells[xAggregation.INDEX].FormattedValue);

                                                            st.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Format;
                                                            st.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.AlignHorz;

                                                        }
                                                        break;

                                                    case EpAggregationDataType.EpInt16:
                                                        {
                                                            // All integer widths share the bold numeric style.
                                                            // Only the conversion differs: Int16, Int32 or
                                                            // Int64.
                                                            exportVal = AspExt.AspToInt16(drEpicaExport.Cells[xAggregation.INDEX].FormattedValue);

                                                            st.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.Format;
                                                            st.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.AlignHorz;
                                                        }
                                                        break;

                                                    case EpAggregationDataType.EpInt32:
                                                        {
                                                            exportVal = AspExt.AspToInt32(drEpicaExport.Cells[xAggregation.INDEX].FormattedValue);


                                                            st.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.Format;
                                                            st.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.AlignHorz;
                                                        }
                                                        break;

                                                    case EpAggregationDataType.EpInt64:
                                                        {
                                                            exportVal = AspExt.AspToInt64(drEpicaExport.Cells[xAggregation.INDEX].FormattedValue);

                                                            st.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.Format;
                                                            st.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.AlignHorz;
                                                        }
                                                        break;
                                                }

                                                // Each aggregate cell gets its own clone, so later
                                                // changes to the template do not reach cells that
                                                // were already written.
                                                sheet[rbStartDataGrid, xAggregation.INDEX].Style = st.Clone();

                                                sheet[rbStartDataGrid, xAggregation.INDEX].Value = exportVal;
                                            }
                                        }


                                        // A group row uses exactly one sheet row. The continue
                                        // skips the data cell loop, so that grid row's own cells
                                        // are not exported.
                                        rbStartDataGrid++;
                                        continue;
                                    }
                                }
                            }




                            #endregion


                            // Data row: one sheet column for each visible cell, in grid order. The
                            // value and style are chosen from the column's DefaultCellStyle.Tag
                            // first, and only when there is no Tag from the cell's ValueType.
                            foreach (DataGridViewCell dgvcEpicaExport in drEpicaExport.Cells)
                            {
                                try
                                {

                                    if (dgvcEpicaExport.Visible == false)
                                    {
                                        continue;
                                    }

                                    // Starts from the formatted text, which is what gets written
                                    // when no branch below replaces it.
                                    exportVal = drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue.ToString();


                                    // Any non-null Tag takes precedence over ValueType. A Tag
                                    // whose type is not listed below keeps the formatted text and
                                    // gets no style from this chain.
                                    if (dgvcEpicaExport.OwningColumn.DefaultCellStyle.Tag != null)
                                    {

                                        if (dgvcEpicaExport.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                        {

                                            switch ((EpDataTypes)dgvcEpicaExport.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                case EpDataTypes.EpTimeFromTicks:
                                                    {
                                                        // Time-from-ticks values are written as their
                                                        // formatted value with a centred text style, regular
                                                        // or bold.
                                                        exportVal = drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue;
                                                        sheet[rbStartDataGrid, columnIndex].Style = (backGroundColorChange == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                    }
                                                    break;


                                                case EpDataTypes.EpDate:
                                                    {
                                                        // Dates and date-times keep their formatted value
                                                        // and get the matching regular or bold date style.
                                                        exportVal = drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue;
                                                        sheet[rbStartDataGrid, columnIndex].Style = (backGroundColorChange == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                                    }
                                                    break;
                                                case EpDataTypes.EpDateTime:
                                                    {
                                                        exportVal = drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue;
                                                        sheet[rbStartDataGrid, columnIndex].Style = (backGroundColorChange == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATETIME;
                                                    }
                                                    break;
                                                case EpDataTypes.EpBool:
                                                    {
                                                        // Bool-tagged columns write the formatted value. The
                                                        // style is a clone of the centred text style with
                                                        // right alignment, so the shared style is not
                                                        // changed.
                                                        exportVal = drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue;

                                                        XLStyle stBool = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                        stBool.AlignHorz = XLAlignHorzEnum.Right;

                                                        XLStyle stBool_ST_BOLD_TEXT_CENTER = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                        stBool_ST_BOLD_TEXT_CENTER.AlignHorz = XLAlignHorzEnum.Right;

                                                        sheet[rbStartDataGrid, columnIndex].Style = (backGroundColorChange == false) ? stBool : stBool_ST_BOLD_TEXT_CENTER;
                                                    }
                                                    break;
                                                case EpDataTypes.EpDecimalPoentaza:
                                                    {
                                                        // Percentage decimals are converted to decimal and
                                                        // written with the grid column's own format string,
                                                        // set on clones of the decimal styles.
                                                        exportVal = AspExt.AspToDecimal(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);

                                                        XLStyle stDec_ST_REGULAR_DECIMAL = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                        stDec_ST_REGULAR_DECIMAL.Format = dgvcEpicaExport.OwningColumn.DefaultCellStyle.Format;

                                                        XLStyle stDec_ST_BOLD_DECIMAL = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();
                                                        stDec_ST_BOLD_DECIMAL.Format = dgvcEpicaExport.OwningColumn.DefaultCellStyle.Format;

                                                        sheet[rbStartDataGrid, columnIndex].Style = (backGroundColorChange == false) ? stDec_ST_REGULAR_DECIMAL : stDec_ST_BOLD_DECIMAL;
                                                    }
                                                    break;
                                            }


                                        }
                                        else if (dgvcEpicaExport.OwningColumn.DefaultCellStyle.Tag is List<Color> && dgvcEpicaExport.ValueType == typeof(bool))
                                        {
                                            // Lista boja i boolean

                                            bool checkMarkResult = AspExt.AspToBoolean(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);

                                            // Two-colour list for bool cells: entry 1 is used for
                                            // true and entry 0 for false, so the list needs at
                                            // least two entries. The text is BULLET_MARK for true
                                            // and empty for false.
                                            List<Color> lisaBoja = dgvcEpicaExport.OwningColumn.DefaultCellStyle.Tag as List<Color>;

                                            Color textExportColor = lisaBoja[checkMarkResult ? 1 : 0];

                                            exportVal = checkMarkResult ? EpH_ExportToAny.BULLET_MARK : "";
                                            sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;

                                            XLStyle stDec_BOOL_COLOR = sheet[rbStartDataGrid, columnIndex].Style.Clone();

                                            // The check-mark style is cloned and given a bold font
                                            // one point larger plus the chosen colour.
                                            // ST_CHECK_MARK itself is left unchanged.
                                            stDec_BOOL_COLOR.Font = new Font(stDec_BOOL_COLOR.Font.FontFamily, stDec_BOOL_COLOR.Font.Size + 1, FontStyle.Bold);
                                            stDec_BOOL_COLOR.ForeColor = textExportColor;

                                            sheet[rbStartDataGrid, columnIndex].Style = stDec_BOOL_COLOR;
                                        }
                                        else if (dgvcEpicaExport.OwningColumn.DefaultCellStyle.Tag is List<Color> && dgvcEpicaExport.ValueType != typeof(bool))
                                        {
                                            // Lista boja i index

                                            int checkInt32 = AspExt.AspToInt32(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);

                                            List<Color> lisaBoja = dgvcEpicaExport.OwningColumn.DefaultCellStyle.Tag as List<Color>;

                                            // The cell's integer value is used as the list index.
                                            // For example, value 2 takes lisaBoja[2] and shows the
                                            // bullet, while 0 takes colour 0 with empty text. A
                                            // negative index or one past the list's end throws,
                                            // and the per-cell catch then shows the message and
                                            // returns false.
                                            Color textExportColor = lisaBoja[checkInt32];

                                            exportVal = checkInt32 > 0 ? EpH_ExportToAny.BULLET_MARK : "";
                                            sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;

                                            XLStyle stDec_BOOL_COLOR = sheet[rbStartDataGrid, columnIndex].Style.Clone();

                                            stDec_BOOL_COLOR.Font = new Font(stDec_BOOL_COLOR.Font.FontFamily, stDec_BOOL_COLOR.Font.Size + 1, FontStyle.Bold);
                                            stDec_BOOL_COLOR.ForeColor = textExportColor;

                                            sheet[rbStartDataGrid, columnIndex].Style = stDec_BOOL_COLOR;
                                        }
                                        else if (dgvcEpicaExport.OwningColumn.DefaultCellStyle.Tag is EpH_ColorItemList)
                                        {
                                            // Za EpKontrolnaListaStatusData.epMapaBoja
                                            int checkInt32 = AspExt.AspToInt32(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);

                                            EpH_ColorItemList listaBoja = dgvcEpicaExport.OwningColumn.DefaultCellStyle.Tag as EpH_ColorItemList;

                                            // EpH_GetItem returns the colour item for the cell's
                                            // value. The bullet appears only for values above 0.
                                            EpH_ColorItem colorItem = listaBoja.EpH_GetItem(checkInt32);

                                            Color textExportColor = colorItem.ItemColor;

                                            exportVal = checkInt32 > 0 ? EpH_ExportToAny.BULLET_MARK : "";

                                            sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;

                                            XLStyle stDec_BOOL_COLOR = sheet[rbStartDataGrid, columnIndex].Style.Clone();

                                            stDec_BOOL_COLOR.Font = new Font(stDec_BOOL_COLOR.Font.FontFamily, stDec_BOOL_COLOR.Font.Size + 1, FontStyle.Bold);
                                            stDec_BOOL_COLOR.ForeColor = textExportColor;

                                            sheet[rbStartDataGrid, columnIndex].Style = stDec_BOOL_COLOR;

                                            // Set comment
                                            if (colorItem.ItemColorTextAsToolTip == true)
                                            {
                                                //kreiranje komentara za boje aligmet
                                                string comentarH = "";
                                                // The comment title is the alternate header text
                                                // when the header cell implements
                                                // IEpDGV_ColumnHeaderCell. Otherwise the title is
                                                // empty.
                                                if (dgvcEpicaExport.OwningColumn.HeaderCell is IEpDGV_ColumnHeaderCell)
                                                {
                                                    comentarH = ((IEpDGV_ColumnHeaderCell)dgvcEpicaExport.OwningColumn.HeaderCell).EpAlternateHeaderText;
                                                }

                                                // The comment body is the item's colour text. A
                                                // blank text adds no comment.
                                                string comentarF = colorItem.ItemColorText.ToString();

                                                if (!comentarF.EpH_IsNullOrWhiteSpace())
                                                {
                                                    #region RAČUNANJE DUŽINE IZVRŠENJA KOMENTARA POLJA U EXCELU

                                                    // Same sizing rule as the header comments: the
                                                    // number of split pieces plus one, times 220, plus
                                                    // 320.
                                                    int brojLinijaTeksta = comentarF.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;

                                                    #endregion

                                                    //[3]
                                                    sheet.Comments.Add(rbStartDataGrid, columnIndex, comentarH, comentarF, true);
                                                    // This comment is attached to the data cell itself,
                                                    // not to the column header.
                                                    sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(
                                                              sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X,
                                                              sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y,
                                                              5000,
                                                              (brojLinijaTeksta * 220) + 320);
                                                }
                                            }
                                        }
                                        else if (dgvcEpicaExport.OwningColumn.DefaultCellStyle.Tag is List<Image>)
                                        {
                                            // Za EpKontrolnaListaStatusData.epMapaBoja
                                            int checkInt32 = AspExt.AspToInt32(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);

                                            List<Image> listaBoja = dgvcEpicaExport.OwningColumn.DefaultCellStyle.Tag as List<Image>;

                                            // An index outside the image list is caught here, so
                                            // the image stays null and the cell is written empty.
                                            Image slika = null;

                                            exportVal = "";

                                            try
                                            {
                                                slika = listaBoja[checkInt32];
                                            }
                                            catch
                                            {

                                            }

                                            if (slika != null)
                                            {
                                                //aktivirati sizziranje sirine, srazmerno za visinu
                                                try
                                                {

                                                    EpH_DGV_Columns_Data xColumn = DGV_COLUMNS_DATA[columnIndex];
                                                    // The image is bounded by the column width,
                                                    // converted from twips to pixels, and by a height of
                                                    // 20 pixels. EpH_LoadAndResizeImage receives both
                                                    // bounds and reports the new size through the ref
                                                    // arguments.
                                                    int exportSvWidth = C1XLBook.TwipsToPixels(xColumn.COLUMN_WIDTH);

                                                    int exportSvHeight = 20;
                                                    int xImageNewWidth = 0;
                                                    int xImageNewHeight = 0;
                                                    slika = EpH_GraphicsUtil.EpH_LoadAndResizeImage(slika, exportSvWidth, exportSvHeight, ref xImageNewWidth, ref xImageNewHeight);

                                                    // The cell value becomes the resized Image. If
                                                    // resizing fails, the value stays the empty string.
                                                    exportVal = slika;
                                                }

                                                catch
                                                {

                                                }
                                            }

                                            sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                        }
                                        else if (dgvcEpicaExport.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                        {
                                            switch ((EpH_ExportToAnyTagState)dgvcEpicaExport.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                case EpH_ExportToAnyTagState.Double:
                                                    {
                                                        // Double tag: the value is converted to decimal.
                                                        // When the formatted type is string, blank text
                                                        // exports as an empty cell instead of a converted
                                                        // number.
                                                        exportVal = AspExt.AspToDecimal(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);

                                                        try
                                                        {
                                                            if (drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValueType == typeof(string))
                                                            {
                                                                if (drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                                {
                                                                    exportVal = "";
                                                                }
                                                                else
                                                                {
                                                                    exportVal = AspExt.AspToDecimal(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);
                                                                }
                                                            }
                                                        }
                                                        catch
                                                        {

                                                        }

                                                        sheet[rbStartDataGrid, columnIndex].Style = (backGroundColorChange == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                                        XLStyle stN = sheet[rbStartDataGrid, columnIndex].Style.Clone();
                                                        // The grid column's format string is applied on a
                                                        // clone of the numeric style, so the shared
                                                        // ST_REGULAR_N and ST_BOLD_N keep their own formats.
                                                        stN.Format = dgvcEpicaExport.OwningColumn.DefaultCellStyle.Format;

                                                        sheet[rbStartDataGrid, columnIndex].Style = stN;
                                                    }
                                                    break;
                                                case EpH_ExportToAnyTagState.Int:
                                                    {
                                                        // Int tag: same rule as Double. The value is
                                                        // converted to Int32, and blank string-formatted
                                                        // values become "".
                                                        exportVal = AspExt.AspToInt32(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);

                                                        try
                                                        {
                                                            if (drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValueType == typeof(string))
                                                            {
                                                                if (drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                                {
                                                                    exportVal = "";
                                                                }
                                                                else
                                                                {
                                                                    exportVal = AspExt.AspToInt32(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);
                                                                }
                                                            }
                                                        }
                                                        catch
                                                        {

                                                        }

                                                        sheet[rbStartDataGrid, columnIndex].Style = (backGroundColorChange == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                                        XLStyle stN = sheet[rbStartDataGrid, columnIndex].Style.Clone();
                                                        stN.Format = dgvcEpicaExport.OwningColumn.DefaultCellStyle.Format;

                                                        sheet[rbStartDataGrid, columnIndex].Style = stN;
                                                    }
                                                    break;
                                                case EpH_ExportToAnyTagState.Bool:
                                                    {
                                                        // Bool tag: the value is first converted to Int32.
                                                        // When the formatted type is string, blank becomes
                                                        // "", 0 becomes the caption with key "350" and 1 the
                                                        // caption with key "139". Any other number, such as
                                                        // 2, stays the integer from this first conversion.
                                                        exportVal = AspExt.AspToInt32(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);

                                                        try
                                                        {
                                                            if (drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValueType == typeof(string))
                                                            {
                                                                if (drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                                {
                                                                    exportVal = "";
                                                                }
                                                                else
                                                                {
                                                                    int iTrue = AspExt.AspToInt32(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);

                                                                    if (iTrue == 0)
                                                                    {
                                                                        exportVal = BazneFunkcije.bfMojCaption("350");
                                                                    }
                                                                    else if (iTrue == 1)
                                                                    {
                                                                        exportVal = BazneFunkcije.bfMojCaption("139");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch
                                                        {

                                                        }

                                                        sheet[rbStartDataGrid, columnIndex].Style = (backGroundColorChange == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;

                                                        XLStyle stN = sheet[rbStartDataGrid, columnIndex].Style.Clone();
                                                        stN.Format = dgvcEpicaExport.OwningColumn.DefaultCellStyle.Format;

                                                        sheet[rbStartDataGrid, columnIndex].Style = stN;
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    else if (dgvcEpicaExport.ValueType == typeof(Int16))
                                    {
                                        // Numeric value types are converted with the matching
                                        // AspExt method and get the regular or bold numeric style.
                                        exportVal = AspExt.AspToInt16(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);
                                        sheet[rbStartDataGrid, columnIndex].Style = (backGroundColorChange == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                    }
                                    else if (dgvcEpicaExport.ValueType == typeof(Int32))
                                    {
                                        exportVal = AspExt.AspToInt32(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);
                                        sheet[rbStartDataGrid, columnIndex].Style = (backGroundColorChange == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                    }
                                    else if (dgvcEpicaExport.ValueType == typeof(Int64))
                                    {
                                        exportVal = AspExt.AspToInt64(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);
                                        sheet[rbStartDataGrid, columnIndex].Style = (backGroundColorChange == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                    }
                                    else if (dgvcEpicaExport.ValueType == typeof(DateTime))
                                    {
                                        // Same rule as date aggregates: a year below 1900 gives an
                                        // empty cell, and any other date becomes "dd.MM.yyyy"
                                        // text.
                                        DateTime dateValue = AspExt.AspToDateTime(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);
                                        exportVal = dateValue.Date.Year < 1900 ? "" : dateValue.Date.ToString("dd.MM.yyyy");
                                        sheet[rbStartDataGrid, columnIndex].Style = (backGroundColorChange == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                    }
                                    else if (dgvcEpicaExport.ValueType == typeof(decimal))
                                    {
                                        // Decimals follow the same blank-string rule as the Double
                                        // tag, but keep the decimal style's own format.
                                        exportVal = AspExt.AspToDecimal(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);

                                        try
                                        {
                                            if (drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValueType == typeof(string))
                                            {
                                                if (drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                {
                                                    exportVal = "";
                                                }
                                                else
                                                {
                                                    exportVal = AspExt.AspToDecimal(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);
                                                }
                                            }
                                        }
                                        catch
                                        {

                                        }

                                        sheet[rbStartDataGrid, columnIndex].Style = (backGroundColorChange == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL;
                                    }
                                    else if (dgvcEpicaExport.ValueType == typeof(bool))
                                    {
                                        // Plain bool cells show CHECK_MARK for true and nothing
                                        // for false. This differs from the coloured-list branch,
                                        // which uses BULLET_MARK.
                                        bool boolV = AspExt.AspToBoolean(drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue);

                                        exportVal = AspExt.AspToBoolean(boolV) ? EpH_ExportToAny.CHECK_MARK : "";
                                        sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                    }
                                    else if (dgvcEpicaExport.ValueType == typeof(Image))
                                    {
                                        //aktivirati sizziranje sirine, srazmerno za visinu
                                        Image slika = null;

                                        exportVal = "";

                                        try
                                        {


                                            EpH_DGV_Columns_Data xColumn = DGV_COLUMNS_DATA[columnIndex];


                                            // Takes the image from the formatted value, or else
                                            // falls back to the column's Image. If the column is
                                            // not a DataGridViewImageColumn, the cast throws, the
                                            // catch swallows it and the cell stays empty.
                                            slika = (drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].FormattedValue as Image) ?? ((DataGridViewImageColumn)drEpicaExport.Cells[dgvcEpicaExport.OwningColumn.Name].OwningColumn).Image;

                                            // Image cells are sized the same way as image-list
                                            // cells: column width in pixels, 20 pixels high.
                                            int exportSvWidth = C1XLBook.TwipsToPixels(xColumn.COLUMN_WIDTH);

                                            int exportSvHeight = 20;

                                            int xImageNewWidth = 0;
                                            int xImageNewHeight = 0;
                                            slika = EpH_GraphicsUtil.EpH_LoadAndResizeImage(slika, exportSvWidth, exportSvHeight, ref xImageNewWidth, ref xImageNewHeight);


                                            exportVal = slika;
                                        }
                                        catch
                                        {

                                        }

                                        sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                    }
                                    else
                                    {

                                        // Any other value type keeps the formatted text and gets
                                        // the regular or bold text style.
                                        sheet[rbStartDataGrid, columnIndex].Style = (backGroundColorChange == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_T;
                                    }

                                    // For bold rows, the style is cloned, made bold and given
                                    // ST_TOP_GRP's back colour when grouping is 100, or
                                    // ST_TOP1_GRP's otherwise.
                                    if (backGroundColorChange == true)
                                    {
                                        XLStyle st = sheet[rbStartDataGrid, columnIndex].Style.Clone();

                                        st.Font = new Font(st.Font.FontFamily, st.Font.Size, FontStyle.Bold);

                                        st.BackColor = grouping == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP.BackColor;


                                        sheet[rbStartDataGrid, columnIndex].Style = st;
                                    }



                                    // The value is written only after all style choices are made.
                                    // Word wrap and top alignment are then set on whatever style
                                    // the cell holds at this point.
                                    sheet[rbStartDataGrid, columnIndex].Value = exportVal;
                                    sheet[rbStartDataGrid, columnIndex].Style.WordWrap = true;
                                    sheet[rbStartDataGrid, columnIndex].Style.AlignVert = XLAlignVertEnum.Top;





                                    // Moves only after a visible cell has been written, which
                                    // keeps sheet columns in step with the column data list.
                                    columnIndex++;
                                }

                                catch (Exception ex)
                                {
                                    // Any exception in one cell stops the whole export. The
                                    // message is shown, false is returned and the finally block
                                    // reports the failure to OnEpH_StopExport.
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }

                            }

                            // A row Tag of type Color paints the back colour of every exported
                            // column in this row. A Tag of any other type applies Color.Empty
                            // instead.
                            if (drEpicaExport.Tag != null)
                            {
                                {
                                    Color vKliClr = Color.Empty;
                                    try
                                    {
                                        if (drEpicaExport.Tag is Color)
                                        {
                                            vKliClr = (Color)drEpicaExport.Tag;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    try
                                    {
                                        // The range covers this single row, so the outer loop runs
                                        // once. The inner loop covers columns 0 to Count-1 of the
                                        // column data.
                                        XLCellRange xRows = new XLCellRange(rbStartDataGrid, rbStartDataGrid, 0, DGV_COLUMNS_DATA.Count - 1);
                                        XLStyle st = null;
                                        for (int xIndex = xRows.RowFrom; xIndex <= xRows.RowTo; xIndex++)
                                        {
                                            for (int xCol = 0; xCol <= DGV_COLUMNS_DATA.Count - 1; xCol++)
                                            {
                                                // Each cell's current style is cloned so its font,
                                                // format and alignment survive and only the back
                                                // colour changes.
                                                st = sheet[xIndex, xCol].Style.Clone();

                                                st.BackColor = vKliClr;

                                                sheet[xIndex, xCol].Style = st;
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    finally
                                    {

                                    }
                                }
                            }

                            // Moves to the next sheet row and resets the column cursor for the
                            // next grid row.
                            rbStartDataGrid++;
                            columnIndex = 0;
                        }

                        #endregion

                        #endregion

                        #region BODY Export ( punjenje sheta sa podacima 2 OVERALL )  
                        // Leaves one empty row between the last body row and the totals row.
                        rbStartDataGrid++;

                        columnIndex = 0;

                        // A second event lets handlers supply a separate totals grid and optional
                        // label ranges, or cancel the totals row.
                        EpH_InitExportTotalEventArgs epInitExportTotalArgs = new EpH_InitExportTotalEventArgs(false, null, null, new List<EpH_ExcelRange_Data>(), null, new object[0]);

                        OnEpH_InitExportTotal(new object(), epInitExportTotalArgs);

                        // The totals row is skipped when a handler cancels or supplies no grid.
                        if (!epInitExportTotalArgs.EpH_Cancel)
                        {
                            if (epInitExportTotalArgs.EpH_DGV != null)
                            {
                                try
                                {
                                    // Requires a data source and at least one row. Only row 0 of
                                    // the totals grid is read.
                                    if (epInitExportTotalArgs.EpH_DGV.DataSource != null)
                                    {
                                        if (epInitExportTotalArgs.EpH_DGV.Rows.Count > 0)
                                        {


                                            // The totals row is 440 twips high.
                                            sheet.Rows[rbStartDataGrid].Height = 440;

                                            foreach (DataGridViewColumn dgvcEpicaExport in epInitExportTotalArgs.EpH_DGV.Columns)
                                            {

                                                if (dgvcEpicaExport.Visible == false)
                                                {
                                                    continue;
                                                }

                                                // Columns whose DataPropertyName contains
                                                // "grouping", "group", "expand" or "visible"
                                                // (compared in lower case) are skipped along with
                                                // hidden ones. Totals columns are counted on their
                                                // own, so they line up with body columns only when
                                                // the remaining columns match the body's visible
                                                // columns in order.
                                                if (dgvcEpicaExport.DataPropertyName.ToLower().Contains("grouping".ToLower()) == true)
                                                {
                                                    continue;
                                                }

                                                if (dgvcEpicaExport.DataPropertyName.ToLower().Contains("group".ToLower()) == true)
                                                {
                                                    continue;
                                                }

                                                if (dgvcEpicaExport.DataPropertyName.ToLower().Contains("expand".ToLower()) == true)
                                                {
                                                    continue;
                                                }

                                                if (dgvcEpicaExport.DataPropertyName.ToLower().Contains("Visible".ToLower()) == true)
                                                {
                                                    continue;
                                                }




                                                // The default value is the formatted text of row 0,
                                                // which is what the fallback branch writes.
                                                exportVal = epInitExportTotalArgs.EpH_DGV[dgvcEpicaExport.Index, 0].FormattedValue.ToString();


                                                // Any EpH_ExportToAnyTagState tag is treated as a
                                                // decimal total. Blank string-formatted values
                                                // become "", and the grid column's format is applied
                                                // on a clone.
                                                if (dgvcEpicaExport.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                                {
                                                    exportVal = AspExt.AspToDecimal(epInitExportTotalArgs.EpH_DGV.Rows[0].Cells[dgvcEpicaExport.Index].FormattedValue);

                                                    // The back colour is set on the shared ST_TOTAL_D
                                                    // instance itself. Every cell given that style, here
                                                    // and anywhere later, uses LightYellow.
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;

                                                    sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;

                                                    exportVal = AspExt.AspToDecimal(epInitExportTotalArgs.EpH_DGV.Rows[0].Cells[dgvcEpicaExport.Index].FormattedValue);

                                                    try
                                                    {
                                                        if (epInitExportTotalArgs.EpH_DGV.Rows[0].Cells[dgvcEpicaExport.Index].FormattedValueType == typeof(string))
                                                        {
                                                            if (epInitExportTotalArgs.EpH_DGV.Rows[0].Cells[dgvcEpicaExport.Index].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                            {
                                                                exportVal = "";
                                                            }
                                                            else
                                                            {
                                                                exportVal = AspExt.AspToDecimal(epInitExportTotalArgs.EpH_DGV.Rows[0].Cells[dgvcEpicaExport.Index].FormattedValue);
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {

                                                    }

                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;
                                                    sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;

                                                    XLStyle stDec = sheet[rbStartDataGrid, columnIndex].Style.Clone();
                                                    stDec.Format = dgvcEpicaExport.DefaultCellStyle.Format;
                                                    sheet[rbStartDataGrid, columnIndex].Style = stDec;
                                                }
                                                else if (dgvcEpicaExport.ValueType == typeof(Int16))
                                                {
                                                    // Integer totals use ST_TOTAL_N. Its shared instance
                                                    // is likewise set to LightYellow before assignment.
                                                    exportVal = AspExt.AspToInt16(epInitExportTotalArgs.EpH_DGV.Rows[0].Cells[dgvcEpicaExport.Index].FormattedValue);
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N.BackColor = Color.LightYellow;
                                                    sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (dgvcEpicaExport.ValueType == typeof(Int32))
                                                {
                                                    exportVal = AspExt.AspToInt32(epInitExportTotalArgs.EpH_DGV.Rows[0].Cells[dgvcEpicaExport.Index].FormattedValue);
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N.BackColor = Color.LightYellow;
                                                    sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (dgvcEpicaExport.ValueType == typeof(Int64))
                                                {
                                                    exportVal = AspExt.AspToInt64(epInitExportTotalArgs.EpH_DGV.Rows[0].Cells[dgvcEpicaExport.Index].FormattedValue);
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N.BackColor = Color.LightYellow;
                                                    sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (dgvcEpicaExport.ValueType == typeof(decimal))
                                                {
                                                    // Decimal totals without a tag use ST_TOTAL_D and
                                                    // keep that style's own format.
                                                    exportVal = AspExt.AspToDecimal(epInitExportTotalArgs.EpH_DGV.Rows[0].Cells[dgvcEpicaExport.Index].FormattedValue);
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;
                                                    sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;
                                                }
                                                else if (dgvcEpicaExport.ValueType == typeof(bool))
                                                {
                                                    // Bool, DateTime and TimeSpan totals are written as
                                                    // empty cells with the plain total style.
                                                    exportVal = "";
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                    sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else if (dgvcEpicaExport.ValueType == typeof(DateTime))
                                                {
                                                    exportVal = "";
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                    sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else if (dgvcEpicaExport.ValueType == typeof(TimeSpan))
                                                {
                                                    exportVal = "";
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                    sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else
                                                {
                                                    // Any other type keeps the formatted text from row
                                                    // 0.
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                    sheet[rbStartDataGrid, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                }

                                                sheet[rbStartDataGrid, columnIndex].Value = exportVal;

                                                columnIndex++;

                                            }



                                            // Total label
                                            // Ukoliko je setovan range data retke, vrši se export za Total ranges, ukoliko ne - samo original total 
                                            XLCellRange cellTotalHeaderRange = null;
                                            // With label ranges, each range is merged in the
                                            // totals row, using ROW_FROM as the first column and
                                            // ROW_TO as the last, and RANGE_TEXT goes in its first
                                            // cell. Without ranges, column 0 gets "Total :".
                                            if (epInitExportTotalArgs.EpH_RANGE_DATA.Count > 0)
                                            {
                                                foreach (EpH_ExcelRange_Data xTotalRange in epInitExportTotalArgs.EpH_RANGE_DATA)
                                                {
                                                    cellTotalHeaderRange = new XLCellRange(rbStartDataGrid, rbStartDataGrid, xTotalRange.ROW_FROM, xTotalRange.ROW_TO);
                                                    // ST_TOTAL is changed in place: format cleared, left
                                                    // alignment, LightYellow. Every cell that already
                                                    // holds or later takes this shared instance sees the
                                                    // same values.
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                    cellTotalHeaderRange.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                    sheet.MergedCells.Add(cellTotalHeaderRange);

                                                    sheet[rbStartDataGrid, xTotalRange.ROW_FROM].Value = xTotalRange.RANGE_TEXT;
                                                }
                                            }
                                            else
                                            {
                                                cellTotalHeaderRange = new XLCellRange(rbStartDataGrid, rbStartDataGrid, 0, 0);
                                                EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                cellTotalHeaderRange.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                sheet.MergedCells.Add(cellTotalHeaderRange);

                                                sheet[rbStartDataGrid, 0].Value = "Total :";

                                            }

                                        }
                                    }
                                }
                                catch
                                {

                                }
                                finally
                                {
                                    // Runs even when reading the totals grid throws, so the footer
                                    // always starts on the row after the totals row whenever a
                                    // totals grid was supplied.
                                    rbStartDataGrid++;
                                    columnIndex = 0;
                                }
                            }

                        }



                        #endregion

                        #region  ==== Punjenje Report footera ======


                        // Footer ranges are placed relative to the row after the totals. For
                        // example, with newFooterRow 40, ROW_FROM 1, ROW_TO 2 and columns 0 to 3,
                        // rows 41 to 42 are merged and the text goes in cell (41,0).
                        if (startExportEventArgs.XCustomFormat.XCustomReportFooterRange.Count > 0)
                        {
                            int newFooterRow = rbStartDataGrid; // Plus maksimalna Start Row

                            // All footer ranges share one clone of the regular text style, centred
                            // both ways, so the shared ST_REGULAR_T is not changed.
                            XLStyle gridRpFooterStyleOut = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T.Clone();
                            gridRpFooterStyleOut.AlignHorz = XLAlignHorzEnum.Center;
                            gridRpFooterStyleOut.AlignVert = XLAlignVertEnum.Center;

                            foreach (EpH_ExcelRangeCustom_Data xAppendAfterRange in startExportEventArgs.XCustomFormat.XCustomReportFooterRange)
                            {
                                XLCellRange cellFooterRangeOut = new XLCellRange(newFooterRow + xAppendAfterRange.ROW_FROM, newFooterRow + xAppendAfterRange.ROW_TO, xAppendAfterRange.COLUMN_FROM, xAppendAfterRange.COLUMN_TO);
                                cellFooterRangeOut.Style = gridRpFooterStyleOut;
                                sheet.MergedCells.Add(cellFooterRangeOut);

                                sheet[newFooterRow + xAppendAfterRange.ROW_FROM, xAppendAfterRange.COLUMN_FROM].Value = xAppendAfterRange.RANGE_TEXT;
                            }
                        }





                        #endregion

                        #region Punjenje Zaglavlja u Excel ( u opsegu tri reda za poziv procedure - for( i = max(i) .. i < max(i) + broj redova zaglavlft ); i++)
                        int rowpositionStart = 0;

                        // The header rows are filled only now, after the body. They go into the
                        // space reserved by the offsets computed at the start.
                        if (startExportEventArgs.EpH_ExportSaZaglavljemDokumenta == true)
                        {
                            #region override CellRange

                            // 13.07.2016. Excel za header  u zaglavlju
                            for (int i = rowpositionStart; i <= rbStartRowFilterDataHeader - 1; i++)
                            {
                                // Every row above the column header block is merged across all
                                // exported columns, so header text written in column 0 spans the
                                // table width.
                                XLCellRange cellTitle = new XLCellRange(i, i, 0, DGV_COLUMNS_DATA.Count - 1);
                                sheet.MergedCells.Add(cellTitle);
                            }



                            #endregion



                            #region Header Dokumenta - punjenje vrednosti i konfiguracija 

                            // Ukoliko je ispunjen uslov dodatnog Report hedera - push Company info lines down

                            int sy = 0;

                            // Custom header lines fill rows from 0 with ST_HEADER_0. sy then
                            // becomes Count+1, which is the title row and matches the Count+2
                            // start reserved for the filter lines.
                            if (startExportEventArgs.XCustomFormat.XCustomReportHeader.Count > 0)
                            {
                                foreach (string xHeader in startExportEventArgs.XCustomFormat.XCustomReportHeader)
                                {
                                    sheet[sy, 0].Value = xHeader;
                                    sheet[sy, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;
                                    sy++;
                                }

                                sy = startExportEventArgs.XCustomFormat.XCustomReportHeader.Count; // FileName
                                sy++; // Kompanijski racun

                            }
                            else
                            {
                                // Without custom lines, rows 0 to 2 hold the active company's
                                // name, address and place. The title goes in row 4, leaving row 3
                                // empty.
                                sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                                sheet[0, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                                sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                                sheet[1, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                                sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                                sheet[2, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                                sy = sy + 4; // Kompanijski logo
                            }




                            // The document title is the file name with its first letter made upper
                            // case, styled ST_HEADER_N.
                            sheet[sy, 0].Value = nazivDokumenta.EpH_ToUpperFirstLetter();
                            sheet[sy, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_N;
                            // rbStartDataGrid is reused here as a write cursor. The body is
                            // already written, so the filter lines fill the rows reserved for them
                            // from rbStartRowReportHeader.
                            rbStartDataGrid = rbStartRowReportHeader;

                            if (startExportEventArgs.EpH_REDOVI_ZAGLAVLJA.Count > 0)
                            {
                                for (int xHD = 0; xHD < startExportEventArgs.EpH_REDOVI_ZAGLAVLJA.Count; xHD++)
                                {
                                    sheet[rbStartDataGrid, 0].Value = startExportEventArgs.EpH_REDOVI_ZAGLAVLJA[xHD].ToString();
                                    // The first filter line is styled ST_HEADER_N1 and the rest
                                    // ST_HEADER_0.
                                    sheet[rbStartDataGrid, 0].Style = (xHD == 0) ? EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_N1 : EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;
                                    rbStartDataGrid++;
                                }
                            }
                            #endregion
                        }
                        #endregion

                        #region Formatirati DGV koloand za Export kao i množenje sa Column width

                        columnIndex = 0;
                        // Every row of the column header block gets RowZaglavljaHeight*20 twips.
                        // For example, 23 points become 460.
                        for (int i = rbStartRowFilterDataHeader; i <= rbStartRowFilterDataHeader + (RBroj_ZaglavljaTable - 1); i++)
                        {
                            sheet.Rows[i].Height = RowZaglavljaHeight * 20;
                        }

                        XLCellRange cellHeaderRange = null;

                        // One pass for each column data entry. columnIndex is the sheet column of
                        // that entry and sets its header cells and width.
                        foreach (EpH_DGV_Columns_Data xColumn in DGV_COLUMNS_DATA)
                        {
                            #region Collapse header cells with style for collapsed header cells

                            // These columns head a collapsible group. They get a group title row
                            // spanning the group, plus their own header cell below it.
                            if (xColumn.COLLAPSE_FROM_TO_LIST.Count > 0)
                            {
                                XLStyle stCollapseHeader = EpH_ExportToAny.GetHeaderStyle(
                                    xColumn.COLUMN_INDEX, c1ExcelFile);

                                int startHeaderCollapseBoxRow = 0;


                                try
                                {
                                    // The index of the first non-empty entry in HEADER_LINES is
                                    // the row offset of the group title. If all entries are empty,
                                    // First throws, the catch swallows it and the offset stays 0.
                                    IEnumerable<int> rrFGF = xColumn.HEADER_LINES
                                   .Select((v, i) => new { Index = i, Value = v }).Where(p => p.Value != "")
                                   .Select(p => p.Index);

                                    if (rrFGF != null)
                                    {
                                        startHeaderCollapseBoxRow = rrFGF.First();
                                    }


                                }
                                catch
                                {

                                }




                                // The group title row is merged from Column_ID to the last entry
                                // of COLLAPSE_FROM_TO_LIST. Every cell in that span gets the
                                // header style and the chosen header line.
                                cellHeaderRange = new XLCellRange(rbStartRowFilterDataHeader + startHeaderCollapseBoxRow, rbStartRowFilterDataHeader + startHeaderCollapseBoxRow, xColumn.Column_ID, xColumn.COLLAPSE_FROM_TO_LIST[xColumn.COLLAPSE_FROM_TO_LIST.Count - 1]);
                                sheet.MergedCells.Add(cellHeaderRange);
                                // Popunjava 1st prazno slobodno polje zglavlja

                                for (int i = cellHeaderRange.RowFrom; i <= cellHeaderRange.RowTo; i++)
                                {
                                    for (int j = xColumn.Column_ID; j <= xColumn.COLLAPSE_FROM_TO_LIST[xColumn.COLLAPSE_FROM_TO_LIST.Count - 1]; j++)
                                    {
                                        sheet[i, j].Style = stCollapseHeader;
                                        sheet[i, j].Value = xColumn.HEADER_LINES.GetValue(startHeaderCollapseBoxRow);
                                    }
                                }

                                #region Collapse Header Cells
                                int RBroj_ZaglavljaTableHeaderLength = 0;

                                try
                                {
                                    // Counts the collapsible columns up to and including this one,
                                    // and the column's own header starts that many rows below the
                                    // block top. For example, one earlier collapsible column plus
                                    // this one gives 2 rows down.
                                    RBroj_ZaglavljaTableHeaderLength = DGV_COLUMNS_DATA
                                    .OfType<EpH_DGV_Columns_Data>().ToList().Where(ep => ep.Column_ID <= columnIndex && ep.CollapseExpandBox)
                                    .ToList().Count();
                                }
                                catch
                                {

                                }


                                int beginCell_CollapseHeaderRows = rbStartRowFilterDataHeader + RBroj_ZaglavljaTableHeaderLength;    // ne treba -1  

                                // The column's header cell always runs down to the last row of the
                                // header block.
                                int endCell_CollapseHeaderRows = rbStartRowFilterDataHeader + (RBroj_ZaglavljaTable - 1);


                                // Colapsuje sve Row - ve zaglavlja u jedan Row sa slobodnjm poljima
                                cellHeaderRange = new XLCellRange(beginCell_CollapseHeaderRows, endCell_CollapseHeaderRows, columnIndex, columnIndex);

                                //Popunjava prazna polja
                                stCollapseHeader = EpH_ExportToAny.GetHeaderStyle(
                                    xColumn.COLUMN_INDEX, c1ExcelFile);
                                // The column's own header is merged vertically in its column and
                                // filled with COLUMN_HEADER_TEXT.
                                sheet.MergedCells.Add(cellHeaderRange);
                                for (int i = cellHeaderRange.RowFrom; i <= cellHeaderRange.RowTo; i++)
                                {
                                    sheet[i, columnIndex].Style = stCollapseHeader;
                                    sheet[i, columnIndex].Value = xColumn.COLUMN_HEADER_TEXT;
                                }


                                // The width comes from COLUMN_WIDTH in twips, overriding the
                                // sheet's default of 2000.
                                sheet.Columns[columnIndex].Width = xColumn.COLUMN_WIDTH;

                                #region COLLAPSABLE - GROUPIN - ONLY - HIDEMODE

                                // Columns listed in COLLAPSE_FROM_TO_LIST get outline level 1, so
                                // Excel can fold them under the collapsible column.
                                if (xColumn.CollapseExpandBox == true)
                                {
                                    if (xColumn.COLLAPSE_FROM_TO_LIST.Count > 0)
                                    {
                                        for (int i = 0; i < xColumn.COLLAPSE_FROM_TO_LIST.Count; i++)
                                        {
                                            sheet.Columns[xColumn.COLLAPSE_FROM_TO_LIST[i]].OutlineLevel = 1;
                                        }
                                    }
                                }
                                #endregion


                                #endregion
                            }
                            else
                            {
                                int RBroj_ZaglavljaTableHeaderLength = 0;

                                try
                                {
                                    // Non-collapsible columns count only the earlier collapsible
                                    // columns (strictly less), so their header starts below every
                                    // group title row to their left.
                                    RBroj_ZaglavljaTableHeaderLength = DGV_COLUMNS_DATA
                                   .OfType<EpH_DGV_Columns_Data>().ToList().Where(ep => ep.Column_ID < columnIndex && ep.CollapseExpandBox)
                                   .ToList().Count();
                                }
                                catch
                                {

                                }






                                int beginCell_CollapseHeaderRows = rbStartRowFilterDataHeader + RBroj_ZaglavljaTableHeaderLength;    // ne treba -1  

                                int endCell_CollapseHeaderRows = rbStartRowFilterDataHeader + (RBroj_ZaglavljaTable - 1);


                                // Colapsuje sve Row - ve zaglavlja u jedan Row sa slobodnjm poljima
                                cellHeaderRange = new XLCellRange(beginCell_CollapseHeaderRows, endCell_CollapseHeaderRows, columnIndex, columnIndex);

                                //Popunjava prazna polja
                                XLStyle stCollapseHeader = EpH_ExportToAny.GetHeaderStyle(
                                    xColumn.COLUMN_INDEX, c1ExcelFile);

                                sheet.MergedCells.Add(cellHeaderRange);

                                for (int i = cellHeaderRange.RowFrom; i <= cellHeaderRange.RowTo; i++)
                                {
                                    sheet[i, columnIndex].Style = stCollapseHeader;
                                    sheet[i, columnIndex].Value = xColumn.COLUMN_HEADER_TEXT;
                                }


                                sheet.Columns[columnIndex].Width = xColumn.COLUMN_WIDTH;
                            }

                            #endregion

                            columnIndex++;
                        }
                        #endregion

                        #region Set header and footer REPORT ( repeated scroll )

                        // When enabled, rows 0 through the last column header row repeat at the
                        // top of every printed page.
                        if (startExportEventArgs.XCustomFormat.XRepeatReportHeader)
                        {
                            int xRepeat = rbStartRowFilterDataHeader + (RBroj_ZaglavljaTable - 1);
                            sheet.SetRangeToRepeat(0, xRepeat, 0, DGV_COLUMNS_DATA.Count);
                        }
                        #endregion




                        #region PRINT SETTINGS                      



                        // Sheets[0] is the one sheet added above. Its print settings are copied
                        // from the custom printer settings.
                        XLPrintSettings ps = c1ExcelFile.Sheets[0].PrintSettings;

                        ps.BlackAndWhite = startExportEventArgs.XCustomFormat.XPRINTER_SETTINGS.BlackAndWhite;
                        ps.Copies = startExportEventArgs.XCustomFormat.XPRINTER_SETTINGS.Copies;
                        ps.MarginTop = startExportEventArgs.XCustomFormat.XPRINTER_SETTINGS.MarginTop;
                        // When the footer is printed, the bottom margin is fixed at 0.75 to make
                        // room for it. Otherwise the configured margin is used.
                        ps.MarginBottom = startExportEventArgs.XCustomFormat.XPrintFooter ? 0.75 : startExportEventArgs.XCustomFormat.XPRINTER_SETTINGS.MarginBottom;

                        ps.MarginLeft = startExportEventArgs.XCustomFormat.XPRINTER_SETTINGS.MarginLeft;
                        ps.MarginRight = startExportEventArgs.XCustomFormat.XPRINTER_SETTINGS.MarginRight;

                        ps.Landscape = startExportEventArgs.XCustomFormat.XPRINTER_SETTINGS.Landscape;
                        ps.CenterHorizontal = startExportEventArgs.XCustomFormat.XPRINTER_SETTINGS.CenterHorizontal;
                        ps.ScalingFactor = startExportEventArgs.XCustomFormat.XPRINTER_SETTINGS.ScalingFactor;
                        ps.StartPage = startExportEventArgs.XCustomFormat.XPRINTER_SETTINGS.StartPage;

                        // Uses Excel footer codes: &L starts the left section and &R the right,
                        // each holding a caption looked up by key. With the footer off, the footer
                        // is empty.
                        ps.Footer = startExportEventArgs.XCustomFormat.XPrintFooter ? "&L" + BazneFunkcije.bfMojCaption("8171") + "&R" + BazneFunkcije.bfMojCaption("9174") : "";


                        #endregion

                        #region Snimanje dokumenta

                        #region 1. Global
                        // The flag is set to true, so every save branch uses .xlsx and offers only
                        // the xlsx filter.
                        bool Is2010XLkompatibilty = true;

                        #endregion



                        #region 2. Eksport u TEM folder
                        // Temp-folder mode saves without any dialog and does not open the file.
                        if (startExportEventArgs.EpH_BezDialogaDirektnoUtempFolder == true)
                        {
                            string sourceTempFolder = Path.GetTempPath();

                            string ext = ".xlsx";
                            if (Is2010XLkompatibilty == false)
                            {
                                ext = ".xls";
                            }

                            // The file name is the export name, then " - ", then a "dd.MM.yyyy
                            // HH:mm:ss" timestamp passed through
                            // EpH_RemoveInvalidFilePathCharacters with "_", then the extension.
                            string fName = startExportEventArgs.EpH_FILE_NAME + " - " + (System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")).EpH_RemoveInvalidFilePathCharacters("_") + ext;


                            // Path.GetTempPath returns a path ending in a directory separator, so
                            // plain concatenation gives a full file path.
                            string tempPath = sourceTempFolder + fName;
                            try
                            {
                                c1ExcelFile.Save(tempPath);
                                path = tempPath;
                            }
                            catch (Exception ex)
                            {
                                // This exact library message is swapped for the localized info
                                // message 6829. Any other failure shows its raw message. Both
                                // return false.
                                if (ex.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }

                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }
                        }
                        #endregion

                        #region 3. Eksport Dialog sa opcijama Save dialoga
                        else
                        {
                            // The dialog is created in every non-temp branch and disposed in the
                            // finally block, even in the branch that never shows it.
                            SaveFileDialog sd = new SaveFileDialog();
                            try
                            {
                                sd.InitialDirectory = PUTANJA_ZA_EXPORT;
                                // The default file name uses the same timestamped pattern as temp
                                // mode, without the extension.
                                sd.FileName = startExportEventArgs.EpH_FILE_NAME + " - " + (System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")).EpH_RemoveInvalidFilePathCharacters("_");

                                string ext = ".xlsx";
                                if (Is2010XLkompatibilty == false)
                                {
                                    sd.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                                    ext = ".xls";
                                }
                                else
                                {
                                    sd.Filter = "Excel 2010|*.xlsx";
                                }

                                sd.FilterIndex = 1;



                                #region a) Bez otvaranja xls dokumenta
                                // Shows the dialog and saves to the chosen file without opening
                                // it. Cancelling writes nothing but the method still returns true.
                                if (startExportEventArgs.EpH_BezOtvaranjaExportovanogDokumenta == true)
                                {
                                    if (sd.ShowDialog() == DialogResult.OK)
                                    {

                                        try
                                        {
                                            c1ExcelFile.Save(sd.FileName);
                                            path = sd.FileName;
                                        }
                                        catch (Exception ex)
                                        {
                                            if (ex.Message == "Failed to create storage file.")
                                            {
                                                PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            }

                                            PorukaDlg.PrikaziGresku(ex.Message);
                                            return false;
                                        }
                                    }
                                }
                                #endregion

                                else
                                {
                                    #region b) Sa otvaranje dokumenta bez Dialoga
                                    // No dialog is shown. The file is saved to PUTANJA_ZA_EXPORT +
                                    // "\\" + the preset dialog file name + extension, and then
                                    // opened.
                                    if (startExportEventArgs.EpH_OpenExcelAutomatically == true)
                                    {
                                        try
                                        {
                                            string fNameEpicaBokEvo = PUTANJA_ZA_EXPORT + "\\" + sd.FileName + ext;
                                            c1ExcelFile.Save(fNameEpicaBokEvo);
                                            path = fNameEpicaBokEvo;

                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(fNameEpicaBokEvo);
                                        }
                                        catch (Exception ex)
                                        {
                                            if (ex.Message == "Failed to create storage file.")
                                            {
                                                PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            }

                                            PorukaDlg.PrikaziGresku(ex.Message);
                                            return false;
                                        }

                                    }
                                    #endregion

                                    #region c) Sa otvaranje dokumenta uz Dialog
                                    else
                                    {
                                        // Shows the dialog, saves, then asks question 6915. Yes
                                        // opens the file, and No shows an information message
                                        // built from texts 4 and 4389.
                                        if (sd.ShowDialog() == DialogResult.OK)
                                        {

                                            try
                                            {
                                                c1ExcelFile.Save(sd.FileName);
                                                path = sd.FileName;
                                            }
                                            catch (Exception ex)
                                            {
                                                if (ex.Message == "Failed to create storage file.")
                                                {
                                                    PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                    return false;
                                                }

                                                PorukaDlg.PrikaziGresku(ex.Message);
                                                return false;
                                            }

                                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                            {

                                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(sd.FileName);
                                            }
                                            else
                                            {
                                                EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.Ok, EpMessageBoxIcon.Information);
                                            }
                                        }
                                    }
                                    #endregion
                                }
                            }
                            finally
                            {
                                sd.Dispose();
                            }
                        }
                        #endregion


                        #endregion

                        // Also reached when the user cancels a dialog. In that case path is still
                        // empty when OnEpH_StopExport receives it.
                        uspesno = true;
                    }
                    #endregion

                    #endregion
                }
                catch (Exception ex)
                {
                    // Any exception not handled inside shows its message and leaves uspesno false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Always raised, after success, early returns and exceptions alike, with
                    // !uspesno as the failure flag and the saved path or an empty string.
                    OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!uspesno, path));
                }
                return uspesno;
            }
        }
    }
}
