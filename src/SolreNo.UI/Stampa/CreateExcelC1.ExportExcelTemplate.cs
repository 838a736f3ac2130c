/*
 * Fills an Excel template from the application's Templates folder with the cells of a sheet
 * collection, then lets the user save it and, if they choose, open it. Each collection entry is
 * written to the template sheet at the same index. The cell pass writes values, picks a style for
 * each cell, and records which runs of cells should be merged. After that pass each sheet is
 * merged, has columns frozen and gets column widths measured from its text. The merge lists, the
 * sheet counter, startOnRow and the proposed file name are shared between these steps, so the
 * order of the steps matters. Styles are built once before the loop and shared by every sheet.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using C1.C1Excel;
using Albeno.Windows.Controls.GalromexDialogs;
using System.Drawing;

namespace SolreNo.UI.Stampa
{
    public partial class CreateExcelC1
    {
        /// <summary>
        /// Metoda exportuje podatke u excel iz C1ExcelSheetsCollection-a, okida se iz svakog modula na dugme 'Export u Excel'
        /// </summary>
        /// <param name="sheets">Generisana C1ExcelSheetsCollection kolekcija</param>
        /// <param name="templateFile">putanja do template-a</param>
        /// <param name="prikazisheet">ukoliko se sheets generisao sa vete od jednom sheetu, prikazuje samo jedan bilo koji, ovako izgubimo sve sheetove osim jednog, zato obavezno izlistati</param>
        public static void ExportExcel(BibliotekaKlasa.Kolekcije.ExcelSheetsCollection sheets, bool isHeaderReport, List<int> columnWidths, Color cl,string templateFile, int lastFrozenColumn, int prikazisheet)
        {
            // Culture used only to format cell values while measuring column widths. It follows
            // the active application language, and GetCultureInfo throws for an unknown culture
            // name, so that case falls back to sr-Latn-CS.
            System.Globalization.CultureInfo culture;
            // Receives the name of each sheet as it is filled, so the save dialog proposes the
            // name of the last sheet processed.
            string sacuvaj = "";
            try
            {
                culture = System.Globalization.CultureInfo.GetCultureInfo(Albeno.Init.AktivanJezik.Jezik.NazivKulture);
            }
            catch
            {
                culture = System.Globalization.CultureInfo.GetCultureInfo("sr-Latn-CS");
            }
            int SheetNumber2 = -1;

            // The book starts as the loaded template, so template sheets, their visibility, print
            // settings and existing content all carry into the export.
            C1.C1Excel.C1XLBook XLBook1 = new C1.C1Excel.C1XLBook();
            string path;
            try
            {
                // The path is the executable's folder plus Templates plus templateFile with
                // surrounding spaces trimmed. A missing or unreadable file, or a null templateFile
                // that makes Trim throw, shows the error text and ends the export before any sheet
                // is touched.
                path = Application.StartupPath + "\\Templates\\" + templateFile.Trim();
                XLBook1.Load(path);
            }
            catch (Exception ex)
            {
                PorukaDlg.PrikaziGresku(ex.Message);
                return;
            }

            // The caller's colour is used only as the fill of the merged-header style,
            // DataHeaderStyleBackBlueRegular8.
            Color obojKolone = cl;

            // Every style below is constructed for XLBook1 once per export and then shared by all
            // cells and sheets that use it. The groups differ only in font size and weight,
            // alignment, the light yellow fill with thin borders, and number format.
            XLStyle stilHeader = new C1.C1Excel.XLStyle(XLBook1);
            stilHeader.Font = new Font("Tahoma", 12, FontStyle.Bold);
            stilHeader.ForeColor = Color.Black;

            // Applied to bold TipDoc5 cells that have no fill: 12pt bold and centred.
            XLStyle stilHeader2 = new C1.C1Excel.XLStyle(XLBook1);
            stilHeader2.Font = new Font("Tahoma", 12, FontStyle.Bold);
            stilHeader2.ForeColor = Color.Black;
            stilHeader2.AlignHorz = XLAlignHorzEnum.Center;


            XLStyle DataHeaderStyleRegular = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleRegular.Font = new Font("Tahoma", 12, FontStyle.Regular);
            DataHeaderStyleRegular.ForeColor = Color.Black;

            // Applied to regular-weight TipDoc5 cells that have no fill.
            XLStyle DataHeaderStyleRegular2 = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleRegular2.Font = new Font("Tahoma", 12, FontStyle.Regular);
            DataHeaderStyleRegular2.ForeColor = Color.Black;
            DataHeaderStyleRegular2.AlignHorz = XLAlignHorzEnum.Center;


            XLStyle DataHeaderStyleRegularSRed = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleRegularSRed.Font = new Font("Tahoma", 12, FontStyle.Regular);
            DataHeaderStyleRegularSRed.ForeColor = Color.Black;
            DataHeaderStyleRegularSRed.BackColor = Color.FromArgb(255, 255, 192);
            DataHeaderStyleRegularSRed.BorderBottom = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularSRed.BorderTop = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularSRed.BorderLeft = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularSRed.BorderRight = XLLineStyleEnum.Thin;

            // Applied to regular-weight TipDoc5 cells that have a fill: 12pt, light yellow, thin
            // borders and centred.
            XLStyle DataHeaderStyleRegularSRed2 = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleRegularSRed2.Font = new Font("Tahoma", 12, FontStyle.Regular);
            DataHeaderStyleRegularSRed2.ForeColor = Color.Black;
            DataHeaderStyleRegularSRed2.BackColor = Color.FromArgb(255, 255, 192);
            DataHeaderStyleRegularSRed2.BorderBottom = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularSRed2.BorderTop = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularSRed2.BorderLeft = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularSRed2.BorderRight = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularSRed2.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle DataHeaderStyleRegularSRed3 = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleRegularSRed3.Font = new Font("Tahoma", 12, FontStyle.Bold);
            DataHeaderStyleRegularSRed3.ForeColor = Color.Black;
            DataHeaderStyleRegularSRed3.BackColor = Color.FromArgb(255, 255, 192);
            DataHeaderStyleRegularSRed3.BorderBottom = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularSRed3.BorderTop = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularSRed3.BorderLeft = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularSRed3.BorderRight = XLLineStyleEnum.Thin;

            // Applied to bold TipDoc5 cells that have a fill. Choosing this style also marks the
            // cell's row as the start row for column sizing.
            XLStyle DataHeaderStyleRegularSRed4 = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleRegularSRed4.Font = new Font("Tahoma", 12, FontStyle.Bold);
            DataHeaderStyleRegularSRed4.ForeColor = Color.Black;
            DataHeaderStyleRegularSRed4.BackColor = Color.FromArgb(255, 255, 192);
            DataHeaderStyleRegularSRed4.BorderBottom = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularSRed4.BorderTop = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularSRed4.BorderLeft = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularSRed4.BorderRight = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularSRed4.AlignHorz = XLAlignHorzEnum.Center;


            #region BOLD 9
            // Default style for bold cells without a fill whose TipObjekta matches none of the
            // listed cases.
            XLStyle DataHeaderStyleRegularBold = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleRegularBold.Font = new Font("Tahoma", 9, FontStyle.Bold);
            DataHeaderStyleRegularBold.ForeColor = Color.Black;

            // Applied to bold TipDoc4 cells without a fill.
            XLStyle DataHeaderStyleRegularBold2 = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleRegularBold2.Font = new Font("Tahoma", 9, FontStyle.Bold);
            DataHeaderStyleRegularBold2.ForeColor = Color.Black;
            DataHeaderStyleRegularBold2.AlignHorz = XLAlignHorzEnum.Center;

            // Bold numeric style with two decimals and a thousands separator, so the value 1234.5
            // shows as 1,234.50 in a workbook using those separators. Numeric styles use an 8pt
            // font, one point smaller than the text styles.
            XLStyle CellStyleNumber22 = new C1.C1Excel.XLStyle(XLBook1);
            CellStyleNumber22.Font = new Font("Tahoma", 8, FontStyle.Bold);
            CellStyleNumber22.ForeColor = Color.Black;
            CellStyleNumber22.AlignHorz = XLAlignHorzEnum.Right;
            CellStyleNumber22.Format = "#,##0.00";

            // Same as the style above but with three decimals, used for TipDoc3 cells.
            XLStyle CellStyleNumber33 = new C1.C1Excel.XLStyle(XLBook1);
            CellStyleNumber33.Font = new Font("Tahoma", 8, FontStyle.Bold);
            CellStyleNumber33.ForeColor = Color.Black;
            CellStyleNumber33.AlignHorz = XLAlignHorzEnum.Right;
            CellStyleNumber33.Format = "#,##0.000";

            // Default style for regular-weight cells without a fill; the font is regular weight
            // whatever the name suggests.
            XLStyle DataHeaderStyleRegularBold2s = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleRegularBold2s.Font = new Font("Tahoma", 9, FontStyle.Regular);
            DataHeaderStyleRegularBold2s.ForeColor = Color.Black;

            XLStyle DataHeaderStyleRegularBold2ss = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleRegularBold2ss.Font = new Font("Tahoma", 9, FontStyle.Regular);
            DataHeaderStyleRegularBold2ss.ForeColor = Color.Black;
            DataHeaderStyleRegularBold2ss.AlignHorz = XLAlignHorzEnum.Center;

            // Regular-weight numeric styles without a fill, used for TipDoc2 and TipDoc3 cells.
            // Unlike the other numeric styles, these use a 9pt font.
            XLStyle CellStyleNumber22ss = new C1.C1Excel.XLStyle(XLBook1);
            CellStyleNumber22ss.Font = new Font("Tahoma", 9, FontStyle.Regular);
            CellStyleNumber22ss.ForeColor = Color.Black;
            CellStyleNumber22ss.AlignHorz = XLAlignHorzEnum.Right;
            CellStyleNumber22ss.Format = "#,##0.00";

            XLStyle CellStyleNumber33ss = new C1.C1Excel.XLStyle(XLBook1);
            CellStyleNumber33ss.Font = new Font("Tahoma", 9, FontStyle.Regular);
            CellStyleNumber33ss.ForeColor = Color.Black;
            CellStyleNumber33ss.AlignHorz = XLAlignHorzEnum.Right;
            CellStyleNumber33ss.Format = "#,##0.000";

            // Variants ending in r add the light yellow fill and thin borders on all four sides,
            // and are chosen when a cell has ImaBackColor set. This one is the default for bold
            // filled cells.
            XLStyle DataHeaderStyleRegularBold2sr = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleRegularBold2sr.Font = new Font("Tahoma", 9, FontStyle.Bold);
            DataHeaderStyleRegularBold2sr.ForeColor = Color.Black;
            DataHeaderStyleRegularBold2sr.BackColor = Color.FromArgb(255, 255, 192);
            DataHeaderStyleRegularBold2sr.BorderBottom = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularBold2sr.BorderTop = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularBold2sr.BorderLeft = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularBold2sr.BorderRight = XLLineStyleEnum.Thin;

            // Applied to bold filled TipDoc4 cells. Choosing this style also marks the cell's row
            // as the start row for column sizing.
            XLStyle DataHeaderStyleRegularBold2ssr = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleRegularBold2ssr.Font = new Font("Tahoma", 9, FontStyle.Bold);
            DataHeaderStyleRegularBold2ssr.ForeColor = Color.Black;
            DataHeaderStyleRegularBold2ssr.BackColor = Color.FromArgb(255, 255, 192);
            DataHeaderStyleRegularBold2ssr.BorderBottom = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularBold2ssr.BorderTop = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularBold2ssr.BorderLeft = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularBold2ssr.BorderRight = XLLineStyleEnum.Thin;
            DataHeaderStyleRegularBold2ssr.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle CellStyleNumber22ssr = new C1.C1Excel.XLStyle(XLBook1);
            CellStyleNumber22ssr.Font = new Font("Tahoma", 8, FontStyle.Bold);
            CellStyleNumber22ssr.ForeColor = Color.Black;
            CellStyleNumber22ssr.BackColor = Color.FromArgb(255, 255, 192);
            CellStyleNumber22ssr.BorderBottom = XLLineStyleEnum.Thin;
            CellStyleNumber22ssr.BorderTop = XLLineStyleEnum.Thin;
            CellStyleNumber22ssr.BorderLeft = XLLineStyleEnum.Thin;
            CellStyleNumber22ssr.BorderRight = XLLineStyleEnum.Thin;
            CellStyleNumber22ssr.AlignHorz = XLAlignHorzEnum.Right;
            CellStyleNumber22ssr.Format = "#,##0.00";

            XLStyle CellStyleNumber33ssr = new C1.C1Excel.XLStyle(XLBook1);
            CellStyleNumber33ssr.Font = new Font("Tahoma", 8, FontStyle.Bold);
            CellStyleNumber33ssr.ForeColor = Color.Black;
            CellStyleNumber33ssr.BackColor = Color.FromArgb(255, 255, 192);
            CellStyleNumber33ssr.BorderBottom = XLLineStyleEnum.Thin;
            CellStyleNumber33ssr.BorderTop = XLLineStyleEnum.Thin;
            CellStyleNumber33ssr.BorderLeft = XLLineStyleEnum.Thin;
            CellStyleNumber33ssr.BorderRight = XLLineStyleEnum.Thin;
            CellStyleNumber33ssr.AlignHorz = XLAlignHorzEnum.Right;
            CellStyleNumber33ssr.Format = "#,##0.000";
            #endregion BOLD 9

            #region REGULAR 9
            // Default for regular-weight filled cells whose value does not parse as a negative
            // number.
            XLStyle DataHeaderStyleRegular8Sr = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleRegular8Sr.Font = new Font("Tahoma", 9, FontStyle.Regular);
            DataHeaderStyleRegular8Sr.ForeColor = Color.Black;
            DataHeaderStyleRegular8Sr.BackColor = Color.FromArgb(255, 255, 192);
            DataHeaderStyleRegular8Sr.BorderBottom = XLLineStyleEnum.Thin;
            DataHeaderStyleRegular8Sr.BorderTop = XLLineStyleEnum.Thin;
            DataHeaderStyleRegular8Sr.BorderLeft = XLLineStyleEnum.Thin;
            DataHeaderStyleRegular8Sr.BorderRight = XLLineStyleEnum.Thin;

            XLStyle DataHeaderStyleRegular8Ssr = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleRegular8Ssr.Font = new Font("Tahoma", 9, FontStyle.Regular);
            DataHeaderStyleRegular8Ssr.ForeColor = Color.Black;
            DataHeaderStyleRegular8Ssr.BackColor = Color.FromArgb(255, 255, 192);
            DataHeaderStyleRegular8Ssr.BorderBottom = XLLineStyleEnum.Thin;
            DataHeaderStyleRegular8Ssr.BorderTop = XLLineStyleEnum.Thin;
            DataHeaderStyleRegular8Ssr.BorderLeft = XLLineStyleEnum.Thin;
            DataHeaderStyleRegular8Ssr.BorderRight = XLLineStyleEnum.Thin;
            DataHeaderStyleRegular8Ssr.AlignHorz = XLAlignHorzEnum.Center;

            // Regular-weight filled numeric styles, used for TipDoc2 (two decimals) and TipDoc3
            // (three decimals).
            XLStyle CellStyleNumber222sabr = new C1.C1Excel.XLStyle(XLBook1);
            CellStyleNumber222sabr.Font = new Font("Tahoma", 8, FontStyle.Regular);
            CellStyleNumber222sabr.ForeColor = Color.Black;
            CellStyleNumber222sabr.BackColor = Color.FromArgb(255, 255, 192);
            CellStyleNumber222sabr.BorderBottom = XLLineStyleEnum.Thin;
            CellStyleNumber222sabr.BorderTop = XLLineStyleEnum.Thin;
            CellStyleNumber222sabr.BorderLeft = XLLineStyleEnum.Thin;
            CellStyleNumber222sabr.BorderRight = XLLineStyleEnum.Thin;
            CellStyleNumber222sabr.AlignHorz = XLAlignHorzEnum.Right;
            CellStyleNumber222sabr.Format = "#,##0.00";

            XLStyle CellStyleNumber333333r = new C1.C1Excel.XLStyle(XLBook1);
            CellStyleNumber333333r.Font = new Font("Tahoma", 8, FontStyle.Regular);
            CellStyleNumber333333r.ForeColor = Color.Black;
            CellStyleNumber333333r.BackColor = Color.FromArgb(255, 255, 192);
            CellStyleNumber333333r.BorderBottom = XLLineStyleEnum.Thin;
            CellStyleNumber333333r.BorderTop = XLLineStyleEnum.Thin;
            CellStyleNumber333333r.BorderLeft = XLLineStyleEnum.Thin;
            CellStyleNumber333333r.BorderRight = XLLineStyleEnum.Thin;
            CellStyleNumber333333r.AlignHorz = XLAlignHorzEnum.Right;
            CellStyleNumber333333r.Format = "#,##0.000";
            #endregion REGULAR 9

            #region NAUTO
            // Style for merged spans, applied only when a format handler sets XSetStyle. It uses
            // the caller's colour, a double bottom border, centring in both directions and word
            // wrap, so a long title wraps inside the merged area.
            XLStyle DataHeaderStyleBackBlueRegular8 = new C1.C1Excel.XLStyle(XLBook1);
            DataHeaderStyleBackBlueRegular8.Font = new Font("Tahoma", 8, FontStyle.Bold);
            DataHeaderStyleBackBlueRegular8.ForeColor = Color.Black;
            DataHeaderStyleBackBlueRegular8.BackColor = obojKolone;
            DataHeaderStyleBackBlueRegular8.BorderBottom = XLLineStyleEnum.Double;
            DataHeaderStyleBackBlueRegular8.BorderTop = XLLineStyleEnum.Thin;
            DataHeaderStyleBackBlueRegular8.BorderLeft = XLLineStyleEnum.Thin;
            DataHeaderStyleBackBlueRegular8.BorderRight = XLLineStyleEnum.Thin;
            DataHeaderStyleBackBlueRegular8.AlignHorz = XLAlignHorzEnum.Center;
            DataHeaderStyleBackBlueRegular8.AlignVert = XLAlignVertEnum.Center;
            DataHeaderStyleBackBlueRegular8.WordWrap = true;

            // Red fill with two decimals, applied instead of the plain yellow style when a default
            // regular-weight filled cell holds a negative number.
            XLStyle CellStyleNumberNauto = new C1.C1Excel.XLStyle(XLBook1);
            CellStyleNumberNauto.Font = new Font("Tahoma", 8, FontStyle.Regular);
            CellStyleNumberNauto.ForeColor = Color.Black;
            CellStyleNumberNauto.BackColor = Color.FromArgb(207, 0, 15);
            CellStyleNumberNauto.BorderBottom = XLLineStyleEnum.Thin;
            CellStyleNumberNauto.BorderTop = XLLineStyleEnum.Thin;
            CellStyleNumberNauto.BorderLeft = XLLineStyleEnum.Thin;
            CellStyleNumberNauto.BorderRight = XLLineStyleEnum.Thin;
            CellStyleNumberNauto.AlignHorz = XLAlignHorzEnum.Right;
            CellStyleNumberNauto.Format = "#,##0.00";
            #endregion NAUTO
            // SheetNumber is the template sheet index paired with the current collection entry.
            // startOnRow is the first row that column sizing looks at.
            int SheetNumber = 0;
            int startOnRow = 0;

            // sakrij sve sheetove osim onog koji se prikazuje
            for (int i = 0; i <= XLBook1.Sheets.Count - 1; i++)
            {
                // Every template sheet except the one at index prikazisheet is hidden. If
                // prikazisheet is outside the sheet range, all sheets are hidden and no entry gets
                // filled below.
                if (i != prikazisheet)
                {
                    XLBook1.Sheets[i].Visible = false;
                }
            }

            // U ovoj promenljivoj skupljam merovane celije za kasniji format
            LinkedList<MergeovanaCelija> mergeovane = new LinkedList<MergeovanaCelija>();
            // mergeovane holds spans anchored on a cell that has a value, and these are merged
            // after the cell pass. mergeovaneHeder holds runs of empty merge cells still waiting
            // for a neighbour that has a value; runs that never find one are never merged.
            LinkedList<MergeovanaCelija> mergeovaneHeder = new LinkedList<MergeovanaCelija>();
            // Entry k of sheets goes to template sheet k. Entries whose template sheet is hidden
            // are consumed without output, so with prikazisheet 1 normally only the second entry
            // is written. The template must have a sheet at every index the loop reaches, because
            // Sheets[SheetNumber] is read first on each pass.
            foreach (BibliotekaKlasa.Kolekcije.ExcelDocumentCollection ExcelSheetName in sheets)
            {
                // preskoci sheetove koje inernalno ne zelimo da se prikazu
                if (!XLBook1.Sheets[SheetNumber].Visible)
                {
                    // The counter still advances for a skipped entry, which keeps entries and
                    // template sheets paired by index.
                    SheetNumber++;
                    continue;
                }

                // Praznim kolekcije u slucaju da sam koristio jedan objekat (kolekciju) za isti excell sheet (format opet daje pogresne vrednosti [kroz marginu], tako da mozemo da ga zloupotrebimo)
                mergeovane = new LinkedList<MergeovanaCelija>();
                mergeovaneHeder = new LinkedList<MergeovanaCelija>();

                // Kreacija sheet-a, ali pre toga setuj margine, orijentaciju papira pre toga
                C1.C1Excel.XLSheet sheet = XLBook1.Sheets[SheetNumber];
                // Cells whose value is zero display as blank.
                sheet.ShowZeros = false;
                // The arguments carry the sheet index, the template's current margins and its
                // orientation, with Handled false.
                EpOnBeforeExportExcelEventArgs epOnBeforeExportExcel = new EpOnBeforeExportExcelEventArgs(SheetNumber, sheet.PrintSettings.MarginTop, sheet.PrintSettings.MarginBottom, sheet.PrintSettings.MarginLeft, sheet.PrintSettings.MarginRight, sheet.PrintSettings.Landscape, false);
                try
                {
                    // Exceptions from handlers are discarded and the export continues. The
                    // template's print settings stay unless a handler set Handled before it
                    // failed.
                    OnEpOnBeforeExportExcel(epOnBeforeExportExcel);
                }
                catch (Exception ex1)
                {
                    var poruka = ex1.Message;
                }
                try
                {
                    // Only when a handler sets Handled are all five values copied back; otherwise
                    // the template's margins and orientation remain.
                    if (epOnBeforeExportExcel.Handled)
                    {
                        sheet.PrintSettings.MarginTop = epOnBeforeExportExcel.MarginTop;
                        sheet.PrintSettings.MarginBottom = epOnBeforeExportExcel.MarginBottom;
                        sheet.PrintSettings.MarginLeft = epOnBeforeExportExcel.MarginLeft;
                        sheet.PrintSettings.MarginRight = epOnBeforeExportExcel.MarginRight;
                        sheet.PrintSettings.Landscape = epOnBeforeExportExcel.Landscape;
                    }
                }
                catch { }
                // The template sheet is renamed to the entry's SheetName, and that name is also
                // kept as the proposed file name.
                sacuvaj = sheet.Name = ExcelSheetName.SheetName;
                // After this increment, Sheets[SheetNumber - 1] below refers to the same sheet as
                // the variable sheet.
                SheetNumber++;

                // Ukoliko je flag izvestaj true tada prikazi header u C1XLBook
                if (isHeaderReport)
                {
                    try
                    {
                        // Rows 0 to 2 are each merged across columns 0 to 7 (A to H) and filled
                        // with the active company's name, address and place. Any failure, such as
                        // a null field making Trim throw, silently leaves the remaining header
                        // lines out.
                        XLCellRange mergingCelijaHeaderFirstRow = new C1.C1Excel.XLCellRange(0, 0, 0, 7);
                        XLBook1.Sheets[SheetNumber - 1].MergedCells.Add(mergingCelijaHeaderFirstRow);
                        XLCellRange mergingCelijaHeaderSecondRow = new C1.C1Excel.XLCellRange(1, 1, 0, 7);
                        XLBook1.Sheets[SheetNumber - 1].MergedCells.Add(mergingCelijaHeaderSecondRow);
                        XLCellRange mergingCelijaHeaderThirdRow = new C1.C1Excel.XLCellRange(2, 2, 0, 7);
                        XLBook1.Sheets[SheetNumber - 1].MergedCells.Add(mergingCelijaHeaderThirdRow);

                        sheet[0, 0].Value = BazneKlase.Setuj.pNazivAktivnogPreduzeca.Trim();
                        sheet[1, 0].Value = BazneKlase.Setuj.pAdresaAktivnogPreduzeca.Trim();
                        sheet[2, 0].Value = BazneKlase.Setuj.pMestoAktivnogPreduzeca.Trim();
                    }
                    catch { }
                }

                // setuj default startOnRow
                startOnRow = 0;
                // Iteriraj kroz sve celije
                foreach (BibliotekaKlasa.Kolekcije.ExcelDocumentObject CellObject in ExcelSheetName)
                {
                    // DocumentRow and DocumentCol are 1-based, and subtracting one gives C1's
                    // 0-based indices, so row 1 and column 1 is cell A1. Values are written before
                    // styling, so later cells at the same position overwrite earlier ones.
                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Value = CellObject.Value;
                    // Merge cells in one row form spans. A cell with a value starts a span, and
                    // neighbouring empty merge cells are attached to the left or right of it. This
                    // only works when the cells of a run arrive left to right or right to left,
                    // one column at a time.
                    if (CellObject.DaLiMerge)
                    {
                        if (CellObject.Value != null && CellObject.Value != "")
                        {
                            // The span begins as the single 0-based column of this cell, on its
                            // 0-based row, and keeps the cell's text.
                            MergeovanaCelija mc = new MergeovanaCelija(CellObject.DocumentCol - 1, CellObject.DocumentCol - 1, CellObject.DocumentRow - 1, CellObject.Value.ToString());

                            // Empty merge cells that arrived before this one may be waiting as a
                            // run. At most one adjoining run on the same row is absorbed, and the
                            // run is removed from the pending list.
                            if (mergeovaneHeder.Count > 0)
                            {
                                foreach (MergeovanaCelija mch in mergeovaneHeder)
                                {
                                    MergeovanaCelija mcc = mch;
                                    // OdX is 0-based while DocumentCol is 1-based, so this matches
                                    // a run that starts one column right of this cell. For a cell
                                    // at 0-based column 2 and a run covering 3 to 5, the new span
                                    // becomes 2 to 5.
                                    if (mcc.OdX == CellObject.DocumentCol && mcc.Y == CellObject.DocumentRow - 1)
                                    {
                                        mc.DoX = mcc.DoX;
                                        mergeovaneHeder.Remove(mcc);
                                        break;
                                    }
                                    else if (mcc.DoX + 1 == CellObject.DocumentCol - 1 && mcc.Y == CellObject.DocumentRow - 1)
                                    {
                                        mc.OdX = mcc.OdX;
                                        mergeovaneHeder.Remove(mcc);
                                        break;
                                    }
                                }
                            }
                            mergeovane.AddLast(mc);
                        }
                        else
                        {
                            // An empty merge cell first tries to extend a span with a value on its
                            // row, then a pending empty run. Otherwise it starts a new run.
                            // Example for row 3, where column 2 holds "Total" and columns 3 and 4
                            // are empty: the span starts at 0-based 1..1, column 3 hits DoX+1 == 2
                            // and grows it to 1..2, and column 4 grows it to 1..3.
                            bool dodato = false;
                            if (mergeovane.Count > 0)
                            {
                                foreach (MergeovanaCelija mch in mergeovane)
                                {
                                    MergeovanaCelija mcc = mch;
                                    // This branch lowers the entry's OdX by one when the span
                                    // starts just right of this cell, so the span reaches it.
                                    if (mcc.OdX == CellObject.DocumentCol && mcc.Y == CellObject.DocumentRow - 1)
                                    {
                                        mcc.OdX -= 1;
                                        dodato = true;
                                        break;
                                    }
                                    else if (mcc.DoX + 1 == CellObject.DocumentCol - 1 && mcc.Y == CellObject.DocumentRow - 1)
                                    {
                                        mcc.DoX += 1;
                                        dodato = true;
                                        break;
                                    }
                                }
                            }
                            // provera za header liste
                            if (!dodato)
                            {
                                // The same adjacency tests, applied to runs of empty cells, let
                                // consecutive empty cells collect before the cell with a value
                                // arrives.
                                if (mergeovaneHeder.Count > 0)
                                {
                                    foreach (MergeovanaCelija mch in mergeovaneHeder)
                                    {
                                        MergeovanaCelija mcc = mch;
                                        if (mcc.OdX == CellObject.DocumentCol && mcc.Y == CellObject.DocumentRow - 1)
                                        {
                                            mcc.OdX -= 1;
                                            dodato = true;
                                            break;
                                        }
                                        else if (mcc.DoX + 1 == CellObject.DocumentCol - 1 && mcc.Y == CellObject.DocumentRow - 1)
                                        {
                                            mcc.DoX += 1;
                                            dodato = true;
                                            break;
                                        }
                                    }
                                }
                                if (!dodato)
                                {
                                    // No neighbour was found, so a one-column pending run is
                                    // started with empty text.
                                    MergeovanaCelija mc = new MergeovanaCelija(CellObject.DocumentCol - 1, CellObject.DocumentCol - 1, CellObject.DocumentRow - 1, "");
                                    mergeovaneHeder.AddLast(mc);
                                }
                            }
                        }
                    }
                    // The style is chosen from three things: bold or regular weight, fill or no
                    // fill, and the object type. TipDoc2 and TipDoc3 get numeric formats with two
                    // or three decimals. TipDoc4 and TipDoc5 get centred text, at 9pt and 12pt.
                    // Every other type gets a left-aligned 9pt style. For example, a bold filled
                    // TipDoc3 cell gets CellStyleNumber33ssr.
                    if (CellObject.FontBold)
                    {
                        if (CellObject.ImaBackColor)
                        {
                            switch (CellObject.TipObjekta)
                            {
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc2:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = CellStyleNumber22ssr;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc3:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = CellStyleNumber33ssr;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc4:
                                    // Only bold filled TipDoc4 and TipDoc5 cells set startOnRow,
                                    // and the last such cell wins. Rows above it, such as titles,
                                    // are then ignored when column widths are measured.
                                    startOnRow = CellObject.DocumentRow - 1;
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = DataHeaderStyleRegularBold2ssr;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc5:
                                    startOnRow = CellObject.DocumentRow - 1;
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = DataHeaderStyleRegularSRed4;
                                    break;
                                default:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = DataHeaderStyleRegularBold2sr;
                                    break;
                            }
                        }
                        else
                        {
                            switch (CellObject.TipObjekta)
                            {
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc2:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = CellStyleNumber22;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc3:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = CellStyleNumber33;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc4:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = DataHeaderStyleRegularBold2;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc5:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = stilHeader2;
                                    break;
                                default:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = DataHeaderStyleRegularBold;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        if (CellObject.ImaBackColor)
                        {
                            switch (CellObject.TipObjekta)
                            {
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc2:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = CellStyleNumber222sabr;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc3:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = CellStyleNumber333333r;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc4:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = DataHeaderStyleRegular8Ssr;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc5:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = DataHeaderStyleRegularSRed2;
                                    break;
                                default:
                                    // Only the default regular-weight filled cell is checked for a
                                    // sign. decimal.TryParse uses the current culture, and text
                                    // that does not parse leaves 0. A null value makes ToString
                                    // throw, which is caught, so the value also stays 0. A value
                                    // reading as -3 gets the red style; 0, positive values and
                                    // non-numeric text get the yellow one.
                                    decimal countNegative = 0;
                                    try
                                    {
                                        decimal.TryParse(sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Value.ToString(), out countNegative);
                                    }
                                    catch { }
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = (countNegative < 0) ? CellStyleNumberNauto : DataHeaderStyleRegular8Sr;
                                    break;
                            }
                        }
                        else
                        {
                            switch (CellObject.TipObjekta)
                            {
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc2:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = CellStyleNumber22ss;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc3:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = CellStyleNumber33ss;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc4:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = DataHeaderStyleRegularBold2ss;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.TipDoc5:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = DataHeaderStyleRegular2;
                                    break;
                                default:
                                    sheet[CellObject.DocumentRow - 1, CellObject.DocumentCol - 1].Style = DataHeaderStyleRegularBold2s;
                                    break;
                            }
                        }
                    }
                }

                // Spans are merged only after every cell of the sheet is written, so they are
                // already final. Pending runs without a value are not in this list.
                foreach (MergeovanaCelija currentCelija in mergeovane)
                {
                    MergeovanaCelija mergedCell = currentCelija;
                    // Each span covers a single row, Y to Y, from OdX to DoX. A handler may change
                    // the range and may set XSetStyle.
                    EpOnFormatDataHeaderEventArgs epOnFormatDataHeader = new EpOnFormatDataHeaderEventArgs(mergedCell.Y, mergedCell.Y, mergedCell.OdX, mergedCell.DoX, false);
                    // This call is not wrapped in try, so an exception from a handler leaves the
                    // whole method before the save dialog.
                    OnEpOnFormatDataHeader(epOnFormatDataHeader);
                    // Korisnik ne zeli da mu formatira broj celija za njegove potrebe
                    C1.C1Excel.XLCellRange mr = new C1.C1Excel.XLCellRange(epOnFormatDataHeader.RowFrom, epOnFormatDataHeader.RowTo, epOnFormatDataHeader.ColumnFrom, epOnFormatDataHeader.ColumnTo);
                    // The range comes from the event arguments rather than from the span, so
                    // whatever range a handler leaves is what gets merged.
                    XLBook1.Sheets[SheetNumber - 1].MergedCells.Add(mr);

                    if (epOnFormatDataHeader.XSetStyle)
                    {
                        // Iteriraj kroz dodatu celiju kao mergovana
                        C1.C1Excel.XLCellRange MergingForStyling = sheet.MergedCells[sheet.MergedCells.Count - 1];
                        for (int MergeRow = MergingForStyling.RowFrom; MergeRow <= MergingForStyling.RowTo; MergeRow++)
                        {
                            // Za ostale celije u redu koji je mergovan setuj headerStyle
                            sheet[MergeRow, MergingForStyling.ColumnFrom].Style = DataHeaderStyleBackBlueRegular8;
                        }
                    }
                }


                // Iterate frozen header columns
                for (int n = 1; n < lastFrozenColumn + 1; n++)
                {
                    // The loop ends with Frozen equal to lastFrozenColumn; for example, 3 freezes
                    // columns A to C. With 0 or a negative value the loop does not run and the
                    // template's setting stays.
                    sheet.Columns.Frozen = n;
                }

                // Autoresize columns
                int fromRow = startOnRow;

                // tehnika koja obradjuje slucaj sa autoresize celija
                try
                {
                    // A screen Graphics object is used only to measure strings in pixels, and the
                    // using block releases it.
                    using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                    {

                        // Each column is sized from its cells at and below startOnRow, skipping
                        // null values and cells inside any merged range. Merged text spans several
                        // columns, so it would otherwise widen a single one.
                        for (int i = 0; i < sheet.Columns.Count; i++)
                        {
                            // A value of -1 means nothing was measured, and in that case the
                            // column keeps its template width.
                            int maxWidth = -1;

                            for (int j = fromRow; j < sheet.Rows.Count; j++)
                            {
                                object cellValue = sheet[j, i].Value;

                                // ignore merged cells
                                bool isMerged = false;
                                // Each cell is tested against every merged range, including the
                                // header rows and ranges added by handlers.
                                for (int k = 0; k < sheet.MergedCells.Count; k++)
                                {
                                    if (j >= sheet.MergedCells[k].RowFrom && j <= sheet.MergedCells[k].RowTo && i >= sheet.MergedCells[k].ColumnFrom && i <= sheet.MergedCells[k].ColumnTo)
                                    {
                                        isMerged = true;
                                        break;
                                    }
                                }

                                if (cellValue != null && !isMerged)
                                {
                                    string text = cellValue.ToString();
                                    XLStyle style = sheet[j, i].Style;

                                    //convert the value to a formatted string (using
                                    // extended C1Excel table formats, see help for details
                                    if (style != null && style.Format.Length > 0 && cellValue is IFormattable)
                                    {
                                        // The Excel format is converted to a .NET format string
                                        // and applied with the chosen culture, so the measured
                                        // text matches what Excel shows. For example, 1234.5 with
                                        // "#,##0.00" measures as "1.234,50" under sr-Latn. Strings
                                        // are not IFormattable and are measured as they are.
                                        string fmt = C1.C1Excel.XLStyle.FormatXLToDotNet(style.Format);
                                        text = ((IFormattable)cellValue).ToString(fmt, culture);
                                    }

                                    //measure the formatted cell text:
                                    Font font = sheet.Book.DefaultFont;    //start with the default font
                                    // The font comes from the cell's style, or from the book's
                                    // default font when the style has none.
                                    if (style != null && style.Font != null)
                                    {
                                        font = style.Font;
                                    }

                                    // Appending "XX" adds about two characters of padding, and
                                    // Size.Ceiling rounds the measured size up to whole pixels.
                                    Size sz = Size.Ceiling(g.MeasureString(text + "XX", font));

                                    //maximize width of current column
                                    if (columnWidths[i] > maxWidth) maxWidth = columnWidths[i];
                                    // columnWidths[i] acts as a minimum pixel width, applied only
                                    // when the column has at least one measured cell. With 80 in
                                    // the list, a 65-pixel text gives 80 and a 120-pixel text
                                    // gives 120. The list needs an entry for every column index of
                                    // the sheet.
                                    if (sz.Width > maxWidth) maxWidth = sz.Width;
                                }
                            }
                            // Column widths are set in twips, so the pixel maximum is converted
                            // first.
                            if (maxWidth > -1) sheet.Columns[i].Width = C1.C1Excel.C1XLBook.PixelsToTwips(maxWidth);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while sizing stops sizing for this sheet only; columns already
                    // processed keep their new widths, and the next sheet still gets sized.
                    var ipop = ex.Message;
                }
            }

            // The save dialog is shown once, after every sheet has been processed.
            System.Windows.Forms.SaveFileDialog dialog1 = new System.Windows.Forms.SaveFileDialog();
            try
            {
                // Proposes the name of the last sheet that was filled.
                dialog1.FileName = sacuvaj;
                dialog1.InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal);
                // ForsiramXLSX decides whether the older .xls format is offered. In either case
                // FilterIndex 1 preselects .xlsx.
                if (!ForsiramXLSX)
                {
                    dialog1.Filter = "Excel 2010|*.xlsx|Excel|*.xls";
                }
                else
                {
                    dialog1.Filter = "Excel 2010|*.xlsx";
                }
                dialog1.FilterIndex = 1; 
                // Cancelling discards the filled book without saving it.
                if (dialog1.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        XLBook1.Save(dialog1.FileName);
                    }
                    catch (Exception ex)
                    {
                        // Only this exact library message gets the translated explanation. Any
                        // other save failure shows its raw message, and both cases return without
                        // offering to open the file.
                        if (ex.Message == "Failed to create storage file.")
                        {
                            PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829")); // "Datoteka sa istim nazivom je već otvorena. Zatvorite prozor i pokušajte ponovo."
                            return;
                        }
                        PorukaDlg.PrikaziGresku(ex.Message);
                        return;
                    }

                    // Pitaj da li zelis da otvoris excell fajl
                    // 6915
                    if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // Opens the saved file after the user confirms.
                        BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(dialog1.FileName);
                    }
                    else
                    {
                        // Otherwise the user gets an information box confirming that the file was
                        // saved.
                        BazneKlase.EpUtil.EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"), BazneKlase.BazneFunkcije.dajTextPoruke("4389"), true, BazneKlase.EpUtil.EpMessageBoxType.FilesSavedToExcel, BazneKlase.EpUtil.EpMessageBoxIcon.Information);
                    }
                }
            }
            finally
            {
                // The finally block disposes of the dialog on every path, including the early
                // returns after a failed save.
                dialog1.Dispose();
            }
        }
    }
}
