/*
 * Builds an Excel workbook of product price listings with the C1Excel library, adding one
 * worksheet for each non-empty DataTable. The export method first raises a start event, then reads
 * its inputs from the same args object once subscribers return: a five-item object array (company
 * name, registration number, retail flag, four optional dates, the tables) and the target file
 * name. Each sheet gets a fixed header block in rows 0–6, one price column group per non-null date
 * whose width depends on the retail flag, and data rows from row 7. The outcome is reported
 * through the stop event in finally, carrying either the saved path or an error text.
 * SetCurentExport stores the export context read by the get-only properties and copies a non-blank
 * export path into a static field on EpH_ExportToAny.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using BazneKlase;
using BibliotekaKlasa;
using System.IO;

namespace SolreNo.UI.Stampa
{
    /// <summary>
    /// Klasa za export u Any File Type-a
    /// </summary>
    public partial class EpH_ExportToAny
    {
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {
            #region Implementation of IEpH_ExportEventHelper

            public event EpH_StopExportEventHandler EpH_StopExport;

            /// <summary>
            /// Raises EpH_StopExport only when it has subscribers; the null check keeps a call with
            /// no handlers from throwing a NullReferenceException.
            /// </summary>
            public void OnEpH_StopExport(object sender, EpH_StopExportEventArgs e)
            {
                if (EpH_StopExport != null)
                {
                    EpH_StopExport(sender, e);
                }
            }

            public event EpH_StartExportEventHandler EpH_StartExport;

            /// <summary>
            /// Raises EpH_StartExport in the same guarded way. The export method relies on this
            /// call so that subscribers can fill in the args before it reads them.
            /// </summary>
            public void OnEpH_StartExport(object sender, EpH_StartExportEventArgs e)
            {
                if (EpH_StartExport != null)
                {
                    EpH_StartExport(sender, e);
                }
            }

            /// <summary>
            /// Metoda za exportovanje cena u Excel, jedan sheet po tabeli podataka
            /// </summary>
            /// <returns></returns>
            public bool EpH_ExportExcel_Uredba_ANL_MultiSheet()
            {
                // The result flag stays false on every failure path; only a completed save sets it
                // to true.
                bool ret = false;
                // Collects the text passed to the stop event: the saved file path on success,
                // otherwise the error or validation message.
                string DODATNO_INFO = "";

                try
                {
                    C1.C1Excel.C1XLBook b1 = new C1.C1Excel.C1XLBook();
                    // Sets Excel 2007 compatibility mode so the workbook is written in that
                    // format.
                    b1.CompatibilityMode = C1.C1Excel.CompatibilityMode.Excel2007;
                    //OBRISAN DEFAULT (Sheet1) jer bez njega ispravno dodaje ostale Sheet-ove
                    b1.Sheets.Clear();

                    //po datim sloganima uzorak za redove, HEADER1 EI HEADER2EI
                    const int ROWS_HEADER_1 = 4;
                    const int ROWS_HEADER_2 = 3;

                    // Passes the export type, method name, report title, the grid and the header
                    // row count to subscribers. After the event, EpH_DODATNI_PODACI and
                    // EpH_FILE_NAME are read back from this same object, so whatever the handlers
                    // leave there drives the export.
                    EpH_StartExportEventArgs eh_sea_args = new EpH_StartExportEventArgs(EXPORT_TYPE, EpH_ExportMethodName,
                        false, null, null, EpH_ExportToAny.NASLOV_IZVESTAJA, "",
                        new List<string>(), new List<EpH_DGV_Columns_Data>(), dGV, null,
                        ROWS_HEADER_1,
                        23,
                        new object[] { }, ",", ",", false, true, false, false);

                    // Has to run before the inputs are read below, because those values are only
                    // available on the args once subscribers have handled the start event.
                    this.OnEpH_StartExport(new object(), eh_sea_args);

                    //Prvo cu sve Stilove za sheet da definisem, onda proizvoljno primenjujem na celije itd...
                    EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(b1);

                    //##########################
                    //## Podaci za Svaki Sheet
                    //##########################
                    List<string> list_FISCALS = null;

                    // These defaults are replaced below by the validated items, and every sheet
                    // shares them.
                    List<DataTable> DATA_TABLE_LIST = new List<DataTable>();
                    List<DateTime?> LIST_DATUMI = new List<DateTime?>();
                    string PREDUZECE = "";
                    string MATICNI_BROJ = "";
                    bool DA_LI_JE_MP = false;


                    //DODATNI_PODACI
                    if (eh_sea_args.EpH_DODATNI_PODACI != null)
                    {
                        bool testDodaniPod = true;
                        // The extra data is cast to object[] and must hold exactly five items. A
                        // value that is not an object[] throws InvalidCastException, which the
                        // outer catch turns into the stop-event message. Any other item count
                        // falls to the else branch with its explanatory text.
                        if ((((object[])eh_sea_args.EpH_DODATNI_PODACI).Count() == 5))
                        {
                            // The `is` checks also reject null items, so a missing company name or
                            // registration number throws instead of defaulting.
                            if (((object[])eh_sea_args.EpH_DODATNI_PODACI)[0] is string)
                            { PREDUZECE = ((object[])eh_sea_args.EpH_DODATNI_PODACI)[0] as string; }
                            else
                            { throw new Exception("Nije poslat prvi dodatni podatak string (Naziv preduzeca)"); }
                            if (((object[])eh_sea_args.EpH_DODATNI_PODACI)[1] is string)
                            { MATICNI_BROJ = ((object[])eh_sea_args.EpH_DODATNI_PODACI)[1] as string; }
                            else
                            { throw new Exception("Nije poslat drugi dodatni podatak string (Maticni broj)"); }
                            // The item must already be a bool; anything else, including null,
                            // aborts the export.
                            if (((object[])eh_sea_args.EpH_DODATNI_PODACI)[2] is bool)
                            { DA_LI_JE_MP = BibliotekaKlasa.AspExt.AspToBoolean(((object[])eh_sea_args.EpH_DODATNI_PODACI)[2]); }
                            else
                            { throw new Exception("Nije poslat treci dodatni podatak bool (Da li MP)"); }
                            if (((object[])eh_sea_args.EpH_DODATNI_PODACI)[3] is List<DateTime?>)
                            {
                                LIST_DATUMI = ((object[])eh_sea_args.EpH_DODATNI_PODACI)[3] as List<DateTime?>;
                                // The list must have exactly four entries, matching the column
                                // suffixes 1–4 read later. Null entries are allowed and only
                                // suppress that date's column group.
                                if (!(LIST_DATUMI.Count == 4))
                                { throw new Exception("U cetvrtom dodatnom podatku lista datuma mora sadrzati tacno 4 elementa"); }
                            }
                            else
                            { throw new Exception("Nije poslat cetvrti dodatni podatak lista DateTime (Datumi)"); }
                            if (((object[])eh_sea_args.EpH_DODATNI_PODACI)[4] is List<DataTable>)
                            {
                                DATA_TABLE_LIST = ((object[])eh_sea_args.EpH_DODATNI_PODACI)[4] as List<DataTable>;
                                // At least one table is required. Empty tables pass this check but
                                // produce no sheet in the loop below.
                                if (!(DATA_TABLE_LIST.Count > 0))
                                { throw new Exception("U petom dodatnom podatku lista tabela podataka bar jedan element"); }
                            }
                            else
                            { throw new Exception("Nije poslat peti dodatni podatak lista DataTable (Podaci po sheet-ovima)"); }

                            //----ZAJEDNICKI PARAMETRI ZA SVAKI SHEET

                            int NextHeader1 = 0;
                            // Stays 0, so the data-row start below is just the sum of the two
                            // header row counts.
                            int NextHeader2 = 0;
                            int NextHeader3 = NextHeader2 + ROWS_HEADER_1;

                            // First data row index: 0 + 4 + 3 = 7, which is directly below header
                            // rows 4–6.
                            int NextDataTable = NextHeader2 + ROWS_HEADER_1 + ROWS_HEADER_2;

                            //###########################
                            //## Stilovi C1
                            //###########################
                            C1.C1Excel.XLStyle stTableHeaderBox = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_N2.Clone();
                            stTableHeaderBox.BorderBottom = C1.C1Excel.XLLineStyleEnum.Thin;
                            stTableHeaderBox.BorderLeft = C1.C1Excel.XLLineStyleEnum.Thin;
                            stTableHeaderBox.BorderRight = C1.C1Excel.XLLineStyleEnum.Thin;
                            stTableHeaderBox.BorderTop = C1.C1Excel.XLLineStyleEnum.Thin;

                            // Turning off wrapping keeps the company and registration lines on a
                            // single row; Excel lets unwrapped text run into the empty cells
                            // beside it.
                            C1.C1Excel.XLStyle st_HEADER_0 = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0.Clone();
                            st_HEADER_0.WordWrap = false;

                            #region Loop BEGIN SHEET
                            //sheet po tabeli podataka
                            foreach (DataTable dtFiskal in DATA_TABLE_LIST)
                            {
                                // Counts every table, including empty ones that get no sheet.
                                NextHeader1++;

                                string ID_FISKAL = "";
                                // A table with no rows is skipped entirely, so the workbook only
                                // gets sheets for tables that hold data.
                                if (dtFiskal.Rows.Count > 0)
                                {
                                    if (dtFiskal.Rows.Count > 0)
                                    {
                                        // The sheet name comes from the first row's
                                        // SifraNazivGrupisanja; the other rows are assumed to
                                        // share that grouping.
                                        ID_FISKAL = dtFiskal.Rows[0]["SifraNazivGrupisanja"].ToString();
                                    }
                                    else
                                    {
                                        ID_FISKAL = NextHeader1.ToString() + ". Nepoznata grupa";
                                    }

                                    //uradi cropp od 30 karaktera
                                    if (ID_FISKAL.Length > 30)
                                    {
                                        ID_FISKAL = ID_FISKAL.Substring(0, 30);
                                    }

                                    C1.C1Excel.XLSheet ACTIVE_XLSHEET = b1.Sheets.Add(ID_FISKAL);

                                    //default
                                    ACTIVE_XLSHEET.DefaultColumnWidth = 2000;

                                    ACTIVE_XLSHEET[0, 0].Value = @"Пословно име трговца: " + PREDUZECE;
                                    ACTIVE_XLSHEET[0, 0].Style = st_HEADER_0;

                                    ACTIVE_XLSHEET[1, 0].Value = @"Матични број: " + MATICNI_BROJ;
                                    ACTIVE_XLSHEET[1, 0].Style = st_HEADER_0;

                                    // Rows 5 and 6 of each fixed column get the boxed style too,
                                    // so the borders cover the whole area after rows 4–6 are
                                    // merged below.
                                    ACTIVE_XLSHEET[4, 0].Value = "Редни\nброј";
                                    ACTIVE_XLSHEET[4, 0].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET[5, 0].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET[6, 0].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET.Columns[0].Width = 700;

                                    ACTIVE_XLSHEET[4, 1].Value = "Назив производа";
                                    ACTIVE_XLSHEET[4, 1].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET[5, 1].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET[6, 1].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET.Columns[1].Width = 3500;

                                    ACTIVE_XLSHEET[4, 2].Value = "Робна марка";
                                    ACTIVE_XLSHEET[4, 2].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET[5, 2].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET[6, 2].Style = stTableHeaderBox;

                                    ACTIVE_XLSHEET[4, 3].Value = "Бар код\n(опционо)";
                                    ACTIVE_XLSHEET[4, 3].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET[5, 3].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET[6, 3].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET.Columns[3].Width = 1500;

                                    ACTIVE_XLSHEET[4, 4].Value = "јединица\nмере";
                                    ACTIVE_XLSHEET[4, 4].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET[5, 4].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET[6, 4].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET.Columns[4].Width = 1000;

                                    ACTIVE_XLSHEET[4, 5].Value = "стопа\nПДВ";
                                    ACTIVE_XLSHEET[4, 5].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET[5, 5].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET[6, 5].Style = stTableHeaderBox;
                                    ACTIVE_XLSHEET.Columns[5].Width = 1000;

                                    // XLCellRange takes (rowFrom, rowTo, colFrom, colTo). This
                                    // call and the five after it merge rows 4–6 in each of columns
                                    // 0–5 into one tall header cell.
                                    C1.C1Excel.XLCellRange rng = new C1.C1Excel.XLCellRange(4, 6, 0, 0);
                                    ACTIVE_XLSHEET.MergedCells.Add(rng);

                                    C1.C1Excel.XLCellRange rng2 = new C1.C1Excel.XLCellRange(4, 6, 1, 1);
                                    ACTIVE_XLSHEET.MergedCells.Add(rng2);

                                    C1.C1Excel.XLCellRange rng3 = new C1.C1Excel.XLCellRange(4, 6, 2, 2);
                                    ACTIVE_XLSHEET.MergedCells.Add(rng3);

                                    C1.C1Excel.XLCellRange rng4 = new C1.C1Excel.XLCellRange(4, 6, 3, 3);
                                    ACTIVE_XLSHEET.MergedCells.Add(rng4);

                                    C1.C1Excel.XLCellRange rng5 = new C1.C1Excel.XLCellRange(4, 6, 4, 4);
                                    ACTIVE_XLSHEET.MergedCells.Add(rng5);

                                    C1.C1Excel.XLCellRange rng6 = new C1.C1Excel.XLCellRange(4, 6, 5, 5);
                                    ACTIVE_XLSHEET.MergedCells.Add(rng6);


                                    // Date groups start at column 6, right after the six fixed
                                    // columns.
                                    int col = 6;
                                    foreach (DateTime? datum in LIST_DATUMI)
                                    {
                                        if (datum != null)
                                        {
                                            // Row 4 holds the date caption; the cells to its right
                                            // receive the style but no value, because they are
                                            // merged into it below.
                                            ACTIVE_XLSHEET[4, col].Value = datum.Value.ToShortDateString() + " године";
                                            ACTIVE_XLSHEET[4, col].Style = stTableHeaderBox;
                                            ACTIVE_XLSHEET[4, col + 1].Style = stTableHeaderBox;
                                            if (DA_LI_JE_MP == true)
                                            {
                                                ACTIVE_XLSHEET[4, col + 2].Style = stTableHeaderBox;
                                                ACTIVE_XLSHEET[4, col + 3].Style = stTableHeaderBox;
                                            }

                                            // Merges the date caption across the group's width.
                                            // Example: at col 6 a retail export spans columns 6–9,
                                            // otherwise columns 6–7.
                                            C1.C1Excel.XLCellRange datumRange = new C1.C1Excel.XLCellRange(4, 4, col, (col + (DA_LI_JE_MP == true ? 4 : 2) - 1));
                                            ACTIVE_XLSHEET.MergedCells.Add(datumRange);

                                            ACTIVE_XLSHEET[5, col].Value = "редовна\nпродајна\nцена";
                                            ACTIVE_XLSHEET[5, col].Style = stTableHeaderBox;
                                            ACTIVE_XLSHEET[6, col].Style = stTableHeaderBox;
                                            ACTIVE_XLSHEET.Columns[(col)].Width = 1500;

                                            // The regular price caption spans rows 5–6, because
                                            // only the retail sub-columns use row 6 for separate
                                            // labels.
                                            C1.C1Excel.XLCellRange dummyRang = new C1.C1Excel.XLCellRange(5, 6, col, col);
                                            ACTIVE_XLSHEET.MergedCells.Add(dummyRang);

                                            ACTIVE_XLSHEET[5, col + 1].Value = "цена по\nјединици\nмере";
                                            ACTIVE_XLSHEET[5, col + 1].Style = stTableHeaderBox;
                                            ACTIVE_XLSHEET[6, (col + 1)].Style = stTableHeaderBox;
                                            ACTIVE_XLSHEET.Columns[(col + 1)].Width = 1500;

                                            C1.C1Excel.XLCellRange dummyRang2 = new C1.C1Excel.XLCellRange(5, 6, col + 1, col + 1);
                                            ACTIVE_XLSHEET.MergedCells.Add(dummyRang2);

                                            if (DA_LI_JE_MP == true)
                                            {
                                                // In retail mode the incentive caption sits in row 5
                                                // across both extra columns, and row 6 carries the
                                                // reduced-price and validity-period labels beneath
                                                // it.
                                                ACTIVE_XLSHEET[5, (col + 2)].Value = "продајни подстицај";
                                                ACTIVE_XLSHEET[5, (col + 2)].Style = stTableHeaderBox;
                                                ACTIVE_XLSHEET[5, (col + 3)].Style = stTableHeaderBox;

                                                C1.C1Excel.XLCellRange dummyRang3 = new C1.C1Excel.XLCellRange(5, 5, col + 2, col + 3);
                                                ACTIVE_XLSHEET.MergedCells.Add(dummyRang3);

                                                ACTIVE_XLSHEET[6, (col + 2)].Value = "снижена\nцена";
                                                ACTIVE_XLSHEET[6, (col + 2)].Style = stTableHeaderBox;
                                                ACTIVE_XLSHEET.Columns[(col + 2)].Width = 1500;

                                                ACTIVE_XLSHEET[6, (col + 3)].Value = "период\nважења";
                                                ACTIVE_XLSHEET[6, (col + 3)].Style = stTableHeaderBox;
                                                ACTIVE_XLSHEET.Columns[(col + 3)].Width = 2000;

                                            }
                                            // Advances to the next group. A null date never
                                            // reaches here, so it takes up no columns. Example:
                                            // dates [d1, null, d3, d4] in retail mode place groups
                                            // at columns 6, 10 and 14.
                                            col = (col + (DA_LI_JE_MP == true ? 4 : 2));
                                        }
                                    }
                                    // Gives row 6 extra height for the multi-line sub-labels. Rows
                                    // 4 and 5 keep their default height.
                                    ACTIVE_XLSHEET.Rows[6].Height = 550;




                                    // Assigned inside the sheet loop, so every sheet's data starts
                                    // again at row 7.
                                    int row = NextDataTable;

                                    foreach (System.Data.DataRow row1 in dtFiskal.Rows)
                                    {
                                        // Columns are looked up by name; a missing column makes
                                        // the DataRow indexer throw ArgumentException, which fails
                                        // the whole export through the outer catch.
                                        ACTIVE_XLSHEET[row, 0].Value = BibliotekaKlasa.AspExt.AspToInt32(row1["Rb"]);
                                        ACTIVE_XLSHEET[row, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N;

                                        ACTIVE_XLSHEET[row, 1].Value = row1["Naziv"].ToString();
                                        ACTIVE_XLSHEET[row, 1].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T;

                                        ACTIVE_XLSHEET[row, 2].Value = row1["RobnaMarka"].ToString();
                                        ACTIVE_XLSHEET[row, 2].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T;

                                        ACTIVE_XLSHEET[row, 3].Value = row1["Barkod"].ToString();
                                        ACTIVE_XLSHEET[row, 3].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T;

                                        ACTIVE_XLSHEET[row, 4].Value = row1["JME"].ToString();
                                        ACTIVE_XLSHEET[row, 4].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T;

                                        ACTIVE_XLSHEET[row, 5].Value = BibliotekaKlasa.AspExt.AspToDecimal(row1["PPOR"]);
                                        ACTIVE_XLSHEET[row, 5].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL;

                                        // Resetting col for each data row reproduces the column
                                        // positions used by the header loop.
                                        col = 6;
                                        // ind counts every date entry, null ones included, so the
                                        // column name suffix follows the position in the list.
                                        // Example: with [d1, null, d3, d4], d3 reads
                                        // RedovnaProdajnaCena3 and writes it at column 8
                                        // (non-retail) or 10 (retail).
                                        int ind = 0;
                                        foreach (DateTime? datum in LIST_DATUMI)
                                        {
                                            ind++;
                                            if (datum != null)
                                            {
                                                ACTIVE_XLSHEET[row, col].Value = BibliotekaKlasa.AspExt.AspToDecimal(row1["RedovnaProdajnaCena" + ind.ToString()]);
                                                ACTIVE_XLSHEET[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL;

                                                ACTIVE_XLSHEET[row, col + 1].Value = BibliotekaKlasa.AspExt.AspToDecimal(row1["CenaPoJediniciMere" + ind.ToString()]);
                                                ACTIVE_XLSHEET[row, col + 1].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL;

                                                if (DA_LI_JE_MP == true)
                                                {
                                                    // A blank sale price leaves the cell without a value
                                                    // instead of running the blank through AspToDecimal.
                                                    // The decimal style is still applied on the next
                                                    // line.
                                                    if (row1["AkcijskaCena" + ind.ToString()].ToString() != "")
                                                        ACTIVE_XLSHEET[row, (col + 2)].Value = BibliotekaKlasa.AspExt.AspToDecimal(row1["AkcijskaCena" + ind.ToString()]);
                                                    ACTIVE_XLSHEET[row, (col + 2)].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL;

                                                    ACTIVE_XLSHEET[row, (col + 3)].Value = row1["Period" + ind.ToString()].ToString();
                                                    ACTIVE_XLSHEET[row, (col + 3)].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T;
                                                }

                                                col = (col + (DA_LI_JE_MP == true ? 4 : 2));
                                            }
                                        }
                                        row++;
                                    }
                                }
                            }
                            #endregion Loop BEGIN SHEET

                            // Print settings are applied only to the first sheet in the book; the
                            // other sheets keep their defaults.
                            C1.C1Excel.XLPrintSettings printSet1 = b1.Sheets[0].PrintSettings;
                            printSet1.BlackAndWhite = true;
                            printSet1.Copies = 2;
                            printSet1.MarginTop = 1.0;
                            printSet1.MarginBottom = 1.0;
                            printSet1.MarginLeft = 0.0;
                            printSet1.MarginRight = 0.0;
                            printSet1.Landscape = false;
                            printSet1.CenterHorizontal = true;

                            #region Save - SaveDialog or external file name
                            bool saveTest = true;
                            try
                            {

                                // The target path is whatever the start-event subscribers left in
                                // EpH_FILE_NAME.
                                string SAVE_FILE_PATH = eh_sea_args.EpH_FILE_NAME;

                                //SACUVATI
                                b1.Save(SAVE_FILE_PATH);

                                DODATNO_INFO = SAVE_FILE_PATH;

                                ret = true;
                            }
                            catch (Exception excp)
                            {
                                // Matches this exact library message text. A different wording
                                // falls to the generic branch, which reports the raw exception
                                // message.
                                if (excp.Message == "Failed to create storage file.")
                                {
                                    //REDOSLED nakon toga 2 redova za info da je vec otvoren
                                    string FILE_FILE_NAME = BazneKlase.BazneFunkcije.dajTextPoruke("6829");

                                    DODATNO_INFO = FILE_FILE_NAME;

                                    ret = false;

                                }
                                else
                                {
                                    DODATNO_INFO = excp.Message;

                                    ret = false;
                                }
                            }

                            #endregion Save - SaveDialog 
                        }
                        else
                        {
                            // Reached when the object array does not have exactly five items; the
                            // text lists the expected order of the items.
                            DODATNO_INFO = "Mora se proslediti 5 dodatnih podataka iz forme: 1. naziv preduzeca, 2. maticni broj preduzeca, 3. da li je MP, 4. Lista od 4 datuma, ako se neki ne koristi proslediti null, 5. Lista tabela podataka ";
                            ret = false;
                        }

                    }
                    else
                    {
                        // Reached when no subscriber supplied EpH_DODATNI_PODACI.
                        DODATNO_INFO = "Dodatni podaci nisu poslati iz forme!";
                        ret = false;
                    }
                }
                catch (Exception excp)
                {
                    // Catches validation throws, cast failures and missing-column errors from
                    // anywhere outside the save block, and reports their message.
                    DODATNO_INFO = excp.Message;
                    ret = false;
                }
                finally
                {
                    // Runs on every path, including the early validation failures. Both flags
                    // passed to the stop event are !ret and both texts are DODATNO_INFO, so
                    // subscribers always receive the outcome.
                    OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!ret, DODATNO_INFO, !ret, DODATNO_INFO));
                }

                return ret;
            }

            #endregion Implementation of IEpH_ExportEventHelper

            /// <summary>
            /// Posto se klasa cije su metode ,nece se nikada referencirati u UI kao objekat
            /// get i set treba implementirati u svaki UI.Form koji na sebi opslugjuje meni za izvestaj
            /// </summary>
            public DataGridView DGV
            {
                // The property is get-only; its backing value is assigned in SetCurentExport. The
                // same applies to the three properties that follow.
                get { return dGV; }
            }

            public EpH_ExportType EXPORT_TYPE
            {
                get { return eXPORT_TYPE; }
            }

            public string EpH_ExportMethodName
            {
                get { return epH_ExportMethodName; }
            }

            public string USER_DEFINED_EXPORT_PATH
            {
                get { return uSER_DEFINED_EXPORT_PATH; }
            }

            /// <summary>
            /// Potrebne info ,da li je excel, povod poziva, koji DGV se eksportuje
            /// </summary>
            /// <param name="exportType"></param>
            /// <param name="exportName"></param>
            /// <param name="dgv"></param>
            /// <param name="user_defined_export_path"></param>
            public void SetCurentExport(BibliotekaKlasa.EpH_ExportType exportType, string exportName, DataGridView dgv, string user_defined_export_path)
            {
                // Stores the export context before the path is forwarded, because
                // Set_USER_DEFINED_EXPORT_PATH reads the field set here.
                this.eXPORT_TYPE = exportType;

                this.epH_ExportMethodName = exportName;

                this.dGV = dgv;

                this.uSER_DEFINED_EXPORT_PATH = user_defined_export_path;

                //prosledi dalje
                Set_USER_DEFINED_EXPORT_PATH();
            }

            /// <summary>
            /// Copies a non-blank path into the static EpH_ExportToAny.xPUTANJA_ZA_EXPORT. A blank
            /// or whitespace path leaves the previous static value in place, so it carries over to
            /// later exports. Any exception is swallowed, so SetCurentExport never fails because of
            /// this step.
            /// </summary>
            private void Set_USER_DEFINED_EXPORT_PATH()
            {
                try
                {
                    if (!BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(uSER_DEFINED_EXPORT_PATH))
                    {
                        EpH_ExportToAny.xPUTANJA_ZA_EXPORT = uSER_DEFINED_EXPORT_PATH;
                    }
                }
                catch { }
            }

            /// <summary>
            /// (SELEKTOVAN) - PODRAZUMEVA SE GLAVNI DGV
            ///  EVENT JE NAMENJEN SAMO ZA DETALJNE IZVESTAJE
            ///  (MASTER - DETAIL) - DETAIL
            ///  Metoda koja limituje prikaz izvestaja na nivo podataka koji se odnose na oznaceni red u DGV-u
            /// </summary>
            public event EpH_InitExportTotalEventHandler EpH_InitExportTotal;

            /// <summary>
            /// Raises EpH_InitExportTotal only when it has handlers; with none subscribed, the call
            /// does nothing.
            /// </summary>
            public void OnEpH_InitExportTotal(object sender, EpH_InitExportTotalEventArgs e)
            {
                if (EpH_InitExportTotal != null)
                {
                    EpH_InitExportTotal(sender, e);
                }
            }

        }

        /// <summary>
        /// Klasa za exportovanje u CSV format (npr za OSNOVNA SREDSTVA)
        /// </summary>
        public partial class EpH_CSVExports : IEpH_ExportEventHelper
        {
            /// <summary>
            /// Starts as null until a grid is assigned.
            /// </summary>
            DataGridView dGV = null;

            /// <summary>
            /// The default export type, which applies until another value is assigned.
            /// </summary>
            EpH_ExportType eXPORT_TYPE = EpH_ExportType.ExportToAnyFileType;

            string epH_ExportMethodName = "";

            string uSER_DEFINED_EXPORT_PATH = "";

            private EpH_StopExportEventHandler fl;
            private EpH_StartExportEventHandler fm;
            private EpH_InitExportTotalEventHandler fn;
        }

    }

}
