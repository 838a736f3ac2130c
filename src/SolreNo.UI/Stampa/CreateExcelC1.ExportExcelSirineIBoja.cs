/*
 * Builds a ComponentOne Excel workbook from a collection of sheet descriptions, then asks the user
 * where to save it and offers to open the file. Each sheet description supplies cells with 1-based
 * row and column positions, a value, a merge flag, bold and background flags, and an object type;
 * these choose one of a set of styles created once for the book. Merge spans are assembled while
 * the cells are read, then passed one by one through the EpOnFormatDataHeader event before they
 * are merged. The EpOnBeforeExportExcel event can change margins and orientation for each sheet
 * before it is filled. Column widths are then computed by measuring the text of every unmerged
 * cell below the last recorded header row.
 */
using System;
using System.Collections.Generic;
using C1.C1Excel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using Albeno.Init;
using BazneKlase;
using BazneKlase.EpUtil;

namespace SolreNo.UI.Stampa
{
    public partial class CreateExcelC1
    {
        /// <summary>
        /// Fills one worksheet per entry in sheets, in order, then shows a save dialog.
        /// isHeaderReport adds the active company's name, address and place in the first three
        /// rows. columnWidths gives a minimum pixel width per column and must hold an entry for
        /// every column the sheet ends up with. cl is the background colour of merged header cells
        /// whose handler requests styling.
        /// </summary>
        public static void ExportExcel(BibliotekaKlasa.Kolekcije.ExcelSheetsCollection sheets, bool isHeaderReport, List<int> columnWidths, Color cl)
        {
        // Culture used only to format numbers while measuring column widths; it does not change
        // the values written to the cells.
        System.Globalization.CultureInfo ci;
            try
            {
                // GetCultureInfo throws for an unknown or null culture name, so any failure here
                // falls back to the fixed Serbian Latin culture below.
                ci = System.Globalization.CultureInfo.GetCultureInfo(AktivanJezik.Jezik.NazivKulture);
            }
            catch
            {
                ci = System.Globalization.CultureInfo.GetCultureInfo("sr-Latn-CS");
            }

            // A new book already contains one sheet, which is why the loop can read book.Sheets[0]
            // before adding any sheet.
            C1XLBook book = new C1XLBook();

            // Kept only as the background of xlstyle25, the merged header style.
            Color clToColor;
            clToColor = cl;

            // All styles are created once against this book and shared by every sheet and cell
            // that uses them, so changing one changes every cell it was assigned to.
            XLStyle xlstyle1 = new XLStyle(book);  //Stampa zaglavlja
            xlstyle1.Font = new Font("Tahoma", 12, System.Drawing.FontStyle.Bold);
            xlstyle1.ForeColor = Color.Black;

            XLStyle xlstyle10 = new XLStyle(book);  //Stampa zaglavlja sa centriranjem kolona
            xlstyle10.Font = new Font("Tahoma", 12, System.Drawing.FontStyle.Bold);
            xlstyle10.ForeColor = Color.Black;
            xlstyle10.AlignHorz = XLAlignHorzEnum.Center;
            

            XLStyle xlstyle2 = new XLStyle(book);  //Stampa detalja
            xlstyle2.Font = new Font("Tahoma", 12, System.Drawing.FontStyle.Regular);
            xlstyle2.ForeColor = Color.Black;           

            XLStyle xlstyle11 = new XLStyle(book);  //Stampa detalja sa centriranjem kolona
            xlstyle11.Font = new Font("Tahoma", 12, System.Drawing.FontStyle.Regular);
            xlstyle11.ForeColor = Color.Black;
            xlstyle11.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle xlstyle12 = new XLStyle(book);  //Stampa detalja sa obojcqenom pozadinom
            xlstyle12.Font = new Font("Tahoma", 12, System.Drawing.FontStyle.Regular);
            xlstyle12.ForeColor = Color.Black;
            xlstyle12.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle12.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle12.BorderTop = XLLineStyleEnum.Thin;
            xlstyle12.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle12.BorderRight = XLLineStyleEnum.Thin;

            XLStyle xlstyle13 = new XLStyle(book);  //Stampa detalja sa obojcqenom pozadinom sa centriranjem kolona
            xlstyle13.Font = new Font("Tahoma", 12, System.Drawing.FontStyle.Regular);
            xlstyle13.ForeColor = Color.Black;
            xlstyle13.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle13.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle13.BorderTop = XLLineStyleEnum.Thin;
            xlstyle13.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle13.BorderRight = XLLineStyleEnum.Thin;
            xlstyle13.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle xlstyle14 = new XLStyle(book);  //Stampa detalja sa obojcqenom pozadinom i podebljanim slovima
            xlstyle14.Font = new Font("Tahoma", 12, System.Drawing.FontStyle.Bold);
            xlstyle14.ForeColor = Color.Black;
            xlstyle14.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle14.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle14.BorderTop = XLLineStyleEnum.Thin;
            xlstyle14.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle14.BorderRight = XLLineStyleEnum.Thin;

            XLStyle xlstyle15 = new XLStyle(book);  //Stampa detalja sa obojcqenom pozadinom i podebljanim slovima i cs
            xlstyle15.Font = new Font("Tahoma", 12, System.Drawing.FontStyle.Bold);
            xlstyle15.ForeColor = Color.Black;
            xlstyle15.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle15.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle15.BorderTop = XLLineStyleEnum.Thin;
            xlstyle15.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle15.BorderRight = XLLineStyleEnum.Thin;
            xlstyle15.AlignHorz = XLAlignHorzEnum.Center;

            // The 9-point styles from here on are the ones the cell loop actually assigns; bold
            // versus regular follows edc.FontBold.
            XLStyle xlstyle3 = new XLStyle(book);  //Stampa uslova
            xlstyle3.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Bold);
            xlstyle3.ForeColor = Color.Black;


