/*
 * Builds a one-sheet Excel workbook with C1Excel from a DataTable supplied by a StartExport event
 * handler, then lets the user save it and optionally open it. EpH_POPDV_Preview raises
 * OnEpH_C1_StartExport with an empty args object and reads back the table, column list, extra
 * data, sheet name, header lines and outline levels. Data rows are written from row 15 down, and
 * special grouping values become merged caption rows. Rows 0 to 14 then receive company details,
 * title lines and a four-row VAT header keyed to fixed column positions. Without grouped layout,
 * two footer rows hold column sums and derived totals, and OnEpH_C1_StopExport is raised on every
 * exit path.
 */
using System;
using BazneKlase;
using BazneKlase.EpUtil;
using C1.C1Excel;
using EpControls.Base.Kolekcije;
using BibliotekaKlasa;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Data;
using Europos.Windows.Controls.HubieDialogs;


namespace SolreNo.UI.Stampa
{
    public static partial class EpH_C1_Helper
    {
       
        public static partial class EpH_ExportToExcel
        {
       
            /// <summary>
            /// Returns true only when execution reaches the end of the outer try, which also
            /// happens when the user cancels the save dialog. It returns false when there is no
            /// data, when a cell fails, when the save fails, or when the outer catch reports an
            /// exception. Every return sits inside the try, so the finally block raises
            /// OnEpH_C1_StopExport on all of these paths and each start event gets a matching stop
            /// event.
            /// </summary>
            public static bool EpH_POPDV_Preview()
            {
                // Stays false unless the body completes; the early returns inside the try leave it
                // untouched.
                var IZVRSENO = false;

                try
                {
                    // The args object starts with nulls, an empty sheet name and empty lists.
                    // Everything read from it later (DT, COLUMNS_DATA, DODATNI_PODACI, SHEET_NAME,
                    // REDOVI_ZAGLAVLJA, OUTLINE_LEVELS) has to be filled in by whoever handles the
                    // start event raised next, or the checks and indexers below fail.
                    var args = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<string>(), new List<EpH_ExcelColumnsData>(), null, null, null);
                    // The event has to be raised before any args member is read, because the
                    // subscriber fills args in. A fresh object is passed as sender, so handlers
                    // cannot tell callers apart by sender identity.
                    OnEpH_C1_StartExport(new object(), args);

                    EpStStCollection dictionaryref = null;
                    try
                    {
                        // DODATNI_PODACI[0] is expected to be the code list that translates
                        // fk_st_645 values and feeds the legend comment. The as cast yields null
                        // without throwing when the element has another type. The fallback below
                        // therefore runs only when the access itself throws, for example on a null
                        // or empty list.
                        dictionaryref = args.DODATNI_PODACI[0] as EpControls.Base.Kolekcije.EpStStCollection;
                    }
                    catch
                    {
                        // Fallback loads the configured items of code list 645 through
                        // DajStaticneStavke. The same collection then serves the GetStavkaByID
                        // lookups in the data loop and the legend attached at cell (11, 0).
                        dictionaryref = EpControls.Base.Kolekcije.DajStaticneStavke.NapuniSamoKonfigurisane(645);
                    }

                    Boolean groupData = false;

                    try
                    {
                        // DODATNI_PODACI[1] switches on grouped layout. Any exception here, such
                        // as a missing second element, is swallowed and groupData stays false.
                        // That also means the footer totals are produced.
                        groupData = args.DODATNI_PODACI[1].AspToBoolean();
                    }
                    catch
                    {

                    }

                    System.Data.DataView DT = null;

                    // A missing table and an empty table both show message 5719 and return false
                    // before any workbook is built; the finally block still raises the stop event.
                    if (args.DT == null)
                    {
                        PorukaDlg.PrikaziGresku(EpH_C1_Helper.GetTekstPoruke(5719));
                        return false;
                    }

                    if (args.DT.Rows.Count <= 0)
                    {
                        PorukaDlg.PrikaziGresku(EpH_C1_Helper.GetTekstPoruke(5719));
                        return false;
                    }

                    // Fill used by the bold static, integer and percentage styles and by
                    // mini3headerStyle1. mini3headerStyle1's back colour is also given to the
                    // value cells of group rows whose grouping is not 100.
                    Color grupaMnemokod = System.Drawing.ColorTranslator.FromHtml("#C5EFF7");
                    Color grupaMnemokodColor = Color.Black;

                    // Group-level fill used by doubleGroupStyle1, the footer variants and
                    // mini2headerStyle1. mini2headerStyle1 colours caption rows with grouping 100
                    // and the value cells of those rows.
                    Color grupaValuta = System.Drawing.ColorTranslator.FromHtml("#C8F7C5");
                    Color grupaValutaColor = Color.Black;

                    // ControlPaint.LightLight lightens the base colour. The result is the fill
                    // shared by headerStyle1 and all three total styles.
                    Color headerColor = System.Windows.Forms.ControlPaint.LightLight(System.Drawing.ColorTranslator.FromHtml("#4ECDC4"));
                    
                    // Every style below is created against this book, so the book must exist
                    // before any style is built or assigned to a cell.
                    var book1 = new C1XLBook();

                    // Clearing the default sheets leaves only the sheet added later under the
                    // export name. Excel2007 mode matches the .xlsx-only filter offered in the
                    // save dialog.
                    book1.Sheets.Clear();
                    book1.CompatibilityMode = CompatibilityMode.Excel2007;

                    // Styles come in pairs: a plain Normal variant and a bold variant with a group
                    // fill, and the data loop picks one with the grouped flag. Format strings use
                    // Excel number-format syntax, so #,##0.00 shows 1234.5 as 1,234.50 and # shows
                    // a whole number with no decimals.
                    var staticStyle1 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book1,"#,##0.00", grupaMnemokod); //"#,##0.00"
                    var staticStyle2 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleNormal(book1, "#,##0.00");

