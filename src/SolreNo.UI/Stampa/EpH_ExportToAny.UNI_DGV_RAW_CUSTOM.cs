/*
 * Writes the rows of a DataGridView into a one-sheet C1 Excel workbook and saves it as .xlsx, and
 * may open the file afterwards. The method first raises the start-export event so that handlers
 * can fill in or change the shared event arguments: the grid, sheet and file names, column list,
 * grouping list, custom format and open/save flags. Everything after that is read from those
 * arguments. Data rows are written from sheet row 1, with a style chosen from each column's tag or
 * value type; header row 0 is written after them, then print settings. The stop-export event is
 * raised from the finally block with the success flag and the saved path.
 */
using System;
using System.Collections.Generic;
using BazneKlase;
using BazneKlase.EpUtil;
using System.Windows.Forms;
using BibliotekaKlasa;
using System.Linq;
using C1.C1Excel;
using System.Drawing;
using Albeno.Windows.Controls.GalromexDialogs;
using System.Diagnostics;
namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {

        #region EXPORT TO EXCEL LIBRARY
        //EITHER C1, EXCEL, OPEN XML SDK
        //
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {
            #region * EpH_ExportExcel_UNI_DGV_RAW_CUSTOM *

            /// <summary>
            /// Returns true once the workbook is built and the save step has run. Returns false
            /// when the grid in the event arguments is null, when a cell throws while being
            /// converted, when saving throws, or when any other exception reaches the outer catch.
            /// Cancelling a save dialog still reaches the success assignment, so the result is true
            /// and the stop event gets an empty path.
            /// </summary>
            public bool EpH_ExportExcel_UNI_DGV_RAW_CUSTOM()
            {
                // Stays false until every step through saving has finished. The finally block
                // passes its negation to the stop-export handlers as the failure flag.
                bool retval = false;
                // Path of the saved file, passed to the stop event. It stays empty when nothing is
                // saved, for example when a save dialog is cancelled.
                string PUTANJA_RET_VAL = "";
                // Receives a header cell's column comment while the column list is being built
                // from the grid.
                String s = "";
                try
                {
                    #region INITIALIZE
                    C1XLBook l_C1XLBook;
                    
                    #endregion

                    // l_Rows is the number of header rows above the data, so with one header row
                    // the data starts at sheet row 1. l_Row_Offset is multiplied by 20 to give the
                    // header row height in twips: 23 * 20 = 460. Both are also passed into the
                    // event arguments, but later steps use these locals.
                    int l_Rows = 1;
                    int l_Row_Offset = 23;
                    
                    #region PARAM: DGV_DATA
                    // Exceptions not caught closer in end up in the catch at the end of this
                    // block. That catch shows the message and leaves retval false.
                    try
                    {
                        l_C1XLBook = new C1XLBook();
                        // Excel 2007 compatibility matches the .xlsx format that the save step
                        // writes.
                        l_C1XLBook.CompatibilityMode = CompatibilityMode.Excel2007;
                        // Clearing the sheet collection makes the sheet added below the only one,
                        // so Sheets[0] later refers to it when print settings are applied.
                        l_C1XLBook.Sheets.Clear();

                        #region PREPARE START PARAM OBJECT AND RAISE EVENT
                        // ****************** START ALWAYS
                        EpH_StartExportEventArgs l_SEEArgs = new EpH_StartExportEventArgs(EXPORT_TYPE, EpH_ExportMethodName, false, null, null, NASLOV_IZVESTAJA, "", new List<string>(), new List<EpH_DGV_Columns_Data>(), DGV, null, l_Rows, l_Row_Offset,new Object[0], ",", ",", false, true, false, false, new EpH_CustomFormatExcelDocument());
                        // Raised before anything reads the arguments, so handlers may replace the
                        // grid, names, column list, grouping list and custom format. Every later
                        // step reads l_SEEArgs, not the values passed to its constructor.
                        OnEpH_StartExport(new object(), l_SEEArgs);
                        // ****************** START ALWAYS
                        #endregion


                        EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(l_C1XLBook);
                        #region EXPORT FROM DGV

                        // Everything below needs a grid. A null grid skips the whole export, so
                        // retval stays false and the stop event reports failure. The shared UNI
                        // styles used below were created on this book by the styles call just
                        // above.
                        if (l_SEEArgs.EpH_DGV != null)
                        {
                            // get a copy of visible data columns
                            List<EpH_DGV_Columns_Data> seofc = EpExtendedMethodes.EpH_DeepClone<List<EpH_DGV_Columns_Data>>(l_SEEArgs.EpH_COLUMNS_DATA);

                            //
                            string finalFileName = "";
                            //RANGES
                            int l_Headers = 0;
                            int l_Body = 0;
                            // Row layout: the header row is 0 + 0 = 0, and the first data row is 0
                            // + l_Rows = 1. l_CurrRow starts there and moves down one sheet row
                            // for each grid row that is written.
                            int l_HeaderRowIndex = l_Headers + l_Body;
                            int l_DataBodyRowIndex = l_HeaderRowIndex + l_Rows;
                            // Counts only visible columns or cells, so sheet column k is the k-th
                            // visible grid column. The same counter indexes seofc when an image
                            // width is needed. It is reset to 0 before the data pass and again
                            // before the header pass.
                            int l_ColIndex = 0;
                            int l_CurrRow = l_DataBodyRowIndex;

                            #region KREIRANJE SHEETA
                            // The cleaning helper replaces characters it rejects with "_". Any
                            // exception from it is ignored, and the names keep the values the
                            // handlers gave them.
                            try
                            {
                                // treba mu ime izvještaja
                                // pošto je sheetname max 31 znak

                                l_SEEArgs.EpH_SHEET_NAME = EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(l_SEEArgs.EpH_SHEET_NAME, "_");
                                l_SEEArgs.EpH_FILE_NAME = EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(l_SEEArgs.EpH_FILE_NAME, "_");
                            }
                            catch
                            {
                            }
                            // A blank or whitespace sheet name falls back to "Izvestaj".
                            string sheetName = EpExtendedMethodes.EpH_IsNullOrWhiteSpace( l_SEEArgs.EpH_SHEET_NAME) ? "Izvestaj" : l_SEEArgs.EpH_SHEET_NAME;
                            finalFileName = l_SEEArgs.EpH_FILE_NAME;

                            // Names longer than 30 characters are cut to their first 30, which
                            // stays within Excel's 31-character sheet name limit. For example, a
                            // 40-character name keeps characters 0 to 29.
                            if (sheetName.Length > 30)
                                sheetName = sheetName.Substring(0, 30);

                            XLSheet l_Sheet = l_C1XLBook.Sheets.Add(sheetName);
                            // Default column width is in twips. Every column listed in seofc later
                            // gets its own width, which overrides this value.
                            l_Sheet.DefaultColumnWidth = 2000;
                            l_Sheet.Scale = 100;
                            // Whether zero values are shown comes from the custom format that
                            // handlers may set.
                            l_Sheet.ShowZeros = l_SEEArgs.XCustomFormat.XShowZeros;
                            #endregion

                            #region DGVHEADERTEXTS

                            // The column list is built from the grid only when no handler supplied
                            // one. It gets one entry per visible column, in Columns order. Only in
                            // this case do header cells with a non-blank column comment also get
                            // an Excel note on the header row; a list supplied by a handler adds
                            // no notes.
                            if (seofc.Count == 0)
                            {
                                if (l_SEEArgs.EpH_DGV != null)
                                {
                                    foreach (DataGridViewColumn l_DGV_Column in l_SEEArgs.EpH_DGV.Columns)
                                    {
                                        if (l_DGV_Column.Visible == false)
                                            continue;

                                        // The entry is added before the comment check, so seofc
                                        // grows in step with l_ColIndex and entry k describes
                                        // sheet column k.
                                        seofc.Add(new EpH_DGV_Columns_Data(l_DGV_Column));

                                        // Only header cells implementing IEpDGV_ColumnHeaderCell
                                        // carry EpKomentarKolone; other header cells contribute
                                        // just their column data.
                                        if (l_DGV_Column.HeaderCell is IEpDGV_ColumnHeaderCell)
                                        {
                                            s = (l_DGV_Column.HeaderCell as IEpDGV_ColumnHeaderCell).EpKomentarKolone;




                                            if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(s))
                                            {
                                                // The note height grows with the line count: split
                                                // on CRLF, CR or LF, then add one. For example,
                                                // "a\nb" splits into 2 parts, so iLines is 3.
                                                int iLines = s.Split(new string[] { Environment.NewLine, "\r", "\n" }, StringSplitOptions.None).Count() + 1;

                                                // l_CurrRow still holds the first data row, so
                                                // l_CurrRow - 1 is header row 0. The header text and
                                                // the comment text are both passed to the new note.
                                                l_Sheet.Comments.Add(l_CurrRow - 1, l_ColIndex, l_DGV_Column.HeaderText, s, true);
                                                // The note just added is the last one in the
                                                // collection. Its text box keeps its X and Y; only
                                                // the width (fixed at 5000) and the height change.
                                                // For iLines = 3 the height is 3 * 220 + 320 = 980.
                                                l_Sheet.Comments[l_Sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(l_Sheet.Comments[l_Sheet.Comments.Count - 1].TextBox.Rectangle.X, l_Sheet.Comments[l_Sheet.Comments.Count - 1].TextBox.Rectangle.Y, 5000, (iLines * 220) + 320);


                                            }
                                        }

                                        l_ColIndex++;
                                    }
                                }
                            }
                            #endregion


                            //PUNJENJE DATA DATOTEKE IZ DGVa
                            object v_Temp = null;
                            // Chooses between the regular and bold variant of each style in the
                            // cell loop: 0 gives the regular style, any other value the bold one.
                            int v_GroupLevel = 0;
                            l_ColIndex = 0;
                            // Holds the grouping level of the current row and keeps it from row to
                            // row. It stays 0 when the grouping list is empty or has no grouping
                            // column name.
                            int v_GroupRowLevel = 0;
                            {
                                // Outline summary rows are placed above their detail rows, and
                                // summary columns to the right of their detail columns.
                                l_Sheet.OutlinesBelow = false;
                                l_Sheet.OutlinesRight = true;

                                // Rows dropped by the grouping filter below leave the loop before
                                // l_CurrRow is advanced, so the sheet gets no blank rows in their
                                // place.
                                foreach (DataGridViewRow l_DGVRow in l_SEEArgs.EpH_DGV.Rows)
                                {
                                    #region PREVARIJANJE GRUPNOG RETKA

                                    // Grouping applies only when the list has items and a grouping
                                    // column name is set. The row level is that column's formatted
                                    // value converted to int, and only rows at level 0 are
                                    // written.
                                    if (l_SEEArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                    { // ako je uključen grouping concept
                                        if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(l_SEEArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME))
                                        { // ako je definirana column
                                            v_GroupRowLevel = AspExt.AspToInt32(l_DGVRow.Cells[l_SEEArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue);

                                            // ignor non catprows in default mode
                                            if (v_GroupRowLevel != 0)
                                            {
                                                continue;
                                            }
                                        }

                                    }
                                    #endregion

                                    // Cells are read in the row's column order. Any exception
                                    // while a cell is handled shows its message and ends the
                                    // export with false; the outer finally still raises the stop
                                    // event.
                                    foreach (DataGridViewCell cel in l_DGVRow.Cells)
                                    {
                                        try
                                        {

                                            if (cel.Visible == false)
                                                continue;
                                            // The default value is the formatted text. The
                                            // branches below replace it with a typed value, a
                                            // mark, an image or an empty string when the column
                                            // calls for one; a column that matches no branch keeps
                                            // this text.
                                            v_Temp = l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue.ToString();

                                            #region ENUM TAG CELL STYLE SELECTOR

                                            // AUTO STYLE SELECTOR

                                            //STYLES ARE INITIALLY SET!

                                            #region ENUM TAG EP_DATA_TYPE STYLE

                                            if (cel.OwningColumn.DefaultCellStyle.Tag != null)
                                            {

                                                // When the column's DefaultCellStyle.Tag is set,
                                                // only the tag branches apply and the value type is
                                                // ignored. A tag of an unlisted type, or an
                                                // EpDataTypes value without a case here, keeps the
                                                // text value and sets no style in this pass.
                                                if (cel.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                                    switch ((EpDataTypes)cel.OwningColumn.DefaultCellStyle.Tag)
                                                    {
                                                        #region CASE  EpEnumType.EpEnum_STRING_CENTER
                                                        case EpDataTypes.EpEnum_STRING_CENTER:
                                                            // Keeps the formatted value object itself rather
                                                            // than its string, with the centered text style.
                                                            v_Temp = l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue;
                                                            l_Sheet[l_CurrRow, l_ColIndex].Style = v_GroupLevel == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                            break;
                                                        #endregion

                                                        #region case EpEnum_DATE
                                                        case EpDataTypes.EpEnum_DATE:
                                                            // Date and datetime tags pass the formatted value
                                                            // through unchanged and rely on the date styles to
                                                            // display it.
                                                            v_Temp = l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue;
                                                            l_Sheet[l_CurrRow, l_ColIndex].Style = v_GroupLevel == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                                            break;
                                                        #endregion

                                                        #region case EpEnum_DATETIME
                                                        case EpDataTypes.EpEnum_DATETIME:
                                                            v_Temp = l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue;
                                                            l_Sheet[l_CurrRow, l_ColIndex].Style = v_GroupLevel == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATETIME;
                                                            break;
                                                        #endregion

                                                        #region case EpEnum_CHECK_MARK
                                                        case EpDataTypes.EpEnum_CHECK_MARK:
                                                            // Check-mark tags keep the formatted value and use
                                                            // the centered text styles, cloned with right
                                                            // alignment so the shared centered styles stay
                                                            // unchanged.
                                                            v_Temp = l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue;

                                                            #region EpH_StylesUNI.ST_SIGN_MARK
                                                            XLStyle l_STREGULARSIGN = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                            l_STREGULARSIGN.AlignHorz = XLAlignHorzEnum.Right;
                                                            XLStyle l_STBOLDSIGN = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                            l_STBOLDSIGN.AlignHorz = XLAlignHorzEnum.Right;

                                                            l_Sheet[l_CurrRow, l_ColIndex].Style = v_GroupLevel == 0 ? l_STREGULARSIGN : l_STBOLDSIGN;
                                                            #endregion
                                                            break;
                                                        #endregion

                                                        #region case EpEnum_DECIMAL
                                                        case EpDataTypes.EpEnum_DECIMAL:
                                                            // Decimal tags convert the formatted value to
                                                            // decimal. They clone the decimal styles so that the
                                                            // column's own DefaultCellStyle.Format can be
                                                            // applied without changing the shared styles.
                                                            v_Temp = l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                            {
                                                                XLStyle l_REGULAR = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                                l_REGULAR.Format = cel.OwningColumn.DefaultCellStyle.Format;

                                                                XLStyle l_BOLD = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Clone(); ;
                                                                l_BOLD.Format = cel.OwningColumn.DefaultCellStyle.Format;

                                                                l_Sheet[l_CurrRow, l_ColIndex].Style = v_GroupLevel == 0 ? l_REGULAR : l_BOLD;

                                                            }
                                                            break;
                                                        #endregion
                                                    }
                                                #region CHECKMARKCOLUMN
                                                else if ((cel.OwningColumn.DefaultCellStyle.Tag is List<Color>) && cel.ValueType == typeof(System.Boolean))
                                                {
                                                    // A Boolean column tagged with a color list uses
                                                    // color index 1 for true and 0 for false, so the
                                                    // list needs at least two entries. True writes
                                                    // BULLET_MARK; false leaves the cell empty.
                                                    bool vt = (AspExt.AspToBoolean(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue));
                                                    var l = cel.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                    Color selColor = l[vt == true ? 1 : 0];

                                                    v_Temp = vt ? BULLET_MARK : "";
                                                    
                                                    l_Sheet[l_CurrRow, l_ColIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                    XLStyle l_CM = l_Sheet[l_CurrRow, l_ColIndex].Style.Clone();

                                                    // The check-mark style is cloned, then made bold,
                                                    // one size unit larger and given the chosen color,
                                                    // so the shared check-mark style stays as it was.
                                                    l_CM.Font = new Font(l_CM.Font.FontFamily, l_CM.Font.Size + 1, FontStyle.Bold);
                                                    l_CM.ForeColor = selColor;
                                                    l_Sheet[l_CurrRow, l_ColIndex].Style = l_CM;
                                                }
                                                #endregion
                                                #region INT COLOR BULLET
                                                else if ((cel.OwningColumn.DefaultCellStyle.Tag is List<Color>)){
                                                    // For other value types, the int value indexes the
                                                    // color list directly: a value of 2 uses l[2]. A
                                                    // value outside the list throws, and the cell catch
                                                    // turns that into an error and a false result. Only
                                                    // values above 0 write BULLET_MARK.
                                                    int vt = (AspExt.AspToInt32(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue));
                                                    var l = cel.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                    Color selColor = l[vt];
                                                    v_Temp = vt>0 ? BULLET_MARK : "";
                                                    l_Sheet[l_CurrRow, l_ColIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                    XLStyle l_CM = l_Sheet[l_CurrRow, l_ColIndex].Style.Clone();
                                                    l_CM.Font = new Font(l_CM.Font.FontFamily, l_CM.Font.Size + 1, FontStyle.Bold);
                                                    l_CM.ForeColor = selColor;
                                                    l_Sheet[l_CurrRow, l_ColIndex].Style = l_CM;
                                                }
                                                #endregion
                                                #region EpH_ColorItemList
                                                else if ((cel.OwningColumn.DefaultCellStyle.Tag is EpH_ColorItemList))
                                                {
                                                    // EpH_ColorItemList maps the int value to an item
                                                    // through EpH_GetItem. The item supplies the mark
                                                    // color, and values above 0 write BULLET_MARK, as in
                                                    // the list case.
                                                    int vt = (AspExt.AspToInt32(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue));
                                                    var l = cel.OwningColumn.DefaultCellStyle.Tag as EpH_ColorItemList;
                                                    var selItem = l.EpH_GetItem(vt);
                                                    v_Temp = vt > 0 ? BULLET_MARK : "";
                                                    l_Sheet[l_CurrRow, l_ColIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                    XLStyle l_CM = l_Sheet[l_CurrRow, l_ColIndex].Style.Clone();
                                                    l_CM.Font = new Font(l_CM.Font.FontFamily, l_CM.Font.Size + 1, FontStyle.Bold);
                                                    l_CM.ForeColor = selItem.ItemColor;
                                                    l_Sheet[l_CurrRow, l_ColIndex].Style = l_CM;

                                                    // When the item asks for it, its text becomes an
                                                    // Excel note on the data cell itself at l_CurrRow,
                                                    // not on the header row. The header's alternate text
                                                    // is passed with it when the header cell supplies
                                                    // one, otherwise an empty string. The height follows
                                                    // the same lines * 220 + 320 rule.
                                                    if (selItem.ItemColorTextAsToolTip)
                                                    {
                                                        string hcolText = "";
                                                        if (cel.OwningColumn.HeaderCell is IEpDGV_ColumnHeaderCell)
                                                        {
                                                            hcolText = (cel.OwningColumn.HeaderCell as IEpDGV_ColumnHeaderCell).EpAlternateHeaderText;
                                                        }
                                                        string _s = selItem.ItemColorText.ToString();

                                                        if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(_s))
                                                        {
                                                            int iLines = _s.Split(new string[] { Environment.NewLine, "\r", "\n" }, StringSplitOptions.None).Count() + 1;

                                                            l_Sheet.Comments.Add(l_CurrRow, l_ColIndex, hcolText, _s, true);
                                                            l_Sheet.Comments[l_Sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(l_Sheet.Comments[l_Sheet.Comments.Count - 1].TextBox.Rectangle.X, l_Sheet.Comments[l_Sheet.Comments.Count - 1].TextBox.Rectangle.Y, 5000, (iLines * 220) + 320);
                                                        }
                                                    }
                                                }
                                                #endregion
                                                #region LOGIC TAGS
                                                else if (cel.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                                {
                                                    // Each logic tag first converts the formatted value.
                                                    // When the column's formatted value type is string,
                                                    // a blank text is then replaced by "" so that empty
                                                    // cells stay empty instead of showing 0. Exceptions
                                                    // inside that check are ignored, and the first
                                                    // conversion stands.
                                                    switch ((EpH_ExportToAnyTagState)cel.OwningColumn.DefaultCellStyle.Tag)
                                                    {
                                                        case EpH_ExportToAnyTagState.EpETAS_StringForRight:
                                                            // String-for-right columns are written as decimals.
                                                            // The numeric N style is cloned and given the
                                                            // column's Format.
                                                            v_Temp = (AspExt.AspToDecimal(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue));
                                                            #region GET REAL OBJECT VALUE IF STATE SET TO RIGHT
                                                            try
                                                            {
                                                                if (cel.FormattedValueType == typeof(System.String))
                                                                {

                                                                    if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue.ToString()))
                                                                    {
                                                                        v_Temp = "";
                                                                    }
                                                                    else
                                                                    {
                                                                        v_Temp = AspExt.AspToDecimal(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue);
                                                                    }

                                                                }
                                                            }
                                                            catch
                                                            { }
                                                            #endregion
                                                            l_Sheet[l_CurrRow, l_ColIndex].Style = v_GroupLevel == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                                            XLStyle l_N = l_Sheet[l_CurrRow, l_ColIndex].Style.Clone();

                                                            l_N.Format = cel.OwningColumn.DefaultCellStyle.Format;
                                                            l_Sheet[l_CurrRow, l_ColIndex].Style = l_N;
                                                            break;

                                                        case EpH_ExportToAnyTagState.EpETAS_NumericForRight:

                                                            // Numeric-for-right columns are written as ints,
                                                            // with the same cloned N style and column Format as
                                                            // the string case.
                                                            v_Temp = AspExt.AspToInt32(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue);
                                                            #region GET REAL OBJECT VALUE IF STATE SET TO RIGHT
                                                            try
                                                            {
                                                                if (cel.FormattedValueType == typeof(System.String))
                                                                {
                                                                    if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue.ToString()))
                                                                    {
                                                                        v_Temp = "";
                                                                    }
                                                                    else
                                                                    {
                                                                        v_Temp = AspExt.AspToInt32(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue);
                                                                    }

                                                                }
                                                            }
                                                            catch
                                                            { }
                                                            #endregion
                                                            l_Sheet[l_CurrRow, l_ColIndex].Style = v_GroupLevel == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                                            XLStyle l_NN = l_Sheet[l_CurrRow, l_ColIndex].Style.Clone();
                                                            l_NN.Format = cel.OwningColumn.DefaultCellStyle.Format;

                                                            l_Sheet[l_CurrRow, l_ColIndex].Style = l_NN;
                                                            break;

                                                        case EpH_ExportToAnyTagState.EpETAS_BoolForRight:

                                                            // Bool-for-right columns start from the int value.
                                                            // With a string formatted type, 0 and 1 become
                                                            // caption texts looked up by number, and any other
                                                            // non-blank integer keeps its int value. With other
                                                            // formatted types the int stays.
                                                            v_Temp = AspExt.AspToInt32(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue);
                                                            #region GET REAL OBJECT VALUE IF STATE SET TO RIGHT
                                                            try
                                                            {
                                                                if (cel.FormattedValueType == typeof(System.String))
                                                                {

                                                                    if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue.ToString()))
                                                                    {
                                                                        v_Temp = "";
                                                                    }
                                                                    else
                                                                    {
                                                                        int vali = AspExt.AspToInt32(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue);
                                                                        if (vali == 0)
                                                                            v_Temp = BazneFunkcije.bfMojCaption("350");//ne
                                                                        else if (vali == 1)
                                                                            v_Temp = BazneFunkcije.bfMojCaption("139");//da

                                                                    }

                                                                }
                                                            }
                                                            catch
                                                            { }
                                                            #endregion
                                                            // Bool-for-right cells use the centered text style,
                                                            // cloned and given the column's Format.
                                                            l_Sheet[l_CurrRow, l_ColIndex].Style = v_GroupLevel == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;

                                                            XLStyle l_BB = l_Sheet[l_CurrRow, l_ColIndex].Style.Clone();
                                                            l_BB.Format = cel.OwningColumn.DefaultCellStyle.Format;

                                                            l_Sheet[l_CurrRow, l_ColIndex].Style = l_BB;
                                                            break;

                                                    }
                                                }
                                                #endregion
                                            }
                                            #endregion

                                            #region VALUE TYPE CELL STYLE
                                            else if (cel.ValueType == typeof(System.Int16))
                                            {
                                                // Without a tag, the cell's ValueType decides.
                                                // Integer types are converted to their own width and
                                                // get the shared N style, without the column's
                                                // Format.
                                                v_Temp = l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue.AspToInt16();
                                                l_Sheet[l_CurrRow, l_ColIndex].Style = v_GroupLevel == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                            }
                                            else if (cel.ValueType == typeof(System.Int32))
                                            {
                                                v_Temp = l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue.AspToInt32();
                                                l_Sheet[l_CurrRow, l_ColIndex].Style = v_GroupLevel == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                            }
                                            else if (cel.ValueType == typeof(System.Int64))
                                            {
                                                v_Temp = l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue.AspToInt64();
                                                l_Sheet[l_CurrRow, l_ColIndex].Style = v_GroupLevel == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                            }
                                            else if (cel.ValueType == typeof(System.DateTime))
                                            {
                                                // Dates before year 1900 become an empty cell; for
                                                // example, DateTime.MinValue has year 1 and gives
                                                // "". Other dates are written as "dd.MM.yyyy" text,
                                                // not as Excel date values.
                                                DateTime tdate = (l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue.AspToDateTime());
                                                v_Temp = tdate.Date.Year < 1900 ? "" : tdate.Date.ToString("dd.MM.yyyy");
                                                l_Sheet[l_CurrRow, l_ColIndex].Style = v_GroupLevel == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                            }
                                            else if (cel.ValueType == typeof(System.Decimal))
                                            {
                                                // Decimals follow the same blank-string rule as the
                                                // logic tags but use the shared decimal styles,
                                                // without the column's Format.
                                                v_Temp = (l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue.AspToDecimal());

                                                #region GET REAL OBJECT VALUE IF STATE SET TO RIGHT
                                                try
                                                {
                                                    if (cel.FormattedValueType == typeof(System.String))
                                                    {
                                                        if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue.ToString()))
                                                        {
                                                            v_Temp = "";
                                                        }
                                                        else
                                                        {
                                                            v_Temp = AspExt.AspToDecimal(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue);
                                                        }

                                                    }
                                                }
                                                catch
                                                { }
                                                #endregion

                                                l_Sheet[l_CurrRow, l_ColIndex].Style = v_GroupLevel == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL;
                                            }
                                            else if (cel.ValueType == typeof(System.Boolean))
                                            {
                                                // Booleans write CHECK_MARK for true and leave the
                                                // cell empty for false, in the check-mark style.
                                                bool vt = (AspExt.AspToBoolean(l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue));
                                                v_Temp = AspExt.AspToBoolean(vt) == true ? CHECK_MARK : "";
                                                l_Sheet[l_CurrRow, l_ColIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            }
                                            else if (cel.ValueType == typeof(Image))//IMAGES
                                            {
                                                // Images come from the cell's formatted value, or
                                                // from the image column's own Image when that is not
                                                // an Image. They are resized to the column width,
                                                // converted from twips to pixels, and a height of
                                                // 20. Any failure leaves the cell empty but still
                                                // gives it the check-mark style.
                                                Image img = null;
                                                v_Temp = "";
                                                
                                                try
                                                {
                                                    // Relies on the k-th visible cell matching entry k
                                                    // of seofc. An index past the end of the list is
                                                    // caught here and leaves the cell empty.
                                                    EpH_DGV_Columns_Data lColData = seofc[l_ColIndex];


                                                        img = (l_DGVRow.Cells[cel.OwningColumn.Name].FormattedValue as Image) ?? ((DataGridViewImageColumn)l_DGVRow.Cells[cel.OwningColumn.Name].OwningColumn).Image;
                                                        int w = C1XLBook.TwipsToPixels(lColData.COLUMN_WIDTH);
                                                        int h = 20;
                                                        int orgW = 0, orgH = 0;
                                                        img = EpH_GraphicsUtil.EpH_LoadAndResizeImage(img, w, h, ref orgW, ref orgH);

                                                        v_Temp = img;
                                                }
                                                catch
                                                {
                                                }

                                                l_Sheet[l_CurrRow, l_ColIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            }
                                            else
                                            {
                                                // Any other value type keeps the formatted text, in
                                                // the T text style.
                                                l_Sheet[l_CurrRow, l_ColIndex].Style = v_GroupLevel == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_T;
                                            }
                                            #endregion

                                            #endregion ENUM TAG CELL STYLE SELECTOR

                                            #region COMPLETION EXTRAS
                                            // A nonzero row level clones the chosen style as bold
                                            // and sets a group back color: ST_TOP_GRP's color for
                                            // level 100, ST_TOP1_GRP's for any other nonzero
                                            // level.
                                            if (v_GroupRowLevel != 0)
                                            {
                                                XLStyle l_B = l_Sheet[l_CurrRow, l_ColIndex].Style.Clone();
                                                l_B.Font = new Font(l_B.Font.FontFamily, l_B.Font.Size, FontStyle.Bold);
                                                l_B.BackColor = v_GroupRowLevel == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP.BackColor;
                                                l_Sheet[l_CurrRow, l_ColIndex].Style = l_B;
                                            }

                                            // The value is stored after all style choices. v_Temp
                                            // is reassigned for every visible cell, so no value
                                            // carries over from the previous cell.
                                            l_Sheet[l_CurrRow, l_ColIndex].Value = v_Temp;

                                            // Wrapping and top alignment are set on whatever style
                                            // object the cell holds at this point.
                                            l_Sheet[l_CurrRow, l_ColIndex].Style.WordWrap = true;
                                            l_Sheet[l_CurrRow, l_ColIndex].Style.AlignVert = XLAlignVertEnum.Top;
                                            // Only cells that reach this point move the column
                                            // counter, so skipped invisible cells leave no gaps.
                                            l_ColIndex++;

                                            #endregion
                                        }
                                        catch (Exception ex)
                                        {
                                            PorukaDlg.PrikaziGresku(ex.Message);
                                            return false;
                                        }

                                    }


                                   

                                    #region RowTag (Boja)
                                    //PREBACIVANJE NA BOJENJE REDA - AKO IMA TAG
                                    if (l_DGVRow.Tag != null)
                                    {
                                        // Only a Color tag colors the row. A tag of another type
                                        // leaves Color.Empty, and that value is still written as
                                        // the back color across the row.
                                        Color colorRowTag = Color.Empty;
                                        
                                        try
                                        {
                                            if (l_DGVRow.Tag is Color)
                                                colorRowTag = (Color)l_DGVRow.Tag;
                                        }
                                        catch
                                        { }

                                        try
                                        {
                                            // Covers columns 0 to seofc.Count - 1 on the current
                                            // row only. Each cell's style is cloned before
                                            // BackColor is set, so other cells sharing that style
                                            // keep their color. Any error is ignored, and the row
                                            // stays as styled.
                                            var zolw = new XLCellRange(l_CurrRow, l_CurrRow, 0, seofc.Count - 1);
                                            XLStyle l_C1BGWOLW = null;
                                            for (int i = zolw.RowFrom; i <= zolw.RowTo; i++)
                                            {
                                                for (int k = 0; k <= seofc.Count - 1; k++)
                                                {
                                                    l_C1BGWOLW = l_Sheet[i, k].Style.Clone();
                                                    l_C1BGWOLW.BackColor = colorRowTag;
                                                    l_Sheet[i, k].Style = l_C1BGWOLW;
                                                   
                                                }
                                            }
                                        }
                                        catch { }
                                        finally
                                        {
                                        }
                                        
                                    }
                                    #endregion


                                    // The next grid row goes to the next sheet row, starting again
                                    // from column 0.
                                    l_CurrRow++;
                                    l_ColIndex = 0;
                                }
                                #region footer
                                // Moves one row past the data; nothing is written to that row.
                                l_CurrRow++;
                                l_ColIndex = 0;

                                // Sets the height of each header row. With l_HeaderRowIndex 0 and
                                // l_Rows 1, only row 0 is set, to 23 * 20 = 460 twips.
                                for (int root_R = l_HeaderRowIndex; root_R <= l_HeaderRowIndex + (l_Rows - 1); root_R++)
                                {
                                    l_Sheet.Rows[root_R].Height = l_Row_Offset * 20;
                                }
                                #endregion
                            }
                            #region HEADERS

                            string hdrText = "";
                            // Headers are written into row 0 after the data, one per entry in
                            // seofc. l_ColIndex is back at 0, so header k sits above data column
                            // k.
                            foreach (EpH_DGV_Columns_Data l_Column in seofc)
                            {
                                var curCol = l_Column;
                                int l_Row = l_HeaderRowIndex;
                                // The alternate header text wins when it is not blank; otherwise
                                // the plain header text is used.
                                hdrText =EpExtendedMethodes.EpH_IsNullOrWhiteSpace(curCol.COLUMN_ALTERNATE_HEADER_TEXT) ? curCol.COLUMN_HEADER_TEXT : curCol.COLUMN_ALTERNATE_HEADER_TEXT;
                                // The style is looked up from the column's grid index and the
                                // book, so header styles can differ per column.
                                XLStyle l_HeaderStyle = GetHeaderStyle(curCol.COLUMN_INDEX,l_C1XLBook);
                                
        
                                l_Sheet[l_Row, l_ColIndex].Style = l_HeaderStyle;
                                l_Sheet[l_Row, l_ColIndex].Value = hdrText;

                                // The column width comes from the column list, in twips, and
                                // replaces the sheet default of 2000.
                                l_Sheet.Columns[l_ColIndex].Width = curCol.COLUMN_WIDTH;

                                l_ColIndex++;
                            }

                            #endregion HEADERS

                            #region SET PRINTER SETTINGS


                            // Sheets[0] is the only sheet. Each setting is copied from the printer
                            // settings in the custom format.
                            XLPrintSettings l_PS = l_C1XLBook.Sheets[0].PrintSettings;
                            l_PS.BlackAndWhite = l_SEEArgs.XCustomFormat.XPRINTER_SETTINGS.BlackAndWhite;
                            l_PS.Copies = l_SEEArgs.XCustomFormat.XPRINTER_SETTINGS.Copies;

                            l_PS.MarginTop = l_SEEArgs.XCustomFormat.XPRINTER_SETTINGS.MarginTop;
                            // When a footer is printed, the bottom margin is 0.75 whatever the
                            // configured value; otherwise the configured bottom margin applies.
                            l_PS.MarginBottom = l_SEEArgs.XCustomFormat.XPrintFooter ? 0.75 : l_SEEArgs.XCustomFormat.XPRINTER_SETTINGS.MarginBottom;
                            l_PS.MarginLeft = l_SEEArgs.XCustomFormat.XPRINTER_SETTINGS.MarginLeft;
                            l_PS.MarginRight = l_SEEArgs.XCustomFormat.XPRINTER_SETTINGS.MarginRight;

                            l_PS.Landscape = l_SEEArgs.XCustomFormat.XPRINTER_SETTINGS.Landscape;
                            l_PS.CenterHorizontal = l_SEEArgs.XCustomFormat.XPRINTER_SETTINGS.CenterHorizontal;
                            l_PS.ScalingFactor = l_SEEArgs.XCustomFormat.XPRINTER_SETTINGS.ScalingFactor;
                            l_PS.StartPage = l_SEEArgs.XCustomFormat.XPRINTER_SETTINGS.StartPage;
                            // &L and &R open the left and right footer sections, each filled with
                            // a caption looked up by number. With no footer the string is empty.
                            l_PS.Footer = l_SEEArgs.XCustomFormat.XPrintFooter ? "&L" + BazneFunkcije.bfMojCaption("8171") + "&R" + BazneFunkcije.bfMojCaption("9174") : "";
                            #endregion

                            #region SAVING
                            // temp chooses the filter: true offers only the Excel 2010 .xlsx
                            // filter and keeps the .xlsx extension.
                            bool temp = true;
                            
                            
                            
                            SaveFileDialog l_SaveFileDialog = new SaveFileDialog();
                            try
                            {
                                l_SaveFileDialog.InitialDirectory = PUTANJA_ZA_EXPORT;
                                // The suggested name is the file name, " - ", then the current
                                // time formatted as dd.MM.yyyy HH:mm:ss and passed through the
                                // cleaning helper with "_" as the replacement.
                                l_SaveFileDialog.FileName = l_SEEArgs.EpH_FILE_NAME + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters( DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"),"_");


                                string exFileExt = ".xlsx";

                                if (temp == false)
                                {
                                    l_SaveFileDialog.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                                    exFileExt = ".xls";
                                }
                                else
                                    l_SaveFileDialog.Filter = "Excel 2010|*.xlsx";

                                l_SaveFileDialog.FilterIndex = 1;
                                // There are three save paths. With
                                // EpH_BezOtvaranjaExportovanogDokumenta set, the dialog is shown
                                // and the file is saved without opening it. Otherwise,
                                // EpH_OpenExcelAutomatically saves straight into PUTANJA_ZA_EXPORT
                                // without a dialog and opens the file. Otherwise the dialog is
                                // shown, the file is saved and the user is asked whether to open
                                // it.
                                if (l_SEEArgs.EpH_BezOtvaranjaExportovanogDokumenta)
                                {
                                    if (l_SaveFileDialog.ShowDialog() == DialogResult.OK)
                                    {
                                            try
                                            {
                                                // The dialog's FileName now holds the full path the
                                                // user chose. That path is stored for the stop event
                                                // only after Save succeeds.
                                                l_C1XLBook.Save(l_SaveFileDialog.FileName);
                                                PUTANJA_RET_VAL = l_SaveFileDialog.FileName;
                                            }
                                            catch (Exception e)
                                            {
                                                // A save failure with the message "Failed to create
                                                // storage file." shows info text 6829 instead of the
                                                // raw error. Every save failure returns false.
                                                if (e.Message == "Failed to create storage file.")
                                                {
                                                    PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                    return false;
                                                }
                                                else
                                                {
                                                    PorukaDlg.PrikaziGresku(e.Message);
                                                    return false;
                                                }
                                            }
                                    }
                                }
                                else
                                {
                                    if (l_SEEArgs.EpH_OpenExcelAutomatically)
                                    {
                                        // No dialog is shown here, so FileName still holds only
                                        // the suggested name set above. The path is therefore the
                                        // export folder, a backslash, that name and ".xlsx".
                                        string patha = PUTANJA_ZA_EXPORT+@"\" + l_SaveFileDialog.FileName + exFileExt;
                                        try
                                        {
                                            l_C1XLBook.Save(patha);

                                            PUTANJA_RET_VAL = patha;

                                            // The file is opened only after Save and the path
                                            // assignment have both succeeded.
                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(patha);
                                        }
                                        catch (Exception e)
                                        {
                                            if (e.Message == "Failed to create storage file.")
                                            {
                                                PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            }
                                            else
                                            {
                                                PorukaDlg.PrikaziGresku(e.Message);
                                                return false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A cancelled dialog skips saving and the question; the
                                        // method still goes on to return true.
                                        if (l_SaveFileDialog.ShowDialog() == DialogResult.OK)
                                        {
                                            try
                                            {
                                                l_C1XLBook.Save(l_SaveFileDialog.FileName);
                                                PUTANJA_RET_VAL = l_SaveFileDialog.FileName;
                                            }
                                            catch (Exception e)
                                            {
                                                if (e.Message == "Failed to create storage file.")
                                                {
                                                    PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                    return false;
                                                }
                                                else
                                                {
                                                    PorukaDlg.PrikaziGresku(e.Message);
                                                    return false;
                                                }
                                            }

                                            // Yes opens the saved file; No shows an information
                                            // message instead.
                                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                            {
                                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(l_SaveFileDialog.FileName);
                                            }
                                            else
                                            {
                                                EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), _bStayTop: true, _Type: EpMessageBoxType.OK, _Icon: EpMessageBoxIcon.Info);
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // The dialog is disposed on every exit from the save step,
                                // including the early returns after a failed save.
                                l_SaveFileDialog.Dispose();
                            }
                            #endregion

                            // Also reached after a cancelled dialog, so true here means the save
                            // step finished, not that a file exists.
                            retval = true;
                        }

                        #endregion
                    }
                    catch (Exception exx) { PorukaDlg.PrikaziGresku(exx.Message); }
                    #endregion

                }
                finally
                {
                    // Raised on every exit, including early returns and caught exceptions. The
                    // first argument is true when the export failed. The path is empty unless a
                    // save succeeded.
                    OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(retval==false, PUTANJA_RET_VAL));
                }
                return retval;
            }
            #endregion * EpH_ExportExcel_UNI_DGV_RAW_CUSTOM *
        }
        #endregion
    }
}
