/*
 * Builds a C1 Excel workbook with one worksheet per entry in the given sheet collection, saves it
 * to a file the user picks, and can then open it. Each worksheet runs a before-export event that
 * may change its print margins and orientation. Next come an optional three-row company header,
 * every cell's value and style, and horizontal merge ranges assembled from cells flagged for
 * merging. Column widths are then measured from the cell text. The styles are created once on the
 * same book and shared by all sheets; the merges must exist before the width pass, because that
 * pass skips merged cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BibliotekaKlasa.Kolekcije;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using C1.C1Excel;
using System.Diagnostics;
using System.Drawing;
using Albeno;
using Albeno.Windows.Controls.GalromexDialogs;
using Albeno.Init;
using Process = System.Diagnostics.Process;
using ListSortDirection = System.ComponentModel.ListSortDirection;
using BazneKlase;
using BazneKlase.EpUtil;

namespace SolreNo.UI.Stampa
{
    public partial class CreateExcelC1
    {
        /// <summary>
        /// Each item in sheets becomes one worksheet named by its SheetName. columnWidths is read
        /// by 0-based column index as a minimum pixel width, so it needs an entry for every column
        /// index that has a measured, unmerged value. When isHeaderReport is true, rows 0–2 of
        /// every sheet get the company header.
        /// </summary>
        public static void ExportExcel(ExcelSheetsCollection sheets, bool isHeaderReport, List<int> columnWidths)
        {
            // This culture is used only when formatting numeric values to measure column widths,
            // so it affects widths but not stored values.
            System.Globalization.CultureInfo cultureInfo;
            
            try
            {
                // If the active language's culture name cannot be resolved, GetCultureInfo throws,
                // and the catch falls back to a fixed Serbian Latin culture.
                cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(AktivanJezik.Jezik.NazivKulture);
            }
            catch
            {
                cultureInfo = System.Globalization.CultureInfo.GetCultureInfo("sr-Latn-CS");
            }
            int docIndex = -1;
            // Apply a style.
            C1XLBook b = new C1XLBook();

            // Every style is built against book b so that cells of any sheet in this book can use
            // it. Within a group, the suffixed variants differ only in alignment and number
            // format: centered, or right-aligned with a two- or three-decimal format.
            C1.C1Excel.XLStyle style3 = new C1.C1Excel.XLStyle(b);
            style3.Font = new Font("Tahoma", 12, FontStyle.Bold);
            style3.ForeColor = Color.Black;

            C1.C1Excel.XLStyle style3a = new C1.C1Excel.XLStyle(b);
            style3a.Font = new Font("Tahoma", 12, FontStyle.Bold);
            style3a.ForeColor = Color.Black;
            style3a.AlignHorz = XLAlignHorzEnum.Center;

            C1.C1Excel.XLStyle style4 = new C1.C1Excel.XLStyle(b);
            style4.Font = new Font("Tahoma", 12, FontStyle.Regular);
            style4.ForeColor = Color.Black;

            C1.C1Excel.XLStyle style4a = new C1.C1Excel.XLStyle(b);
            style4a.Font = new Font("Tahoma", 12, FontStyle.Regular);
            style4a.ForeColor = Color.Black;
            style4a.AlignHorz = XLAlignHorzEnum.Center;

            // The fill-and-border styles (5, 7, 9 and 10 families) are picked for cells whose
            // ImaBackColor is set. Each gets a light yellow fill and a thin border on all four
            // sides.
            C1.C1Excel.XLStyle style5 = new C1.C1Excel.XLStyle(b);
            style5.Font = new Font("Tahoma", 12, FontStyle.Regular);
            style5.ForeColor = Color.Black;
            style5.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            style5.BorderBottom = XLLineStyleEnum.Thin;
            style5.BorderTop = XLLineStyleEnum.Thin;
            style5.BorderLeft = XLLineStyleEnum.Thin;
            style5.BorderRight = XLLineStyleEnum.Thin;

            C1.C1Excel.XLStyle style5a = new C1.C1Excel.XLStyle(b);
            style5a.Font = new Font("Tahoma", 12, FontStyle.Regular);
            style5a.ForeColor = Color.Black;
            style5a.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            style5a.BorderBottom = XLLineStyleEnum.Thin;
            style5a.BorderTop = XLLineStyleEnum.Thin;
            style5a.BorderLeft = XLLineStyleEnum.Thin;
            style5a.BorderRight = XLLineStyleEnum.Thin;
            style5a.AlignHorz = XLAlignHorzEnum.Center;

            C1.C1Excel.XLStyle style7 = new C1.C1Excel.XLStyle(b);
            style7.Font = new Font("Tahoma", 12, FontStyle.Bold);
            style7.ForeColor = Color.Black;
            style7.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            style7.BorderBottom = XLLineStyleEnum.Thin;
            style7.BorderTop = XLLineStyleEnum.Thin;
            style7.BorderLeft = XLLineStyleEnum.Thin;
            style7.BorderRight = XLLineStyleEnum.Thin;

            C1.C1Excel.XLStyle style7a = new C1.C1Excel.XLStyle(b);
            style7a.Font = new Font("Tahoma", 12, FontStyle.Bold);
            style7a.ForeColor = Color.Black;
            style7a.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            style7a.BorderBottom = XLLineStyleEnum.Thin;
            style7a.BorderTop = XLLineStyleEnum.Thin;
            style7a.BorderLeft = XLLineStyleEnum.Thin;
            style7a.BorderRight = XLLineStyleEnum.Thin;
            style7a.AlignHorz = XLAlignHorzEnum.Center;

            // The 9-point styles serve the Number, Decimal, Check and other non-String cell types.
            // String cells instead get one of the centered 12-point styles (3a, 4a, 5a, 7a).
            C1.C1Excel.XLStyle style7b = new C1.C1Excel.XLStyle(b);
            style7b.Font = new Font("Tahoma", 9, FontStyle.Bold);
            style7b.ForeColor = Color.Black;

            C1.C1Excel.XLStyle style7c = new C1.C1Excel.XLStyle(b);
            style7c.Font = new Font("Tahoma", 9, FontStyle.Bold);
            style7c.ForeColor = Color.Black;
            style7c.AlignHorz = XLAlignHorzEnum.Center;

            C1.C1Excel.XLStyle style7d = new C1.C1Excel.XLStyle(b);
            style7d.Font = new Font("Tahoma", 9, FontStyle.Bold);
            style7d.ForeColor = Color.Black;
            style7d.AlignHorz = XLAlignHorzEnum.Right;
            // This is an Excel number format. The width pass turns it into a .NET format string
            // with FormatXLToDotNet before measuring, so 1234.5 is measured as it displays with
            // two decimals in the chosen culture.
            style7d.Format = "0.00";

            C1.C1Excel.XLStyle style7e = new C1.C1Excel.XLStyle(b);
            style7e.Font = new Font("Tahoma", 9, FontStyle.Bold);
            style7e.ForeColor = Color.Black;
            style7e.AlignHorz = XLAlignHorzEnum.Right;
            style7e.Format = "0.000";
            
            C1.C1Excel.XLStyle style8 = new C1.C1Excel.XLStyle(b);
            style8.Font = new Font("Tahoma", 9, FontStyle.Regular);
            style8.ForeColor = Color.Black;

            C1.C1Excel.XLStyle style8a = new C1.C1Excel.XLStyle(b);
            style8a.Font = new Font("Tahoma", 9, FontStyle.Regular);
            style8a.ForeColor = Color.Black;
            style8a.AlignHorz = XLAlignHorzEnum.Center;

            C1.C1Excel.XLStyle style8b = new C1.C1Excel.XLStyle(b);
            style8b.Font = new Font("Tahoma", 9, FontStyle.Regular);
            style8b.ForeColor = Color.Black;
            style8b.AlignHorz = XLAlignHorzEnum.Right;
            style8b.Format = "0.00";

            C1.C1Excel.XLStyle style8c = new C1.C1Excel.XLStyle(b);
            style8c.Font = new Font("Tahoma", 9, FontStyle.Regular);
            style8c.ForeColor = Color.Black;
            style8c.AlignHorz = XLAlignHorzEnum.Right;
            style8c.Format = "0.000";

            C1.C1Excel.XLStyle style9 = new C1.C1Excel.XLStyle(b);
            style9.Font = new Font("Tahoma", 9, FontStyle.Bold);
            style9.ForeColor = Color.Black;
            style9.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            style9.BorderBottom = XLLineStyleEnum.Thin;
            style9.BorderTop = XLLineStyleEnum.Thin;
            style9.BorderLeft = XLLineStyleEnum.Thin;
            style9.BorderRight = XLLineStyleEnum.Thin;

            C1.C1Excel.XLStyle style9a = new C1.C1Excel.XLStyle(b);
            style9a.Font = new Font("Tahoma", 9, FontStyle.Bold);
            style9a.ForeColor = Color.Black;
            style9a.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            style9a.BorderBottom = XLLineStyleEnum.Thin;
            style9a.BorderTop = XLLineStyleEnum.Thin;
            style9a.BorderLeft = XLLineStyleEnum.Thin;
            style9a.BorderRight = XLLineStyleEnum.Thin;
            style9a.AlignHorz = XLAlignHorzEnum.Center;

            C1.C1Excel.XLStyle style9c = new C1.C1Excel.XLStyle(b);
            style9c.Font = new Font("Tahoma", 9, FontStyle.Bold);
            style9c.ForeColor = Color.Black;
            style9c.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            style9c.BorderBottom = XLLineStyleEnum.Thin;
            style9c.BorderTop = XLLineStyleEnum.Thin;
            style9c.BorderLeft = XLLineStyleEnum.Thin;
            style9c.BorderRight = XLLineStyleEnum.Thin;
            style9c.AlignHorz = XLAlignHorzEnum.Right;
            style9c.Format = "0.00";

            C1.C1Excel.XLStyle style9d = new C1.C1Excel.XLStyle(b);
            style9d.Font = new Font("Tahoma", 9, FontStyle.Bold);
            style9d.ForeColor = Color.Black;
            style9d.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            style9d.BorderBottom = XLLineStyleEnum.Thin;
            style9d.BorderTop = XLLineStyleEnum.Thin;
            style9d.BorderLeft = XLLineStyleEnum.Thin;
            style9d.BorderRight = XLLineStyleEnum.Thin;
            style9d.AlignHorz = XLAlignHorzEnum.Right;
            style9d.Format = "0.000";

            C1.C1Excel.XLStyle style10 = new C1.C1Excel.XLStyle(b);
            style10.Font = new Font("Tahoma", 9, FontStyle.Regular);
            style10.ForeColor = Color.Black;
            style10.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            style10.BorderBottom = XLLineStyleEnum.Thin;
            style10.BorderTop = XLLineStyleEnum.Thin;
            style10.BorderLeft = XLLineStyleEnum.Thin;
            style10.BorderRight = XLLineStyleEnum.Thin;

            C1.C1Excel.XLStyle style10a = new C1.C1Excel.XLStyle(b);
            style10a.Font = new Font("Tahoma", 9, FontStyle.Regular);
            style10a.ForeColor = Color.Black;
            style10a.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            style10a.BorderBottom = XLLineStyleEnum.Thin;
            style10a.BorderTop = XLLineStyleEnum.Thin;
            style10a.BorderLeft = XLLineStyleEnum.Thin;
            style10a.BorderRight = XLLineStyleEnum.Thin;
            style10a.AlignHorz = XLAlignHorzEnum.Center;

            C1.C1Excel.XLStyle style10b = new C1.C1Excel.XLStyle(b);
            style10b.Font = new Font("Tahoma", 9, FontStyle.Regular);
            style10b.ForeColor = Color.Black;
            style10b.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            style10b.BorderBottom = XLLineStyleEnum.Thin;
            style10b.BorderTop = XLLineStyleEnum.Thin;
            style10b.BorderLeft = XLLineStyleEnum.Thin;
            style10b.BorderRight = XLLineStyleEnum.Thin;
            style10b.AlignHorz = XLAlignHorzEnum.Right;
            style10b.Format = "0.00";

            C1.C1Excel.XLStyle style10c = new C1.C1Excel.XLStyle(b);
            style10c.Font = new Font("Tahoma", 9, FontStyle.Regular);
            style10c.ForeColor = Color.Black;
            style10c.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            style10c.BorderBottom = XLLineStyleEnum.Thin;
            style10c.BorderTop = XLLineStyleEnum.Thin;
            style10c.BorderLeft = XLLineStyleEnum.Thin;
            style10c.BorderRight = XLLineStyleEnum.Thin;
            style10c.AlignHorz = XLAlignHorzEnum.Right;
            style10c.Format = "0.000";


            // Despite its name, curROW counts sheets: it is the index of the sheet about to be
            // filled, and after the increment below, curROW - 1 is the current sheet.
            int curROW = 0;
            int curDocRow = 0;
            // listaMergovanih holds merge ranges anchored on a cell that has a value; merge holds
            // runs of empty flagged cells not yet joined to such an anchor. Both store 0-based
            // columns OdX..DoX and a 0-based row Y.
            LinkedList<MergeovanaCelija> listaMergovanih = new LinkedList<MergeovanaCelija>();
            LinkedList<MergeovanaCelija> merge = new LinkedList<MergeovanaCelija>();

            foreach (ExcelDocumentCollection item in sheets)
            {
                // Both lists are recreated for each sheet, so ranges from one worksheet never leak
                // into the next.
                listaMergovanih = new LinkedList<MergeovanaCelija>();
                merge = new LinkedList<MergeovanaCelija>();
                // The book must already contain a sheet at index curROW. Index 0 is read from the
                // new book, and each later sheet is appended at the end of the previous iteration.
                XLSheet sheet = b.Sheets[curROW];
                // The event args carry the sheet index with its current margins and orientation,
                // so a handler can start from the existing values.
                EpOnBeforeExportExcelEventArgs ea = new EpOnBeforeExportExcelEventArgs(curROW, sheet.PrintSettings.MarginTop, sheet.PrintSettings.MarginBottom, sheet.PrintSettings.MarginLeft, sheet.PrintSettings.MarginRight, sheet.PrintSettings.Landscape,false);
                try
                {                    
                    // An exception thrown by a handler is caught and discarded, and the export
                    // goes on with the sheet's unchanged print settings.
                    OnEpOnBeforeExportExcel(ea);
                }
                catch (Exception ex)
                {
                    string greska = ex.Message;
                }

                try
                {
                    // Values come back from the args only when a handler sets Handled. Any
                    // exception while applying them is ignored, so some settings may be applied
                    // and others not.
                    if (ea.Handled)
                    {
                        sheet.PrintSettings.MarginTop = ea.MarginTop;
                        sheet.PrintSettings.MarginBottom = ea.MarginBottom;
                        sheet.PrintSettings.MarginLeft = ea.MarginLeft;
                        sheet.PrintSettings.MarginRight = ea.MarginRight;
                        sheet.PrintSettings.Landscape = ea.Landscape;
                    }
                }
                catch
                {
                }

                // The sheet is named before curROW advances. The header and merge code below index
                // the book with curROW - 1 to reach this same sheet.
                sheet.Name = item.SheetName;
                curROW += 1;
                if (isHeaderReport)
                {
                    try
                    {
                        // Each header row is merged across columns 0–7 (eight columns) so the
                        // company name, address and place span the report width.
                        C1.C1Excel.XLCellRange xlrange = new C1.C1Excel.XLCellRange(0, 0, 0, 7);
                        b.Sheets[curROW - 1].MergedCells.Add(xlrange);

                        xlrange = new C1.C1Excel.XLCellRange(1, 1, 0, 7);
                        b.Sheets[curROW - 1].MergedCells.Add(xlrange);

                        xlrange = new C1.C1Excel.XLCellRange(2, 2, 0, 7);
                        b.Sheets[curROW - 1].MergedCells.Add(xlrange);

                        // Any exception in this block, for example a null company field reaching
                        // Trim, stops the remaining header steps silently. Document cells at
                        // DocumentRow 1–3 later overwrite these values.
                        sheet[0, 0].Value = BazneKlase.Setuj.pNazivAktivnogPreduzeca.Trim();
                        sheet[1, 0].Value = BazneKlase.Setuj.pAdresaAktivnogPreduzeca.Trim();
                        sheet[2, 0].Value = BazneKlase.Setuj.pMestoAktivnogPreduzeca.Trim();
                    }
                    catch { }
                }

                // curDocRow restarts at 0 for each sheet and later records the row of the last
                // bold, filled Check or String cell. The width pass starts there, so rows above
                // it, such as the company header, do not widen columns.
                curDocRow = 0;
                foreach (ExcelDocumentObject itemExcel in item)
                {
                    // DocumentRow and DocumentCol are 1-based, so DocumentRow 1, DocumentCol 1
                    // writes sheet cell [0, 0].
                    sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Value = itemExcel.Value;

                    // Flagged cells are merged only horizontally, within one row. In the checks
                    // below, a range with OdX == DocumentCol starts just right of this cell (whose
                    // index is DocumentCol - 1), and DoX + 1 == DocumentCol - 1 means the range
                    // ends just left of it.
                    if (itemExcel.DaLiMerge)
                    {
                        if (itemExcel.Value != null && itemExcel.Value != "")
                        {
                            // A cell with a value starts a range covering only its own column. For
                            // example, DocumentRow 3, DocumentCol 2 gives OdX = DoX = 1 and Y = 2.
                            MergeovanaCelija m = new MergeovanaCelija(itemExcel.DocumentCol - 1, itemExcel.DocumentCol - 1, itemExcel.DocumentRow - 1, itemExcel.Value.ToString());

                            if (merge.Count > 0)
                            {
                                // Pending empty runs are searched for one directly next to this
                                // anchor. Example: an empty run at index 2 followed by an anchor
                                // at DocumentCol 2 (index 1) matches OdX == 2, so the anchor
                                // becomes [1, 2] and the run is dropped. Only the first match is
                                // used.
                                foreach (MergeovanaCelija item2 in merge)
                                {
                                    MergeovanaCelija mer = item2;
                                    if (mer.OdX == itemExcel.DocumentCol && mer.Y == itemExcel.DocumentRow - 1)
                                    {
                                        m.DoX = mer.DoX;
                                        // The break right after Remove is required. Continuing a
                                        // foreach over a LinkedList after changing it would throw
                                        // InvalidOperationException.
                                        merge.Remove(mer);
                                        break;
                                    }

                                    if (mer.DoX + 1 == itemExcel.DocumentCol - 1 && mer.Y == itemExcel.DocumentRow - 1)
                                    {
                                        m.OdX = mer.OdX;
                                        merge.Remove(mer);
                                        break;
                                    }

                                }
                            }

                            // Only ranges in this list are merged on the sheet later, so a run of
                            // empty flagged cells that never touches a valued cell produces no
                            // merge.
                            listaMergovanih.AddLast(m);
                        }
                        else
                        {
                            // For an empty flagged cell, the code first tries to widen a valued
                            // range beside it, then a pending empty run beside it, and only if
                            // neither matches does it start a new one-cell pending run.
                            bool prosirio = false;

                            if (listaMergovanih.Count > 0)
                            {
                                foreach (MergeovanaCelija item2 in listaMergovanih)
                                {
                                    MergeovanaCelija mer = item2;
                                    if (mer.OdX == itemExcel.DocumentCol && mer.Y == itemExcel.DocumentRow - 1)
                                    {
                                        // Example: an empty cell at DocumentCol 4 (index 3) on the
                                        // same row sets OdX of a range starting at index 4 to 3,
                                        // or DoX of a range ending at index 2 to 3.
                                        mer.OdX = mer.OdX - 1;
                                        prosirio = true;
                                        break;
                                    }

                                    if (mer.DoX + 1 == itemExcel.DocumentCol - 1 && mer.Y == itemExcel.DocumentRow - 1)
                                    {
                                        mer.DoX = mer.DoX + 1;
                                        prosirio = true;
                                        break;
                                    }
                                }
                            }
                            if (prosirio == false)
                            {
                                if (merge.Count > 0)
                                {
                                    foreach (MergeovanaCelija item2 in merge)
                                    {
                                        MergeovanaCelija mer = item2;
                                        if (mer.OdX == itemExcel.DocumentCol && mer.Y == itemExcel.DocumentRow - 1)
                                        {
                                            mer.OdX = mer.OdX - 1;
                                            prosirio = true;
                                            break;
                                        }

                                        if (mer.DoX + 1 == itemExcel.DocumentCol - 1 && mer.Y == itemExcel.DocumentRow - 1)
                                        {
                                            mer.DoX = mer.DoX + 1;
                                            prosirio = true;
                                            break;
                                        }
                                    }
                                }
                                if (prosirio == false)
                                {
                                    // The new pending run has empty text and waits for a later
                                    // valued neighbour (see the search above) to absorb it.
                                    MergeovanaCelija m2 = new MergeovanaCelija(itemExcel.DocumentCol - 1, itemExcel.DocumentCol - 1, itemExcel.DocumentRow - 1, "");
                                    merge.AddLast(m2);
                                }
                            }
                        }
                    }

                    
                    // The style follows FontBold, then ImaBackColor, then TipObjekta. Number gets
                    // "0.00" right-aligned, Decimal "0.000" right-aligned, Check is centered,
                    // String uses the centered 12-point styles, and any other type keeps default
                    // alignment.
                    if (itemExcel.FontBold)
                    {
                        if (itemExcel.ImaBackColor)
                        { //element bold, on ima pozadinsku boju
                            if (itemExcel.TipObjekta == ExcelObjectType.Number)
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style9c;
                            }
                            else if (itemExcel.TipObjekta == ExcelObjectType.Decimal)
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style9d;
                            }
                            else if (itemExcel.TipObjekta == ExcelObjectType.Check)
                            {
                                // Because this runs for every such cell, curDocRow ends up as the
                                // row of the last bold, filled Check or String cell in the sheet's
                                // item order.
                                curDocRow = (itemExcel.DocumentRow - 1); // na ovaj red cu da dodam formatiranje -  levo desno
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style9a;
                            }
                            else if (itemExcel.TipObjekta == ExcelObjectType.String)
                            {
                                curDocRow = (itemExcel.DocumentRow - 1); // na ovaj red cu da dodam formatiranje -  levo desno
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style7a;
                            }
                            else
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style9;
                            }

                        }
                        else
                        {
                            if (itemExcel.TipObjekta == ExcelObjectType.Number)
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style7d;
                            }
                            else if (itemExcel.TipObjekta == ExcelObjectType.Decimal)
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style7e;
                            }
                            else if (itemExcel.TipObjekta == ExcelObjectType.Check)
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style7c;
                            }
                            else if (itemExcel.TipObjekta == ExcelObjectType.String)
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style3a;
                            }
                            else
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style7b;
                            }

                        }
                    }
                    else
                    {
                        if (itemExcel.ImaBackColor)
                        {
                            if (itemExcel.TipObjekta == ExcelObjectType.Number)
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style10b;
                            }
                            else if (itemExcel.TipObjekta == ExcelObjectType.Decimal)
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style10c;
                            }
                            else if (itemExcel.TipObjekta == ExcelObjectType.Check)
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style10a;
                            }
                            else if (itemExcel.TipObjekta == ExcelObjectType.String)
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style5a;
                            }
                            else
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style10;
                            }
                        }
                        else
                        {
                            if (itemExcel.TipObjekta == ExcelObjectType.Number)
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style8b;
                            }
                            else if (itemExcel.TipObjekta == ExcelObjectType.Decimal)
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style8c;
                            }
                            else if (itemExcel.TipObjekta == ExcelObjectType.Check)
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style8a;
                            }
                            else if (itemExcel.TipObjekta == ExcelObjectType.String)
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style4a;
                            }
                            else
                            {
                                sheet[itemExcel.DocumentRow - 1, itemExcel.DocumentCol - 1].Style = style8;
                            }

                        }
                    }
                }

                // These merges are added before the width pass, which reads sheet.MergedCells to
                // leave merged cells out of measurement. The header merges from above are in the
                // same collection.
                foreach (MergeovanaCelija item2 in listaMergovanih)
                {
                    MergeovanaCelija mer = item2;
                    C1.C1Excel.XLCellRange xlrange = new C1.C1Excel.XLCellRange(mer.Y, mer.Y, mer.OdX, mer.DoX);
                    b.Sheets[curROW - 1].MergedCells.Add(xlrange);
                }

                
                // Rows before this index are never measured. When no bold, filled Check or String
                // cell occurs, this stays 0 and every row counts.
                int pocetakIzVecformatiranog = curDocRow; // ako je bilo sta formatirano za prent za levo destno poravnanje kod Stringova, datuma itd (style3a, style8a...)
                // A Graphics for the desktop window (handle zero) is used only for MeasureString,
                // and the using block disposes it after all columns are sized.
                using (System.Drawing.Graphics gx = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    // i think the code below set autofit cols
                    for (int c = 0; c < sheet.Columns.Count; c++)
                    {
                        // w stays -1 when a column has no measurable cell. The width is then left
                        // unchanged, and columnWidths is not applied to that column either.
                        int w = -1;
                        for (int r = pocetakIzVecformatiranog; r < sheet.Rows.Count; r++)
                        {
                            object o = sheet[r, c].Value;
                            bool cell_merged = false;
                            // Every merged region is checked for every cell, so the cost grows
                            // with rows × columns × merged regions.
                            for (int xmerg = 0; xmerg < sheet.MergedCells.Count; xmerg++)
                            {
                                if (r >= sheet.MergedCells[xmerg].RowFrom && r <= sheet.MergedCells[xmerg].RowTo && c >= sheet.MergedCells[xmerg].ColumnFrom && c <= sheet.MergedCells[xmerg].ColumnTo)
                                {
                                    cell_merged = true;
                                    break;
                                }
                            }

                            if (o != null && !cell_merged)
                            {
                                string text = o.ToString();
                                if (sheet[r, c].Style != null)
                                {
                                    // Only cells whose style has a non-empty format and whose
                                    // value is IFormattable are re-formatted. Other values are
                                    // measured using their plain ToString text.
                                    if (sheet[r, c].Style.Format.Length > 0 && o is System.IFormattable)
                                    {
                                      
                                        string format = XLStyle.FormatXLToDotNet(sheet[r, c].Style.Format);
                                        text = ((System.IFormattable)(o)).ToString(format, cultureInfo);
                                        
                                    }
                                }

                                Font f = sheet.Book.DefaultFont;
                                if (sheet[r, c].Style != null)
                                {
                                    if (sheet[r, c].Style.Font != null)
                                    {
                                        f = sheet[r, c].Style.Font;
                                    }
                                }

                                // Two extra "X" characters are measured with the text as padding,
                                // and Size.Ceiling rounds the float size up to whole pixels.
                                Size sz = System.Drawing.Size.Ceiling(gx.MeasureString(text + "XX", f));

                                // Example: columnWidths[c] = 80 with a measured 70 px gives 80; a
                                // measured 95 px gives 95. The result is the largest of the preset
                                // minimum and every measured cell in the column.
                                w = Math.Max(w, columnWidths[c]);

                                if (sz.Width > w) w = sz.Width;
                            }
                           
                        }

                        // MeasureString gives pixels, while C1 column widths are in twips, hence
                        // the PixelsToTwips conversion.
                        if (w > -1) sheet.Columns[c].Width = C1.C1Excel.C1XLBook.PixelsToTwips(w);

                    }

                }

                // A new sheet is appended only while more items remain, so the index read at the
                // top of the next iteration exists and no trailing empty sheet is added.
                if (curROW < sheets.Count)
                {
                    b.Sheets.Add();
                  }
            }


            // The dialog opens in the user's Documents folder. It offers only .xlsx when
            // ForsiramXLSX is true, and both .xlsx and .xls otherwise.
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            try
            {
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                if (ForsiramXLSX == false)
                {
                    saveFileDialog.Filter = "Excel 2010|*.xlsx|Excel|*.xls";
                }
                else
                {
                    saveFileDialog.Filter = "Excel 2010|*.xlsx";
                }
               
                // FilterIndex is 1-based, so 1 preselects the first entry, the .xlsx filter.
                saveFileDialog.FilterIndex = 1;
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        b.Save(saveFileDialog.FileName);

                    }
                    catch (Exception ex)
                    {

                        // A save error whose message matches this exact text shows the localized
                        // message with key 6829; any other error shows its own message. Both
                        // return before the offer to open the file.
                        if (ex.Message == "Failed to create storage file.")
                        {
                            PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                            return;
                        }
                        else
                        {
                            PorukaDlg.PrikaziGresku(ex.Message);
                            return;
                        }
                    }

                    // This is reached only after a successful save. Answering yes opens the saved
                    // file, and any other answer shows a warning-style message box instead.
                    if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                    {
                        BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveFileDialog.FileName);
                    }
                    else
                    {
                        EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"), BazneKlase.BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.MBT_WARNING, EpMessageBoxIcon.MBI_PROMPT);
                    }
                }
            }
            finally
            {
                // The finally disposes the dialog on every path, including the early returns after
                // a failed save.
                if (saveFileDialog != null) saveFileDialog.Dispose();
            }
        }
    }
}