                    var doubleGroupStyle1 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book1, "#,##0.00", grupaValuta);//"#,##0.00"
                    var doubleGroupStyle2 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book1, "", grupaMnemokod);
                    var doubleGroupStyle3 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleNormal(book1, "");
                    var doubleGroupStyleFooter1 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book1, "", grupaValuta);

                    var integerStyle1 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book1, "#", grupaMnemokod);//"#"
                    var integerStyle2 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleNormal(book1, "#");
                    var integerGroupStyleFooter1 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book1, "#", grupaValuta);//"#"

                    var headerStyle1 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleHeader(book1, headerColor);
                    // Title-block styles: 12f for the sheet title in row 4, 8f for the first
                    // header line in row 5, and the left-aligned 7.5f style for company details
                    // and the remaining header lines.
                    var headerStyle12 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleHeader(book1, 12f);
                    var headerStyle1_2 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleHeader(book1, 8f);
                    var headerStyle1_3 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleHeader(book1, 7.5f);
                    headerStyle1_3.AlignHorz = XLAlignHorzEnum.Left;

                    // The three total styles share the lightened header fill. The bool and int
                    // variants only override the number format (# and #,##0.00) and set right
                    // alignment.
                    var recurringXLStyle1 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleTotal(book1, headerColor);
                    var recurringXLStyle1bool = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleTotal(book1, headerColor);
                    recurringXLStyle1bool.Format = "#"; //"#"
                    recurringXLStyle1bool.AlignHorz = XLAlignHorzEnum.Right;
                    var recurringXLStyle1int = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleTotal(book1, headerColor);
                    recurringXLStyle1int.Format = "#,##0.00";//"#,##0.00"
                    recurringXLStyle1int.AlignHorz = XLAlignHorzEnum.Right;

                    // Left, top-aligned bold with a double bottom border and no fill, kept apart
                    // from the filled caption styles defined next.
                    var miniheaderStyle1 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book1, "", Color.Empty);
                    miniheaderStyle1.AlignHorz = XLAlignHorzEnum.Left;
                    miniheaderStyle1.AlignVert = XLAlignVertEnum.Top;
                    miniheaderStyle1.BorderBottom = XLLineStyleEnum.Double;

                    // Percentage styles use #,##0.00%, so a stored 0.125 shows as 12.50%. Plain,
                    // mnemonic-fill and group-fill variants exist, as with the amount styles.
                    var miniheaderStyle2 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book1, "#,##0.00%", grupaMnemokod); //"#,##0.00%"
                    var miniheaderStyle3 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleNormal(book1, "#,##0.00%"); //"#,##0.00%"
                    var miniheaderStyle4 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book1, "#,##0.00%", grupaValuta); //"#,##0.00%"
                    
                    // mini2headerStyle1 styles whole caption rows with grouping 100, and
                    // mini3headerStyle1 styles rows with grouping 99, 98 and 97. Both have no
                    // number format because captions are text.
                    var mini2headerStyle1 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book1, "", grupaValuta);
                    var mini3headerStyle1 = new EpH_C1_Helper.EpH_XLStyles.EpH_XLStyleBold(book1, "", grupaMnemokod);
                    
                    // DefaultView is iterated instead of Rows, so a sort or row filter set on the
                    // table's default view decides which rows are written and in what order.
                    DT = args.DT.DefaultView;

                    // The deep clone keeps the additions below from changing args.COLUMNS_DATA.
                    // columnsData is the same list object as columnsDataAll, not a second copy.
                    var columnsDataAll = BibliotekaKlasa.EpExtendedMethodes.EpH_DeepClone<List<EpH_ExcelColumnsData>>(args.COLUMNS_DATA);
                    var columnsData = columnsDataAll;
                    // Separator for splitting generated column headers into section parts in the
                    // header loop.
                    char[] charSeparator = new char[] { Convert.ToChar("_") };

                    string sheetNAME = "";
                    int sheetRowStart = 0;
                    int sheetColumnStart = 0;
                    int columnWidth = 2;

                    string columnTitle = "";
                    // Starting width for generated entries; GetColumnWidth or one of the named
                    // overrides replaces it for each column.
                    int columnWid = 1400;

                    // The list is generated from the table's columns only when the caller supplied
                    // no column definitions. A non-empty COLUMNS_DATA is used as given, and its
                    // order must then match the order of the data loop for headers and widths to
                    // line up.
                    if (columnsDataAll.Count == 0)
                    {
                        if (DT != null)
                        {
                            // Walks the DataTable columns in their own order, the same order the
                            // data loop uses, so the Nth generated entry describes sheet column N.
                            foreach (System.Data.DataColumn dataColumn in DT.Table.Columns)
                            {
                                columnTitle = dataColumn.ColumnName;
                                // Width is computed before the skip checks; skipped columns simply
                                // discard it.
                                columnWid = GetColumnWidth(dataColumn.ColumnName);

                                // Key and audit columns are left out of the sheet. The data loop
                                // and the footer have to skip the same columns, or every later
                                // value lands under the wrong header.
                                if (IsContinue(dataColumn, "Pk_Id")) continue;

                                if (IsContinue(dataColumn, "Id")) continue;
                                if (IsContinue(dataColumn, "KorisnikUneo")) continue;
                                if (IsContinue(dataColumn, "KorisnikUneoDatum")) continue;
                                if (IsContinue(dataColumn, "KorisnikIzmenio")) continue;
                                if (IsContinue(dataColumn, "KorisnikIzmenioDatum")) continue;
                                
                                // fk_st_645 becomes a narrow column titled I. The data loop later
                                // replaces its numeric value with the Parametar_Stavke2 of the
                                // matching code-list item.
                                if (IsContinue(dataColumn, "fk_st_645"))
                                {
                                    columnTitle = "I";
                                    columnWid = 500;
                                }
                                else if (IsContinue(dataColumn, "naziv_fk_st_645"))
                                {
                                    // The item name is not a column of its own; its text appears
                                    // only as the caption of grouping-100 rows.
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "TipUnosa"))
                                {
                                    // TipUnosa becomes a narrow column titled T. The data loop
                                    // writes A for value 1 and R for anything else.
                                    columnTitle = "T";
                                    columnWid = 500;
                                }
                                else if (IsContinue(dataColumn, "Storniran"))
                                {
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "Validacija"))
                                {
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "Datum"))
                                {
                                    // Titles come from GetTekstLekseme by numeric key, so header
                                    // text follows the application's text resources. The width
                                    // override applies only to these named columns.
                                    columnTitle = GetTekstLekseme(16165);
                                    columnWid =  1100;
                                }
                                else if (IsContinue(dataColumn, "fk_OrgJed"))
                                {
                                    // The unit key is hidden while its code and name stay visible.
                                    // sifra_OrgJed and naziv_OrgJed also make up the caption of
                                    // grouping-98 rows.
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "sifra_OrgJed"))
                                {
                                    columnTitle = GetTekstLekseme(25);
                                    columnWid = 1000;
                                }
                                else if (IsContinue(dataColumn, "naziv_OrgJed"))
                                {
                                    columnTitle = GetTekstLekseme(3257);
                                    columnWid = 1400;
                                }
                                else if (IsContinue(dataColumn, "fk_st_28_2"))
                                {
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "naziv_fk_st_28_2"))
                                {
                                    columnTitle = GetTekstLekseme(357);
                                    columnWid = 1000;
                                }
                                else if (IsContinue(dataColumn, "Fk_Id_Fk_St_28_2"))
                                {
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "sifra_id_Fk_St_28_2"))
                                {
                                    // Code and name of the Fk_St_28_2 item each get a column and
                                    // together form the caption of grouping-97 rows.
                                    columnTitle = GetTekstLekseme(25);
                                    columnWid = 1000;
                                }
                                else if (IsContinue(dataColumn, "naziv_id_Fk_St_28_2"))
                                {
                                    columnTitle = GetTekstLekseme(169);
                                    columnWid = 3000;
                                }
                                else if (IsContinue(dataColumn, "fk_id"))
                                {
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "broj_Racuna"))
                                {
                                    columnTitle = GetTekstLekseme(374);
                                    columnWid = 3000;
                                }
                                else if (IsContinue(dataColumn, "Datum_Dokumenta"))
                                {
                                    columnTitle = GetTekstLekseme(8383);
                                    columnWid = 1100;
                                }
                                else if (IsContinue(dataColumn, "Vrsta_Dokumenta_sifra"))
                                {
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "Vrsta_Dokumenta_naziv"))
                                {
                                    columnTitle = GetTekstLekseme(953);
                                    columnWid = 2200;
                                }
                                else if (IsContinue(dataColumn, "OS_Osnovica"))
                                {
                                    // Amount columns keep the width from GetColumnWidth and only
                                    // receive a new title. The Osnovica and PDV titles repeat for
                                    // the OS and PS pairs.
                                    columnTitle = GetTekstLekseme(1579);
                                }
                                else if (IsContinue(dataColumn, "OS_PDV"))
                                {
                                    columnTitle = GetTekstLekseme(1849);
                                }
                                else if (IsContinue(dataColumn, "PS_Osnovica"))
                                {
                                    columnTitle = GetTekstLekseme(1579);
                                }
                                else if (IsContinue(dataColumn, "PS_PDV"))
                                {
                                    columnTitle = GetTekstLekseme(1849);
                                }
                                else if (IsContinue(dataColumn, "OslobodjenoPoreza"))
                                {
                                    columnTitle = GetTekstLekseme(1579);
                                }

                                else if (IsContinue(dataColumn, "grouping"))
                                {
                                    // Grouping helper columns drive outline levels and captions in
                                    // the data loop but are never shown as columns.
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "group"))
                                {
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "expand"))
                                {
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "Visible"))
                                {
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "fk_OrgJed_G"))
                                {
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "Fk_Id_Fk_St_28_2_G"))
                                {
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "Fk_St_647"))
                                {
                                    continue;
                                }
                                else if (IsContinue(dataColumn, "Naziv_Fk_St_647"))
                                {
                                    continue;
                                }
                                else if (IsStartsWith(dataColumn, "knjiga"))
                                {
                                    // Prefix checks hide whole families of helper columns with one
                                    // test each, using IsStartsWith instead of IsContinue.
                                    continue;
                                }
                                else if (IsStartsWith(dataColumn, "group_Polje"))
                                {
                                    continue;
                                }
                                else if (IsStartsWith(dataColumn, "group_fk_st_645"))
                                {
                                    continue;
                                }
                                else if (IsStartsWith(dataColumn, "group_fk_VSL"))
                                {
                                    continue;
                                }
                                else if (IsStartsWith(dataColumn, "group_st_28_2"))
                                {
                                    continue;
                                }

                                // Every column that reaches this point is added with its running
                                // index as ColumnIndex, including columns matching none of the
                                // named cases, so indexes run densely from 0. Example: if
                                // fk_st_645 and TipUnosa are the first visible columns, they
                                // become entries 0 and 1 with width 500.
                                columnsData.Add(new EpH_ExcelColumnsData(columnTitle, columnWid, null ,sheetColumnStart) { });
                                sheetColumnStart++;
                            }
                        }
                    }

                    // sheetNAME keeps the full name for the title in row 4. sheetName is shortened
                    // for the sheet tab, the print header and the suggested save name.
                    string sheetName = args.SHEET_NAME;
                    sheetNAME = sheetName;

                    // Excel limits sheet names to 31 characters, and cutting to 30 stays below
                    // that. A 45-character name keeps its first 30 characters.
                    if (sheetName.Length > 30)
                    {
                        sheetName = sheetName.Substring(0, 30);
                    }

                    var sheet1 = book1.Sheets.Add(sheetName);
                    
                    // Columns outside the column list keep this default width; listed columns get
                    // their own width in the header loop.
                    sheet1.DefaultColumnWidth = 2000;

                    // Rows 0 to 14 are reserved for the title block and the four-row column
                    // header, so data starts at row 15. rowIndexGroup always points at the next
                    // row to write.
                    sheetRowStart = 15;
                    sheetColumnStart = 0;
                    var rowIndexGroup = sheetRowStart;

                    // Outline summary rows sit above their detail rows, matching caption rows that
                    // are written before the rows they group. Column outlines place the summary
                    // column to the right of the collapsed ones.
                    sheet1.OutlinesBelow = false;
                    sheet1.OutlinesRight = true;

                    Object val = null;

                    // grouped chooses between the plain and bold style variants in the data loop.
                    // temp is reused as a column counter when styling whole rows and merge ranges.
                    bool grouped = false;
                    int grupUnos = -1;
                    int temp = 0;

                    DT = args.DT.DefaultView;

                    var data = args.DT;

                    // Centered text styles for dates and the code columns fk_st_645 and TipUnosa:
                    // xlStyleT derives from the plain text style and xlStyleT1 from the bold one.
                    // Cloning leaves the shared originals unchanged.
                    XLStyle xlStyleT = doubleGroupStyle3.Clone();
                    xlStyleT.AlignHorz = XLAlignHorzEnum.Center;

                    XLStyle xlStyleT1 = doubleGroupStyle2.Clone();
                    xlStyleT.AlignHorz = XLAlignHorzEnum.Center;

                    // Recomputed for each row: any grouping value above zero marks a group row,
                    // and its written cells are later restyled in bold with a group fill.
                    bool isGroupred = false;
                    foreach (DataRowView row in DT)
                    {
                        // The table must contain a grouping column. Without it this indexer
                        // throws, and the outer catch shows the message and returns false.
                        var groupingValue = row["grouping"].AspToInt32();
                        isGroupred = groupingValue > 0;
                        if (args.OUTLINE_LEVELS != null)
                        {
                            if (args.OUTLINE_LEVELS.Count > 0)
                            {
                                // Caption rows with grouping 100 get no outline level. Lower
                                // values map through GetOutlineLevelByGroup so Excel can collapse
                                // detail under its captions. Nothing is set when OUTLINE_LEVELS is
                                // null or empty.
                                if (groupingValue < 100)
                                {
                                    sheet1.Rows[rowIndexGroup].OutlineLevel = args.OUTLINE_LEVELS.GetOutlineLevelByGroup(groupingValue);
                                }
                            }
                        }

                        // Grouping 100 is the top caption. The item name goes to column 1 and is
                        // merged to column 10 in grouped layout, or to the last listed column
                        // otherwise. With 20 listed columns and no grouping, the merge covers
                        // columns 1 to 19.
                        if (groupingValue == 100)
                        {
                            sheet1[rowIndexGroup, 0].Value = "";
                            sheet1[rowIndexGroup, 1].Value = row["naziv_fk_st_645"].ToString();
                            
                            C1.C1Excel.XLCellRange xlCellRange6 = new C1.C1Excel.XLCellRange(rowIndexGroup, rowIndexGroup, 1, (groupData == true ? 10 : columnsData.Count - 1));
                            sheet1.MergedCells.Add(xlCellRange6);

                            // Every listed column is styled, so the caption band is coloured
                            // across the whole width, including cells outside the merge.
                            for (temp = 0; temp <= columnsData.Count - 1; temp++)
                            {
                                sheet1[rowIndexGroup, temp].Style = mini2headerStyle1;
                            }

                            // Without grouped layout the caption row carries no values, so the row
                            // index advances and the column loop is skipped. With grouped layout
                            // the same row continues below and also receives the row's amounts.
                            if (!groupData)
                            {
                                rowIndexGroup++;
                                sheetColumnStart = 0;
                                continue;
                            }
                        }
                        else if (groupingValue == 99)
                        {
                            // Grouping 99 caption: the document type name goes in column 2, one
                            // column further in than level 100, and is merged to the same end
                            // column.
                            sheet1[rowIndexGroup, 0].Value = "";
                            sheet1[rowIndexGroup, 1].Value = "";
                            sheet1[rowIndexGroup, 2].Value = row["Vrsta_Dokumenta_naziv"].ToString();

                            C1.C1Excel.XLCellRange xlCellRange7 = new C1.C1Excel.XLCellRange(rowIndexGroup, rowIndexGroup, 2, (groupData == true ? 10 : columnsData.Count - 1));
                            sheet1.MergedCells.Add(xlCellRange7);

                            for (temp = 0; temp <= columnsData.Count - 1; temp++)
                            {
                                sheet1[rowIndexGroup, temp].Style = mini3headerStyle1;
                            }

                            if (!groupData)
                            {
                                rowIndexGroup++;
                                sheetColumnStart = 0;
                                continue;
                            }
                        }
                        else if (groupingValue == 98)
                        {
                            // Grouping 98 caption: unit code and name joined by a space, placed in
                            // column 3 after blanking columns 0 to 2.
                            sheet1[rowIndexGroup, 0].Value = "";
                            sheet1[rowIndexGroup, 1].Value = "";
                            sheet1[rowIndexGroup, 2].Value = "";
                            sheet1[rowIndexGroup, 3].Value = row["sifra_OrgJed"].ToString() + " " + row["naziv_OrgJed"].ToString();

                            C1.C1Excel.XLCellRange xlCellRange8 = new C1.C1Excel.XLCellRange(rowIndexGroup, rowIndexGroup, 3, (groupData == true ? 10 : columnsData.Count - 1));
                            sheet1.MergedCells.Add(xlCellRange8);

                            for (temp = 0; temp <= columnsData.Count - 1; temp++)
                            {
                                sheet1[rowIndexGroup, temp].Style = mini3headerStyle1;
                            }

                            if (!groupData)
                            {
                                rowIndexGroup++;
                                sheetColumnStart = 0;
                                continue;
                            }
                        }
                        else if (groupingValue == 97)
                        {
                            // Grouping 97 caption: code and name of the Fk_St_28_2 item, placed in
                            // column 6 after blanking columns 0 to 5.
                            sheet1[rowIndexGroup, 0].Value = "";
                            sheet1[rowIndexGroup, 1].Value = "";
                            sheet1[rowIndexGroup, 2].Value = "";
                            sheet1[rowIndexGroup, 3].Value = "";
                            sheet1[rowIndexGroup, 4].Value = "";
                            sheet1[rowIndexGroup, 5].Value = "";
                            sheet1[rowIndexGroup, 6].Value = row["sifra_id_Fk_St_28_2"].ToString() + " " + row["naziv_id_Fk_St_28_2"].ToString();

                            C1.C1Excel.XLCellRange xlCellRange8 = new C1.C1Excel.XLCellRange(rowIndexGroup, rowIndexGroup, 6, (groupData == true ? 10 : columnsData.Count - 1));
                            sheet1.MergedCells.Add(xlCellRange8);

                            for (temp = 0; temp <= columnsData.Count - 1; temp++)
                            {
                                sheet1[rowIndexGroup, temp].Style = mini3headerStyle1;
                            }

                            if (!groupData)
                            {
                                rowIndexGroup++;
                                sheetColumnStart = 0;
                                continue;
                            }
                        }

                        // Each visible table column is written to the next sheet column.
                        // sheetColumnStart is the write position and is reset to 0 after every
                        // row.
                        foreach (System.Data.DataColumn dataColumn in DT.Table.Columns)
                        {
                            try
                            {
                                // These checks decide which table columns take up sheet columns.
                                // They have to agree with the column list and with the footer
                                // loop, otherwise later values land under the wrong header.
                                if (IsContinue(dataColumn, "Pk_Id")) continue;

                                if (IsContinue(dataColumn, "Id")) continue;
                                if (IsContinue(dataColumn, "KorisnikUneo")) continue;
                                if (IsContinue(dataColumn, "KorisnikUneoDatum")) continue;
                                if (IsContinue(dataColumn, "KorisnikIzmenio")) continue;
                                if (IsContinue(dataColumn, "KorisnikIzmenioDatum")) continue;

                                if (IsContinue(dataColumn, "naziv_fk_st_645")) continue; //skips
                                if (IsContinue(dataColumn, "Storniran")) continue; //skips
                                if (IsContinue(dataColumn, "Validacija")) continue; //skips

                                if (IsContinue(dataColumn, "fk_OrgJed")) continue; //skips
                                if (IsContinue(dataColumn, "fk_st_28_2")) continue; //skips
                                if (IsContinue(dataColumn, "Fk_Id_Fk_St_28_2")) continue; //skips
                                if (IsContinue(dataColumn, "fk_id")) continue; //skips
                                if (IsContinue(dataColumn, "Vrsta_Dokumenta_sifra")) continue; //skips
                                
                                if (IsContinue(dataColumn, "grouping")) continue; //skips
                                if (IsContinue(dataColumn, "group")) continue; //skips
                                if (IsContinue(dataColumn, "expand")) continue; //skips
                                if (IsContinue(dataColumn, "Visible")) continue; //skips
                                if (IsContinue(dataColumn, "fk_OrgJed_G")) continue; //skips
                                if (IsContinue(dataColumn, "Fk_Id_Fk_St_28_2_G")) continue; //skips
                                if (IsContinue(dataColumn, "Fk_St_647")) continue; //skips
                                if (IsContinue(dataColumn, "Naziv_Fk_St_647")) continue; //skips
                                if (IsContinue(dataColumn, "Naziv_Fk_St_647_G")) continue; //skips
                                if (IsStartsWith(dataColumn, "knjiga")) continue; //skips
                                if (IsStartsWith(dataColumn, "group_Polje")) continue; //skips
                                if (IsStartsWith(dataColumn, "group_fk_st_645")) continue; //skips
                                if (IsStartsWith(dataColumn, "group_fk_VSL")) continue; //skips
                                if (IsStartsWith(dataColumn, "group_st_28_2")) continue; //skips

                                // In grouped layout, group rows leave the descriptive columns
                                // empty but still advance sheetColumnStart, so amounts stay in the
                                // same sheet columns as on detail rows. Example: if fk_st_645 and
                                // TipUnosa are the first two visible columns, a group row leaves
                                // positions 0 and 1 empty and its caption covers them.
                                if (groupData == true)
                                {
                                    if (groupingValue > 0)
                                    {
                                        if (IsContinue(dataColumn, "fk_st_645"))
                                        {
                                            sheetColumnStart++;
                                            continue; //skips
                                        }
                                        if (IsContinue(dataColumn, "TipUnosa"))
                                        {
                                            sheetColumnStart++;
                                            continue; //skips
                                        }
                                        if (IsContinue(dataColumn, "Datum"))
                                        {
                                            sheetColumnStart++;
                                            continue; //skips
                                        }
                                        if (IsContinue(dataColumn, "sifra_OrgJed"))
                                        {
                                            sheetColumnStart++;
                                            continue; //skips
                                        }
                                        if (IsContinue(dataColumn, "naziv_OrgJed"))
                                        {
                                            sheetColumnStart++;
                                            continue; //skips
                                        }
                                        if (IsContinue(dataColumn, "naziv_fk_st_28_2"))
                                        {
                                            sheetColumnStart++;
                                            continue; //skips
                                        }
                                        if (IsContinue(dataColumn, "sifra_id_Fk_St_28_2"))
                                        {
                                            sheetColumnStart++;
                                            continue; //skips
                                        }
                                        if (IsContinue(dataColumn, "naziv_id_Fk_St_28_2"))
                                        {
                                            sheetColumnStart++;
                                            continue; //skips
                                        }
                                        if (IsContinue(dataColumn, "broj_Racuna"))
                                        {
                                            sheetColumnStart++;
                                            continue; //skips
                                        }
                                        if (IsContinue(dataColumn, "Datum_Dokumenta"))
                                        {
                                            sheetColumnStart++;
                                            continue; //skips
                                        }
                                        if (IsContinue(dataColumn, "Vrsta_Dokumenta_sifra"))
                                        {
                                            sheetColumnStart++;
                                            continue; //skips
                                        }
                                        if (IsContinue(dataColumn, "Vrsta_Dokumenta_naziv"))
                                        {
                                            sheetColumnStart++;
                                            continue; //skips
                                        }
                                    }
                                }

                                // val starts as the column's text. The typed branches below
                                // replace it with a converted number, a date string or a boolean,
                                // and each branch chooses the cell style by type.
                                val = row[dataColumn.ColumnName].ToString();
                                if (dataColumn.DataType == typeof(System.Int16))
                                {
                                    val = row[dataColumn.ColumnName].AspToInt16();
                                    sheet1[rowIndexGroup, sheetColumnStart].Style = grouped == false ? integerStyle2 : integerStyle1;
                                }
                                else if (dataColumn.DataType == typeof(System.Int32))
                                {
                                    val = row[dataColumn.ColumnName].AspToInt32();
                                    sheet1[rowIndexGroup, sheetColumnStart].Style = grouped == false ? integerStyle2 : integerStyle1;
                                }
                                else if (dataColumn.DataType == typeof(System.Int64))
                                {
                                    val = row[dataColumn.ColumnName].AspToInt64();
                                    sheet1[rowIndexGroup, sheetColumnStart].Style = grouped == false ? integerStyle2 : integerStyle1;
                                }
                                else if (dataColumn.DataType == typeof(System.DateTime))
                                {
                                    // Dates before 1900 are written as empty text, so
                                    // DateTime.MinValue shows blank. Other dates are written as
                                    // dd.MM.yyyy text, not as Excel date values, so sorting in
                                    // Excel treats them as text.
                                    var dd = row[dataColumn.ColumnName].AspToDateTime();
                                    val = dd.Date.Year < 1900 ? "" : dd.Date.ToString("dd.MM.yyyy");
                                    sheet1[rowIndexGroup, sheetColumnStart].Style = grouped == false ? xlStyleT : xlStyleT1;
                                }
                                else if (dataColumn.DataType == typeof(System.Decimal))
                                {
                                    val = row[dataColumn.ColumnName].AspToDecimal();
                                    sheet1[rowIndexGroup, sheetColumnStart].Style = grouped == false ? staticStyle2 : staticStyle1;
                                }
                                else if (dataColumn.DataType == typeof(System.Boolean))
                                {
                                    val = row[dataColumn.ColumnName].AspToBoolean();
                                    sheet1[rowIndexGroup, sheetColumnStart].Style = grouped == false ? integerStyle2 : integerStyle1;
                                }
                                else
                                {
                                    // Any other type is written as its ToString text with the text
                                    // style.
                                    sheet1[rowIndexGroup, sheetColumnStart].Style = grouped == false ? doubleGroupStyle3 : doubleGroupStyle2;
                                }

                                // fk_st_645 ids are replaced by the Parametar_Stavke2 of the
                                // code-list item. This runs after the type branch, so the centered
                                // style overrides the integer style chosen just above.
                                if (IsContinue(dataColumn, "fk_st_645"))
                                {
                                    val = dictionaryref.GetStavkaByID(val.AspToInt32()).Parametar_Stavke2; 
                                    sheet1[rowIndexGroup, sheetColumnStart].Style = grouped == false ? xlStyleT : xlStyleT1;
                                }
                                else if (IsContinue(dataColumn, "TipUnosa"))
                                {
                                    // Value 1 shows as A; every other value, including 0, shows as
                                    // R. The comment attached to cell (11, 1) explains both
                                    // letters.
                                    val = val.AspToInt32() == 1 ? "A" : "R";
                                    sheet1[rowIndexGroup, sheetColumnStart].Style = grouped == false ? xlStyleT : xlStyleT1;
                                }

                                // Group rows get a cloned style so the shared style objects stay
                                // unchanged. The font becomes bold in the same family and size.
                                // The fill is mini2headerStyle1's for grouping 100 and
                                // mini3headerStyle1's for any other positive value.
                                if (isGroupred)
                                {
                                    var newstyle = sheet1[rowIndexGroup, sheetColumnStart].Style.Clone();
                                    newstyle.Font = new Font(newstyle.Font.FontFamily, newstyle.Font.Size, FontStyle.Bold);
                                    newstyle.BackColor = groupingValue == 100 ? mini2headerStyle1.BackColor : mini3headerStyle1.BackColor;

                                    sheet1[rowIndexGroup, sheetColumnStart].Style = newstyle;
                                }

                                // The value is written after styling, then the write position
                                // moves one column right.
                                sheet1[rowIndexGroup, sheetColumnStart].Value = val;
                                sheetColumnStart++;
                            }
                            catch (Exception ex)
                            {
                                // A failure on any cell stops the export without saving: the
                                // message is shown and false is returned, and the outer finally
                                // still raises the stop event.
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }

                        }
                        // Each finished row moves down one and restarts at column 0, including
                        // caption rows in grouped layout.
                        rowIndexGroup++;
                        sheetColumnStart = 0;

                    }
                    // One more increment leaves an empty row after the data. Example: three data
                    // rows at 15, 16 and 17 end the loop at 18, so the footer starts at row 19.
                    rowIndexGroup++;
                    sheetColumnStart = 0;
                    int lastRIndexGroup = rowIndexGroup;

                    //HEADER
                    int temp1 = 0;
                    // Rows 0 to 10 are merged across all listed columns, so each title line spans
                    // the width of the table.
                    for (temp1 = 0; temp1 < 11; temp1++)
                    {
                        var xlRows = new C1.C1Excel.XLCellRange(temp1, temp1, 0, columnsData.Count - 1);
                        sheet1.MergedCells.Add(xlRows);
                    }

                    // Company name, address and place come from Setuj's active-company values into
                    // rows 0 to 2; row 3 stays empty as a spacer.
                    sheet1[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                    sheet1[0, 0].Style = headerStyle1_3;
                    sheet1[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                    sheet1[1, 0].Style = headerStyle1_3;
                    sheet1[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                    sheet1[2, 0].Style = headerStyle1_3;

                    // Row 4 holds the full export name, not the shortened one, with its first
                    // letter upper-cased.
                    sheet1[4, 0].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter(sheetNAME);
                    sheet1[4, 0].Style = headerStyle12;

                    // REDOVI_ZAGLAVLJA must hold at least five entries for rows 5 to 9. With
                    // fewer, the indexer throws and the outer catch reports it, so the method
                    // returns false.
                    sheet1[5, 0].Value = args.REDOVI_ZAGLAVLJA[0].ToString();
                    sheet1[5, 0].Style = headerStyle1_2;

                    sheetColumnStart = 0;

                    sheet1[6, 0].Value = args.REDOVI_ZAGLAVLJA[1].ToString();
                    sheet1[6, 0].Style = headerStyle1_3;
                    sheet1[7, 0].Value = args.REDOVI_ZAGLAVLJA[2].ToString();
                    sheet1[7, 0].Style = headerStyle1_3;
                    sheet1[8, 0].Value = args.REDOVI_ZAGLAVLJA[3].ToString();
                    sheet1[8, 0].Style = headerStyle1_3;
                    sheet1[9, 0].Value = args.REDOVI_ZAGLAVLJA[4].ToString();
                    sheet1[9, 0].Style = headerStyle1_3;

                    // Row 11 is the first of the four column-header rows and is set to twice 220
                    // height units so wrapped section titles fit.
                    sheet1.Rows[11].Height = 2 * 220;

                    C1.C1Excel.XLCellRange mojMergaj01 = null;

                    // Both header styles come from GetHeaderStyle. headerStyle1_2_1 adds a thin
                    // bottom border and is used for section and item captions in rows 11 to 13.
                    // headerStyle1_2_2 is used for row 14 and for the first eleven headers.
                    XLStyle headerStyle1_2_1 = EpH_C1_Helper.GetHeaderStyle(0, book1); 
                    headerStyle1_2_1.BorderBottom = XLLineStyleEnum.Thin;

                    XLStyle headerStyle1_2_2 = EpH_C1_Helper.GetHeaderStyle(0, book1);

                    // Working values for split headers: popZ holds the parts, popS the item
                    // number, popO the rate label and popR the base-or-VAT label.
                    string[] popZ = new string[] { };
                    string popS = "";
                    string popO = "";
                    string popR = "";
                    string missing = "";

                    // Header layout is keyed to each entry's position in the list, not to its
                    // name, so the list must place columns exactly where this loop expects them;
                    // ColumnIndex only drives the width.
                    foreach (var columnDataValue in columnsData)
                    {
                        sheet1.Columns[columnDataValue.ColumnIndex].Width = columnDataValue.ColumnWidth;
                        
                        // The first eleven entries are plain descriptive headers merged down rows
                        // 11 to 14. Columns 1 to 9 get outline level 1, so collapsing them leaves
                        // columns 0 and 10 visible.
                        if (sheetColumnStart < 11)
                        {
                            sheet1[11, sheetColumnStart].Value = columnDataValue.ColumnHeader;

                            mojMergaj01 = new C1.C1Excel.XLCellRange(11, 14, sheetColumnStart, sheetColumnStart);
                            sheet1.MergedCells.Add(mojMergaj01);

                            for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                            {
                                sheet1[11, temp1].Style = headerStyle1_2_2;
                                sheet1[12, temp1].Style = headerStyle1_2_2;
                                sheet1[13, temp1].Style = headerStyle1_2_2;
                                sheet1[14, temp1].Style = headerStyle1_2_2;
                            }

                            if (sheetColumnStart > 0 && sheetColumnStart <= 9)
                            {
                                sheet1.Columns[sheetColumnStart].OutlineLevel = 1;
                            }

                            sheetColumnStart++;
                        }
                        else
                        {
                            // From column 11 on, the first chain writes a section title into row
                            // 11 at the column where each section starts. The second chain below
                            // writes the per-column item headers in rows 12 to 14.
                            if (sheetColumnStart == 11)
                            {
                                // The section starting at 11 spans columns 11 to 15, with 12 to 15
                                // collapsing under 11. Row 12 also gets the general-rate label
                                // over columns 11 and 12.
                                sheet1[11, sheetColumnStart].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("Vrednosti sa dokumenta".ToLower());
                                mojMergaj01 = new C1.C1Excel.XLCellRange(11, 11, 11, 15);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[11, temp1].Style = headerStyle1_2_1;
                                    if (temp1 > 11 && temp1 <= 15)
                                    {
                                        sheet1.Columns[temp1].OutlineLevel = 1;
                                    }
                                }

                                sheet1[12, sheetColumnStart].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower());
                                mojMergaj01 = new C1.C1Excel.XLCellRange(12, 13, sheetColumnStart, sheetColumnStart + 1);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[12, temp1].Style = headerStyle1_2_1;
                                    sheet1[13, temp1].Style = headerStyle1_2_1;
                                }
                            }
                            else if (sheetColumnStart == 13)
                            {
                                // Columns 13 and 14 receive the special-rate label and column 15
                                // gets Bez poreza. Positions 11 to 15 fall through the second
                                // chain to its last branch, which puts the entry's own header text
                                // in row 14.
                                sheet1[12, sheetColumnStart].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                mojMergaj01 = new C1.C1Excel.XLCellRange(12, 13, sheetColumnStart, sheetColumnStart + 1);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[12, temp1].Style = headerStyle1_2_1;
                                    sheet1[13, temp1].Style = headerStyle1_2_1;
                                }
                            }
                            else if (sheetColumnStart == 15)
                            {
                                sheet1[12, sheetColumnStart].Value = "Bez poreza";
                                mojMergaj01 = new C1.C1Excel.XLCellRange(12, 13, sheetColumnStart, sheetColumnStart);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[12, temp1].Style = headerStyle1_2_1;
                                    sheet1[13, temp1].Style = headerStyle1_2_1;
                                }
                            }
                            else if (sheetColumnStart == 16)
                            {
                                // Each numbered section title is merged across a fixed range of
                                // row 11: 1 over 16 to 22, 2 over 23 to 29, 3 over 30 to 63, 3a
                                // over 64 to 81, 4 over 82 to 93, 5 over 94 to 100, 6 over 101 to
                                // 109, 7 over 110 to 113, 8 over 114 to 181, 9a over 183 to 186
                                // and 11 over 188 to 190. Columns 182 and 187 get standalone
                                // titles in the second chain.
                                sheet1[11, sheetColumnStart].Value = "1. " + BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("PROMET DOBARA I USLUGA ZA KOJI JE PROPISANO PORESKO OSLOBOĐEN?E SA PRAVOM NA ODBITAK PRETHODNOG POREZA".ToLower());
                                mojMergaj01 = new C1.C1Excel.XLCellRange(11, 11, 16, 22);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[11, temp1].Style = headerStyle1_2_1;
                                }
                            }
                            else if (sheetColumnStart == 23)
                            {
                                sheet1[11, sheetColumnStart].Value = "2. " + BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("PROMET DOBARA I USLUGA ZA KOJI JE PROPISANO PORESKO OSLOBOĐENјE BEZ PRAVA NA ODBITAK PRETHODNOG POREZA".ToLower());
                                mojMergaj01 = new C1.C1Excel.XLCellRange(11, 11, 23, 29);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[11, temp1].Style = headerStyle1_2_1;
                                }
                            }
                            else if (sheetColumnStart == 30)
                            {
                                // Section 3 spans 34 columns. Its item headers are split in the
                                // branch for columns 30 to 63 below.
                                sheet1[11, sheetColumnStart].Value = "3." + BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("OPOREZIVI PROMET DOBARA I USLUGA KOJI VRŠI OBVEZNIK PDV I OBRAČUNATI PDV".ToLower());
                                mojMergaj01 = new C1.C1Excel.XLCellRange(11, 11, 30, 63);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[11, temp1].Style = headerStyle1_2_1;
                                }
                            }
                            else if (sheetColumnStart == 64)
                            {
                                // Section 3a holds base and VAT columns in pairs, handled by the
                                // branch for columns 64 to 81.
                                sheet1[11, sheetColumnStart].Value = "3a " + BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("OBRAČUNATI PDV ZA PROMET DRUGOG LICA".ToLower());
                                mojMergaj01 = new C1.C1Excel.XLCellRange(11, 11, 64, 81);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[11, temp1].Style = headerStyle1_2_1;
                                }
                            }
                            else if (sheetColumnStart == 82)
                            {
                                sheet1[11, sheetColumnStart].Value = "4. " + BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNI POSTUPCI OPOREZIVANјA".ToLower());
                                mojMergaj01 = new C1.C1Excel.XLCellRange(11, 11, 82, 93);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[11, temp1].Style = headerStyle1_2_1;
                                }
                            }
                            else if (sheetColumnStart == 94)
                            {
                                sheet1[11, sheetColumnStart].Value = "5. " + BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("UKUPAN PROMET DOBARA I USLUGA I UKUPNO OBRAČUNATI".ToLower()) + " PDV";
                                mojMergaj01 = new C1.C1Excel.XLCellRange(11, 11, 94, 100);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[11, temp1].Style = headerStyle1_2_1;
                                }
                            }
                            else if (sheetColumnStart == 101)
                            {
                                sheet1[11, sheetColumnStart].Value = "6. " + BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("UVOZ DOBARA STAVLjENIH U SLOBODAN PROMET U SKLADU SA CARINSKIM PROPISIMA".ToLower());
                                mojMergaj01 = new C1.C1Excel.XLCellRange(11, 11, 101, 109);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[11, temp1].Style = headerStyle1_2_1;
                                }
                            }
                            else if (sheetColumnStart == 110)
                            {
                                sheet1[11, sheetColumnStart].Value = "7. " + BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("NABAVKA DOBARA I USLUGA OD POLjOPRIVREDNIKA".ToLower());
                                mojMergaj01 = new C1.C1Excel.XLCellRange(11, 11, 110, 113);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[11, temp1].Style = headerStyle1_2_1;
                                }
                            }
                            else if (sheetColumnStart == 114)
                            {
                                // Section 8 covers 68 columns. The branch for columns 114 to 181
                                // divides it into sub-bands with different header layouts.
                                sheet1[11, sheetColumnStart].Value = "8. " + BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("NABAVKA DOBARA I USLUGA, OSIM NABAVKE DOBARA I USLUGA OD POLjOPRIVREDNIKA OPŠTA STOPA POSEBNA STOPA".ToLower());
                                mojMergaj01 = new C1.C1Excel.XLCellRange(11, 11, 114, 181);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[11, temp1].Style = headerStyle1_2_1;
                                }
                            }
                            else if (sheetColumnStart == 183)
                            {
                                // 9a starts at 183 because 182 is a standalone total whose title
                                // is written in the second chain.
                                sheet1[11, sheetColumnStart].Value = "9a PDV " + BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("KOJI SE U PORESKOJ PRIJAVI ISKAZUJE KAO PRETHODNI POREZ".ToLower());
                                mojMergaj01 = new C1.C1Excel.XLCellRange(11, 11, 183, 186);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[11, temp1].Style = headerStyle1_2_1;
                                }
                            }
                            else if (sheetColumnStart == 188)
                            {
                                sheet1[11, sheetColumnStart].Value = "11. " + BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("PROMET DOBARA I USLUGA IZVRŠEN VAN REPUBLIKE I DRUGI PROMET KOJI NE PODLEŽE".ToLower()) + " PDV";
                                mojMergaj01 = new C1.C1Excel.XLCellRange(11, 11, 188, 190);
                                sheet1.MergedCells.Add(mojMergaj01);
                                for (temp1 = mojMergaj01.ColumnFrom; temp1 <= mojMergaj01.ColumnTo; temp1++)
                                {
                                    sheet1[11, temp1].Style = headerStyle1_2_1;
                                }
                            }

                            // In sections 1 and 2 each column is one item. The header goes through
                            // EpH_ToStringReplaceChar with k and then with underscore-to-dot and
                            // is merged over rows 12 and 13, and row 14 reads Naknada / vrednost.
                            // Columns after the first of each section collapse, so 16 and 23 stay
                            // visible.
                            if (sheetColumnStart >= 16 && sheetColumnStart <= 29)
                            {
                                sheet1[12, sheetColumnStart].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", ""), "_", ".");
                                mojMergaj01 = new C1.C1Excel.XLCellRange(12, 13, sheetColumnStart, sheetColumnStart);
                                sheet1.MergedCells.Add(mojMergaj01);
                                sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;

                                sheet1[14, sheetColumnStart].Value = "Naknada / vrednost";
                                sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                if (sheetColumnStart > 16 && sheetColumnStart <= 22) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                                if (sheetColumnStart > 23 && sheetColumnStart <= 29) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                            }
                            else if (sheetColumnStart >= 30 && sheetColumnStart <= 63)
                            {
                                // Section 3 headers are split on underscore into at least four
                                // parts. Parts 0 and 1 form the item number, part 2 equal to os
                                // picks the general-rate label (anything else the special one),
                                // and part 3 equal to osn gives Osnovica, otherwise PDV. Parts 3,
                                // 2, os, osn give row 12 3.2, row 13 the general rate and row 14
                                // Osnovica. Fewer parts throw, and the outer catch aborts the
                                // export.
                                popZ = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", "").Split(charSeparator);

                                popS = popZ[0] + "." + popZ[1];
                                popO = popZ[2].ToLower().Trim().Equals("os") ? BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower()) : BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                popR = popZ[3].ToLower().Trim().Equals("osn") ? "Osnovica" : "PDV";
                                sheet1[12, sheetColumnStart].Value = popS;
                                mojMergaj01 = null;
                                // Item numbers span four columns (two rates times base and VAT)
                                // starting at 30, 34 and every fourth column up to 58; the item at
                                // 62 spans two. Every column writes its number in row 12, but only
                                // the first cell of a merge is displayed.
                                if (sheetColumnStart == 30 || sheetColumnStart == 34 || sheetColumnStart == 38 || sheetColumnStart == 42 || sheetColumnStart == 46 || sheetColumnStart == 50 || sheetColumnStart == 54 || sheetColumnStart == 58)
                                {
                                    mojMergaj01 = new C1.C1Excel.XLCellRange(12, 12, sheetColumnStart, sheetColumnStart + 3);
                                }
                                else if (sheetColumnStart == 62)
                                {
                                    mojMergaj01 = new C1.C1Excel.XLCellRange(12, 12, sheetColumnStart, sheetColumnStart + 1);
                                }
                                if (mojMergaj01 != null)
                                {
                                    sheet1.MergedCells.Add(mojMergaj01);
                                    for (temp = mojMergaj01.ColumnFrom; temp <= mojMergaj01.ColumnTo; temp++)
                                    {
                                        sheet1[12, temp].Style = headerStyle1_2_1;
                                    }
                                }

                                // Below 62 the rate label is merged over each even/odd pair and
                                // written from the even column; 62 and 63 each carry their own
                                // label. Example: 30 and 31 share column 30's label, and 32 and 33
                                // share column 32's.
                                if (sheetColumnStart < 62)
                                {
                                    if (sheetColumnStart % 2 == 0)
                                    {
                                        sheet1[13, sheetColumnStart].Value = popO;
                                        mojMergaj01 = new C1.C1Excel.XLCellRange(13, 13, sheetColumnStart, sheetColumnStart + 1);
                                        sheet1.MergedCells.Add(mojMergaj01);
                                        sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;
                                        sheet1[13, sheetColumnStart + 1].Style = headerStyle1_2_1;
                                    }
                                }
                                else
                                {
                                    sheet1[13, sheetColumnStart].Value = popO;
                                    sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;
                                }

                                sheet1[14, sheetColumnStart].Value = popR;
                                sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                // Every column after 30 in this section collapses under column 30.
                                if (sheetColumnStart > 30) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                            }
                            else if (sheetColumnStart >= 64 && sheetColumnStart <= 81)
                            {
                                // In section 3a each even column writes the item number merged
                                // with the next column. Every column gets its own rate in row 13
                                // and its base-or-VAT label in row 14.
                                popZ = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", "").Split(charSeparator);

                                popS = popZ[0] + "." + popZ[1];
                                popO = popZ[2].ToLower().Trim().Equals("os") ? BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower()) : BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                popR = popZ[3].ToLower().Trim().Equals("osn") ? "Osnovica" : "PDV";

                                if (sheetColumnStart % 2 == 0)
                                {
                                    sheet1[12, sheetColumnStart].Value = popS;
                                    mojMergaj01 = new C1.C1Excel.XLCellRange(12, 12, sheetColumnStart, sheetColumnStart + 1);
                                    sheet1.MergedCells.Add(mojMergaj01);
                                    sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                    sheet1[12, sheetColumnStart + 1].Style = headerStyle1_2_1;

                                }

                                sheet1[13, sheetColumnStart].Value = popO;
                                sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;

                                sheet1[14, sheetColumnStart].Value = popR;
                                sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                if (sheetColumnStart > 64) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                            }
                            else if (sheetColumnStart >= 82 && sheetColumnStart <= 85)//oporezivanje prometa na posebne nacine
                            {
                                // Columns 82 to 85 use three-part numbers, such as 4.1.1 from
                                // parts 4, 1 and 1. Row 14 reads Utvrđivanje osnovice when part 3
                                // is osn, otherwise PDV.
                                popZ = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", "").Split(charSeparator);

                                popS = popZ[0] + "." + popZ[1] + "." + popZ[2];
                                popR = popZ[3].ToLower().Trim().Equals("osn") ? "Utvrđivanje osnovice" : "PDV";
                                sheet1[12, sheetColumnStart].Value = popS;
                                mojMergaj01 = new C1.C1Excel.XLCellRange(12, 13, sheetColumnStart, sheetColumnStart);
                                sheet1.MergedCells.Add(mojMergaj01);
                                sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;

                                sheet1[14, sheetColumnStart].Value = popR;
                                sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                if (sheetColumnStart > 82) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                            }
                            else if (sheetColumnStart >= 86 && sheetColumnStart <= 93)
                            {
                                // Columns 86 to 93 need five parts: three for the number, part 3
                                // for the rate shown in row 14 and part 4 for the label shown in
                                // row 13. Each column merges its row 12 and row 13 cells with the
                                // next column.
                                popZ = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", "").Split(charSeparator);

                                popS = popZ[0] + "." + popZ[1] + "." + popZ[2];
                                popO = popZ[3].ToLower().Trim().Equals("os") ? BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower()) : BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                popR = popZ[4].ToLower().Trim().Equals("osn") ? "Utvrđivanje osnovice" : "PDV";
                                sheet1[12, sheetColumnStart].Value = popS;

                                mojMergaj01 = new C1.C1Excel.XLCellRange(12, 12, sheetColumnStart, sheetColumnStart + 1);
                                sheet1.MergedCells.Add(mojMergaj01);
                                sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                sheet1[12, sheetColumnStart + 1].Style = headerStyle1_2_1;

                                sheet1[13, sheetColumnStart].Value = popR;
                                mojMergaj01 = new C1.C1Excel.XLCellRange(13, 13, sheetColumnStart, sheetColumnStart + 1);
                                sheet1.MergedCells.Add(mojMergaj01);
                                sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;
                                sheet1[13, sheetColumnStart + 1].Style = headerStyle1_2_1;

                                sheet1[14, sheetColumnStart].Value = popO;
                                sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                if (sheetColumnStart > 86) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                            }
                            else if (sheetColumnStart >= 94 && sheetColumnStart <= 100)//ukupan promet
                            {
                                // Section 5 columns each hold one total labelled Iznos. All seven,
                                // 94 to 100, are overwritten in the footer's second row by derived
                                // totals.
                                sheet1[12, sheetColumnStart].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", ""), "_", ".");
                                mojMergaj01 = new C1.C1Excel.XLCellRange(12, 13, sheetColumnStart, sheetColumnStart);
                                sheet1.MergedCells.Add(mojMergaj01);
                                sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;

                                sheet1[14, sheetColumnStart].Value = "Iznos";
                                sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                if (sheetColumnStart > 94 && sheetColumnStart <= 100) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                            }
                            else if (sheetColumnStart >= 101 && sheetColumnStart <= 109)//uvoz robe
                            {
                                // In section 6, columns 101, 108 and 109 are single totals with a
                                // two-part number merged over rows 12 to 14. The other columns use
                                // a three-part number, show the rate from part 3 in row 14, and
                                // merge rows 12 and 13 with the next column.
                                popZ = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", "").Split(charSeparator);

                                if (sheetColumnStart == 101 || sheetColumnStart == 108 || sheetColumnStart == 109)
                                {
                                    popS = popZ[0] + "." + popZ[1];
                                    sheet1[12, sheetColumnStart].Value = popS;

                                    mojMergaj01 = new C1.C1Excel.XLCellRange(12, 14, sheetColumnStart, sheetColumnStart);

                                    sheet1.MergedCells.Add(mojMergaj01);
                                    sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                    sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;
                                    sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;
                                }
                                else
                                {
                                    popS = popZ[0] + "." + popZ[1] + "." + popZ[2];
                                    popO = popZ[3].ToLower().Trim().Equals("os") ? BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower()) : BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                    sheet1[12, sheetColumnStart].Value = popS;

                                    mojMergaj01 = new C1.C1Excel.XLCellRange(12, 13, sheetColumnStart, sheetColumnStart + 1);
                                    sheet1.MergedCells.Add(mojMergaj01);
                                    sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                    sheet1[12, sheetColumnStart + 1].Style = headerStyle1_2_1;
                                    sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;
                                    sheet1[13, sheetColumnStart + 1].Style = headerStyle1_2_1;

                                    sheet1[14, sheetColumnStart].Value = popO;
                                    sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;
                                }

                                if (sheetColumnStart > 101) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                            }
                            else if (sheetColumnStart >= 110 && sheetColumnStart <= 113)//NABAVKA DOBARA I USLUGA OD POLJOPRIVREDNIKA
                            {
                                // Section 7 reads part 2 as the amount kind: osn gives Vrednost
                                // dobara i usluga, anything else PDV nadoknada, shown in row 14.
                                popZ = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", "").Split(charSeparator);

                                popS = popZ[0] + "." + popZ[1];
                                popO = popZ[2].ToLower().Trim().Equals("osn") ? "Vrednost dobara i usluga" : "PDV nadoknada";
                                sheet1[12, sheetColumnStart].Value = popS;
                                mojMergaj01 = new C1.C1Excel.XLCellRange(12, 13, sheetColumnStart, sheetColumnStart);
                                sheet1.MergedCells.Add(mojMergaj01);
                                sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;

                                sheet1[14, sheetColumnStart].Value = popO;
                                sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                if (sheetColumnStart > 110) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                            }
                            else if (sheetColumnStart >= 114 && sheetColumnStart <= 181)
                            {

                                popZ = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", "").Split(charSeparator);

                                // Columns 114 to 141 follow the section 3 pattern. Four-wide
                                // numbers start at 114, 118, 122, 126, 130 and 136, and two-wide
                                // ones at 134 and 140. Rate labels are paired below 134 and from
                                // 136 to 139, and single at 134, 135, 140 and 141.
                                if (sheetColumnStart >= 114 && sheetColumnStart <= 141)
                                {
                                    popS = popZ[0] + "." + popZ[1];
                                    popO = popZ[2].ToLower().Trim().Equals("os") ? BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower()) : BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                    popR = popZ[3].ToLower().Trim().Equals("osn") ? "Osnovica" : "PDV";

                                    sheet1[12, sheetColumnStart].Value = popS;
                                    mojMergaj01 = null;
                                    if (sheetColumnStart == 114 || sheetColumnStart == 118 || sheetColumnStart == 122 || sheetColumnStart == 126 || sheetColumnStart == 130 || sheetColumnStart == 136 )
                                    {
                                        mojMergaj01 = new C1.C1Excel.XLCellRange(12, 12, sheetColumnStart, sheetColumnStart + 3);
                                    }
                                    else if (sheetColumnStart == 134 || sheetColumnStart == 140)
                                    { 
                                        mojMergaj01 = new C1.C1Excel.XLCellRange(12, 12, sheetColumnStart, sheetColumnStart + 1);
                                    }
                                    if (mojMergaj01 != null)
                                    {
                                        sheet1.MergedCells.Add(mojMergaj01);
                                        for (temp = mojMergaj01.ColumnFrom; temp <= mojMergaj01.ColumnTo; temp++)
                                        {
                                            sheet1[12, temp].Style = headerStyle1_2_1;
                                        }
                                    }

                                    if ((sheetColumnStart < 134 || ( sheetColumnStart >= 136 && sheetColumnStart <= 139)))
                                    {
                                        if (sheetColumnStart % 2 == 0)
                                        {
                                            sheet1[13, sheetColumnStart].Value = popO;
                                            mojMergaj01 = new C1.C1Excel.XLCellRange(13, 13, sheetColumnStart, sheetColumnStart + 1);
                                            sheet1.MergedCells.Add(mojMergaj01);
                                            sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;
                                            sheet1[13, sheetColumnStart + 1].Style = headerStyle1_2_1;

                                        }
                                    }
                                    else
                                    {
                                        sheet1[13, sheetColumnStart].Value = popO;
                                        sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;
                                    }

                                    sheet1[14, sheetColumnStart].Value = popR;
                                    sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                    if (sheetColumnStart > 114) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                                }
                                else if (sheetColumnStart >= 142 && sheetColumnStart <= 155)
                                {
                                    // Columns 142 to 155 pair on even columns: the number goes in
                                    // row 12 and the base-or-VAT label from part 3 in row 13, both
                                    // merged with the next column. Every column shows the rate
                                    // from part 2 in row 14.
                                    popS = popZ[0] + "." + popZ[1];
                                    popO = popZ[2].ToLower().Trim().Equals("os") ? BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower()) : BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                    popR = popZ[3].ToLower().Trim().Equals("osn") ? "Osnovica" : "PDV";

                                    if (sheetColumnStart % 2 == 0)
                                    {
                                        sheet1[12, sheetColumnStart].Value = popS;
                                        mojMergaj01 = new C1.C1Excel.XLCellRange(12, 12, sheetColumnStart, sheetColumnStart + 1);
                                        sheet1.MergedCells.Add(mojMergaj01);
                                        sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                        sheet1[12, sheetColumnStart + 1].Style = headerStyle1_2_1;

                                        sheet1[13, sheetColumnStart].Value = popR;
                                        mojMergaj01 = new C1.C1Excel.XLCellRange(13, 13, sheetColumnStart, sheetColumnStart + 1);
                                        sheet1.MergedCells.Add(mojMergaj01);
                                        sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;
                                        sheet1[13, sheetColumnStart + 1].Style = headerStyle1_2_1;

                                    }

                                    sheet1[14, sheetColumnStart].Value = popO;
                                    sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                    if (sheetColumnStart > 142) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                                }
                                else if (sheetColumnStart >= 156 && sheetColumnStart <= 159)
                                {
                                    // Columns 156 to 159 are single items labelled Naknada /
                                    // vrednost, with 157 to 159 collapsing under 156.
                                    sheet1[12, sheetColumnStart].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", ""), "_", ".");
                                    mojMergaj01 = new C1.C1Excel.XLCellRange(12, 13, sheetColumnStart, sheetColumnStart);
                                    sheet1.MergedCells.Add(mojMergaj01);
                                    sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                    sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;

                                    sheet1[14, sheetColumnStart].Value = "Naknada / vrednost";
                                    sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                    if (sheetColumnStart > 156 && sheetColumnStart <= 159) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                                }
                                else if (sheetColumnStart >= 160 && sheetColumnStart <= 171)
                                {
                                    // Same layout as columns 142 to 155, with outlining starting
                                    // after 160.
                                    popS = popZ[0] + "." + popZ[1];
                                    popO = popZ[2].ToLower().Trim().Equals("os") ? BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("OPŠTA STOPA".ToLower()) : BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter("POSEBNA STOPA".ToLower());
                                    popR = popZ[3].ToLower().Trim().Equals("osn") ? "Osnovica" : "PDV";

                                    if (sheetColumnStart % 2 == 0)
                                    {
                                        sheet1[12, sheetColumnStart].Value = popS;
                                        mojMergaj01 = new C1.C1Excel.XLCellRange(12, 12, sheetColumnStart, sheetColumnStart + 1);
                                        sheet1.MergedCells.Add(mojMergaj01);
                                        sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                        sheet1[12, sheetColumnStart + 1].Style = headerStyle1_2_1;

                                        sheet1[13, sheetColumnStart].Value = popR;
                                        mojMergaj01 = new C1.C1Excel.XLCellRange(13, 13, sheetColumnStart, sheetColumnStart + 1);
                                        sheet1.MergedCells.Add(mojMergaj01);
                                        sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;
                                        sheet1[13, sheetColumnStart + 1].Style = headerStyle1_2_1;

                                    }

                                    sheet1[14, sheetColumnStart].Value = popO;
                                    sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                    if (sheetColumnStart > 160 && sheetColumnStart <= 171) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                                }
                                else if (sheetColumnStart >= 172 && sheetColumnStart <= 174)
                                {
                                    // Columns 172 to 174 are single amounts labelled Iznos. All
                                    // three feed formulaUkupnaNabavka in the footer.
                                    sheet1[12, sheetColumnStart].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", ""), "_", ".");
                                    mojMergaj01 = new C1.C1Excel.XLCellRange(12, 13, sheetColumnStart, sheetColumnStart);
                                    sheet1.MergedCells.Add(mojMergaj01);
                                    sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                    sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;

                                    sheet1[14, sheetColumnStart].Value = "Iznos";
                                    sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                    if (sheetColumnStart > 172 && sheetColumnStart <= 174) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                                }
                                else if (sheetColumnStart == 175)
                                {
                                    // Column 175 has no outline level, so it stays visible when
                                    // the columns around it collapse. The footer writes
                                    // formulaUkupnaNabavka into it.
                                    sheet1[12, sheetColumnStart].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", ""), "_", ".");
                                    mojMergaj01 = new C1.C1Excel.XLCellRange(12, 13, sheetColumnStart, sheetColumnStart);
                                    sheet1.MergedCells.Add(mojMergaj01);
                                    sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                    sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;

                                    sheet1[14, sheetColumnStart].Value = "Iznos";
                                    sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;
                                }
                                else if (sheetColumnStart >= 176 && sheetColumnStart <= 181)
                                {
                                    // Columns 176 to 181 collapse after 176. Columns 176 to 179
                                    // feed formulaOstalo, and columns 180 and 181 receive derived
                                    // values in the footer.
                                    sheet1[12, sheetColumnStart].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", ""), "_", ".");
                                    mojMergaj01 = new C1.C1Excel.XLCellRange(12, 13, sheetColumnStart, sheetColumnStart);
                                    sheet1.MergedCells.Add(mojMergaj01);
                                    sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                    sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;

                                    sheet1[14, sheetColumnStart].Value = "Iznos";
                                    sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                    if (sheetColumnStart > 176 && sheetColumnStart <= 181) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                                }
                            }
                            else if (sheetColumnStart == 182)
                            {
                                // Column 182 is a standalone total. Its own number, with k removed
                                // and underscores turned into dots, is followed by a fixed caption
                                // and merged over all four header rows.
                                sheet1[11, sheetColumnStart].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", ""), "_", ".") + BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter(". UKUPNA VREDNOST NABAVLjENIH DOBARA I USLUGA (6.3+7.1+8đ)".ToLower());
                                mojMergaj01 = new C1.C1Excel.XLCellRange(11, 14, sheetColumnStart, sheetColumnStart);
                                sheet1.MergedCells.Add(mojMergaj01);
                                sheet1[11, sheetColumnStart].Style = headerStyle1_2_1;
                                sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;
                                sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;
                            }
                            else if (sheetColumnStart >= 183 && sheetColumnStart <= 186)//PDV
                            {
                                // Section 9a columns 183 to 186 receive pdvUvoz,
                                // pdvPoljoprivrednik, pdvPrethodni and their sum in the footer.
                                sheet1[12, sheetColumnStart].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", ""), "_", ".");
                                mojMergaj01 = new C1.C1Excel.XLCellRange(12, 13, sheetColumnStart, sheetColumnStart);
                                sheet1.MergedCells.Add(mojMergaj01);
                                sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;

                                sheet1[14, sheetColumnStart].Value = "Iznos";
                                sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                if (sheetColumnStart > 183 && sheetColumnStart <= 186) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                            }
                            else if (sheetColumnStart == 187)
                            {
                                // Column 187 gets the same standalone treatment with a
                                // tax-liability caption; the footer writes poreskaObaveza into it.
                                sheet1[11, sheetColumnStart].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", ""), "_", ".") + BibliotekaKlasa.EpExtendedMethodes.EpH_ToUpperFirstLetter(". PORESKA OBAVEZA ( 5.7 - 9a.4 )".ToLower());
                                mojMergaj01 = new C1.C1Excel.XLCellRange(11, 14, sheetColumnStart, sheetColumnStart);
                                sheet1.MergedCells.Add(mojMergaj01);
                                sheet1[11, sheetColumnStart].Style = headerStyle1_2_1;
                                sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;
                                sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;
                            }
                            else if (sheetColumnStart >= 188 && sheetColumnStart <= 190)//PDV
                            {
                                // Columns 188 to 190 are section 11 totals labelled Iznos. The
                                // footer derives nothing for them, so they show only their sums.
                                sheet1[12, sheetColumnStart].Value = BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(BibliotekaKlasa.EpExtendedMethodes.EpH_ToStringReplaceChar(columnDataValue.ColumnHeader, "k", ""), "_", ".");
                                mojMergaj01 = new C1.C1Excel.XLCellRange(12, 13, sheetColumnStart, sheetColumnStart);
                                sheet1.MergedCells.Add(mojMergaj01);
                                sheet1[12, sheetColumnStart].Style = headerStyle1_2_1;
                                sheet1[13, sheetColumnStart].Style = headerStyle1_2_1;

                                sheet1[14, sheetColumnStart].Value = "Iznos";
                                sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;

                                if (sheetColumnStart > 188 && sheetColumnStart <= 190) { sheet1.Columns[sheetColumnStart].OutlineLevel = 1; }
                            }
                            else
                            {
                                // Positions covered by no band above, 11 to 15 and anything past
                                // 190, show the entry's own header text in row 14.
                                sheet1[14, sheetColumnStart].Value = columnDataValue.ColumnHeader;
                                sheet1[14, sheetColumnStart].Style = headerStyle1_2_2;
                            }

                            // Advances only for entries handled in the branch for column 11 and
                            // up. The first branch advances on its own, so each entry moves the
                            // position by exactly one.
                            sheetColumnStart++;
                        }
                    }

                    if (groupData == false) //footer
                    {
                        sheetColumnStart = 0;
                        // Footer rows exist only without grouped layout. The row at rowIndexGroup
                        // is labelled TOTAL and the row below TOTAL FORMULE, both in column 10.
                        sheet1[rowIndexGroup, 10].Value = "TOTAL";
                        sheet1[rowIndexGroup + 1, 10].Value = "TOTAL FORMULE";
                        // Positions are counted with the same skip checks as the data loop but
                        // without the grouped-layout skipping, which is inactive here, so each sum
                        // lands under its own column.
                        foreach (System.Data.DataColumn dataColumn in DT.Table.Columns)
                        {
                            try
                            {
                                if (IsContinue(dataColumn, "Pk_Id")) continue;
                                if (IsContinue(dataColumn, "Id")) continue;
                                if (IsContinue(dataColumn, "KorisnikUneo")) continue;
                                if (IsContinue(dataColumn, "KorisnikUneoDatum")) continue;
                                if (IsContinue(dataColumn, "KorisnikIzmenio")) continue;
                                if (IsContinue(dataColumn, "KorisnikIzmenioDatum")) continue;

                                if (IsContinue(dataColumn, "naziv_fk_st_645")) continue; //skips
                                if (IsContinue(dataColumn, "Storniran")) continue; //skips
                                if (IsContinue(dataColumn, "Validacija")) continue; //skips

                                if (IsContinue(dataColumn, "fk_OrgJed")) continue; //skips
                                if (IsContinue(dataColumn, "fk_st_28_2")) continue; //skips
                                if (IsContinue(dataColumn, "Fk_Id_Fk_St_28_2")) continue; //skips
                                if (IsContinue(dataColumn, "fk_id")) continue; //skips
                                if (IsContinue(dataColumn, "Vrsta_Dokumenta_sifra")) continue; //skips
                                
                                if (IsContinue(dataColumn, "grouping")) continue; //skips
                                if (IsContinue(dataColumn, "group")) continue; //skips
                                if (IsContinue(dataColumn, "expand")) continue; //skips
                                if (IsContinue(dataColumn, "Visible")) continue; //skips
                                if (IsContinue(dataColumn, "fk_OrgJed_G")) continue; //skips
                                if (IsContinue(dataColumn, "Fk_Id_Fk_St_28_2_G")) continue; //skips
                                if (IsContinue(dataColumn, "Fk_St_647")) continue; //skips
                                if (IsContinue(dataColumn, "Naziv_Fk_St_647")) continue; //skips
                                if (IsContinue(dataColumn, "Naziv_Fk_St_647_G")) continue; //skips
                                if (IsStartsWith(dataColumn, "knjiga")) continue; //skips
                                if (IsStartsWith(dataColumn, "group_Polje")) continue; //skips
                                if (IsStartsWith(dataColumn, "group_fk_st_645")) continue; //skips
                                if (IsStartsWith(dataColumn, "group_fk_VSL")) continue; //skips
                                if (IsStartsWith(dataColumn, "group_st_28_2")) continue; //skips

                                if (dataColumn.DataType == typeof(System.Decimal))
                                {
                                    // DataTable.Compute runs on the table itself, not on its
                                    // DefaultView, so the sum covers all of the table's rows. The
                                    // same decimal is written to both footer rows, and the second
                                    // row is then partly overwritten by derived totals.
                                    sheet1[rowIndexGroup, sheetColumnStart].Value = sheet1[rowIndexGroup + 1, sheetColumnStart].Value = data.Compute("sum(" + dataColumn.ColumnName + ")", "").AspToDecimal();
                                }

                                // Every visible column gets the bold total style in both rows,
                                // including non-decimal columns that receive no value.
                                sheet1[rowIndexGroup, sheetColumnStart].Style = sheet1[rowIndexGroup + 1, sheetColumnStart].Style = staticStyle1;
                                sheetColumnStart++;
                            }
                            catch (Exception ex)
                            {
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }
                        }

                        // Derived totals read the sums in the TOTAL FORMULE row by fixed column
                        // position. Section 1 items in columns 16 to 19 add up to the value later
                        // stored in column 20: sums of 100, 50, 0 and 25 give 175. Columns 23 to
                        // 26 likewise give column 27.
                        decimal formulaOslobodjenoSaPravom = (sheet1[rowIndexGroup + 1, 16].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 17].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 18].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 19].Value).AspToDecimal();
                        decimal formulaOslobodjenoBezPrava = (sheet1[rowIndexGroup + 1, 23].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 24].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 25].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 26].Value).AspToDecimal();
                        // General-rate bases from columns 30, 34, 38, 40, 42, 46 and 50 go to
                        // column 54, and general VAT from 31, 35, 43, 47 and 51 goes to 55.
                        // Special-rate sums from 32, 36, 39, 41, 44, 48, 52 and from 33, 37, 45,
                        // 49, 53 go to 56 and 57.
                        decimal formulaOpstaOsnovica = (sheet1[rowIndexGroup + 1, 30].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 34].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 38].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 40].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 42].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 46].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 50].Value).AspToDecimal();
                        decimal formulaOpstaPDV = (sheet1[rowIndexGroup + 1, 31].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 35].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 43].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 47].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 51].Value).AspToDecimal();
                        decimal formulaPosebnaOsnovica = (sheet1[rowIndexGroup + 1, 32].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 36].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 39].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 41].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 44].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 48].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 52].Value).AspToDecimal();
                        decimal formulaPosebnaPDV = (sheet1[rowIndexGroup + 1, 33].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 37].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 45].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 49].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 53].Value).AspToDecimal();
                        // Adding columns 59 and 61 gives the rate totals written to 62 and 63.
                        // Those targets are assigned only at the end, so every read here still
                        // sees the Compute sums.
                        decimal formulaOpstaPDVUkupno = formulaOpstaPDV + (sheet1[rowIndexGroup + 1, 59].Value).AspToDecimal();
                        decimal formulaPosebnaPDVUkupno = formulaPosebnaPDV + (sheet1[rowIndexGroup + 1, 61].Value).AspToDecimal();
                        // Section 3a alternates rates by column parity. Even columns 64 to 74 sum
                        // to 76 and odd columns 65 to 75 to 77; adding column 78 or 79 gives
                        // columns 80 and 81.
                        decimal formulaDrugoLiceParne = (sheet1[rowIndexGroup + 1, 64].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 66].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 68].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 70].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 72].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 74].Value).AspToDecimal();
                        decimal formulaDrugoLiceNeparne = (sheet1[rowIndexGroup + 1, 65].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 67].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 69].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 71].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 73].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 75].Value).AspToDecimal();
                        decimal formulaDrugoLiceParneUkupno = formulaDrugoLiceParne + (sheet1[rowIndexGroup + 1, 78].Value).AspToDecimal();
                        decimal formulaDrugoLiceNeparneUkupno = formulaDrugoLiceNeparne + (sheet1[rowIndexGroup + 1, 79].Value).AspToDecimal();
                        // Special-procedure results are differences: column 82 minus 83 into 84,
                        // 86 minus 88 into 90, and 87 minus 89 into 91. Example: 500 and 120 give
                        // 380.
                        decimal formulaPosebniPostupci = (sheet1[rowIndexGroup + 1, 82].Value).AspToDecimal() - (sheet1[rowIndexGroup + 1, 83].Value).AspToDecimal();
                        decimal formulaPosebniPostupciParne = (sheet1[rowIndexGroup + 1, 86].Value).AspToDecimal() - (sheet1[rowIndexGroup + 1, 88].Value).AspToDecimal();
                        decimal formulaPosebniPostupciNeparne = (sheet1[rowIndexGroup + 1, 87].Value).AspToDecimal() - (sheet1[rowIndexGroup + 1, 89].Value).AspToDecimal();
                        // Totals set to zero here are computed further down, once the clamped
                        // inputs they depend on are known.
                        decimal formulaUkupnoOpstaOsnovica = new decimal(0);
                        decimal formulaUkupnoOpstaPDV = new decimal(0);
                        decimal formulaUkupnoOpstaPDVKorigovano = new decimal(0);
                        decimal formulaUkupnoPosebnaOsnovica = new decimal(0);
                        decimal formulaUkupnoPosebnaPDV = new decimal(0);
                        decimal formulaUkupanPromet = new decimal(0);
                        decimal formulaUkupanPDV = new decimal(0);
                        // Import items in columns 101 to 107 sum into column 108.
                        decimal formulaUvoz = (sheet1[rowIndexGroup + 1, 101].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 102].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 103].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 104].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 105].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 106].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 107].Value).AspToDecimal();
                        // Purchase sub-totals: columns 114, 118, 122, 126 and 130 go into 134, and
                        // 116 to 132 in steps of 4 go into 135. Columns 115 to 131 in steps of 4
                        // plus 137 go into 140, and 117 to 133 in steps of 4 plus 139 go into 141.
                        decimal formulaNabavkaPrva = (sheet1[rowIndexGroup + 1, 114].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 118].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 122].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 126].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 130].Value).AspToDecimal();
                        decimal formulaNabavkaTreca = (sheet1[rowIndexGroup + 1, 116].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 120].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 124].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 128].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 132].Value).AspToDecimal();
                        decimal formulaNabavkaDruga = (sheet1[rowIndexGroup + 1, 115].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 119].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 123].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 127].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 131].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 137].Value).AspToDecimal();
                        decimal formulaNabavkaCetvrta = (sheet1[rowIndexGroup + 1, 117].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 121].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 125].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 129].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 133].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 139].Value).AspToDecimal();
                        // Even columns 142 to 150 sum into 152 and odd 143 to 151 into 153.
                        // Columns 156 to 158 go into 159, even 160 to 166 into 168 and odd 161 to
                        // 167 into 169. Columns 176 to 179 form formulaOstalo for column 180.
                        decimal formulaNabavkaParne = (sheet1[rowIndexGroup + 1, 142].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 144].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 146].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 148].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 150].Value).AspToDecimal();
                        decimal formulaNabavkaNeparne = (sheet1[rowIndexGroup + 1, 143].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 145].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 147].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 149].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 151].Value).AspToDecimal();
                        decimal formulaNaknada = (sheet1[rowIndexGroup + 1, 156].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 157].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 158].Value).AspToDecimal();
                        decimal formulaDrugaNabavkaParne = (sheet1[rowIndexGroup + 1, 160].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 162].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 164].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 166].Value).AspToDecimal();
                        decimal formulaDrugaNabavkaNeparne = (sheet1[rowIndexGroup + 1, 161].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 163].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 165].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 167].Value).AspToDecimal();
                        decimal formulaUkupnaNabavka = new decimal(0);
                        decimal formulaOstalo = (sheet1[rowIndexGroup + 1, 176].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 177].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 178].Value).AspToDecimal() + (sheet1[rowIndexGroup + 1, 179].Value).AspToDecimal();
                        decimal formulaPrethodniPorez = new decimal(0);
                        decimal formulaUkupnaVrednostNabavke = new decimal(0);
                        decimal pdvUvoz = new decimal(0);
                        decimal pdvPoljoprivrednik = new decimal(0);
                        decimal pdvPrethodni = new decimal(0);
                        decimal pdvUkupnoPrethodni = new decimal(0);
                        decimal poreskaObaveza = new decimal(0);

                        // Negative base totals are clamped to zero before they are written to
                        // columns 54 and 56 and before they feed the section 5 totals. Example:
                        // -40 becomes 0.
                        if (formulaOpstaOsnovica < 0) { formulaOpstaOsnovica = 0; }
                        if (formulaPosebnaOsnovica < 0) { formulaPosebnaOsnovica = 0; }

                        // The section 5 general-rate base adds columns 82 and 86 to the clamped
                        // base. General VAT adds the 3a even total and columns 85 and 92, the
                        // special-rate base adds 87, and special VAT adds the 3a odd total and 93.
                        formulaUkupnoOpstaOsnovica = formulaOpstaOsnovica + (sheet1[rowIndexGroup + 1, 82]).Value.AspToDecimal() + (sheet1[rowIndexGroup + 1, 86]).Value.AspToDecimal();
                        formulaUkupnoOpstaPDV = formulaOpstaPDVUkupno + formulaDrugoLiceParneUkupno + (sheet1[rowIndexGroup + 1, 85]).Value.AspToDecimal() + (sheet1[rowIndexGroup + 1, 92]).Value.AspToDecimal();
                        formulaUkupnoPosebnaOsnovica = formulaPosebnaOsnovica + (sheet1[rowIndexGroup + 1, 87]).Value.AspToDecimal();
                        formulaUkupnoPosebnaPDV = formulaPosebnaPDVUkupno + formulaDrugoLiceNeparneUkupno + (sheet1[rowIndexGroup + 1, 93]).Value.AspToDecimal();
                        // Total purchases combine the first and third purchase sub-totals, the
                        // even sub-totals, formulaNaknada and columns 172, 173 and 174. The result
                        // goes to column 175 and into the total value of purchases.
                        formulaUkupnaNabavka = formulaNabavkaPrva + formulaNabavkaTreca + formulaNabavkaParne + formulaNaknada + formulaDrugaNabavkaParne + (sheet1[rowIndexGroup + 1, 172]).Value.AspToDecimal() + (sheet1[rowIndexGroup + 1, 173]).Value.AspToDecimal() + (sheet1[rowIndexGroup + 1, 174]).Value.AspToDecimal();
                        // VAT on imports from column 109 and the value in column 113 are used only
                        // when not negative; a negative sum counts as 0.
                        pdvUvoz = (sheet1[rowIndexGroup + 1, 109]).Value.AspToDecimal() < 0 ? 0 : (sheet1[rowIndexGroup + 1, 109]).Value.AspToDecimal();
                        pdvPoljoprivrednik = (sheet1[rowIndexGroup + 1, 113]).Value.AspToDecimal() < 0 ? 0 : (sheet1[rowIndexGroup + 1, 113]).Value.AspToDecimal();
                        // Columns 20 and 27 still hold the Compute sums here, because their
                        // derived replacements are written later. Total turnover adds both section
                        // 5 bases to them and goes to column 99.
                        formulaUkupanPromet = (sheet1[rowIndexGroup + 1, 20]).Value.AspToDecimal() + (sheet1[rowIndexGroup + 1, 27]).Value.AspToDecimal() + formulaUkupnoOpstaOsnovica + formulaUkupnoPosebnaOsnovica;
                        // A negative VAT total becomes input tax: its absolute value is added to
                        // formulaOstalo, and the total itself is clamped to zero just after.
                        // Example: general VAT -30, special 10 and other 5 give input tax 35,
                        // general VAT 0 and special VAT 10.
                        formulaPrethodniPorez = formulaOstalo + (formulaUkupnoOpstaPDV < 0 ? Math.Abs(formulaUkupnoOpstaPDV) : 0) + (formulaUkupnoPosebnaPDV < 0 ? Math.Abs(formulaUkupnoPosebnaPDV) : 0);
                        formulaUkupnaVrednostNabavke = formulaUvoz + (sheet1[rowIndexGroup + 1, 110]).Value.AspToDecimal() + formulaUkupnaNabavka;

                        if (formulaUkupnoOpstaPDV < 0) { formulaUkupnoOpstaPDV = 0; }
                        if (formulaUkupnoPosebnaPDV < 0) { formulaUkupnoPosebnaPDV = 0; }

                        // If input tax is still negative, its absolute value is added to the
                        // corrected general VAT in column 96, and the input tax used below is
                        // zero. Example: other -12 with no negative VAT totals gives input tax 0
                        // and corrected general VAT raised by 12.
                        formulaUkupnoOpstaPDVKorigovano = formulaUkupnoOpstaPDV + (formulaPrethodniPorez < 0 ? Math.Abs(formulaPrethodniPorez) : 0);
                        pdvPrethodni = formulaPrethodniPorez < 0 ? 0 : formulaPrethodniPorez;

                        // Clamping has to follow the two statements above, which depend on the
                        // unclamped sign.
                        if (formulaPrethodniPorez < 0) { formulaPrethodniPorez = 0; }

                        // Tax liability is total VAT minus all input VAT. Example: corrected
                        // general 200 plus special 50 gives 250, while imports 30, the column-113
                        // value 0 and input 35 give 65, so the liability written to column 187 is
                        // 185.
                        formulaUkupanPDV = formulaUkupnoOpstaPDVKorigovano + formulaUkupnoPosebnaPDV;
                        pdvUkupnoPrethodni = pdvUvoz + pdvPoljoprivrednik + pdvPrethodni;
                        poreskaObaveza = formulaUkupanPDV - pdvUkupnoPrethodni;

                        // Writing starts only after every calculation, so reads of target columns
                        // such as 20 and 27 saw the Compute sums. Moving any of these writes
                        // earlier would change the results above.
                        sheet1[rowIndexGroup + 1, 20].Value = formulaOslobodjenoSaPravom;
                        sheet1[rowIndexGroup + 1, 27].Value = formulaOslobodjenoBezPrava;
                        sheet1[rowIndexGroup + 1, 54].Value = formulaOpstaOsnovica;
                        sheet1[rowIndexGroup + 1, 55].Value = formulaOpstaPDV;
                        sheet1[rowIndexGroup + 1, 56].Value = formulaPosebnaOsnovica;
                        sheet1[rowIndexGroup + 1, 57].Value = formulaPosebnaPDV;
                        sheet1[rowIndexGroup + 1, 62].Value = formulaOpstaPDVUkupno;
                        sheet1[rowIndexGroup + 1, 63].Value = formulaPosebnaPDVUkupno;
                        sheet1[rowIndexGroup + 1, 76].Value = formulaDrugoLiceParne;
                        sheet1[rowIndexGroup + 1, 77].Value = formulaDrugoLiceNeparne;
                        sheet1[rowIndexGroup + 1, 80].Value = formulaDrugoLiceParneUkupno;
                        sheet1[rowIndexGroup + 1, 81].Value = formulaDrugoLiceNeparneUkupno;
                        sheet1[rowIndexGroup + 1, 84].Value = formulaPosebniPostupci;
                        sheet1[rowIndexGroup + 1, 90].Value = formulaPosebniPostupciParne;
                        sheet1[rowIndexGroup + 1, 91].Value = formulaPosebniPostupciNeparne;
                        sheet1[rowIndexGroup + 1, 94].Value = formulaUkupnoOpstaOsnovica;
                        sheet1[rowIndexGroup + 1, 95].Value = formulaUkupnoOpstaPDV;
                        sheet1[rowIndexGroup + 1, 96].Value = formulaUkupnoOpstaPDVKorigovano;
                        sheet1[rowIndexGroup + 1, 97].Value = formulaUkupnoPosebnaOsnovica;
                        sheet1[rowIndexGroup + 1, 98].Value = formulaUkupnoPosebnaPDV;
                        sheet1[rowIndexGroup + 1, 99].Value = formulaUkupanPromet;
                        sheet1[rowIndexGroup + 1, 100].Value = formulaUkupanPDV;
                        sheet1[rowIndexGroup + 1, 108].Value = formulaUvoz;
                        sheet1[rowIndexGroup + 1, 134].Value = formulaNabavkaPrva;
                        sheet1[rowIndexGroup + 1, 135].Value = formulaNabavkaTreca;
                        sheet1[rowIndexGroup + 1, 140].Value = formulaNabavkaDruga;
                        sheet1[rowIndexGroup + 1, 141].Value = formulaNabavkaCetvrta;
                        sheet1[rowIndexGroup + 1, 152].Value = formulaNabavkaParne;
                        sheet1[rowIndexGroup + 1, 153].Value = formulaNabavkaNeparne;
                        sheet1[rowIndexGroup + 1, 159].Value = formulaNaknada;
                        sheet1[rowIndexGroup + 1, 168].Value = formulaDrugaNabavkaParne;
                        sheet1[rowIndexGroup + 1, 169].Value = formulaDrugaNabavkaNeparne;
                        sheet1[rowIndexGroup + 1, 175].Value = formulaUkupnaNabavka;
                        sheet1[rowIndexGroup + 1, 180].Value = formulaOstalo;
                        sheet1[rowIndexGroup + 1, 181].Value = formulaPrethodniPorez;
                        sheet1[rowIndexGroup + 1, 182].Value = formulaUkupnaVrednostNabavke;
                        sheet1[rowIndexGroup + 1, 183].Value = pdvUvoz;
                        sheet1[rowIndexGroup + 1, 184].Value = pdvPoljoprivrednik;
                        sheet1[rowIndexGroup + 1, 185].Value = pdvPrethodni;
                        sheet1[rowIndexGroup + 1, 186].Value = pdvUkupnoPrethodni;
                        sheet1[rowIndexGroup + 1, 187].Value = poreskaObaveza;

                        sheetColumnStart = 0;
                    }

                    String komentarTekst1 = "";
                    int brojCounter1 = 0;

                    // The legend lists each code-list item as Parametar_Stavke2, a space and
                    // Naziv_Stavke, one per line, matching the codes shown in the fk_st_645
                    // column.
                    foreach (EpControls.Base.Kolekcije.EpStaticnaStavka item in dictionaryref)
                    {
                        komentarTekst1 = komentarTekst1 + item.Parametar_Stavke2 + " " + item.Naziv_Stavke + "\n";
                        brojCounter1++;
                    }

                    // Legend box height grows with the item count at 300 units per item; eight
                    // items give 2400.
                    int sizeofStaticStaff = brojCounter1 * 300;

                    // The legend is attached to the header cell of column 0 and titled with the
                    // code list's table name.
                    sheet1.Comments.Add(11, 0, dictionaryref.GetNazivStaticneTabele(), komentarTekst1, true);
                    // The comment just added is the last in the collection, so Count - 1 addresses
                    // it. Only its size changes, to width 5000 and the computed height; the
                    // position is kept.
                    sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle.X, sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle.Y, 5000, sizeofStaticStaff);

                    // Explains the R and A letters written for TipUnosa and is attached to column
                    // 1's header.
                    var komentarTekst = "(R) " + GetTekstLekseme(2773) + "\n(A)" + GetTekstLekseme(8374);

                    sheet1.Comments.Add(11, 1, GetTekstLekseme(12753), komentarTekst, true);

                    sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle.X, sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle.Y, 1900, 900);

                    // Notes on which date each subsystem supplies, attached to the headers of
                    // columns 2 and 9. They describe whatever the third and tenth listed columns
                    // hold.
                    var komentarTekst2 = "Robno - datum dokumenta\nLikvidatura ulazna (transakcija/racun) - datum likvidacije\nLikvidatura izlazna - datum likvidacije";
                    sheet1.Comments.Add(11, 2, "Podsistem-datum", komentarTekst2, true);
                    sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle.X, sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle.Y, 8000, 1100);

                    var komentarTekst3 = "Robno - datum dokumenta\nLikvidatura ulazna (transakcija/racun) - datum fakture dobavljaca\nLikvidatura izlazna - datum robnog, datum fakture";
                    sheet1.Comments.Add(11, 9, "Podsistem-datum", komentarTekst3, true);
                    sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle.X, sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle.Y, 8000, 1100);

                    // Print setup: monochrome, two copies, portrait, horizontally centered, zero
                    // side margins and 1 at top and bottom. The page header and footer carry the
                    // export time.
                    XLPrintSettings xlPrintSettings = sheet1.PrintSettings;
                    xlPrintSettings.BlackAndWhite = true;
                    xlPrintSettings.Copies = 2;
                    // The page header uses the shortened sheet name and a timestamp passed through
                    // EpH_RemoveInvalidFilePathCharacters with underscore as the replacement.
                    xlPrintSettings.Header = sheetName + " - " + BibliotekaKlasa.EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");
                    xlPrintSettings.Footer = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");

                    xlPrintSettings.MarginTop = 1f;
                    xlPrintSettings.MarginBottom = 1f;
                    xlPrintSettings.MarginLeft = 0;
                    xlPrintSettings.MarginRight = 0f;
                    xlPrintSettings.Landscape = false;
                    xlPrintSettings.CenterHorizontal = true;

                    // With export97 true only the .xlsx filter is offered, which matches the
                    // Excel2007 compatibility mode set on the book.
                    var export97 = true;

                    using (var saveFileDialog = new SaveFileDialog())
                    {
                        saveFileDialog.InitialDirectory = (Environment.SpecialFolder.Personal).ToString();
                        // The suggested name joins the shortened sheet name and the current time
                        // passed through EpH_RemoveInvalidFilePathCharacters, with underscore as
                        // the replacement.
                        saveFileDialog.FileName = sheetName + " - " + BibliotekaKlasa.EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");

                        if (!export97)
                        {
                            saveFileDialog.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        }
                        else
                        {
                            saveFileDialog.Filter = "Excel 2010|*.xlsx";
                        }

                        saveFileDialog.FilterIndex = 1;

                        // Cancelling the dialog skips saving and all messages but still lets the
                        // method reach the end and return true.
                        if (saveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                book1.Save(saveFileDialog.FileName);
                            }
                            catch (Exception ex)
                            {
                                // One save failure is recognised by its exact message text and
                                // reported as info message 6829. Any other exception text is shown
                                // as an error, and both cases return false.
                                if (ex.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }

                            // After a successful save the user is asked, with message 6915,
                            // whether to open the saved workbook. Yes opens it through
                            // EpH_OtvoriDokument, and no shows an information box built from
                            // messages 4 and 4389.
                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveFileDialog.FileName);
                            }
                            else
                            {
                                BazneKlase.EpUtil.EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"),
                                      BazneKlase.BazneFunkcije.dajTextPoruke("4389"),
                                      true,
                                      BazneKlase.EpUtil.EpMessageBoxType.OK,
                                      BazneKlase.EpUtil.EpMessageBoxIcon.Information);
                            }
                        }
                    }

                    // Reached after a completed save or a cancelled save dialog.
                    IZVRSENO = true;
                }
                catch (Exception ex)
                {
                    // Catches failures not handled inside, such as a short header list or a header
                    // name that splits into too few parts; IZVRSENO then stays false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Raised on every exit, including early returns and exceptions, so every start
                    // event is paired with a stop event.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }

                // False unless the body completed.
                return IZVRSENO;
            }

        }
    }
}
