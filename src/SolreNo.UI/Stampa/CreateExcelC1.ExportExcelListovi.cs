/*
 * Builds a C1 Excel workbook from an ExcelSheetsCollection, one worksheet per document, and then
 * lets the user save it through a file dialog. For each sheet it raises EpOnBeforeExportExcel so
 * subscribers can change margins and orientation. It can also write a three-row header, then
 * copies every ExcelDocumentObject into its cell and picks one of a set of pre-built styles from
 * the object's bold flag, background flag and type. Horizontal merge ranges are collected while
 * cells are written and applied once the sheet is complete, and then the columns are sized. The
 * string-returning ExportExcel yields the saved path or an empty string, and the three-argument
 * overload uses that result to decide whether to offer opening the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using C1.C1Excel;
using BibliotekaKlasa.Kolekcije;
using BazneKlase.EpUtil;
using Albeno.Init;
using Albeno.Windows.Controls.HubieDialogs;
using System.Drawing;
using System.Linq;
using System.Diagnostics;
using BazneKlase;


namespace SolreNo.UI.Stampa
{
    public partial class CreateExcelC1
    {

        /// <summary>
        /// occurs when exporting to excel starts 
        /// </summary>
        public static event EpOnBeforeExportExcelEventHandler EpOnBeforeExportExcel;

        /// <summary>
        /// Raises EpOnBeforeExportExcel with the given arguments. ExportExcel calls it once per
        /// sheet and reads Handled, the margins and the orientation back from the same object
        /// afterwards, so handlers report changes by setting properties on e.
        /// </summary>
        public static void OnEpOnBeforeExportExcel(EpOnBeforeExportExcelEventArgs e)
        {
            // The null check skips raising when nothing is subscribed, because invoking a null
            // delegate would throw.
            if (EpOnBeforeExportExcel != null)
                EpOnBeforeExportExcel(e);
        }


        /// <summary>
        /// occurs when the header of report begins to be exported 
        /// </summary>
        public static event EpOnFormatDataHeaderEventHandler EpOnFormatDataHeader;

        /// <summary>
        /// Raises EpOnFormatDataHeader the same way as OnEpOnBeforeExportExcel, and does nothing
        /// when there are no subscribers.
        /// </summary>
        public static void OnEpOnFormatDataHeader(EpOnFormatDataHeaderEventArgs e)
        {
            if (EpOnFormatDataHeader != null)
                EpOnFormatDataHeader(e);
        } 


        /// <summary>
        /// Creates a Tahoma style bound to the given book, with the given size, colour, weight and
        /// horizontal alignment, and always centres it vertically. A Poravnanje value other than
        /// Desno, Levo or Sredina leaves the horizontal alignment at the style's default.
        /// </summary>
        public static XLStyle stilCelijeDetalja(C1XLBook c1XLBook1,Color boja,int decimale,bool boldovano,CreateExcelC1.Poravnanje poravnanje,int visinaFonta)
        {
            XLStyle sStil = new XLStyle(c1XLBook1);
       
            sStil.Font = new System.Drawing.Font("Tahoma", visinaFonta, boldovano ? FontStyle.Bold : FontStyle.Regular);
            sStil.ForeColor = boja;
            switch (poravnanje)
            {
                case Poravnanje.Desno:
                    sStil.AlignHorz = XLAlignHorzEnum.Right;
                    break;
                case Poravnanje.Levo:
                    sStil.AlignHorz = XLAlignHorzEnum.Left;
                    break;
                case Poravnanje.Sredina:
                    sStil.AlignHorz = XLAlignHorzEnum.Center;
                    break;
                default:
                    break;
            }
            sStil.AlignVert = XLAlignVertEnum.Center;
            // Only a positive decimale count sets a number format, so zero or a negative count
            // leaves the format unset. The format is "#0." followed by one zero per decimal:
            // decimale = 3 gives "#0.000", which shows 2.5 as 2.500.
            if (decimale >= 1)
            {
                string strDec = "#0.";
                for (int i = 0; i < decimale; i++)
                {
                    strDec = strDec + "0";
                }
                sStil.Format = strDec;
            }
            return sStil;
        }
        /// <summary>
        /// Returns the full path the workbook was saved to, or an empty string when the user
        /// cancels or the save fails. Callers test the length of the result to tell these cases
        /// apart.
        /// </summary>
        public static string ExportExcel( ExcelSheetsCollection sheets,bool isHeaderReport)
        {
            System.Globalization.CultureInfo culturalInfo;
            // The culture is only used when sizing columns. If the active language's culture name
            // is not recognised, GetCultureInfo throws and the catch falls back to sr-Latn-CS.
            try
            {
                culturalInfo =System.Globalization.CultureInfo.GetCultureInfo(AktivanJezik.Jezik.NazivKulture);

            }
            catch
            {
                culturalInfo = System.Globalization.CultureInfo.GetCultureInfo("sr-Latn-CS");
            }

            // Sheet is the index of the worksheet being filled. It is advanced right after the
            // sheet is named, so later code in the loop refers to the current sheet as Sheet - 1.
            int Sheet = 0;
            C1XLBook c1XLBook1 = new C1XLBook();
            c1XLBook1.CompatibilityMode = CompatibilityMode.Excel8;
            // The styles built from here to the loop are created once, against this book, and
            // shared by every cell of every sheet. Detalj3Poz cells receive 12-point centred
            // styles, while every other object type receives a 9-point style.
            XLStyle xlstyle1 = new XLStyle(c1XLBook1);
           

            xlstyle1.Font = new System.Drawing.Font("Tahoma", 12F, FontStyle.Bold);
            xlstyle1.ForeColor = Color.Black;

            XLStyle xlstyle27c = new XLStyle(c1XLBook1);


            xlstyle27c.Font = new System.Drawing.Font("Tahoma", 12F, FontStyle.Bold);
            xlstyle27c.ForeColor = Color.Black;

            xlstyle27c.AlignHorz = XLAlignHorzEnum.Center;
          
            //normalno 
            XLStyle xlstyle4 = new XLStyle(c1XLBook1);

            XLStyle xlstyle4c = new XLStyle(c1XLBook1);


            xlstyle4.Font = new System.Drawing.Font("Tahoma", 12F, FontStyle.Regular);
            xlstyle4.ForeColor = Color.Black; ;

            xlstyle4c.Font = new System.Drawing.Font("Tahoma", 12F, FontStyle.Regular);
            xlstyle4c.ForeColor = Color.Black; ;

            xlstyle4c.AlignHorz = XLAlignHorzEnum.Center;

            //sa backrpund boja
            XLStyle xlstyle3 = new XLStyle(c1XLBook1); XLStyle xlstyle3c = new XLStyle(c1XLBook1);

            xlstyle3.Font = new System.Drawing.Font("Tahoma", 12F, FontStyle.Regular);
            xlstyle3.ForeColor = Color.Black;
            // The fill colour plus thin borders on all four sides is what sets the background
            // variants apart. The same fill and border pattern is repeated in every background
            // style below.
            xlstyle3.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle3.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle3.BorderTop = XLLineStyleEnum.Thin;
            xlstyle3.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle3.BorderRight = XLLineStyleEnum.Thin;

            xlstyle3c.Font = new System.Drawing.Font("Tahoma", 12F, FontStyle.Regular);
            xlstyle3c.ForeColor = Color.Black;
            xlstyle3c.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle3c.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle3c.BorderTop = XLLineStyleEnum.Thin;
            xlstyle3c.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle3c.BorderRight = XLLineStyleEnum.Thin;
            xlstyle3c.AlignHorz = XLAlignHorzEnum.Center;

            //sa backrpund boja
            XLStyle xlstyle3b = new XLStyle(c1XLBook1); XLStyle xlstyle3cb = new XLStyle(c1XLBook1);

            xlstyle3b.Font = new System.Drawing.Font("Tahoma", 12F, FontStyle.Bold);
            xlstyle3b.ForeColor = Color.Black;
            xlstyle3b.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle3b.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle3b.BorderTop = XLLineStyleEnum.Thin;
            xlstyle3b.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle3b.BorderRight = XLLineStyleEnum.Thin;

            xlstyle3cb.Font = new System.Drawing.Font("Tahoma", 12F, FontStyle.Bold);
            xlstyle3cb.ForeColor = Color.Black;
            xlstyle3cb.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle3cb.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle3cb.BorderTop = XLLineStyleEnum.Thin;
            xlstyle3cb.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle3cb.BorderRight = XLLineStyleEnum.Thin;
            xlstyle3cb.AlignHorz = XLAlignHorzEnum.Center;

            //boldovano  detalji
            XLStyle xlstyle1d = new XLStyle(c1XLBook1);
        
            xlstyle1d.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Bold);
            xlstyle1d.ForeColor = Color.Black;

            XLStyle xlstyle1cd = new XLStyle(c1XLBook1);
            
            xlstyle1cd.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Bold);
            xlstyle1cd.ForeColor = Color.Black;

            xlstyle1cd.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle xlstyle1cdd = new XLStyle(c1XLBook1);

            xlstyle1cdd.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Bold);
            xlstyle1cdd.ForeColor = Color.Black;

            xlstyle1cdd.AlignHorz = XLAlignHorzEnum.Right;
            // "0.00" shows two decimal places. This right-aligned bold style goes to Cena cells
            // without background.
            xlstyle1cdd.Format = "0.00";

            XLStyle xlstyle1cddt = new XLStyle(c1XLBook1);

            xlstyle1cddt.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Bold);
            xlstyle1cddt.ForeColor = Color.Black;

            xlstyle1cddt.AlignHorz = XLAlignHorzEnum.Right;
            // Three decimal places, for Kolicina cells that are bold and have no background.
            xlstyle1cddt.Format = "0.000";




            //normalno
            XLStyle xlstyle1dd = new XLStyle(c1XLBook1);

            xlstyle1dd.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular);
            xlstyle1dd.ForeColor = Color.Black;

            XLStyle xlstyle1dc = new XLStyle(c1XLBook1);

            xlstyle1dc.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular);
            xlstyle1dc.ForeColor = Color.Black;

            xlstyle1dc.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle xlstyle1cddd = new XLStyle(c1XLBook1);

            xlstyle1cddd.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular);
            xlstyle1cddd.ForeColor = Color.Black;

            xlstyle1cddd.AlignHorz = XLAlignHorzEnum.Right;
            // Regular-weight counterpart of xlstyle1cdd, used for Cena cells with neither bold nor
            // background.
            xlstyle1cddd.Format = "0.00";


            XLStyle xlstyle1cddtz = new XLStyle(c1XLBook1);

            xlstyle1cddtz.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular);
            xlstyle1cddtz.ForeColor = Color.Black;

            xlstyle1cddtz.AlignHorz = XLAlignHorzEnum.Right;
            // Regular-weight counterpart of xlstyle1cddt, used for Kolicina cells with neither
            // bold nor background.
            xlstyle1cddtz.Format = "0.000";


            //sa bgrnd boja
            XLStyle xlstyle2 = new XLStyle(c1XLBook1);

            xlstyle2.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Bold);
            xlstyle2.ForeColor = Color.Black;
            xlstyle2.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle2.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle2.BorderTop = XLLineStyleEnum.Thin;
            xlstyle2.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle2.BorderRight = XLLineStyleEnum.Thin;

            XLStyle xlstyle2c = new XLStyle(c1XLBook1);

            xlstyle2c.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Bold);
            xlstyle2c.ForeColor = Color.Black;
            xlstyle2c.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle2c.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle2c.BorderTop = XLLineStyleEnum.Thin;
            xlstyle2c.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle2c.BorderRight = XLLineStyleEnum.Thin;
            xlstyle2c.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle xlstyle2cd = new XLStyle(c1XLBook1);

            xlstyle2cd.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Bold);
            xlstyle2cd.ForeColor = Color.Black;
            xlstyle2cd.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle2cd.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle2cd.BorderTop = XLLineStyleEnum.Thin;
            xlstyle2cd.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle2cd.BorderRight = XLLineStyleEnum.Thin;
            xlstyle2cd.AlignHorz = XLAlignHorzEnum.Right;
            // Bold Cena cells with background get this two-decimal style.
            xlstyle2cd.Format = "0.00"; ;


            XLStyle xlstyle2cdd = new XLStyle(c1XLBook1);

            xlstyle2cdd.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Bold);
            xlstyle2cdd.ForeColor = Color.Black;
            xlstyle2cdd.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle2cdd.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle2cdd.BorderTop = XLLineStyleEnum.Thin;
            xlstyle2cdd.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle2cdd.BorderRight = XLLineStyleEnum.Thin;
            xlstyle2cdd.AlignHorz = XLAlignHorzEnum.Right;
            // Bold Kolicina cells with background get this three-decimal style.
            xlstyle2cdd.Format = "0.000"; ;

            //sa bgrnd boja
            XLStyle xlstyle2b = new XLStyle(c1XLBook1);

            xlstyle2b.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular);
            xlstyle2b.ForeColor = Color.Black;
            xlstyle2b.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle2b.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle2b.BorderTop = XLLineStyleEnum.Thin;
            xlstyle2b.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle2b.BorderRight = XLLineStyleEnum.Thin;

            XLStyle xlstyle2cb = new XLStyle(c1XLBook1);

            xlstyle2cb.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular);
            xlstyle2cb.ForeColor = Color.Black;
            xlstyle2cb.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle2cb.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle2cb.BorderTop = XLLineStyleEnum.Thin;
            xlstyle2cb.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle2cb.BorderRight = XLLineStyleEnum.Thin;
            xlstyle2cb.AlignHorz = XLAlignHorzEnum.Center;


            XLStyle xlstyle2cdb = new XLStyle(c1XLBook1);

            xlstyle2cdb.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular);
            xlstyle2cdb.ForeColor = Color.Black;
            xlstyle2cdb.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle2cdb.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle2cdb.BorderTop = XLLineStyleEnum.Thin;
            xlstyle2cdb.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle2cdb.BorderRight = XLLineStyleEnum.Thin;
            xlstyle2cdb.AlignHorz = XLAlignHorzEnum.Right;
            // Regular-weight Cena cells with background get this two-decimal style.
            xlstyle2cdb.Format = "0.00";

            XLStyle xlstyle2cddb = new XLStyle(c1XLBook1);

            xlstyle2cddb.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular);
            xlstyle2cddb.ForeColor = Color.Black;
            xlstyle2cddb.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle2cddb.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle2cddb.BorderTop = XLLineStyleEnum.Thin;
            xlstyle2cddb.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle2cddb.BorderRight = XLLineStyleEnum.Thin;
            xlstyle2cddb.AlignHorz = XLAlignHorzEnum.Right;
            // Regular-weight Kolicina cells with background get this three-decimal style.
            xlstyle2cddb.Format = "0.000";


            // pom ends up as the zero-based row of the last bold, background Detalj or Detalj3Poz
            // element on the sheet, or 0 when there is none. It is reset for each sheet and handed
            // to AutoSizeColumns with that sheet.
            int pom = 0;
            foreach (ExcelDocumentCollection document in sheets)
            {
                // celije holds merge ranges anchored on a cell that has a value, and only these
                // ranges are merged once the sheet is written.
                LinkedList<MergeovanaCelija> celije = new LinkedList<MergeovanaCelija>();

                // celijeNaSvojoPozi holds runs of empty merge cells not yet attached to a valued
                // cell. A run that is never joined to a valued range is not merged.
                LinkedList<MergeovanaCelija> celijeNaSvojoPozi = new LinkedList<MergeovanaCelija>();


                // The loop reads Sheets[Sheet] before it has added any sheet. The first document
                // therefore uses the sheet the new book was created with, and each later document
                // uses the sheet added at the end of the previous iteration.
                XLSheet sheet1 = c1XLBook1.Sheets[Sheet];
                #region MyRegion
                    // The event arguments carry the sheet index and the sheet's current margins
                    // and orientation, so a handler that sets Handled without changing values
                    // writes back the same settings.
                    EpOnBeforeExportExcelEventArgs ep = new EpOnBeforeExportExcelEventArgs(Sheet, sheet1.PrintSettings.MarginTop, sheet1.PrintSettings.MarginBottom, sheet1.PrintSettings.MarginLeft, sheet1.PrintSettings.MarginRight, sheet1.PrintSettings.Landscape, false);

                    try
                    {
                        // An exception thrown by a handler is caught and its message discarded, so
                        // one failing subscriber does not stop the export.
                        OnEpOnBeforeExportExcel(ep);
                    }
                    catch (Exception ex)
                    {
                        string s = ex.Message;
                    }

                    try
                    {
                        // Print settings change only when a handler set Handled; otherwise the
                        // values in ep are ignored. Any error while applying them is swallowed,
                        // and the sheet keeps its previous settings.
                        if (ep.Handled)
                        {
                            sheet1.PrintSettings.MarginTop = ep.MarginTop;
                            sheet1.PrintSettings.MarginBottom = ep.MarginBottom;
                            sheet1.PrintSettings.MarginLeft = ep.MarginLeft;
                            sheet1.PrintSettings.MarginRight = ep.MarginRight;
                            sheet1.PrintSettings.Landscape = ep.Landscape;

                        }
                    }
                    catch { } 
               #endregion

                sheet1.Name = document.SheetName; ;

                // Incremented here so that Sheet - 1 names the current sheet below, and so that
                // Sheet < sheets.Count at the end tells whether another document follows.
                Sheet = Sheet + 1;

                // For header reports, rows 0 to 2 are each merged across columns 0 to 7 and filled
                // from Setuj.pNazivAktivnogPreduzeca, pAdresaAktivnogPreduzeca and
                // pMestoAktivnogPreduzeca, trimmed. Any exception is swallowed and the sheet is
                // exported without this block. Elements whose DocumentRow is 1 to 3 write into
                // these same rows.
                if (isHeaderReport)
                {
                    try
                    {
                        XLCellRange range1 = new XLCellRange(0, 0, 0, 7);
                        c1XLBook1.Sheets[Sheet - 1].MergedCells.Add(range1);

                        XLCellRange range1a = new XLCellRange(1, 1, 0, 7);
                        c1XLBook1.Sheets[Sheet - 1].MergedCells.Add(range1a);

                        XLCellRange range1b = new XLCellRange(2, 2, 0, 7);
                        c1XLBook1.Sheets[Sheet - 1].MergedCells.Add(range1b);

                        sheet1[0, 0].Value = BazneKlase.Setuj.pNazivAktivnogPreduzeca.Trim();
                        sheet1[1, 0].Value = BazneKlase.Setuj.pAdresaAktivnogPreduzeca.Trim();
                        sheet1[2, 0].Value = BazneKlase.Setuj.pMestoAktivnogPreduzeca.Trim();
                    }
                    catch { }
                } 

              

                    pom = 0;

                foreach (ExcelDocumentObject elementDocumenta in document)
                {
                    // DocumentRow and DocumentCol are one-based, so an element at row 1, column 1
                    // lands in cell [0, 0].
                    sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Value = elementDocumenta.Value;

                    // Merge handling builds horizontal ranges within one row. MergeovanaCelija is
                    // constructed with start column, end column and row, all zero-based.
                    if (elementDocumenta.DaLiMerge)
                    {
                        // A non-empty value starts a new valued range one cell wide. A pending
                        // empty run on the same row is absorbed if it starts just right of the
                        // cell (its OdX equals DocumentCol) or ends just left of it. Example:
                        // empties at DocumentCol 2 and 3 on DocumentRow 5 form pending run 1..2 on
                        // row 4. A value at DocumentCol 4 then starts 3..3, finds 2 + 1 == 3, and
                        // becomes 1..3.
                        if (elementDocumenta.Value != null && elementDocumenta.Value != "")
                        {
                            MergeovanaCelija mergeovanaCelija = new MergeovanaCelija(elementDocumenta.DocumentCol-1, elementDocumenta.DocumentCol-1, elementDocumenta.DocumentRow -1, elementDocumenta.Value.ToString());

                            if (celijeNaSvojoPozi.Count > 0)
                            {
                                foreach (MergeovanaCelija mergeovanaCelija1 in celijeNaSvojoPozi)
                                {
                                    if (mergeovanaCelija1.OdX == elementDocumenta.DocumentCol && mergeovanaCelija1.Y == elementDocumenta.DocumentRow - 1)
                                    {
                                        mergeovanaCelija.DoX = mergeovanaCelija1.DoX;
                                        celijeNaSvojoPozi.Remove(mergeovanaCelija1);
                                        // Leaving the loop right after Remove matters, because
                                        // continuing to enumerate a LinkedList after it changes
                                        // throws InvalidOperationException.
                                        break;
                                    }
                                    else if (mergeovanaCelija1.DoX + 1 == elementDocumenta.DocumentCol - 1 && mergeovanaCelija1.Y == elementDocumenta.DocumentRow - 1)
                                    {
                                        mergeovanaCelija.OdX = mergeovanaCelija1.OdX;
                                        celijeNaSvojoPozi.Remove(mergeovanaCelija1);
                                        break;
                                    }
                                }
                            }
                            celije.AddLast(mergeovanaCelija);
                        }
                        else
                        {
                            // An empty merge cell first tries to extend a valued range on the same
                            // row. The range grows one column left if it starts just right of this
                            // cell, or one column right if it ends just left of it. Example: a
                            // value at DocumentCol 2 gives 1..1, and empties at DocumentCol 3 and
                            // 4 then make it 1..2 and 1..3. Only the first matching range is
                            // extended.
                            bool BioDodat = false;

                            if (celije.Count > 0)
                            {

                                foreach (MergeovanaCelija mergeovanaCelija2 in celije)
                                {
                                    if (mergeovanaCelija2.OdX == elementDocumenta.DocumentCol && mergeovanaCelija2.Y == elementDocumenta.DocumentRow - 1)
                                    {
                                        mergeovanaCelija2.OdX = mergeovanaCelija2.OdX - 1;
                                        BioDodat = true;
                                        break;
                                    }
                                    else if (mergeovanaCelija2.DoX + 1 == elementDocumenta.DocumentCol - 1 && mergeovanaCelija2.Y == elementDocumenta.DocumentRow - 1)
                                    {
                                        mergeovanaCelija2.DoX = mergeovanaCelija2.DoX + 1;
                                        BioDodat = true;
                                        break;
                                    }
                                }
                            }

                            // If no valued range is adjacent, the cell tries to extend a pending
                            // run the same way. If none is adjacent either, it starts a new
                            // one-cell pending run with empty text. A row of empty merge cells
                            // with no value next to it is therefore left unmerged.
                            if(!BioDodat  )
                            {
                                if (celijeNaSvojoPozi.Count > 0)
                                {

                                    foreach (MergeovanaCelija mergeovanaCelija2 in celijeNaSvojoPozi)
                                    {
                                        if (mergeovanaCelija2.OdX == elementDocumenta.DocumentCol && mergeovanaCelija2.Y == elementDocumenta.DocumentRow - 1)
                                        {
                                            mergeovanaCelija2.OdX = mergeovanaCelija2.OdX - 1;
                                            BioDodat = true;
                                            break;
                                        }
                                        else if (mergeovanaCelija2.DoX + 1 == elementDocumenta.DocumentCol - 1 && mergeovanaCelija2.Y == elementDocumenta.DocumentRow - 1)
                                        {
                                            mergeovanaCelija2.DoX = mergeovanaCelija2.DoX + 1;
                                            BioDodat = true;
                                            break;
                                        }
                                    }
                                }

                                if (!BioDodat)
                                {
                                    MergeovanaCelija mergeovanaCelija1 = new MergeovanaCelija(elementDocumenta.DocumentCol -1, elementDocumenta.DocumentCol -1, elementDocumenta.DocumentRow - 1, "");
                                    celijeNaSvojoPozi.AddLast(mergeovanaCelija1);
                                }
                            }
                        }
                    }

                    // The style comes from three inputs. FontBold picks bold or regular, and
                    // ImaBackColor picks the filled, bordered variants. TipObjekta picks the
                    // layout: Cena is right-aligned with two decimals, Kolicina right-aligned with
                    // three, Detalj centred, Detalj3Poz centred in 12 point, and any other type
                    // keeps the default alignment. Assigning Style replaces whatever style the
                    // cell had.
                    if (elementDocumenta.FontBold)
                    {
                        if (elementDocumenta.ImaBackColor)
                        {
                            switch (elementDocumenta.TipObjekta )
                            {
                                case ExcelObjectType.Cena:
                                    sheet1[elementDocumenta.DocumentRow -1, elementDocumenta.DocumentCol -1].Style = xlstyle2cd; //Cena
                                    break;
                                case ExcelObjectType.Kolicina:
                                    sheet1[elementDocumenta.DocumentRow -1, elementDocumenta.DocumentCol -1].Style = xlstyle2cdd; //3 decimale
                                    break;
                                case ExcelObjectType.Detalj:
                                    // pom is recorded only in this bold-with-background branch,
                                    // for Detalj and Detalj3Poz; the other branches leave it
                                    // unchanged.
                                    pom = elementDocumenta.DocumentRow-1;
                                    sheet1[elementDocumenta.DocumentRow -1, elementDocumenta.DocumentCol -1].Style = xlstyle2c;
                                    break;
                                case ExcelObjectType.Detalj3Poz:
                                    pom = elementDocumenta.DocumentRow - 1;
                                      sheet1[elementDocumenta.DocumentRow -1, elementDocumenta.DocumentCol -1].Style = xlstyle3cb;
                                 break;
                                default:

                              sheet1[elementDocumenta.DocumentRow -1, elementDocumenta.DocumentCol -1].Style = xlstyle2;
                              break;

                            }

                         }
                        else
                        {

                              switch (elementDocumenta.TipObjekta)
                              {
                                 case ExcelObjectType.Cena:
                                        sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle1cdd; //Cena
                               break;
                            case ExcelObjectType.Kolicina:
                                        sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle1cddt; //3 decimale
                             break;
                                case ExcelObjectType.Detalj:
                                        sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle1cd;
                                     break;
                                case ExcelObjectType.Detalj3Poz:
                                        sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle27c;
                                     break;
                                default:

                                      sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle1d;
                                    break;

                                }
                        }


                    }
                    else
                    {
                        if (elementDocumenta.ImaBackColor)
                        {
                            switch (elementDocumenta.TipObjekta)
                            {
                                case ExcelObjectType.Cena:
                                    sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle2cdb; //Cena
                                    break;
                                case ExcelObjectType.Kolicina:
                                    sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle2cddb; //3 decimale

                                    break;
                                case ExcelObjectType.Detalj:

                                    sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle2cb;
                                    break;
                                case ExcelObjectType.Detalj3Poz:

                                    sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle3c;
                                    break;
                                default:

                                    sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle2b;
                                    break;

                            }

                        }
                        else
                        {

                             switch (elementDocumenta.TipObjekta)
                            {
                                case ExcelObjectType.Cena:
                                        sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle1cddd; //Cena
                                  break;
                            case ExcelObjectType.Kolicina:
                                       sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle1cddtz; //3 decimale
                                break;
                                case ExcelObjectType.Detalj:

                                    sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle1dc;
                                    break;
                                case ExcelObjectType.Detalj3Poz:

                                    sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle4c;
                                    break;
                                default:

                                   sheet1[elementDocumenta.DocumentRow - 1, elementDocumenta.DocumentCol - 1].Style = xlstyle1dd;
                                     break;

                                }
                        }
                    }
                }


                // Ranges are merged only after every element of the sheet is written, because a
                // range can still grow as later elements arrive. Each range becomes a one-row
                // XLCellRange from OdX to DoX, and a valued merge cell with no neighbours still
                // yields a one-cell range.
                foreach (MergeovanaCelija mergeovanaCelija in celije)
                {

                    XLCellRange range1 = new XLCellRange(mergeovanaCelija.Y, mergeovanaCelija.Y, mergeovanaCelija.OdX, mergeovanaCelija.DoX);
                    c1XLBook1.Sheets[Sheet - 1].MergedCells.Add(range1);
                }


                // Sizes the finished sheet's columns using the culture chosen above and the row
                // recorded in pom.
                AutoSizeColumns(sheet1, culturalInfo, pom);

                    // A new sheet is added only when another document follows, so the book ends
                    // with one sheet per document. With an empty collection the loop never runs,
                    // and the book keeps the sheet it was created with.
                    if (Sheet < sheets.Count)
                    {
                        c1XLBook1.Sheets.Add(); ;
                    }
            }

            // The dialog opens in the user's personal folder. With ForsiramXLSX set only .xlsx is
            // offered; otherwise .xls is a second choice. FilterIndex is one-based, so 1
            // preselects the .xlsx entry.
            SaveFileDialog sfd = new SaveFileDialog();
            try
            {
                sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                if (!CreateExcelC1.ForsiramXLSX)
                {
                    sfd.Filter = "Excel 2010|*.xlsx|Excel|*.xls";

                }
                else
                {
                    sfd.Filter = "Excel 2010|*.xlsx";
                }
                sfd.FilterIndex = 1;

                // Cancelling the dialog returns an empty string without saving.
                if (sfd.ShowDialog() == DialogResult.OK)
                {

                
                    try
                    {
                        c1XLBook1.Save(sfd.FileName);
                    }
                    catch (Exception Ex)
                    {

                        // Save errors are told apart by exact exception message text. That one
                        // message shows the looked-up message 6829 as information, and any other
                        // shows the raw message as an error. Either way, the empty return tells
                        // the caller nothing was saved.
                        if (Ex.Message == "Failed to create storage file.")
                        {
                            PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                            return "";
                        }
                        else
                        {
                            PorukaDlg.PrikaziGresku(Ex.Message);
                            return "";
                        }
                    }
                    // On success a confirmation is shown from looked-up message texts, and the
                    // chosen path is returned.
                    EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.OK, EpMessageBoxIcon.Information);
                    return sfd.FileName;
                }
                else
                {
                    return "";
                }
            }
            finally
            {
                // Disposing in finally releases the dialog on every return path, including the
                // returns inside the catch.
                sfd.Dispose();
            }


        }

        #region Export to Excel 15pix
        /// <summary>
        /// Exports the workbook first. Only when daLiSePodize is true and a file was actually saved
        /// (the path is non-empty) does it ask a yes/no question with message 6915, and only on Yes
        /// is the path passed to EpAplUtilities.EpH_OtvoriDokument.
        /// </summary>
        public static void ExportExcel(ExcelSheetsCollection sheets,bool isHeaderReport,bool daLiSePodize)
        {
            string adress =    ExportExcel(sheets, isHeaderReport);

            if (daLiSePodize && adress.Length > 0)
            {
                if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                {
                    BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(adress);
                }
            }
         
        }
     

        public static void ExportExcel(string HeaderTopic, bool isHeaderReport, DataTable Header, DataTable HeaderDetails, DataTable Details, DataTable Footer, string SheetName)
        {
            // Forwards with a null Summary; the cast gives the null argument the DataSet type of
            // that parameter.
            ExportExcel(HeaderTopic, isHeaderReport, Header, HeaderDetails, Details, Footer, (DataSet)null, SheetName);
        }

        //dodat za summary u pdf
        public static void ExportExcel(string HeaderTopic, bool isHeaderReport, DataTable Header, DataTable HeaderDetails, DataTable Details, DataTable Footer, DataSet Summary,  string SheetName)
        {
            // Forwards with daLiFarbamNegativne set to false.
            ExportExcel(HeaderTopic, isHeaderReport, Header, HeaderDetails, Details, Footer, Summary, false, SheetName);
        }

        public static void ExportExcel(string HeaderTopic, bool isHeaderReport, DataTable Header, DataTable HeaderDetails, DataTable Details, DataTable Footer, DataSet Summary, bool daLiFarbamNegativne, string SheetName)
        {
            // Forwards with null subheaderi and subfooteri.
            ExportExcel(HeaderTopic, isHeaderReport, Header, HeaderDetails, Details, Footer, Summary, daLiFarbamNegativne, null, null, SheetName);
        }

        public static void ExportExcel(string HeaderTopic, bool isHeaderReport, DataTable Header, DataTable HeaderDetails, DataTable Details, DataTable Footer, DataSet Summary, bool daLiFarbamNegativne, DataTable subheaderi,DataTable subfooteri, string SheetName)
        {
            // Forwards every argument unchanged, adding false as the last argument.
            ExportExcel(HeaderTopic, isHeaderReport, Header, HeaderDetails, Details, Footer, Summary, daLiFarbamNegativne, subheaderi, subfooteri, SheetName, false);
        } 
        #endregion
    }



}
