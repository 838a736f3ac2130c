/*
 * Builds an Excel workbook with C1Excel from the visible cells of a grid, then lets the user save
 * it and optionally open it. The method first raises a start-export event whose handler fills the
 * event args with the table, grid, sheet name, header lines and column data. It then checks that
 * the table has rows and creates the cell styles. Grid rows are written from row 9 down, with each
 * cell's style chosen by its value type. Title rows 0–7 are merged and filled with company data
 * and header lines, and the column header row goes at row 8. A finally block raises the
 * stop-export event on every exit path, including the early returns.
 */
using System;
using System.Collections.Generic;
using BazneKlase;
using System.Windows.Forms;
using Europos.Windows.Controls.HubieDialogs;
using System.Data;
using C1.Win.C1Input;
using System.Drawing;
using BibliotekaKlasa;
using System.Diagnostics;
using C1.C1Excel;

namespace SolreNo.UI.Stampa {
  public static partial class EpH_C1_Helper {
    public static partial class EpH_ExportToExcel {

      /// <summary>
      /// Returns true once the workbook is built and the save dialog closes without an exception.
      /// Cancelling the dialog still reaches retVal = true, so false means missing data or a caught
      /// error.
      /// </summary>
      public static bool EpH_AnalitickiPrikazRezultataTargeta() {
        bool retVal = false;
        try {
          // Every field read later (DT, DGV, SHEET_NAME, COLUMNS_DATA, REDOVI_ZAGLAVLJA) comes
          // from what the start-export handler sets on this args instance. The constructor only
          // supplies nulls and empty lists.
          EpH_C1_StartExportEventArgs epH_ex_eventargs = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<string>(), new List<EpH_ExcelColumnsData>(), null, null, null);
          EpH_ExportToExcel.OnEpH_C1_StartExport(new object(), epH_ex_eventargs);
          DataView DV = null;
          // A null table or an empty table both show message 5719 and return false. Only DT's row
          // count is checked here, although the cells written below come from the grid.
          if (epH_ex_eventargs.DT == null) {
            PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
            return false;
          }
          if (!(epH_ex_eventargs.DT.Rows.Count > 0)) {
            PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
            return false;
          }
          Color ClrEven = ColorTranslator.FromHtml("#C5EFF7");
          Color ClrEvenF = Color.Black;
          Color ClrEvenTotal = ColorTranslator.FromHtml("#C8F7C5");
          Color ClrEvenTotalF = Color.Black;
          Color ClrTotal = ControlPaint.LightLight(ColorTranslator.FromHtml("#4ECDC4"));
          C1XLBook excelKomponenta = new C1XLBook();
          excelKomponenta.Sheets.Clear();
          // Most styles come in pairs, a normal one and a bold one tinted ClrEven or ClrEvenTotal.
          // The choice between them depends on irws further down.
          XLStyle xlStylEvenTotalSUMMONEY = new EpH_XLStyles.EpH_XLStyleBold(excelKomponenta, "#,##0.00", ClrEven);
          XLStyle xlStylNormSUMMONEY = new EpH_XLStyles.EpH_XLStyleNormal(excelKomponenta, "#,##0.00");
          XLStyle xlStylOddTotalSUMMONEY = new EpH_XLStyles.EpH_XLStyleBold(excelKomponenta, "#,##0.00", ClrEvenTotal);
          XLStyle xlStylEvenTotalV = new EpH_XLStyles.EpH_XLStyleBold(excelKomponenta, "", ClrEven);
          XLStyle xlStylEvenNormNormV = new EpH_XLStyles.EpH_XLStyleNormal(excelKomponenta, "");
          XLStyle xlStylOddTotalV = new EpH_XLStyles.EpH_XLStyleBold(excelKomponenta, "", ClrEvenTotal);
          XLStyle xlStylEvenTotalNUMBER = new EpH_XLStyles.EpH_XLStyleBold(excelKomponenta, "#", ClrEven);
          XLStyle xlStylNormNUMBER = new EpH_XLStyles.EpH_XLStyleNormal(excelKomponenta, "#");
          XLStyle xlStylOddTotalNUMBER = new EpH_XLStyles.EpH_XLStyleBold(excelKomponenta, "#", ClrEvenTotal);
          XLStyle xlStylHEAD = new EpH_XLStyles.EpH_XLStyleHeader(excelKomponenta, ClrTotal);
          XLStyle xlStylNAZIVPREDUZECA = new EpH_XLStyles.EpH_XLStyleHeader(excelKomponenta, 12f);
          XLStyle xlStylADRESAPREDUZECA = new EpH_XLStyles.EpH_XLStyleHeader(excelKomponenta, 8f);
          XLStyle xlStylHL = new EpH_XLStyles.EpH_XLStyleHeader(excelKomponenta, 7.5f);
          xlStylHL.AlignHorz = XLAlignHorzEnum.Left;
          XLStyle xlStylTOTAL = new EpH_XLStyles.EpH_XLStyleTotal(excelKomponenta, ClrTotal);
          XLStyle xlStylTOTALV = new EpH_XLStyles.EpH_XLStyleTotal(excelKomponenta, ClrTotal);
          xlStylTOTALV.Format = "#";
          xlStylTOTALV.AlignHorz = XLAlignHorzEnum.Right;
          XLStyle xlStylTOTALSUMMONEY = new EpH_XLStyles.EpH_XLStyleTotal(excelKomponenta, ClrTotal);
          xlStylTOTALSUMMONEY.Format = "#,##0.00";
          xlStylTOTALSUMMONEY.AlignHorz = XLAlignHorzEnum.Right;
          XLStyle xlStylAnlitickiPrikazHead = new EpH_XLStyles.EpH_XLStyleBold(excelKomponenta, "", Color.Empty);
          xlStylAnlitickiPrikazHead.AlignHorz = XLAlignHorzEnum.Left;
          xlStylAnlitickiPrikazHead.AlignVert = XLAlignVertEnum.Top;
          xlStylAnlitickiPrikazHead.BorderBottom = XLLineStyleEnum.Double;
          XLStyle xlStylEvenTotalSUMMONEYPercentage = new EpH_XLStyles.EpH_XLStyleBold(excelKomponenta, "#,##0.00%", ClrEven);
          XLStyle xlStylEvenNormNormSUMMONEYPercentage = new EpH_XLStyles.EpH_XLStyleNormal(excelKomponenta, "#,##0.00%");
          XLStyle xlStylEvenTotalSUMMONEYPercentage2 = new EpH_XLStyles.EpH_XLStyleBold(excelKomponenta, "#,##0.00%", ClrEvenTotal);
          XLStyle xlStylEvenTotalVCheck = new EpH_XLStyles.EpH_XLStyleNormal(excelKomponenta, "");
          xlStylEvenTotalVCheck.AlignHorz = XLAlignHorzEnum.Center;
          XLStyle xlStylOddTotalVCheck = new EpH_XLStyles.EpH_XLStyleBold(excelKomponenta, "", ClrEvenTotal);
          XLStyle xlStylEvenTotalV2 = new EpH_XLStyles.EpH_XLStyleBold(excelKomponenta, "", ClrEven);
          xlStylEvenTotalV2.AlignHorz = XLAlignHorzEnum.Center;
          XLStyle xlStylEvenNormNormV2 = new EpH_XLStyles.EpH_XLStyleNormal(excelKomponenta, "");
          xlStylEvenNormNormV2.AlignHorz = XLAlignHorzEnum.Center;
          XLStyle xlStylOddTotalV2 = new EpH_XLStyles.EpH_XLStyleBold(excelKomponenta, "", ClrEvenTotal);
          xlStylOddTotalV2.AlignHorz = XLAlignHorzEnum.Center;
          // The column list is deep-cloned, so columns added from the grid below go into a copy
          // and not into the list held by the event args.
          List<EpH_ExcelColumnsData> EpH_columnsData = BibliotekaKlasa.EpExtendedMethodes.EpH_DeepClone<List<EpH_ExcelColumnsData>>(epH_ex_eventargs.COLUMNS_DATA);
          string sheetName = "";
          int iRow = 7;
          int iCol = 0;
          int iColCount = 2;
          string TMPSheetName = epH_ex_eventargs.SHEET_NAME;
          sheetName = TMPSheetName;
          // Sheet names are cut to 30 characters. For example, a 35-character name keeps its first
          // 30 for the sheet tab and the file name, while sheetName keeps the full text for title
          // row 4.
          if (TMPSheetName.Length > 30) {
            TMPSheetName = TMPSheetName.Substring(0, 30);
          }
          XLSheet sheet = excelKomponenta.Sheets.Add(TMPSheetName);
          sheet.DefaultColumnWidth = 2000;
          string TMPColumnHeader = "";
          int TMPColumnWidth = 1400;
          // When no column data was supplied, one entry is made per visible grid column. Width is
          // the pixel width times 15, so 100 px gives 1500. ColumnIndex is a running count, so
          // hidden columns leave no gaps.
          if (EpH_columnsData.Count == 0) {
            if (epH_ex_eventargs.DGV != null) {
              foreach (DataGridViewColumn DGVCol in epH_ex_eventargs.DGV.Columns) {
                if (!DGVCol.Visible) {
                  continue;
                }
                TMPColumnHeader = DGVCol.HeaderText;
                TMPColumnWidth = DGVCol.Width * 15;
                EpH_columnsData.Add(new EpH_ExcelColumnsData(DGVCol.HeaderText.ToString(), TMPColumnWidth, null, iCol));
                iCol++;
              }
            }
          }
          // Data starts at row 9 because rows 0–7 hold the merged title block and row 8 holds the
          // column headers.
          iRow = 8;
          iCol = 0;
          iRow++;
          int iDataRow = iRow;
          sheet.OutlinesBelow = false;
          sheet.OutlinesRight = true;
          object obj = null;
          bool parn = false;
          // irws is never changed in this method, so every ternary on it picks its first, normal
          // style.
          int irws = 0;
          DV = epH_ex_eventargs.DT.DefaultView;
          // If no grid was set on the args, this loop throws and the outer catch shows the message
          // and returns false.
          foreach (DataGridViewRow DGVRow in epH_ex_eventargs.DGV.Rows) {
            try {
              foreach (DataGridViewCell DGVCell in DGVRow.Cells) {
                // Hidden cells are skipped and iCol only advances for visible ones. This keeps
                // data columns aligned with the header row, which is also built from visible
                // columns.
                if (!DGVCell.Visible) {
                  continue;
                }
                // The cell's formatted text is the default value. The type branches below replace
                // it so Excel gets a number or a reformatted date.
                obj = DGVRow.Cells[DGVCell.OwningColumn.Name].FormattedValue.ToString();
                // A column matched by IsContinue against "DaliPromet" is read as a boolean and
                // written as CHECK_MARK or an empty string, centred.
                if (EpH_C1_Helper.IsContinue(DGVCell.OwningColumn, "DaliPromet")) {
                  obj = obj.AspToBoolean() ? CHECK_MARK : "";
                  sheet[iRow, iCol].Style = xlStylEvenTotalVCheck;
                }
                else if (DGVCell.ValueType == typeof(System.Int16)) {
                  obj = DGVRow.Cells[DGVCell.OwningColumn.Name].FormattedValue.AspToInt16();
                  sheet[iRow, iCol].Style = (irws == 0) ? xlStylNormNUMBER : xlStylEvenTotalNUMBER;
                }
                else if (DGVCell.ValueType == typeof(System.Int32)) {
                  obj = DGVRow.Cells[DGVCell.OwningColumn.Name].FormattedValue.AspToInt32();
                  sheet[iRow, iCol].Style = (irws == 0) ? xlStylNormNUMBER : xlStylEvenTotalNUMBER;
                }
                else if (DGVCell.ValueType == typeof(System.Int64)) {
                  obj = DGVRow.Cells[DGVCell.OwningColumn.Name].FormattedValue.AspToInt64();
                  sheet[iRow, iCol].Style = (irws == 0) ? xlStylNormNUMBER : xlStylEvenTotalNUMBER;
                }
                else if (DGVCell.ValueType == typeof(System.DateTime)) {
                  // Dates with a year before 1900 become an empty string, and other dates become
                  // dd.MM.yyyy text. If the conversion throws, obj keeps the formatted text and
                  // the centred style is still applied.
                  try {
                    DateTime dat = Convert.ToDateTime(DGVRow.Cells[DGVCell.OwningColumn.Name].FormattedValue);
                    obj = dat.Date.Year < 1900 ? "" : dat.Date.ToString("dd.MM.yyyy");
                  } catch { }
                  sheet[iRow, iCol].Style = irws == 0 ? xlStylEvenNormNormV2 : xlStylEvenTotalV2;
                }
                else if (DGVCell.ValueType == typeof(System.Decimal)) {
                  // Decimals use the "#,##0.00" format, for example 1234.5 shows as 1,234.50.
                  obj = DGVRow.Cells[DGVCell.OwningColumn.Name].FormattedValue.AspToDecimal();
                  sheet[iRow, iCol].Style = (irws == 0) ? xlStylNormSUMMONEY : xlStylEvenTotalSUMMONEY;
                }
                else {
                  sheet[iRow, iCol].Style = (irws == 0) ? xlStylEvenNormNormV : xlStylEvenTotalV;
                }
                sheet[iRow, iCol].Value = obj;
                iCol++;
              }
            }
            catch (Exception ex) {
              // An error on any row stops the export without saving. The rows already written are
              // discarded, and the finally block still raises the stop event.
              PorukaDlg.PrikaziGresku(ex.Message);
              return false;
            }
            iRow++;
            iCol = 0;
          }
          iRow++;
          iCol = 0;
          int iDataRowTotals = iRow;
          int irg = 0;
          int irgCount = 7;
          // The loop runs with irg from 0 to 7 inclusive, so eight title rows are each merged
          // across columns 0 to EpH_columnsData.Count - 1.
          for (; (irg <= irgCount); irg++) {
            XLCellRange cRange = new XLCellRange(irg, irg, 0, EpH_columnsData.Count - 1);
            sheet.MergedCells.Add(cRange);
          }
          // Rows 0–2 hold the active company's name, address and place, row 3 stays empty, and row
          // 4 holds the untruncated sheet name.
          sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
          sheet[0, 0].Style = xlStylHL;
          sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
          sheet[1, 0].Style = xlStylHL;
          sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
          sheet[2, 0].Style = xlStylHL;
          sheet[4, 0].Value = sheetName.EpH_ToUpperFirstLetter();
          sheet[4, 0].Style = xlStylNAZIVPREDUZECA;
          // REDOVI_ZAGLAVLJA must hold at least three entries. Fewer makes the indexer throw into
          // the outer catch, which returns false.
          sheet[5, 0].Value = epH_ex_eventargs.REDOVI_ZAGLAVLJA[0].ToString();
          sheet[5, 0].Style = xlStylADRESAPREDUZECA;
          iCol = 0;
          sheet[6, 0].Value = epH_ex_eventargs.REDOVI_ZAGLAVLJA[1].ToString();
          sheet[6, 0].Style = xlStylHL;
          sheet[7, 0].Value = epH_ex_eventargs.REDOVI_ZAGLAVLJA[2].ToString();
          sheet[7, 0].Style = xlStylHL;
          // The header row is row 8. Headers are written left to right in list order, while the
          // width is set on each entry's ColumnIndex and the style comes from GetHeaderStyle for
          // that index.
          iRow = 7;
          iRow++;
          sheet.Rows[iRow].Height = 440;
          XLStyle xlStyle_;
          foreach (EpH_ExcelColumnsData epH_dgvc in EpH_columnsData) {
            xlStyle_ = GetHeaderStyle(epH_dgvc.ColumnIndex, excelKomponenta);
            sheet[iRow, iCol].Value = epH_dgvc.ColumnHeader;
            sheet[iRow, iCol].Style = xlStyle_;
            sheet.Columns[epH_dgvc.ColumnIndex].Width = epH_dgvc.ColumnWidth;
            iCol++;
          }
          // Print setup is black and white, two copies, portrait, centred horizontally, with top
          // and bottom margins of 1 and no side margins.
          XLPrintSettings ps = sheet.PrintSettings;
          ps.BlackAndWhite = true;
          ps.Copies = 2;
          ps.MarginTop = 1;
          ps.MarginBottom = 1;
          ps.MarginLeft = 0;
          ps.MarginRight = 0;
          ps.Landscape = false;
          ps.CenterHorizontal = true;
          // blnXLSX is set to true here, so only the xlsx filter is offered.
          bool blnXLSX = true;
          SaveFileDialog xlSfd = new SaveFileDialog();
          try {
            xlSfd.InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal);
            // The default file name is the truncated sheet name plus the current time. The time is
            // passed through EpH_RemoveInvalidFilePathCharacters with "_", since HH:mm:ss contains
            // colons.
            xlSfd.FileName = TMPSheetName + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");
            if (!blnXLSX) {
              xlSfd.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
            }
            else {
              xlSfd.Filter = "Excel 2010|*.xlsx";
            }
            xlSfd.FilterIndex = 1;
            if (xlSfd.ShowDialog() == DialogResult.OK) {
              try {
                excelKomponenta.Save(xlSfd.FileName);
              }
              catch (Exception ex) {
                // A save failure whose message matches this exact text shows info message 6829.
                // Any other failure shows its own message, and both cases return false.
                if (ex.Message == "Failed to create storage file.") {
                  PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                  return false;
                }
                PorukaDlg.PrikaziGresku(ex.Message);
                return false;
              }
              // After a successful save the user is asked (message 6915) whether to open the file.
              // On No, a further yes/no box is shown and its answer is not read.
              if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes) {
                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(xlSfd.FileName);
              }
              else {
                BazneKlase.EpUtil.EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, BazneKlase.EpUtil.EpMessageBoxType.YesNo, BazneKlase.EpUtil.EpMessageBoxIcon.Question);
              }
            }
          }
          finally {
            // The dialog is disposed here even when a failed save returns early.
            if (xlSfd != null)
              xlSfd.Dispose();
          }
          retVal = true;
        }
        catch (Exception ex) {
          PorukaDlg.PrikaziGresku(ex.Message);
        }
        finally {
          // The stop event is raised on success, on failure and on every early return inside the
          // outer try.
          EpH_ExportToExcel.OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
        }
        return retVal;
      }
    }

  }
}
