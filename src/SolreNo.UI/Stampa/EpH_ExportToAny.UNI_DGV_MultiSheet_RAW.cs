/*
 * Builds one Excel workbook from a list of DataGridViews, one sheet per grid, then saves it and
 * may open it. The method raises OnEpH_StartExport with default arguments and reads back what
 * handlers put on that same object: the grids, the optional sheet names, the header-row count, the
 * column metadata and the grouping items. For each grid it first writes group header rows and
 * typed data cells below the header area, then draws the merged header rows. After all sheets are
 * built, it sets print options on the first sheet and picks one of three save paths from two
 * argument flags. The finally block raises OnEpH_StopExport on every exit with the success flag
 * and the saved file name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;


using C1.C1Excel;
using C1.Win.C1Input;

using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

using BibliotekaKlasa;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {

            #region EpH_ExportExcel_UNI_DGV_MultiSheet

            /// <summary>
            /// Returns true once every sheet is built and the save step has run. Returns false when
            /// the grid list is missing, when the extra data can't be indexed, or when a cell, a
            /// save or any other step throws. Errors are shown through PorukaDlg and are not
            /// rethrown, so callers see only the bool and the stop event.
            /// </summary>
            public bool EpH_ExportExcel_UNI_DGV_MultiSheet_RAW()
            {
                // The finally block reads this flag. It turns true only at the end of the save
                // section, so every early return or exception reports a failed export to
                // OnEpH_StopExport.
                bool OVERAL_FLAG = false;
                // Set only after a successful Save call. It stays empty when the dialog is
                // cancelled or saving fails, and goes to the stop event as it stands.
                string OVERAL_FILENAME = "";

                // Holds each header cell's column comment while the column metadata is built from
                // the grid.
                string tempString = "";

                C1XLBook C1CustomWB;

                int vRow;
                int vRowHeight;

                // Event Args //
                EpH_StartExportEventArgs mStartExportEventArgs;

                string vSheetName = "";
                List<DataGridView> tListDGV = null;
                try
                {
                    C1CustomWB = new C1.C1Excel.C1XLBook();
                    C1CustomWB.CompatibilityMode = CompatibilityMode.NoLimits;
                    // Clearing the sheets makes Sheets.Count equal to the number of grids already
                    // exported. The naming step below uses that count as the index into the
                    // sheet-name list.
                    C1CustomWB.Sheets.Clear();


                    // These are the defaults handed to the event: one header row, 23 high.
                    // Handlers can change both on the arguments, and each grid reads the
                    // header-row count back from there.
                    vRow = 1;
                    vRowHeight = 23;

                    // The arguments start almost empty: no column data, no extra data, the report
                    // title as heading and comma separators. The trailing flags are positional, so
                    // check the constructor's parameter order before changing any of them.
                    mStartExportEventArgs = new EpH_StartExportEventArgs(
                                EXPORT_TYPE,
                                EpH_ExportMethodName,
                                false,
                                null,
                                null,
                                EpH_ExportToAny.NASLOV_IZVESTAJA,
                                "",
                                new List<string>(),
                                new List<EpH_DGV_Columns_Data>(),
                                DGV,
                                null,
                                vRow,
                                vRowHeight,
                                new object[0],
                                ",",
                                ",",
                                false,
                                true,
                                false,
                                false);

                    // Handlers fill this same argument object, and everything below reads its
                    // properties back. The export therefore depends on a handler setting
                    // EpH_DODATNI_PODACI. If it isn't an object array, the indexing below throws,
                    // and the outer catch shows the error and returns false.
                    OnEpH_StartExport(new object(), mStartExportEventArgs);

                    // Registers the shared styles with this workbook before any cell is given one
                    // of the ST_ styles.
                    EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(C1CustomWB);

                    vSheetName = "";
                    // Slot 0 of the extra data is the list of grids, one sheet each. If the slot
                    // holds anything other than a List<DataGridView>, the cast yields null and no
                    // sheet is exported.
                    tListDGV = (mStartExportEventArgs.EpH_DODATNI_PODACI as object[])[0] as List<DataGridView>;
                    List<string> vSheetNameList = new List<string>();
                    try
                    {
                        // Slot 1 is an optional list of sheet names. A missing slot, a one-element
                        // array and a wrong type all end in an empty list, which sends naming to
                        // the tag fallback below.
                        vSheetNameList = (mStartExportEventArgs.EpH_DODATNI_PODACI as object[])[1] as List<string> ?? new List<string>();
                    }
                    catch { }

                    // With no grid list, both the sheet loop and the save section are skipped. The
                    // method then returns false and the stop event reports a failure.
                    if (tListDGV != null)
                    {
                        // The loop variable DGV hides the member DGV that was handed to the event.
                        // Inside this loop every use of DGV refers to the grid being exported now.
                        foreach (DataGridView DGV in tListDGV)
                        {
                            // Only an alias: all sheets are added to C1CustomWB, which is the
                            // workbook that gets saved.
                            C1XLBook myC1CustomWB = C1CustomWB;
                            // Each grid starts from its own deep copy of the event's column
                            // metadata. Columns added for one grid therefore do not carry over
                            // into the next grid's header layout.
                            List<EpH_DGV_Columns_Data> EpH_COLUMNS_DATA = mStartExportEventArgs.EpH_COLUMNS_DATA.EpH_DeepClone();
                            int row;
                            int columnGroupLevel = 0;
                            string vFileExportName = "";

                            // This is the number of header rows above the data. Because row_nn is
                            // 0, data starts at this row index: with 2 header rows, the first
                            // group or data row is sheet row 2.
                            vRow = mStartExportEventArgs.EpH_BrojRedovaZaglavlja;
                            try
                            {
                                // Both branches of the conditional yield the grid's own
                                // ColumnHeadersHeight. When it differs from the event's value it
                                // is taken, and when it matches the two numbers are equal.
                                // Example: event 23 and grid 30 give 30.
                                vRowHeight = mStartExportEventArgs.EpH_RowZaglavljaHeight != DGV.ColumnHeadersHeight ? DGV.ColumnHeadersHeight : mStartExportEventArgs.EpH_RowZaglavljaHeight;
                            }
                            catch { }

                            int row_first = 0;
                            int row_number_zaglavlja_first = 0;
                            int row_nn;
                            int row_nn_off_group;
                            int row_nn_offset;

                            // row_nn is always 0 here, so the header occupies rows 0 to vRow-1.
                            // row_nn_off_group is the moving write position for group and data
                            // rows, and row_number_zaglavlja_orig fixes the header's top row for
                            // the header pass.
                            row_nn = row_first + row_number_zaglavlja_first;
                            row_nn_off_group = row_nn + vRow;
                            row_nn_offset = row_nn + vRow;

                            int columnIndex = 0;
                            int row_first_orig = row_nn_off_group;
                            int row_number_zaglavlja_orig = row_nn;

                            vFileExportName = mStartExportEventArgs.EpH_FILE_NAME;
                            vSheetName = "";

                            // A name from the list is taken at this grid's position, counted by
                            // the sheets already added. If the list is too short, the name is
                            // "Sheet" plus the next number. Example: the third grid with a
                            // two-name list becomes "Sheet3".
                            if (vSheetNameList.Count > 0)
                            {
                                try
                                {
                                    vSheetName = vSheetNameList[myC1CustomWB.Sheets.Count].ToString();
                                    vFileExportName = vSheetName;
                                }
                                catch
                                {
                                    vSheetName = "Sheet" + (myC1CustomWB.Sheets.Count + 1).ToString();
                                }
                            }
                            else
                            {
                                // With no name list, the grid's DefaultCellStyle.Tag text is used.
                                // An empty or whitespace tag falls back to the same numbered
                                // "Sheet" name.
                                string vTagText = (DGV.DefaultCellStyle.Tag ?? "").ToString();
                                vSheetName = vTagText.EpH_IsNullOrWhiteSpace() ? "Sheet" + (myC1CustomWB.Sheets.Count + 1).ToString() : vTagText;
                            }

                            // Names longer than 30 characters are cut to their first 30. Because
                            // the cut happens before the sheet is added, later Sheets[vSheetName]
                            // lookups use the same string.
                            if (vSheetName.Length > 30)
                            {
                                vSheetName = vSheetName.Substring(0, 30);
                            }
                            XLSheet mySheet = myC1CustomWB.Sheets.Add(vSheetName);
                            // This width applies to columns the header pass doesn't size. The
                            // header pass sets each exported column's width from COLUMN_WIDTH, in
                            // the same units.
                            mySheet.DefaultColumnWidth = 2000;

                            #region EpH_COLUMNS_DATA

                            // When handlers supplied no column metadata, it is built here from the
                            // grid's visible columns in Columns order. columnIndex counts only
                            // visible columns, so it matches the sheet column each one lands in.
                            if (EpH_COLUMNS_DATA.Count == 0)
                            {
                                if (DGV != null)
                                {
                                    columnIndex = 0;
                                    foreach (DataGridViewColumn column in DGV.Columns)
                                    {
                                        if (!column.Visible)
                                        {
                                            continue;
                                        }

                                        EpH_COLUMNS_DATA.Add(new EpH_DGV_Columns_Data(column));
                                        // A header cell that carries a column comment gets an
                                        // Excel note on row row_nn, which is the top header row.
                                        // The note sits at the column's visible position and uses
                                        // the header text as its author.
                                        if (column.HeaderCell is IEpDGV_ColumnHeaderCell)
                                        {
                                            tempString = ((IEpDGV_ColumnHeaderCell)column.HeaderCell).EpKomentarKolone;
                                            if (!tempString.EpH_IsNullOrWhiteSpace())
                                            {
                                                // The line count plus one sizes the note box. For a
                                                // two-line comment, Split gives 2, so
                                                // vCommentRowCount is 3 and the box is 3*220+320 =
                                                // 980 high and 5000 wide.
                                                int vCommentRowCount = ((tempString as String).Split(new string[] { "\r\n", "\r", "\n" },
                                                                            StringSplitOptions.None)).Count() + 1;

                                                myC1CustomWB.Sheets[vSheetName].Comments.Add(row_nn,
                                                                                             columnIndex,
                                                                                             column.HeaderText,
                                                                                             tempString,
                                                                                             true);

                                                // The comment just added is the last one in the
                                                // collection. It is resized in place, keeping its X
                                                // and Y and changing only the width and height.
                                                myC1CustomWB.Sheets[vSheetName].Comments[myC1CustomWB.Sheets[vSheetName].Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(myC1CustomWB.Sheets[vSheetName].Comments[myC1CustomWB.Sheets[vSheetName].Comments.Count - 1].TextBox.Rectangle.X,
                                                                                                                                                                                               myC1CustomWB.Sheets[vSheetName].Comments[myC1CustomWB.Sheets[vSheetName].Comments.Count - 1].TextBox.Rectangle.Y,
                                                                                                                                                                                               5000,
                                                                                                                                                                                               ((vCommentRowCount * 220) + 320));
                                            }
                                        }
                                        columnIndex++;
                                    }
                                }
                            }

                            #endregion

                            #region

                            object strValue = null;

                            bool prikaziGreskuImage = true;

                            bool imasumarija = false;

                            columnIndex = 0;
                            columnGroupLevel = 0;

                            imasumarija = false;

                            // Row outline summaries sit above their detail rows and column
                            // summaries to the right. This matches group header rows, which are
                            // written before the rows they group.
                            mySheet.OutlinesBelow = false;
                            mySheet.OutlinesRight = true;

                            foreach (DataGridViewRow r in DGV.Rows)
                            {
                                // Grouping applies only when the event supplied group items and a
                                // grouping column name. The formatted value in that named column
                                // is read as this row's group level.
                                if (mStartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                {
                                    if (!mStartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME.EpH_IsNullOrWhiteSpace())
                                    {
                                        columnGroupLevel = r.Cells[mStartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue.AspToInt32();
                                        if (mStartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST != null)
                                        {
                                            if (mStartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                            {
                                                // A level below 100 gets its outline level from
                                                // GetOutlineLevelByGroup. Levels of 100 and above
                                                // keep the row's existing outline level.
                                                if (columnGroupLevel < 100)
                                                {
                                                    mySheet.Rows[row_nn_off_group].OutlineLevel = mStartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GetOutlineLevelByGroup(columnGroupLevel);
                                                }
                                            }
                                        }

                                        int vGroupColumnIndex = 0;
                                        // Looks up the group item for this level, with a new item
                                        // as the fallback. Only a match whose GROUP_INDEX is not 0
                                        // turns this grid row into a group header; any other row
                                        // falls through to the normal cell export.
                                        EpH_DGV_GroupedRowItem vGroupItem = mStartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.EpH_FirstOrDefault(x => x.GROUP_INDEX == columnGroupLevel, new EpH_DGV_GroupedRowItem());
                                        if (vGroupItem.GROUP_INDEX != 0)
                                        {
                                            // The header row holds "HEADER_TEXT : value" in column
                                            // 0, merged across all exported columns. For example,
                                            // header text "Group" and value "A" give "Group : A".
                                            // GROUP_INDEX 100 uses ST_TOP_GRP and the other levels
                                            // use ST_TOP1_GRP.
                                            mySheet[row_nn_off_group, vGroupColumnIndex].Value = vGroupItem.HEADER_TEXT + " : " + r.Cells[vGroupItem.GROUPED_COLUMN_NAME].FormattedValue.ToString();
                                            XLCellRange vGroupRange = new XLCellRange(row_nn_off_group, row_nn_off_group, vGroupColumnIndex, EpH_COLUMNS_DATA.Count - 1);
                                            mySheet.MergedCells.Add(vGroupRange);
                                            for (int i = 0; i <= EpH_COLUMNS_DATA.Count - 1; i++)
                                            {
                                                mySheet[row_nn_off_group, i].Style = vGroupItem.GROUP_INDEX == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP;
                                            }
                                            // The group row's own cells are never written: the
                                            // write position moves down one row and the loop skips
                                            // to the next grid row.
                                            row_nn_off_group++;
                                            continue;
                                        }
                                    }
                                }

                                // Each visible cell goes to the next sheet column. Hidden columns
                                // are skipped without advancing columnIndex, so they leave no gap
                                // in the sheet.
                                foreach (DataGridViewCell c in r.Cells)
                                {
                                    try
                                    {
                                        if (!c.Visible)
                                        {
                                            continue;
                                        }
                                        // The default value is the cell's formatted text. The
                                        // branches below swap in a typed value or a mark where the
                                        // column's tag or value type calls for one.
                                        strValue = r.Cells[c.OwningColumn.Name].FormattedValue.ToString();

                                        // Any non-null column tag takes precedence over the cell's
                                        // ValueType. A tag of a type not handled below leaves the
                                        // formatted text with no style set for that cell.
                                        if (c.OwningColumn.DefaultCellStyle.Tag != null)
                                        {
                                            #region EpDataType

                                            if (c.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                            {
                                                switch ((EpDataTypes)c.OwningColumn.DefaultCellStyle.Tag)
                                                {
                                                    // Bit, date and date-time columns keep the formatted
                                                    // value object exactly as the grid shows it and only
                                                    // choose a style.
                                                    case EpDataTypes.EpBit:
                                                        strValue = r.Cells[c.OwningColumn.Name].FormattedValue;
                                                        mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER;

                                                        break;

                                                    case EpDataTypes.EpDatum:
                                                        strValue = r.Cells[c.OwningColumn.Name].FormattedValue;
                                                        mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE;
                                                        break;

                                                    case EpDataTypes.EpDatumVrijeme:
                                                        strValue = r.Cells[c.OwningColumn.Name].FormattedValue;
                                                        mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATETIME;
                                                        break;

                                                    // The currency-list value stays as text, using a
                                                    // right-aligned clone of the centered text style so
                                                    // the shared style is left unchanged.
                                                    case EpDataTypes.EpListaValuta:
                                                        strValue = r.Cells[c.OwningColumn.Name].FormattedValue;
                                                        XLStyle vStyleTxtListaValuta = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                        vStyleTxtListaValuta.AlignHorz = XLAlignHorzEnum.Right;
                                                        mySheet[row_nn_off_group, columnIndex].Style = vStyleTxtListaValuta;
                                                        break;

                                                    // The value is converted to a decimal. The column's
                                                    // DefaultCellStyle.Format is copied onto a clone of
                                                    // the decimal style, so the grid's format string
                                                    // becomes the sheet cell's format.
                                                    case EpDataTypes.EpDecimalniBroj:
                                                        strValue = r.Cells[c.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                        XLStyle vStyleNDecimal = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                        vStyleNDecimal.Format = c.OwningColumn.DefaultCellStyle.Format;
                                                        mySheet[row_nn_off_group, columnIndex].Style = vStyleNDecimal;
                                                        break;
                                                }
                                            }
                                            else if (c.OwningColumn.DefaultCellStyle.Tag is List<Color> && c.ValueType == typeof(bool))
                                            {
                                                // For a bool column with a colour list, false uses
                                                // colour 0 and true uses colour 1, so the list needs
                                                // at least two entries. True shows BULLET_MARK and
                                                // false leaves the cell empty.
                                                bool vValue = r.Cells[c.OwningColumn.Name].FormattedValue.AspToBoolean();
                                                List<Color> tColorList = c.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                Color tItemColor = tColorList[vValue ? 1 : 0];
                                                strValue = vValue ? BULLET_MARK : "";
                                                mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                XLStyle tStyleControl = mySheet[row_nn_off_group, columnIndex].Style.Clone();
                                                // The mark is drawn one point larger and bold, in
                                                // the chosen colour, on a clone of the check-mark
                                                // style.
                                                tStyleControl.Font = new System.Drawing.Font(tStyleControl.Font.FontFamily, tStyleControl.Font.Size + 1, FontStyle.Bold);
                                                tStyleControl.ForeColor = tItemColor;
                                                mySheet[row_nn_off_group, columnIndex].Style = tStyleControl;
                                            }
                                            else if (c.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                                            {
                                                // The formatted value is an index into the colour
                                                // list. Index 0 gives an empty cell. An index
                                                // outside the list throws, and the per-cell catch
                                                // then aborts the whole export.
                                                int vSelectedIndex = r.Cells[c.OwningColumn.Name].FormattedValue.AspToInt32();
                                                List<Color> tColorList = c.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                Color tItemColor = tColorList[vSelectedIndex];

                                                strValue = vSelectedIndex > 0 ? BULLET_MARK : "";

                                                mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                XLStyle tStyleControl = mySheet[row_nn_off_group, columnIndex].Style.Clone();
                                                tStyleControl.Font = new System.Drawing.Font(tStyleControl.Font.FontFamily, tStyleControl.Font.Size + 1, FontStyle.Bold);
                                                tStyleControl.ForeColor = tItemColor;
                                                mySheet[row_nn_off_group, columnIndex].Style = tStyleControl;
                                            }
                                            else if (c.OwningColumn.DefaultCellStyle.Tag is EpH_ColorItemList)
                                            {
                                                int vSelectedIndex = r.Cells[c.OwningColumn.Name].FormattedValue.AspToInt32();
                                                EpH_ColorItemList tColorList = c.OwningColumn.DefaultCellStyle.Tag as EpH_ColorItemList;
                                                // This works like the colour-list case, but each
                                                // item can also carry text. When
                                                // ItemColorTextAsToolTip is set, that text becomes a
                                                // note on this data cell, authored by the column's
                                                // alternate header text.
                                                EpH_ColorItem tItemColor = tColorList.EpH_GetItem(vSelectedIndex);

                                                strValue = vSelectedIndex > 0 ? BULLET_MARK : "";

                                                mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                XLStyle tStyleControl = mySheet[row_nn_off_group, columnIndex].Style.Clone();
                                                tStyleControl.Font = new System.Drawing.Font(tStyleControl.Font.FontFamily, tStyleControl.Font.Size + 1, FontStyle.Bold);
                                                tStyleControl.ForeColor = tItemColor.ItemColor;
                                                mySheet[row_nn_off_group, columnIndex].Style = tStyleControl;
                                                if (tItemColor.ItemColorTextAsToolTip)
                                                {
                                                    string vAlternateHeaderText = "";
                                                    if (c.OwningColumn.HeaderCell is IEpDGV_ColumnHeaderCell)
                                                    {
                                                        vAlternateHeaderText = ((IEpDGV_ColumnHeaderCell)c.OwningColumn.HeaderCell).EpAlternateHeaderText;
                                                    }
                                                    string vCommentText = tItemColor.ItemColorText.ToString();

                                                    if (!vCommentText.EpH_IsNullOrWhiteSpace())
                                                    {
                                                        // The note is sized as for header notes. Three lines
                                                        // of text give 4*220+320 = 1200 high, at a width of
                                                        // 5000.
                                                        int vCommentRowCount = ((vCommentText as String).Split(new string[] { "\r\n", "\r", "\n" },
                                                                                    StringSplitOptions.None)).Count() + 1;

                                                        myC1CustomWB.Sheets[vSheetName].Comments.Add(row_nn_off_group,
                                                                                                     columnIndex,
                                                                                                     vAlternateHeaderText,
                                                                                                     vCommentText,
                                                                                                     true);

                                                        myC1CustomWB.Sheets[vSheetName].Comments[myC1CustomWB.Sheets[vSheetName].Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(myC1CustomWB.Sheets[vSheetName].Comments[myC1CustomWB.Sheets[vSheetName].Comments.Count - 1].TextBox.Rectangle.X,
                                                                                                                                                                                                       myC1CustomWB.Sheets[vSheetName].Comments[myC1CustomWB.Sheets[vSheetName].Comments.Count - 1].TextBox.Rectangle.Y,
                                                                                                                                                                                                       5000,
                                                                                                                                                                                                       ((vCommentRowCount * 220) + 320));
                                                    }
                                                }

                                            }

                                            else if (c.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                            {
                                                switch ((EpH_ExportToAnyTagState)c.OwningColumn.DefaultCellStyle.Tag)
                                                {
                                                    case EpH_ExportToAnyTagState.EpDecimal:

                                                        // The value is converted first. When the cell's
                                                        // formatted value type is string, blank text becomes
                                                        // "" so the sheet cell stays empty instead of
                                                        // holding the converted value. Errors inside that
                                                        // check are swallowed and the first conversion is
                                                        // kept.
                                                        strValue = r.Cells[c.OwningColumn.Name].FormattedValue.AspToDecimal();

                                                        try
                                                        {
                                                            if (c.FormattedValueType == typeof(string))
                                                            {
                                                                if (r.Cells[c.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                                {
                                                                    strValue = "";
                                                                }
                                                                else
                                                                {
                                                                    strValue = r.Cells[c.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                                }
                                                            }
                                                        }
                                                        catch { }

                                                        // ST_REGULAR_N is assigned and then replaced by a
                                                        // clone carrying the column's format, so the shared
                                                        // style used by other cells is not altered.
                                                        mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N;

                                                        XLStyle vStyleNDecimal = mySheet[row_nn_off_group, columnIndex].Style.Clone();
                                                        vStyleNDecimal.Format = c.OwningColumn.DefaultCellStyle.Format;
                                                        mySheet[row_nn_off_group, columnIndex].Style = vStyleNDecimal;

                                                        break;

                                                    case EpH_ExportToAnyTagState.EpInteger:

                                                        // Integers follow the same pattern as decimals:
                                                        // convert, keep blank strings empty, then clone the
                                                        // number style with the column's format.
                                                        strValue = r.Cells[c.OwningColumn.Name].FormattedValue.AspToInt32();

                                                        try
                                                        {
                                                            if (c.FormattedValueType == typeof(string))
                                                            {
                                                                if (r.Cells[c.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                                {
                                                                    strValue = "";
                                                                }
                                                                else
                                                                {
                                                                    strValue = r.Cells[c.OwningColumn.Name].FormattedValue.AspToInt32();
                                                                }
                                                            }
                                                        }
                                                        catch { }

                                                        mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N;

                                                        XLStyle vStyleNNInteger = mySheet[row_nn_off_group, columnIndex].Style.Clone();
                                                        vStyleNNInteger.Format = c.OwningColumn.DefaultCellStyle.Format;
                                                        mySheet[row_nn_off_group, columnIndex].Style = vStyleNNInteger;

                                                        break;

                                                    case EpH_ExportToAnyTagState.EpBit:

                                                        // The value starts as an integer. For string-typed,
                                                        // non-blank cells, 0 and 1 are replaced by captions
                                                        // "350" and "139" from bfMojCaption. Any other
                                                        // number stays an integer, and blank text becomes
                                                        // "".
                                                        strValue = r.Cells[c.OwningColumn.Name].FormattedValue.AspToInt32();

                                                        try
                                                        {
                                                            if (c.FormattedValueType == typeof(string))
                                                            {
                                                                if (r.Cells[c.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                                {
                                                                    strValue = "";
                                                                }
                                                                else
                                                                {
                                                                    int vDA_NE_Value = r.Cells[c.OwningColumn.Name].FormattedValue.AspToInt32();
                                                                    if (vDA_NE_Value == 0)
                                                                    {
                                                                        strValue = BazneKlase.BazneFunkcije.bfMojCaption("350");
                                                                    }
                                                                    else if (vDA_NE_Value == 1)
                                                                    {
                                                                        strValue = BazneKlase.BazneFunkcije.bfMojCaption("139");
                                                                    }


                                                                }
                                                            }
                                                        }
                                                        catch { }

                                                        // Bit values are centered, using a clone of the text
                                                        // style that carries the column's format string.
                                                        mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER;

                                                        XLStyle vStyleNNBit = mySheet[row_nn_off_group, columnIndex].Style.Clone();
                                                        vStyleNNBit.Format = c.OwningColumn.DefaultCellStyle.Format;
                                                        mySheet[row_nn_off_group, columnIndex].Style = vStyleNNBit;

                                                        break;
                                                }
                                            }
                                            #endregion
                                        }
                                        else
                                        {


                                            #region c.ValueType == typeof nn
                                            // Untagged columns are handled by the cell's
                                            // ValueType. All three integer widths are converted to
                                            // numbers and get the number style.
                                            if (c.ValueType == typeof(Int16))
                                            {
                                                strValue = r.Cells[c.OwningColumn.Name].FormattedValue.AspToInt16();
                                                mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N;
                                            }
                                            else if (c.ValueType == typeof(Int32))
                                            {
                                                strValue = r.Cells[c.OwningColumn.Name].FormattedValue.AspToInt32();
                                                mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N;
                                            }
                                            else if (c.ValueType == typeof(Int64))
                                            {
                                                strValue = r.Cells[c.OwningColumn.Name].FormattedValue.AspToInt64();
                                                mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N;
                                            }
                                            else if (c.ValueType == typeof(DateTime))
                                            {
                                                DateTime vFormattedDatum = r.Cells[c.OwningColumn.Name].FormattedValue.AspToDateTime();
                                                // Dates before year 1900 become empty; for example,
                                                // DateTime.MinValue, whose year is 1, gives an empty
                                                // cell. Later dates are written as a day.month.year
                                                // string rather than a date value, under the date
                                                // style.
                                                strValue = vFormattedDatum.Date.Year < 1900 ? "" : vFormattedDatum.Date.ToString("dd.MM.yyyy");

                                                mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE;
                                            }
                                            else if (c.ValueType == typeof(decimal))
                                            {
                                                // Decimals keep a blank string-typed value empty and
                                                // otherwise write the converted number.
                                                strValue = r.Cells[c.OwningColumn.Name].FormattedValue.AspToDecimal();

                                                try
                                                {
                                                    if (c.FormattedValueType == typeof(string))
                                                    {
                                                        if (r.Cells[c.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                        {
                                                            strValue = "";
                                                        }
                                                        else
                                                        {
                                                            strValue = r.Cells[c.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                        }
                                                    }
                                                }
                                                catch { }


                                                mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL;
                                            }
                                            else if (c.ValueType == typeof(bool))
                                            {
                                                bool b10 = r.Cells[c.OwningColumn.Name].FormattedValue.AspToBoolean();
                                                // True writes CHECK_MARK and false writes an empty
                                                // string, both in the check-mark style.
                                                strValue = b10.AspToBoolean() ? CHECK_MARK : "";
                                                mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            }
                                            else if (c.ValueType == typeof(System.Drawing.Image))
                                            {
                                                Image image = null;
                                                strValue = "";
                                                try
                                                {
                                                    EpH_DGV_Columns_Data epmData1 = EpH_COLUMNS_DATA[columnIndex];
                                                    // The image is taken from the formatted value, or
                                                    // from the column's own Image when that isn't an
                                                    // image. It is resized to the column's width,
                                                    // converted from twips to pixels, and 20 pixels
                                                    // high. The width comes from EpH_COLUMNS_DATA at
                                                    // this visible position.
                                                    image = (r.Cells[c.OwningColumn.Name].FormattedValue as Image) ?? (r.Cells[c.OwningColumn.Name].OwningColumn as DataGridViewImageColumn).Image;

                                                    int imageWidth = C1XLBook.TwipsToPixels(epmData1.COLUMN_WIDTH);
                                                    int imageHeight = 20;

                                                    int i_width = 0;
                                                    int i_height = 0;

                                                    image = BibliotekaKlasa.EpH_GraphicsUtil.EpH_LoadAndResizeImage(image,
                                                                                                                    imageWidth,
                                                                                                                    imageHeight,
                                                                                                                    ref i_width,
                                                                                                                    ref i_height);

                                                    strValue = image;
                                                }
                                                catch
                                                {
                                                }

                                                mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            }
                                            else
                                            {
                                                // Any other value type is written as its formatted
                                                // text in the plain text style.
                                                mySheet[row_nn_off_group, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T;
                                            }
                                            #endregion
                                        }

                                        // The value is written after the style. columnIndex
                                        // advances only here, so a skipped hidden cell does not
                                        // use up a sheet column.
                                        mySheet[row_nn_off_group, columnIndex].Value = strValue;

                                        columnIndex++;
                                    }
                                    catch (Exception Ex)
                                    {
                                        // Any exception in a cell shows its message and returns
                                        // false at once. The sheets built so far are not saved,
                                        // and the finally block still raises the stop event as a
                                        // failure.
                                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(Ex.Message);
                                        return false;
                                    }
                                }
                                // Each grid row, group header or not, takes exactly one sheet row.
                                // The column position resets for the next row.
                                row_nn_off_group++;
                                columnIndex = 0;
                            }


                            row_nn_off_group++;
                            // The header pass starts again at column 0, placing metadata entries
                            // in sheet columns 0, 1, 2 and so on in list order.
                            columnIndex = 0;
                            row = row_nn_off_group;
                            int vCollapseItemCount = 0;
                            row_nn_off_group = row_first;
                            columnIndex = 0;

                            // Every header row gets the grid's header height times 20. Example:
                            // with 2 header rows and a height of 30, rows 0 and 1 become 600.
                            for (int i = row_nn; i <= row_nn + (vRow - 1); i++)
                            {
                                mySheet.Rows[i].Height = (vRowHeight) * 20;
                            }

                            XLCellRange myRange = null;
                            // There is one metadata entry per sheet column. An entry with a
                            // COLLAPSE_FROM_TO_LIST also draws a band header above a range of
                            // columns, and its own header starts lower.
                            foreach (var item in EpH_COLUMNS_DATA)
                            {
                                EpH_DGV_Columns_Data epmData = item;
                                if (epmData.COLLAPSE_FROM_TO_LIST.Count > 0)
                                {
                                    // The header style is chosen by the entry's COLUMN_INDEX,
                                    // while placement uses the loop's sheet position columnIndex.
                                    XLStyle vStyleH = GetHeaderStyle(epmData.COLUMN_INDEX, C1CustomWB);
                                    int zaglavljePrePrve_POMOCNA = 0;

                                    try
                                    {
                                        // This finds the index of the first non-empty header line,
                                        // which is the band's row offset. For lines {"", "Total"}
                                        // it is 1. With no non-empty line, First throws, the
                                        // exception is caught, and the offset stays 0.
                                        zaglavljePrePrve_POMOCNA = epmData.HEADER_LINES.Select((v, i) => new { Value = v, Index = i }).Where(p => p.Value != "").Select(p => p.Index).First();
                                    }
                                    catch
                                    {
                                    }

                                    // The band is one row, merged from Column_ID to the last entry
                                    // of the collapse list. Example: Column_ID 3 with list {4, 5,
                                    // 6} merges columns 3 to 6, and every cell gets the same style
                                    // and header line.
                                    myRange = new XLCellRange(row_number_zaglavlja_orig + zaglavljePrePrve_POMOCNA, row_number_zaglavlja_orig + zaglavljePrePrve_POMOCNA, epmData.Column_ID, epmData.COLLAPSE_FROM_TO_LIST[epmData.COLLAPSE_FROM_TO_LIST.Count - 1]);
                                    mySheet.MergedCells.Add(myRange);
                                    for (int i = myRange.RowFrom; i <= myRange.RowTo; i++)
                                    {
                                        for (int j = epmData.Column_ID; j <= epmData.COLLAPSE_FROM_TO_LIST[epmData.COLLAPSE_FROM_TO_LIST.Count - 1]; j++)
                                        {
                                            mySheet[i, j].Style = vStyleH;
                                            mySheet[i, j].Value = epmData.HEADER_LINES.GetValue(zaglavljePrePrve_POMOCNA);
                                        }
                                    }

                                    int vBrojacRedova = 0;
                                    try
                                    {
                                        // Counts the collapsible columns whose COLUMN_INDEX equals
                                        // the first entry of this list. That many top header rows
                                        // are left to the band. Example: 3 header rows and a count
                                        // of 1 put this column's header on rows 1 to 2.
                                        vBrojacRedova = EpH_COLUMNS_DATA.OfType<EpH_DGV_Columns_Data>().ToList().Where(x => x.CollapseExpandBox && x.COLUMN_INDEX == epmData.COLLAPSE_FROM_TO_LIST[0]).Count();
                                    }
                                    catch
                                    {
                                    }
                                    int vFrom = row_number_zaglavlja_orig + vBrojacRedova;
                                    int vTo = row_number_zaglavlja_orig + vRow - 1;
                                    // The column's own header is merged vertically from vFrom to
                                    // the last header row in sheet column columnIndex. It is
                                    // filled with COLUMN_HEADER_TEXT, and the column width is set
                                    // from COLUMN_WIDTH.
                                    myRange = new XLCellRange(vFrom, row_number_zaglavlja_orig + vRow - 1, columnIndex, columnIndex);
                                    vStyleH = GetHeaderStyle(epmData.COLUMN_INDEX, C1CustomWB);
                                    mySheet.MergedCells.Add(myRange);
                                    for (int i = vFrom; i < vTo + 1; i++)
                                    {
                                        mySheet[i, columnIndex].Style = vStyleH;
                                        mySheet[i, columnIndex].Value = epmData.COLUMN_HEADER_TEXT;
                                    }
                                    mySheet.Columns[columnIndex].Width = epmData.COLUMN_WIDTH;
                                    // When this column owns the expand box, every column in its
                                    // list gets outline level 1. Excel can then collapse them as
                                    // one group, with the button on the right.
                                    if (epmData.CollapseExpandBox)
                                    {
                                        if (epmData.COLLAPSE_FROM_TO_LIST.Count > 0)
                                        {
                                            for (int i = 0; i < epmData.COLLAPSE_FROM_TO_LIST.Count; i++)
                                            {
                                                mySheet.Columns[epmData.COLLAPSE_FROM_TO_LIST[i]].OutlineLevel = 1;
                                            }

                                        }
                                    }
                                }
                                else
                                {

                                    int vBrojacRedova = 0;
                                    try
                                    {
                                        // A plain column starts below as many rows as there are
                                        // collapse-box columns in the whole list. Example: with 2
                                        // header rows and no such columns it spans rows 0 to 1;
                                        // with one such column it spans only row 1.
                                        vBrojacRedova = EpH_COLUMNS_DATA.OfType<EpH_DGV_Columns_Data>().ToList().Where(x => x.CollapseExpandBox).Count();
                                    }
                                    catch { }
                                    int vFrom = row_number_zaglavlja_orig + vBrojacRedova;
                                    int vTo = row_number_zaglavlja_orig + vRow - 1;
                                    myRange = new XLCellRange(vFrom, row_number_zaglavlja_orig + vRow - 1, columnIndex, columnIndex);
                                    XLStyle vStyleH = GetHeaderStyle(epmData.COLUMN_INDEX, C1CustomWB);
                                    mySheet.MergedCells.Add(myRange);
                                    for (int i = vFrom; i < vTo + 1; i++)
                                    {
                                        mySheet[i, columnIndex].Style = vStyleH;
                                        mySheet[i, columnIndex].Value = epmData.COLUMN_HEADER_TEXT;
                                    }
                                    mySheet.Columns[columnIndex].Width = epmData.COLUMN_WIDTH;
                                }
                                // Moves on to the next sheet column, whichever branch ran.
                                columnIndex++;

                            }

                            #endregion

                        }

                        #region


                        // These settings apply only to the first sheet: black and white, two
                        // copies, portrait, centered horizontally, top and bottom margins of 1 and
                        // no side margins. Other sheets keep the workbook defaults.
                        XLPrintSettings ps = C1CustomWB.Sheets[0].PrintSettings;
                        ps.BlackAndWhite = true;
                        ps.Copies = 2;
                        ps.MarginTop = 1;
                        ps.MarginBottom = 1;
                        ps.MarginLeft = 0;
                        ps.MarginRight = 0;
                        ps.Landscape = false;
                        ps.CenterHorizontal = true;




                        // With this flag true, only the .xlsx filter and extension are used. The
                        // .xls filter is set only when the flag is false.
                        bool tXLSXExportFlag = true;

                        using (SaveFileDialog save = new SaveFileDialog())
                        {
                            // Set InitialDiretory to be shown by default
                            save.InitialDirectory = EpH_ExportToAny.PUTANJA_ZA_EXPORT;
                            // The suggested name is the event's file name, " - ", and the current
                            // time. Only the time text goes through
                            // EpH_RemoveInvalidFilePathCharacters with "_".
                            save.FileName = mStartExportEventArgs.EpH_FILE_NAME + " - " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_");

                            string exportExtension = ".xlsx";

                            if (!tXLSXExportFlag)
                            {
                                save.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                                exportExtension = ".xls";
                            }
                            else
                            {
                                save.Filter = "Excel 2010|*.xlsx";
                            }

                            // Set Default FilterIndex
                            save.FilterIndex = 1;

                            // The BezOtvaranja flag is checked first, so it wins when both flags
                            // are set. Then it only shows the dialog and saves, without opening
                            // the file.
                            if (mStartExportEventArgs.EpH_BezOtvaranjaExportovanogDokumenta)
                            {
                                // Cancelling the dialog saves nothing. The method still reaches
                                // OVERAL_FLAG = true, so it returns true with an empty file name.
                                if (save.ShowDialog() == DialogResult.OK)
                                {
                                    try
                                    {
                                        C1CustomWB.Save(save.FileName);
                                        OVERAL_FILENAME = save.FileName;
                                    }
                                    catch (Exception ex)
                                    {
                                        // This exact exception message gets informational text
                                        // 6829 instead of the raw error. Any other message is
                                        // shown as it is. Both cases return false.
                                        if (ex.Message == "Failed to create storage file.")
                                        {
                                            Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));

                                            return false;
                                        }
                                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                // The automatic-open path shows no dialog and writes straight into
                                // PUTANJA_ZA_EXPORT.
                                if (mStartExportEventArgs.EpH_OpenExcelAutomatically)
                                {
                                    try
                                    {

                                        // Because no dialog was shown, save.FileName here is still
                                        // the suggested name. The full path is the export folder,
                                        // a backslash, that name and the extension.
                                        string vFullFileName = EpH_ExportToAny.PUTANJA_ZA_EXPORT + "\\" + save.FileName + exportExtension;
                                        C1CustomWB.Save(vFullFileName);
                                        OVERAL_FILENAME = vFullFileName;
                                        // The file is opened only after Save succeeds. A failed
                                        // save returns false before this line.
                                        BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(vFullFileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        if (ex.Message == "Failed to create storage file.")
                                        {
                                            Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));

                                            return false;
                                        }
                                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (save.ShowDialog() == DialogResult.OK)
                                    {
                                        try
                                        {
                                            C1CustomWB.Save(save.FileName);
                                            OVERAL_FILENAME = save.FileName;
                                        }
                                        catch (Exception ex)
                                        {
                                            if (ex.Message == "Failed to create storage file.")
                                            {
                                                Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));

                                                return false;
                                            }
                                            Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                            return false;
                                        }
                                        // After a successful save, message 6915 asks whether to
                                        // open the file. Yes opens it and No shows an information
                                        // box.
                                        if (Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                        {
                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(save.FileName);
                                        }
                                        else
                                        {
                                            BazneKlase.EpUtil.EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"), BazneKlase.BazneFunkcije.dajTextPoruke("4389"), true, BazneKlase.EpUtil.EpMessageBoxType.EpOKDugme, BazneKlase.EpUtil.EpMessageBoxIcon.EpInformation);
                                        }

                                    }
                                }
                            }
                        }

                        // Reached by all three save paths unless a save error returned early.
                        // Cancelled dialogs count as success too.
                        OVERAL_FLAG = true;
                        #endregion
                    }

                    return OVERAL_FLAG;

                }
                catch (Exception Ex)
                {
                    // Catches failures outside the per-cell and save handlers, such as event
                    // handlers, sheet creation or the header pass. It shows the message and
                    // returns false.
                    Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(Ex.Message);
                    return false;
                }
                finally
                {
                    // Runs after every return, including returns inside the try and the catch
                    // blocks, so handlers always receive a stop event. The failure flag passed is
                    // the negation of OVERAL_FLAG.
                    OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(
                                                                        !OVERAL_FLAG,
                                                                        OVERAL_FILENAME

                                    ));
                }

            }


            #endregion


        }
    }
}
