/*
 * Builds an Excel 2007 workbook from a DataGridView with C1Excel and saves it to a file. The
 * start-export event lets subscribers supply the grid, column data, header rows, grouping rules
 * and save options, and every later step reads them back from that event args object. Data rows
 * are written first, at row positions computed in advance. An optional totals row follows, taken
 * from a second grid that the init-total event supplies. Only then are the document header and the
 * column headings written above the data, and the stop-export event is raised at the end whatever
 * the outcome.
 */
using Europos.Windows.Controls.HubieDialogs;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System;
using System.Drawing;
using BazneKlase;
using BazneKlase.EpUtil;
using BibliotekaKlasa;
using C1.C1Excel;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {

            /// <summary>
            /// Returns true once the sheet has been built and the save branch has finished without
            /// an exception. That includes the user closing a save dialog without choosing a file,
            /// in which case the reported file name stays empty. Returns false when the start event
            /// leaves the grid null, when writing a data cell throws, when saving throws, or when
            /// any other exception reaches the outer handler. Every failure except the null grid
            /// shows a message before returning.
            /// </summary>
            public bool EpH_ExportExcel_UNI_DGV()
            {
                // Stays false until the end of the build-and-save path. The finally block sends
                // its negation as the stop event's first argument, so an early return or an
                // exception is reported with true there.
                bool retVal = false;
                // Filled only after a successful save, with the full path written. It is still
                // empty when nothing was saved and is passed to the stop event in the finally
                // block.
                string FILE_NAME = "";
                // Shared by the heading comments and the colour tooltip comments. Each use assigns
                // it before reading it, so text from an earlier column never carries over into a
                // later comment.
                string KOMENTAR = "";
                C1.C1Excel.C1XLBook _book;

                try
                {
                    _book = new C1.C1Excel.C1XLBook();
                    // Excel 2007 mode matches the .xlsx extension the save code gives its files.
                    // Clearing the sheets leaves only the one added below, which is why the print
                    // settings can address it as Sheets[0].
                    _book.CompatibilityMode = CompatibilityMode.Excel2007;
                    _book.Sheets.Clear();

                    // These defaults of one heading row with a height value of 23 are offered to
                    // subscribers. The values actually used are read back from the event args
                    // after the event, so a subscriber can ask for multi-row headings or a
                    // different height.
                    int brojRedovaZaglavlja = 1;
                    int redVisineZaglavlja = 23;

                    // The positional arguments carry the export type, method name, report title
                    // NASLOV_IZVESTAJA, the grid DGV, the heading defaults and empty lists for
                    // header rows and column data. Subscribers can replace any of them, so the
                    // code below reads from this object rather than from the locals.
                    BibliotekaKlasa.EpH_StartExportEventArgs startExportEventArgs = new BibliotekaKlasa.EpH_StartExportEventArgs(
                        EXPORT_TYPE, EpH_ExportMethodName, false, null, null, NASLOV_IZVESTAJA, "", new List<string>(), new List<EpH_DGV_Columns_Data>(),
                       DGV, null, brojRedovaZaglavlja, redVisineZaglavlja, new Object[0], ",", ",", false, true, false, false);

                    // Must run before anything reads startExportEventArgs, because subscribers
                    // fill in the grid, column list, grouping list, names and save flags during
                    // this call.
                    OnEpH_StartExport(new Object(), startExportEventArgs);

                    // Prepares the shared EpH_StylesUNI styles for this book. Every ST_ style
                    // assigned to cells below is read from that shared set, so this call has to
                    // come before the first cell write.
                    EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(_book);

                    // Without a grid nothing is built or saved. retVal stays false and only the
                    // stop event fires.
                    if (startExportEventArgs.EpH_DGV != null)
                    {
                        // This copy drives the heading layout, the header comments and the image
                        // widths below. Columns taken from the grid when the list is empty are
                        // added to this copy only.
                        List<EpH_DGV_Columns_Data> COLUMNS_DATA = EpExtendedMethodes.EpH_DeepClone<List<EpH_DGV_Columns_Data>>(startExportEventArgs.EpH_COLUMNS_DATA);  // 08.09.2021. Da se ne bi modifikovali settings u objektu event args prilikom ponovljenog pozivanja exporta. 

                        string DATANAME = "";

                        #region  //koeficijenti
                        brojRedovaZaglavlja = startExportEventArgs.EpH_BrojRedovaZaglavlja;
                        redVisineZaglavlja = startExportEventArgs.EpH_RowZaglavljaHeight;

                        // Five rows are reserved for the fixed document header. Rows 0 to 2 hold
                        // the company name, address and place, row 3 stays empty, and row 4 holds
                        // the title.
                        int iRedoviAnexZaglavlja = 5;
                        // One extra row follows the subscriber's header lines as a spacer.
                        // Example: two header lines give 3 rows, rows 5 to 7, with row 7 left
                        // empty.
                        int iRedoviCustomZaglavlja = startExportEventArgs.EpH_REDOVI_ZAGLAVLJA.Count + 1;

                        // Without the document header both blocks shrink to zero, so the column
                        // headings start at row 0.
                        if (!startExportEventArgs.EpH_ExportSaZaglavljemDokumenta)
                        {
                            iRedoviAnexZaglavlja = 0;
                            iRedoviCustomZaglavlja = 0;
                        }

                        // INT_PRVI_RED_POSLE_NASLOVA je red na kojem se stampaju nazivi kolona
                        int INT_PRVI_RED_POSLE_NASLOVA = iRedoviAnexZaglavlja + iRedoviCustomZaglavlja;

                        // This is the first sheet row for data. Example: with the header on, two
                        // custom lines and brojRedovaZaglavlja 2, the headings fill rows 8 and 9
                        // and data starts at row 10.
                        int INT_PRVI_RED_ZA_KOLONE = INT_PRVI_RED_POSLE_NASLOVA + brojRedovaZaglavlja;

                        // columnIndex is the current sheet column and I_RED_TEKUCI the current
                        // sheet row. Each writing phase below resets or advances them and depends
                        // on their starting values.
                        int columnIndex = 0;
                        int I_RED_TEKUCI = INT_PRVI_RED_ZA_KOLONE;

                        #endregion
                        // Replaces characters not allowed in file paths with "_" in both names. If
                        // sanitising throws, the empty catch keeps the names as they stand at that
                        // point.
                        try
                        {
                            startExportEventArgs.EpH_SHEET_NAME = EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(startExportEventArgs.EpH_SHEET_NAME, "_");

                            startExportEventArgs.EpH_FILE_NAME = EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(startExportEventArgs.EpH_FILE_NAME, "_");
                        }catch { }

                        // A blank sheet name falls back to "Izvestaj". DATANAME, the sanitised
                        // file name, later becomes the title in row 4.
                        string SHEET_NAME = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(startExportEventArgs.EpH_SHEET_NAME) ? "Izvestaj" : startExportEventArgs.EpH_SHEET_NAME;
                        DATANAME = startExportEventArgs.EpH_FILE_NAME;

                        // Excel limits sheet names to 31 characters, and this name is cut to 30.
                        // Example: a 45-character name keeps its first 30 characters.
                        if (SHEET_NAME.Length > 30)
                        {
                            SHEET_NAME = SHEET_NAME.Substring(0, 30);
                        }

                        C1.C1Excel.XLSheet _sheet = _book.Sheets.Add(SHEET_NAME);
                        // This width applies to columns that get no explicit width. The heading
                        // phase later sets each exported column from COLUMN_WIDTH, the same unit
                        // the image code converts with TwipsToPixels.
                        _sheet.DefaultColumnWidth = 2000;

                        // AKO SE KOLONE NE PRENOSE DIREKTNO KROZ COLUMNS_DATA, ONDA SE PUNE IZ DATAGRIDVIEW-A 
                        if (COLUMNS_DATA.Count == 0)  // 14.01.2022.
                        {
                            if (startExportEventArgs.EpH_DGV != null)
                            {
                                foreach (DataGridViewColumn item in startExportEventArgs.EpH_DGV.Columns)
                                {
                                    // Hidden columns are skipped and do not advance columnIndex,
                                    // so columnIndex always equals the sheet column of the next
                                    // exported column.
                                    if (item.Visible)
                                    {
                                        COLUMNS_DATA.Add(new EpH_DGV_Columns_Data(item));

                                        // Only header cells implementing IEpDGV_ColumnHeaderCell
                                        // can carry a comment, and a blank comment adds nothing to
                                        // the sheet.
                                        if (item.HeaderCell is BibliotekaKlasa.IEpDGV_ColumnHeaderCell)
                                        {
                                            KOMENTAR = ((BibliotekaKlasa.IEpDGV_ColumnHeaderCell)item.HeaderCell).EpKomentarKolone;

                                            if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(KOMENTAR))
                                            {
                                                // The comment box height grows with the number of
                                                // text lines plus one. Example: a two-line comment
                                                // counts 3, giving a height of 3 × 220 + 320 = 980,
                                                // with a fixed width of 5000.
                                                int iBrojRedovaEpComent = KOMENTAR.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;

                                                // The comment is anchored on the first heading row
                                                // at this column's sheet position. The column header
                                                // text is passed along with the comment text.
                                                _sheet.Comments.Add(INT_PRVI_RED_POSLE_NASLOVA, columnIndex, item.HeaderText, KOMENTAR, true);
                                                // Reads back the comment just added, which is the
                                                // last one in the collection, and replaces only its
                                                // size while keeping its X and Y.
                                                _sheet.Comments[_sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(_sheet.Comments[_sheet.Comments.Count - 1].TextBox.Rectangle.X, _sheet.Comments[_sheet.Comments.Count - 1].TextBox.Rectangle.Y, 5000, (iBrojRedovaEpComent * 220) + 320);
                                            }
                                        }

                                        columnIndex++;
                                    }
                                }
                            }
                            
                        }

                        // DGVcellFormattedValue holds the value written to each cell and is
                        // reassigned for every cell. ROW_STYLE picks the regular member of each
                        // style pair when it is 0 and the bold one otherwise.
                        object DGVcellFormattedValue = null;
                        int ROW_STYLE = 0;

                        // The comment pass moved columnIndex past every visible column, so it must
                        // restart at 0 before the first data cell.
                        columnIndex = 0;  // ovde reinicijalizacija

                        // Read for each row from the grouping column when grouping rules exist. It
                        // decides whether the row becomes a group heading and which outline level
                        // it gets.
                        int currentGrouping = 0;
                        bool DGV_sadrzi_Grouping = false;
                        // Outline summary rows go above their detail rows, which fits group
                        // headings being written before their members. OutlinesRight places column
                        // outline summaries to the right, for the collapsible column groups set in
                        // the heading phase.
                        _sheet.OutlinesBelow = false;
                        _sheet.OutlinesRight = true;

                        // This is the last column covered by a group heading's label merge. It is
                        // narrowed below so the merge stops before the first aggregate column.
                        int I_MAX_INDEX = COLUMNS_DATA.Count - 1;

                        // ovde se pisu podaci iz datagridview-a u excel  
                        foreach (DataGridViewRow row in startExportEventArgs.EpH_DGV.Rows)
                        {
                            // Grouping applies only when the rule list has entries and names a
                            // grouping column. Otherwise every row goes straight to the ordinary
                            // cell loop.
                            if (startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                            {
                                if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME))
                                {
                                    // The grouping column's formatted value is converted to an
                                    // int. Below 100 it selects an outline level, and it is
                                    // matched against GROUP_INDEX to find a heading rule.
                                    currentGrouping = AspExt.AspToInt32(row.Cells[startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue);

                                    // spajanje kolona u redu za dodatne informacije za export
                                    // 23.07.2020.
                                    try
                                    {
                                        // Example: a first aggregate in column 5 limits the label
                                        // merge to column 4. If the aggregate list is empty, the
                                        // indexer throws and the catch keeps the previous value.
                                        I_MAX_INDEX = startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.AGGREGATE_ITEMS_LIST[0].INDEX - 1;
                                    }
                                    catch { }


                                    if (startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST != null)  // 09.11.2022. 
                                    {
                                        if (startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                        {
                                            // Rows whose grouping value is 100 or more get no
                                            // outline level of their own.
                                            if (currentGrouping < 100)
                                            {
                                                _sheet.Rows[I_RED_TEKUCI].OutlineLevel = startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GetOutlineLevelByGroup(currentGrouping);
                                            }
                                        }
                                    }
                                    // spajanje kolona u redu za dodatne informacije za export
                                    // 23.07.2020.
                                    EpH_DGV_GroupedRowItem POMOCNI = EpExtendedMethodes.EpH_FirstOrDefault(startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST, p => p.GROUP_INDEX == currentGrouping, new EpH_DGV_GroupedRowItem());
                                    // A GROUP_INDEX of 0 on the found or fallback item sends the
                                    // row on to the ordinary cell loop. Any other value writes the
                                    // row as a one-row group heading with a label and aggregates.
                                    if (POMOCNI.GROUP_INDEX != 0)
                                    {
                                        // The label column is indented by how far GROUP_INDEX is
                                        // below 100. Example: GROUP_INDEX 100 puts the label in
                                        // column 0. GROUP_INDEX 98 puts it in column 2, with
                                        // columns 0 and 1 merged in front of it.
                                        int OverlappingColumnIndex = 100 - POMOCNI.GROUP_INDEX;
                                        // The label is the rule's header text, then " : ", then
                                        // this row's formatted value from the rule's grouped
                                        // column.
                                        _sheet[I_RED_TEKUCI, OverlappingColumnIndex].Value = POMOCNI.HEADER_TEXT + " : " + row.Cells[POMOCNI.GROUPED_COLUMN_NAME].FormattedValue.ToString();

                                        // Only an indented label has filler columns on its left to
                                        // merge and colour.
                                        if (OverlappingColumnIndex > 0)
                                        {
                                            C1.C1Excel.XLCellRange mergeRange = new C1.C1Excel.XLCellRange(I_RED_TEKUCI, I_RED_TEKUCI, 0, OverlappingColumnIndex - 1);
                                            _sheet.MergedCells.Add(mergeRange);

                                            // +++ bojenje celija do overleping            
                                            for (int i = 0; i <= OverlappingColumnIndex - 1; i++)
                                            {
                                                // GROUP_INDEX 100 uses ST_TOP_GRP and every other
                                                // level uses ST_TOP1_GRP, so top-level headings look
                                                // different from nested ones.
                                                _sheet[I_RED_TEKUCI, i].Style = POMOCNI.GROUP_INDEX == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP;
                                            }
                                        }

                                        // agregacija

                                        C1.C1Excel.XLCellRange mergeRange1 = new C1.C1Excel.XLCellRange(I_RED_TEKUCI, I_RED_TEKUCI, OverlappingColumnIndex, I_MAX_INDEX);
                                        // Merges from the label column through I_MAX_INDEX.
                                        // Example: a label in column 2 and a first aggregate in
                                        // column 6 merge columns 2 to 5.
                                        _sheet.MergedCells.Add(mergeRange1);

                                        // +++ bojenje celija 

                                        for (int i = 0; i <= COLUMNS_DATA.Count - 1; i++)
                                        {
                                            // Colours every exported column of the heading row
                                            // with the same level style, including the aggregate
                                            // columns written next.
                                            _sheet[I_RED_TEKUCI, i].Style = POMOCNI.GROUP_INDEX == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP;
                                        }

                                        // Aggregates are written into their own columns after the
                                        // merge, reading each value from this same grid row at the
                                        // item's column index.
                                        if (startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.AGGREGATE_ITEMS_LIST.Count > 0)
                                        {
                                            // Cloning the column 0 style keeps the group colour,
                                            // and only Format and AlignHorz change per aggregate.
                                            // Because STIL is reused, an item whose DATA_TYPE
                                            // matches no case keeps the previous item's format and
                                            // alignment.
                                            XLStyle STIL = _sheet[I_RED_TEKUCI, 0].Style.Clone();

                                            foreach (EpH_DGV_AggregationItem item in startExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.AGGREGATE_ITEMS_LIST)
                                            {
                                                // The string form is the value written for any data
                                                // type the switch does not handle.
                                                DGVcellFormattedValue = row.Cells[item.INDEX].FormattedValue.ToString();

                                                switch (item.DATA_TYPE)
                                                {
                                                    case EpAggregationDataType.DateTime:

                                                        DateTime datum = AspExt.AspToDateTime(row.Cells[item.INDEX].FormattedValue);

                                                        // Dates are written as dd.MM.yyyy text. A year below
                                                        // 1900, such as that of DateTime.MinValue, is
                                                        // written as an empty cell.
                                                        DGVcellFormattedValue = datum.Date.Year < 1900 ? "" : datum.Date.ToString("dd.MM.yyyy");

                                                        STIL.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Format;
                                                        STIL.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.AlignHorz;

                                                        break;
                                                    case EpAggregationDataType.Decimal:
                                                        // Decimal and integer aggregates are written as
                                                        // numbers, not text, using the format and alignment
                                                        // of the matching bold style.
                                                        DGVcellFormattedValue = AspExt.AspToDecimal(row.Cells[item.INDEX].FormattedValue);

                                                        STIL.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Format;
                                                        STIL.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.AlignHorz;

                                                        break;
                                                    case EpAggregationDataType.Int16:
                                                        DGVcellFormattedValue = AspExt.AspToInt16(row.Cells[item.INDEX].FormattedValue);

                                                        STIL.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.Format;
                                                        STIL.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.AlignHorz;
                                                        break;
                                                    case EpAggregationDataType.Int32:
                                                        DGVcellFormattedValue = AspExt.AspToInt32(row.Cells[item.INDEX].FormattedValue);

                                                        STIL.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.Format;
                                                        STIL.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.AlignHorz;
                                                        break;
                                                    case EpAggregationDataType.Int64:
                                                        DGVcellFormattedValue = AspExt.AspToInt64(row.Cells[item.INDEX].FormattedValue);

                                                        STIL.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.Format;
                                                        STIL.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.AlignHorz;

                                                        break;
                                                }

                                                // 09.01.2021.  
                                                _sheet[I_RED_TEKUCI, item.INDEX].Style = STIL.Clone();
                                                // Each cell gets its own clone, so changes to STIL
                                                // for the next aggregate do not reach cells already
                                                // written.
                                                _sheet[I_RED_TEKUCI, item.INDEX].Value = DGVcellFormattedValue;
                                            }
                                        }

                                        // A group heading uses exactly one sheet row and skips the
                                        // cell loop, so its detail values appear only through the
                                        // aggregates.
                                        I_RED_TEKUCI++;
                                        continue; // prelazak na sledeci red
                                    }
                                }
                            }

                            // ZATIM JE SPUNJEN RED CELIJAMA

                            foreach (DataGridViewCell cell in row.Cells)
                            {
                                try
                                {
                                    // Hidden cells are skipped without advancing columnIndex,
                                    // keeping sheet columns aligned with the visible columns in
                                    // grid order.
                                    if (cell.Visible == false) continue;

                                    // The formatted text is the default value. The branches below
                                    // replace it with a typed value, an image or a mark when the
                                    // column's Tag or value type calls for one. A Tag of any other
                                    // type keeps the text and sets no style here.
                                    DGVcellFormattedValue = row.Cells[cell.OwningColumn.Name].FormattedValue.ToString();

                                    if (cell.OwningColumn.DefaultCellStyle.Tag != null)
                                    {

                                        if (cell.OwningColumn.DefaultCellStyle.Tag is BibliotekaKlasa.EpDataTypes)
                                        {
                                            // The column's EpDataTypes tag chooses the style.
                                            // Members not listed keep the formatted text with no
                                            // style set.
                                            switch ((BibliotekaKlasa.EpDataTypes)cell.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                case EpDataTypes.DataGridViewMojButtonColumn:

                                                    // The formatted value object itself is written
                                                    // rather than its string form.
                                                    DGVcellFormattedValue = row.Cells[cell.OwningColumn.Name].FormattedValue;

                                                    _sheet[I_RED_TEKUCI, columnIndex].Style = ROW_STYLE == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;

                                                    break;

                                                case EpDataTypes.DataGridViewMojDatumColonaMeseca:

                                                    DGVcellFormattedValue = row.Cells[cell.OwningColumn.Name].FormattedValue;

                                                    _sheet[I_RED_TEKUCI, columnIndex].Style = ROW_STYLE == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;

                                                    break;
                                                case EpDataTypes.DataGridViewMojDatumSaVremenom:
                                                
                                                    DGVcellFormattedValue = row.Cells[cell.OwningColumn.Name].FormattedValue;

                                                    _sheet[I_RED_TEKUCI, columnIndex].Style = ROW_STYLE == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATETIME;

                                                    break;
                                                case EpDataTypes.DataGridViewMojComboBoxColumn:

                                                    DGVcellFormattedValue = row.Cells[cell.OwningColumn.Name].FormattedValue;
                                                    // Combo box values are right-aligned through clones
                                                    // of the centre styles, which leaves the shared
                                                    // styles unchanged.
                                                    XLStyle ST_REGULAR_TEXT_CENTER_POMOCNI = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                    ST_REGULAR_TEXT_CENTER_POMOCNI.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Right;

                                                    XLStyle ST_BOLD_TEXT_CENTER_POMOCNI = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                    ST_BOLD_TEXT_CENTER_POMOCNI.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Right;

                                                    _sheet[I_RED_TEKUCI, columnIndex].Style = ROW_STYLE == 0 ? ST_REGULAR_TEXT_CENTER_POMOCNI : ST_BOLD_TEXT_CENTER_POMOCNI;

                                                    break;
                                                case EpDataTypes.DataGridViewDecimalColumn:

                                                    // Written as a decimal, with the column's own
                                                    // display format copied onto clones of the decimal
                                                    // styles.
                                                    DGVcellFormattedValue = AspExt.AspToDecimal(row.Cells[cell.OwningColumn.Name].FormattedValue);

                                                    XLStyle ST_REGULAR_DECIMAL_POMOCNI = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                    ST_REGULAR_DECIMAL_POMOCNI.Format = cell.OwningColumn.DefaultCellStyle.Format;

                                                    XLStyle ST_BOLD_DECIMAL_POMOCNI = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();
                                                    ST_BOLD_DECIMAL_POMOCNI.Format = cell.OwningColumn.DefaultCellStyle.Format;

                                                    _sheet[I_RED_TEKUCI, columnIndex].Style = ROW_STYLE == 0 ? ST_REGULAR_DECIMAL_POMOCNI : ST_BOLD_DECIMAL_POMOCNI;

                                                    break;
                                            }
                                        }
                                        else if (cell.OwningColumn.DefaultCellStyle.Tag is List<Color> &&
                                        cell.ValueType == typeof(bool))
                                        {
                                            // A bool column tagged with a colour list shows a
                                            // bullet coloured by list entry 1 when true and entry
                                            // 0 when false, so the list needs at least two
                                            // colours.
                                            bool vrednost = AspExt.AspToBoolean(row.Cells[cell.OwningColumn.Name].FormattedValue);

                                            List<Color> LISTA_BOJA = (cell.OwningColumn.DefaultCellStyle.Tag as List<Color>);

                                            Color BOJA = LISTA_BOJA[vrednost? 1 : 0];

                                            DGVcellFormattedValue = vrednost ? BULLET_MARK : "";
                                            _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;

                                            XLStyle STIL = _sheet[I_RED_TEKUCI, columnIndex].Style.Clone();
                                            // The mark is drawn one point larger and bold in the
                                            // chosen colour. The cloned style keeps the rest of
                                            // ST_CHECK_MARK.
                                            STIL.Font = new Font(STIL.Font.FontFamily, (STIL.Font.Size + 1F), FontStyle.Bold);
                                            STIL.ForeColor = BOJA;

                                            _sheet[I_RED_TEKUCI, columnIndex].Style = STIL;
                                        }
                                        else if (cell.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                                        {
                                            // The int value indexes the colour list directly.
                                            // Example: value 2 needs at least three colours, and a
                                            // missing entry throws and ends the export through the
                                            // cell catch. Zero writes an empty cell and any
                                            // positive value a bullet.
                                            int vrednost = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);

                                            Color BOJA = (cell.OwningColumn.DefaultCellStyle.Tag as List<Color>)[vrednost];

                                            DGVcellFormattedValue = vrednost > 0 ? BULLET_MARK : "";
                                            _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;

                                            XLStyle STIL = _sheet[I_RED_TEKUCI, columnIndex].Style.Clone();
                                            STIL.Font = new Font(STIL.Font.FontFamily, (STIL.Font.Size + 1F), FontStyle.Bold);
                                            STIL.ForeColor = BOJA;

                                            _sheet[I_RED_TEKUCI, columnIndex].Style = STIL;

                                        }
                                        // Ako je tag EpH_ColorItemList umesto List<Color>
                                        else if (cell.OwningColumn.DefaultCellStyle.Tag is EpH_ColorItemList)
                                        {
                                            // 08.06.2021. Omogucen prikaz u boji
                                            int vrednost = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);

                                            EpH_ColorItemList LISTA_BOJA = (cell.OwningColumn.DefaultCellStyle.Tag as EpH_ColorItemList);

                                            // The item comes from EpH_GetItem with the cell's int
                                            // value. It supplies both the colour and an optional
                                            // tooltip text.
                                            EpH_ColorItem BOJA = LISTA_BOJA.EpH_GetItem(vrednost);

                                            DGVcellFormattedValue = vrednost > 0 ? BULLET_MARK : "";
                                            _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;

                                            XLStyle STIL = _sheet[I_RED_TEKUCI, columnIndex].Style.Clone();
                                            STIL.Font = new Font(STIL.Font.FontFamily, (STIL.Font.Size + 1F), FontStyle.Bold);
                                            STIL.ForeColor = BOJA.ItemColor;

                                            _sheet[I_RED_TEKUCI, columnIndex].Style = STIL;


                                            // When the item asks for its text as a tooltip, the
                                            // text is attached as a cell comment on this data
                                            // cell, sized the same way as the heading comments.
                                            if (BOJA.ItemColorTextAsToolTip)
                                            {
                                                string headerText = "";

                                                if (cell.OwningColumn.HeaderCell is BibliotekaKlasa.IEpDGV_ColumnHeaderCell)
                                                {
                                                    // Header cells that are not IEpDGV_ColumnHeaderCell
                                                    // leave this empty.
                                                    headerText = ((BibliotekaKlasa.IEpDGV_ColumnHeaderCell)cell.OwningColumn.HeaderCell).EpAlternateHeaderText;
                                                }

                                                KOMENTAR = BOJA.ItemColorText.ToString();

                                                if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(KOMENTAR))
                                                {
                                                    int iBrojRedovaEpComent = KOMENTAR.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;

                                                    _sheet.Comments.Add(I_RED_TEKUCI, columnIndex, headerText, KOMENTAR, true);
                                                    _sheet.Comments[_sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(_sheet.Comments[_sheet.Comments.Count - 1].TextBox.Rectangle.X, _sheet.Comments[_sheet.Comments.Count - 1].TextBox.Rectangle.Y, 5000, (iBrojRedovaEpComent * 220) + 320);
                                                }

                                            }


                                        }
                                        else if (cell.OwningColumn.DefaultCellStyle.Tag is List<Image>)
                                        {
                                            // The int value selects an image from the list. An
                                            // index outside the list is caught and leaves the cell
                                            // empty.
                                            int vrednost = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);

                                            List<Image> LISTA_SLIKA = (cell.OwningColumn.DefaultCellStyle.Tag as List<Image>);

                                            Image IMG = null;

                                            DGVcellFormattedValue = "";
                                            
                                            try
                                            {
                                                IMG = LISTA_SLIKA[vrednost];
                                            }
                                            catch { }

                                            if (IMG != null)
                                            {
                                                try
                                                {
                                                    // odredjivanje promenljivih kao kod ostalih exporta da bi se dobili slicni rezultati od excel-a
                                                    EpH_DGV_Columns_Data ED = COLUMNS_DATA[columnIndex];

                                                    int actualWidth = C1.C1Excel.C1XLBook.TwipsToPixels(ED.COLUMN_WIDTH);

                                                    int actualHeight = 20;

                                                    int iOdnesYzaBitmapu = 0;
                                                    int iOdnesXzaBitmapu = 0;

                                                    IMG = EpH_GraphicsUtil.EpH_LoadAndResizeImage(IMG, actualWidth, actualHeight,
                                                      ref iOdnesYzaBitmapu, ref iOdnesXzaBitmapu);

                                                    // The resized image object itself becomes the cell
                                                    // value.
                                                    DGVcellFormattedValue = IMG;
                                                }
                                                catch { }
                                            }

                                            _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;

                                        }
                                        else if (cell.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                        {
                                            switch ((EpH_ExportToAnyTagState)cell.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                case EpH_ExportToAnyTagState.Decimal:

                                                    // Tagged decimal columns are written as numbers.
                                                    // When the formatted value is a blank string, an
                                                    // empty cell is written instead of the converted 0.
                                                    DGVcellFormattedValue = AspExt.AspToDecimal(row.Cells[cell.OwningColumn.Name].FormattedValue);

                                                    try
                                                    {
                                                        if (cell.FormattedValueType == typeof(string))
                                                        {
                                                            if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(row.Cells[cell.OwningColumn.Name].FormattedValue.ToString()))
                                                            {
                                                                DGVcellFormattedValue = "";
                                                            }
                                                            else
                                                            {
                                                                DGVcellFormattedValue = AspExt.AspToDecimal(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                                            }
                                                        }
                                                    }
                                                    catch { }

                                                    // The number style is cloned so the column's own
                                                    // display format can be applied without changing the
                                                    // shared style.
                                                    _sheet[I_RED_TEKUCI, columnIndex].Style = ROW_STYLE == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                                    // 20.12.2022.
                                                    XLStyle STIL = _sheet[I_RED_TEKUCI, columnIndex].Style.Clone();
                                                    STIL.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                    _sheet[I_RED_TEKUCI, columnIndex].Style = STIL;

                                                    break;

                                                case EpH_ExportToAnyTagState.Int32INT:

                                                    // Follows the same blank-string rule as the decimal
                                                    // case, but with an int value.
                                                    DGVcellFormattedValue = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);

                                                    try
                                                    {
                                                        if (cell.FormattedValueType == typeof(string))
                                                        {
                                                            if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(row.Cells[cell.OwningColumn.Name].FormattedValue.ToString()))
                                                            {
                                                                DGVcellFormattedValue = "";
                                                            }
                                                            else
                                                            {
                                                                DGVcellFormattedValue = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                                            }
                                                        }
                                                    }
                                                    catch { }
                                                    _sheet[I_RED_TEKUCI, columnIndex].Style = ROW_STYLE == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                                    // 20.12.2022.
                                                    STIL = _sheet[I_RED_TEKUCI, columnIndex].Style.Clone();
                                                    STIL.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                    _sheet[I_RED_TEKUCI, columnIndex].Style = STIL;

                                                    break;

                                                case EpH_ExportToAnyTagState.BOOL:

                                                    // String values 0 and 1 become the captions returned
                                                    // by bfMojCaption for codes "350" and "139". Any
                                                    // other int stays a number, and a blank string gives
                                                    // an empty cell. A non-string formatted value is
                                                    // written as the int.
                                                    DGVcellFormattedValue = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);

                                                    try
                                                    {
                                                        if (cell.FormattedValueType == typeof(string))
                                                        {
                                                            if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(row.Cells[cell.OwningColumn.Name].FormattedValue.ToString()))
                                                            {
                                                                DGVcellFormattedValue = "";
                                                            }
                                                            else
                                                            {
                                                                int POM = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                                                if (POM == 0)
                                                                {
                                                                    DGVcellFormattedValue = BazneFunkcije.bfMojCaption("350");
                                                                }
                                                                else if (POM == 1)
                                                                {
                                                                    DGVcellFormattedValue = BazneFunkcije.bfMojCaption("139");
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch { }

                                                    // Uses the centred text style, with the column
                                                    // format applied on a clone.
                                                    _sheet[I_RED_TEKUCI, columnIndex].Style = ROW_STYLE == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;

                                                    /// 20.12.2022.
                                                    STIL = _sheet[I_RED_TEKUCI, columnIndex].Style.Clone();
                                                    STIL.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                    _sheet[I_RED_TEKUCI, columnIndex].Style = STIL;

                                                    break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Untagged columns are typed by the cell's ValueType.
                                        // Integers are written as numbers with the number styles.
                                        if (cell.ValueType == typeof(Int16))
                                        {
                                            DGVcellFormattedValue = AspExt.AspToInt16(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                            _sheet[I_RED_TEKUCI, columnIndex].Style = ROW_STYLE == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (cell.ValueType == typeof(int))
                                        {

                                            DGVcellFormattedValue = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                            _sheet[I_RED_TEKUCI, columnIndex].Style = ROW_STYLE == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (cell.ValueType == typeof(Int64))
                                        {

                                            DGVcellFormattedValue = AspExt.AspToInt64(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                            _sheet[I_RED_TEKUCI, columnIndex].Style = ROW_STYLE == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (cell.ValueType == typeof(DateTime))
                                        {
                                            DateTime datum = AspExt.AspToDateTime(row.Cells[cell.OwningColumn.Name].FormattedValue);

                                            // Dates become dd.MM.yyyy text, and years below 1900
                                            // give an empty cell, as in the aggregates.
                                            DGVcellFormattedValue = datum.Date.Year < 1900 ? "" : datum.Date.ToString("dd.MM.yyyy");

                                            _sheet[I_RED_TEKUCI, columnIndex].Style = ROW_STYLE == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                        }
                                        else if (cell.ValueType == typeof(decimal))
                                        {

                                            // Follows the same blank-string rule as the tagged
                                            // decimal columns, but uses the plain decimal styles
                                            // without the column format.
                                            DGVcellFormattedValue = AspExt.AspToDecimal(row.Cells[cell.OwningColumn.Name].FormattedValue);

                                            try
                                            {
                                                if (cell.FormattedValueType == typeof(string))
                                                {  
                                                    if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(row.Cells[cell.OwningColumn.Name].FormattedValue.ToString()))
                                                    {
                                                        DGVcellFormattedValue = "";
                                                    }
                                                    else
                                                    {
                                                        DGVcellFormattedValue = AspExt.AspToDecimal(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                                    }
                                                }
                                            }
                                            catch { }

                                            _sheet[I_RED_TEKUCI, columnIndex].Style = ROW_STYLE == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL;
                                        }
                                        else if (cell.ValueType == typeof(bool))
                                        {
                                            bool vrednost = AspExt.AspToBoolean(row.Cells[cell.OwningColumn.Name].FormattedValue);

                                            // True writes CHECK_MARK and false writes an empty
                                            // cell.
                                            DGVcellFormattedValue = (AspExt.AspToBoolean(vrednost)) ? CHECK_MARK : "";
                                            _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;

                                        }
                                        else if (cell.ValueType == typeof(Image))
                                        {
                                            Image slika = null;

                                            DGVcellFormattedValue = "";

                                            try
                                            {
                                                // odredjivanje promenljivih kao kod ostalih exporta da bi se dobili slicni rezultati od excel-a
                                                EpH_DGV_Columns_Data ED = COLUMNS_DATA[columnIndex];
                                                // The cell's own image is used, or the column's
                                                // default image when the cell has none. When the
                                                // cell has none and the column is not a
                                                // DataGridViewImageColumn, the cast throws and the
                                                // cell stays empty.
                                                slika = (row.Cells[cell.OwningColumn.Name].FormattedValue as System.Drawing.Image) ?? ((DataGridViewImageColumn)row.Cells[cell.OwningColumn.Name].OwningColumn).Image;

                                                int actualWidth = C1.C1Excel.C1XLBook.TwipsToPixels(ED.COLUMN_WIDTH);

                                                int actualHeight = 20;

                                                int iOdnesYzaBitmapu = 0;
                                                int iOdnesXzaBitmapu = 0;

                                                slika = EpH_GraphicsUtil.EpH_LoadAndResizeImage(slika, actualWidth, actualHeight,
                                                  ref iOdnesYzaBitmapu, ref iOdnesXzaBitmapu);

                                                DGVcellFormattedValue = slika;
                                            }
                                            catch { }


                                            _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                        }
                                        else
                                        {
                                            // Any other value type keeps the formatted text, with
                                            // the text styles.
                                            _sheet[I_RED_TEKUCI, columnIndex].Style = ROW_STYLE == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_T;
                                        }
                                    }

                                    if (currentGrouping == 100 && DGV_sadrzi_Grouping) // linija u boji i debljom slovu za svaku grupu
                                    {
                                        XLStyle STIL = _sheet[I_RED_TEKUCI, columnIndex].Style.Clone();
                                        STIL.Font = new Font(STIL.Font.FontFamily, STIL.Font.Size, FontStyle.Bold);
                                        STIL.BackColor = EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP.BackColor;
                                        _sheet[I_RED_TEKUCI, columnIndex].Style = STIL;
                                    }
                                    else if (DGV_sadrzi_Grouping)
                                    {
                                        XLStyle STIL = _sheet[I_RED_TEKUCI, columnIndex].Style.Clone();
                                        STIL.Font = new Font(STIL.Font.FontFamily, STIL.Font.Size, FontStyle.Bold);
                                        STIL.BackColor = EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP.BackColor;
                                        _sheet[I_RED_TEKUCI, columnIndex].Style = STIL;
                                    }                                               

                                    // Only visible cells reach this point, so columnIndex advances
                                    // once per exported column.
                                    _sheet[I_RED_TEKUCI, columnIndex].Value = DGVcellFormattedValue;
                                    columnIndex += 1;
                                }
                                catch (Exception ex)
                                {
                                    // Any exception in a single cell shows its message and
                                    // abandons the export with false. The workbook is not saved,
                                    // but the stop event still fires.
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }
                            // Moves to the next sheet row and starts again at column 0.
                            I_RED_TEKUCI++;
                            columnIndex = 0;
                        }

                        // Leaves one empty row between the last data row and the totals row.
                        I_RED_TEKUCI++;
                        columnIndex = 0;

                        // A second event lets subscribers supply a totals grid and label ranges,
                        // or cancel the totals row.
                        EpH_InitExportTotalEventArgs args = new EpH_InitExportTotalEventArgs(false, null, null, new List<EpH_ExcelRange_Data>(), null, new Object[0]);

                        OnEpH_InitExportTotal(new Object(), args);

                        if (args.EpH_Cancel == false)
                        {
                            if (args.EpH_DGV != null)
                            {
                                try
                                {
                                    // Only a bound grid with at least one row is used, and only
                                    // its first row is read.
                                    if (args.EpH_DGV.DataSource != null)
                                    {
                                        if (args.EpH_DGV.Rows.Count > 0)
                                        {
                                            // Multiplies 22 by 20, the same scaling the heading
                                            // rows use for their height.
                                            _sheet.Rows[I_RED_TEKUCI].Height = 20 * 22;

                                            foreach (DataGridViewColumn column in args.EpH_DGV.Columns)
                                            {
                                                // Skips hidden columns and helper columns whose
                                                // DataPropertyName contains "grouping", "group",
                                                // "expand" or "visible", ignoring case. Example:
                                                // "ExpandState" is skipped. Only written columns
                                                // advance columnIndex, so totals line up with the
                                                // data only when the kept columns match the exported
                                                // ones.
                                                if (column.Visible == false) continue;

                                                if (column.DataPropertyName.ToLower().Contains("grouping".ToLower())) continue;
                                                if (column.DataPropertyName.ToLower().Contains("group".ToLower())) continue;
                                                if (column.DataPropertyName.ToLower().Contains("expand".ToLower())) continue;
                                                if (column.DataPropertyName.ToLower().Contains("Visible".ToLower())) continue;

                                                    {
                                                    DGVcellFormattedValue = args.EpH_DGV[column.Index, 0].FormattedValue.ToString();

                                                    // Any EpH_ExportToAnyTagState tag is treated as a
                                                    // decimal total, whatever its value, and styled with
                                                    // ST_TOTAL_D on a light yellow background.
                                                    if (column.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                                    {
                                                        DGVcellFormattedValue = AspExt.AspToDecimal(args.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                        // The background is set on the shared ST_TOTAL_D
                                                        // object itself, not on a clone.
                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = System.Drawing.Color.LightYellow;
                                                        _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;

                                                        // ovde se pre opsteg postavljanja formatirane vrednosti u poslednji red 
                                                        // dohvata vrednost za Currency
                                                        DGVcellFormattedValue = AspExt.AspToDecimal(args.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);

                                                        try
                                                        {
                                                            // A blank string total gives an empty cell instead
                                                            // of 0.
                                                            if (args.EpH_DGV.Rows[0].Cells[column.Index].FormattedValueType == typeof(string))
                                                            {
                                                                if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(args.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue.ToString()))
                                                                {
                                                                    DGVcellFormattedValue = "";
                                                                }
                                                                else
                                                                {
                                                                    DGVcellFormattedValue = AspExt.AspToDecimal(args.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                                }
                                                            }
                                                        }
                                                        catch { }


                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = System.Drawing.Color.LightYellow;
                                                        _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;

                                                        // 20.12.2022.
                                                        XLStyle STIL = _sheet[I_RED_TEKUCI, columnIndex].Style.Clone();
                                                        // The clone carries the column's display format into
                                                        // this cell only.
                                                        STIL.Format = column.DefaultCellStyle.Format;
                                                        _sheet[I_RED_TEKUCI, columnIndex].Style = STIL;

                                                    }
                                                    else
                                                    {
                                                        // ovde se pre opsteg postavljanja formatirane vrednosti u poslednji red 
                                                        // dohvata vrednost za Currency

                                                        if (column.ValueType == typeof(Int16))
                                                        {
                                                            // Integer and decimal totals are written as numbers
                                                            // with the total styles.
                                                            DGVcellFormattedValue = AspExt.AspToInt16(args.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);

                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N.BackColor = System.Drawing.Color.LightYellow;
                                                            _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                        }
                                                        else if (column.ValueType == typeof(int))
                                                        {

                                                            DGVcellFormattedValue = AspExt.AspToInt32(args.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);

                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N.BackColor = System.Drawing.Color.LightYellow;
                                                            _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                        }
                                                        else if (column.ValueType == typeof(Int64))
                                                        {

                                                            DGVcellFormattedValue = AspExt.AspToInt64(args.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);

                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N.BackColor = System.Drawing.Color.LightYellow;
                                                            _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                        }
                                                        else if (column.ValueType == typeof(decimal))
                                                        {

                                                            DGVcellFormattedValue = AspExt.AspToDecimal(args.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);

                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = System.Drawing.Color.LightYellow;
                                                            _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;
                                                        }
                                                        else if (column.ValueType == typeof(bool))
                                                        {
                                                            // Bool, date and time span columns get an empty cell
                                                            // in the totals row.
                                                            DGVcellFormattedValue = "";
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = System.Drawing.Color.LightYellow;
                                                            _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;

                                                        }
                                                        else if (column.ValueType == typeof(DateTime))
                                                        {
                                                            DGVcellFormattedValue = "";
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = System.Drawing.Color.LightYellow;
                                                            _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                        }
                                                        else if (column.ValueType == typeof(TimeSpan))
                                                        {
                                                            DGVcellFormattedValue = "";
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = System.Drawing.Color.LightYellow;
                                                            _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                        }
                                                        else
                                                        {
                                                             
                                                            // Other types keep the formatted text of the totals
                                                            // grid's first row.
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = System.Drawing.Color.LightYellow;
                                                            _sheet[I_RED_TEKUCI, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                        }
                                                    }
                                                    _sheet[I_RED_TEKUCI, columnIndex].Value = DGVcellFormattedValue;

                                                    columnIndex += 1;
                                                }
                                            }

                                            // Labels are merged across the totals row, with each
                                            // range's ROW_FROM and ROW_TO used as its first and
                                            // last column. Example: ROW_FROM 0 and ROW_TO 2 merge
                                            // columns 0 to 2 and write RANGE_TEXT into column 0.
                                            C1.C1Excel.XLCellRange range = null;

                                            if (args.EpH_RANGE_DATA.Count > 0)
                                            {
                                                foreach (EpH_ExcelRange_Data item in args.EpH_RANGE_DATA)
                                                {
                                                    range = new C1.C1Excel.XLCellRange(I_RED_TEKUCI, I_RED_TEKUCI, item.ROW_FROM, item.ROW_TO);

                                                    // ST_TOTAL is changed in place to no format, left
                                                    // alignment and light yellow before it is given to
                                                    // the range.
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Left;
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = System.Drawing.Color.LightYellow;
                                                    range.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;

                                                    _sheet.MergedCells.Add(range);
                                                    _sheet[I_RED_TEKUCI, item.ROW_FROM].Value = item.RANGE_TEXT;
                                                }
                                            }
                                            else
                                            {
                                                // Without ranges, a single-cell range at column 0
                                                // receives "Total :", replacing whatever the totals
                                                // loop wrote there.
                                                range = new C1.C1Excel.XLCellRange(I_RED_TEKUCI, I_RED_TEKUCI, 0, 0);

                                                EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Left;
                                                EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = System.Drawing.Color.LightYellow;
                                                range.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;

                                                _sheet.MergedCells.Add(range);
                                                _sheet[I_RED_TEKUCI, 0].Value = "Total :";

                                            }
                                        }
                                    }
                                }
                                catch
                                {

                                }
                                finally
                                {
                                    // The row advance runs even when building the totals fails,
                                    // since the empty catch swallows those errors.
                                    I_RED_TEKUCI++;
                                    columnIndex = 0;
                                }
                            }
                        }

                        // The document header is written after the data, using row positions fixed
                        // before any data was written.
                        int trenutni_Rang = 0;

                        if (startExportEventArgs.EpH_ExportSaZaglavljemDokumenta)
                        {
                            // Each header row is merged across all exported columns. Example: with
                            // 8 header rows and 6 columns, each of rows 0 to 7 merges columns 0 to
                            // 5.
                            for (trenutni_Rang = 0; trenutni_Rang <= (INT_PRVI_RED_POSLE_NASLOVA - 1); trenutni_Rang++)
                            {
                                XLCellRange range = new C1.C1Excel.XLCellRange(trenutni_Rang, trenutni_Rang, 0, COLUMNS_DATA.Count - 1);                                
                                _sheet.MergedCells.Add(range);
                            }

                            // Company name, address and place come from Setuj and fill rows 0 to
                            // 2, while row 3 stays empty.
                            _sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                            _sheet[0, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                            _sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                            _sheet[1, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                            _sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                            _sheet[2, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                            // DATANAME, the sanitised file name, becomes the title with its first
                            // letter in upper case.
                            _sheet[4, 0].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter(DATANAME);
                            _sheet[4, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_N;
                           
                            // Subscriber header lines start right after the five fixed rows. The
                            // first uses ST_HEADER_N1 and the rest ST_HEADER_0, each written
                            // through ToString.
                            I_RED_TEKUCI = iRedoviAnexZaglavlja;
                            if (startExportEventArgs.EpH_REDOVI_ZAGLAVLJA.Count > 0)
                            {
                                for (trenutni_Rang = 0; trenutni_Rang < startExportEventArgs.EpH_REDOVI_ZAGLAVLJA.Count; trenutni_Rang++)
                                {
                                    _sheet[I_RED_TEKUCI, 0].Value = startExportEventArgs.EpH_REDOVI_ZAGLAVLJA[trenutni_Rang].ToString();
                                    _sheet[I_RED_TEKUCI, 0].Style = trenutni_Rang == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_N1 : EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                                    I_RED_TEKUCI++;
                                }
                            }
                        }

                        // Reset so that columnIndex follows the COLUMNS_DATA entries as sheet
                        // columns during the heading phase.
                        columnIndex = 0;

                        for (trenutni_Rang = INT_PRVI_RED_POSLE_NASLOVA; trenutni_Rang <= (INT_PRVI_RED_POSLE_NASLOVA + (brojRedovaZaglavlja - 1)); trenutni_Rang++)
                        {
                            // Every heading row gets the same height. Example: brojRedovaZaglavlja
                            // 2 and redVisineZaglavlja 23 give two rows of 460 each.
                            _sheet.Rows[trenutni_Rang].Height = redVisineZaglavlja * 20;
                        }

                        XLCellRange macroRange = null;

                        foreach (EpH_DGV_Columns_Data column_item in COLUMNS_DATA)
                        {                            
                            // A column with COLLAPSE_FROM_TO_LIST entries heads a collapsible
                            // group. The list's last entry is the rightmost column that the group
                            // band spans.
                            if (column_item.COLLAPSE_FROM_TO_LIST.Count > 0)
                            {                                
                               // The style is looked up per column index, so header styles can
                               // differ between columns.
                               XLStyle HEDI_ST = GetHeaderStyle(column_item.COLUMN_INDEX, _book);                               

                                int I_DDp = 0;
                                // I_DDp becomes the position of the first non-empty HEADER_LINES
                                // entry and picks the heading row of the group band. Example:
                                // lines "" and "Costs" give 1. If every line is empty, First
                                // throws and the catch keeps 0.
                                try
                                {
                                    // 22.12.2022.
                                    var DDp = from p in column_item.HEADER_LINES.Select((value, index) => new { Index = index, Value = value }) where p.Value != "" select p.Index;

                                    if (DDp != null)
                                    {
                                        I_DDp = DDp.First();
                                    }
                                }
                                catch { }

                                // Example: headings starting at row 8, I_DDp 0, Column_ID 3 and a
                                // collapse list of 4, 5, 6 give a band on row 8 over columns 3 to
                                // 6.
                                macroRange = new C1.C1Excel.XLCellRange(
                                    INT_PRVI_RED_POSLE_NASLOVA + I_DDp,
                                    INT_PRVI_RED_POSLE_NASLOVA + I_DDp,
                                    column_item.Column_ID,
                                    column_item.COLLAPSE_FROM_TO_LIST[column_item.COLLAPSE_FROM_TO_LIST.Count - 1]);

                                _sheet.MergedCells.Add(macroRange);
                                                                
                                // Every cell of the band gets the style and the same text, so the
                                // merged area shows the text once with the style across its whole
                                // width.
                                for (int q = macroRange.RowFrom; q <= macroRange.RowTo; q++)
                                {
                                    for (int j = column_item.Column_ID; j <= column_item.COLLAPSE_FROM_TO_LIST[column_item.COLLAPSE_FROM_TO_LIST.Count - 1]; j++)
                                    {
                                        _sheet[q, j].Style = HEDI_ST;
                                        _sheet[q, j].Value = column_item.HEADER_LINES.GetValue(I_DDp);
                                    }
                                }

                                // Counts collapsible non-helper columns at or left of this one,
                                // and the column's own heading starts that many rows below the
                                // first heading row, under the band. Example: one such column
                                // moves the heading from row 8 to row 9.
                                int I_POMOCNI_IndexListe = 0;
                                try
                                {
                                    // 22.12.2022.                                    
                                    I_POMOCNI_IndexListe = COLUMNS_DATA.OfType<EpH_DGV_Columns_Data>().ToList().Where(a => a.Column_ID <= columnIndex && a.CollapseExpandBox && !a.DataPropertyName.ToLower().Contains("grouping".ToLower())
                                        && !a.DataPropertyName.ToLower().Contains("group".ToLower()) &&
                                        !a.DataPropertyName.ToLower().Contains("expand".ToLower()) &&
                                        !a.DataPropertyName.ToLower().Contains("visible".ToLower())).Count();
                                }
                                catch { }

                                int RED_OD = INT_PRVI_RED_POSLE_NASLOVA + I_POMOCNI_IndexListe;
                                int RED_DO = INT_PRVI_RED_POSLE_NASLOVA + (brojRedovaZaglavlja - 1);

                                // The column heading is merged vertically from RED_OD down to the
                                // last heading row.
                                macroRange = new C1.C1Excel.XLCellRange(RED_OD, RED_DO, columnIndex, columnIndex);
                                HEDI_ST = GetHeaderStyle(column_item.COLUMN_INDEX, _book);

                                _sheet.MergedCells.Add(macroRange);
                                for (int j = RED_OD; j < RED_DO + 1; j++)
                                {
                                    _sheet[j, columnIndex].Style = HEDI_ST;

                                    _sheet[j, columnIndex].Value = column_item.COLUMN_HEADER_TEXT;
                                }

                                // COLUMN_WIDTH sets the sheet column width, replacing the default
                                // width set when the sheet was created.
                                _sheet.Columns[columnIndex].Width = column_item.COLUMN_WIDTH;

                                // The covered columns get outline level 1 so Excel can collapse
                                // them under the group column.
                                if (column_item.CollapseExpandBox)
                                {
                                    if (column_item.COLLAPSE_FROM_TO_LIST.Count > 0)
                                    {
                                        for (int q = 0; q < column_item.COLLAPSE_FROM_TO_LIST.Count; q++)
                                        {
                                            _sheet.Columns[column_item.COLLAPSE_FROM_TO_LIST[q]].OutlineLevel = 1;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For ordinary columns, only collapsible columns strictly to the
                                // left are counted, without the helper-name filter. Example: with
                                // one such column to the left, headings from row 8 and
                                // brojRedovaZaglavlja 2, the heading occupies only row 9.
                                int I_POMOCNI_IndexListe = 0;
                                try
                                {
                                    // 22.12.2022.                                  
                                    I_POMOCNI_IndexListe = COLUMNS_DATA.OfType<EpH_DGV_Columns_Data>().ToList().Where(a => a.Column_ID < columnIndex && a.CollapseExpandBox).Count();
                                }
                                catch { }

                                int RED_OD = INT_PRVI_RED_POSLE_NASLOVA + I_POMOCNI_IndexListe;

                                int RED_DO = INT_PRVI_RED_POSLE_NASLOVA + (brojRedovaZaglavlja - 1);
                                macroRange = new C1.C1Excel.XLCellRange(RED_OD, RED_DO, columnIndex, columnIndex);
                                XLStyle HEDI_ST = GetHeaderStyle(column_item.COLUMN_INDEX, _book);


                                _sheet.MergedCells.Add(macroRange);
                                for (int j = RED_OD; j < RED_DO + 1; j++)
                                {
                                    _sheet[j, columnIndex].Style = HEDI_ST;

                                    _sheet[j, columnIndex].Value = column_item.COLUMN_HEADER_TEXT;
                                }

                                _sheet.Columns[columnIndex].Width = column_item.COLUMN_WIDTH;
                            }
                            columnIndex += 1;
                        }

                        // Sheets[0] is the only sheet in the book.
                        XLPrintSettings settings = _book.Sheets[0].PrintSettings;
                        // Printing uses black and white, two copies, top and bottom margins of
                        // 1.0, no side margins, portrait orientation and horizontal centring.
                        settings.BlackAndWhite = true;
                        settings.Copies = 2;
                        settings.MarginTop = 1.0;
                        settings.MarginBottom = 1.0;
                        settings.MarginLeft = 0.0;
                        settings.MarginRight = 0.0;
                        settings.Landscape = false;
                        settings.CenterHorizontal = true;                        

                        // With XLSX true, the file gets .xlsx and the dialog offers only the
                        // "Excel 2010|*.xlsx" filter.
                        bool XLSX = true;


                        // Saves straight to the user's temp folder, with no dialog and without
                        // opening the file.
                        if (startExportEventArgs.EpH_BezDialogaDirektnoUtempFolder)
                        {
                            string path =  System.IO.Path.GetTempPath();

                            var ekstenzija = ".xlsx";

                            if (!XLSX)
                            {
                                ekstenzija = ".xls";
                            }

                            // The name joins the file name and the current time. The time string
                            // goes through the same path sanitiser as the names, so characters it
                            // rejects become "_".
                            string sFileName = startExportEventArgs.EpH_FILE_NAME + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_") + ekstenzija;

                            string FILEPATH = path + sFileName;
                            try
                            {
                                // FILE_NAME is set only after Save returns.
                                _book.Save(FILEPATH);
                                FILE_NAME = FILEPATH;
                            }
                            catch (Exception ex)
                            {
                                // A save that fails with exactly this message shows the text for
                                // message code "6829" as information. Any other message is shown
                                // as an error, and both cases return false.
                                if (ex.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }
                        }
                        else
                        {
                            // The dialog is created for every non-temp branch and disposed in the
                            // finally below, even when it is never shown.
                            SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                            try
                            {
                                sfd.InitialDirectory = PUTANJA_ZA_EXPORT;

                                // The proposed name has no extension, and the auto-open branch
                                // appends ekstenzija itself.
                                sfd.FileName = startExportEventArgs.EpH_FILE_NAME +  " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");

                                var ekstenzija = ".xlsx";

                                if (!XLSX)
                                {
                                    sfd.Filter = "Excel|*.xls" + "|Excel 2010|*.xlsx";
                                    ekstenzija = ".xls";
                                }
                                else
                                {
                                    sfd.Filter = "Excel 2010|*.xlsx";
                                }

                                sfd.FilterIndex = 1;

                                // When the subscriber asked not to open the exported file, the
                                // dialog picks the path and the file is only saved.
                                if (startExportEventArgs.EpH_BezOtvaranjaExportovanogDokumenta)
                                {
                                    if (sfd.ShowDialog() == DialogResult.OK)
                                    {

                                        try
                                        {
                                            _book.Save(sfd.FileName);
                                            FILE_NAME = sfd.FileName;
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
                                else
                                {
                                    // Saves without a dialog to PUTANJA_ZA_EXPORT, using the
                                    // proposed name plus ekstenzija, then opens the file with
                                    // EpH_OtvoriDokument.
                                    if (startExportEventArgs.EpH_OpenExcelAutomatically)
                                    {
                                        try
                                        {
                                            var FILEPATH = PUTANJA_ZA_EXPORT + "\\" + sfd.FileName + ekstenzija;

                                            _book.Save(FILEPATH);
                                            FILE_NAME = FILEPATH;

                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(FILEPATH);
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
                                    else
                                    {

                                        // Otherwise the dialog picks the path, and after saving
                                        // the user is asked whether to open the file. Answering no
                                        // shows a timed pop-up built from message codes "4" and
                                        // "4389".
                                        if (sfd.ShowDialog() == DialogResult.OK)
                                        {

                                            try
                                            {
                                                _book.Save(sfd.FileName);
                                                FILE_NAME = sfd.FileName;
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
                                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(sfd.FileName);
                                            }
                                            else
                                            {
                                                EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.PopUpTimer, EpMessageBoxIcon.MsgIcoQuameViaExport);
                                            }
                                        }
                                    }
                                }
                            }
                            finally                             
                            {
                                // sfd is assigned before the try, so every path through it
                                // disposes the dialog.
                                if (sfd != null)
                                    (sfd as IDisposable).Dispose();                                
                            }
                        }
                        // Reached on every path that did not return false, including a save dialog
                        // the user closed without saving.
                        retVal = true;
                    } 
                }
                catch(Exception ex)
                { 
                    // Exceptions outside the per-cell and save handlers show their message and
                    // leave retVal false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Runs on every exit, including the early returns, passing !retVal together
                    // with the saved path or an empty string.
                    OnEpH_StopExport(new Object(), new EpH_StopExportEventArgs(!retVal, FILE_NAME));
                }
                return retVal;
            }
        }
    }
}
