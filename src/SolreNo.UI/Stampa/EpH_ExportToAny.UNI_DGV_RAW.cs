/*
 * Exports the rows of a DataGridView into a one-sheet Excel 2007 workbook built with C1Excel, then
 * saves it and may open it. EpH_ExportExcel_UNI_DGV_RAW raises the start-export event with a
 * prepared args object, and from then on it reads the grid, column descriptions, names, grouping
 * list and save options from that object. Data rows are written first, from sheet row 1 down, and
 * each cell's value and style come from its column's DefaultCellStyle.Tag or value type. Header
 * row 0 is filled afterwards from the column list, and the stop-export event is raised last with
 * the outcome and saved path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BazneKlase;
using BibliotekaKlasa;
using C1.C1Excel;
using Europos.Windows.Controls.HubieDialogs;
using static BibliotekaKlasa.EpExtendedMethodes;
using BazneKlase.EpUtil;

namespace SolreNo.UI.Stampa
{
  public partial class EpH_ExportToAny
  {
    #region ExportExcelImplementations
    public partial class EpH_ExcelExports : BibliotekaKlasa.IEpH_ExportEventHelper
    {
      /// <summary>
      /// Returns true once the workbook has been built and the save step has run, even if the user
      /// cancels the save dialog. It returns false when there is no grid, a cell throws, saving
      /// fails, or any other exception is caught.
      /// </summary>
      public bool EpH_ExportExcel_UNI_DGV_RAW()
      {
        // Stays false until the very end of the success path, so every early return and every
        // caught exception reports failure to the stop-export event in the outer finally.
        bool ret = false;
        // Only set after a successful save, so a cancelled dialog reports an empty path.
        string FilePath = "";
        string CellComment1 = "";
        try
        {
          {
            // One header row; data therefore starts one row below headerCellRow.
            int headerRow = 1;
            // Header height in points; it is multiplied by 20 further down because C1Excel row
            // heights are in twips.
            int headerRowHeaderHeight = 23;
            var oEventStartArgs = new BibliotekaKlasa.EpH_StartExportEventArgs(
          EXPORT_TYPE, EpH_ExportMethodName, false,
          (System.Data.DataTable)null, (System.Data.DataSet)null, NASLOV_IZVESTAJA, "", new List<string>(), new List<EpH_DGV_Columns_Data>(), DGV,
          (BibliotekaKlasa.EpH_DGV_GroupedRowsItemList)null, headerRow, headerRowHeaderHeight, new object[0], ",", ",", false, true, false, false);

            // Handlers of this event may change the args, so everything below reads from
            // oEventStartArgs rather than from DGV or the local values passed in.
            OnEpH_StartExport(new object(), oEventStartArgs);

            var xlsDocument = new C1XLBook();
            // Excel2007 mode makes the book an .xlsx-style workbook, which matches the single
            // ".xlsx" filter offered when saving.
            xlsDocument.CompatibilityMode = CompatibilityMode.Excel2007;
            // Removes the default sheet so that the sheet added below is Sheets[0], which the
            // print settings later rely on.
            xlsDocument.Sheets.Clear();

            // Style objects used below, such as ST_REGULAR_N and ST_CHECK_MARK, come from
            // EpH_StylesUNI after this call, so it must run before any cell is styled.
            EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(xlsDocument);

            // With no grid nothing is exported, ret stays false and only the stop event is raised.
            if (oEventStartArgs.EpH_DGV != null)
            {
              var listOfDgvColumns = oEventStartArgs.EpH_COLUMNS_DATA.EpH_DeepClone();
              var fileName = "";
              var currRow = 0;
              var currCol = 0;
              // Both counters are 0, so the header goes in sheet row 0 and hdrCellRow, the running
              // data row, starts at 1.
              var headerCellRow = currRow + currCol;
              var firstCellRow = headerCellRow + headerRow;
              var hdrCellRow = headerCellRow + headerRow;
              var CellRow = 0;
              var CellColumn = 0;
              var firstDataRow = hdrCellRow;

              try
              {
                // Both names are cleaned before use; a failure here is ignored and the names are
                // used as they were.
                oEventStartArgs.EpH_SHEET_NAME = EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(oEventStartArgs.EpH_SHEET_NAME, "_");
                oEventStartArgs.EpH_FILE_NAME = EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(oEventStartArgs.EpH_FILE_NAME, "_");
              }
              catch { }

              var sheetName = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(oEventStartArgs.EpH_SHEET_NAME) ? "Izvestaj" : oEventStartArgs.EpH_SHEET_NAME;
              fileName = oEventStartArgs.EpH_FILE_NAME;

              // Long sheet names are cut to their first 30 characters; a blank name falls back to
              // "Izvestaj" just above.
              if (sheetName.Length > 30)
              {
                sheetName = sheetName.Substring(0, 30);
              }
              XLSheet xlsWorkbookSheet = xlsDocument.Sheets.Add(sheetName);
              xlsWorkbookSheet.DefaultColumnWidth = 2000;

              {
                #region  Zaglavlje (headers)
                // Columns are only built from the grid when the event handlers supplied none.
                // Otherwise the supplied list is used as is, and no header comments are added.
                if (listOfDgvColumns.Count == 0)
                {
                  if (oEventStartArgs.EpH_DGV != null)
                  {
                    // inicijalizacija kolona 
                    foreach (DataGridViewColumn dataGridViewColumn in oEventStartArgs.EpH_DGV.Columns)
                    {
                      // Hidden columns are left out here and hidden cells are skipped in the data
                      // loop, so column positions in the list and on the sheet line up with
                      // visible grid columns only.
                      if (dataGridViewColumn.Visible == false)
                        continue;
                      listOfDgvColumns.Add(new BibliotekaKlasa.EpH_DGV_Columns_Data(dataGridViewColumn));
                      if (dataGridViewColumn.HeaderCell is BibliotekaKlasa.IEpDGV_ColumnHeaderCell)
                      {
                        // The header cell's EpKomentarKolone text, when present, becomes an Excel
                        // comment on the header cell of that column.
                        CellComment1 = ((BibliotekaKlasa.IEpDGV_ColumnHeaderCell)dataGridViewColumn.HeaderCell).EpKomentarKolone;
                        if (!CellComment1.EpH_IsNullOrWhiteSpace())
                        {
                          // The comment box height grows with the number of text lines. For
                          // example, a two-line comment gives nol = 3 and a height of 3 * 220 +
                          // 320 = 980.
                          var nol = (CellComment1.Split(new string[] { "\r\n", "\r", "\n" },
                       StringSplitOptions.None).Count()) + 1;
                          // CellRow is used here as the visible-column counter, so the comment
                          // goes to row 0 and the column of this header; it is reset to 0 before
                          // the data loop.
                          xlsWorkbookSheet.Comments.Add(headerCellRow, CellRow, dataGridViewColumn.HeaderText, CellComment1, true);
                          xlsWorkbookSheet.Comments[xlsWorkbookSheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(xlsWorkbookSheet.Comments[xlsWorkbookSheet.Comments.Count - 1].TextBox.Rectangle.X,
                            xlsWorkbookSheet.Comments[xlsWorkbookSheet.Comments.Count - 1].TextBox.Rectangle.Y, 5000, (nol * 220) + 320);
                        }
                      }
                      

                      CellRow++;
                    }
                  }
                }

                #endregion
              }
              #region Data
              object oVal = null;
              object oDGVLast = null;
              bool formatLine = false;
              CellRow = 0;
              int groupingFontcolor = 0;
              bool grpRow = false;

              // Outline summary rows are placed above their detail rows and summary columns to the
              // right.
              xlsWorkbookSheet.OutlinesBelow = false;
              xlsWorkbookSheet.OutlinesRight = true;

              var maxColumnIndex = listOfDgvColumns.Count - 1;
              int dgvrealrowcnt = 0;
              // Each grid row becomes one sheet row at hdrCellRow; CellColumn restarts at 0 for
              // every row.
              foreach (DataGridViewRow dataGridViewRow in oEventStartArgs.EpH_DGV.Rows)
              {
                // SKIP GROUPING LITLE TOTALS
                if (oEventStartArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                {
                  // When a grouping list and grouping column are given, the value in that column
                  // marks group total rows. Any row whose value converts to a non-zero integer is
                  // left out of the export, so only rows whose value is 0 are written.
                  if (!oEventStartArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME.EpH_IsNullOrWhiteSpace())
                  {
                    groupingFontcolor = AspExt.AspToInt32(dataGridViewRow.Cells[oEventStartArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue);
                    if (groupingFontcolor != 0)
                    {
                      continue;
                    }
                  }
                }

                foreach (DataGridViewCell eachCell in dataGridViewRow.Cells)
                {
                  try
                  {
                    // A hidden cell neither writes nor advances CellColumn, which keeps the data
                    // aligned with the header columns.
                    if (eachCell.Visible == false)
                    {
                      continue;
                    }
                    // Default value is the cell's formatted text. The branches below replace it
                    // with a typed value or a marker when the column's Tag or value type is
                    // recognised. A Tag of any other type keeps this text and sets no style.
                    oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.ToString();
                    #region EpDataTypes pregled
                    if (eachCell.OwningColumn.DefaultCellStyle.Tag != null)
                    {
                      if (eachCell.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                      {
                        switch ((EpDataTypes)eachCell.OwningColumn.DefaultCellStyle.Tag)
                        {
                          case EpDataTypes._BOOL_YESNO:
                            oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue;
                            xlsWorkbookSheet[hdrCellRow, CellColumn].Style = groupingFontcolor == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                            break;
                          case EpDataTypes._DATE:
                            oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue;
                            xlsWorkbookSheet[hdrCellRow, CellColumn].Style = groupingFontcolor == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                            break;
                          case EpDataTypes._DATETIME:
                            oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue;
                            xlsWorkbookSheet[hdrCellRow, CellColumn].Style = groupingFontcolor == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATETIME;
                            break;
                          case EpDataTypes._TIME:
                            oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue;
                            // Time values keep their text but are right-aligned. A clone of the
                            // shared center style is changed, so the shared style itself stays
                            // untouched.
                            var stStRegTxCen = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                            stStRegTxCen.AlignHorz = XLAlignHorzEnum.Right;
                            var stStBTxCen = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                            stStBTxCen.AlignHorz = XLAlignHorzEnum.Right;
                            xlsWorkbookSheet[hdrCellRow, CellColumn].Style = groupingFontcolor == 0 ? stStRegTxCen : stStBTxCen;
                            break;
                          case EpDataTypes._NUMERIC:
                            // Numeric columns are written as decimals using the grid column's own
                            // Format string on a clone of the decimal style.
                            oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToDecimal();
                            var StRegDec = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                            StRegDec.Format = eachCell.OwningColumn.DefaultCellStyle.Format;
                            var stStBoldDec = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();
                            stStBoldDec.Format = eachCell.OwningColumn.DefaultCellStyle.Format;
                            xlsWorkbookSheet[hdrCellRow, CellColumn].Style = groupingFontcolor == 0 ? StRegDec : stStBoldDec;
                            break;
                        }
                      }

                      else if (eachCell.OwningColumn.DefaultCellStyle.Tag is List<Color> && eachCell.ValueType == typeof(bool))
                      {
                        var cellVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToBoolean();
                        var oColorList = eachCell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                        // A boolean cell picks its color from the Tag list: index 1 when true,
                        // index 0 when false, so the list needs at least two entries.
                        var cColor = oColorList[(cellVal ? 1 : 0)];
                        oVal = cellVal ? BULLET_MARK : "";
                        xlsWorkbookSheet[hdrCellRow, CellColumn].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                        var xlsSt1 = xlsWorkbookSheet[hdrCellRow, CellColumn].Style.Clone();
                        // The check-mark style is cloned and made one point larger and bold, then
                        // colored, so each such cell carries its own style.
                        xlsSt1.Font = new Font(xlsSt1.Font.FontFamily, xlsSt1.Font.Size + 1, FontStyle.Bold);
                        xlsSt1.ForeColor = cColor;
                        xlsWorkbookSheet[hdrCellRow, CellColumn].Style = xlsSt1;
                      }

                      else if (eachCell.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                      {
                        var cellVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToInt32();
                        var oColorList = eachCell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                        // The integer value is used directly as the index into the color list. For
                        // example, a value of 2 takes the third color and writes the bullet, while
                        // 0 takes the first color and writes an empty cell.
                        var cColor = oColorList[cellVal];
                        oVal = (cellVal > 0) ? BULLET_MARK : "";
                        xlsWorkbookSheet[hdrCellRow, CellColumn].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                        var xlsSt1 = xlsWorkbookSheet[hdrCellRow, CellColumn].Style.Clone();
                        xlsSt1.Font = new Font(xlsSt1.Font.FontFamily, xlsSt1.Font.Size + 1, FontStyle.Bold);
                        xlsSt1.ForeColor = cColor;
                        xlsWorkbookSheet[hdrCellRow, CellColumn].Style = xlsSt1;
                      }

                      else if (eachCell.OwningColumn.DefaultCellStyle.Tag is EpH_ColorItemList)
                      {
                        var cellVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToInt32();
                        var oColorList = eachCell.OwningColumn.DefaultCellStyle.Tag as EpH_ColorItemList;
                        // The color item is looked up by the cell's integer value, and its color
                        // tints the bullet.
                        var oColorItem = oColorList.EpH_GetItem(cellVal);
                        oVal = (cellVal > 0) ? BULLET_MARK : "";
                        xlsWorkbookSheet[hdrCellRow, CellColumn].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                        var xlsSt1 = xlsWorkbookSheet[hdrCellRow, CellColumn].Style.Clone();
                        xlsSt1.Font = new Font(xlsSt1.Font.FontFamily, xlsSt1.Font.Size + 1, FontStyle.Bold);
                        xlsSt1.ForeColor = oColorItem.ItemColor;
                        xlsWorkbookSheet[hdrCellRow, CellColumn].Style = xlsSt1;

                        // When the item asks for it, the item's color text is attached as an Excel
                        // comment on the data cell, titled with the column's alternate header
                        // text. The box is sized by the same line-count formula as header
                        // comments.
                        if (oColorItem.ItemColorTextAsToolTip)
                        {
                          string header1 = "";
                          if (eachCell.OwningColumn.HeaderCell is BibliotekaKlasa.IEpDGV_ColumnHeaderCell)
                          {
                            header1 = ((BibliotekaKlasa.IEpDGV_ColumnHeaderCell)eachCell.OwningColumn.HeaderCell).EpAlternateHeaderText;
                          }
                          var comment1 = oColorItem.ItemColorText.ToString();
                          if (!comment1.EpH_IsNullOrWhiteSpace())
                          {
                            var nol = (comment1.Split(new string[] { "\r\n", "\r", "\n" },
                         StringSplitOptions.None).Count()) + 1;
                            xlsWorkbookSheet.Comments.Add(hdrCellRow, CellColumn, header1, comment1, true);
                            xlsWorkbookSheet.Comments[xlsWorkbookSheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(xlsWorkbookSheet.Comments[xlsWorkbookSheet.Comments.Count - 1].TextBox.Rectangle.X,
                              xlsWorkbookSheet.Comments[xlsWorkbookSheet.Comments.Count - 1].TextBox.Rectangle.Y, 5000, (nol * 220) + 320);
                          }
                        }
                      }
                      else if (eachCell.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                      {
                        switch ((EpH_ExportToAnyTagState)eachCell.OwningColumn.DefaultCellStyle.Tag)
                        {
                          case EpH_ExportToAnyTagState.Decimal3:
                            oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToDecimal();

                            try
                            {
                              // For text-formatted cells, a blank text gives an empty cell instead
                              // of the 0 that the conversion above would produce.
                              if (eachCell.FormattedValueType == typeof(string))
                              {
                                if (dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                {
                                  oVal = "";
                                }
                                else
                                {
                                  oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                }
                              }
                            }
                            catch
                            {

                            }

                            xlsWorkbookSheet[hdrCellRow, CellColumn].Style = groupingFontcolor == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                            var stReqN1 = xlsWorkbookSheet[hdrCellRow, CellColumn].Style.Clone();
                            // The grid column's Format string is copied onto a clone of the number
                            // style, so Excel shows the value the same way the grid does.
                            stReqN1.Format = eachCell.OwningColumn.DefaultCellStyle.Format;
                            xlsWorkbookSheet[hdrCellRow, CellColumn].Style = stReqN1;
                            break;
                          case EpH_ExportToAnyTagState.Int32:
                            oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToInt32();
                            try
                            {
                              if (eachCell.FormattedValueType == typeof(string))
                              {
                                if (dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                {
                                  oVal = "";
                                }
                                else
                                {
                                  oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                }
                              }
                            }
                            catch
                            {

                            }
                            xlsWorkbookSheet[hdrCellRow, CellColumn].Style = groupingFontcolor == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                            var xlgSt1 = xlsWorkbookSheet[hdrCellRow, CellColumn].Style.Clone();
                            xlgSt1.Format = eachCell.OwningColumn.DefaultCellStyle.Format;
                            xlsWorkbookSheet[hdrCellRow, CellColumn].Style = xlgSt1;
                            break;
                          case EpH_ExportToAnyTagState.YesNo:
                            oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToInt32();

                            #region YesNo Format
                            try
                            {
                              if (eachCell.FormattedValueType == typeof(string))
                              {
                                var val = 0;
                                if (dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                {
                                  oVal = "";
                                }
                                else
                                {
                                  // Non-blank values are read as integers: 0 is replaced by
                                  // caption "350" and 1 by caption "139". Any other integer stays
                                  // as the number itself.
                                  val = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                  if (val == 0)
                                  {
                                    oVal = BazneFunkcije.bfMojCaption("350");
                                  }
                                  else if (val == 1)
                                  {
                                    oVal = BazneFunkcije.bfMojCaption("139");
                                  }
                                }
                              }
                            }
                            catch
                            {

                            }
                            #endregion

                            xlsWorkbookSheet[hdrCellRow, CellColumn].Style = groupingFontcolor == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                            var xlsSt = xlsWorkbookSheet[hdrCellRow, CellColumn].Style.Clone();
                            xlsSt.Format = eachCell.OwningColumn.DefaultCellStyle.Format;
                            xlsWorkbookSheet[hdrCellRow, CellColumn].Style = xlsSt;
                            break;
                        }
                      }

                    }
                    else if (eachCell.ValueType == typeof(System.Int16))
                    {
                      oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToInt16();
                      xlsWorkbookSheet[hdrCellRow, CellColumn].Style = groupingFontcolor == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                    }
                    else if (eachCell.ValueType == typeof(System.Int32))
                    {
                      oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToInt32();
                      xlsWorkbookSheet[hdrCellRow, CellColumn].Style = groupingFontcolor == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                    }
                    else if (eachCell.ValueType == typeof(System.Int64))
                    {
                      oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToInt64();
                      xlsWorkbookSheet[hdrCellRow, CellColumn].Style = groupingFontcolor == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                    }
                    else if (eachCell.ValueType == typeof(System.DateTime))
                    {
                      // Dates before year 1900 are written as an empty cell; all others are
                      // written as dd.MM.yyyy text rather than as an Excel date value. For
                      // example, DateTime.MinValue has year 1 and exports as "".
                      var dattimeval = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToDateTime();
                      oVal = dattimeval.Date.Year < 1900 ? "" : dattimeval.Date.ToString("dd.MM.yyyy");
                      xlsWorkbookSheet[hdrCellRow, CellColumn].Style = groupingFontcolor == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                    }
                    else if (eachCell.ValueType == typeof(System.Decimal))
                    {
                      oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToDecimal();

                      try
                      {
                        if (eachCell.FormattedValueType == typeof(string))
                        {
                          if (dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                          {
                            oVal = "";
                          }
                          else
                          {
                            oVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToDecimal();
                          }
                        }
                      }
                      catch
                      {

                      }

                      xlsWorkbookSheet[hdrCellRow, CellColumn].Style = groupingFontcolor == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL;
                    }
                    else if (eachCell.ValueType == typeof(System.Boolean))
                    {
                      var cellVal = dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue.AspToBoolean();
                      // Boolean columns without a color Tag show CHECK_MARK for true and nothing
                      // for false.
                      oVal = cellVal.AspToBoolean() ? CHECK_MARK : "";
                      xlsWorkbookSheet[hdrCellRow, CellColumn].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                    }
                    else if (eachCell.ValueType == typeof(System.Drawing.Image))
                    {
                      Image dataImage = null;
                      oVal = "";
                      try
                      {
                        // The column width comes from listOfDgvColumns at the current visible
                        // position, so this relies on the list order matching the visible cell
                        // order.
                        var rimgd = listOfDgvColumns[CellColumn];
                        // When the cell has no image of its own, the image column's default Image
                        // is used instead.
                        var rimg = (dataGridViewRow.Cells[eachCell.OwningColumn.Name].FormattedValue as Image) ?? ((DataGridViewImageColumn)dataGridViewRow.Cells[eachCell.OwningColumn.Name].OwningColumn).Image;

                        // The column width is stored in twips and converted to pixels, so the
                        // image is resized to fit the column width and a 20-pixel height.
                        var headerWidth = C1XLBook.TwipsToPixels((double)rimgd.COLUMN_WIDTH);
                        var headerHeight = 20;

                        var headerImageWidth = 0;
                        var headerImageHeight = 0;
                        dataImage = BibliotekaKlasa.EpH_GraphicsUtil.EpH_LoadAndResizeImage(rimg, headerWidth, headerHeight, ref headerImageWidth, ref headerImageHeight);

                        // If loading or resizing fails, the cell is left empty instead of failing
                        // the export.
                        oVal = dataImage;
                      }
                      catch
                      {

                      }
                      xlsWorkbookSheet[hdrCellRow, CellColumn].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                    }
                    else
                    {
                      xlsWorkbookSheet[hdrCellRow, CellColumn].Style = groupingFontcolor == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_T;
                    }

                    #endregion

                    if (grpRow)
                    {
                      var xlsFont = xlsWorkbookSheet[hdrCellRow, CellColumn].Style.Clone();
                      xlsFont.Font = new Font(xlsFont.Font.FontFamily, xlsFont.Font.Size, FontStyle.Bold);
                      xlsFont.BackColor = groupingFontcolor == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP.BackColor;
                      xlsWorkbookSheet[hdrCellRow, CellColumn].Style = xlsFont;
                    }
                    // The value is written after the style so that each branch above can set the
                    // cell's style first.
                    xlsWorkbookSheet[hdrCellRow, CellColumn].Value = oVal;
                    CellColumn++;
                  }
                  catch (Exception ex)
                  {
                    // Any failure in a single cell shows the error and stops the whole export. The
                    // outer finally still raises the stop event, with failure.
                    Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                    return false;
                  }
                }

                hdrCellRow++;
                CellColumn = 0;
              }

              hdrCellRow++;
              CellColumn = 0;
              int urCellRow_Footer = hdrCellRow;
              int urLine_Footer = 0;
              CellColumn = 0;
              // With headerRow = 1 this loop sets only row 0, to 20 * 23 = 460 twips, which is 23
              // points.
              for (int lineCnt = headerCellRow; lineCnt <= headerCellRow + (headerRow - 1); lineCnt++)
              {
                xlsWorkbookSheet.Rows[lineCnt].Height = 20 * (headerRowHeaderHeight);
              }
              #endregion
              #region Header Fill
              XLCellRange xlCellRange = null;
              string headerValue = "";
              // Header texts are written after the data, one per column in list order, starting
              // again at column 0 of row 0.
              foreach (BibliotekaKlasa.EpH_DGV_Columns_Data csvColumn in listOfDgvColumns)
              {
                hdrCellRow = headerCellRow;
                // The alternate header text is used when present, otherwise the normal header
                // text.
                headerValue = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(csvColumn.COLUMN_ALTERNATE_HEADER_TEXT) ? csvColumn.COLUMN_HEADER_TEXT : csvColumn.COLUMN_ALTERNATE_HEADER_TEXT;
                var headerStyle = GetHeaderStyle(csvColumn.COLUMN_INDEX, xlsDocument);
                xlsWorkbookSheet[hdrCellRow, CellColumn].Style = headerStyle;
                xlsWorkbookSheet[hdrCellRow, CellColumn].Value = headerValue;
                // Each sheet column takes the width stored for it in the column data, which the
                // image branch also reads in twips.
                xlsWorkbookSheet.Columns[CellColumn].Width = csvColumn.COLUMN_WIDTH;
                CellColumn++;
              }
              #endregion
              // Sheets[0] is the only sheet, because the sheet collection was cleared before it
              // was added.
              var xlsPgSetting = xlsDocument.Sheets[0].PrintSettings;
              xlsPgSetting.BlackAndWhite = true;
              xlsPgSetting.Copies = 2;

              xlsPgSetting.MarginTop = 1d;
              xlsPgSetting.MarginBottom = 1d;
              xlsPgSetting.MarginLeft = 0d;
              xlsPgSetting.MarginRight = 0d;
              xlsPgSetting.Landscape = false;
              xlsPgSetting.CenterHorizontal = true;
              // With b95 true, only the .xlsx filter and extension are offered; the .xls branch
              // below does not run.
              bool b95 = true;

              var saveFile = new SaveFileDialog();

              try
              {
                saveFile.InitialDirectory = PUTANJA_ZA_EXPORT;
                // The suggested name is the export file name plus the current date and time.
                // Characters the helper treats as invalid in a path are replaced with "_".
                saveFile.FileName = oEventStartArgs.EpH_FILE_NAME + " - " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_");
                string ext = ".xlsx";
                if (!b95)
                {
                  saveFile.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                  ext = ".xls";
                }
                else
                {
                  saveFile.Filter = "Excel 2010|*.xlsx";
                }

                saveFile.FilterIndex = 1;
                // Three save modes: save through a dialog and do not open; save straight into
                // PUTANJA_ZA_EXPORT and open at once; or save through a dialog and then ask
                // whether to open.
                if (oEventStartArgs.EpH_BezOtvaranjaExportovanogDokumenta)
                {
                  if (saveFile.ShowDialog() == DialogResult.OK)
                  {
                    try
                    {
                      xlsDocument.Save(saveFile.FileName);
                      FilePath = saveFile.FileName;
                    }
                    catch (Exception ex)
                    {
                      // This particular storage error is shown as info message "6829" instead of
                      // the raw exception text; both paths end the export with false.
                      if (ex.Message == "Failed to create storage file.")
                      {
                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                        return false;
                      }
                      Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                      return false;
                    }
                  }
                }
                else
                {
                  if (oEventStartArgs.EpH_OpenExcelAutomatically)
                  {
                    try
                    {
                      // No dialog is shown in this mode: the file goes straight into
                      // PUTANJA_ZA_EXPORT, with ".xlsx" added to the suggested name.
                      saveFile.FileName = PUTANJA_ZA_EXPORT + "\\" + saveFile.FileName + ext;
                      xlsDocument.Save(saveFile.FileName);
                      FilePath = saveFile.FileName;
                      BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(@saveFile.FileName);
                    }
                    catch (Exception ex)
                    {
                      if (ex.Message == "Failed to create storage file.")
                      {
                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                        return false;
                      }
                      Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                      return false;
                    }
                  }
                  else
                  {
                    if (saveFile.ShowDialog() == DialogResult.OK)
                    {
                      try
                      {
                        xlsDocument.Save(saveFile.FileName);
                        FilePath = saveFile.FileName;
                      }
                      catch (Exception ex)
                      {
                        if (ex.Message == "Failed to create storage file.")
                        {
                          Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                          return false;
                        }
                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                        return false;
                      }
                      // After a successful save the user is asked whether to open the file.
                      // Answering no shows an info message instead.
                      if (Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915"))
                          == DialogResult.Yes)
                      {
                        BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(@saveFile.FileName);
                      }
                      else
                      {
                        EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"),
                                              BazneFunkcije.dajTextPoruke("4389"), true, messageBoxType: EpMessageBoxType.OK, icon: EpMessageBoxIcon.Info);
                      }
                    }
                  }
                }
              }
              finally
              {
                // Disposes the dialog on every path, including the early returns inside the save
                // attempts.
                if (saveFile != null)
                  ((IDisposable)saveFile).Dispose();
              }




              // Reached even when the save dialog was cancelled, so the result is true while
              // FilePath stays empty.
              ret = true;
            }
          }
        }
        catch (Exception ex)
        {
          Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
        }
        finally
        {
          // Raised whether the export succeeded, failed or threw. The first argument is true on
          // failure, and the second is the saved path, or empty if nothing was saved.
          OnEpH_StopExport(new object(), new BibliotekaKlasa.EpH_StopExportEventArgs(ret == false, FilePath));
        }

        return ret;
      }
      #endregion


    }

  }
}
