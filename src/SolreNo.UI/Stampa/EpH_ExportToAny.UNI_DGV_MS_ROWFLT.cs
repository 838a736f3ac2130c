/*
 * Exports a DataGridView to an .xlsx workbook with one sheet per entry of a multi-sheet list, each
 * sheet showing the grid's rows through that entry's row filter. A start event lets handlers fill
 * the shared export arguments, such as columns, header lines, grouping and extra data. The source
 * table is copied and the grid rebound to the copy. Per sheet, the filter is applied, data rows
 * and an optional totals row from a second event are written, then the title block and column
 * headers above them. The book is saved through a dialog or a fixed path, the original binding is
 * restored, and a stop event reports the outcome.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BibliotekaKlasa;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {
            /// <summary>
            /// Returns true once the workbook has been built and the save step has finished.
            /// Returns false when the start handler supplies no multi-sheet list, when a cell
            /// export or a save fails, or when an exception reaches the outer catch. Every path,
            /// including the early returns, runs the finally blocks that restore the grid's data
            /// source and raise the stop event.
            /// </summary>
            public Boolean EpH_ExportExcel_UNI_DGV_MS_ROWFLT()
            {
                // Becomes true only after every sheet is built and the save step is done; the stop
                // event receives its negation as the cancel flag.
                Boolean ExportResult = false;
                // Stays empty unless a save succeeds; it is the path handed to the stop event.
                String FilePath = "";
                String columnComment = "";
                Boolean result;

                // The outer try/finally makes OnEpH_StopExport fire for every outcome, including
                // the early return false paths further in.
                try
                {
                    // This try catches whatever is not handled closer in and shows its message. An
                    // example is a handler leaving EpH_DODATNI_PODACI empty. ExportResult then
                    // stays false.
                    try
                    {
                        // A single book collects every sheet and is saved only once, after all
                        // sheets are filled.
                        C1.C1Excel.C1XLBook ExcelBook = new C1.C1Excel.C1XLBook();
                        // Excel2007 mode writes the Open XML format, which matches the .xlsx
                        // suffix and filter used when saving.
                        ExcelBook.CompatibilityMode = C1.C1Excel.CompatibilityMode.Excel2007;
                        // Clearing the initial sheets makes Sheets.Count equal to the number of
                        // sheets added below. The naming code uses that count as the index into
                        // SheetNames and as the number in the 'SheetN' fallback.
                        ExcelBook.Sheets.Clear();

                        // Defaults for the count and height of the column-header rows. They go
                        // into the event arguments and are read back from there for each sheet, so
                        // a start handler may change them.
                        int BrojRedovaZaglavlja = 1;
                        int RowZaglavljaHeight = 23;

                        // These arguments go to the start handler, which is expected to fill them
                        // in. From here on, columns, header lines, grouping, file name, flags and
                        // extra data are read from this object, not from local values. The extra
                        // data starts as an empty array.
                        var EpH_event_args = new EpH_StartExportEventArgs(
                            EXPORT_TYPE
                            , EpH_ExportMethodName
                            , false
                            , null
                            , null
                            , NASLOV_IZVESTAJA
                            , ""
                            , new List<String>()
                            , new List<EpH_DGV_Columns_Data>()
                            , DGV
                            , null
                            , BrojRedovaZaglavlja
                            , RowZaglavljaHeight
                            , new Object[] { }
                            , "," //EpH_DecimalSeparator
                            , "," //EpH_NegativityRepresentation
                            , false
                            , true
                            , false
                            , false
                                              );

                        // Handlers run here, before anything is read back, so everything taken
                        // from EpH_event_args below reflects what they set. Element 0 of
                        // EpH_DODATNI_PODACI is read without a guard. If the array stays empty,
                        // the index throws and the outer catch shows the error.
                        OnEpH_StartExport(new object(), EpH_event_args);
                        // Called with this book before any EpH_StylesUNI style is assigned to a
                        // cell. The same style objects are then shared by all sheets.
                        EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(ExcelBook);

                        String sheetName = "";

                        // Element 0 must be an EpH_MultiSheetList for anything to be exported. An
                        // object of another type becomes null through the as-cast. The sheet loop
                        // and the save are then skipped, and the method returns false.
                        EpH_MultiSheetList p_MultiSheets = ((object[])EpH_event_args.EpH_DODATNI_PODACI)[0] as EpH_MultiSheetList;

                        System.Collections.Generic.List<String> SheetNames = new System.Collections.Generic.List<String>();
                        // Element 1 is optional. If the array has only one element, the index
                        // throws, and the empty catch keeps this empty list, so names come from
                        // each entry's SHEET_NAME. If element 1 holds something other than a
                        // List<String>, the as-cast sets SheetNames to null.
                        try
                        {
                            SheetNames = ((object[])EpH_event_args.EpH_DODATNI_PODACI)[1] as System.Collections.Generic.List<String>;
                        }
                        catch { }

                        // The grid's current binding is captured here. The finally block rebinds
                        // the grid to it after the grid has been pointed at the copy and filtered.
                        var SourceData = EpH_event_args.EpH_DGV.DataSource;
                        // Stays an empty table if the data source is none of the kinds handled
                        // below; the sheets then get no data rows.
                        System.Data.DataTable dt4Source = new System.Data.DataTable();
                        // Each branch takes a Copy of the underlying table, structure and rows.
                        // Setting row filters and rebinding therefore never touches the table the
                        // caller's grid was bound to. A DataView contributes its whole Table, not
                        // only the rows it currently shows.
                        if (DGV.DataSource is System.Data.DataTable)
                        {
                            dt4Source = ((System.Data.DataTable)DGV.DataSource).Copy();
                        }
                        else if (DGV.DataSource is System.Data.DataView)
                        {
                            dt4Source = ((System.Data.DataView)DGV.DataSource).Table.Copy();
                        }
                        else if (DGV.DataSource is BindingSource)
                        {
                            var TrueDataSource = DGV.DataSource;
                            // A BindingSource may wrap another BindingSource. The loop unwraps
                            // until it reaches the first data source that is not a BindingSource.
                            while (TrueDataSource is BindingSource)
                            {
                                TrueDataSource = ((BindingSource)TrueDataSource).DataSource;
                            }
                            if (TrueDataSource is System.Data.DataTable)
                            {
                                dt4Source = ((System.Data.DataTable)TrueDataSource).Copy();
                            }
                            else if (TrueDataSource is System.Data.DataView)
                            {
                                dt4Source = ((System.Data.DataView)TrueDataSource).Table.Copy();
                            }
                            else if (TrueDataSource is DataSet)
                            {
                                // For a DataSet behind a BindingSource, the table is chosen by the
                                // outermost BindingSource's DataMember, not by any inner one's.
                                DataTable dtTrueDataSource = ((DataSet)TrueDataSource).Tables[((BindingSource)DGV.DataSource).DataMember];
                                dt4Source = dtTrueDataSource.Copy();
                            }
                        }
                        else if (DGV.DataSource is System.Data.DataSet)
                        {
                            // A grid bound directly to a DataSet picks its table by the grid's own
                            // DataMember.
                            DataTable dtTrueDataSource = ((DataSet)DGV.DataSource).Tables[DGV.DataMember];
                            dt4Source = dtTrueDataSource.Copy();
                        }

                        // Without a multi-sheet list nothing below runs: no sheet is built,
                        // nothing is saved, and ExportResult stays false.
                        if (p_MultiSheets != null)
                        {
                            // This try/finally surrounds all sheets and the save. It makes sure
                            // the grid is rebound to SourceData, also when a cell export or a save
                            // returns false early.
                            try
                            {
                            // Each entry becomes one sheet. All sheets read the same copied table
                            // and differ only by ROW_FILTER and name.
                            foreach (EpH_MultiSheetObject msliReport in p_MultiSheets)
                            {
                                // The column list is deep-cloned per sheet. Columns added for one
                                // sheet therefore do not pile up in the shared event arguments,
                                // and each sheet starts from what the start handler supplied.
                                var newEpH_COLUMNS_DATA = EpExtendedMethodes.EpH_DeepClone(EpH_event_args.EpH_COLUMNS_DATA);

                                // Counts visible columns as they are written. It is both the sheet
                                // column index and the index into newEpH_COLUMNS_DATA, so both
                                // must list the visible columns in the same order.
                                Int32 sEpH_Export_Column_ID = 0;
                                String sFilePath = "";

                                BrojRedovaZaglavlja = EpH_event_args.EpH_BrojRedovaZaglavlja;
                                RowZaglavljaHeight = EpH_event_args.EpH_RowZaglavljaHeight;

                                // Row layout: five rows for the three company lines and the title,
                                // then the header lines plus one spare row, then the column-header
                                // rows, then data. For example, two header lines give
                                // RedovaZaglavlja 3 and sStartPointTable 8; with one column-header
                                // row, data starts at row 9.
                                int RedoviIznad = 5;
                                int RedovaZaglavlja = EpH_event_args.EpH_REDOVI_ZAGLAVLJA.Count + 1;
                                int sStartPointTable = RedoviIznad + RedovaZaglavlja;
                                int sStartPointData = sStartPointTable + BrojRedovaZaglavlja;
                                int row = sStartPointTable + BrojRedovaZaglavlja;

                                // The sheet title defaults to the export file name. It is replaced
                                // by the sheet name when SheetNames supplies one.
                                sFilePath = EpH_event_args.EpH_FILE_NAME;

                                sheetName = "";

                                // Names from SheetNames are taken by position. The first sheet
                                // uses index 0 because Sheets.Count is still 0, the second uses
                                // index 1, and so on. When the list runs short, the index throws
                                // and the sheet falls back to 'Sheet' plus its one-based number,
                                // e.g. 'Sheet3' for the third sheet; the title then keeps the file
                                // name.
                                if (SheetNames.Count > 0)
                                {
                                    try
                                    {
                                        sheetName = SheetNames[ExcelBook.Sheets.Count].ToString();
                                        sFilePath = sheetName;
                                    }
                                    catch
                                    {
                                        sheetName = "Sheet" + (ExcelBook.Sheets.Count + 1);
                                    }
                                }
                                else
                                {
                                    // Without SheetNames, each entry's SHEET_NAME is used. A blank
                                    // name falls back to the numbered 'SheetN' name.
                                    sheetName = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(msliReport.SHEET_NAME.ToString()) ? "Sheet" + (ExcelBook.Sheets.Count + 1) : msliReport.SHEET_NAME.ToString();
                                }
                                // Names are cut to their first 30 characters before the sheet is
                                // added, within Excel's 31-character limit for sheet names. The
                                // title row still shows the full name.
                                if (sheetName.Length > 30)
                                {
                                    sheetName = sheetName.Substring(0, 30);
                                }
                                C1.C1Excel.XLSheet sheet = ExcelBook.Sheets.Add(sheetName);
                                // Base width for every column. Each header column later sets its
                                // own width from COLUMN_WIDTH.
                                sheet.DefaultColumnWidth = 2000;

                                // Column data are built here only when the start handler supplied
                                // none. They come from the list-level SHEET_COLUMNS, so every
                                // sheet gets the same column set. Hidden columns are skipped
                                // without advancing the column counter.
                                if (newEpH_COLUMNS_DATA.Count == 0)
                                {
                                    if (msliReport != null)
                                    {
                                        foreach (DataGridViewColumn _oc in p_MultiSheets.SHEET_COLUMNS)
                                        {
                                            var _oc1 = _oc;
                                            if (!_oc1.Visible)
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                newEpH_COLUMNS_DATA.Add(new EpH_DGV_Columns_Data(_oc1));
                                                if (_oc1.HeaderCell is IEpDGV_ColumnHeaderCell)
                                                {
                                                    // A header cell that carries comment text adds a
                                                    // cell comment on this sheet's column-header row, at
                                                    // the column's export position.
                                                    columnComment = ((IEpDGV_ColumnHeaderCell)_oc1.HeaderCell).EpKomentarKolone;
                                                    if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(columnComment))
                                                    {
                                                        // The comment box height grows with the line count
                                                        // plus one. A two-line comment gives 3 × 220 + 320 =
                                                        // 980, and the width is fixed at 5000. The split
                                                        // also counts an empty trailing line.
                                                        int linijaKomentara = columnComment.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None).Count() + 1;
                                                        sheet.Comments.Add(sStartPointTable, sEpH_Export_Column_ID, _oc1.HeaderText, columnComment, true);
                                                        // The comment just added is the last one in the
                                                        // collection. Its box keeps its position and only
                                                        // gets the new size.
                                                        sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle 
                                                            = new System.Drawing.Rectangle(
                                                                sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X
                                                                , sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y
                                                                , 5000
                                                                , linijaKomentara * 220 + 320
                                                                                                                             );
                                                    }
                                                }
                                                sEpH_Export_Column_ID++;
                                            }
                                        }
                                    }
                                }

                                Object val = null;
                                // StyleGrouping chooses between the regular style (value 0) and
                                // the bold style in every branch below. It starts at 0 for each
                                // sheet.
                                Int32 StyleGrouping = 0;

                                // Reset because the column-building loop above advanced the
                                // counter; data rows start at column 0.
                                sEpH_Export_Column_ID = 0;
                                // Holds the group number read from the current row. It stays 0
                                // when no grouping column is configured.
                                Int32 Grouping = 0;

                                Boolean rowAlreadyColorized = false;

                                // Outline summary rows sit above their detail rows. This matches
                                // the group header rows, which are written before the rows of
                                // their group.
                                sheet.OutlinesBelow = false;
                                sheet.OutlinesRight = true;

                                #region Export data

                                // Rebinds the grid to the private copy so the filter can be set on
                                // that copy's DefaultView. A grid bound to a DataTable shows its
                                // DefaultView, so the Rows loop below sees only the rows that pass
                                // this entry's ROW_FILTER. Each sheet overwrites the previous
                                // filter.
                                EpH_event_args.EpH_DGV.DataSource = dt4Source;
                                ((DataTable)EpH_event_args.EpH_DGV.DataSource).DefaultView.RowFilter = msliReport.ROW_FILTER;

                                // Rows are taken in the grid's current display order, after the
                                // filter has been applied.
                                foreach (DataGridViewRow _dgvr in EpH_event_args.EpH_DGV.Rows)
                                {
                                    // Grouping applies only when the start handler supplied group
                                    // items and named the column that holds each row's group
                                    // number.
                                    if (EpH_event_args.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                    {
                                        if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(EpH_event_args.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME))
                                        {
                                            // The group number is the cell's formatted value
                                            // converted with AspToInt32.
                                            Grouping = AspExt.AspToInt32(_dgvr.Cells[EpH_event_args.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue);
                                            if (EpH_event_args.EpH_GROUP_ROW_ITEM_LIST != null)
                                            {
                                                if (EpH_event_args.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                                {
                                                    // Group numbers below 100 take their outline level
                                                    // from the group list. Rows with 100 or more keep
                                                    // the default level.
                                                    if (Grouping < 100)
                                                    {
                                                        sheet.Rows[row].OutlineLevel = EpH_event_args.EpH_GROUP_ROW_ITEM_LIST.GetOutlineLevelByGroup(Grouping);
                                                    }
                                                }
                                            }

                                            // mId is reset for every row, so a group header always
                                            // starts in column 0.
                                            int mId = 0;
                                            // Looks up the group item whose GROUP_INDEX equals the
                                            // row's group number. A new EpH_DGV_GroupedRowItem is
                                            // passed as the fallback when none matches.
                                            EpH_DGV_GroupedRowItem _item =
                                                    EpExtendedMethodes.EpH_FirstOrDefault<EpH_DGV_GroupedRowItem>(
                                                        EpH_event_args.EpH_GROUP_ROW_ITEM_LIST,
                                                            p =>
                                                                AspExt.AspToInt32(_dgvr.Cells[EpH_event_args.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME]
                                                                    .FormattedValue) == p.GROUP_INDEX,
                                                            new EpH_DGV_GroupedRowItem());
                                            // A match with a nonzero GROUP_INDEX turns this row
                                            // into a group header. The grouped column's value is
                                            // written after the item's HEADER_TEXT and ' : '. The
                                            // cell is then merged across all exported columns,
                                            // e.g. columns 0 to 5 for six columns.
                                            if (_item.GROUP_INDEX != 0)
                                            {
                                                sheet[row, mId].Value = _item.HEADER_TEXT + " : " +
                                                                             _dgvr.Cells[_item.GROUPED_COLUMN_NAME].FormattedValue.ToString();
                                                var cr11 = new C1.C1Excel.XLCellRange(row, row, mId, (newEpH_COLUMNS_DATA.Count - 1));
                                                sheet.MergedCells.Add(cr11);

                                                // Every cell of the merged range gets the group
                                                // style so the fill covers the whole width.
                                                // ST_TOP_GRP is used for group index 100,
                                                // ST_TOP1_GRP otherwise.
                                                for (Int32 i = 0; i <= (newEpH_COLUMNS_DATA.Count - 1); i++)
                                                {
                                                    sheet[row, i].Style = (_item.GROUP_INDEX == 100) ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP;
                                                }
                                                // The header takes up one sheet row. The continue
                                                // skips the per-cell export, so this grid row's own
                                                // cells are not written.
                                                row++;
                                                mId++;
                                                continue;
                                            }
                                        }
                                    }

                                    // Cells are visited in column order. Hidden cells are skipped
                                    // and do not advance the column counter, which keeps it
                                    // aligned with the visible columns in newEpH_COLUMNS_DATA.
                                    foreach (DataGridViewCell _dgvc in _dgvr.Cells)
                                    {
                                        try
                                        {
                                            if (_dgvc.Visible == false)
                                            {
                                                continue;
                                            }

                                            // The default value is the formatted text. The
                                            // branches below replace it with a typed value, a mark
                                            // or an image.
                                            val = _dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue.ToString();

                                            // A non-null Tag on the column's default cell style
                                            // decides the export form first. Only untagged columns
                                            // fall through to the ValueType checks. A tag of an
                                            // unlisted type keeps the formatted text and whatever
                                            // style the cell already has.
                                            if (_dgvc.OwningColumn.DefaultCellStyle.Tag != null)
                                            {
                                                if (_dgvc.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                                {
                                                    // EpDataTypes tags keep the formatted value as the
                                                    // grid shows it and only choose a style. An
                                                    // EpDataTypes value not listed here leaves the style
                                                    // unchanged.
                                                    switch ((EpDataTypes)_dgvc.OwningColumn.DefaultCellStyle.Tag)
                                                    {
                                                        case EpDataTypes.EP_TEXT:
                                                            val = _dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue;
                                                            sheet[row, sEpH_Export_Column_ID].Style =
                                                                (StyleGrouping == 0)
                                                                    ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER
                                                                    : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                            break;
                                                        case EpDataTypes.EP_DATE:
                                                            val = _dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue;
                                                            sheet[row, sEpH_Export_Column_ID].Style =
                                                                (StyleGrouping == 0)
                                                                    ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE
                                                                    : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                                            break;
                                                        case EpDataTypes.EP_DATETIME:
                                                            val = _dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue;
                                                            sheet[row, sEpH_Export_Column_ID].Style =
                                                                (StyleGrouping == 0)
                                                                    ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATETIME
                                                                    : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATETIME;
                                                            break;
                                                        // Times keep the formatted text but are
                                                        // right-aligned. The centered text styles are cloned
                                                        // first, so the shared styles stay centered for
                                                        // other cells.
                                                        case EpDataTypes.EP_TIME:
                                                            val = _dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue;
                                                            C1.C1Excel.XLStyle TmpEP_TIME_STYLE_REGULAR = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                            TmpEP_TIME_STYLE_REGULAR.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Right;

                                                            C1.C1Excel.XLStyle TmpEP_TIME_STYLE_BOLD = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                            TmpEP_TIME_STYLE_BOLD.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Right;
                                                            sheet[row, sEpH_Export_Column_ID].Style =
                                                                (StyleGrouping == 0)
                                                                    ? TmpEP_TIME_STYLE_REGULAR
                                                                    : TmpEP_TIME_STYLE_BOLD;
                                                            break;
                                                        // Decimal tags write a number converted from the
                                                        // formatted text. The column's own Format string is
                                                        // applied to a clone of the decimal style, so the
                                                        // cell shows the grid's number format.
                                                        case EpDataTypes.EP_DECIMAL:
                                                            val = AspExt.AspToDecimal(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                            C1.C1Excel.XLStyle TmpEP_DECIMAL_STYLE_REGULAR = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                            TmpEP_DECIMAL_STYLE_REGULAR.Format = _dgvc.OwningColumn.DefaultCellStyle.Format;

                                                            C1.C1Excel.XLStyle TmpEP_DECIMAL_STYLE_BOLD = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();
                                                            TmpEP_DECIMAL_STYLE_BOLD.Format = _dgvc.OwningColumn.DefaultCellStyle.Format;

                                                            sheet[row, sEpH_Export_Column_ID].Style =
                                                                (StyleGrouping == 0)
                                                                    ? TmpEP_DECIMAL_STYLE_REGULAR
                                                                    : TmpEP_DECIMAL_STYLE_BOLD;
                                                            break;
                                                    }
                                                }
                                                else if (_dgvc.OwningColumn.DefaultCellStyle.Tag is List<Color> && _dgvc.ValueType == typeof(Boolean))
                                                {
                                                    // A color list on a Boolean column maps false to
                                                    // entry 0 and true to entry 1, so the list needs at
                                                    // least two colors. True writes BULLET_MARK; false
                                                    // writes an empty cell.
                                                    var _bVal = AspExt.AspToBoolean(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                    var _tmpColorList = _dgvc.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                    var _color = _tmpColorList[_bVal ? 1 : 0];
                                                    val = _bVal ? BULLET_MARK : "";
                                                    sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                    // The check-mark style is cloned before its font is
                                                    // enlarged by one point, bolded and recolored. The
                                                    // shared ST_CHECK_MARK is left unchanged.
                                                    C1.C1Excel.XLStyle TmpST_CHECK_MARK = sheet[row, sEpH_Export_Column_ID].Style.Clone();
                                                    TmpST_CHECK_MARK.Font = new System.Drawing.Font(TmpST_CHECK_MARK.Font.FontFamily, TmpST_CHECK_MARK.Font.Size + 1, System.Drawing.FontStyle.Bold);
                                                    TmpST_CHECK_MARK.ForeColor = _color;
                                                    sheet[row, sEpH_Export_Column_ID].Style = TmpST_CHECK_MARK;
                                                }
                                                else if (_dgvc.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                                                {
                                                    // For other value types, the integer value indexes
                                                    // the color list directly, e.g. value 2 takes the
                                                    // third color. A value outside the list throws; the
                                                    // catch around the cell shows the error and ends the
                                                    // export with false. Any positive value writes
                                                    // BULLET_MARK.
                                                    var _iVal = AspExt.AspToInt32(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                    var _tmpColorList = _dgvc.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                    var _color = _tmpColorList[_iVal];
                                                    val = _iVal > 0 ? BULLET_MARK : "";
                                                    sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                    C1.C1Excel.XLStyle TmpST_CHECK_MARK = sheet[row, sEpH_Export_Column_ID].Style.Clone();
                                                    TmpST_CHECK_MARK.Font = new System.Drawing.Font(TmpST_CHECK_MARK.Font.FontFamily, TmpST_CHECK_MARK.Font.Size + 1, System.Drawing.FontStyle.Bold);
                                                    TmpST_CHECK_MARK.ForeColor = _color;
                                                    sheet[row, sEpH_Export_Column_ID].Style = TmpST_CHECK_MARK;
                                                }
                                                else if (_dgvc.OwningColumn.DefaultCellStyle.Tag is EpH_ColorItemList)
                                                {
                                                    // An EpH_ColorItemList tag resolves the color
                                                    // through EpH_GetItem with the cell's integer value.
                                                    // The mark and font rules are the same as for the
                                                    // plain color list.
                                                    var _iVal = AspExt.AspToInt32(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                    var _tmpColorList = _dgvc.OwningColumn.DefaultCellStyle.Tag as EpH_ColorItemList;
                                                    var _colorItem = _tmpColorList.EpH_GetItem(_iVal);

                                                    var _color = _colorItem.ItemColor;
                                                    val = _iVal > 0 ? BULLET_MARK : "";
                                                    sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                    C1.C1Excel.XLStyle TmpST_CHECK_MARK = sheet[row, sEpH_Export_Column_ID].Style.Clone();
                                                    TmpST_CHECK_MARK.Font = new System.Drawing.Font(TmpST_CHECK_MARK.Font.FontFamily, TmpST_CHECK_MARK.Font.Size + 1, System.Drawing.FontStyle.Bold);
                                                    TmpST_CHECK_MARK.ForeColor = _color;
                                                    sheet[row, sEpH_Export_Column_ID].Style = TmpST_CHECK_MARK;

                                                    // When the item asks for it, its ItemColorText is
                                                    // attached to this data cell as a cell comment. The
                                                    // comment also carries the column's alternate header
                                                    // text, if the header cell provides one. The box is
                                                    // sized the same way as for header comments.
                                                    if (_colorItem.ItemColorTextAsToolTip)
                                                    {
                                                        var _alternateHeaderText = "";
                                                        if (_dgvc.OwningColumn.HeaderCell is IEpDGV_ColumnHeaderCell)
                                                        {
                                                            _alternateHeaderText = ((IEpDGV_ColumnHeaderCell)_dgvc.OwningColumn.HeaderCell).EpAlternateHeaderText;
                                                        }
                                                        var itemColor = _colorItem.ItemColorText.ToString();
                                                        if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(itemColor))
                                                        {
                                                            int linijaKomentara = itemColor.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None).Count() + 1;
                                                            sheet.Comments.Add(row, sEpH_Export_Column_ID, _alternateHeaderText, itemColor, true);
                                                            sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle 
                                                                = new System.Drawing.Rectangle(
                                                                    sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X
                                                                    , sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y
                                                                    , 5000
                                                                    , linijaKomentara * 220 + 320);
                                                        }
                                                    }
                                                }
                                                else if (_dgvc.OwningColumn.DefaultCellStyle.Tag is List<Image>)
                                                {
                                                    // An image list is indexed by the cell's integer
                                                    // value. An index outside the list is swallowed and
                                                    // leaves the cell empty.
                                                    var _iVal = AspExt.AspToInt32(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                    var _tmpColorList = _dgvc.OwningColumn.DefaultCellStyle.Tag as List<Image>;
                                                    Image _image = null;
                                                    val = "";
                                                    try
                                                    {
                                                        _image = _tmpColorList[_iVal];
                                                    }
                                                    catch { }
                                                    if (_image != null)
                                                    {
                                                        try
                                                        {
                                                            // The image is resized to the column's width,
                                                            // converted from twips to pixels, and a height of 20
                                                            // before it becomes the cell value. Any failure
                                                            // here, such as no column data at this index, leaves
                                                            // the empty string.
                                                            var _data = newEpH_COLUMNS_DATA[sEpH_Export_Column_ID];

                                                            var _width = C1.C1Excel.C1XLBook.TwipsToPixels(_data.COLUMN_WIDTH);
                                                            var _height = 20;
                                                            int tmpWidth = 0;
                                                            int tmpHeight = 0;
                                                            _image = EpH_GraphicsUtil.EpH_LoadAndResizeImage(_image, _width, _height, ref tmpWidth, ref tmpHeight);
                                                            val = _image;
                                                        }
                                                        catch { }
                                                    }
                                                    // The check-mark style is applied whether or not an
                                                    // image was found.
                                                    sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                }
                                                else if (_dgvc.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                                {
                                                    // Tag states write numbers or captions. A state not
                                                    // listed here keeps the formatted text and the
                                                    // cell's existing style.
                                                    switch ((EpH_ExportToAnyTagState)_dgvc.OwningColumn.DefaultCellStyle.Tag)
                                                    {
                                                        // Currency: the cell becomes a decimal, but a blank
                                                        // formatted string writes an empty cell instead of a
                                                        // converted value. The number style is cloned and
                                                        // given the column's Format.
                                                        case EpH_ExportToAnyTagState.EpNumberFormatCurrency:
                                                            val = AspExt.AspToDecimal(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                            try
                                                            {
                                                                if (_dgvc.FormattedValueType == typeof(String))
                                                                {
                                                                    if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue.ToString()))
                                                                    {
                                                                        val = "";
                                                                    }
                                                                    else
                                                                    {
                                                                        val = AspExt.AspToDecimal(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                                    }
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            sheet[row, sEpH_Export_Column_ID].Style =
                                                                (StyleGrouping == 0)
                                                                    ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N
                                                                    : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                                            C1.C1Excel.XLStyle tmpNStyleEpNumberFormatCurrency = sheet[row, sEpH_Export_Column_ID].Style.Clone();
                                                            tmpNStyleEpNumberFormatCurrency.Format = _dgvc.OwningColumn.DefaultCellStyle.Format;
                                                            sheet[row, sEpH_Export_Column_ID].Style = tmpNStyleEpNumberFormatCurrency;
                                                            break;
                                                        // General numbers follow the same blank rule as
                                                        // currency but are converted with AspToInt32 before
                                                        // writing.
                                                        case EpH_ExportToAnyTagState.EpNumberFormatGeneral:
                                                            val = AspExt.AspToInt32(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                            try
                                                            {
                                                                if (_dgvc.FormattedValueType == typeof(String))
                                                                {
                                                                    if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue.ToString()))
                                                                    {
                                                                        val = "";
                                                                    }
                                                                    else
                                                                    {
                                                                        val = AspExt.AspToInt32(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                                    }
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            sheet[row, sEpH_Export_Column_ID].Style =
                                                                (StyleGrouping == 0)
                                                                    ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N
                                                                    : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                                            C1.C1Excel.XLStyle tmpNStyleEpNumberFormatGeneral = sheet[row, sEpH_Export_Column_ID].Style.Clone();
                                                            tmpNStyleEpNumberFormatGeneral.Format = _dgvc.OwningColumn.DefaultCellStyle.Format;
                                                            sheet[row, sEpH_Export_Column_ID].Style = tmpNStyleEpNumberFormatGeneral;
                                                            break;
                                                        // Enum-like numbers: for string formatted values, 0
                                                        // and 1 are replaced by the captions bfMojCaption
                                                        // returns for the keys shown. Other numbers stay
                                                        // integers, and blanks stay empty. The cell gets
                                                        // centered text styling with the column's Format.
                                                        case EpH_ExportToAnyTagState.EpNumberAsEnum:
                                                            val = AspExt.AspToInt32(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                            try
                                                            {
                                                                if (_dgvc.FormattedValueType == typeof(String))
                                                                {
                                                                    if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue.ToString()))
                                                                    {
                                                                        val = "";
                                                                    }
                                                                    else
                                                                    {
                                                                        var _i = AspExt.AspToInt32(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                                        if (_i == 0)
                                                                        {
                                                                            val = BazneKlase.BazneFunkcije.bfMojCaption("350");
                                                                        }
                                                                        else if (_i == 1)
                                                                        {
                                                                            val = BazneKlase.BazneFunkcije.bfMojCaption("139");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            sheet[row, sEpH_Export_Column_ID].Style =
                                                                (StyleGrouping == 0)
                                                                    ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER
                                                                    : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;

                                                            C1.C1Excel.XLStyle tmpNStyleEpNumberAsEnum = sheet[row, sEpH_Export_Column_ID].Style.Clone();
                                                            tmpNStyleEpNumberAsEnum.Format = _dgvc.OwningColumn.DefaultCellStyle.Format;
                                                            sheet[row, sEpH_Export_Column_ID].Style = tmpNStyleEpNumberAsEnum;
                                                            break;
                                                    }
                                                }
                                            }
                                            else if (_dgvc.ValueType == typeof(Int16))
                                            {
                                                // Untagged columns are chosen by the cell's
                                                // ValueType. Integer types are written as numbers of
                                                // the same width with the number style.
                                                val = AspExt.AspToInt16(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                sheet[row, sEpH_Export_Column_ID].Style =
                                                    (StyleGrouping == 0)
                                                        ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N
                                                        : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                            }
                                            else if (_dgvc.ValueType == typeof(Int32))
                                            {
                                                val = AspExt.AspToInt32(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                sheet[row, sEpH_Export_Column_ID].Style =
                                                    (StyleGrouping == 0)
                                                        ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N
                                                        : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                            }
                                            else if (_dgvc.ValueType == typeof(Int64))
                                            {
                                                val = AspExt.AspToInt64(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                sheet[row, sEpH_Export_Column_ID].Style =
                                                    (StyleGrouping == 0)
                                                        ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N
                                                        : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                            }
                                            else if (_dgvc.ValueType == typeof(DateTime))
                                            {
                                                // Dates before the year 1900 become empty cells, so
                                                // DateTime.MinValue (year 1) is not shown. Later
                                                // dates are written as dd.MM.yyyy text, not as date
                                                // values, and get the date style.
                                                DateTime tmpDT = AspExt.AspToDateTime(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                val = tmpDT.Date.Year < 1900 ? "" : tmpDT.Date.ToString("dd.MM.yyyy");
                                                sheet[row, sEpH_Export_Column_ID].Style =
                                                    (StyleGrouping == 0)
                                                        ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE
                                                        : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                            }
                                            else if (_dgvc.ValueType == typeof(Decimal))
                                            {
                                                // Decimals follow the currency rule: a blank
                                                // formatted string gives an empty cell, otherwise
                                                // the decimal value is written.
                                                val = AspExt.AspToDecimal(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                try
                                                {
                                                    if (_dgvc.FormattedValueType == typeof(String))
                                                    {
                                                        if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue.ToString()))
                                                        {
                                                            val = "";
                                                        }
                                                        else
                                                        {
                                                            val = AspExt.AspToDecimal(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                sheet[row, sEpH_Export_Column_ID].Style =
                                                        (StyleGrouping == 0)
                                                            ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL
                                                            : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL;
                                            }
                                            else if (_dgvc.ValueType == typeof(Boolean))
                                            {
                                                // Booleans become CHECK_MARK for true and an empty
                                                // cell for false.
                                                Boolean bVal = AspExt.AspToBoolean(_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue);
                                                val = AspExt.AspToBoolean(bVal) ? CHECK_MARK : "";
                                                sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            }
                                            else if (_dgvc.ValueType == typeof(Image))
                                            {
                                                // Image cells use the formatted value when it is an
                                                // Image. Otherwise the column is cast to
                                                // DataGridViewImageColumn and its Image is used. For
                                                // other column types the cast throws, and the catch
                                                // leaves an empty cell.
                                                Image _image = null;
                                                val = "";
                                                try
                                                {
                                                    var _data = newEpH_COLUMNS_DATA[sEpH_Export_Column_ID];
                                                    _image = (_dgvr.Cells[_dgvc.OwningColumn.Name].FormattedValue as Image) ?? ((DataGridViewImageColumn)_dgvr.Cells[_dgvc.OwningColumn.Name].OwningColumn).Image;

                                                    var _width = C1.C1Excel.C1XLBook.TwipsToPixels(_data.COLUMN_WIDTH);
                                                    var _height = 20;
                                                    int tmpWidth = 0;
                                                    int tmpHeight = 0;
                                                    _image = EpH_GraphicsUtil.EpH_LoadAndResizeImage(_image, _width, _height, ref tmpWidth, ref tmpHeight);
                                                    val = _image;
                                                }
                                                catch { }
                                                sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            }
                                            else
                                            {
                                                // Any other type keeps the formatted text with the
                                                // plain text style.
                                                sheet[row, sEpH_Export_Column_ID].Style =
                                                    (StyleGrouping == 0) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_T;
                                            }
                                            // When set, the cell's style is cloned, bolded and
                                            // given the group background that matches Grouping.
                                            // Group 100 uses ST_TOP_GRP's color; others use
                                            // ST_TOP1_GRP's.
                                            if (rowAlreadyColorized)
                                            {
                                                C1.C1Excel.XLStyle TmpST = sheet[row, sEpH_Export_Column_ID].Style.Clone();
                                                TmpST.Font = new System.Drawing.Font(TmpST.Font.FontFamily, TmpST.Font.Size, System.Drawing.FontStyle.Bold);
                                                TmpST.BackColor = (Grouping == 100) ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP.BackColor;
                                                sheet[row, sEpH_Export_Column_ID].Style = TmpST;
                                            }
                                            // The value is written after the style, then the
                                            // counter moves to the next exported column.
                                            sheet[row, sEpH_Export_Column_ID].Value = val;
                                            sEpH_Export_Column_ID++;
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure in any single cell shows its message and
                                            // returns false for the whole export. The remaining
                                            // rows, sheets and the save are abandoned, but the
                                            // finally blocks still restore the grid and raise the
                                            // stop event.
                                            Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                            return false;
                                        }
                                    }
                                    // Moves to the next sheet row and back to column 0 for the
                                    // next grid row.
                                    row++;
                                    sEpH_Export_Column_ID = 0;
                                }

                                #endregion

                                // Leaves one empty row between the data and the totals row.
                                row++;
                                sEpH_Export_Column_ID = 0;

                                #region InitExportTotal

                                // Handlers of OnEpH_InitExportTotal may set EpH_Cancel, supply a
                                // grid whose first row holds the totals, and give EpH_RANGE_DATA
                                // for label cells. The event is raised once per sheet.
                                EpH_InitExportTotalEventArgs totalEvent = new EpH_InitExportTotalEventArgs(false, null, null, new List<EpH_ExcelRange_Data>(), null, new Object[] { });
                                OnEpH_InitExportTotal(new object(), totalEvent);

                                // Totals are written only when the event is not cancelled and the
                                // totals grid exists, is bound and has at least one row. Only row
                                // 0 of that grid is read.
                                if (!totalEvent.EpH_Cancel)
                                {
                                    if (totalEvent.EpH_DGV != null)
                                    {
                                        try
                                        {
                                            if (totalEvent.EpH_DGV.DataSource != null)
                                            {
                                                if (totalEvent.EpH_DGV.Rows.Count > 0)
                                                {
                                                    // The totals row height is fixed at 440 in the
                                                    // sheet's row-height units.
                                                    sheet.Rows[row].Height = 440;
                                                    // Totals are matched to sheet columns by position,
                                                    // and the counter advances only for columns that
                                                    // pass the filters below. Totals therefore land
                                                    // under the right columns only when the totals grid
                                                    // exposes the same visible columns, in the same
                                                    // order, as the exported ones.
                                                    foreach (var dgvc in totalEvent.EpH_DGV.Columns)
                                                    {
                                                        var _dgvc = (DataGridViewColumn)dgvc;
                                                        if (_dgvc.Visible == false)
                                                        {
                                                            continue;
                                                        }
                                                        // Columns whose DataPropertyName contains
                                                        // 'grouping', 'group', 'expand' or 'visible', in any
                                                        // letter case, are skipped without taking a sheet
                                                        // column.
                                                        if (_dgvc.DataPropertyName.ToLower().Contains("grouping".ToLower()))
                                                        {
                                                            continue;
                                                        }
                                                        if (_dgvc.DataPropertyName.ToLower().Contains("group".ToLower()))
                                                        {
                                                            continue;
                                                        }
                                                        if (_dgvc.DataPropertyName.ToLower().Contains("expand".ToLower()))
                                                        {
                                                            continue;
                                                        }
                                                        if (_dgvc.DataPropertyName.ToLower().Contains("Visible".ToLower()))
                                                        {
                                                            continue;
                                                        }

                                                        // The DataGridView indexer takes the column first
                                                        // and the row second, so this reads row 0 of the
                                                        // current column.
                                                        val = totalEvent.EpH_DGV[_dgvc.Index, 0].FormattedValue.ToString();

                                                        // Any EpH_ExportToAnyTagState tag writes the total
                                                        // as a decimal, with blank strings left empty, using
                                                        // a clone of ST_TOTAL_D given the column's Format.
                                                        // The LightYellow back color is set on the shared
                                                        // ST_TOTAL_D object itself, so every cell in the
                                                        // book that uses this style shows it.
                                                        if (_dgvc.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                                        {
                                                            val = AspExt.AspToDecimal(totalEvent.EpH_DGV.Rows[0].Cells[_dgvc.Index].FormattedValue);
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = System.Drawing.Color.LightYellow;
                                                            sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;
                                                            val = AspExt.AspToDecimal(totalEvent.EpH_DGV.Rows[0].Cells[_dgvc.Index].FormattedValue);

                                                            try
                                                            {
                                                                if (totalEvent.EpH_DGV.Rows[0].Cells[_dgvc.Index].FormattedValueType == typeof(String))
                                                                {
                                                                    if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(totalEvent.EpH_DGV.Rows[0].Cells[_dgvc.Index].FormattedValue.ToString()))
                                                                    {
                                                                        val = "";
                                                                    }
                                                                    else
                                                                    {
                                                                        val = AspExt.AspToDecimal(totalEvent.EpH_DGV.Rows[0].Cells[_dgvc.Index].FormattedValue);
                                                                    }
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = System.Drawing.Color.LightYellow;
                                                            sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;
                                                            C1.C1Excel.XLStyle tmpEpNumberFormatCurrency = sheet[row, sEpH_Export_Column_ID].Style.Clone();
                                                            tmpEpNumberFormatCurrency.Format = _dgvc.DefaultCellStyle.Format;
                                                            sheet[row, sEpH_Export_Column_ID].Style = tmpEpNumberFormatCurrency;
                                                        }
                                                        else
                                                        {
                                                            // Untagged totals: integer types use ST_TOTAL_N and
                                                            // decimals use ST_TOTAL_D. Boolean, DateTime and
                                                            // TimeSpan columns are written empty with ST_TOTAL,
                                                            // and other types keep the formatted text.
                                                            if (_dgvc.ValueType == typeof(Int16))
                                                            {
                                                                val = AspExt.AspToInt16(totalEvent.EpH_DGV.Rows[0].Cells[_dgvc.Index].FormattedValue);
                                                                sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                            }
                                                            else if (_dgvc.ValueType == typeof(Int32))
                                                            {
                                                                val = AspExt.AspToInt32(totalEvent.EpH_DGV.Rows[0].Cells[_dgvc.Index].FormattedValue);
                                                                sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                            }
                                                            else if (_dgvc.ValueType == typeof(Int64))
                                                            {
                                                                val = AspExt.AspToInt64(totalEvent.EpH_DGV.Rows[0].Cells[_dgvc.Index].FormattedValue);
                                                                sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                            }
                                                            else if (_dgvc.ValueType == typeof(Decimal))
                                                            {
                                                                val = AspExt.AspToDecimal(totalEvent.EpH_DGV.Rows[0].Cells[_dgvc.Index].FormattedValue);
                                                                sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;
                                                            }
                                                            else if (_dgvc.ValueType == typeof(Boolean))
                                                            {
                                                                val = "";
                                                                sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                            }
                                                            else if (_dgvc.ValueType == typeof(DateTime))
                                                            {
                                                                val = "";
                                                                sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                            }
                                                            else if (_dgvc.ValueType == typeof(TimeSpan))
                                                            {
                                                                val = "";
                                                                sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                            }
                                                            else
                                                            {
                                                                sheet[row, sEpH_Export_Column_ID].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                            }
                                                        }

                                                        sheet[row, sEpH_Export_Column_ID].Value = val;
                                                        sEpH_Export_Column_ID++;
                                                    }

                                                    // Label cells are merged ranges on the totals row.
                                                    // ROW_FROM and ROW_TO serve here as the first and
                                                    // last column of each range. RANGE_TEXT goes into
                                                    // the first cell, replacing any total written there.
                                                    C1.C1Excel.XLCellRange cr = null;
                                                    if (totalEvent.EpH_RANGE_DATA.Count > 0)
                                                    {
                                                        foreach (var tVal in totalEvent.EpH_RANGE_DATA)
                                                        {
                                                            cr = new C1.C1Excel.XLCellRange(row, row, tVal.ROW_FROM, tVal.ROW_TO);
                                                            // The Format is cleared and alignment set to left on
                                                            // the shared ST_TOTAL object, so these settings also
                                                            // apply to other totals cells that use ST_TOTAL.
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Left;
                                                            cr.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                            sheet.MergedCells.Add(cr);
                                                            sheet[row, tVal.ROW_FROM].Value = tVal.RANGE_TEXT;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without range data, the label 'Total :' goes into
                                                        // column 0 of the totals row and replaces that
                                                        // column's total. The range covers just that one
                                                        // cell.
                                                        cr = new C1.C1Excel.XLCellRange(row, row, 0, 0);
                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Left;
                                                        cr.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                        sheet.MergedCells.Add(cr);
                                                        sheet[row, 0].Value = "Total" + " :";
                                                    }
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            // ignored
                                        }
                                        finally
                                        {
                                            row++;
                                            sEpH_Export_Column_ID = 0;
                                        }
                                    }
                                }

                                #endregion

                                int indx = 0;
                                Int32 j = 0;

                                // Each row above the column headers, from 0 to sStartPointTable -
                                // 1, is merged across all exported columns so titles and header
                                // lines span the table. For example, with sStartPointTable 8 and
                                // six columns, rows 0 to 7 each span columns 0 to 5.
                                for (indx = 0; indx <= (sStartPointTable - 1); indx++)
                                {
                                    C1.C1Excel.XLCellRange cr = new C1.C1Excel.XLCellRange(indx, indx, 0, (newEpH_COLUMNS_DATA.Count - 1));
                                    sheet.MergedCells.Add(cr);
                                }

                                // Rows 0 to 2 hold values of BazneKlase.Setuj properties, row 3
                                // stays empty, and row 4 holds the title.
                                sheet[0, 0].Value = BazneKlase.Setuj.pNazivAktivnogPreduzeca;
                                sheet[0, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                                sheet[1, 0].Value = BazneKlase.Setuj.pAdresaAktivnogPreduzeca;
                                sheet[1, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                                sheet[2, 0].Value = BazneKlase.Setuj.pMestoAktivnogPreduzeca;
                                sheet[2, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                                // The title is the file name, or the sheet name from SheetNames,
                                // passed through EpH_ToUpperFirstLetter.
                                sheet[4, 0].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter(sFilePath);
                                sheet[4, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_N;

                                // Header lines from the start handler fill rows downward from row
                                // 5. The first line uses ST_HEADER_N1 and the rest ST_HEADER_0.
                                // The extra row counted in RedovaZaglavlja stays empty above the
                                // column headers.
                                row = RedoviIznad;

                                if (EpH_event_args.EpH_REDOVI_ZAGLAVLJA.Count > 0)
                                {
                                    for (j = 0; j < EpH_event_args.EpH_REDOVI_ZAGLAVLJA.Count; j++)
                                    {
                                        sheet[row, 0].Value = EpH_event_args.EpH_REDOVI_ZAGLAVLJA[j].ToString();
                                        sheet[row, 0].Style = (j == 0) ? EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_N1 : EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;
                                        row++;
                                    }
                                }

                                // The counter is reused here as the sheet column of each header
                                // column.
                                sEpH_Export_Column_ID = 0;

                                var rootId = 0;
                                // Each column-header row gets the height RowZaglavljaHeight × 20.
                                // The default 23 gives 460, in the same units as the 440 of the
                                // totals row.
                                for (var i = sStartPointTable; i <= (sStartPointTable + (BrojRedovaZaglavlja - 1)); i++)
                                {
                                    sheet.Rows[i].Height = RowZaglavljaHeight * 20;
                                }

                                C1.C1Excel.XLCellRange cr2 = null;

                                // Headers are written in newEpH_COLUMNS_DATA order, one sheet
                                // column per entry. The header area spans rows sStartPointTable to
                                // sStartPointTable + BrojRedovaZaglavlja - 1.
                                foreach (EpH_DGV_Columns_Data _data in newEpH_COLUMNS_DATA)
                                {
                                    // A column with a COLLAPSE_FROM_TO_LIST heads a group of
                                    // columns. A group label is merged over them on one header
                                    // row, and the column's own header fills the rows below it.
                                    if (_data.COLLAPSE_FROM_TO_LIST.Count > 0)
                                    {
                                        var headerRowStyle = GetHeaderStyle(_data.COLUMN_INDEX, ExcelBook);
                                        var lastHeaderRowIndex = 0;
                                        try
                                        {
                                            // The label row is the index of the first non-empty
                                            // entry in HEADER_LINES. If there is none, First
                                            // throws, the catch keeps 0, and the label goes on the
                                            // first header row. For example, lines ['', 'Sales']
                                            // put the label on row sStartPointTable + 1.
                                            var headerIndexes = _data.HEADER_LINES.Select((v, i) => new { Value = v, Index = i })
                                                                      .Where(p => p.Value != "")
                                                                      .Select(p => p.Index);
                                            if (headerIndexes != null)
                                            {
                                                lastHeaderRowIndex = headerIndexes.First();
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        // The label range starts at the column's Column_ID and
                                        // ends at the last entry of COLLAPSE_FROM_TO_LIST. For
                                        // example, Column_ID 3 with the list [4, 5] merges columns
                                        // 3 to 5 on that row, and every cell in the range gets the
                                        // style and the label.
                                        cr2 = new C1.C1Excel.XLCellRange(sStartPointTable + lastHeaderRowIndex, sStartPointTable + lastHeaderRowIndex, _data.Column_ID, _data.COLLAPSE_FROM_TO_LIST[_data.COLLAPSE_FROM_TO_LIST.Count - 1]);
                                        sheet.MergedCells.Add(cr2);
                                        for (indx = cr2.RowFrom; indx <= cr2.RowTo; indx++)
                                        {
                                            for (j = _data.Column_ID; j <= _data.COLLAPSE_FROM_TO_LIST[_data.COLLAPSE_FROM_TO_LIST.Count - 1]; j++)
                                            {
                                                sheet[indx, j].Style = headerRowStyle;
                                                sheet[indx, j].Value = _data.HEADER_LINES.GetValue(lastHeaderRowIndex);
                                            }
                                        }

                                        // Counts columns with a collapse box up to and including
                                        // this position. The column's own header starts that many
                                        // rows below the first header row and runs to the last
                                        // one. For example, with sStartPointTable 8, three header
                                        // rows and one such column, it covers rows 9 to 10.
                                        var visibleRoots = 0;
                                        try
                                        {
                                            visibleRoots = newEpH_COLUMNS_DATA.OfType<EpH_DGV_Columns_Data>().ToList().Where(p => p.Column_ID <= sEpH_Export_Column_ID && p.CollapseExpandBox).ToList().Count();
                                        }
                                        catch
                                        {
                                        }
                                        rootId = sStartPointTable + visibleRoots;
                                        var lastRootId = sStartPointTable + (BrojRedovaZaglavlja - 1);
                                        cr2 = new C1.C1Excel.XLCellRange(rootId, lastRootId, sEpH_Export_Column_ID, sEpH_Export_Column_ID);
                                        headerRowStyle = GetHeaderStyle(_data.COLUMN_INDEX, ExcelBook);
                                        sheet.MergedCells.Add(cr2);
                                        for (indx = rootId; indx <= (lastRootId + 0); indx++)
                                        {
                                            sheet[indx, sEpH_Export_Column_ID].Style = headerRowStyle;
                                            sheet[indx, sEpH_Export_Column_ID].Value = _data.COLUMN_HEADER_TEXT;
                                        }

                                        // The sheet column width comes straight from COLUMN_WIDTH,
                                        // the same value the image code converts from twips.
                                        sheet.Columns[sEpH_Export_Column_ID].Width = _data.COLUMN_WIDTH;
                                        // With a collapse box, each column listed in
                                        // COLLAPSE_FROM_TO_LIST gets outline level 1, so Excel can
                                        // collapse them under the group.
                                        if (_data.CollapseExpandBox)
                                        {
                                            if (_data.COLLAPSE_FROM_TO_LIST.Count > 0)
                                            {
                                                for (var ij = 0; ij < _data.COLLAPSE_FROM_TO_LIST.Count; ij++)
                                                {
                                                    sheet.Columns[_data.COLLAPSE_FROM_TO_LIST[ij]].OutlineLevel = 1;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Ordinary columns count only collapse-box columns
                                        // strictly before this position. With none before it, the
                                        // header spans all header rows from sStartPointTable.
                                        var visibleRoots = 0;
                                        try
                                        {
                                            visibleRoots = newEpH_COLUMNS_DATA.OfType<EpH_DGV_Columns_Data>().ToList().Where(p => p.Column_ID < sEpH_Export_Column_ID && p.CollapseExpandBox).ToList().Count();
                                        }
                                        catch
                                        {

                                        }
                                        rootId = sStartPointTable + visibleRoots;
                                        var lastRootId = sStartPointTable + (BrojRedovaZaglavlja - 1);
                                        cr2 = new C1.C1Excel.XLCellRange(rootId, lastRootId, sEpH_Export_Column_ID, sEpH_Export_Column_ID);
                                        var headerRowStyle = GetHeaderStyle(_data.COLUMN_INDEX, ExcelBook);
                                        sheet.MergedCells.Add(cr2);
                                        for (indx = rootId; indx <= (lastRootId); indx++)
                                        {
                                            sheet[indx, sEpH_Export_Column_ID].Style = headerRowStyle;
                                            sheet[indx, sEpH_Export_Column_ID].Value = _data.COLUMN_HEADER_TEXT;
                                        }
                                        sheet.Columns[sEpH_Export_Column_ID].Width = _data.COLUMN_WIDTH;
                                    }
                                    // Advances to the next sheet column after each header, whether
                                    // or not the column heads a group.
                                    sEpH_Export_Column_ID++;
                                }
                            }
                            // Print settings are set only on the first sheet of the book.
                            C1.C1Excel.XLPrintSettings sheetPS = ExcelBook.Sheets[0].PrintSettings;
                            sheetPS.BlackAndWhite = true;
                            sheetPS.Copies = 2;
                            sheetPS.MarginTop = 1;
                            sheetPS.MarginBottom = 1;
                            sheetPS.MarginLeft = 0;
                            sheetPS.MarginRight = 0;
                            sheetPS.Landscape = false;
                            sheetPS.CenterHorizontal = true;

                            // Fixed to true, so only the .xlsx filter and suffix are used.
                            bool openXmlExcel = true;

                            using (SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog())
                            {
                                dlg.InitialDirectory = PUTANJA_ZA_EXPORT;
                                // The suggested name is the export file name plus the current
                                // time. EpH_RemoveInvalidFilePathCharacters replaces characters
                                // that are not allowed in paths, such as the colons of HH:mm:ss,
                                // with '_'.
                                dlg.FileName = EpH_event_args.EpH_FILE_NAME + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");

                                String ExtensionSuffix = ".xlsx";
                                if (!openXmlExcel)
                                {
                                    dlg.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                                    ExtensionSuffix = ".xls";
                                }
                                else
                                {
                                    dlg.Filter = "Excel 2010|*.xlsx";
                                }
                                dlg.FilterIndex = 1;

                                // There are three save modes. With
                                // EpH_BezOtvaranjaExportovanogDokumenta the user picks a path and
                                // nothing is opened. Otherwise, EpH_OpenExcelAutomatically saves
                                // under PUTANJA_ZA_EXPORT without a dialog and opens the file.
                                // Otherwise, the user picks a path and is then asked whether to
                                // open it.
                                if (EpH_event_args.EpH_BezOtvaranjaExportovanogDokumenta)
                                {
                                    // Cancelling the dialog saves nothing and leaves FilePath
                                    // empty, and execution continues past the save step.
                                    if (dlg.ShowDialog() == DialogResult.OK)
                                    {
                                        try
                                        {
                                            ExcelBook.Save(dlg.FileName);
                                            FilePath = dlg.FileName;
                                        }
                                        catch (Exception e)
                                        {
                                            // Only this exact exception message gets the info text
                                            // from dajTextPoruke for the key shown; any other save
                                            // error shows its own message. Both cases return
                                            // false.
                                            if (e.Message == "Failed to create storage file.")
                                            {
                                                Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            }
                                            Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(e.Message);
                                            return false;
                                        }
                                    }
                                }
                                else
                                {
                                    if (EpH_event_args.EpH_OpenExcelAutomatically)
                                    {
                                        try
                                        {
                                            // Before any ShowDialog, dlg.FileName is just the
                                            // suggested name. The file is saved in
                                            // PUTANJA_ZA_EXPORT under that name plus .xlsx.
                                            String tmpFile = PUTANJA_ZA_EXPORT + "\\" + dlg.FileName + ExtensionSuffix;
                                            ExcelBook.Save(tmpFile);
                                            FilePath = tmpFile;
                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(tmpFile);
                                        }
                                        catch (Exception e)
                                        {
                                            if (e.Message == "Failed to create storage file.")
                                            {
                                                Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            }
                                            Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(e.Message);
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        if (dlg.ShowDialog() == DialogResult.OK)
                                        {
                                            try
                                            {
                                                ExcelBook.Save(dlg.FileName);
                                                FilePath = dlg.FileName;
                                            }
                                            catch (Exception e)
                                            {
                                                if (e.Message == "Failed to create storage file.")
                                                {
                                                    Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                                    return false;
                                                }
                                                Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(e.Message);
                                                return false;
                                            }

                                            // After a dialog save, the user gets a yes/no question
                                            // with the message text for the key shown. Yes opens
                                            // the saved file; no shows an information message
                                            // instead.
                                            if (Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                            {
                                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(dlg.FileName);
                                            }
                                            else
                                            {
                                                BazneKlase.EpUtil.EpMessageBox.Show(
                                                    BazneKlase.BazneFunkcije.dajTextPoruke("4")
                                                    , BazneKlase.BazneFunkcije.dajTextPoruke("4389")
                                                    , true
                                                    , BazneKlase.EpUtil.EpMessageBoxType.OK
                                                    , BazneKlase.EpUtil.EpMessageBoxIcon.Information
                                                );
                                            }
                                        }
                                    }
                                }
                            }

                            // Reached after all sheets and the save step, including after a
                            // cancelled dialog with an empty FilePath.
                            ExportResult = true;
                            }
                            finally
                            {
                                // Restores the binding captured before the first sheet, undoing
                                // the rebinding to the filtered copy. This runs on success, on an
                                // early return and on an exception.
                                EpH_event_args.EpH_DGV.DataSource = SourceData;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors not handled closer in, such as missing extra data from the start
                        // handler, are shown here and leave ExportResult false.
                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                    }
                }
                finally
                {
                    // Stop handlers receive the negation of ExportResult as the cancel flag, and
                    // the saved path, which is empty when nothing was saved.
                    OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!ExportResult, FilePath));
                }
                result = ExportResult;
                return result;
            }
        }
    }
}
