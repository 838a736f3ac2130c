/*
 * Builds a styled Excel workbook from a data table that a start-export event handler supplies,
 * then saves it where the user chooses. OnEpH_C1_StartExport fills the event args with the table,
 * column definitions, outline levels, header lines and up to four extra values. The method then
 * derives default columns when none are given and writes one sheet row per table row, starting at
 * row 15. Above the data it adds the company block, the title, a multi-level column header, cell
 * comments and print settings. Group rows, marked by a positive "grouping" value, become caption
 * bands and bold total rows, or are dropped when ukljuciPreduzece is set. OnEpH_C1_StopExport is
 * raised in a finally block, so it follows the start event on every exit path, early returns
 * included.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BazneKlase;
using BazneKlase.EpUtil;
using BibliotekaKlasa;
using C1.C1Excel;
using Albeno.Windows.Controls.HubieDialogs;
using EpControls.Base.Kolekcije;

namespace SolreNo.UI.Stampa
{
    public static partial class EpH_C1_Helper
    {
        #region EpH_ExportToExcel

        public static partial class EpH_ExportToExcel
        {
            #region EpH_POPDV_Preview_Knjiga

            /// <summary>
            /// Returns true once the workbook is built and the save step ends without an exception.
            /// Returns false after a failed data check or any error shown to the user. Each failure
            /// is reported through PorukaDlg before the method returns, so callers only need the
            /// flag.
            /// </summary>
            public static bool EpH_POPDV_Preview_Knjiga()
            {
                // Stays false unless the end of the save step is reached; the outer catch leaves
                // it unchanged.
                bool err = false;
                try
                {
                    // The args start empty. The start-export handler must fill DT, COLUMNS_DATA,
                    // DODATNI_PODACI, SHEET_NAME, OUTLINE_LEVELS and REDOVI_ZAGLAVLJA before the
                    // code below reads them.
                    EpH_C1_StartExportEventArgs e = new EpH_C1_StartExportEventArgs(null, null, "", "",
                        new List<string>(),
                        new List<EpH_ExcelColumnsData>(), null, null, null);
                    OnEpH_C1_StartExport(new object(), e);

                    #region Definisanje parametara

                    // Each extra value in DODATNI_PODACI is read in its own try block. A short or
                    // missing list therefore leaves the later values at these defaults instead of
                    // ending the export.
                    EpStStCollection st647 = null;
                    bool sazetiPrikaz = false;
                    string popdvNaziv = "";
                    bool ukljuciPreduzece = false;

                    // The fallback collection is loaded only when reading element 0 throws. An
                    // element of another type does not reach the catch, because the as cast gives
                    // null instead of throwing.
                    try
                    {
                        st647 = e.DODATNI_PODACI[0] as EpStStCollection;
                    }
                    catch
                    {
                        st647 = DajStaticneStavke.NapuniSamoKonfigurisane(645);
                    }

                    try
                    {
                        // sazetiPrikaz selects the summarised layout, in which a group caption
                        // shares its row with that group's values instead of taking a row of its
                        // own.
                        sazetiPrikaz = AspExt.AspToBoolean(e.DODATNI_PODACI[1]);
                    }
                    catch
                    {
                    }

                    try
                    {
                        // popdvNaziv is appended after the export title in row 4.
                        popdvNaziv = Convert.ToString(e.DODATNI_PODACI[2]);
                    }
                    catch
                    {
                    }

                    try
                    {
                        // When true, ukljuciPreduzece drops every group row, so only detail rows
                        // are written, with no captions and no row outline levels.
                        ukljuciPreduzece = AspExt.AspToBoolean(e.DODATNI_PODACI[3]);
                    }
                    catch
                    {
                    }

                    #endregion

                    #region Provera podataka

                    DataView _tbl = null;

                    // A null table and an empty table get the same message. Returning here still
                    // runs the finally block, so the stop-export event is raised.
                    if (e.DT == null)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }
                    if (e.DT.Rows.Count <= 0)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }

                    #endregion

                    #region Priprema boja za Izvestaje

                    // These colours feed the XLStyle objects below. evenColor and oddColor also
                    // colour the caption bands, through ramPravougaonikI and ramPravougaonikTekst.
                    Color oddColor = ColorTranslator.FromHtml("#C5EFF7");
                    Color oddCellColor = Color.Black;
                    Color evenColor = ColorTranslator.FromHtml("#C8F7C5");
                    Color evenCellColor = Color.Black;

                    // The header colour is the base colour lightened by ControlPaint.LightLight.
                    // The header style and the three total styles share it.
                    Color headerColor = ControlPaint.LightLight(ColorTranslator.FromHtml("#4ECDC4"));

                    #endregion

                    #region Astilovi

                    // Clearing the sheets removes any default sheet, so the one sheet added later
                    // is the book's only sheet. Excel2007 mode matches the .xlsx filter offered
                    // when saving.
                    var wb = new C1XLBook();
                    wb.Sheets.Clear();
                    wb.CompatibilityMode = CompatibilityMode.Excel2007;

                    // Styles are created against wb and grouped by number format: "#,##0.00" for
                    // decimals, "" for text, "#" for integers and "#,##0.00%" for percentages.
                    // Each format comes in bold and plain variants.
                    XLStyle styleBoldOdd = new EpH_XLStyles.EpH_XLStyleBold(wb, "#,##0.00", oddColor);
                    XLStyle styleNormalOdd = new EpH_XLStyles.EpH_XLStyleNormal(wb, "#,##0.00");
                    var styleBoldEven = new EpH_XLStyles.EpH_XLStyleBold(wb, "#,##0.00", evenColor);

                    XLStyle styleBoldStringOdd = new EpH_XLStyles.EpH_XLStyleBold(wb, "", oddColor);
                    XLStyle styleNormalStringOdd = new EpH_XLStyles.EpH_XLStyleNormal(wb, "");
                    var styleBoldStringEven = new EpH_XLStyles.EpH_XLStyleBold(wb, "", evenColor);

                    XLStyle styleBoldIntOdd = new EpH_XLStyles.EpH_XLStyleBold(wb, "#", oddColor);
                    XLStyle styleNormalIntOdd = new EpH_XLStyles.EpH_XLStyleNormal(wb, "#");
                    var styleBoldIntEven = new EpH_XLStyles.EpH_XLStyleBold(wb, "#", evenColor);

                    var styleHeader = new EpH_XLStyles.EpH_XLStyleHeader(wb, headerColor);
                    var styleTitle = new EpH_XLStyles.EpH_XLStyleHeader(wb, 12);
                    var styleSubtitle = new EpH_XLStyles.EpH_XLStyleHeader(wb, 8);
                    // stylePreduzece is a small, left-aligned header style. It is used for the
                    // three company lines and for header rows 6 to 9.
                    var stylePreduzece = new EpH_XLStyles.EpH_XLStyleHeader(wb, 7.5f)
                    {
                        AlignHorz = XLAlignHorzEnum.Left,
                    };
                    var styleTotalString = new EpH_XLStyles.EpH_XLStyleTotal(wb, headerColor);
                    // The integer and decimal total styles are right-aligned and carry their own
                    // formats. The text total style keeps the base alignment.
                    var styleTotalInt = new EpH_XLStyles.EpH_XLStyleTotal(wb, headerColor) {Format = "#",AlignHorz = XLAlignHorzEnum.Right};
                    var styleTotalDecimal = new EpH_XLStyles.EpH_XLStyleTotal(wb, headerColor) {Format = "#,##0.00",AlignHorz = XLAlignHorzEnum.Right};

                    var labelStyle = new EpH_XLStyles.EpH_XLStyleBold(wb, "", Color.Empty)
                    {
                        AlignHorz = XLAlignHorzEnum.Left,
                        AlignVert = XLAlignVertEnum.Top,
                        BorderBottom = XLLineStyleEnum.Double
                    };

                    var styleBoldPercentOdd = new EpH_XLStyles.EpH_XLStyleBold(wb, "#,##0.00%", oddColor);
                    var styleNormalPercentOdd = new EpH_XLStyles.EpH_XLStyleNormal(wb, "#,##0.00%");
                    var styleBoldPercentEven = new EpH_XLStyles.EpH_XLStyleBold(wb, "#,##0.00%", evenColor);
                    // ramPravougaonikI paints the full width of a group-100 caption row, and
                    // ramPravougaonikTekst paints caption rows 99 to 96. The bold total cells
                    // reuse their back colours.
                    var ramPravougaonikI = new EpH_XLStyles.EpH_XLStyleBold(wb, "", evenColor);
                    var ramPravougaonikTekst = new EpH_XLStyles.EpH_XLStyleBold(wb, "", oddColor);
                    #endregion

                    #region Setovanje podataka

                    // Rows are read in DefaultView order, so the output reflects any sort or row
                    // filter the handler set on that view.
                    _tbl = e.DT.DefaultView;

                    #endregion

                    #region Setovanje kolona

                    // The working column list is the EpH_DeepClone result of the handler's
                    // definitions. Default columns are appended to it only when it is empty.
                    List<EpH_ExcelColumnsData> columns =
                        (List<EpH_ExcelColumnsData>) e.COLUMNS_DATA.EpH_DeepClone();

                    char[] delimit = {Convert.ToChar("_")};

                    string _uslov = "";

                    // col numbers the derived columns here. It is reused later as the sheet column
                    // cursor, both for data rows and for the header loop.
                    int col = 0;
                    int _Cols = 0;
                    int _row_head = 2;
                    string _colName = "";

                    // Starting width for a derived column. GetColumnWidth replaces it first, and
                    // the cases below may replace it again.
                    int _colWidth = 1400;

                    #region Definisanje default kolona za LokacijaSkl

                    // Column derivation walks the table columns in order, skips technical and
                    // grouping columns, and renames kept ones through GetTekstLekseme with a fixed
                    // width. The skip list here matches the one in the data loop, so each header
                    // sits over its own data cells. A column added to one list must also be added
                    // to the other, or every later column shifts by one.
                    if (columns.Count == 0)
                    {
                        if (_tbl != null)
                            foreach (DataColumn _col in _tbl.Table.Columns)
                            {
                                _colName = _col.ColumnName;
                                // Cases that set _colWidth replace this value. The amount columns,
                                // which set no width, keep the one from GetColumnWidth.
                                _colWidth = GetColumnWidth(_col.ColumnName);

                                if (IsContinue(_col, "Pk_Id"))
                                {
                                    continue;
                                }
                                else if (IsContinue(_col, "Id"))
                                    continue;
                                else if (IsContinue(_col, "KorisnikUneo"))
                                    continue;
                                else if (IsContinue(_col, "KorisnikUneoDatum"))
                                    continue;
                                else if (IsContinue(_col, "KorisnikIzmenio"))
                                    continue;
                                else if (IsContinue(_col, "KorisnikIzmenioDatum"))
                                    continue;
                                else if (IsContinue(_col, "fk_st_645"))
                                {
                                    // fk_st_645 and TipUnosa get one-letter headers and narrow
                                    // columns, because their cells later hold short codes instead
                                    // of ids.
                                    _colName = "I";
                                    _colWidth = 500;
                                }
                                else if (IsContinue(_col, "naziv_fk_st_645"))
                                    continue;
                                else if (IsContinue(_col, "TipUnosa"))
                                {
                                    _colName = "T";
                                    _colWidth = 500;
                                }
                                else if (IsContinue(_col, "Storniran"))
                                    continue;
                                else if (IsContinue(_col, "Validacija"))
                                    continue;
                                else if (IsContinue(_col, "Datum"))
                                {
                                    _colName = GetTekstLekseme(16165);
                                    _colWidth = 1100;
                                }
                                else if (IsContinue(_col, "fk_OrgJed"))
                                    continue;
                                else if (IsContinue(_col, "sifra_OrgJed"))
                                {
                                    _colName = GetTekstLekseme(25);
                                    _colWidth = 1000;
                                }
                                else if (IsContinue(_col, "naziv_OrgJed"))
                                {
                                    _colName = GetTekstLekseme(3257);
                                    _colWidth = 1400;
                                }
                                else if (IsContinue(_col, "fk_st_28_2"))
                                    continue;
                                else if (IsContinue(_col, "naziv_fk_st_28_2"))
                                {
                                    _colName = GetTekstLekseme(357);
                                    _colWidth = 1000;
                                }
                                else if (IsContinue(_col, "Fk_Id_Fk_St_28_2"))
                                    continue;
                                else if (IsContinue(_col, "sifra_id_Fk_St_28_2"))
                                {
                                    _colName = GetTekstLekseme(25);
                                    _colWidth = 1000;
                                }
                                else if (IsContinue(_col, "naziv_id_Fk_St_28_2"))
                                {
                                    _colName = GetTekstLekseme(169);
                                    _colWidth = 3000;
                                }
                                else if (IsContinue(_col, "fk_id"))
                                    continue;
                                else if (IsContinue(_col, "broj_Racuna"))
                                {
                                    _colName = GetTekstLekseme(374);
                                    _colWidth = 3000;
                                }
                                else if (IsContinue(_col, "Datum_Dokumenta"))
                                {
                                    _colName = GetTekstLekseme(8383);
                                    _colWidth = 1100;
                                }
                                else if (IsContinue(_col, "Vrsta_Dokumenta_sifra"))
                                    continue;
                                else if (IsContinue(_col, "Vrsta_Dokumenta_naziv"))
                                {
                                    _colName = GetTekstLekseme(953);
                                    _colWidth = 2200;
                                }
                                else if (IsContinue(_col, "OS_Osnovica"))
                                {
                                    // Base-amount columns share one header text and tax columns
                                    // another. Only the rate band headers written later over
                                    // positions 11 to 15 tell them apart.
                                    _colName = GetTekstLekseme(1579);
                                }
                                else if (IsContinue(_col, "OS_PDV"))
                                {
                                    _colName = GetTekstLekseme(1849);
                                }
                                else if (IsContinue(_col, "PS_Osnovica"))
                                {
                                    _colName = GetTekstLekseme(1579);
                                }
                                else if (IsContinue(_col, "PS_PDV"))
                                {
                                    _colName = GetTekstLekseme(1849);
                                }
                                else if (IsContinue(_col, "OslobodjenoPoreza"))
                                {
                                    _colName = GetTekstLekseme(1579);
                                }
                                else if (IsContinue(_col, "grouping"))
                                    continue;
                                else if (IsContinue(_col, "group"))
                                    continue;
                                else if (IsContinue(_col, "expand"))
                                    continue;
                                else if (IsContinue(_col, "Visible"))
                                    continue;
                                else if (IsContinue(_col, "fk_OrgJed_G"))
                                    continue;
                                else if (IsContinue(_col, "Fk_Id_Fk_St_28_2_G"))
                                    continue;
                                else if (IsContinue(_col, "Fk_St_647_G"))
                                    continue;
                                else if (IsContinue(_col, "Fk_St_647"))
                                    continue;
                                else if (IsContinue(_col, "Naziv_Fk_St_647"))
                                {
                                    // Naziv_Fk_St_647 is kept as a narrow column. Its header is
                                    // the same lexeme used in the group-100 caption text.
                                    _colName = GetTekstLekseme(615);
                                    _colWidth = 500;
                                }
                                else if (IsContinue(_col, "Naziv_Fk_St_647_G"))
                                    continue;
                                else if (IsStartsWith(_col, "k1"))
                                    continue;
                                else if (IsStartsWith(_col, "k2"))
                                    continue;
                                else if (IsStartsWith(_col, "k3"))
                                    continue;
                                else if (IsStartsWith(_col, "k4"))
                                    continue;
                                else if (IsStartsWith(_col, "k5"))
                                    continue;
                                else if (IsStartsWith(_col, "k6"))
                                    continue;
                                else if (IsStartsWith(_col, "k7"))
                                    continue;
                                else if (IsStartsWith(_col, "k8"))
                                    continue;
                                else if (IsStartsWith(_col, "k9"))
                                    continue;
                                else if (IsStartsWith(_col, "k10"))
                                    continue;
                                else if (IsStartsWith(_col, "k11"))
                                    continue;
                                else if (IsStartsWith(_col, "knjiga"))
                                    continue;
                                else if (IsStartsWith(_col, "group_Polje"))
                                    continue;
                                else if (IsStartsWith(_col, "group_fk_st_645"))
                                    continue;
                                else if (IsStartsWith(_col, "group_fk_VSL"))
                                    continue;
                                else if (IsStartsWith(_col, "group_st_28_2"))
                                    continue;

                                // A kept column that matches no case uses its raw column name as
                                // header. Its position is col, the number of columns already
                                // added.
                                columns.Add(new EpH_ExcelColumnsData(_colName,
                                    _colWidth, (EpH_GrupaKolona)null, col));
                                col++;
                            }
                    }

                    #endregion

                    #endregion

                    #region Formiranje sheet-a

                    // exportTitle keeps the full name for the title row. Only the sheet name is
                    // cut to its first 30 characters, so a 42-character name becomes characters 0
                    // to 29.
                    string sheetName = e.SHEET_NAME;
                    string exportTitle = sheetName;
                    if (sheetName.Length > 30)
                    {
                        sheetName = sheetName.Substring(0, 30);
                    }

                    XLSheet sheet = wb.Sheets.Add(sheetName);
                    // Applies to any column the header loop gives no explicit width.
                    sheet.DefaultColumnWidth = 2000;

                    // Data starts at row 15 because rows 0 to 14 hold the company block, the
                    // title, the header text rows and the four-row column header.
                    int row = 15;
                    col = 0;
                    int itemsRow = row;

                    // Outline summary rows are taken to sit above their detail rows, and summary
                    // columns to the right of their detail columns.
                    sheet.OutlinesBelow = false;
                    sheet.OutlinesRight = true;

                    // _val holds the current cell value. It starts as the row's text and is
                    // replaced by a typed value where the column type allows. _colH picks the
                    // plain variant of a style pair when it is 0 and the bold one otherwise.
                    object _val = null;
                    bool _even = false;
                    int _colEven = -1;
                    int _colH = 0;

                    _tbl = e.DT.DefaultView;
                    // Both styles are clones, so changing their alignment leaves the shared source
                    // styles untouched. They format the date cells and the coded fk_st_645 and
                    // TipUnosa cells.
                    var styleBoldNo = styleNormalStringOdd.Clone();
                    styleBoldNo.AlignHorz = XLAlignHorzEnum.Center;
                    var styleBoldText = styleBoldStringOdd.Clone();
                    styleBoldNo.AlignHorz = XLAlignHorzEnum.Center;

                    var outline = false;
                    // Each table row gives at most one sheet row. row advances only after a row is
                    // written or a caption row ends, and col goes back to 0 each time.
                    foreach (DataRowView rData in _tbl)
                    {
                        // A positive grouping value marks a group row. outline records that, so
                        // the row's value cells are turned into bold totals further down.
                        var group = AspExt.AspToInt32( rData["grouping"]);
                        outline = group > 0;
                        if (!ukljuciPreduzece)
                        {
                            // Only in this mode, and only when the handler supplied levels, does
                            // every row below group value 100 (detail rows included) take its
                            // outline level from GetOutlineLevelByGroup.
                            if (e.OUTLINE_LEVELS != null)
                            {
                                if (e.OUTLINE_LEVELS.Count > 0)
                                {
                                    if (group < 100)
                                    {
                                        sheet.Rows[row].OutlineLevel = e.OUTLINE_LEVELS.GetOutlineLevelByGroup(group);
                                    }
                                }
                            }

                            // Values 100 down to 96 are caption rows for nested groupings. Each
                            // starts its caption at column 0, 1, 2, 3 or 6 and merges from there
                            // to the last column, or to column 10 under sazetiPrikaz. It then
                            // paints every column with its band style. With 17 columns, a group-97
                            // row merges columns 3 to 16, or 3 to 10 when summarised.
                            if (@group == 100)
                            {
                                // The caption joins a lexeme with the row's Naziv_Fk_St_647 text.
                                sheet[row, 0].Value = GetTekstLekseme(615)+" "+ rData["Naziv_Fk_St_647"].ToString();
                                var cr = new XLCellRange(row, row, 0, sazetiPrikaz ? 10 : columns.Count - 1);
                                sheet.MergedCells.Add(cr);
                                for (int k = 0; k <= columns.Count - 1; k++)
                                {
                                    sheet[row, k].Style = ramPravougaonikI;
                                }

                                // Without sazetiPrikaz the caption row stands alone and the loop
                                // moves to the next table row. With it, control falls through and
                                // the group's values are written into the same row.
                                if (sazetiPrikaz == false)
                                {
                                    row++;
                                    col = 0;
                                    continue;
                                }
                            }
                            else if (@group == 99)
                            {
                                sheet[row, 0].Value = "";
                                sheet[row, 1].Value = rData["naziv_fk_st_645"].ToString();
                                var cr = new XLCellRange(row, row, 1, sazetiPrikaz ? 10 : columns.Count - 1);
                                sheet.MergedCells.Add(cr);
                                for (int k = 0; k <= columns.Count - 1; k++)
                                {
                                    sheet[row, k].Style = ramPravougaonikTekst;
                                }

                                if (sazetiPrikaz == false)
                                {
                                    row++;
                                    col = 0;
                                    continue;
                                }
                            }
                            else if (@group == 98)
                            {
                                sheet[row, 0].Value = "";
                                sheet[row, 1].Value = "";
                                sheet[row, 2].Value = rData["Vrsta_Dokumenta_naziv"].ToString();
                                var cr = new XLCellRange(row, row, 2, sazetiPrikaz ? 10 : columns.Count - 1);
                                sheet.MergedCells.Add(cr);
                                for (int k = 0; k <= columns.Count - 1; k++)
                                {
                                    sheet[row, k].Style = ramPravougaonikTekst;
                                }

                                if (sazetiPrikaz == false)
                                {
                                    row++;
                                    col = 0;
                                    continue;
                                }
                            }
                            else if (@group == 97)
                            {
                                sheet[row, 0].Value = "";
                                sheet[row, 1].Value = "";
                                sheet[row, 2].Value = "";
                                // The org unit caption joins its code and name with a space.
                                sheet[row, 3].Value = rData["sifra_OrgJed"].ToString() + " " + rData["naziv_OrgJed"].ToString();
                                var cr = new XLCellRange(row, row, 3, sazetiPrikaz ? 10 : columns.Count - 1);
                                sheet.MergedCells.Add(cr);
                                for (int k = 0; k <= columns.Count - 1; k++)
                                {
                                    sheet[row, k].Style = ramPravougaonikTekst;
                                }

                                if (sazetiPrikaz == false)
                                {
                                    row++;
                                    col = 0;
                                    continue;
                                }
                            }
                            else if (@group == 96)
                            {
                                sheet[row, 0].Value = "";
                                sheet[row, 1].Value = "";
                                sheet[row, 2].Value = "";
                                sheet[row, 3].Value = "";
                                sheet[row, 4].Value = "";
                                sheet[row, 5].Value = "";
                                // Group 96 starts its caption at column 6, further right than the
                                // one-column steps of the levels above it.
                                sheet[row, 6].Value = rData["sifra_id_Fk_St_28_2"].ToString() + " " +
                                                      rData["naziv_id_Fk_St_28_2"].ToString();
                                var cr = new XLCellRange(row, row, 6, sazetiPrikaz ? 10 : columns.Count - 1);
                                sheet.MergedCells.Add(cr);
                                for (int k = 0; k <= columns.Count - 1; k++)
                                {
                                    sheet[row, k].Style = ramPravougaonikTekst;
                                }

                                if (sazetiPrikaz == false)
                                {
                                    row++;
                                    col = 0;
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            // Here every group row is skipped without advancing row, so detail
                            // rows follow each other with no gaps.
                            if (@group > 0)
                            {
                                col = 0;
                                outline = false;
                                continue;
                            }
                        }

                        // This is the same column walk as the header derivation. col advances for
                        // each written cell, so skipped technical columns take no sheet column.
                        foreach (DataColumn _col in _tbl.Table.Columns)
                        {
                            // A failure while converting or writing any cell shows its message and
                            // ends the export with false, before anything is saved.
                            try
                            {
                                if (IsContinue(_col, "Pk_Id"))
                                    continue;
                                if (IsContinue(_col, "Id"))
                                    continue;
                                if (IsContinue(_col, "KorisnikUneo"))
                                    continue;
                                if (IsContinue(_col, "KorisnikUneoDatum"))
                                    continue;
                                if (IsContinue(_col, "KorisnikIzmenio"))
                                    continue;
                                if (IsContinue(_col, "KorisnikIzmenioDatum"))
                                    continue;
                                if (IsContinue(_col, "naziv_fk_st_645"))
                                    continue;
                                if (IsContinue(_col, "Storniran"))
                                    continue;
                                if (IsContinue(_col, "Validacija"))
                                    continue;
                                if (IsContinue(_col, "fk_OrgJed"))
                                    continue;
                                if (IsContinue(_col, "fk_st_28_2"))
                                    continue;
                                if (IsContinue(_col, "Fk_Id_Fk_St_28_2"))
                                    continue;
                                if (IsContinue(_col, "fk_id"))
                                    continue;
                                if (IsContinue(_col, "Vrsta_Dokumenta_sifra"))
                                    continue;
                                if (IsContinue(_col, "grouping"))
                                    continue;
                                if (IsContinue(_col, "group"))
                                    continue;
                                if (IsContinue(_col, "expand"))
                                    continue;
                                if (IsContinue(_col, "Visible"))
                                    continue;
                                if (IsContinue(_col, "fk_OrgJed_G"))
                                    continue;
                                if (IsContinue(_col, "Fk_Id_Fk_St_28_2_G"))
                                    continue;
                                if (IsContinue(_col, "Fk_St_647_G"))
                                    continue;
                                if (IsContinue(_col, "Fk_St_647"))
                                    continue;
                                if (IsContinue(_col, "Naziv_Fk_St_647_G"))
                                    continue;
                                if (IsStartsWith(_col, "k1"))
                                    continue;
                                if (IsStartsWith(_col, "k2"))
                                    continue;
                                if (IsStartsWith(_col, "k3"))
                                    continue;
                                if (IsStartsWith(_col, "k4"))
                                    continue;
                                if (IsStartsWith(_col, "k5"))
                                    continue;
                                if (IsStartsWith(_col, "k6"))
                                    continue;
                                if (IsStartsWith(_col, "k7"))
                                    continue;
                                if (IsStartsWith(_col, "k8"))
                                    continue;
                                if (IsStartsWith(_col, "k9"))
                                    continue;
                                if (IsStartsWith(_col, "k10"))
                                    continue;
                                if (IsStartsWith(_col, "k11"))
                                    continue;
                                if (IsStartsWith(_col, "knjiga"))
                                    continue;
                                if (IsStartsWith(_col, "group_Polje"))
                                    continue;
                                if (IsStartsWith(_col, "group_fk_st_645"))
                                    continue;
                                if (IsStartsWith(_col, "group_fk_VSL"))
                                    continue;
                                if (IsStartsWith(_col, "group_st_28_2"))
                                    continue;

                                // In sazetiPrikaz the descriptive columns of group rows are not
                                // written. For most of them col still advances, so those positions
                                // stay empty under the merged caption.
                                if (sazetiPrikaz == true)
                                {
                                    if (@group > 0)
                                    {
                                        if (IsContinue(_col, "fk_st_645"))
                                        {
                                            col++;
                                            continue;
                                        }
                                        else if (IsContinue(_col, "TipUnosa"))
                                        {
                                            col++;
                                            continue;
                                        }
                                        else if (IsContinue(_col, "Datum"))
                                        {
                                            col++;
                                            continue;
                                        }
                                        else if (IsContinue(_col, "sifra_OrgJed"))
                                        {
                                            col++;
                                            continue;
                                        }
                                        else if (IsContinue(_col, "naziv_OrgJed"))
                                        {
                                            col++;
                                            continue;
                                        }
                                        else if (IsContinue(_col, "naziv_fk_st_28_2"))
                                        {
                                            col++;
                                            continue;
                                        }
                                        else if (IsContinue(_col, "sifra_id_Fk_St_28_2"))
                                        {
                                            col++;
                                            continue;
                                        }
                                        else if (IsContinue(_col, "naziv_id_Fk_St_28_2"))
                                        {
                                            col++;
                                            continue;
                                        }
                                        else if (IsContinue(_col, "broj_Racuna"))
                                        {
                                            col++;
                                            continue;
                                        }
                                        else if (IsContinue(_col, "Datum_Dokumenta"))
                                        {
                                            col++;
                                            continue;
                                        }
                                        else if (IsContinue(_col, "Vrsta_Dokumenta_sifra"))
                                        {
                                            col++;
                                            continue;
                                        }
                                        else if (IsContinue(_col, "Vrsta_Dokumenta_naziv"))
                                        {
                                            col++;
                                            continue;
                                        }
                                        else if (IsContinue(_col, "Naziv_Fk_St_647"))
                                        {
                                            continue;
                                        }
                                    }
                                }

                                // The value starts as text. The type checks below replace it with
                                // a typed value so Excel gets numbers and booleans; all other
                                // types are written as this text.
                                _val = rData[_col.ColumnName].ToString();

                                #region Setuj podatak i style

                                #region Setuj podatak i stil da li je paran ili neparan red

                                // Integer columns are converted with the AspExt helpers and given
                                // the "#" format. The same holds for boolean columns below.
                                if (_col.DataType == typeof(System.Int16))
                                {
                                    _val = AspExt.AspToInt16(rData[_col.ColumnName]);
                                    sheet[row, col].Style = (_colH == 0 ? styleNormalIntOdd : styleBoldIntOdd);
                                }
                                else if (_col.DataType == typeof(System.Int32))
                                {
                                    _val = AspExt.AspToInt32(rData[_col.ColumnName]);
                                    sheet[row, col].Style = (_colH == 0 ? styleNormalIntOdd : styleBoldIntOdd);
                                }
                                else if (_col.DataType == typeof(System.Int64))
                                {
                                    _val = AspExt.AspToInt64(rData[_col.ColumnName]);
                                    sheet[row, col].Style = (_colH == 0 ? styleNormalIntOdd : styleBoldIntOdd);
                                }
                                else if (_col.DataType == typeof(DateTime))
                                {
                                    var d = AspExt.AspToDateTime(rData[_col.ColumnName]);
                                    // Dates are written as dd.MM.yyyy text, not as Excel dates. A
                                    // year below 1900, such as year 1 of a default DateTime, gives
                                    // an empty cell.
                                    _val = d.Date.Year < 1900 ? "" : d.Date.ToString("dd.MM.yyyy");
                                    sheet[row, col].Style = _colH == 0
                                        ? styleBoldNo
                                        : styleBoldText;
                                }
                                else if (_col.DataType == typeof(System.Decimal))
                                {
                                    // Decimal amounts use the "#,##0.00" styles, so 1234.5 shows
                                    // as 1,234.50 under an invariant-style number format.
                                    _val = AspExt.AspToDecimal(rData[_col.ColumnName]);
                                    sheet[row, col].Style = _colH == 0
                                        ? styleNormalOdd
                                        : styleBoldOdd;
                                }
                                else if (_col.DataType == typeof(bool))
                                {
                                    _val = AspExt.AspToBoolean(rData[_col.ColumnName]);
                                    sheet[row, col].Style = (_colH == 0 ? styleNormalIntOdd : styleBoldIntOdd);
                                }
                                else
                                {
                                    sheet[row, col].Style = _colH == 0
                                        ? styleNormalStringOdd
                                        : styleBoldStringOdd;
                                }

                                // These two columns replace the type-based value and style.
                                // fk_st_645 is looked up by id in st647 and shown as the item's
                                // Parametar_Stavke2. TipUnosa becomes "A" when it is 1 and "R"
                                // otherwise, the two codes explained in the note on header cell
                                // (11,1).
                                if (IsContinue(_col, "fk_st_645"))
                                {
                                    _val = st647.GetStavkaByID(AspExt.AspToInt32(_val)).Parametar_Stavke2;
                                    sheet[row, col].Style = _colH == 0 ? styleBoldNo : styleBoldText;
                                }
                                else if (IsContinue(_col, "TipUnosa"))
                                {
                                    _val = AspExt.AspToInt32(_val) == 1 ? "A" : "R";
                                    sheet[row, col].Style = _colH == 0 ? styleBoldNo : styleBoldText;

                                }
                                #endregion

                                #region Setuj bold ako je total red

                                // Group rows get a bold copy of the cell's style, with the band
                                // colour of their caption: ramPravougaonikI's for group 100 and
                                // ramPravougaonikTekst's for the others. Cloning keeps the style
                                // shared with detail rows unchanged.
                                if (outline == true)
                                {
                                    var totalStyle = sheet[row, col].Style.Clone();
                                    totalStyle.Font = new Font(totalStyle.Font.FontFamily,
                                        totalStyle.Font.Size,
                                        FontStyle.Bold);
                                    totalStyle.BackColor = @group == 100 ? ramPravougaonikI.BackColor : ramPravougaonikTekst.BackColor;

                                    sheet[row, col].Style = totalStyle;
                                }

                                #endregion

                                // The value is set after the style, and col advances only here, so
                                // each written column takes the next sheet column.
                                sheet[row, col].Value = _val;
                                col++;

                                #endregion
                            }
                            catch (Exception ex)
                            {
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }
                        }

                        row++;
                        col = 0;
                    }

                    #region Ispisi header-e

                    row++;
                    col = 0;

                    int _rowBoth = row;

                    // Rows 0 to 10 are merged across the full column count, so the company and
                    // title texts written into column 0 span the sheet.
                    for (int i = 0; i <= 10; i++)
                    {
                        var cr = new XLCellRange(i, i, 0, columns.Count - 1);
                        sheet.MergedCells.Add(cr);
                    }

                    // Company name, address and place come from Setuj and fill rows 0 to 2. Row 3
                    // stays empty as a spacer.
                    sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                    sheet[0, 0].Style = stylePreduzece;
                    sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                    sheet[1, 0].Style = stylePreduzece;
                    sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                    sheet[2, 0].Style = stylePreduzece;

                    // The title uses the unshortened export title followed by popdvNaziv.
                    sheet[4, 0].Value = (exportTitle.EpH_ToUpperFirstLetter()+" "+popdvNaziv);
                    sheet[4, 0].Style = styleTitle;

                    // REDOVI_ZAGLAVLJA needs at least five entries, for rows 5 to 9. A shorter
                    // list throws, the outer catch reports it, and nothing is saved.
                    sheet[5, 0].Value = e.REDOVI_ZAGLAVLJA[0].ToString();
                    sheet[5, 0].Style = styleSubtitle;

                    col = 0;

                    sheet[6, 0].Value = e.REDOVI_ZAGLAVLJA[1].ToString();
                    sheet[6, 0].Style = stylePreduzece;
                    sheet[7, 0].Value = e.REDOVI_ZAGLAVLJA[2].ToString();
                    sheet[7, 0].Style = stylePreduzece;
                    sheet[8, 0].Value = e.REDOVI_ZAGLAVLJA[3].ToString();
                    sheet[8, 0].Style = stylePreduzece;
                    sheet[9, 0].Value = e.REDOVI_ZAGLAVLJA[4].ToString();
                    sheet[9, 0].Style = stylePreduzece;

                    // Row 11 is the top row of the four-row column header (11 to 14) and is made
                    // taller.
                    sheet.Rows[11].Height = 440;

                    XLCellRange cr2 = null;
                    // headerStyle1, with its thin bottom border, draws the band headers.
                    // headerStyle2 draws the single-column headers and the bottom header row.
                    var headerStyle1 = EpH_C1_Helper.GetHeaderStyle(0, wb);
                    headerStyle1.BorderBottom = XLLineStyleEnum.Thin;
                    var headerStyle2 = EpH_C1_Helper.GetHeaderStyle(0, wb);

                    string[] prefixi = new string[0];
                    var ispRedovi = "";
                    var naziv = "";
                    var passedGroups = "";
                    var customItemName = "";

                    // Headers are placed by the running counter col, while widths use ColumnIndex.
                    // For derived columns the two are the same position.
                    foreach (EpH_ExcelColumnsData col0 in columns)
                    {
                        sheet.Columns[col0.ColumnIndex].Width = col0.ColumnWidth;

                        // Positions 0 to 10 and position 16 each get one header merged over rows
                        // 11 to 14. Positions 1 to 9 are put on outline level 1, so they collapse
                        // together and leave position 0 and the amounts visible.
                        if (col < 11 || col == 16)
                        {
                            sheet[11, col].Value = col0.ColumnHeader;
                            cr2 = new XLCellRange(11, 14, col, col);

                            sheet.MergedCells.Add(cr2);

                            for (int k = cr2.ColumnFrom; k <= cr2.ColumnTo; k++)
                            {
                                sheet[11, k].Style = headerStyle2;
                                sheet[12, k].Style = headerStyle2;
                                sheet[13, k].Style = headerStyle2;
                                sheet[14, k].Style = headerStyle2;
                            }

                            if (col > 0 && col <= 9)
                            {
                                sheet.Columns[col].OutlineLevel = 1;
                            }
                            col++;
                        }
                        else
                        {
                            // Positions 11 to 15 get a banded header. Row 11 spans all five with
                            // one label, and rows 12 to 13 group 11–12, 13–14 and 15 on its own.
                            // Row 14 holds each column's own header. Positions 12 to 15 are also
                            // put on outline level 1. Any position above 16 also lands in this
                            // branch and gets only its row-14 header.
                            if (col == 11)
                            {
                                sheet[11, col].Value = ("Vrednosti sa dokumenta".ToLower()).EpH_ToUpperFirstLetter();
                                cr2 = new XLCellRange(11, 11, 11, 15);
                                sheet.MergedCells.Add(cr2);

                                for (int k = cr2.ColumnFrom; k <= cr2.ColumnTo; k++)
                                {
                                    sheet[11, k].Style = headerStyle1;

                                    if (k > 11 && k <= 15)
                                    {
                                        sheet.Columns[k].OutlineLevel = 1;
                                    }
                                }

                                sheet[12, col].Value = ("OPŠTA STOPA".ToLower()).EpH_ToUpperFirstLetter();
                                cr2 = new XLCellRange(12, 13, col, col + 1);
                                sheet.MergedCells.Add(cr2);

                                for (int k = cr2.ColumnFrom; k <= cr2.ColumnTo; k++)
                                {
                                    sheet[12, k].Style = headerStyle1;
                                    sheet[13, k].Style = headerStyle1;
                                }
                            }
                            else if (col == 13)
                            {
                                sheet[12, col].Value = ("POSEBNA STOPA".ToLower()).EpH_ToUpperFirstLetter();
                                cr2 = new XLCellRange(12, 13, col, col + 1);
                                sheet.MergedCells.Add(cr2);

                                for (int k = cr2.ColumnFrom; k <= cr2.ColumnTo; k++)
                                {
                                    sheet[12, k].Style = headerStyle1;
                                    sheet[13, k].Style = headerStyle1;
                                }
                            }
                            else if (col == 15)
                            {
                                sheet[12, col].Value = ("Bez poreza");
                                cr2 = new XLCellRange(12, 13, col, col);
                                sheet.MergedCells.Add(cr2);

                                for (int k = cr2.ColumnFrom; k <= cr2.ColumnTo; k++)
                                {
                                    sheet[12, k].Style = headerStyle1;
                                    sheet[13, k].Style = headerStyle1;
                                }
                            }

                            sheet[14, col].Value = col0.ColumnHeader;
                            sheet[14, col].Style = headerStyle2;
                            col++;
                        }
                    }

                    // The note on the top-left header cell lists each item of st647 on its own
                    // line as "Parametar_Stavke2 Naziv_Stavke", titled with the static table's
                    // name. Its box height is 300 per item, so six items give 1800.
                    int brojStavki = 0;
                    foreach (EpStaticnaStavka emp in st647)
                    {
                        customItemName += emp.Parametar_Stavke2 +
                                          " " +
                                          emp.Naziv_Stavke + "\n";
                        brojStavki++;
                    }

                    sheet.Comments.Add(11, 0, st647.GetNazivStaticneTabele(), customItemName, true);

                    // Comments[Count - 1] is the comment just added, so each resize must come
                    // right after its own Add.
                    sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(
                        sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X,
                        sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y, 5000, brojStavki * 300);

                    // A legend for the R and A codes written into the TipUnosa column, attached to
                    // header cell (11,1) with a fixed box size.
                    string komenatri = "(R) "+GetTekstLekseme(2773)+"\n(A)"+GetTekstLekseme(8374);
                    sheet.Comments.Add(11, 1, GetTekstLekseme(12753), komenatri, true);

                    sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(
                        sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X,
                        sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y, 1900, 900);

                    // Header cells (11,2) and (11,9) get fixed explanatory texts, each naming per
                    // subsystem which date its date column shows.
                    var komenatri2 = "Robno - datum dokumenta\nLikvidatura ulazna (transakcija/racun) - datum likvidacije\nLikvidatura izlazna - datum likvidacije";
                    sheet.Comments.Add(11, 2, "Podsistem-datum", komenatri2, true);

                    sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(
                        sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X,
                        sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y, 8000, 1100);

                    var komenatri3 = "Robno - datum dokumenta\nLikvidatura ulazna (transakcija/racun) - datum fakture dobavljaca\nLikvidatura izlazna - datum robnog, datum fakture";
                    sheet.Comments.Add(11, 9, "Podsistem-datum", komenatri3, true);

                    sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(
                        sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X,
                        sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y, 8000, 1100);

                    #endregion

                    #region PrintOptions za Sheet

                    // Print layout: monochrome, two copies, portrait, centred horizontally, top
                    // and bottom margins of 1 and no side margins.
                    var ps = sheet.PrintSettings;

                    ps.BlackAndWhite = true;
                    ps.Copies = 2;
                    // The header and footer carry the export time. The header text goes through
                    // the same EpH_RemoveInvalidFilePathCharacters call as the suggested file
                    // name.
                    ps.Header = sheetName + " - " +
                                DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_");
                    ps.Footer = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
                    ps.MarginTop = 1;
                    ps.MarginBottom = 1;
                    ps.MarginLeft = 0;
                    ps.MarginRight = 0;
                    ps.Landscape = false;
                    ps.CenterHorizontal = true;
                    #endregion

                    #endregion

                    #region Snimi fajl
                    // snimiKaoExcel is fixed to true here, so only the .xlsx filter is offered and
                    // FilterIndex 1 selects it.
                    bool snimiKaoExcel = true;
                    SaveFileDialog saveFile = new SaveFileDialog();

                    try
                    {
                        saveFile.InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal);
                        // The suggested file name is the shortened sheet name plus a timestamp,
                        // passed through EpH_RemoveInvalidFilePathCharacters with "_" as the
                        // replacement.
                        saveFile.FileName = sheetName + " - " +
                                            DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_");

                        if (!snimiKaoExcel)
                        {
                            saveFile.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        }
                        else
                        {
                            saveFile.Filter = "Excel 2010|*.xlsx";
                        }

                        saveFile.FilterIndex = 1;

                        // Cancelling the dialog skips saving, but control still reaches err = true
                        // after the finally block.
                        if (saveFile.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                // A save failure whose message equals the storage-file text gets
                                // its own info message; any other failure shows the raw exception
                                // text. Both return false, and the finally block below still
                                // disposes the dialog.
                                wb.Save(saveFile.FileName);
                            }
                            catch (Exception ex)
                            {
                                if (ex.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }

                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }

                            // After a successful save the user is asked whether to open the file.
                            // Declining shows an information message box instead.
                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(
                                BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveFile.FileName);
                            }
                            else
                            {
                                EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"),
                                    BazneFunkcije.dajTextPoruke("4389"), true,
                                    EpMessageBoxType.OK,
                                    EpMessageBoxIcon.Information);
                            }
                        }
                    }
                    finally
                    {
                        // The dialog is disposed on every path out of the try block, including the
                        // returns after a failed save.
                        if (saveFile != null)
                            saveFile.Dispose();
                    }

                    // Also reached after a cancelled dialog, so true means the export finished
                    // without an error, not that a file was written.
                    err = true;
                    #endregion

                }
                catch (Exception ex)
                {
                    // Any exception not handled above, such as too few header lines, is shown to
                    // the user and the method returns false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Raised on every exit, including the early returns after the data check, so
                    // each start event gets a matching stop.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }

                return err;
            }

            #endregion
        }

        #endregion
    }
}