            XLStyle xlstyle8 = new XLStyle(book);  //Stampa uslova sa centriranjem kolona
            xlstyle8.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Bold);
            xlstyle8.ForeColor = Color.Black;
            xlstyle8.AlignHorz = XLAlignHorzEnum.Center;

            // The "0.00" and "0.000" formats are Excel number formats; the measuring loop converts
            // them with FormatXLToDotNet so the measured text matches what Excel will display.
            XLStyle xlstyle9 = new XLStyle(book);  //Stampa uslova sa formatom brojeva
            xlstyle9.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Bold);
            xlstyle9.ForeColor = Color.Black;
            xlstyle9.AlignHorz = XLAlignHorzEnum.Right;
            xlstyle9.Format = "0.00";

            XLStyle xlstyle7 = new XLStyle(book);  //Stampa uslova sa formatom brojeva
            xlstyle7.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Bold);
            xlstyle7.ForeColor = Color.Black;
            xlstyle7.AlignHorz = XLAlignHorzEnum.Right;
            xlstyle7.Format = "0.000";

            XLStyle xlstyle4 = new XLStyle(book);  //Stampa uslova
            xlstyle4.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Regular);
            xlstyle4.ForeColor = Color.Black;


            XLStyle xlstyle6 = new XLStyle(book);  //Stampa uslova sa centriranjem kolona
            xlstyle6.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Regular);
            xlstyle6.ForeColor = Color.Black;
            xlstyle6.AlignHorz = XLAlignHorzEnum.Center;


            XLStyle xlstyle5 = new XLStyle(book);  //Stampa uslova sa formatom brojeva
            xlstyle5.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Regular);
            xlstyle5.ForeColor = Color.Black;
            xlstyle5.AlignHorz = XLAlignHorzEnum.Right;
            xlstyle5.Format = "0.00";

            XLStyle xlstyle18 = new XLStyle(book);  //Stampa uslova sa formatom brojeva
            xlstyle18.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Regular);
            xlstyle18.ForeColor = Color.Black;
            xlstyle18.AlignHorz = XLAlignHorzEnum.Right;
            xlstyle18.Format = "0.000";

            // This bordered light-yellow group is used when edc.ImaBackColor is set; the plain
            // styles above are used otherwise.
            XLStyle xlstyle16 = new XLStyle(book);  //Stampa uslova sa obojcqenom pozadinom
            xlstyle16.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Bold);
            xlstyle16.ForeColor = Color.Black;
            xlstyle16.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle16.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle16.BorderTop = XLLineStyleEnum.Thin;
            xlstyle16.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle16.BorderRight = XLLineStyleEnum.Thin;


            XLStyle xlstyle17 = new XLStyle(book);  //Stampa uslova sa obojcqenom pozadinom sa centriranjem kolona
            xlstyle17.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Bold);
            xlstyle17.ForeColor = Color.Black;
            xlstyle17.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle17.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle17.BorderTop = XLLineStyleEnum.Thin;
            xlstyle17.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle17.BorderRight = XLLineStyleEnum.Thin;
            xlstyle17.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle xlstyle19 = new XLStyle(book);  //Stampa uslova sa obojcqenom pozadinom i formatom brojeva
            xlstyle19.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Bold);
            xlstyle19.ForeColor = Color.Black;
            xlstyle19.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle19.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle19.BorderTop = XLLineStyleEnum.Thin;
            xlstyle19.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle19.BorderRight = XLLineStyleEnum.Thin;
            xlstyle19.AlignHorz = XLAlignHorzEnum.Right;
            xlstyle19.Format = "0.00";

            XLStyle xlstyle20 = new XLStyle(book);  //Stampa uslova sa obojcqenom pozadinom i formatom brojeva
            xlstyle20.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Bold);
            xlstyle20.ForeColor = Color.Black;
            xlstyle20.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle20.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle20.BorderTop = XLLineStyleEnum.Thin;
            xlstyle20.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle20.BorderRight = XLLineStyleEnum.Thin;
            xlstyle20.AlignHorz = XLAlignHorzEnum.Right;
            xlstyle20.Format = "0.000";

            XLStyle xlstyle21 = new XLStyle(book);  //Stampa uslova sa obojcqenom pozadinom
            xlstyle21.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Regular);
            xlstyle21.ForeColor = Color.Black;
            xlstyle21.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle21.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle21.BorderTop = XLLineStyleEnum.Thin;
            xlstyle21.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle21.BorderRight = XLLineStyleEnum.Thin;

            XLStyle xlstyle22 = new XLStyle(book);  //Stampa uslova sa obojcqenom pozadinom sa centriranjem kolona
            xlstyle22.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Regular);
            xlstyle22.ForeColor = Color.Black;
            xlstyle22.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle22.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle22.BorderTop = XLLineStyleEnum.Thin;
            xlstyle22.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle22.BorderRight = XLLineStyleEnum.Thin;
            xlstyle22.AlignHorz = XLAlignHorzEnum.Center;

            XLStyle xlstyle23 = new XLStyle(book);  //Stampa uslova sa obojcqenom pozadinom i formatom brojeva
            xlstyle23.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Regular);
            xlstyle23.ForeColor = Color.Black;
            xlstyle23.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle23.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle23.BorderTop = XLLineStyleEnum.Thin;
            xlstyle23.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle23.BorderRight = XLLineStyleEnum.Thin;
            xlstyle23.AlignHorz = XLAlignHorzEnum.Right;
            xlstyle23.Format = "0.00";

            XLStyle xlstyle24 = new XLStyle(book);  //Stampa uslova sa obojcqenom pozadinom i formatom brojeva
            xlstyle24.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Regular);
            xlstyle24.ForeColor = Color.Black;
            xlstyle24.BackColor = Color.FromArgb(255, 255, 192);
            xlstyle24.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle24.BorderTop = XLLineStyleEnum.Thin;
            xlstyle24.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle24.BorderRight = XLLineStyleEnum.Thin;
            xlstyle24.AlignHorz = XLAlignHorzEnum.Right;
            xlstyle24.Format = "0.000";

            // Applied only when an EpOnFormatDataHeader handler sets XSetStyle; combines the
            // caller's colour with a double bottom border, centring both ways and word wrap so a
            // long header fits the merged area.
            XLStyle xlstyle25 = new XLStyle(book);  //Stampa za mergovanu headersku celiju
            xlstyle25.Font = new Font("Tahoma", 8, System.Drawing.FontStyle.Bold);
            xlstyle25.ForeColor = Color.Black;
            xlstyle25.BackColor = clToColor;
            xlstyle25.BorderBottom = XLLineStyleEnum.Double;
            xlstyle25.BorderTop = XLLineStyleEnum.Thin;
            xlstyle25.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle25.BorderRight = XLLineStyleEnum.Thin;
            xlstyle25.AlignVert = XLAlignVertEnum.Center;  
            xlstyle25.AlignHorz = XLAlignHorzEnum.Center;
            xlstyle25.WordWrap=true;

            // Red-background variant of xlstyle21, chosen only for regular, back-coloured cells of
            // the default type whose value parses as a negative decimal.
            XLStyle xlstyle26 = new XLStyle(book);  //Stampa uslova sa obojcqenom pozadinom
            xlstyle26.Font = new Font("Tahoma", 9, System.Drawing.FontStyle.Regular);
            xlstyle26.ForeColor = Color.Black;
            xlstyle26.BackColor = Color.FromArgb(207, 0, 15);
            xlstyle26.BorderBottom = XLLineStyleEnum.Thin;
            xlstyle26.BorderTop = XLLineStyleEnum.Thin;
            xlstyle26.BorderLeft = XLLineStyleEnum.Thin;
            xlstyle26.BorderRight = XLLineStyleEnum.Thin;
            xlstyle26.AlignHorz = XLAlignHorzEnum.Right;
            xlstyle26.Format = "0.00";

            // n is the zero-based index of the sheet being filled and, after its increment, the
            // count of sheets done; maxYpointSheet marks the row where width measurement starts
            // for the current sheet.
            int n = 0;
            int maxYpointSheet = 0;
            foreach (BibliotekaKlasa.Kolekcije.ExcelDocumentCollection eds in sheets)
            {
                //Pravim listu sa koordinatama za mergovanje celija
                //Najpre svaki mergovan obj iz document collection stavim u rezervnu koordinatnu listu
                LinkedList<MergeovanaCelija> coordList = new LinkedList<MergeovanaCelija>();
                // coordList holds spans that carry a non-empty label and will be merged;
                // reservedCoordList holds runs of empty merge cells seen before any labeled
                // neighbour, so they can be joined when that neighbour arrives.
                LinkedList<MergeovanaCelija> reservedCoordList = new LinkedList<MergeovanaCelija>();

                // Reads the sheet at index n; the previous iteration added it through
                // book.Sheets.Add, or it is the book's initial sheet when n is 0.
                XLSheet sheet1 = book.Sheets[n];

                // The event args start from the sheet's current print settings so a handler can
                // read them, change them and set Handled.
                EpOnBeforeExportExcelEventArgs ep = new EpOnBeforeExportExcelEventArgs(n, sheet1.PrintSettings.MarginTop, sheet1.PrintSettings.MarginBottom,
                                                                                       sheet1.PrintSettings.MarginLeft, sheet1.PrintSettings.MarginRight, sheet1.PrintSettings.Landscape, false);

                try
                {
                    // Any exception from a handler is swallowed; the sheet then keeps whatever
                    // settings ep holds.
                    OnEpOnBeforeExportExcel(ep);
                }
                catch
                {
                }

                try
                {
                    // Without Handled the handler's values are ignored and the sheet keeps its
                    // default margins and orientation.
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

                // n is incremented here, so book.Sheets[n - 1] below still refers to sheet1.
                sheet1.Name = eds.SheetName;
                n++;
                
                if (isHeaderReport)
                {
                try
                {
                        // dodajem zaglavlje preduzeca u prve tri vrste 
                        XLCellRange opg = new XLCellRange(0, 0, 0, 7);
                        // Merges rows 0, 1 and 2 each across columns 0 to 7 so each header line
                        // spans eight columns.
                        book.Sheets[n - 1].MergedCells.Add(opg);
                        opg = new XLCellRange(1, 1, 0, 7);
                        book.Sheets[n - 1].MergedCells.Add(opg);
                        opg = new XLCellRange(2, 2, 0, 7);
                        book.Sheets[n - 1].MergedCells.Add(opg);

                        // Trim throws if a company property is null; the catch then drops the
                        // remaining header lines but keeps the merges already added.
                        sheet1[0, 0].Value = Setuj.pNazivAktivnogPreduzeca.Trim();
                        sheet1[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca.Trim();
                        sheet1[2, 0].Value = Setuj.pMestoAktivnogPreduzeca.Trim();
                }
                catch { };
                }
                // Reset per sheet so a header row recorded on an earlier sheet does not skip rows
                // here.
                maxYpointSheet = 0;
                // Document positions are 1-based, hence the - 1 on every row and column index into
                // the sheet.
                foreach (BibliotekaKlasa.Kolekcije.ExcelDocumentObject edc in eds)
                {
                    // dodajem vrednosti u sheet po redu i koloni
                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Value = edc.Value;

                    // Merge cells on one row are joined into horizontal spans: a cell with a value
                    // starts a labeled span, and empty merge cells extend the neighbouring span by
                    // one column.
                    if (edc.DaLiMerge)
                    {
                        // An empty string or null value is treated as an extension cell, not as a
                        // label.
                        if(edc.Value!=null && edc.Value!="")
                        { 
                        // A new span whose start and end are both this zero-based column on this
                        // zero-based row, carrying the label text.
                        MergeovanaCelija opg1 = new MergeovanaCelija(edc.DocumentCol - 1, edc.DocumentCol - 1, edc.DocumentRow - 1, edc.Value.ToString());
                        if (reservedCoordList.Count > 0)
                        {
                            // Joins a reserved empty run lying directly right or left of this
                            // cell. Example: with the label at DocumentCol 2 (zero-based 1), a
                            // reserved run starting at zero-based column 2 matches OdX ==
                            // DocumentCol, so the new span takes its DoX.
                            foreach (MergeovanaCelija opgRes in reservedCoordList)
                            {
                                MergeovanaCelija opg = opgRes;
                                if (opg.OdX == edc.DocumentCol && opg.Y == edc.DocumentRow - 1)
                                {
                                    opg1.DoX = opg.DoX;
                                    // Removing from the list being enumerated is allowed only
                                    // because the loop breaks right after; at most one reserved
                                    // run is joined per label.
                                    reservedCoordList.Remove(opg);
                                    break;
                                }
                                else if (opg.DoX + 1 == edc.DocumentCol - 1 && opg.Y == edc.DocumentRow - 1)
                                {
                                    opg1.OdX = opg.OdX;
                                    reservedCoordList.Remove(opg);
                                    break;
                                }
                            }
                        }

                        // The span is kept in coordList even when no reserved run matched, so a
                        // single labeled cell is still merged later as a one-cell range.
                        coordList.AddLast(opg1);
                        }
                        else
                        {
                            // prosao records whether this empty cell was attached to an existing
                            // span or run.
                            bool prosao = false;

                            if (coordList.Count > 0)
                            {
                                // Extends a labeled span by one column. Example: span at
                                // zero-based columns 1..1 on the same row, empty cell at
                                // DocumentCol 3 (zero-based 2): DoX + 1 == 2, so DoX becomes 2.
                                // Only cells directly next to a span's edge match.
                                foreach (MergeovanaCelija opgRes in coordList)
                                {
                                    MergeovanaCelija opg = opgRes;
                                    if (opg.OdX == edc.DocumentCol && opg.Y == edc.DocumentRow - 1)
                                    {
                                        opg.OdX -= 1;
                                        prosao = true;
                                        break;
                                    }
                                    else if (opg.DoX + 1 == edc.DocumentCol - 1 && opg.Y == edc.DocumentRow - 1)
                                    {
                                        opg.DoX += 1;
                                        prosao = true;
                                        break;
                                    }
                                }
                            }

                            // With no labeled neighbour, the cell may still lengthen a run of
                            // empty cells waiting for their label.
                            if (!prosao)
                            {
                                if (reservedCoordList.Count > 0)
                                {
                                    foreach (MergeovanaCelija opgRes in reservedCoordList)
                                    {
                                        MergeovanaCelija opg = opgRes;
                                        if (opg.OdX == edc.DocumentCol && opg.Y == edc.DocumentRow - 1)
                                        {
                                            opg.OdX -= 1;
                                            prosao = true;
                                            break;
                                        }
                                        else if (opg.DoX+1 == edc.DocumentCol - 1 && opg.Y == edc.DocumentRow - 1)
                                        {
                                            opg.DoX += 1;
                                            prosao = true;
                                            break;
                                        }
                                        
                                    }
                                }
                                if (!prosao)
                                {
                                    // Starts a new unlabeled one-column run; runs never joined to
                                    // a label stay in reservedCoordList and are not merged.
                                    MergeovanaCelija mergedCel = new MergeovanaCelija(edc.DocumentCol - 1, edc.DocumentCol - 1, edc.DocumentRow - 1, "");
                                    reservedCoordList.AddLast(mergedCel);
                                }

                            }
                        }
                    }
                    // The style comes from three choices: bold or regular, background or none, and
                    // the object type (two number formats, two centred header types, or default).
                    if (edc.FontBold)
                    {
                        if (edc.ImaBackColor)
                        {
                            switch (edc.TipObjekta)
                            {
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.CalculationCrossGridStampaFormatNumber:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle19;
                                    break;

                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.CalculationCrossGridStampaFormatNumber4:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle20;
                                    break;

                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.HeaderCenterNoBackground:
                                    // Only the bold back-coloured header types record a row; the
                                    // last such cell processed wins, and width measurement starts
                                    // at that row so header text does not widen the columns.
                                    maxYpointSheet = edc.DocumentRow - 1;
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle17;
                                    break;

                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.HeaderCenterNoBackgroundCol7:
                                    // Same row marker as the case above, here for the Col7 header
                                    // type with the 12-point centred style.
                                    maxYpointSheet = edc.DocumentRow - 1;;
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle15;
                                    break;

                                default:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle16;
                                    break;
                            }

                        }
                        else
                        {
                            switch (edc.TipObjekta)
                            {
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.CalculationCrossGridStampaFormatNumber:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle9;
                                    break;

                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.CalculationCrossGridStampaFormatNumber4:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle7;
                                    break;

                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.HeaderCenterNoBackground:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle8;
                                    break;

                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.HeaderCenterNoBackgroundCol7:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle10;
                                    break;

                                default:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle3;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        if (edc.ImaBackColor)
                        {
                            switch (edc.TipObjekta)
                            {
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.CalculationCrossGridStampaFormatNumber:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle23;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.CalculationCrossGridStampaFormatNumber4:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle24;
                                    break;

                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.HeaderCenterNoBackground:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle22;
                                    break;

                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.HeaderCenterNoBackgroundCol7:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle13;
                                    break;

                                default:
                                    // For the default regular back-coloured cell, the value's sign
                                    // picks between the red and the light-yellow style.
                                    decimal dct = 0;
                                    try
                                    {
                                        // TryParse without a culture uses the current thread
                                        // culture; a null Value makes ToString throw, the catch
                                        // leaves dct at 0, and the cell gets xlstyle21.
                                        decimal.TryParse(sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Value.ToString(), out dct);
                                    }
                                    catch { }
                                    if (dct < 0)
                                        sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle26;
                                    else
                                        sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle21;
                                    break;
                            }
                        }
                        else
                        {
                            switch (edc.TipObjekta)
                            {
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.CalculationCrossGridStampaFormatNumber:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle5;
                                    break;
                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.CalculationCrossGridStampaFormatNumber4:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle18;
                                    break;

                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.HeaderCenterNoBackground:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle6;
                                    break;

                                case BibliotekaKlasa.Kolekcije.ExcelObjectType.HeaderCenterNoBackgroundCol7:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle11;
                                    break;

                                default:
                                    sheet1[edc.DocumentRow - 1, edc.DocumentCol - 1].Style = xlstyle4;
                                    break;
                            }
                        }
                    }
                }

                // Merges are applied only after all cells are written, so every span already has
                // its final width.
                foreach (MergeovanaCelija mrg in coordList)
                {
                    // The handler receives rows Y..Y and columns OdX..DoX and may change the range
                    // or set XSetStyle; exceptions from it are not caught and stop the export.
                    EpOnFormatDataHeaderEventArgs aa=new EpOnFormatDataHeaderEventArgs(mrg.Y, mrg.Y, mrg.OdX, mrg.DoX, false);
                        
                    OnEpOnFormatDataHeader(aa);                    
                    
                    XLCellRange opg1 = new XLCellRange(aa.RowFrom, aa.RowTo, aa.ColumnFrom, aa.ColumnTo);
                    // The range read back from the handler is the one merged, not the span's own
                    // coordinates.
                    book.Sheets[n - 1].MergedCells.Add(opg1);

                    if(aa.XSetStyle)
                    { 
                        // The range just added is the last in MergedCells, so this styles the
                        // first column of every row in the merged range.
                        XLCellRange cr = sheet1.MergedCells[(sheet1.MergedCells.Count - 1)];
                        for (int aaij = cr.RowFrom; aaij <= cr.RowTo; aaij++)
                            sheet1[aaij, cr.ColumnFrom].Style = xlstyle25;
                    }
                }
                
                int i;
                // Rows above skp are ignored when computing widths, so header and title rows do
                // not stretch the columns.
                int skp = maxYpointSheet;
                Graphics G;
                // A Graphics for the desktop window is used only for MeasureString; it is disposed
                // in the finally block even if measuring throws.
                G = Graphics.FromHwnd(System.IntPtr.Zero);
                try
                {
                    // For each column the width becomes the larger of columnWidths[j] and the
                    // widest measured cell, in pixels.
                    for (int j = 0; j < sheet1.Columns.Count; j++)
                    {
                        int maxw = -1;
                        for (i = skp; i < sheet1.Rows.Count; i++)
                        {
                            object v = sheet1[i, j].Value;

                            bool found = false;
                            // Cells inside any merged range are skipped because their text spans
                            // several columns, including the company header rows.
                            for (int I = 0; I < sheet1.MergedCells.Count; I++)
                            {
                                if (i >= sheet1.MergedCells[I].RowFrom &&
                                    i <= sheet1.MergedCells[I].RowTo &&
                                    j >= sheet1.MergedCells[I].ColumnFrom &&
                                    j <= sheet1.MergedCells[I].ColumnTo)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (v != null && !found)
                            {
                                string txt = v.ToString();
                                XLStyle style = sheet1[i, j].Style;
                                // Only IFormattable values with a non-empty style format are
                                // reformatted; other values are measured through ToString.
                                if (style != null && style.Format.Length > 0 && v is IFormattable)
                                {
                                    // format values for accurate measurement
                                    var format = XLStyle.FormatXLToDotNet(style.Format);
                                    txt = ((IFormattable)v).ToString(format, ci);
                                }

                                // measure content
                                var font = sheet1.Book.DefaultFont;
                                if (style != null)
                                    if (style.Font != null)
                                        font = style.Font;

                                // The "XX" adds about two characters of padding. Example:
                                // columnWidths[j] = 80 and the text measures 60 px, so maxw stays
                                // 80; if it measures 120 px, maxw becomes 120.
                                Size sz = Size.Ceiling(G.MeasureString(txt + "XX", font));
                                if (columnWidths[j] > maxw)
                                    maxw = columnWidths[j];
                                if (sz.Width > maxw)
                                    maxw = sz.Width;
                            }
                        }
                        // A column with no measurable cell keeps maxw at -1 and is left at its
                        // existing width; otherwise the pixel width is converted to twips, the
                        // unit C1 column widths use.
                        if (maxw > -1)
                            sheet1.Columns[j].Width = C1XLBook.PixelsToTwips(maxw);
                    }
                }
                finally
                {
                    G.Dispose();
                }

                // A new sheet is added only when another description follows, so the book ends
                // with exactly as many sheets as sheets has entries, and the next iteration finds
                // it at index n.
                if (n < sheets.Count)
                {
                    book.Sheets.Add();
                }
            }
            // The save step runs only after every sheet is built; cancelling the dialog discards
            // the book without any message.
            SaveFileDialog fileDialog = new SaveFileDialog();
            try
            {
                fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // When ForsiramXLSX is set, only the .xlsx filter is offered.
                if (!ForsiramXLSX)
                {
                    fileDialog.Filter = "Excel 2010|*.xlsx|Excel|*.xls";
                }
                else
                {
                    fileDialog.Filter = "Excel 2010|*.xlsx";
                }
                // FilterIndex is 1-based, so the .xlsx filter is preselected in both cases.
                fileDialog.FilterIndex = 1;
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        book.Save(fileDialog.FileName);
                    }
                    catch (Exception ex)
                    {
                        // This one save failure is matched by its exact exception message and gets
                        // message text 6829 from dajTextPoruke; any other exception shows its own
                        // message. In both cases the method returns without asking to open the
                        // file.
                        if (ex.Message == "Failed to create storage file.")
                        {
                            Albeno.Windows.Controls.GalromexDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                            return;
                        }
                        Albeno.Windows.Controls.GalromexDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                        return;
                    }
                    // pitam da otvori excel file
                    var dr = Albeno.Windows.Controls.GalromexDialogs.PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915"));

                    // Yes opens the saved file through EpH_OtvoriDokument; any other answer shows
                    // a confirmation built from message texts 4 and 4389.
                    if (dr == DialogResult.Yes)
                    {
                        BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(fileDialog.FileName);
                    }
                    else
                    {
                        EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"),
                                                       BazneKlase.BazneFunkcije.dajTextPoruke("4389"),
                                                       true, EpMessageBoxType.Done,
                                                       EpMessageBoxIcon.Info);
                    }
                }
            }
            finally
            {
                // The dialog is disposed on every path, including the early returns after a failed
                // save.
                if (fileDialog != null) ((IDisposable)(fileDialog)).Dispose();
            }
        }



        
    }
}
