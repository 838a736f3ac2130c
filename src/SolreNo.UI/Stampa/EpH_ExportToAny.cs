/*
 * Writes the rows of a DataGridView into a new Excel 2007 workbook and saves it with no dialog;
 * the grid, file name, sheet name, column list and grouping come back from handlers of the start
 * event raised first. After loading the shared styles, it fills data rows from row 1 down, picking
 * a value conversion and style per cell from the column's DefaultCellStyle.Tag or, failing that,
 * the cell's ValueType. Only then does it write the header row at row 0 with titles, styles and
 * widths. Print settings are applied and the book is saved. A stop event always reports the
 * outcome from the finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using BibliotekaKlasa;
using BazneKlase;
using CrystalDecisions.CrystalReports.Engine;
using System.Data.SqlClient;
using System.Windows.Forms;
using C1.C1Excel;
using Albeno.Windows.Controls;
using Albeno.Windows.Controls.GalromexDialogs;
using CrystalDecisions.Windows.Forms;

namespace SolreNo.UI.Stampa
{
    /// <summary>
    ///     Export data to any file format.
    /// </summary>
    public partial class EpH_ExportToAny
    {
        #region EpH_ExcelExports
        /// <summary>
        /// Excel export helpers based on C1 Excel.
        /// </summary>
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {
            /// <summary>
            ///     Exports the grid rows to an Excel file without user interaction.
            /// </summary>
            public bool EpH_ExportExcel_UNI_DGV_RAW_Silent()
            {
                // Variables
                bool exportSuccess = false;
                // Holds the saved file path on success or the error text on failure; the finally
                // block passes it to the stop event as both messages.
                string exportConcatenatedMessage = "";
                // Reused for each visible column whose header cell implements
                // IEpDGV_ColumnHeaderCell; only the last assigned text survives the header loop.
                string ee_COLUMN_EXCEL_COMMENT = "";
                // Code
                try
                {
                    // C1XLbook variable
                    C1XLBook c1XLBook1;
                    // Initialize variables
                    int c_GRAPHIC_LOGO_FIRST_ROW = 1;
                    // The first-row constant offsets the first data row one row below the header
                    // row and goes into the start event arguments. The last-row constant times 20
                    // gives the header row height, 23 * 20 = 460.
                    int c_GRAPHIC_LOGO_LAST_ROW = 23;

                    // Create C1XLbook object
                    c1XLBook1 = new C1XLBook();

                    // Set compatiblity mode
                    c1XLBook1.CompatibilityMode = CompatibilityMode.Excel2007;


                    // remove Sheet1
                    c1XLBook1.Sheets.Clear();

                    // The arguments carry the export type, method name, title, empty column and
                    // group lists and the grid. Handlers may overwrite fields such as EpH_DGV,
                    // EpH_SHEET_NAME, EpH_FILE_NAME and EpH_COLUMNS_DATA, which are read only
                    // after this event returns.
                    EpH_StartExportEventArgs d_EpH_START_EXPORT_EVENT_ARGS = new EpH_StartExportEventArgs(EXPORT_TYPE, EpH_ExportMethodName, false, null, null, NASLOV_IZVESTAJA, "", new List<string>(), new List<EpH_DGV_Columns_Data>(), DGV, null, c_GRAPHIC_LOGO_FIRST_ROW, c_GRAPHIC_LOGO_LAST_ROW, new object[] { }, ",", ",", false, true, false, false);
                    // The event is raised before anything is read from the arguments, so every
                    // later step sees the values that handlers set.
                    OnEpH_StartExport(new object(), d_EpH_START_EXPORT_EVENT_ARGS);

                    // Exel styles
                    EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(c1XLBook1);

                    // With no grid, no sheet is built and nothing is saved; exportSuccess stays
                    // false, so the finally block reports a failure with no message text.
                    if (d_EpH_START_EXPORT_EVENT_ARGS.EpH_DGV != null)
                    {
                        // The column list is deep-cloned, so adding visible columns below leaves
                        // the list held in the event arguments unchanged.
                        List<EpH_DGV_Columns_Data> LV_COLUMNS_DATA = EpExtendedMethodes.EpH_DeepClone<List<EpH_DGV_Columns_Data>>(d_EpH_START_EXPORT_EVENT_ARGS.EpH_COLUMNS_DATA);
                        int grapic_logo_first_row = 0, first_report_data_first_row_group_row_offset = 0;
                        int rn = grapic_logo_first_row + first_report_data_first_row_group_row_offset;
                        // Both offsets are 0, so rn is 0 (the header row) and
                        // report_data_first_row is 0 + 1 = 1, the first data row.
                        int report_data_first_row = rn + c_GRAPHIC_LOGO_FIRST_ROW;
                        int column_index = 0;
                        // Serves as the running sheet row for data and is incremented once per
                        // exported grid row.
                        int report_data_last_row_cnt = report_data_first_row;

                        try
                        {
                            // Characters not allowed in file paths become underscores; if the
                            // helper throws, the error is ignored and the name is kept as the
                            // handler set it.
                            d_EpH_START_EXPORT_EVENT_ARGS.EpH_SHEET_NAME = EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(d_EpH_START_EXPORT_EVENT_ARGS.EpH_SHEET_NAME, "_");
                        }
                        catch
                        {

                        }
                        // A null or whitespace-only sheet name falls back to the fixed name
                        // "Izvestaj".
                        string sheelName = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(d_EpH_START_EXPORT_EVENT_ARGS.EpH_SHEET_NAME) ? "Izvestaj" : d_EpH_START_EXPORT_EVENT_ARGS.EpH_SHEET_NAME;

                        // Names are cut to their first 30 characters; a 42-character name keeps
                        // characters 0 through 29.
                        if (sheelName.Length > 30)
                        {
                            sheelName = sheelName.Substring(0, 30);
                        }
                        // The workbook holds no sheets after Clear, so this sheet becomes
                        // Sheets[0], which the print settings below rely on.
                        XLSheet xlSheet = c1XLBook1.Sheets.Add(sheelName);
                        // Sets the width used by any column that the header loop does not size
                        // later.
                        xlSheet.DefaultColumnWidth = 2000;
                        // Add DGV header to XLSheet
                        if (LV_COLUMNS_DATA.Count == 0)
                        {
                            // Header data is built from the grid only when no handler supplied a
                            // column list.
                            if (d_EpH_START_EXPORT_EVENT_ARGS.EpH_DGV != null)
                            {
                                // Columns are walked in collection order and hidden ones are
                                // skipped. The cell loop later walks cells in the same order with
                                // the same skip, so header entries and data columns line up by
                                // position.
                                foreach (DataGridViewColumn dataGridViewColumn in d_EpH_START_EXPORT_EVENT_ARGS.EpH_DGV.Columns)
                                {
                                    if (!dataGridViewColumn.Visible) { continue; }
                                    LV_COLUMNS_DATA.Add(new EpH_DGV_Columns_Data(dataGridViewColumn));
                                    if (dataGridViewColumn.HeaderCell is IEpDGV_ColumnHeaderCell)
                                    {
                                        // Reads the column comment text from the header cell when
                                        // that cell implements IEpDGV_ColumnHeaderCell.
                                        ee_COLUMN_EXCEL_COMMENT = ((IEpDGV_ColumnHeaderCell)dataGridViewColumn.HeaderCell).EpKomentarKolone;
                                        if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(ee_COLUMN_EXCEL_COMMENT))
                                        {
                                            int r_number = 0;
                                            // The box height counts the text lines plus one; two
                                            // lines give r_number 3, and the next statements set
                                            // the box to 5000 wide and 3 * 220 + 320 = 980 high.
                                            r_number = ee_COLUMN_EXCEL_COMMENT.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;
                                            // The comment goes on the header row rn at
                                            // column_index, which counts only visible columns. The
                                            // next statement resizes the comment just added, found
                                            // as the last entry of Comments.
                                            xlSheet.Comments.Add(rn, column_index, dataGridViewColumn.HeaderText, ee_COLUMN_EXCEL_COMMENT, true);
                                            ((C1.C1Excel.XLShape)xlSheet.Comments[xlSheet.Comments.Count - 1].TextBox).Rectangle = new System.Drawing.Rectangle(((C1.C1Excel.XLShape)xlSheet.Comments[xlSheet.Comments.Count - 1].TextBox).Rectangle.X, ((C1.C1Excel.XLShape)xlSheet.Comments[xlSheet.Comments.Count - 1].TextBox).Rectangle.Y, 5000, (r_number) * 220 + 320);

                                        }
                                    }
                                    // Incremented only for visible columns, so column_index is the
                                    // sheet column and not the grid column index.
                                    column_index++;
                                }
                            }

                        }


                        // Add DGV data to XLSheet
                        object outputValue = null;
                        // isRowBold and grp_row_value control the bold variants of the styles
                        // below; cnt is the sheet column within the current row.
                        bool isRowBold = false;
                        int grp_row_value = 0;
                        int cnt = 0;
                        // Outline summaries are placed above their detail rows and to the right of
                        // their detail columns.
                        xlSheet.OutlinesBelow = false;
                        xlSheet.OutlinesRight = true;
                        // Each grid row becomes one sheet row starting at report_data_first_row,
                        // unless the grouping check below skips it.
                        foreach (DataGridViewRow dgvr in d_EpH_START_EXPORT_EVENT_ARGS.EpH_DGV.Rows)
                        {
                            // Skip grouped rows (rows with a non-zero grouping value)
                            if (d_EpH_START_EXPORT_EVENT_ARGS.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                            {
                                // Grouping applies only when the handler supplied group items and
                                // named a grouping column.
                                if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(d_EpH_START_EXPORT_EVENT_ARGS.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME))
                                {
                                    // The grouping column's formatted value is read as an integer;
                                    // a nonzero value drops the row from the export. A missing
                                    // column name makes the indexer throw, which the outer catch
                                    // turns into a failed export.
                                    grp_row_value = dgvr.Cells[d_EpH_START_EXPORT_EVENT_ARGS.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue.AspToInt32();
                                    if (grp_row_value != 0)
                                    {
                                        continue;
                                    }
                                }
                            }


                            // Cells are walked in grid column order, matching the header entries
                            // built above.
                            foreach (DataGridViewCell dgvc in dgvr.Cells)
                            {
                                // Skip columns where DataGridView.Visible==false                                  
                                try
                                {
                                    // A hidden cell is skipped before cnt advances, so the visible
                                    // cells fill adjacent sheet columns with no gaps.
                                    if (!dgvc.Visible) { continue; }
                                    // Starts as the formatted text; the branches below replace it
                                    // with a typed value, a mark or an image when the column calls
                                    // for one.
                                    outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.ToString();
                                    // The column tag is checked before the value type, so a tagged
                                    // column never reaches the ValueType branches; a tag matching
                                    // none of the cases keeps the text value with no style
                                    // assigned.
                                    if (dgvc.OwningColumn.DefaultCellStyle.Tag != null)
                                    {
                                        if (dgvc.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                        {
                                            // Each EpDataTypes case writes the formatted value
                                            // as-is and chooses a regular or bold style; any other
                                            // EpDataTypes value keeps the text and assigns no
                                            // style.
                                            switch ((EpDataTypes)dgvc.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                case EpDataTypes.epEnum:
                                                    outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue;
                                                    // The regular style is used when grp_row_value is 0
                                                    // and the bold one otherwise; the date, datetime and
                                                    // number cases below follow the same rule.
                                                    xlSheet[report_data_last_row_cnt, cnt].Style = grp_row_value == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                    break;
                                                case EpDataTypes.epDate:
                                                    outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue;
                                                    xlSheet[report_data_last_row_cnt, cnt].Style = grp_row_value == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                                    break;
                                                case EpDataTypes.epDateTime:
                                                    outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue;
                                                    xlSheet[report_data_last_row_cnt, cnt].Style = grp_row_value == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATETIME;
                                                    break;
                                                case EpDataTypes.epTime:
                                                    outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue;
                                                    // Time values take the centered text styles with
                                                    // horizontal alignment changed to right. The change
                                                    // is made on clones, not on the shared EpH_StylesUNI
                                                    // instances.
                                                    XLStyle styleT_C2 = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                    styleT_C2.AlignHorz = XLAlignHorzEnum.Right;
                                                    XLStyle styleB_C2 = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                    styleB_C2.AlignHorz = XLAlignHorzEnum.Right;
                                                    xlSheet[report_data_last_row_cnt, cnt].Style = grp_row_value == 0 ? styleT_C2 : styleB_C2;
                                                    break;
                                                case EpDataTypes.epCENA: // decimal format n4
                                                    // The value is converted to decimal, and the decimal
                                                    // style clones take the column's own
                                                    // DefaultCellStyle.Format, so the sheet shows the
                                                    // grid's number format.
                                                    outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                    XLStyle styleK_C = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                    styleK_C.Format = dgvc.OwningColumn.DefaultCellStyle.Format;
                                                    XLStyle styleBK_C = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();
                                                    styleBK_C.Format = dgvc.OwningColumn.DefaultCellStyle.Format;
                                                    xlSheet[report_data_last_row_cnt, cnt].Style = grp_row_value == 0 ? styleK_C : styleBK_C;

                                                    break;
                                                default:
                                                    break;

                                            }
                                        }
                                        else if (dgvc.OwningColumn.DefaultCellStyle.Tag is List<Color> && dgvc.ValueType == typeof(bool))
                                        {
                                            // A bool column tagged with a color list writes
                                            // BULLET_MARK for true and nothing for false. It
                                            // colors the mark with list entry 1 for true and entry
                                            // 0 for false, so the list needs at least two colors.
                                            bool boolV = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToBoolean();
                                            List<Color> lstColors = dgvc.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                            Color itmCol = lstColors[boolV ? 1 : 0];
                                            outputValue = boolV ? BULLET_MARK : "";
                                            xlSheet[report_data_last_row_cnt, cnt].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            XLStyle clnStyle10 = xlSheet[report_data_last_row_cnt, cnt].Style.Clone();
                                            // The check-mark style is cloned and set to bold at
                                            // one point above its size before the chosen color is
                                            // applied.
                                            clnStyle10.Font = new Font(clnStyle10.Font.FontFamily, clnStyle10.Font.Size + 1, FontStyle.Bold);
                                            clnStyle10.ForeColor = itmCol;
                                            xlSheet[report_data_last_row_cnt, cnt].Style = clnStyle10;
                                        }
                                        else if (dgvc.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                                        {
                                            // For non-bool columns the integer value indexes the
                                            // color list directly; a value of 2 picks
                                            // lstColors[2]. A value outside the list throws, and
                                            // the outer catch ends the export with false.
                                            int intV = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToInt32();
                                            List<Color> lstColors = dgvc.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                            Color itmCol = lstColors[intV];
                                            // Only values greater than zero get BULLET_MARK; zero
                                            // and negative values leave the cell empty but still
                                            // set its color.
                                            outputValue = intV > 0 ? BULLET_MARK : "";
                                            xlSheet[report_data_last_row_cnt, cnt].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            XLStyle clnStyle11 = xlSheet[report_data_last_row_cnt, cnt].Style.Clone();
                                            clnStyle11.Font = new Font(clnStyle11.Font.FontFamily, clnStyle11.Font.Size + 1, FontStyle.Bold);
                                            clnStyle11.ForeColor = itmCol;
                                            xlSheet[report_data_last_row_cnt, cnt].Style = clnStyle11;
                                        }
                                        else if (dgvc.OwningColumn.DefaultCellStyle.Tag is EpH_ColorItemList)
                                        {
                                            // The color item is looked up by the integer value
                                            // through EpH_GetItem; the mark rule is the same as
                                            // for plain color lists, with the color taken from
                                            // ItemColor.
                                            int intV = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToInt32();
                                            EpH_ColorItemList clrItms = dgvc.OwningColumn.DefaultCellStyle.Tag as EpH_ColorItemList;
                                            EpH_ColorItem itm = clrItms.EpH_GetItem(intV);
                                            outputValue = intV > 0 ? BULLET_MARK : "";
                                            xlSheet[report_data_last_row_cnt, cnt].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            XLStyle clnStyle = xlSheet[report_data_last_row_cnt, cnt].Style.Clone();
                                            clnStyle.Font = new Font(clnStyle.Font.FontFamily, clnStyle.Font.Size + 1, FontStyle.Bold);
                                            clnStyle.ForeColor = itm.ItemColor;
                                            xlSheet[report_data_last_row_cnt, cnt].Style = clnStyle;
                                            // When the item asks for it, the item's ItemColorText
                                            // is attached as a cell comment. It is sized by the
                                            // same rule as header comments, and the column's
                                            // alternate header text is passed as the first string.
                                            if (itm.ItemColorTextAsToolTip)
                                            {
                                                string altHTxt = "";
                                                if (dgvc.OwningColumn.HeaderCell is IEpDGV_ColumnHeaderCell)
                                                {
                                                    altHTxt = ((IEpDGV_ColumnHeaderCell)dgvc.OwningColumn.HeaderCell).EpAlternateHeaderText;
                                                }
                                                string r_comm = itm.ItemColorText.ToString();
                                                if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(r_comm))
                                                {
                                                    int r_number = 0;
                                                    r_number = r_comm.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;
                                                    xlSheet.Comments.Add(report_data_last_row_cnt, cnt, altHTxt, r_comm, true);
                                                    ((C1.C1Excel.XLShape)xlSheet.Comments[xlSheet.Comments.Count - 1].TextBox).Rectangle = new System.Drawing.Rectangle(((C1.C1Excel.XLShape)xlSheet.Comments[xlSheet.Comments.Count - 1].TextBox).Rectangle.X, ((C1.C1Excel.XLShape)xlSheet.Comments[xlSheet.Comments.Count - 1].TextBox).Rectangle.Y, 5000, (r_number) * 220 + 320);
                                                }
                                            }
                                        }
                                        else if (dgvc.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                        {
                                            // An AsDecimal tag turns the value into a decimal and
                                            // gives it the number style, with the column's
                                            // DefaultCellStyle.Format applied on a clone.
                                            if ((EpH_ExportToAnyTagState)dgvc.OwningColumn.DefaultCellStyle.Tag == EpH_ExportToAnyTagState.AsDecimal)
                                            {
                                                outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                try
                                                {
                                                    // When the formatted value is a string that is
                                                    // blank, the cell is written as empty text instead
                                                    // of the result of converting blank text; conversion
                                                    // errors here are ignored and leave the first value
                                                    // in place.
                                                    if (dgvc.FormattedValueType == typeof(string))
                                                    {
                                                        if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.ToString()))
                                                        {
                                                            outputValue = "";
                                                        }
                                                        else
                                                        {
                                                            outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                        }
                                                    }
                                                }
                                                catch { }
                                                xlSheet[report_data_last_row_cnt, cnt].Style = grp_row_value == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                                XLStyle clnStyle = xlSheet[report_data_last_row_cnt, cnt].Style.Clone();
                                                clnStyle.Format = dgvc.OwningColumn.DefaultCellStyle.Format;
                                                xlSheet[report_data_last_row_cnt, cnt].Style = clnStyle;
                                            }
                                            else if ((EpH_ExportToAnyTagState)dgvc.OwningColumn.DefaultCellStyle.Tag == EpH_ExportToAnyTagState.AsInt32)
                                            {
                                                // AsInt32 follows the AsDecimal steps with an
                                                // integer conversion, including the blank-string
                                                // case and the column format on a cloned number
                                                // style.
                                                outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToInt32();
                                                try
                                                {
                                                    if (dgvc.FormattedValueType == typeof(string))
                                                    {
                                                        if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.ToString()))
                                                        {
                                                            outputValue = "";
                                                        }
                                                        else
                                                        {
                                                            outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToInt32();
                                                        }
                                                    }
                                                }
                                                catch { }
                                                xlSheet[report_data_last_row_cnt, cnt].Style = grp_row_value == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                                XLStyle clnStyle = xlSheet[report_data_last_row_cnt, cnt].Style.Clone();
                                                clnStyle.Format = dgvc.OwningColumn.DefaultCellStyle.Format;
                                                xlSheet[report_data_last_row_cnt, cnt].Style = clnStyle;
                                            }
                                            else if ((EpH_ExportToAnyTagState)dgvc.OwningColumn.DefaultCellStyle.Tag == EpH_ExportToAnyTagState.AsYesNo)
                                            {
                                                // AsYesNo starts from the integer value; a blank
                                                // string yields an empty cell, and the number style
                                                // is replaced by the centered text style.
                                                outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToInt32();
                                                try
                                                {
                                                    if (dgvc.FormattedValueType == typeof(string))
                                                    {
                                                        if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.ToString()))
                                                        {
                                                            outputValue = "";
                                                        }
                                                        else
                                                        {
                                                            int intV = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToInt32();
                                                            // A value of 0 becomes the caption looked up with
                                                            // key "350" and 1 the caption with key "139"; any
                                                            // other integer stays as the number read first.
                                                            if (intV == 0) { outputValue = BazneFunkcije.bfMojCaption("350"); }
                                                            else if (intV == 1) { outputValue = BazneFunkcije.bfMojCaption("139"); }
                                                        }
                                                    }
                                                }
                                                catch { }
                                                xlSheet[report_data_last_row_cnt, cnt].Style = grp_row_value == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                XLStyle clnStyle = xlSheet[report_data_last_row_cnt, cnt].Style.Clone();
                                                clnStyle.Format = dgvc.OwningColumn.DefaultCellStyle.Format;
                                                xlSheet[report_data_last_row_cnt, cnt].Style = clnStyle;
                                            }
                                        }
                                    }
                                    else if (dgvc.ValueType == typeof(Int16))
                                    {
                                        // Untagged Int16, int and Int64 columns are converted to
                                        // their own integer width and given the number style.
                                        outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToInt16();
                                        xlSheet[report_data_last_row_cnt, cnt].Style = grp_row_value == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                    }
                                    else if (dgvc.ValueType == typeof(int))
                                    {
                                        outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToInt32();
                                        xlSheet[report_data_last_row_cnt, cnt].Style = grp_row_value == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                    }
                                    else if (dgvc.ValueType == typeof(Int64))
                                    {
                                        outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToInt64();
                                        xlSheet[report_data_last_row_cnt, cnt].Style = grp_row_value == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                    }
                                    else if (dgvc.ValueType == typeof(DateTime))
                                    {
                                        // An untagged DateTime column is written as dd.MM.yyyy
                                        // text, not as a date value; a year before 1900, such as
                                        // the year 1 of DateTime.MinValue, gives an empty cell.
                                        DateTime filteredOutputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToDateTime();
                                        outputValue = filteredOutputValue.Date.Year < 1900 ? "" : filteredOutputValue.Date.ToString("dd.MM.yyyy");
                                        xlSheet[report_data_last_row_cnt, cnt].Style = grp_row_value == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;

                                    }
                                    else if (dgvc.ValueType == typeof(decimal))
                                    {
                                        // An untagged decimal column applies the same blank-string
                                        // rule as the AsDecimal tag but keeps the shared decimal
                                        // style with no column format.
                                        outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToDecimal();
                                        try
                                        {
                                            if (dgvc.FormattedValueType == typeof(string))
                                            {
                                                if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.ToString()))
                                                {
                                                    outputValue = "";
                                                }
                                                else
                                                {
                                                    outputValue = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                }
                                            }
                                        }
                                        catch { }
                                        xlSheet[report_data_last_row_cnt, cnt].Style = grp_row_value == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL;
                                    }
                                    else if (dgvc.ValueType == typeof(bool))
                                    {
                                        bool boolV = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.AspToBoolean();
                                        // An untagged bool column writes CHECK_MARK for true and
                                        // an empty string for false, using the check-mark style.
                                        outputValue = boolV.AspToBoolean() ? CHECK_MARK : "";
                                        xlSheet[report_data_last_row_cnt, cnt].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                    }
                                    else if (dgvc.ValueType == typeof(System.Drawing.Image))
                                    {
                                        // The output starts as empty text, so if loading or
                                        // resizing the image throws, the cell stays empty and the
                                        // export goes on.
                                        Image imgValue = null;
                                        outputValue = "";
                                        try
                                        {
                                            // LV_COLUMNS_DATA is indexed by the sheet column cnt,
                                            // which lines up with the grid only when the list was
                                            // built from the visible columns in order.
                                            EpH_DGV_Columns_Data curCol = LV_COLUMNS_DATA[cnt];
                                            // The cell's own formatted image is preferred; when it
                                            // is not an Image, the image set on the owning
                                            // DataGridViewImageColumn is used.
                                            imgValue = dgvc.FormattedValue as Image ?? ((DataGridViewImageColumn)dgvr.Cells[dgvc.OwningColumn.Name].OwningColumn).Image;
                                            // The column width in twips is converted to pixels for
                                            // the target width; at 96 DPI, 1500 twips is 100
                                            // pixels. The target height is fixed at 20 pixels.
                                            int imageWidth = C1XLBook.TwipsToPixels((double)curCol.COLUMN_WIDTH);
                                            int imageHeight = 20;
                                            int createdWidth = 0;
                                            int createdHeigth = 0;
                                            imgValue = EpH_GraphicsUtil.EpH_LoadAndResizeImage(imgValue, imageWidth, imageHeight, ref createdWidth, ref createdHeigth);
                                            outputValue = imgValue;
                                        }
                                        catch { }
                                        xlSheet[report_data_last_row_cnt, cnt].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                    }
                                    else
                                    {
                                        // Any other value type keeps the formatted text and gets
                                        // the text style.
                                        xlSheet[report_data_last_row_cnt, cnt].Style = grp_row_value == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_T;
                                    }

                                    // When isRowBold is set, the cell's current style is cloned to
                                    // bold, with the back color of ST_TOP_GRP when grp_row_value
                                    // is 100 and of ST_TOP1_GRP otherwise.
                                    if (isRowBold)
                                    {
                                        XLStyle clmStyleBold = xlSheet[report_data_last_row_cnt, cnt].Style.Clone();
                                        clmStyleBold.Font = new System.Drawing.Font(clmStyleBold.Font.FontFamily, clmStyleBold.Font.Size, System.Drawing.FontStyle.Bold);
                                        clmStyleBold.BackColor = grp_row_value == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP.BackColor;
                                        xlSheet[report_data_last_row_cnt, cnt].Style = clmStyleBold;
                                    }

                                    // The value is written after the style, so the cell shows the
                                    // converted value under its final style.
                                    xlSheet[report_data_last_row_cnt, cnt].Value = outputValue;
                                    cnt++;
                                }
                                catch (Exception ex)
                                {
                                    // Any error inside a cell shows a message dialog and ends the
                                    // method with false. The finally block still raises the stop
                                    // event, with the error text not included in its message.
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }
                            // Next DGV row
                            report_data_last_row_cnt++;
                            // The column counter goes back to 0 for the next row;
                            // report_data_last_row_cnt has just moved down one row.
                            cnt = 0;
                        }

                        // Heder style
                        report_data_last_row_cnt++;
                        cnt = 0;
                        // Styling the grid header row
                        cnt = 0;
                        // With rn 0 and the first-row constant 1, only row 0, the header row, is
                        // sized; it gets 23 * 20 = 460.
                        for (int r = rn; r <= (rn + (c_GRAPHIC_LOGO_FIRST_ROW - 1)); r++)
                        {
                            // XLSheet content is row-oriented! (set row heigth of the DataGridView -> will be set for all columns in the respective row in the XLSheet!)
                            xlSheet.Rows[r].Height = c_GRAPHIC_LOGO_LAST_ROW * 20;
                        }

                        // Styling the grid header column

                        // Inject Excel header gategories/column names (=DataGridView headers)
                        string rTitle = "";
                        // Header cells are written last on row rn, one per column entry in list
                        // order, from sheet column 0.
                        foreach (EpH_DGV_Columns_Data datc in LV_COLUMNS_DATA)
                        {
                            EpH_DGV_Columns_Data datd = datc;
                            int report_data_columns_offset_cnt = rn;
                            // The alternate header text is used when present; otherwise the plain
                            // header text is.
                            rTitle = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(datd.COLUMN_ALTERNATE_HEADER_TEXT) ? datd.COLUMN_HEADER_TEXT : datd.COLUMN_ALTERNATE_HEADER_TEXT;
                            // The header style is chosen from the column's COLUMN_INDEX, not from
                            // its sheet position cnt.
                            XLStyle hdrStyle = EpH_ExportToAny.GetHeaderStyle(datd.COLUMN_INDEX, c1XLBook1);
                            xlSheet[report_data_columns_offset_cnt, cnt].Style = hdrStyle;
                            xlSheet[report_data_columns_offset_cnt, cnt].Value = rTitle;
                            // XLSheet content is col-oriented! (set col width of the DataGridView -> will be set for all columns col the respective row in the XLSheet!)
                            xlSheet.Columns[cnt].Width = datd.COLUMN_WIDTH;
                            cnt++;
                        }


                        // Sheets[0] is the one sheet added above; it is set to print in black and
                        // white, two copies, portrait and centered horizontally.
                        XLPrintSettings xlPrintSettings1 = c1XLBook1.Sheets[0].PrintSettings;
                        xlPrintSettings1.BlackAndWhite = true;
                        xlPrintSettings1.Copies = 2;
                        xlPrintSettings1.MarginTop = 1;
                        xlPrintSettings1.MarginBottom = 1;
                        xlPrintSettings1.MarginLeft = 0;
                        xlPrintSettings1.MarginRight = 0;
                        xlPrintSettings1.Landscape = false;
                        xlPrintSettings1.CenterHorizontal = true;
                        try
                        {
                            string exportPath = d_EpH_START_EXPORT_EVENT_ARGS.EpH_FILE_NAME;
                            // The workbook goes to the path supplied through EpH_FILE_NAME; only a
                            // successful save sets exportSuccess to true and makes the path the
                            // reported message.
                            c1XLBook1.Save(exportPath);
                            exportConcatenatedMessage = exportPath;
                            exportSuccess = true;
                        }
                        catch (Exception ex)
                        {
                            // This exact exception text is replaced with the localized message for
                            // key "6829"; every other save error reports its own message.
                            if (ex.Message == "Failed to create storage file.")
                            {
                                exportConcatenatedMessage = BazneFunkcije.dajTextPoruke("6829");
                                exportSuccess = false;
                            }
                            else
                            {
                                exportConcatenatedMessage = ex.Message;
                                exportSuccess = false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any error outside the cell loop, including those from the start event
                    // handlers, becomes the reported message and gives a false result.
                    exportConcatenatedMessage = ex.Message;
                    exportSuccess = false;
                }
                finally
                {
                    // Raised on every path, including the early return from the cell loop. Both
                    // failure flags are the inverse of exportSuccess, and the same text is passed
                    // as both messages.
                    OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!exportSuccess, exportConcatenatedMessage, !exportSuccess, exportConcatenatedMessage));

                }

                // True only when the workbook was saved.
                return exportSuccess;
            }
        }
        #endregion
    }
}
