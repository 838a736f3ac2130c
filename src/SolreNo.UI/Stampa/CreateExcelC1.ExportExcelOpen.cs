/*
 * Builds a C1 Excel workbook from a set of sheet descriptions, saves it to a file the user picks,
 * and offers to open it. ExportExcelOpen first resolves a culture and creates a set of Tahoma cell
 * styles that every sheet shares. For each input sheet it then writes each object's value at its
 * one-based row and column. It picks a style from the object's bold flag, fill flag and type, and
 * gathers horizontal merge ranges in two linked lists. Once all objects of a sheet are written,
 * the gathered ranges are merged, columns are sized through AutoSizeColumns, and a new sheet is
 * appended only while more input sheets remain. Saving, error messages and the open prompt come
 * last, after every sheet is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.C1Excel;
using System.Windows.Forms;
using System.Drawing;
using BazneKlase;

namespace SolreNo.UI.Stampa
{
    public partial class CreateExcelC1
    {
        /// <summary>
        /// sheets holds one collection of cell objects per worksheet, in output order.
        /// isHeaderReport adds three merged company rows at the top of each sheet. Nothing is
        /// returned: results and failures reach the user only through dialogs.
        /// </summary>
        public static void ExportExcelOpen(BibliotekaKlasa.Kolekcije.ExcelSheetsCollection sheets, bool isHeaderReport)
        {
            // Culture passed to AutoSizeColumns for every sheet; it is resolved once, before any
            // sheet is built.
            System.Globalization.CultureInfo ci;
            try
            {
                ci = System.Globalization.CultureInfo.GetCultureInfo(Albeno.Init.AktivanJezik.Jezik.NazivKulture);
            }
            catch
            {
                // Any exception from the lookup above falls back to this fixed culture, so a bad
                // or missing language setting does not stop the export. GetCultureInfo throws for
                // a null or unknown name.
                ci = System.Globalization.CultureInfo.GetCultureInfo("sr-Latn-CS");
            }
            // The loop indexes Sheets[0] before it adds any sheet, so the first input sheet is
            // written into the sheet the new book starts with.
            C1XLBook xlBook = new C1XLBook();
            // Each style below is created against xlBook and reused by every sheet and cell. All
            // use Tahoma with black text and differ only in size, weight, centering, number format
            // and the bordered fill. The centered twelve-point styles are the ones the switches
            // apply to TextTotalnoBold2.
            XLStyle newStyleBoldTahomaSize12 = new XLStyle(xlBook);
            newStyleBoldTahomaSize12.Font = new Font("Tahoma", 12, FontStyle.Bold);
            newStyleBoldTahomaSize12.ForeColor = Color.Black;

            XLStyle newStyleBoldTahomaSize12Center = new XLStyle(xlBook);
            newStyleBoldTahomaSize12Center.Font = new Font("Tahoma", 12, FontStyle.Bold);
            newStyleBoldTahomaSize12Center.ForeColor = Color.Black;
            newStyleBoldTahomaSize12Center.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle newStyleRegularTahomaSize12 = new XLStyle(xlBook);
            newStyleRegularTahomaSize12.Font = new Font("Tahoma", 12, FontStyle.Regular);
            newStyleRegularTahomaSize12.ForeColor = Color.Black;

            XLStyle newStyleRegularTahomaSize12Center = new XLStyle(xlBook);
            newStyleRegularTahomaSize12Center.Font = new Font("Tahoma", 12, FontStyle.Regular);
            newStyleRegularTahomaSize12Center.ForeColor = Color.Black;
            newStyleRegularTahomaSize12Center.AlignHorz = XLAlignHorzEnum.Center;

            // The Yellow variants add the fill 255,255,192 and a thin border on all four sides.
            // The switches pick them when the object's ImaBackColor is set.
            XLStyle newStyleRegularTahomaSize12Yellow = new XLStyle(xlBook);
            newStyleRegularTahomaSize12Yellow.Font = new Font("Tahoma", 12, FontStyle.Regular);
            newStyleRegularTahomaSize12Yellow.ForeColor = Color.Black;
            newStyleRegularTahomaSize12Yellow.BackColor = Color.FromArgb(255, 255, 192);
            newStyleRegularTahomaSize12Yellow.BorderBottom = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize12Yellow.BorderTop = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize12Yellow.BorderLeft = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize12Yellow.BorderRight = XLLineStyleEnum.Thin;

            XLStyle newStyleRegularTahomaSize12YellowCenter = new XLStyle(xlBook);
            newStyleRegularTahomaSize12YellowCenter.Font = new Font("Tahoma", 12, FontStyle.Regular);
            newStyleRegularTahomaSize12YellowCenter.ForeColor = Color.Black;
            newStyleRegularTahomaSize12YellowCenter.BackColor = Color.FromArgb(255, 255, 192);
            newStyleRegularTahomaSize12YellowCenter.BorderBottom = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize12YellowCenter.BorderTop = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize12YellowCenter.BorderLeft = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize12YellowCenter.BorderRight = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize12YellowCenter.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle newStyleBoldTahomaSize12Yellow = new XLStyle(xlBook);
            newStyleBoldTahomaSize12Yellow.Font = new Font("Tahoma", 12, FontStyle.Bold);
            newStyleBoldTahomaSize12Yellow.ForeColor = Color.Black;
            newStyleBoldTahomaSize12Yellow.BackColor = Color.FromArgb(255, 255, 192);
            newStyleBoldTahomaSize12Yellow.BorderBottom = XLLineStyleEnum.Thin;
            newStyleBoldTahomaSize12Yellow.BorderTop = XLLineStyleEnum.Thin;
            newStyleBoldTahomaSize12Yellow.BorderLeft = XLLineStyleEnum.Thin;
            newStyleBoldTahomaSize12Yellow.BorderRight = XLLineStyleEnum.Thin;

            XLStyle newStyleBoldTahomaSize12YellowCenter = new XLStyle(xlBook);
            newStyleBoldTahomaSize12YellowCenter.Font = new Font("Tahoma", 12, FontStyle.Bold);
            newStyleBoldTahomaSize12YellowCenter.ForeColor = Color.Black;
            newStyleBoldTahomaSize12YellowCenter.BackColor = Color.FromArgb(255, 255, 192);
            newStyleBoldTahomaSize12YellowCenter.BorderBottom = XLLineStyleEnum.Thin;
            newStyleBoldTahomaSize12YellowCenter.BorderTop = XLLineStyleEnum.Thin;
            newStyleBoldTahomaSize12YellowCenter.BorderLeft = XLLineStyleEnum.Thin;
            newStyleBoldTahomaSize12YellowCenter.BorderRight = XLLineStyleEnum.Thin;
            newStyleBoldTahomaSize12YellowCenter.AlignHorz = XLAlignHorzEnum.Center;

            // TAHOMA 9
            XLStyle newBoldStyleRegularTahomaSize9 = new XLStyle(xlBook);
            // Despite the name, this style is bold. The switches use it as the bold fallback
            // without fill.
            newBoldStyleRegularTahomaSize9.Font = new Font("Tahoma", 9, FontStyle.Bold);
            newBoldStyleRegularTahomaSize9.ForeColor = Color.Black;

            XLStyle newBoldStyleTahomaSize9Center = new XLStyle(xlBook);
            newBoldStyleTahomaSize9Center.Font = new Font("Tahoma", 9, FontStyle.Bold);
            newBoldStyleTahomaSize9Center.ForeColor = Color.Black;
            newBoldStyleTahomaSize9Center.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle newBoldStyleTahomaSize9Num2 = new XLStyle(xlBook);
            newBoldStyleTahomaSize9Num2.Font = new Font("Tahoma", 9, FontStyle.Bold);
            newBoldStyleTahomaSize9Num2.ForeColor = Color.Black;
            newBoldStyleTahomaSize9Num2.AlignHorz = XLAlignHorzEnum.Right;
            // Format "0.00" shows numbers with two decimals, so 3.14159 appears as 3.14. The Num3
            // styles use "0.000" and show 3.142. Both kinds are right-aligned and serve
            // TextInfoBold1 and TextInfoBold2 respectively.
            newBoldStyleTahomaSize9Num2.Format = "0.00";

            XLStyle newBoldStyleTahomaSize9Num3 = new XLStyle(xlBook);
            newBoldStyleTahomaSize9Num3.Font = new Font("Tahoma", 9, FontStyle.Bold);
            newBoldStyleTahomaSize9Num3.ForeColor = Color.Black;
            newBoldStyleTahomaSize9Num3.AlignHorz = XLAlignHorzEnum.Right;
            newBoldStyleTahomaSize9Num3.Format = "0.000";

            XLStyle newStyleRegularTahomaSize9 = new XLStyle(xlBook);
            newStyleRegularTahomaSize9.Font = new Font("Tahoma", 9, FontStyle.Regular);
            newStyleRegularTahomaSize9.ForeColor = Color.Black;

            XLStyle newStyleRegularTahomaSize9Center = new XLStyle(xlBook);
            newStyleRegularTahomaSize9Center.Font = new Font("Tahoma", 9, FontStyle.Regular);
            newStyleRegularTahomaSize9Center.ForeColor = Color.Black;
            newStyleRegularTahomaSize9Center.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle newStyleRegularTahomaSize9Num2 = new XLStyle(xlBook);
            newStyleRegularTahomaSize9Num2.Font = new Font("Tahoma", 9, FontStyle.Regular);
            newStyleRegularTahomaSize9Num2.ForeColor = Color.Black;
            newStyleRegularTahomaSize9Num2.AlignHorz = XLAlignHorzEnum.Right;
            newStyleRegularTahomaSize9Num2.Format = "0.00";

            XLStyle newStyleRegularTahomaSize9Num3 = new XLStyle(xlBook);
            newStyleRegularTahomaSize9Num3.Font = new Font("Tahoma", 9, FontStyle.Regular);
            newStyleRegularTahomaSize9Num3.ForeColor = Color.Black;
            newStyleRegularTahomaSize9Num3.AlignHorz = XLAlignHorzEnum.Right;
            newStyleRegularTahomaSize9Num3.Format = "0.000";

            XLStyle newStyleBoldTahomaSize9Yellow = new XLStyle(xlBook);
            newStyleBoldTahomaSize9Yellow.Font = new Font("Tahoma", 9, FontStyle.Bold);
            newStyleBoldTahomaSize9Yellow.ForeColor = Color.Black;
            newStyleBoldTahomaSize9Yellow.BackColor = Color.FromArgb(255, 255, 192);
            newStyleBoldTahomaSize9Yellow.BorderBottom = XLLineStyleEnum.Thin;
            newStyleBoldTahomaSize9Yellow.BorderTop = XLLineStyleEnum.Thin;
            newStyleBoldTahomaSize9Yellow.BorderLeft = XLLineStyleEnum.Thin;
            newStyleBoldTahomaSize9Yellow.BorderRight = XLLineStyleEnum.Thin;

            XLStyle newStyleBoldTahomaSize9YellowCenter = new XLStyle(xlBook);
            newStyleBoldTahomaSize9YellowCenter.Font = new Font("Tahoma", 9, FontStyle.Bold);
            newStyleBoldTahomaSize9YellowCenter.ForeColor = Color.Black;
            newStyleBoldTahomaSize9YellowCenter.BackColor = Color.FromArgb(255, 255, 192);
            newStyleBoldTahomaSize9YellowCenter.BorderBottom = XLLineStyleEnum.Thin;
            newStyleBoldTahomaSize9YellowCenter.BorderTop = XLLineStyleEnum.Thin;
            newStyleBoldTahomaSize9YellowCenter.BorderLeft = XLLineStyleEnum.Thin;
            newStyleBoldTahomaSize9YellowCenter.BorderRight = XLLineStyleEnum.Thin;
            newStyleBoldTahomaSize9YellowCenter.AlignHorz = XLAlignHorzEnum.Center;

            // Bold, filled, right-aligned, two decimals: the style for TextInfoBold1 when both
            // FontBold and ImaBackColor are set.
            XLStyle newBoldStyleRegularTahomaSize9NumYellow2 = new XLStyle(xlBook);
            newBoldStyleRegularTahomaSize9NumYellow2.Font = new Font("Tahoma", 9, FontStyle.Bold);
            newBoldStyleRegularTahomaSize9NumYellow2.ForeColor = Color.Black;
            newBoldStyleRegularTahomaSize9NumYellow2.BackColor = Color.FromArgb(255, 255, 192);
            newBoldStyleRegularTahomaSize9NumYellow2.BorderBottom = XLLineStyleEnum.Thin;
            newBoldStyleRegularTahomaSize9NumYellow2.BorderTop = XLLineStyleEnum.Thin;
            newBoldStyleRegularTahomaSize9NumYellow2.BorderLeft = XLLineStyleEnum.Thin;
            newBoldStyleRegularTahomaSize9NumYellow2.BorderRight = XLLineStyleEnum.Thin;
            newBoldStyleRegularTahomaSize9NumYellow2.AlignHorz = XLAlignHorzEnum.Right;
            newBoldStyleRegularTahomaSize9NumYellow2.Format = "0.00";

            XLStyle newBoldStyleRegularTahomaSize9NumYellow3 = new XLStyle(xlBook);
            newBoldStyleRegularTahomaSize9NumYellow3.Font = new Font("Tahoma", 9, FontStyle.Bold);
            newBoldStyleRegularTahomaSize9NumYellow3.ForeColor = Color.Black;
            newBoldStyleRegularTahomaSize9NumYellow3.BackColor = Color.FromArgb(255, 255, 192);
            newBoldStyleRegularTahomaSize9NumYellow3.BorderBottom = XLLineStyleEnum.Thin;
            newBoldStyleRegularTahomaSize9NumYellow3.BorderTop = XLLineStyleEnum.Thin;
            newBoldStyleRegularTahomaSize9NumYellow3.BorderLeft = XLLineStyleEnum.Thin;
            newBoldStyleRegularTahomaSize9NumYellow3.BorderRight = XLLineStyleEnum.Thin;
            newBoldStyleRegularTahomaSize9NumYellow3.AlignHorz = XLAlignHorzEnum.Right;
            newBoldStyleRegularTahomaSize9NumYellow3.Format = "0.000";

            XLStyle newStyleRegularTahomaSize9Yellow = new XLStyle(xlBook);
            newStyleRegularTahomaSize9Yellow.Font = new Font("Tahoma", 9, FontStyle.Regular);
            newStyleRegularTahomaSize9Yellow.ForeColor = Color.Black;
            newStyleRegularTahomaSize9Yellow.BackColor = Color.FromArgb(255, 255, 192);
            newStyleRegularTahomaSize9Yellow.BorderBottom = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9Yellow.BorderTop = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9Yellow.BorderLeft = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9Yellow.BorderRight = XLLineStyleEnum.Thin;

            XLStyle newStyleRegularTahomaSize9YellowCenter = new XLStyle(xlBook);
            newStyleRegularTahomaSize9YellowCenter.Font = new Font("Tahoma", 9, FontStyle.Regular);
            newStyleRegularTahomaSize9YellowCenter.ForeColor = Color.Black;
            newStyleRegularTahomaSize9YellowCenter.BackColor = Color.FromArgb(255, 255, 192);
            newStyleRegularTahomaSize9YellowCenter.BorderBottom = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9YellowCenter.BorderTop = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9YellowCenter.BorderLeft = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9YellowCenter.BorderRight = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9YellowCenter.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle newStyleRegularTahomaSize9NumYellow2 = new XLStyle(xlBook);
            newStyleRegularTahomaSize9NumYellow2.Font = new Font("Tahoma", 9, FontStyle.Regular);
            newStyleRegularTahomaSize9NumYellow2.ForeColor = Color.Black;
            newStyleRegularTahomaSize9NumYellow2.BackColor = Color.FromArgb(255, 255, 192);
            newStyleRegularTahomaSize9NumYellow2.BorderBottom = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9NumYellow2.BorderTop = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9NumYellow2.BorderLeft = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9NumYellow2.BorderRight = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9NumYellow2.AlignHorz = XLAlignHorzEnum.Right;
            newStyleRegularTahomaSize9NumYellow2.Format = "0.00";

            XLStyle newStyleRegularTahomaSize9NumYellow3 = new XLStyle(xlBook);
            newStyleRegularTahomaSize9NumYellow3.Font = new Font("Tahoma", 9, FontStyle.Regular);
            newStyleRegularTahomaSize9NumYellow3.ForeColor = Color.Black;
            newStyleRegularTahomaSize9NumYellow3.BackColor = Color.FromArgb(255, 255, 192);
            newStyleRegularTahomaSize9NumYellow3.BorderBottom = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9NumYellow3.BorderTop = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9NumYellow3.BorderLeft = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9NumYellow3.BorderRight = XLLineStyleEnum.Thin;
            newStyleRegularTahomaSize9NumYellow3.AlignHorz = XLAlignHorzEnum.Right;
            newStyleRegularTahomaSize9NumYellow3.Format = "0.000";

            // Row handed to AutoSizeColumns. It is reset to 0 for each sheet and moved only by
            // bold, filled TextTotalnoBold1 or TextTotalnoBold2 objects, so the last such object
            // written in a sheet decides it.
            int intRowForAutofit = 0;
            // Position of the current sheet in xlBook. After the increment below, pomocniIndex - 1
            // names the sheet being built and pomocniIndex counts the sheets started so far.
            int pomocniIndex = 0;
            foreach (BibliotekaKlasa.Kolekcije.ExcelDocumentCollection tmpSheet in sheets)
            {
                // Merge ranges anchored on a cell with a non-empty value; only these are merged
                // into the sheet at the end.
                LinkedList<MergeovanaCelija> nizMgCelik = new LinkedList<MergeovanaCelija>();
                // Runs of empty merge cells not yet joined to a valued range. They are held here
                // so that a valued cell arriving next to them can absorb them; runs still left
                // here at the end are not merged.
                LinkedList<MergeovanaCelija> nizMgCelikInternal = new LinkedList<MergeovanaCelija>();

                C1.C1Excel.XLSheet sheet = xlBook.Sheets[pomocniIndex];
                sheet.Name = tmpSheet.SheetName;
                // Incremented right after fetching, so the header and merge code below reach the
                // same sheet through pomocniIndex - 1.
                pomocniIndex++;
                // The three header rows each span columns 0 to 7 (A to H). Any exception, such as
                // Trim on a null company field, is swallowed: the rest of the header is left
                // unwritten, but the sheet is still built.
                if (isHeaderReport)
                {
                    try
                    {
                        XLCellRange xlxr = new XLCellRange(0, 0, 0, 7);
                        xlBook.Sheets[pomocniIndex - 1].MergedCells.Add(xlxr);

                        xlxr = new XLCellRange(1, 1, 0, 7);
                        xlBook.Sheets[pomocniIndex - 1].MergedCells.Add(xlxr);

                        xlxr = new XLCellRange(2, 2, 0, 7);
                        xlBook.Sheets[pomocniIndex - 1].MergedCells.Add(xlxr);

                        // Report objects placed in rows 1 to 3 are written after this, so they
                        // overwrite these header values.
                        sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca.Trim();
                        sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca.Trim();
                        sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca.Trim();
                    }
                    catch { }
                }

                intRowForAutofit = 0;

                foreach (BibliotekaKlasa.Kolekcije.ExcelDocumentObject objectReport in tmpSheet)
                {
                    // DocumentRow and DocumentCol are one-based while C1 indexes from zero, so an
                    // object at row 5, column 2 lands in cell [4, 1]. The value is written whether
                    // or not the cell also takes part in a merge.
                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Value = objectReport.Value;
                    // Ranges grow only one column at a time, from the cell just visited. A run
                    // therefore becomes a single range only when each of its cells arrives next to
                    // the range built so far on the same row.
                    if (objectReport.DaLiMerge)
                    {
                        if (objectReport.Value != null && objectReport.Value != "")
                        {
                            // A new range covering only this cell, built from its zero-based
                            // column (as both ends) and its zero-based row, with the value text
                            // attached.
                            MergeovanaCelija mgClk = new MergeovanaCelija(objectReport.DocumentCol - 1, objectReport.DocumentCol - 1, objectReport.DocumentRow - 1, objectReport.Value.ToString());
                            // A pending empty run that touches this cell is absorbed. A run
                            // starting at the next column supplies the right end; a run ending at
                            // the previous column supplies the left end. Only the first match is
                            // taken, so empty runs on both sides are not both absorbed.
                            if (nizMgCelikInternal.Count > 0)
                            {
                                foreach (MergeovanaCelija mgTmp in nizMgCelikInternal)
                                {
                                    MergeovanaCelija mgReal = (MergeovanaCelija)mgTmp;
                                    // mgReal.OdX equals DocumentCol when the run starts one column
                                    // to the right of this cell, whose zero-based column is
                                    // DocumentCol - 1.
                                    if (mgReal.OdX == objectReport.DocumentCol && mgReal.Y == (objectReport.DocumentRow - 1))
                                    {
                                        mgClk.DoX = mgReal.DoX;
                                        // The removal inside the foreach is followed at once by
                                        // break, so enumeration does not continue over the changed
                                        // list.
                                        nizMgCelikInternal.Remove(mgReal);
                                        break;
                                    }
                                    else if (mgReal.DoX + 1 == objectReport.DocumentCol - 1 && mgReal.Y == (objectReport.DocumentRow - 1))
                                    {
                                        mgClk.OdX = mgReal.OdX;
                                        nizMgCelikInternal.Remove(mgReal);
                                        break;
                                    }
                                }
                            }
                            // Added even when nothing was absorbed, so a valued merge cell on its
                            // own still yields a one-cell range.
                            nizMgCelik.AddLast(mgClk);
                        }
                        else
                        {
                            // An empty merge cell first tries to extend a valued range, then a
                            // pending empty run, and only then starts a new pending run. Example
                            // on row 3 (Y = 2): "Total" at column 2 makes range 1..1. Empty
                            // columns 3 and 4 then each match DoX + 1 == DocumentCol - 1, growing
                            // the range to 1..2 and then 1..3.
                            bool imaLista = false;
                            if (nizMgCelik.Count > 0)
                            {
                                foreach (MergeovanaCelija mgTmp in nizMgCelik)
                                {
                                    MergeovanaCelija mgReal = (MergeovanaCelija)mgTmp;
                                    if (mgReal.OdX == objectReport.DocumentCol && mgReal.Y == (objectReport.DocumentRow - 1))
                                    {
                                        // Moves the left end onto this cell, since OdX - 1 equals
                                        // DocumentCol - 1.
                                        mgReal.OdX = mgReal.OdX - 1;
                                        imaLista = true;
                                        break;
                                    }
                                    else if (mgReal.DoX + 1 == objectReport.DocumentCol - 1 && mgReal.Y == (objectReport.DocumentRow - 1))
                                    {
                                        // Moves the right end onto this cell, which sits one
                                        // column past DoX.
                                        mgReal.DoX = mgReal.DoX + 1;
                                        imaLista = true;
                                        break;
                                    }
                                }
                            }
                            if (!imaLista)
                            {
                                // Same neighbour test against pending empty runs, so consecutive
                                // empty cells form one run before any valued cell arrives.
                                // Example: empty columns 2 and 3, then "X" at column 4, give a run
                                // 1..2 that the valued cell absorbs into the range 1..3.
                                if (nizMgCelikInternal.Count > 0)
                                {
                                    foreach (MergeovanaCelija mgTmp in nizMgCelikInternal)
                                    {
                                        MergeovanaCelija mgReal = (MergeovanaCelija)mgTmp;
                                        if (mgReal.OdX == objectReport.DocumentCol && mgReal.Y == (objectReport.DocumentRow - 1))
                                        {
                                            mgReal.OdX = mgReal.OdX - 1;
                                            imaLista = true;
                                            break;
                                        }
                                        else if (mgReal.DoX + 1 == objectReport.DocumentCol - 1 && mgReal.Y == (objectReport.DocumentRow - 1))
                                        {
                                            mgReal.DoX = mgReal.DoX + 1;
                                            imaLista = true;
                                            break;
                                        }
                                    }
                                }
                                if (!imaLista)
                                {

                                    // No neighbour was found, so this cell starts a pending run of
                                    // its own, which a later empty cell may extend or a later
                                    // valued cell may absorb.
                                    MergeovanaCelija mgClk1 = new MergeovanaCelija(objectReport.DocumentCol - 1, objectReport.DocumentCol - 1, objectReport.DocumentRow - 1, "");
                                    nizMgCelikInternal.AddLast(mgClk1);
                                }
                            }
                        }
                    }

                    #region STILLING

                    // FontBold and ImaBackColor pick one of four style families, and TipObjekta
                    // picks the member. TextInfoBold1 gets two decimals, TextInfoBold2 three
                    // decimals, TextTotalnoBold1 centered nine-point, TextTotalnoBold2 centered
                    // twelve-point, and any other type nine-point with default alignment. Each
                    // assignment replaces any earlier style on that cell.
                    if (objectReport.FontBold)
                    {
                        if (objectReport.ImaBackColor)
                        {

                            switch (objectReport.TipObjekta)
                            {

                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextInfoBold1:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newBoldStyleRegularTahomaSize9NumYellow2;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextInfoBold2:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newBoldStyleRegularTahomaSize9NumYellow3;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextTotalnoBold1:
                                    // Only this case and the TextTotalnoBold2 case below record a
                                    // row for AutoSizeColumns, and they store the zero-based row.
                                    intRowForAutofit = objectReport.DocumentRow - 1;
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newStyleBoldTahomaSize9YellowCenter;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextTotalnoBold2:
                                    intRowForAutofit = objectReport.DocumentRow - 1;
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newStyleBoldTahomaSize12YellowCenter;
                                    break;
                                default:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newStyleBoldTahomaSize9Yellow;
                                    break;

                            }
                        }
                        else
                        {
                            // Bold without fill: the same type mapping, onto the unfilled bold
                            // styles.
                            switch (objectReport.TipObjekta)
                            {
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextInfoBold1:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newBoldStyleTahomaSize9Num2;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextInfoBold2:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newBoldStyleTahomaSize9Num3;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextTotalnoBold1:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newBoldStyleTahomaSize9Center;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextTotalnoBold2:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newStyleBoldTahomaSize12Center;
                                    break;
                                default:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newBoldStyleRegularTahomaSize9;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Regular weight with fill: the same type mapping, onto the regular yellow
                        // styles.
                        if (objectReport.ImaBackColor)
                        {
                            switch (objectReport.TipObjekta)
                            {

                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextInfoBold1:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newStyleRegularTahomaSize9NumYellow2;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextInfoBold2:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newStyleRegularTahomaSize9NumYellow3;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextTotalnoBold1:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newStyleRegularTahomaSize9YellowCenter;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextTotalnoBold2:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newStyleRegularTahomaSize12YellowCenter;
                                    break;
                                default:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newStyleRegularTahomaSize9Yellow;
                                    break;

                            }
                        }
                        else
                        {
                            // Regular weight without fill: the plain nine-point style is the
                            // fallback for every other object type.
                            switch (objectReport.TipObjekta)
                            {
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextInfoBold1:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newStyleRegularTahomaSize9Num2;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextInfoBold2:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newStyleRegularTahomaSize9Num3;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextTotalnoBold1:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newStyleRegularTahomaSize9Center;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TextTotalnoBold2:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newStyleRegularTahomaSize12Center;
                                    break;
                                default:
                                    sheet[objectReport.DocumentRow - 1, objectReport.DocumentCol - 1].Style = newStyleRegularTahomaSize9;
                                    break;
                            }
                        }
                    }

                    #endregion
                }
                // Merges are added only after every object of the sheet is written, so each range
                // reflects all the extensions made above. Example: a valued range with Y = 2, OdX
                // = 1 and DoX = 3 becomes XLCellRange(2, 2, 1, 3), which is row 3, columns B to D.
                foreach (MergeovanaCelija nizTrenutna in nizMgCelik)
                {
                    MergeovanaCelija nizTrenutnaKonkretna = (MergeovanaCelija)nizTrenutna;
                    XLCellRange xlxr = new XLCellRange(nizTrenutnaKonkretna.Y, nizTrenutnaKonkretna.Y, nizTrenutnaKonkretna.OdX, nizTrenutnaKonkretna.DoX);
                    xlBook.Sheets[pomocniIndex - 1].MergedCells.Add(xlxr);
                }
                // Called once per sheet, after the merges are in place, with the shared culture
                // and the row recorded above (0 when none was recorded).
                AutoSizeColumns(sheet, ci, intRowForAutofit);

                // pomocniIndex already counts this sheet, so a sheet is added only when another
                // input sheet follows, and the next pass reaches it at Sheets[pomocniIndex]. No
                // extra sheet is appended after the last input sheet.
                if (pomocniIndex < sheets.Count)
                {
                    xlBook.Sheets.Add();
                }
            }

            // The dialog is disposed in the finally block below on every path, including the early
            // returns after a failed save.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            try
            {
                string koncnaPutanja = String.Empty;
                // The dialog opens in the user's documents folder.
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // ForsiramXLSX limits the choice to .xlsx; otherwise .xls is offered as well.
                // FilterIndex 1 preselects .xlsx in both cases.
                if (!ForsiramXLSX)
                    saveFileDialog.Filter = "Excel 2010|*.xlsx|Excel|*.xls";
                else
                    saveFileDialog.Filter = "Excel 2010|*.xlsx";
                saveFileDialog.FilterIndex = 1;

                // Cancelling the dialog ends the export without a message, and the built book is
                // not saved.
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        koncnaPutanja = saveFileDialog.FileName;
                        xlBook.Save(koncnaPutanja);
                    }
                    catch (Exception exc)
                    {
                        // Only this exact message text maps to the message with code 6829; any
                        // other wording, including the same failure with different text, falls
                        // through to the raw exception message. Both paths return, so the open
                        // prompt is not offered after a failed save.
                        if (exc.Message == "Failed to create storage file.")
                        {
                            Albeno.Windows.Controls.GalromexDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                            return;
                        }
                        Albeno.Windows.Controls.GalromexDialogs.PorukaDlg.PrikaziGresku(exc.Message);
                        return;
                    }

                    // Asks whether to open the saved file. The question joins the texts of
                    // messages 4389 and 7157 with a line break.
                    DialogResult dlgResultOpenYesNo =
                        Albeno.Windows.Controls.GalromexDialogs.PorukaDlg.PrikaziDialogPitanjeDaNe(
                            BazneKlase.BazneFunkcije.dajTextPoruke("4389") + "\n" +
                            BazneKlase.BazneFunkcije.dajTextPoruke("7157"), true);
                    if (dlgResultOpenYesNo == DialogResult.Yes)
                    {
                        try
                        {
                            // Opens the file at the path just saved. A failure here is reported as
                            // message 625 followed by the exception text and does not undo the
                            // save.
                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(koncnaPutanja);
                        }
                        catch (Exception exc)
                        {
                            Albeno.Windows.Controls.GalromexDialogs.PorukaDlg.PrikaziGresku(BazneKlase.BazneFunkcije.dajTextPoruke("625") + "\n" + exc.Message);
                        }
                    }
                }
            }
            finally
            {
                saveFileDialog.Dispose();
            }
        }
    }
}
