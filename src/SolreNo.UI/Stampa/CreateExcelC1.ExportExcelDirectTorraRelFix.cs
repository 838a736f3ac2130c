/*
 * Exports a collection of sheet descriptions into one C1 Excel workbook, saves it to disk and
 * opens the saved file. For each input sheet it sets print margins, which a before-export event
 * may change, and optionally writes a three-row header. It then writes each cell object's value at
 * its 1-based position, picks a style from the object's bold flag, background flag and type, and
 * gathers horizontal merge ranges. After the cells are written it applies the merges, sets the
 * rows that repeat on printed pages, sizes columns by measuring the formatted text, and gives
 * every column from odakle onward a fixed width. The file is saved as .xlsx, with .xls as the
 * fallback.
 */
using System;
using BazneKlase;
using System.Windows.Forms;
using C1.C1Excel;
using System.Diagnostics;
using BibliotekaKlasa.Kolekcije;
using Europos.Windows.Controls.HubieDialogs;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace SolreNo.UI.Stampa
{
    public partial class CreateExcelC1
    {
        #region old

        /// <summary>
        /// Writes every sheet in sheets into one workbook. columnWidths is read by column index as
        /// a minimum width in pixels, so it needs an entry for each column the sheet ends up with.
        /// isHeaderReport adds the three merged header rows. Columns at index odakle or above get a
        /// fixed width at the end. fileName is the stem of the saved file's name.
        /// </summary>
        public static void ExportExcelDirectTorraRelFix(ExcelSheetsCollection sheets, bool isHeaderReport, List<int> columnWidths, string fileName, int odakle)
        {
            // ci is used only when measuring column widths, to format numeric values with the
            // digits and separators of the active language.
            CultureInfo ci;
            try
            {
                ci = CultureInfo.GetCultureInfo(Europos.Init.AktivanJezik.Jezik.NazivKulture);
            }
            catch
            {
                // Fallback for when the active culture name can't be resolved, since
                // GetCultureInfo throws for an unknown or null name.
                ci = CultureInfo.GetCultureInfo("sr-Latn-CS");
            }
            int heightToRepeat = -1;
            // A new C1XLBook already holds one sheet, which is why the first pass can use
            // Sheets[0] before any sheet is added.
            C1XLBook book = new C1XLBook();

            // The styles below are created once per workbook and shared by the cells of all
            // sheets; all use Arial Narrow in black. The 12-point styles go to desniTextBold cells
            // and the 9-point ones to every other type. They differ only in weight, horizontal
            // alignment, number format, and whether they carry the fill color with thin borders on
            // all four sides.
            XLStyle _headerStyle = new XLStyle(book);
            _headerStyle.Font = new Font("Arial Narrow", 12, FontStyle.Bold);
            _headerStyle.ForeColor = Color.Black;

            XLStyle _headerStyle2 = new XLStyle(book);
            _headerStyle2.Font = new Font("Arial Narrow", 12, FontStyle.Bold);
            _headerStyle2.ForeColor = Color.Black;
            _headerStyle2.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle _headerStyle3 = new XLStyle(book);
            _headerStyle3.Font = new Font("Arial Narrow", 12, FontStyle.Regular);
            _headerStyle3.ForeColor = Color.Black;

            XLStyle _headerStyle4 = new XLStyle(book);
            _headerStyle4.Font = new Font("Arial Narrow", 12, FontStyle.Regular);
            _headerStyle4.ForeColor = Color.Black;
            _headerStyle4.AlignHorz = XLAlignHorzEnum.Center;

            // Styles with the 255,255,192 fill and four thin borders are chosen only for cells
            // whose ImaBackColor flag is set; the styles without fill go to cells where it is
            // clear.
            XLStyle _boldedHeader = new XLStyle(book);
            _boldedHeader.Font = new Font("Arial Narrow", 12, FontStyle.Regular);
            _boldedHeader.ForeColor = Color.Black;
            _boldedHeader.BackColor = Color.FromArgb(255, 255, 192);
            _boldedHeader.BorderBottom = XLLineStyleEnum.Thin;
            _boldedHeader.BorderTop = XLLineStyleEnum.Thin;
            _boldedHeader.BorderLeft = XLLineStyleEnum.Thin;
            _boldedHeader.BorderRight = XLLineStyleEnum.Thin;

            XLStyle _boldedHeader2 = new XLStyle(book);
            _boldedHeader2.Font = new Font("Arial Narrow", 12, FontStyle.Regular);
            _boldedHeader2.ForeColor = Color.Black;
            _boldedHeader2.BackColor = Color.FromArgb(255, 255, 192);
            _boldedHeader2.BorderBottom = XLLineStyleEnum.Thin;
            _boldedHeader2.BorderTop = XLLineStyleEnum.Thin;
            _boldedHeader2.BorderLeft = XLLineStyleEnum.Thin;
            _boldedHeader2.BorderRight = XLLineStyleEnum.Thin;
            _boldedHeader2.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle _boldedHeader3 = new XLStyle(book);
            _boldedHeader3.Font = new Font("Arial Narrow", 12, FontStyle.Bold);
            _boldedHeader3.ForeColor = Color.Black;
            _boldedHeader3.BackColor = Color.FromArgb(255, 255, 192);
            _boldedHeader3.BorderBottom = XLLineStyleEnum.Thin;
            _boldedHeader3.BorderTop = XLLineStyleEnum.Thin;
            _boldedHeader3.BorderLeft = XLLineStyleEnum.Thin;
            _boldedHeader3.BorderRight = XLLineStyleEnum.Thin;

            XLStyle _boldedHeader4 = new XLStyle(book);
            _boldedHeader4.Font = new Font("Arial Narrow", 12, FontStyle.Bold);
            _boldedHeader4.ForeColor = Color.Black;
            _boldedHeader4.BackColor = Color.FromArgb(255, 255, 192);
            _boldedHeader4.BorderBottom = XLLineStyleEnum.Thin;
            _boldedHeader4.BorderTop = XLLineStyleEnum.Thin;
            _boldedHeader4.BorderLeft = XLLineStyleEnum.Thin;
            _boldedHeader4.BorderRight = XLLineStyleEnum.Thin;
            _boldedHeader4.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle _normalBoldText = new XLStyle(book);
            _normalBoldText.Font = new Font("Arial Narrow", 9, FontStyle.Bold);
            _normalBoldText.ForeColor = Color.Black;

            XLStyle _normalBoldText2 = new XLStyle(book);
            _normalBoldText2.Font = new Font("Arial Narrow", 9, FontStyle.Bold);
            _normalBoldText2.ForeColor = Color.Black;
            _normalBoldText2.AlignHorz = XLAlignHorzEnum.Center;

            // Formats are Excel format strings: "0.00" shows two decimals and "0.000" three. They
            // are used for decimalnaCelija and decimalnaCelija2 cells respectively.
            XLStyle _normalBoldHeader = new XLStyle(book);
            _normalBoldHeader.Font = new Font("Arial Narrow", 9, FontStyle.Bold);
            _normalBoldHeader.ForeColor = Color.Black;
            _normalBoldHeader.AlignHorz = XLAlignHorzEnum.Right;
            _normalBoldHeader.Format = "0.00";

            XLStyle _normalBoldHeader2 = new XLStyle(book);
            _normalBoldHeader2.Font = new Font("Arial Narrow", 9, FontStyle.Bold);
            _normalBoldHeader2.ForeColor = Color.Black;
            _normalBoldHeader2.AlignHorz = XLAlignHorzEnum.Right;
            _normalBoldHeader2.Format = "0.000";



            XLStyle _normalNormalText = new XLStyle(book);
            _normalNormalText.Font = new Font("Arial Narrow", 9, FontStyle.Regular);
            _normalNormalText.ForeColor = Color.Black;

            XLStyle _normalNormalText2 = new XLStyle(book);
            _normalNormalText2.Font = new Font("Arial Narrow", 9, FontStyle.Regular);
            _normalNormalText2.ForeColor = Color.Black;
            _normalNormalText2.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle _normalNormalHeader = new XLStyle(book);
            _normalNormalHeader.Font = new Font("Arial Narrow", 9, FontStyle.Regular);
            _normalNormalHeader.ForeColor = Color.Black;
            _normalNormalHeader.AlignHorz = XLAlignHorzEnum.Right;
            _normalNormalHeader.Format = "0.00";

            XLStyle _normalNormalHeader2 = new XLStyle(book);
            _normalNormalHeader2.Font = new Font("Arial Narrow", 9, FontStyle.Regular);
            _normalNormalHeader2.ForeColor = Color.Black;
            _normalNormalHeader2.AlignHorz = XLAlignHorzEnum.Right;
            _normalNormalHeader2.Format = "0.000";

            XLStyle _boldedHeader2Bolded = new XLStyle(book);
            _boldedHeader2Bolded.Font = new Font("Arial Narrow", 9, FontStyle.Bold);
            _boldedHeader2Bolded.ForeColor = Color.Black;
            _boldedHeader2Bolded.BackColor = Color.FromArgb(255, 255, 192);
            _boldedHeader2Bolded.BorderBottom = XLLineStyleEnum.Thin;
            _boldedHeader2Bolded.BorderTop = XLLineStyleEnum.Thin;
            _boldedHeader2Bolded.BorderLeft = XLLineStyleEnum.Thin;
            _boldedHeader2Bolded.BorderRight = XLLineStyleEnum.Thin;

            XLStyle _boldedHeader3Bolded = new XLStyle(book);
            _boldedHeader3Bolded.Font = new Font("Arial Narrow", 9, FontStyle.Bold);
            _boldedHeader3Bolded.ForeColor = Color.Black;
            _boldedHeader3Bolded.BackColor = Color.FromArgb(255, 255, 192);
            _boldedHeader3Bolded.BorderBottom = XLLineStyleEnum.Thin;
            _boldedHeader3Bolded.BorderTop = XLLineStyleEnum.Thin;
            _boldedHeader3Bolded.BorderLeft = XLLineStyleEnum.Thin;
            _boldedHeader3Bolded.BorderRight = XLLineStyleEnum.Thin;
            _boldedHeader3Bolded.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle _boldedHeader4Bolded = new XLStyle(book);
            _boldedHeader4Bolded.Font = new Font("Arial Narrow", 9, FontStyle.Bold);
            _boldedHeader4Bolded.ForeColor = Color.Black;
            _boldedHeader4Bolded.BackColor = Color.FromArgb(255, 255, 192);
            _boldedHeader4Bolded.BorderBottom = XLLineStyleEnum.Thin;
            _boldedHeader4Bolded.BorderTop = XLLineStyleEnum.Thin;
            _boldedHeader4Bolded.BorderLeft = XLLineStyleEnum.Thin;
            _boldedHeader4Bolded.BorderRight = XLLineStyleEnum.Thin;
            _boldedHeader4Bolded.AlignHorz = XLAlignHorzEnum.Right;
            _boldedHeader4Bolded.Format = "0.00";

            XLStyle _boldedHeader5Bolded = new XLStyle(book);
            _boldedHeader5Bolded.Font = new Font("Arial Narrow", 9, FontStyle.Bold);
            _boldedHeader5Bolded.ForeColor = Color.Black;
            _boldedHeader5Bolded.BackColor = Color.FromArgb(255, 255, 192);
            _boldedHeader5Bolded.BorderBottom = XLLineStyleEnum.Thin;
            _boldedHeader5Bolded.BorderTop = XLLineStyleEnum.Thin;
            _boldedHeader5Bolded.BorderLeft = XLLineStyleEnum.Thin;
            _boldedHeader5Bolded.BorderRight = XLLineStyleEnum.Thin;
            _boldedHeader5Bolded.AlignHorz = XLAlignHorzEnum.Right;
            _boldedHeader5Bolded.Format = "0.000";


            XLStyle _boldedNormalHeader2Bolded = new XLStyle(book);
            _boldedNormalHeader2Bolded.Font = new Font("Arial Narrow", 9, FontStyle.Regular);
            _boldedNormalHeader2Bolded.ForeColor = Color.Black;
            _boldedNormalHeader2Bolded.BackColor = Color.FromArgb(255, 255, 192);
            _boldedNormalHeader2Bolded.BorderBottom = XLLineStyleEnum.Thin;
            _boldedNormalHeader2Bolded.BorderTop = XLLineStyleEnum.Thin;
            _boldedNormalHeader2Bolded.BorderLeft = XLLineStyleEnum.Thin;
            _boldedNormalHeader2Bolded.BorderRight = XLLineStyleEnum.Thin;

            XLStyle _boldedNormalHeader3Bolded = new XLStyle(book);
            _boldedNormalHeader3Bolded.Font = new Font("Arial Narrow", 9, FontStyle.Regular);
            _boldedNormalHeader3Bolded.ForeColor = Color.Black;
            _boldedNormalHeader3Bolded.BackColor = Color.FromArgb(255, 255, 192);
            _boldedNormalHeader3Bolded.BorderBottom = XLLineStyleEnum.Thin;
            _boldedNormalHeader3Bolded.BorderTop = XLLineStyleEnum.Thin;
            _boldedNormalHeader3Bolded.BorderLeft = XLLineStyleEnum.Thin;
            _boldedNormalHeader3Bolded.BorderRight = XLLineStyleEnum.Thin;
            _boldedNormalHeader3Bolded.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle _boldedNormalHeader4Bolded = new XLStyle(book);
            _boldedNormalHeader4Bolded.Font = new Font("Arial Narrow", 9, FontStyle.Regular);
            _boldedNormalHeader4Bolded.ForeColor = Color.Black;
            _boldedNormalHeader4Bolded.BackColor = Color.FromArgb(255, 255, 192);
            _boldedNormalHeader4Bolded.BorderBottom = XLLineStyleEnum.Thin;
            _boldedNormalHeader4Bolded.BorderTop = XLLineStyleEnum.Thin;
            _boldedNormalHeader4Bolded.BorderLeft = XLLineStyleEnum.Thin;
            _boldedNormalHeader4Bolded.BorderRight = XLLineStyleEnum.Thin;
            _boldedNormalHeader4Bolded.AlignHorz = XLAlignHorzEnum.Right;
            _boldedNormalHeader4Bolded.Format = "0.00";

            XLStyle _boldedNormalHeader5Bolded = new XLStyle(book);
            _boldedNormalHeader5Bolded.Font = new Font("Arial Narrow", 9, FontStyle.Regular);
            _boldedNormalHeader5Bolded.ForeColor = Color.Black;
            _boldedNormalHeader5Bolded.BackColor = Color.FromArgb(255, 255, 192);
            _boldedNormalHeader5Bolded.BorderBottom = XLLineStyleEnum.Thin;
            _boldedNormalHeader5Bolded.BorderTop = XLLineStyleEnum.Thin;
            _boldedNormalHeader5Bolded.BorderLeft = XLLineStyleEnum.Thin;
            _boldedNormalHeader5Bolded.BorderRight = XLLineStyleEnum.Thin;
            _boldedNormalHeader5Bolded.AlignHorz = XLAlignHorzEnum.Right;
            _boldedNormalHeader5Bolded.Format = "0.000";

            // i is the index of the workbook sheet being filled. It is incremented partway through
            // each pass, right after the sheet is named, so later code in the same pass reaches
            // the current sheet as i - 1.
            int i = 0;

            foreach (ExcelDocumentCollection sheet in sheets)
            {
                // Per-sheet merge tracking. mertuj holds ranges anchored by a cell that has a
                // value, and only these become merged cells. upftj holds runs of empty mergeable
                // cells not yet joined to such a range; anything left in it after the sheet's
                // cells are processed is dropped.
                LinkedList<MergeovanaCelija> mertuj = new LinkedList<MergeovanaCelija>();
                LinkedList<MergeovanaCelija> upftj = new LinkedList<MergeovanaCelija>();

                XLSheet item = book.Sheets[i];
                // Margins are zeroed before the event, so handlers see zero as the starting value
                // for all four.
                book.Sheets[i].PrintSettings.MarginTop = book.Sheets[i].PrintSettings.MarginLeft = book.Sheets[i].PrintSettings.MarginRight = book.Sheets[i].PrintSettings.MarginBottom = 0;

                // The event args carry the sheet index and the sheet's current margins and
                // orientation; a handler can change them and set Handled to have them copied back
                // below.
                EpOnBeforeExportExcelEventArgs er = new EpOnBeforeExportExcelEventArgs(i, book.Sheets[i].PrintSettings.MarginTop, book.Sheets[i].PrintSettings.MarginBottom, book.Sheets[i].PrintSettings.MarginLeft, book.Sheets[i].PrintSettings.MarginRight, book.Sheets[i].PrintSettings.Landscape, false);
                try
                {
                    // An exception from a handler is caught and discarded, and export continues
                    // with whatever er holds at that point.
                    OnEpOnBeforeExportExcel(er);
                }
                catch(Exception e)
                {
                    string error = e.Message;
                }
                try
                {
                    // Unless Handled is set, changes a handler made to er are ignored and the zero
                    // margins remain.
                    if (er.Handled)
                    {
                        book.Sheets[i].PrintSettings.MarginTop = er.MarginTop;
                        book.Sheets[i].PrintSettings.MarginBottom = er.MarginBottom;
                        book.Sheets[i].PrintSettings.MarginLeft = er.MarginLeft;
                        book.Sheets[i].PrintSettings.MarginRight = er.MarginRight;
                        book.Sheets[i].PrintSettings.Landscape = er.Landscape;
                    }
                }
                catch
                {

                }

                item.Name = sheet.SheetName;
                i++;

                // The header fills rows 0 to 2, each merged across columns 0 to 4, with the text
                // in the first cell. Cell objects placed later in those rows overwrite it. An
                // exception anywhere in this block skips the remaining header lines.
                if (isHeaderReport)
                {
                    try 
	                {
                        XLCellRange rng = new XLCellRange(0, 0, 0, 4);
                        book.Sheets[i - 1].MergedCells.Add(rng);

                        rng = new XLCellRange(1, 1, 0, 4);
                        book.Sheets[i - 1].MergedCells.Add(rng);

                        rng = new XLCellRange(2, 2, 0, 4);
                        book.Sheets[i - 1].MergedCells.Add(rng);

                        item[0, 0].Value = BazneKlase.Setuj.pNazivAktivnogPreduzeca.Trim();
                        item[1, 0].Value = BazneKlase.Setuj.pAdresaAktivnogPreduzeca.Trim();
                        item[2, 0].Value = BazneKlase.Setuj.pMestoAktivnogPreduzeca.Trim();
                    }
	                catch 
	                {
	                }
                }

                // jej ends up as the 0-based row of the last cell in the bold-with-fill branch
                // whose type is desniText or desniTextBold; it stays 0 when there is none. It
                // later bounds the repeated print rows and is the first row measured for widths.
                int jej = 0;

                foreach (ExcelDocumentObject eDObject in sheet)
                {
                    // DocumentRow and DocumentCol are 1-based and every use subtracts one; for
                    // example DocumentRow 4, DocumentCol 2 is cell [3, 1].
                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Value = eDObject.Value;
                    // Merge example on DocumentRow 3 (Y 2): the value "A" at DocumentCol 2 starts
                    // range 1..1, then empty cells at DocumentCol 3 and 4 extend DoX to 2 and then
                    // 3, so columns 1 to 3 merge. In reverse order, empty cells at columns 1 and 2
                    // build a pending run 1..2, and the value at column 3 takes OdX 1 from that
                    // run, giving the same merge.
                    if (eDObject.DaLiMerge)
                    {
                        // A cell with a value starts a one-column range and absorbs at most one
                        // pending empty run that touches it on the same row.
                        if (eDObject.Value != null && eDObject.Value != "")
                        {
                            MergeovanaCelija obj = new MergeovanaCelija(eDObject.DocumentCol-1, eDObject.DocumentCol - 1, eDObject.DocumentRow-1, eDObject.Value.ToString());
                            if (upftj.Count > 0)
                            {
                                foreach (MergeovanaCelija mc in upftj)
                                {
                                    MergeovanaCelija element = mc;
                                    // OdX equal to DocumentCol means the run begins at the column
                                    // just to the right of this cell, because DocumentCol is the
                                    // 0-based column plus one.
                                    if (element.OdX == eDObject.DocumentCol && element.Y == eDObject.DocumentRow - 1)
                                    {
                                        obj.DoX = element.DoX;
                                        // Breaking right after Remove matters: continuing to
                                        // enumerate a LinkedList after modifying it throws
                                        // InvalidOperationException.
                                        upftj.Remove(element);
                                        break;
                                    }
                                    else if (element.DoX + 1 == eDObject.DocumentCol - 1 && element.Y == eDObject.DocumentRow - 1)
                                    {
                                        obj.OdX = element.OdX;
                                        upftj.Remove(element);
                                        break;
                                    }
                                }
                            }
                            // The anchored range is stored even when nothing was absorbed; a
                            // one-column merge is then added for it later.
                            mertuj.AddLast(obj);
                        }
                        else
                        {
                            // An empty mergeable cell first tries to widen an anchored range by
                            // one column on the same row, then a pending empty run, and otherwise
                            // starts a new pending run. Only the first matching entry is widened.
                            bool imaSaPoslednje = false;

                            if (mertuj.Count > 0)
                            {
                                foreach (MergeovanaCelija mc in mertuj)
                                {
                                    MergeovanaCelija element = mc;
                                    if (element.OdX == eDObject.DocumentCol && element.Y == eDObject.DocumentRow - 1)
                                    {
                                        // The range gains the cell on its left: for example, OdX 3
                                        // with DocumentCol 3 (0-based column 2) becomes OdX 2.
                                        element.OdX = element.OdX - 1;
                                        imaSaPoslednje = true;
                                        break;
                                    }
                                    else if (element.DoX+1 == eDObject.DocumentCol - 1 && element.Y == eDObject.DocumentRow - 1)
                                    {
                                        // The range gains the cell on its right: for example, DoX
                                        // 2 with 0-based column 3 becomes DoX 3.
                                        element.DoX = element.DoX + 1;
                                        imaSaPoslednje = true;
                                        break;
                                    }
                                }
                            }
                            if (!imaSaPoslednje)
                            {
                                if (upftj.Count > 0)
                                {
                                    foreach (MergeovanaCelija mc in upftj)
                                    {
                                        MergeovanaCelija element = mc;
                                        if (element.OdX == eDObject.DocumentCol && element.Y == eDObject.DocumentRow - 1)
                                        {
                                            element.OdX = element.OdX - 1;
                                            imaSaPoslednje = true;
                                            break;
                                        }
                                        else if (element.DoX + 1 == eDObject.DocumentCol - 1 && element.Y == eDObject.DocumentRow - 1)
                                        {
                                            element.DoX = element.DoX + 1;
                                            imaSaPoslednje = true;
                                            break;
                                        }
                                    }
                                }
                                if (!imaSaPoslednje)
                                {
                                    // A new run holds just this cell; a value arriving next to it
                                    // later will absorb it.
                                    MergeovanaCelija obj = new MergeovanaCelija(eDObject.DocumentCol - 1, eDObject.DocumentCol - 1,
                                        eDObject.DocumentRow - 1, "");
                                    upftj.AddLast(obj);
                                }
                            }
                        }
                    }
                    // The style is chosen from three inputs: FontBold selects bold or regular,
                    // ImaBackColor selects fill and borders or none, and TipObjekta selects the
                    // format and alignment. decimalnaCelija and decimalnaCelija2 are right-aligned
                    // with two or three decimals, desniText is centered at 9 points, desniTextBold
                    // uses a 12-point style, and any other type is left at default alignment.
                    if (eDObject.FontBold)
                    {
                        if (eDObject.ImaBackColor)
                        {
                            switch (eDObject.TipObjekta)
                            {
                                case ExcelObjectType.decimalnaCelija:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _boldedHeader4Bolded;
                                    break;
                                case ExcelObjectType.decimalnaCelija2:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _boldedHeader5Bolded;
                                    break;
                                case ExcelObjectType.desniText:
                                    // Only in this bold-with-fill branch do desniText and
                                    // desniTextBold cells move jej; the same types in the other
                                    // branches leave it unchanged.
                                    jej = eDObject.DocumentRow - 1;
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _boldedHeader3Bolded;
                                    break;
                                case ExcelObjectType.desniTextBold:
                                    jej = eDObject.DocumentRow - 1;
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _boldedHeader4;
                                    break;
                                default:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _boldedHeader2Bolded;
                                    break;
                            }
                        }
                        else
                        {
                            switch (eDObject.TipObjekta)
                            {
                                case ExcelObjectType.decimalnaCelija:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _normalBoldHeader;
                                    break;
                                case ExcelObjectType.decimalnaCelija2:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _normalBoldHeader2;
                                    break;
                                case ExcelObjectType.desniText:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _normalBoldText2;
                                    break;
                                case ExcelObjectType.desniTextBold:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _headerStyle2;
                                    break;
                                default:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _normalBoldText;
                                    break;
                            } 
                        }
                    }
                    else
                    {
                        if (eDObject.ImaBackColor)
                        {
                            switch (eDObject.TipObjekta)
                            {
                                case ExcelObjectType.decimalnaCelija:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _boldedNormalHeader4Bolded;
                                    break;
                                case ExcelObjectType.decimalnaCelija2:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _boldedNormalHeader5Bolded;
                                    break;
                                case ExcelObjectType.desniText:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _boldedNormalHeader3Bolded;
                                    break;
                                case ExcelObjectType.desniTextBold:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _boldedHeader2;
                                    break;
                                default:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _boldedNormalHeader2Bolded;
                                    break;
                            }
                        }
                        else
                        {
                            switch (eDObject.TipObjekta)
                            {
                                case ExcelObjectType.decimalnaCelija:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _normalNormalHeader;
                                    break;
                                case ExcelObjectType.decimalnaCelija2:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _normalNormalHeader2;
                                    break;
                                case ExcelObjectType.desniText:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _normalNormalText2;
                                    break;
                                case ExcelObjectType.desniTextBold:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _headerStyle4;
                                    break;
                                default:
                                    item[eDObject.DocumentRow - 1, eDObject.DocumentCol - 1].Style = _normalNormalText;
                                    break;
                            }
                        }
                    }
                    
                }

                // Only anchored ranges are merged, each on its single row Y from column OdX to
                // DoX; a range with OdX equal to DoX covers one cell.
                foreach (MergeovanaCelija mergee in mertuj)
                {
                    MergeovanaCelija m = mergee;
                    XLCellRange rng = new XLCellRange(m.Y, m.Y, m.OdX, m.DoX);
                    book.Sheets[i-1].MergedCells.Add(rng);
                }

                // Rows 0 through jej, across all columns, repeat at the top of each printed page.
                item.SetRangeToRepeat(0, jej, 0, item.Columns.Count);

                // Width measuring starts at jej, so the header rows above it do not widen the
                // columns.
                int startRow = jej;
                // A Graphics for the desktop (window handle zero) is used only to measure text, in
                // pixels; the finally block disposes it even if measuring throws.
                Graphics g = Graphics.FromHwnd(IntPtr.Zero);
                try
                {
                    // foreach column
                    for (int col = 0; col < item.Columns.Count; col++)
                    {
                        int maxWidth = -1; // start new column
                        // foreach row
                        for (int row = startRow; row < item.Rows.Count; row++)
                        {
                            object value = item[row, col].Value;
                            bool dalijenm = false;
                            // Cells inside any merged range are skipped, including the header
                            // ranges, because their text spans several columns and would overstate
                            // this column's width.
                            for (int j = 0; j < item.MergedCells.Count; j++)
                            {
                                if (row >= item.MergedCells[j].RowFrom && row <= item.MergedCells[j].RowTo &&
                                    col >= item.MergedCells[j].ColumnFrom && col <= item.MergedCells[j].ColumnTo)
                                    {
                                        dalijenm = true;
                                        break;
                                    }
                            }
                            if (value != null && dalijenm == false)
                            {
                                string sv = value.ToString();


                                // special case for formatted numeric values
                                XLStyle style = item[row, col].Style;
                                // When the cell style has a format and the value is IFormattable,
                                // the text is measured as it would be displayed: for example,
                                // 3.14159 under "0.000" is measured as "3.142".
                                if (style != null && style.Format.Length > 0 && value is IFormattable)
                                {
                                    // need to convert Excel format to .NET
                                    string fmt = XLStyle.FormatXLToDotNet(style.Format);
                                    sv = ((IFormattable)value).ToString(fmt, ci);
                                }

                                // get font
                                Font font = item.Book.DefaultFont;
                                if (style != null && style.Font != null)
                                {
                                    font = style.Font;
                                }

                                // get width in pixels
                                Size sz = Size.Ceiling(g.MeasureString(sv + "XX", font));
                                // columnWidths[col] acts as a floor, but only once the column has
                                // at least one measured cell. For example, a floor of 60 with text
                                // 45 px wide gives 60, and text 80 px wide gives 80.
                                if (columnWidths[col] > maxWidth) maxWidth = columnWidths[col];
                                if (sz.Width > maxWidth)  maxWidth = sz.Width;
                            }
                        }

                        // set column width
                        if (maxWidth > -1)
                            item.Columns[col].Width = C1XLBook.PixelsToTwips(maxWidth);
                    }
                }
                finally
                {
                    if (g != null) g.Dispose();
                }
                // jel is the column index. From odakle on, each column's width is overwritten with
                // 900 regardless of what was measured. With odakle at 0 or below this applies to
                // every column; at the column count or above it applies to none.
                int jel = 0;
                foreach (C1.C1Excel.XLColumn c1Excel in item.Columns)
                {
                    if (jel >= odakle)
                    {
                        c1Excel.Width = 900;
                    }
                    jel++;
                }

                // dodaj novu sheet stranu
                if (i < sheets.Count)
                {
                    book.Sheets.Add();
                }
            }

            // snimi excel fajl
            using (SaveFileDialog fl = new SaveFileDialog())
            {
                // The dialog is never shown; only its FileName property is used, to hold the path
                // that is saved and then opened.
                fl.InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal);
                // Appending the current tick count makes each export's file name distinct, for
                // example "Report_638000000000000000.xlsx".
                fl.FileName = fileName + "_" + DateTime.Now.Ticks.ToString() + ".xlsx";
                fl.FilterIndex = 1;

                try
                {
                    book.Save(fl.FileName);
                }
                catch (Exception epe)
                {
                    // If saving as .xlsx throws, a second attempt uses the .xls extension with a
                    // fresh tick count, so the name differs from the first try.
                    fl.FileName = fileName + "_" + DateTime.Now.Ticks.ToString() + ".xls";
                    try
                    {
                        book.Save(fl.FileName);
                    }
                    catch (Exception epe2)
                    {
                        // If either attempt failed with that exact message, the localized info
                        // text fetched by its key is shown; otherwise the second error's message
                        // is shown. In both cases the method returns without opening anything.
                        if (epe2.Message == "Failed to create storage file." || epe.Message == "Failed to create storage file.")
                        {
                            PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                            return;
                        }
                        PorukaDlg.PrikaziGresku(epe2.Message);
                        return;
                    }
                }      
                

                // otvori excel fajl
                try
                {
                    // Opens whichever file name last saved successfully, .xlsx or .xls; an
                    // exception here is shown to the user and ends the method.
                    BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(fl.FileName);
                }
                catch (Exception epe)
                {
                    PorukaDlg.PrikaziGresku(epe.Message);
                    return;
                }
            }
            
        }
        

        #endregion
    }
}
