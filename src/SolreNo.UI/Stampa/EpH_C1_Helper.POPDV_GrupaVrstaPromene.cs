/*
 * Builds an Excel workbook from a data table that a start-export handler supplies, and lets the
 * user save it and open it. The method raises the start event with an empty argument object, then
 * reads the table, column list, grid, sheet name and header lines back from it. It lays out a
 * fixed block: company rows 0–2, title row 4, subtitle row 5, column captions row 7 and data from
 * row 8 down. The stop event is raised from the finally block, so it fires after every exit path,
 * including the early returns for a missing or empty table and any caught exception.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using BazneKlase;
using BazneKlase.EpUtil;
using BibliotekaKlasa;
using System.Diagnostics;
using Europos.Windows.Controls.HubieDialogs;
using C1.C1Excel;
using System.Linq;
using System.Drawing;

namespace SolreNo.UI.Stampa
{
    public static partial class EpH_C1_Helper
    {
        public static partial class EpH_ExportToExcel
        {
            /// <summary>
            /// Eksport POPDV obrasca po grupama
            /// </summary>
            public static bool EpH_POPDV_GrupaVrstaPromene()
            {
                // Stays false on every failure path; it becomes true only once the save dialog has
                // closed, whether or not the user chose a file.
                bool result = false;
                try
                {
                    // Every argument starts out null or empty, so whatever the method reads back
                    // from startExportArgs after the next call comes from the handlers of the
                    // start event.
                    EpH_C1_StartExportEventArgs startExportArgs = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<string>(), new List<EpH_ExcelColumnsData>(), null, null, null);
                    EpH_ExportToExcel.OnEpH_C1_StartExport(new object(), startExportArgs);
                    DataView dataView = null;
                    // A missing table and a table with no rows both get message 5719 and return
                    // false; the finally block still raises the stop event.
                    if (startExportArgs.DT == null)
                    {
                        PorukaDlg.PrikaziGresku(EpH_C1_Helper.GetTekstPoruke(5719));
                        return false;
                    }
                    else
                    {
                        if (!(startExportArgs.DT.Rows.Count > 0))
                        {
                            PorukaDlg.PrikaziGresku(EpH_C1_Helper.GetTekstPoruke(5719));
                            return false;
                        }
                        else
                        {
                            // Blue marks bold cells and the header colour is a lightened teal,
                            // made with ControlPaint.LightLight; the green styles below share the
                            // same number formats.
                            Color blueColor = System.Drawing.ColorTranslator.FromHtml("#C5EFF7");
                            Color greenColor = System.Drawing.ColorTranslator.FromHtml("#C8F7C5");
                            Color headerColor = System.Windows.Forms.ControlPaint.LightLight(System.Drawing.ColorTranslator.FromHtml("#4ECDC4"));
                            C1XLBook book = new C1XLBook();
                            book.Sheets.Clear();
                            book.CompatibilityMode = CompatibilityMode.OfficeXLSX;
                            // Each style is created against this book, so all of them must be
                            // built after the C1XLBook and before any cell is assigned.
                            XLStyle numberBoldStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00", blueColor);
                            XLStyle numberStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleNormal(book, "#,##0.00");
                            XLStyle numberGreenStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00", greenColor);
                            XLStyle textBoldStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book, "", blueColor);
                            XLStyle textStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleNormal(book, "");
                            XLStyle textGreenStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book, "", greenColor);
                            XLStyle integerBoldStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book, "#", blueColor);
                            XLStyle integerStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleNormal(book, "#");
                            XLStyle integerGreenStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book, "#", greenColor);
                            XLStyle headerStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleHeader(book, headerColor);
                            // Title, subtitle and company lines share the header style and differ
                            // only in font size: 12, 8 and 7.5 points.
                            XLStyle titleStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleHeader(book, 12f);
                            XLStyle subtitleStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleHeader(book, 8f);
                            XLStyle companyStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleHeader(book, 7.5f)
                            {
                                AlignHorz = XLAlignHorzEnum.Center
                            };
                            EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleTotal totalStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleTotal(book, headerColor);
                            EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleTotal totalIntegerStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleTotal(book, headerColor)
                            {
                                Format = "#",
                                AlignHorz = XLAlignHorzEnum.Right
                            };
                            EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleTotal totalNumberStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleTotal(book, headerColor)
                            {
                                Format = "#,##0.00",
                                AlignHorz = XLAlignHorzEnum.Right
                            };
                            XLStyle captionStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book, "", System.Drawing.Color.Empty)
                            {
                                AlignHorz = XLAlignHorzEnum.Center,
                                AlignVert = XLAlignVertEnum.Bottom,
                                BorderBottom = XLLineStyleEnum.Medium
                            };
                            XLStyle percentBoldStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00%", blueColor);
                            XLStyle percentStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleNormal(book, "#,##0.00%");
                            XLStyle percentGreenStyle = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00%", greenColor);
                            // The column list is deep-cloned, so adding columns from the grid
                            // below never changes the list held by startExportArgs.
                            List<EpH_C1_Helper.EpH_ExcelColumnsData> columns_DATA = BibliotekaKlasa.EpExtendedMethodes.EpH_DeepClone<List<EpH_C1_Helper.EpH_ExcelColumnsData>>(startExportArgs.COLUMNS_DATA);
                            string s = "";
                            // Row indexes are zero-based; the value is set again to 7 and raised
                            // to 8 further down, which puts the first data row just under caption
                            // row 7.
                            int _RIndex_ExportToExcel = 8;
                            int colIndex = 0;
                            bool showStaticItem = false;
                            // Columns are taken from the grid only when the handler supplied none
                            // and a grid is present; otherwise the supplied list is used as is.
                            if (columns_DATA.Count == 0)
                            {
                                if (startExportArgs.DGV != null)
                                {
                                    // First needs a column bound to Naziv_StaticnaStavka, compared
                                    // case-insensitively after trimming; without one it throws,
                                    // and the outer catch shows the message and returns false.
                                    showStaticItem = startExportArgs.DGV.Columns.OfType<DataGridViewColumn>().Where<DataGridViewColumn>(p => p.DataPropertyName.ToLower().Trim().Equals("Naziv_StaticnaStavka".ToLower().Trim())).First<DataGridViewColumn>().Visible;
                                    foreach (DataGridViewColumn gridColumn in startExportArgs.DGV.Columns)
                                    {
                                        // The same helper filters as in the data loop: foreign-key
                                        // columns, then Pk_Id, then Id are passed over, so only
                                        // the remaining columns get a caption entry.
                                        if (!EpH_C1_Helper.IsContaining(gridColumn, "_fk") && !EpH_C1_Helper.IsContaining(gridColumn, "fk_"))
                                        {
                                            if (EpH_C1_Helper.IsContinue(gridColumn, "Pk_Id"))
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                if (EpH_C1_Helper.IsContinue(gridColumn, "Id"))
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    // Each entry keeps the grid header text, a width
                                                    // looked up by the bound property name, no column
                                                    // group and the grid column index, which later
                                                    // selects the header style.
                                                    columns_DATA.Add(new EpH_C1_Helper.EpH_ExcelColumnsData(gridColumn.HeaderText.ToString(), EpH_C1_Helper.GetColumnWidth(gridColumn.DataPropertyName), (EpH_C1_Helper.EpH_GrupaKolona)null, gridColumn.Index));
                                                    colIndex++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // s keeps the full name for the title in row 4, while the sheet and
                            // the suggested file name use the shortened one.
                            string sheetName = startExportArgs.SHEET_NAME;
                            s = sheetName;
                            // Excel limits sheet names to 31 characters; a 45-character name is
                            // cut to its first 30 here.
                            if (sheetName.Length > 30)
                            {
                                sheetName = sheetName.Substring(0, 30);
                            }
                            XLSheet sheet = book.Sheets.Add(sheetName);
                            sheet.DefaultColumnWidth = 2000;
                            _RIndex_ExportToExcel = 7;
                            colIndex = 0;
                            _RIndex_ExportToExcel++;
                            // Outline summary rows go above their detail rows and summary columns
                            // to the right.
                            sheet.OutlinesBelow = false;
                            sheet.OutlinesRight = true;
                            object putTo = null;
                            // A level of 0 picks the plain style of each pair and any other value
                            // the blue bold variant; this loop never changes it.
                            int rowLevel = 0;
                            dataView = startExportArgs.DT.DefaultView;
                            // Rows are read through DefaultView, so any sort or filter already set
                            // on that view decides which rows are written and in what order.
                            foreach (DataRowView dataRowView in dataView)
                            {
                                // colIndex grows only for columns that are written, so skipped
                                // columns leave no gaps and the remaining cells are packed from
                                // column 0.
                                foreach (DataColumn dataColumn in dataView.Table.Columns)
                                {
                                    try
                                    {
                                        if (EpH_C1_Helper.IsContaining(dataColumn, "_fk") || EpH_C1_Helper.IsContaining(dataColumn, "fk_"))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            // Here Id is checked before Pk_Id, the reverse of the
                                            // caption loop; both are skipped either way.
                                            if (EpH_C1_Helper.IsContinue(dataColumn, "Id"))
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                if (EpH_C1_Helper.IsContinue(dataColumn, "Pk_Id"))
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    // The string form is the fallback value for any type
                                                    // not matched below, and it is written with the text
                                                    // style.
                                                    putTo = dataRowView[dataColumn.ColumnName].ToString();
                                                    // Short, int and long cells are converted by the
                                                    // matching AspTo helper and get the "#" integer
                                                    // format.
                                                    if (dataColumn.DataType == typeof(short))
                                                    {
                                                        putTo = BibliotekaKlasa.AspExt.AspToInt16(dataRowView[dataColumn.ColumnName]);
                                                        sheet[_RIndex_ExportToExcel, colIndex].Style = ((rowLevel == 0) ? integerStyle : integerBoldStyle);
                                                    }
                                                    else
                                                    {
                                                        if (dataColumn.DataType == typeof(int))
                                                        {
                                                            putTo = BibliotekaKlasa.AspExt.AspToInt32(dataRowView[dataColumn.ColumnName]);
                                                            sheet[_RIndex_ExportToExcel, colIndex].Style = ((rowLevel == 0) ? integerStyle : integerBoldStyle);
                                                        }
                                                        else
                                                        {
                                                            if (dataColumn.DataType == typeof(long))
                                                            {
                                                                putTo = BibliotekaKlasa.AspExt.AspToInt64(dataRowView[dataColumn.ColumnName]);
                                                                sheet[_RIndex_ExportToExcel, colIndex].Style = ((rowLevel == 0) ? integerStyle : integerBoldStyle);
                                                            }
                                                            else
                                                            {
                                                                if (dataColumn.DataType == typeof(DateTime))
                                                                {
                                                                    DateTime dateTime = BibliotekaKlasa.AspExt.AspToDateTime(dataRowView[dataColumn.ColumnName]);
                                                                    // Dates before 1900 become an empty cell, so a
                                                                    // default DateTime.MinValue (year 1) shows blank;
                                                                    // other dates are written as dd.MM.yyyy text, not as
                                                                    // Excel dates.
                                                                    putTo = ((dateTime.Date.Year < 1900) ? "" : dateTime.Date.ToString("dd.MM.yyyy"));
                                                                    sheet[_RIndex_ExportToExcel, colIndex].Style = ((rowLevel == 0) ? textStyle : textBoldStyle);
                                                                }
                                                                else
                                                                {
                                                                    if (dataColumn.DataType == typeof(decimal))
                                                                    {
                                                                        putTo = BibliotekaKlasa.AspExt.AspToDecimal(dataRowView[dataColumn.ColumnName]);
                                                                        // A decimal column whose name contains "_1" is shown
                                                                        // as a percentage: a stored 0.25 appears as 25.00%.
                                                                        // The test is a plain substring match, so a name
                                                                        // with "_10" or "_12" matches too.
                                                                        if (dataColumn.ColumnName.ToLower().Contains("_1".ToLower()))
                                                                        {
                                                                            sheet[_RIndex_ExportToExcel, colIndex].Style = ((rowLevel == 0) ? percentStyle : percentBoldStyle);
                                                                        }
                                                                        else
                                                                        {
                                                                            sheet[_RIndex_ExportToExcel, colIndex].Style = ((rowLevel == 0) ? numberStyle : numberBoldStyle);
                                                                        }
                                                                    }
                                                                    else sheet[_RIndex_ExportToExcel, colIndex].Style = ((rowLevel == 0) ? textStyle : textBoldStyle);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // The style is assigned before the value, and both
                                                    // go to the same cell at the current row and packed
                                                    // column.
                                                    sheet[_RIndex_ExportToExcel, colIndex].Value = putTo;
                                                    colIndex++;
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure on any cell shows its message and stops the
                                        // whole export; rows already written are not saved, and
                                        // the finally block still raises the stop event.
                                        PorukaDlg.PrikaziGresku(ex.Message);
                                        return false;
                                    }
                                }
                                // Moves to the next sheet row and restarts at column 0 for the
                                // next data row.
                                _RIndex_ExportToExcel++;
                                colIndex = 0;
                            }
                            _RIndex_ExportToExcel++;
                            colIndex = 0;
                            // Rows 0–6 are each merged across as many columns as there are caption
                            // entries, so the company lines and the title are centred over the
                            // table.
                            for (int i = 0; i < 7; i++)
                            {
                                sheet.MergedCells.Add(new XLCellRange(i, i, 0, columns_DATA.Count - 1));
                            }
                            // Company name, address and place come from the active company
                            // settings and fill rows 0–2; row 3 stays empty as a spacer.
                            sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                            sheet[0, 0].Style = companyStyle;
                            sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                            sheet[1, 0].Style = companyStyle;
                            sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                            sheet[2, 0].Style = companyStyle;
                            // The title uses the full, untrimmed sheet name with its first letter
                            // in upper case.
                            sheet[4, 0].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter(s);
                            sheet[4, 0].Style = titleStyle;
                            // The first header line from the handler becomes the subtitle; an
                            // empty list throws here and is reported by the outer catch.
                            sheet[5, 0].Value = startExportArgs.REDOVI_ZAGLAVLJA[0];
                            sheet[5, 0].Style = subtitleStyle;
                            colIndex = 0;
                            // The caption row is made taller than the default so that longer
                            // header texts have room.
                            sheet.Rows[7].Height = 440;
                            foreach (EpH_C1_Helper.EpH_ExcelColumnsData columnData in columns_DATA)
                            {
                                // The header style is chosen by the stored column index, not by
                                // the position on the sheet, while the caption itself goes to the
                                // next packed column.
                                XLStyle styleHeader = EpH_C1_Helper.GetHeaderStyle(columnData.ColumnIndex, book);
                                sheet[7, colIndex].Value = columnData.ColumnHeader;
                                sheet[7, colIndex].Style = styleHeader;
                                colIndex++;
                            }
                            // Printing is set to black and white, two copies, portrait, centred
                            // horizontally, with 1.0 top and bottom margins and none at the sides.
                            XLPrintSettings printSettings = sheet.PrintSettings;
                            printSettings.BlackAndWhite = true;
                            printSettings.Copies = 2;
                            printSettings.MarginTop = 1.0;
                            printSettings.MarginBottom = 1.0;
                            printSettings.MarginLeft = 0.0;
                            printSettings.MarginRight = 0.0;
                            printSettings.Landscape = false;
                            printSettings.CenterHorizontal = true;
                            // With xlsxOnly true, only the .xlsx filter is offered; this matches
                            // the OfficeXLSX mode set on the book.
                            bool xlsxOnly = true;
                            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                            {
                                saveFileDialog.InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal);
                                // The suggested name is the shortened sheet name plus a timestamp;
                                // characters not allowed in file paths, such as the colons in
                                // HH:mm:ss, are replaced with underscores.
                                saveFileDialog.FileName = sheetName + " - " + BibliotekaKlasa.EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");
                                if (!xlsxOnly)
                                {
                                    saveFileDialog.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                                }
                                else
                                {
                                    saveFileDialog.Filter = "Excel 2010|*.xlsx";
                                }
                                // FilterIndex is one-based, so 1 selects the first entry of
                                // whichever filter string was set.
                                saveFileDialog.FilterIndex = 1;
                                // If the user cancels, nothing is written, yet the method still
                                // goes on to return true.
                                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                {
                                    try
                                    {
                                        book.Save(saveFileDialog.FileName);
                                    }
                                    catch (Exception ex2)
                                    {
                                        // This exact message text gets the friendlier info message
                                        // 6829; any other save error shows its own message. Both
                                        // return false.
                                        if (ex2.Message == "Failed to create storage file.")
                                        {
                                            PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                        }
                                        else
                                        {
                                            PorukaDlg.PrikaziGresku(ex2.Message);
                                        }
                                        return false;
                                    }
                                    // After a successful save, message 6915 asks whether to open
                                    // the file; Yes hands the path to the document opener.
                                    if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                    {
                                        BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveFileDialog.FileName);
                                    }
                                    else
                                    {
                                        // On No a message box with texts 4 and 4389 is shown; its
                                        // result is not read.
                                        EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.btnYesNo, EpMessageBoxIcon.Question);
                                    }
                                }
                            }
                            result = true;
                        }
                    }
                }
                catch (Exception ex2)
                {
                    // Any exception not caught inside, including those from the start handler, the
                    // column lookup or the header rows, is shown here and leaves the result false.
                    PorukaDlg.PrikaziGresku(ex2.Message);
                }
                finally
                {
                    // The stop event is raised here, after every success, failure and early
                    // return, so a listener always gets it after the start event.
                    EpH_ExportToExcel.OnEpH_C1_StopExport(new object(), new EpH_C1_Helper.EpH_C1_StopExportEventArgs());
                }
                return result;
            }
        }
    }
}
