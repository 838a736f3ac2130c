/*
 * Exports a POPDV book preview grid to an Excel workbook with C1Excel, then lets the user save and
 * open it. The nested method raises a start-export event and reads the data table, column list and
 * extra settings from that event's args. It builds the cell styles and maps the grid's columns to
 * Excel columns, with headers and widths chosen per book model (sales or purchases). It writes
 * each data row from row 15 down, turning rows with a positive "grouping" value into merged,
 * coloured caption rows, then fills the company block, title and tiered table header above, sets
 * print options and saves through a file dialog. The stop-export event is raised in a finally
 * block, so it fires on every exit, early returns included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using BibliotekaKlasa;
using BazneKlase;
using C1.C1Excel;
using Europos.Excel;
using BazneKlase.EpUtil;
using System.Drawing;
using EpControls.Base.Kolekcije;
using Europos.Windows.Controls.HubieDialogs;
using System.Data.OleDb;
using Europos;
using SolreNo.UI;
namespace SolreNo.UI.Stampa
{
    public static partial class EpH_C1_Helper 
    {

        #region EpH_ExportToExcel
       
        public static partial class EpH_ExportToExcel
        {
            /// <summary>
            /// Returns true once the export reaches its end, which includes the user cancelling the
            /// save dialog; returns false when there is no data, when a cell write or the save
            /// fails, or when the outer catch handles an exception.
            /// </summary>
            public static Boolean EpH_POPDV_Preview_Knjiga_Model1()
            {

                // Becomes true only when the last step of the inner try is reached; it is read
                // only by the closing return.
                Boolean IsFinished = false;
                // This outer try exists only for its finally, which raises the stop-export event
                // on every path out of the method.
                try
                {
                try
                {

                    // The args start almost empty. Everything read from them later (DT,
                    // COLUMNS_DATA, DODATNI_PODACI, SHEET_NAME, OUTLINE_LEVELS, REDOVI_ZAGLAVLJA)
                    // is read after the start event, so subscribers must fill them while handling
                    // it.
                    EpH_C1_Helper.EpH_C1_StartExportEventArgs _startExportEA = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<String>(), new List<EpH_ExcelColumnsData>(), null, null, null);

                    OnEpH_C1_StartExport(new object(), _startExportEA);

                    EpStStCollection distinctCollStopeDDV = null;
                    EpStStCollection distinctCollNaciniPorezivanja = null;
                    // Selects the book model in the column switch below; it stays 0 when slot 6
                    // cannot be read.
                    int lrbField = 0;
                    bool PrimeniGrid = false;
                    string prefixNaslova = "";
                    bool obracunPDV = false;

                    List<DataGridViewColumn> lColumns = new List<DataGridViewColumn>();


                    // Each DODATNI_PODACI slot is read in its own try, so a short or missing list
                    // keeps the default. Slot 0 falls back to the configured tax rates only when
                    // the read throws; a slot holding another type yields null through "as"
                    // without throwing.
                    try { distinctCollStopeDDV = _startExportEA.DODATNI_PODACI[0] as EpStStCollection; }
                    catch {distinctCollStopeDDV = DajStaticneStavke.NapuniSamoKonfigurisane((int)FIKSNE_LISTE.PORESKE_STOPE);}
                    // Slot 1 has two effects when true. Caption rows also carry that row's values,
                    // and their merge stops at a fixed column instead of the last one.
                    try { PrimeniGrid = _startExportEA.DODATNI_PODACI[1].AspToBoolean(); }
                    catch { }
                    // Slot 2 text is appended after the sheet name in the title on row 4.
                    try { prefixNaslova = _startExportEA.DODATNI_PODACI[2].ToString(); }
                    catch { }
                    // Slot 3: when true, every row with a positive grouping is dropped, so only
                    // detail rows are written.
                    try
                    {
                        obracunPDV = _startExportEA.DODATNI_PODACI[3].AspToBoolean();
                    }
                    catch { }
                    // Slot 4 is the grid's column list, which decides which data columns are
                    // exported and in what order. If the read throws, the empty list stays and no
                    // columns are produced.
                    try { lColumns = _startExportEA.DODATNI_PODACI[4] as List<DataGridViewColumn>; }
                    catch { }
                    // Slot 5 supplies the taxation methods used to find the description in
                    // grouping 100 captions; if the read throws, all methods are loaded instead.
                    try { distinctCollNaciniPorezivanja = _startExportEA.DODATNI_PODACI[5] as EpStStCollection; }
                    catch { distinctCollNaciniPorezivanja = DajStaticneStavke.Napuni((int)FIKSNE_LISTE.NACIN_POREZ); }
                    // Slot 6 is compared with RBPODV_MODEL_KNJ_MODEL1_RB values to pick the sales
                    // or purchase layout.
                    try { lrbField = _startExportEA.DODATNI_PODACI[6].AspToInt32(); }
                    catch { distinctCollNaciniPorezivanja = DajStaticneStavke.Napuni((int)FIKSNE_LISTE.NACIN_POREZ); }


                    


                    DataView dw = null;

                    // With no table, or a table with no rows, message 5719 is shown and false is
                    // returned; the outer finally still raises the stop-export event.
                    if (_startExportEA.DT == null)
                    {
                        PorukaDlg.PrikaziGresku(EpH_C1_Helper.GetTekstPoruke(5719));  //Nema podataka za ispis. 
                        return false;
                    }
                    if (_startExportEA.DT.Rows.Count <= 0)
                    {
                        PorukaDlg.PrikaziGresku(EpH_C1_Helper.GetTekstPoruke(5719));  //Nema podataka za ispis.
                        return false;
                    }

                    // Background of the bold cell styles and of the caption rows for grouping 96
                    // to 99.
                    Color boja_OD_PS          = ColorTranslator.FromHtml("#C5EFF7");
                    Color  clr_boja_OD_PS     = Color.Black;

                    // Background of grouping 100 (taxation method) captions and of the bold cells
                    // on those rows.
                    Color boja_GRUPISANJE = ColorTranslator.FromHtml("#C8F7C5");
                    Color clr_boja_GRUPISANJE = Color.Black;



                    // Lightened colour given to the coloured header and total styles.
                    Color boja_glave_Stope = ControlPaint.LightLight(ColorTranslator.FromHtml("#4ECDC4"));
                    #region Kreiranje C1 Excel stilova
                    // Sheets are cleared so the book holds only the sheet added below. Excel 2007
                    // mode matches the .xlsx filter offered by the save dialog.
                    C1XLBook xlBook = new C1XLBook();
                    xlBook.Sheets.Clear();
                    xlBook.CompatibilityMode = CompatibilityMode.Excel2007;

                    // Naming of these styles: no suffix formats decimals as "#,##0.00", _S has no
                    // format (text and dates), and _N uses "#" (integers and booleans). Each
                    // Normal/Bold pair is chosen by colorIndex, where 0 picks Normal, and
                    // _Grupisanje variants carry the grouping colour.
                    XLStyle xlStyleBold_OD_PS = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(xlBook, "#,##0.00", boja_OD_PS);
                    XLStyle xlStyleNormal_OD_PS = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleNormal(xlBook, "#,##0.00");
                    XLStyle xlStyleBold_Grupisanje = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(xlBook, "#,##0.00", boja_GRUPISANJE);

                    XLStyle xlStyleBold_OD_PS_S = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(xlBook, "", boja_OD_PS);
                    XLStyle xlStyleNormal_OD_PS_S = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleNormal(xlBook, "");
                    XLStyle xlStyleBold_Grupisanje_S = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(xlBook, "", boja_GRUPISANJE);

                    XLStyle xlStyleBold_OD_PS_N = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(xlBook, "#", boja_OD_PS);
                    XLStyle xlStyleNormal_OD_PS_N = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleNormal(xlBook, "#");
                    XLStyle xlStyleBold_Grupisanje_N = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(xlBook, "#", boja_GRUPISANJE);

                    // Header styles: a coloured table header, a 12-point title, an 8-point first
                    // info line, and 7.5-point lines with general alignment for the company block
                    // and the remaining info lines.
                    XLStyle xlStyleHeader = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleHeader(xlBook, boja_glave_Stope);
                    XLStyle xlStyleHeaderTeacher = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleHeader(xlBook, 12f);
                    XLStyle xlStyleHeaderFirstGroup = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleHeader(xlBook, 8f);
                    XLStyle xlStyleHeaderFirstGroupLevel2 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleHeader(xlBook, 7.5f);
                    xlStyleHeaderFirstGroupLevel2.AlignHorz = XLAlignHorzEnum.General;
                    
                    XLStyle xlStyleTotal_STOPA = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleTotal(xlBook, boja_glave_Stope);
                    XLStyle xlStyleTotal_RB = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleTotal(xlBook, boja_glave_Stope);    
                    xlStyleTotal_RB.Format = "#";
                    xlStyleTotal_RB.AlignHorz = XLAlignHorzEnum.Center;

                    XLStyle xlStyleTotal_StopaValue = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleTotal(xlBook, boja_glave_Stope);
                    xlStyleTotal_StopaValue.Format = "#,##0.00";
                    xlStyleTotal_StopaValue.AlignHorz = XLAlignHorzEnum.Center;

                    XLStyle xlStyleEmpty_OD_PS_S = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(xlBook, "", Color.Empty);
                    xlStyleEmpty_OD_PS_S.AlignHorz = XLAlignHorzEnum.General;
                    xlStyleEmpty_OD_PS_S.AlignVert = XLAlignVertEnum.Center;
                    xlStyleEmpty_OD_PS_S.BorderBottom = XLLineStyleEnum.Double;



                    XLStyle xlStyleBold_OD_PS_S_1 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(xlBook, "#,##0.00%", boja_OD_PS);
                    XLStyle xlStyleNormal_OD_PS_S_1 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleNormal(xlBook, "#,##0.00%");
                    XLStyle xlStyleBold_Grupisanje_S_1 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(xlBook, "#,##0.00%", boja_GRUPISANJE);

                    // Caption styles without a number format: one in the grouping colour for
                    // grouping 100, one in the other colour for 96 to 99. Their BackColor is also
                    // reused when bolding value cells on caption rows.
                    XLStyle xlStyleEmpty_Grupisanje_S_2 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(xlBook, "", boja_GRUPISANJE);
                    XLStyle xlStyleEmpty_OD_PS_S_2 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(xlBook, "", boja_OD_PS);
                   
                    #endregion Kreiranje C1 Excel stilova
                    // The export walks the table's default view, so that view's sort and row
                    // filter decide row order and which rows are exported.
                    dw = _startExportEA.DT.DefaultView;
                    // Starts from a clone of the args' COLUMNS_DATA, and one entry is appended per
                    // non-null grid column. The final count sets merge widths and how many cells
                    // each caption styles.
                    List<EpH_ExcelColumnsData> rColls = _startExportEA.COLUMNS_DATA.EpH_DeepClone();

                    char[] sheetNameChars = { Convert.ToChar("_") };
                    String SheetName = "";
                    Int32 rIndex = 0;
                    Int32 StartIndex = 2;
                    string colHeaderText = "";
                    int colWidth = 1400;
                    // First and last sheet column of the value band in the table header; both are
                    // set again per book model below.
                    int totalColIndex = 6;
                    int totalEndColIndex = 10;
                    List<string> ColumnNames = new List<string>();
                    #region Proracun Kolona za Excel export




                    // With no grid columns, ColumnNames stays empty, so data rows write no values
                    // and only captions appear.
                    if (lColumns.Count > 0)
                    {
                        if (dw != null)
                        {
                            // Only the two models below produce columns. Any other lrbField leaves
                            // both lists as they came and the band at columns 6 to 10.
                            switch (lrbField)
                            {
                                 #region PO-SD
                                case (int)RBPODV_MODEL_KNJ_MODEL1_RB.po_prodaji:
                                    // Header text and width come from the case matched by
                                    // DataPropertyName. A name with no case, or a case that sets
                                    // no width, reuses whatever the previously handled column set.
                                    // For example, OS_Osnovica after PIB keeps width 1000.
                                    foreach (DataGridViewColumn dc in lColumns)
                                    {
                                        if (dc != null)
                                        {
                                            switch (dc.DataPropertyName)
                                            {
                                                case "RB":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(2320); //R.br
                                                    colWidth = 1000;
                                                    break;
                                                case "broj_Racuna":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(374); //Broj
                                                    colWidth = 3000;
                                                    break;
                                                case "Datum_Dokumenta":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(8383); //Datum dok.
                                                    colWidth = 1100;
                                                    break;
                                                case "Datum":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(16165); //Datum PDV
                                                    colWidth = 1100;
                                                    break;
                                                case "naziv_id_Fk_St_28_2":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(169); //Poreski obveznik
                                                    colWidth = 3000;
                                                    break;
                                                case "PIB":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(1928); //PIB
                                                    colWidth = 1000;
                                                    break;
                                                case "OS_Osnovica":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(1579); //Osnovica
                                                    break;
                                                case "OS_PDV":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(1849); //PDV
                                                    break;
                                                case "PS_Osnovica":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(1579); //Osnovica
                                                    break;
                                                case "PS_PDV":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(1849); //PDV
                                                    break;
                                                case "OslobodjenoPoreza":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(1579);//osnovica
                                                    break;
                                                case "Naziv_Fk_St_647":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(615);//Nacin porezivanja
                                                    colWidth = 500;
                                                    break;
                                            }
                                        }
                                        else { continue; }
                                            // Null columns are skipped by the continue above, so
                                            // rIndex counts only exported columns. It becomes each
                                            // column's ColumnIndex, which later sets that sheet
                                            // column's width.
                                            rColls.Add(new EpH_ExcelColumnsData(colHeaderText, colWidth, null, rIndex));
                                            ColumnNames.Add(dc.DataPropertyName);
                                            rIndex++;
                                    }
                                    // The sales model has a Datum column that the purchase model
                                    // lacks, so its value band sits one column further right: 6 to
                                    // 10 here, 5 to 9 for purchases.
                                    totalColIndex = 6;
                                    totalEndColIndex = 10;
                                    break;
                                #endregion
                                #region PO-ND
                                case (int)RBPODV_MODEL_KNJ_MODEL1_RB.po_nabavci:
                                    // Same mapping as the sales model, minus the Datum case.
                                    foreach (DataGridViewColumn dc in lColumns)
                                    {
                                        if (dc != null)
                                        {
                                            switch (dc.DataPropertyName)
                                            {
                                                case "RB":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(2320); //R.br
                                                    colWidth = 1000;
                                                    break;
                                                case "broj_Racuna":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(374); //Broj
                                                    colWidth = 3000;
                                                    break;
                                                case "Datum_Dokumenta":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(8383); //Datum dok.
                                                    colWidth = 1100;
                                                    break;
                                                
                                                case "naziv_id_Fk_St_28_2":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(169); //Poreski obveznik
                                                    colWidth = 3000;
                                                    break;
                                                case "PIB":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(1928); //PIB
                                                    colWidth = 1000;
                                                    break;
                                                case "OS_Osnovica":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(1579); //Osnovica
                                                    break;
                                                case "OS_PDV":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(1849); //PDV
                                                    break;
                                                case "PS_Osnovica":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(1579); //Osnovica
                                                    break;
                                                case "PS_PDV":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(1849); //PDV
                                                    break;
                                                case "OslobodjenoPoreza":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(1579);//osnovica
                                                    break;
                                                case "Naziv_Fk_St_647":
                                                    colHeaderText = EpH_C1_Helper.GetTekstLekseme(615);//Nacin porezivanja
                                                    colWidth = 500;
                                                    break;
                                            }
                                        }
                                        else { continue; }
                                            rColls.Add(new EpH_ExcelColumnsData(colHeaderText, colWidth, null, rIndex));
                                            ColumnNames.Add(dc.DataPropertyName);
                                            rIndex++;
                                    }
                                    totalColIndex = 5;
                                    totalEndColIndex = 9;
                                    break;
                                #endregion
                            }
                        }
                    }
                    #endregion

                    #region StvaranjeNoveCeliije
                        // Excel limits sheet names to 31 characters, so the name is cut to 30; the
                        // full name is kept for the title on row 4.
                        SheetName = _startExportEA.SHEET_NAME;
                        string punNazivLista = SheetName;
                        if (SheetName.Length > 30) { SheetName = SheetName.Substring(0, 30); }

                        XLSheet sheet = xlBook.Sheets.Add(SheetName);
                        // This default applies to any column whose width is not set from rColls
                        // later.
                        sheet.DefaultColumnWidth = 2000;
                         // Data starts at row 15 because rows 0 to 14 are filled afterwards with
                         // the company block, title, info lines and the four-row table header.
                         rIndex = 15;
                        int colIndex = 0;
                        #endregion
                        #region DODAVANJE STILOVA
                        // Outline summary rows sit above their detail rows, so a caption row heads
                        // the rows that follow it.
                        sheet.OutlinesBelow = false;
                        sheet.OutlinesRight = true;


                        object b1 = null;
                        bool isTotal = false;
                        Int32 grouping = -1;

                        int colorIndex = 0;
                        XLCellRange cr;

                        dw = _startExportEA.DT.DefaultView;
                        // Left-aligned clones for dates, rate names and entry type. Cloning leaves
                        // the shared normal and bold styles unchanged for other cells.
                        XLStyle vrsta_dok_style = xlStyleNormal_OD_PS_S.Clone();
                        vrsta_dok_style.AlignHorz = XLAlignHorzEnum.Left;
                        XLStyle vrsta_dok_style_b = xlStyleBold_OD_PS_S.Clone();
                        vrsta_dok_style.AlignHorz = XLAlignHorzEnum.Left;
                        bool isGroupedTotalRow = false;
                        #endregion
                        // Each row of the view becomes one sheet row, except the rows skipped by
                        // the continue statements below.
                        foreach (DataRowView drw in dw)
                        {
                            // Zero marks a detail row. The code handles 100 (taxation method), 99
                            // (rate), 98 (document type), 97 (sifra_OrgJed/naziv_OrgJed) and 96
                            // (taxpayer) as caption rows.
                            grouping = drw["grouping"].AspToInt32();
                            isGroupedTotalRow = grouping > 0;
                            #region BoldTitle
                            if (!obracunPDV)
                            {
                                if (_startExportEA.OUTLINE_LEVELS != null)
                                {
                                    if (_startExportEA.OUTLINE_LEVELS.Count > 0)
                                    {
                                        // Only rows with grouping below 100 get an outline level
                                        // from OUTLINE_LEVELS; grouping 100 rows keep the sheet's
                                        // default level.
                                        if (grouping < 100)
                                        {
                                            sheet.Rows[rIndex].OutlineLevel = _startExportEA.OUTLINE_LEVELS.GetOutlineLevelByGroup(grouping);
                                        }
                                    }
                                }

                                if (grouping == 100) //total naciin porezivanja
                                {
                                    string opisNacina = "";
                                    string nazivNacina = "";
                                    try
                                    {
                                        // The caption shows lexeme 615, the method name, then its
                                        // description from the slot 5 collection. If no item has
                                        // that name, First throws, the catch swallows it and the
                                        // description stays empty.
                                        nazivNacina = drw["Naziv_Fk_St_647"].ToString();
                                        opisNacina = (from cs in distinctCollNaciniPorezivanja.OfType<EpStaticnaStavka>()
                                                      where cs.Naziv_Stavke == nazivNacina
                                                      select cs).First().Opis_Stavke;
                                    }
                                    catch { }

                                    sheet[rIndex, 0].Value = EpH_C1_Helper.GetTekstLekseme(615) + " " + nazivNacina + " " + opisNacina;
                                    // With PrimeniGrid the merge ends at column 5, leaving the
                                    // value cells from column 6 on separate; otherwise the caption
                                    // spans the whole table width.
                                    cr = new XLCellRange(rIndex, rIndex, 0, PrimeniGrid ? 5 : rColls.Count - 1);
                                    sheet.MergedCells.Add(cr);
                                    // Every export column gets the caption style, including cells
                                    // outside the merge.
                                    for (int i = 0; i <= rColls.Count - 1; i++)
                                    {
                                        sheet[rIndex, i].Style = xlStyleEmpty_Grupisanje_S_2;
                                    }
                                    // Without PrimeniGrid the caption is the whole row, so the
                                    // code moves to the next row and writes no values. With it,
                                    // values follow on the same row.
                                    if (!PrimeniGrid)
                                    {
                                        rIndex++;
                                        colIndex = 0;
                                        continue;
                                    }
                                }
                                else if (grouping == 99) // stope pdv
                                {
                                    // Rate caption is indented to column 1 and merged to column
                                    // 10, or to the last column without PrimeniGrid.
                                    sheet[rIndex, 0].Value = "" ;
                                    sheet[rIndex, 1].Value =  drw["naziv_fk_st_645"].ToString() ;
                                    cr = new XLCellRange(rIndex, rIndex, 1, PrimeniGrid ? 10 : rColls.Count - 1);
                                    sheet.MergedCells.Add(cr);
                                    for (int i = 0; i <= rColls.Count - 1; i++)
                                    {
                                        sheet[rIndex, i].Style = xlStyleEmpty_OD_PS_S_2;
                                    }
                                    if (!PrimeniGrid)
                                    {
                                        rIndex++;
                                        colIndex = 0;
                                        continue;
                                    }
                                }
                                else if (grouping == 98) // vrsta dok
                                {
                                    // Document type caption is indented to column 2, with the same
                                    // merge rule as the rate caption.
                                    sheet[rIndex, 0].Value = "";
                                    sheet[rIndex, 1].Value = "";
                                    sheet[rIndex, 2].Value = drw["Vrsta_Dokumenta_naziv"].ToString(); ;
                                    cr = new XLCellRange(rIndex, rIndex, 2, PrimeniGrid ? 10 : rColls.Count - 1);
                                    sheet.MergedCells.Add(cr);
                                    for (int i = 0; i <= rColls.Count - 1; i++)
                                    {
                                        sheet[rIndex, i].Style = xlStyleEmpty_OD_PS_S_2;
                                    }
                                    if (!PrimeniGrid)
                                    {
                                        rIndex++;
                                        colIndex = 0;
                                        continue;
                                    }
                                }
                                else if (grouping == 97) // org jed
                                {
                                    // Caption is indented to column 3 and shows sifra_OrgJed and
                                    // naziv_OrgJed.
                                    sheet[rIndex, 0].Value = "";
                                    sheet[rIndex, 1].Value = "";
                                    sheet[rIndex, 2].Value = "";
                                    sheet[rIndex, 3].Value = drw["sifra_OrgJed"].ToString() +" "+ drw["naziv_OrgJed"].ToString();
                                    cr = new XLCellRange(rIndex, rIndex, 3, PrimeniGrid ? 10 : rColls.Count - 1);
                                    sheet.MergedCells.Add(cr);
                                    for (int i = 0; i <= rColls.Count - 1; i++)
                                    {
                                        sheet[rIndex, i].Style = xlStyleEmpty_OD_PS_S_2;
                                    }
                                    if (!PrimeniGrid)
                                    {
                                        rIndex++;
                                        colIndex = 0;
                                        continue;
                                    }
                                }
                                else if (grouping == 96) // poreski obveznik
                                {
                                    // Taxpayer caption is placed at column 6 and shows the code
                                    // and name of the taxpayer.
                                    sheet[rIndex, 0].Value = "";
                                    sheet[rIndex, 1].Value = "";
                                    sheet[rIndex, 2].Value = "";
                                    sheet[rIndex, 3].Value = "";
                                    sheet[rIndex, 4].Value = "";
                                    sheet[rIndex, 5].Value = "";
                                    sheet[rIndex, 6].Value = drw["sifra_id_Fk_St_28_2"].ToString()+" "+drw["naziv_id_Fk_St_28_2"].ToString();
                                    cr = new XLCellRange(rIndex, rIndex, 6, PrimeniGrid ? 10 : rColls.Count - 1);
                                    sheet.MergedCells.Add(cr);
                                    for (int i = 0; i <= rColls.Count - 1; i++)
                                    {
                                        sheet[rIndex, i].Style = xlStyleEmpty_OD_PS_S_2;
                                    }
                                    if (!PrimeniGrid)
                                    {
                                        rIndex++;
                                        colIndex = 0;
                                        continue;
                                    }
                                }
                            }
                            else if (grouping > 0)
                            {
                                // When obracunPDV is set, captions are never written. Their rows
                                // are skipped without advancing rIndex, so detail rows follow each
                                // other with no gaps.
                                colIndex = 0;
                                isGroupedTotalRow = false;
                                continue;
                            }
                            #endregion
                            // Values are written in ColumnNames order, one cell per name, starting
                            // from column 0.
                            foreach (string _pColMNAME in ColumnNames)
                            {
                                try
                                {
                                    DataColumn eoColumn = dw.Table.Columns[_pColMNAME];
                                    if (PrimeniGrid)
                                    {
                                        // On caption rows with PrimeniGrid, the descriptive
                                        // columns are skipped so the label and merge written above
                                        // stay. colIndex still advances, so later values land in
                                        // their own columns.
                                        if (grouping > 0)
                                        {
                                            if (IsContinue(eoColumn, "RB")) { colIndex++; continue; }
                                            if (IsContinue(eoColumn, "broj_Racuna")) { colIndex++; continue; }
                                            if (IsContinue(eoColumn, "Datum_Dokumenta")) { colIndex++; continue; }
                                            if (IsContinue(eoColumn, "Datum")) { colIndex++; continue; }
                                            if (IsContinue(eoColumn, "naziv_id_Fk_St_28_2")) { colIndex++; continue; }
                                            if (IsContinue(eoColumn, "PIB")) { colIndex++; continue; }
                                            // This column is skipped without advancing colIndex,
                                            // so the next column's value is written into that
                                            // sheet column.
                                            if (IsContinue(eoColumn, "Naziv_Fk_St_647")) { continue; }
                                        }
                                    }
                                    // b1 starts as text. The type checks below replace it with a
                                    // typed value and pick the cell style from the column's data
                                    // type.
                                    b1 = drw[eoColumn.ColumnName].ToString();
                                    if (eoColumn.DataType == typeof(Int16))
                                    {
                                        b1 = drw[eoColumn.ColumnName].AspToInt16();
                                        sheet[rIndex, colIndex].Style = colorIndex == 0 ? xlStyleNormal_OD_PS_N : xlStyleBold_OD_PS_N;
                                    }
                                    else if (eoColumn.DataType == typeof(Int32))
                                    {
                                        b1 = drw[eoColumn.ColumnName].AspToInt32();
                                        sheet[rIndex, colIndex].Style = colorIndex == 0 ? xlStyleNormal_OD_PS_N : xlStyleBold_OD_PS_N;
                                    }
                                    else if (eoColumn.DataType == typeof(Int64))
                                    {
                                        b1 = drw[eoColumn.ColumnName].AspToInt64();
                                        sheet[rIndex, colIndex].Style = colorIndex == 0 ? xlStyleNormal_OD_PS_N : xlStyleBold_OD_PS_N;
                                    }
                                    else if (eoColumn.DataType == typeof(DateTime))
                                    {
                                        b1 = drw[eoColumn.ColumnName].AspToDateTime();
                                        DateTime temp_dat = (DateTime)b1;
                                        // Dates become dd.MM.yyyy text, and any year before 1900
                                        // becomes an empty cell; for example, a value in year 1 is
                                        // not shown as 01.01.0001.
                                        b1 = temp_dat.Date.Year < 1900 ? "" : temp_dat.Date.ToString("dd.MM.yyyy");
                                        sheet[rIndex, colIndex].Style = colorIndex == 0 ? vrsta_dok_style : vrsta_dok_style_b;
                                    }
                                    else if (eoColumn.DataType == typeof(Decimal))
                                    {
                                        b1 = drw[eoColumn.ColumnName].AspToDecimal();
                                        sheet[rIndex, colIndex].Style = colorIndex == 0 ? xlStyleNormal_OD_PS : xlStyleBold_OD_PS;
                                    }
                                    else if (eoColumn.DataType == typeof(Boolean))
                                    {
                                        b1 = drw[eoColumn.ColumnName].AspToBoolean();
                                        sheet[rIndex, colIndex].Style = colorIndex == 0 ? xlStyleNormal_OD_PS_N : xlStyleBold_OD_PS_N;
                                    }
                                    else
                                    {
                                        sheet[rIndex, colIndex].Style = colorIndex == 0 ? xlStyleNormal_OD_PS_S : xlStyleBold_OD_PS_S;
                                    }
                                    if (IsContinue(eoColumn, "fk_st_645"))
                                    {
                                        // The stored rate ID is replaced by Parametar_Stavke2 of
                                        // the matching item in the slot 0 rate collection.
                                        b1 = distinctCollStopeDDV.GetStavkaByID(b1.AspToInt32()).Parametar_Stavke2;
                                        sheet[rIndex, colIndex].Style = colorIndex == 0 ? vrsta_dok_style : vrsta_dok_style_b;
                                    }
                                    else if (IsContinue(eoColumn, "TipUnosa"))
                                    {
                                        // Entry type is shown as a letter: "A" when the value
                                        // equals PDVTipUnos.Unos_A_strana, "R" for any other
                                        // value.
                                        b1 = b1.AspToInt32() == (int)PDVTipUnos.Unos_A_strana ? "A" : "R";
                                        sheet[rIndex, colIndex].Style = colorIndex == 0 ? vrsta_dok_style : vrsta_dok_style_b;
                                    }
                                    // For rows with a positive grouping, the chosen style is
                                    // cloned and made bold with the caption background, so value
                                    // cells match their row.
                                    if (isGroupedTotalRow)
                                    {
                                        XLStyle r = sheet[rIndex, colIndex].Style.Clone();
                                        r.Font = new Font(r.Font.FontFamily, r.Font.Size, FontStyle.Bold);
                                        // Grouping 100 takes the grouping colour; every other
                                        // positive value takes the other caption colour.
                                        r.BackColor =  grouping == 100 ? xlStyleEmpty_Grupisanje_S_2.BackColor : xlStyleEmpty_OD_PS_S_2.BackColor;
                                        sheet[rIndex, colIndex].Style = r;
                                    }
                                    sheet[rIndex, colIndex].Value = b1;
                                    colIndex++;
                                }
                                catch (Exception ex)
                                {
                                    // A failure on any cell shows its message and ends the export
                                    // with false; the outer finally still raises stop-export.
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            } //list of column ends
                            rIndex++;
                            colIndex = 0;
                        }
                        rIndex++;
                        colIndex = 0;
                        int StartIndexZaglavljeTabele = rIndex;
                        #region Zaglavlje tabele
                        // Rows 0 to 10 are each merged across all export columns so the header
                        // text spans the table width.
                        for (int i = 0; i < 11; i++)
                        {
                            cr = new XLCellRange(i, i, 0, rColls.Count - 1);
                            sheet.MergedCells.Add(cr);
                        }
                        // Rows 0 to 2 hold the active company's name, address and place; row 3 is
                        // left empty.
                        sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca; sheet[0, 0].Style = xlStyleHeaderFirstGroupLevel2;
                        sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca; sheet[1, 0].Style = xlStyleHeaderFirstGroupLevel2;
                        sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca; sheet[2, 0].Style = xlStyleHeaderFirstGroupLevel2;
                      
                        // Title: the full, untruncated sheet name with EpH_ToUpperFirstLetter
                        // applied, followed by the slot 2 prefix.
                        sheet[4, 0].Value = punNazivLista.EpH_ToUpperFirstLetter() + " " + prefixNaslova; sheet[4, 0].Style = xlStyleHeaderTeacher;
                        // Rows 5 to 9 take entries 0 to 4 of REDOVI_ZAGLAVLJA, with the larger
                        // font on row 5 only.
                        sheet[5, 0].Value = _startExportEA.REDOVI_ZAGLAVLJA[0].ToString() ; sheet[5, 0].Style = xlStyleHeaderFirstGroup;
                        colIndex = 0;
                       
                        sheet[6, 0].Value = _startExportEA.REDOVI_ZAGLAVLJA[1].ToString(); sheet[6, 0].Style = xlStyleHeaderFirstGroupLevel2;
                        sheet[7, 0].Value = _startExportEA.REDOVI_ZAGLAVLJA[2].ToString(); sheet[7, 0].Style = xlStyleHeaderFirstGroupLevel2;
                        sheet[8, 0].Value = _startExportEA.REDOVI_ZAGLAVLJA[3].ToString(); sheet[8, 0].Style = xlStyleHeaderFirstGroupLevel2;
                    sheet[9, 0].Value = _startExportEA.REDOVI_ZAGLAVLJA[4].ToString(); sheet[9, 0].Style = xlStyleHeaderFirstGroupLevel2;
                        // Row 11 is made taller because it holds the top tier of the table header.
                        sheet.Rows[11].Height = 440;
                        cr = null;
                        // xh, with a thin bottom border, is used for the band captions on rows 11
                        // to 13; smm is used for single-column headers and for the row 14 headers.
                        XLStyle xh = EpH_C1_Helper.GetHeaderStyle(0, xlBook);
                        xh.BorderBottom = XLLineStyleEnum.Thin;

                        XLStyle smm = EpH_C1_Helper.GetHeaderStyle(0, xlBook);

                        string startMergeHeaderText = "";
                        string endMergeHeaderText = "";
                        string middleMergeHeaderText = "";
                        string startMergeHeaderText_1 = "";

                        // rColls is walked in order with colIndex as the sheet column, so its
                        // order must match the order in which values were written from
                        // ColumnNames. Widths, however, follow each entry's own ColumnIndex.
                        foreach (EpH_ExcelColumnsData data in rColls)
                        {

                            sheet.Columns[data.ColumnIndex].Width = data.ColumnWidth;
                            
                            // Columns before the value band, and the first column after it, get
                            // one header cell merged down rows 11 to 14.
                            if (colIndex < totalColIndex || colIndex == totalEndColIndex + 1)
                            {
                               sheet[11, colIndex].Value = data.ColumnHeader;
                               cr = new XLCellRange(11, 14, colIndex, colIndex);
                               sheet.MergedCells.Add(cr);
                               for (int k = cr.ColumnFrom; k <= cr.ColumnTo; k++)
                               {
                                   sheet[11, k].Style = smm;
                                   sheet[12, k].Style = smm;
                                   sheet[13, k].Style = smm;
                                   sheet[14, k].Style = smm;
                               }
                               // Columns from 2 up to the band get outline level 1 so they can be
                               // collapsed, while columns 0 and 1 stay visible.
                               if (colIndex >1 && colIndex <= totalColIndex)
                               {
                                   sheet.Columns[colIndex].OutlineLevel = 1;
                               }
                               colIndex++;
                           }
                           else
                           {
                               // Inside the band the header has three tiers: row 11 spans the
                               // whole band, rows 12 and 13 hold rate captions, and row 14 holds
                               // each column's own header. With totalColIndex 6, columns 6 and 7
                               // sit under the general rate, 8 and 9 under the special rate, and
                               // 10 under "Bez poreza". Columns past totalEndColIndex + 1 also
                               // land here and get only the row 14 header.
                               if (colIndex == totalColIndex)
                               {
                                   sheet[11, colIndex].Value = ("Vrednosti sa dokumenta".ToLower()).EpH_ToUpperFirstLetter();
                                   cr = new XLCellRange(11, 11, totalColIndex, totalEndColIndex);
                                   sheet.MergedCells.Add(cr);
                                   for (int k = cr.ColumnFrom; k <= cr.ColumnTo; k++)
                                   {
                                       sheet[11, k].Style = xh;
                                       // Band columns after the first get outline level 1, so
                                       // collapsing leaves only the first band column visible.
                                       if (k >totalColIndex && k <= totalEndColIndex)
                                       {
                                           sheet.Columns[k].OutlineLevel = 1;
                                       }
                                       
                                   }
                                   sheet[12, colIndex].Value = ("OPŠTA STOPA".ToLower()).EpH_ToUpperFirstLetter();
                                   // The general-rate caption covers this column and the next; the
                                   // special-rate caption below does the same.
                                   cr = new XLCellRange(12, 13, colIndex, colIndex + 1);
                                   sheet.MergedCells.Add(cr);
                                   for (int k = cr.ColumnFrom; k <= cr.ColumnTo; k++)
                                   {
                                       sheet[12, k].Style = xh; sheet[13, k].Style = xh;
                                   }
                               }
                               else if (colIndex == (totalColIndex + 2))
                               {
                                   sheet[12, colIndex].Value = ("POSEBNA STOPA".ToLower()).EpH_ToUpperFirstLetter();
                                   cr = new XLCellRange(12, 13, colIndex, colIndex + 1);
                                   sheet.MergedCells.Add(cr);
                                   for (int k = cr.ColumnFrom; k <= cr.ColumnTo; k++)
                                   {
                                       sheet[12, k].Style = xh; sheet[13, k].Style = xh;
                                   }
                               }
                               else if (colIndex == (totalColIndex + 4))
                               {
                                    sheet[12, colIndex].Value = "Bez poreza";
                                   cr = new XLCellRange(12, 13, colIndex, colIndex);
                                   sheet.MergedCells.Add(cr);
                                   for (int k = cr.ColumnFrom; k <= cr.ColumnTo; k++)
                                   {
                                       sheet[12, k].Style = xh; sheet[13, k].Style = xh;
                                   }
                               }
                               sheet[14, colIndex].Value = data.ColumnHeader;
                               sheet[14, colIndex].Style = smm;
                               

                               colIndex++;
                           }
                        }

                        
                        #endregion Zaglavlje tabele

                    #region Stampanje i save lista
                    
                   
                    string itemForUpdate = "";
                    

                    // Print settings: black and white, two copies, portrait, centred, with no side
                    // margins. The page header shows the sheet name and export time, and the
                    // footer shows the time.
                    XLPrintSettings ps = sheet.PrintSettings;
                    ps.BlackAndWhite = true;
                    ps.Copies = 2;
                    // The time passes through EpH_RemoveInvalidFilePathCharacters with "_", since
                    // its colons are not valid in file names; the default file name is built the
                    // same way.
                    ps.Header = SheetName + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");
                    ps.Footer = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
                    ps.MarginTop = 1;
                    ps.MarginBottom = 1;
                    ps.MarginLeft = 0;
                    ps.MarginRight = 0;
                    ps.Landscape = false;
                    ps.CenterHorizontal = true;
                    // With this flag true, the dialog offers only .xlsx, matching the Excel 2007
                    // compatibility mode set on the book.
                    bool xlxSupport2010 = true;

                    SaveFileDialog sfd = new SaveFileDialog();
                    try
                    {
                        sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        sfd.FileName = SheetName + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");
                        if (!xlxSupport2010)
                        {
                            sfd.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        }
                        else
                        {
                            sfd.Filter = "Excel 2010|*.xlsx";
                        }
                        sfd.FilterIndex = 1;

                        // Cancelling skips the save but still reaches IsFinished = true.
                        if (sfd.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                xlBook.Save(sfd.FileName);
                            }
                            catch (Exception ex)
                            {
                                // This save failure is recognised by its exact message text and
                                // answered with message 6829 about choosing another location. Any
                                // other error shows its own message, and both paths return false.
                                if (ex.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829")); //"Molimo Vas da izaberete drugu putanju. Nemate privilegije za čuvanje dokumenta na lokaciji koju ste izabrali."
                                    return false;
                                }
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }


                            // After a successful save, the user is asked (message 6915) whether to
                            // open the file; otherwise a success box is shown.
                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes) BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(sfd.FileName);  //Da li opening fajla?
                            else EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.OK, EpMessageBoxIcon.Information); //Uspešno snimanje!
                        }
                    }
                    finally
                    {
                        // The dialog is disposed on every way out of the block above, returns
                        // included.
                        if (sfd != null) ((IDisposable)sfd).Dispose();
                    }

                    IsFinished = true;
                    #endregion

                }

                catch (Exception ex)
                {
                    // Unexpected errors are only displayed; IsFinished stays false, so the method
                    // returns false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                }
                finally
                {
                    // Raised on every exit, paired with the start event raised at the beginning.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }
                return IsFinished;
            }
        }

       
       #endregion
    }
}
