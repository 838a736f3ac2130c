/*
 * Builds a one-sheet daily production schedule workbook from an Excel template and lets the user
 * save or open it. The method raises OnEpH_StartExport so that a handler fills the event
 * arguments, above all the DataSet EpH_DS and EpH_DODATNI_PODACI, which holds the date at index 0
 * and the template file name at index 1. Columns 0 and 1 hold row labels and raw-material totals,
 * and each row of Tables[2] then gets its own column from column 2 on, grouped under product-line
 * headers in row 5. Below these, a shift block is built from Tables[1] and Tables[5], followed by
 * an empty product-line block from Tables[0]. The finished book is saved to the temp folder, to a
 * chosen file or to the export folder, and OnEpH_StopExport is raised in every case from the
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BazneKlase;
using Europos.Windows.Controls.HubieDialogs;
using BazneKlase.EpUtil;
using BibliotekaKlasa;

using C1.C1Excel;

namespace SolreNo.UI.Stampa
{
	public partial class EpH_ExportToAny
	{
		public partial class EpH_ExcelExports : IEpH_ExportEventHelper
		{
			public bool EpH_ExportExcel_NalogProizvodnjaDan()
			{
				// Stays false unless the whole build and the chosen save branch finish, and its
				// negation is passed to the stop event as the failure flag.
				bool retVal = false;

				// Stays empty when nothing is saved, including when the save dialog is cancelled,
				// so the stop event then gets an empty path.
				string putanjaIzvestaja = "";
				try
				{
					C1XLBook c1XLBook = new C1XLBook();
					int brojRedovaZaglavlja = 1;
					int visinaRedovaZaglavlja = 23;
					EpH_StartExportEventArgs exportEvents =
						new EpH_StartExportEventArgs(EXPORT_TYPE, EpH_ExportMethodName, false, null, null,
																			NASLOV_IZVESTAJA, "", new List<string>(), new List<EpH_DGV_Columns_Data>(),
																			DGV, null, brojRedovaZaglavlja, visinaRedovaZaglavlja, new object[0], ",", ",",
																			false, true, false, false);

					// The handler is expected to fill exportEvents here, because every value read
					// below, such as EpH_DS, the extra data, the file name and the save-mode
					// flags, comes back through this object.
					OnEpH_StartExport(new object(), exportEvents);
					EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(c1XLBook);

					// With no DataSet from the handler, no workbook is built or saved, the method
					// returns false and the stop event reports failure.
					if (exportEvents.EpH_DS != null)
					{
						// Both casts assume the handler put an object array here with a DateTime
						// at index 0; any other shape throws, and the outer catch turns that into
						// an error message and a false result.
						string partNumber = ((object[])exportEvents.EpH_DODATNI_PODACI)[1].ToString();
						DateTime date = ((DateTime)((object[])exportEvents.EpH_DODATNI_PODACI)[0]).Date;

						// The template is looked up by plain string concatenation under the
						// Templates folder next to the executable, using the name taken from index
						// 1.
						string putanjaSablona = Application.StartupPath + "\\Templates\\" + partNumber;
						// The sheets are cleared first so that the loaded template supplies the
						// only sheets, and Sheets[0] below is the template's first sheet.
						c1XLBook.Sheets.Clear();
						c1XLBook.Load(putanjaSablona, true);
						c1XLBook.CompatibilityMode = CompatibilityMode.Excel2007;

						List<EpH_DGV_Columns_Data> kolone = exportEvents.EpH_COLUMNS_DATA.EpH_DeepClone();

						string fileName = "";
						brojRedovaZaglavlja = exportEvents.EpH_BrojRedovaZaglavlja;
						visinaRedovaZaglavlja = exportEvents.EpH_RowZaglavljaHeight;
						int redPomerajaZaNazivObrazca = 5;
						int redPomerajaZaZaglavljeDokumenta = exportEvents.EpH_REDOVI_ZAGLAVLJA.Count + 1;
						if (!exportEvents.EpH_ExportSaZaglavljemDokumenta)
						{
							redPomerajaZaNazivObrazca = 0;
							redPomerajaZaZaglavljeDokumenta = 0;
						}
						int redPomerajaZaHederExporta = redPomerajaZaNazivObrazca + redPomerajaZaZaglavljeDokumenta;
						int pocetniRedZaEksportTekstaZaglavlja = 0 + redPomerajaZaHederExporta + brojRedovaZaglavlja;
						int pocetniRedDataFieldsaIzExeclaZaDodavanje = redPomerajaZaHederExporta + brojRedovaZaglavlja;
						int kolonePocetak = 0;
						int zavrsnaLinija = pocetniRedDataFieldsaIzExeclaZaDodavanje;

						int plus = 0;
						int dddd = 2;


						string sheetName = "Izvestaj";

						try
						{
							// If sanitising throws, the exception is swallowed and the names stay
							// as the handler set them; the sanitised file name is what the save
							// branches use later.
							exportEvents.EpH_SHEET_NAME =
								EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(exportEvents.EpH_SHEET_NAME, "_");
							exportEvents.EpH_FILE_NAME =
								EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(exportEvents.EpH_FILE_NAME, "_");
						}
						catch
						{
						}
						// A blank sheet name falls back to "Izvestaj", and a longer one is cut to
						// 30 characters.
						sheetName = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(exportEvents.EpH_SHEET_NAME)
							? "Izvestaj"
							: exportEvents.EpH_SHEET_NAME;
						fileName = exportEvents.EpH_FILE_NAME;

						if (sheetName.Length > 30)
						{
							sheetName = sheetName.Substring(0, 30);
						}

						// The whole report is scaled to print on one page, however many product
						// columns are added.
						var sheet1 = c1XLBook.Sheets[0];
						sheet1.PrintSettings.FitPagesAcross = 1;
						sheet1.PrintSettings.FitPagesDown = 1;
						sheet1.DefaultColumnWidth = 1400;
						int over500 = 0;
						// Row 6 is the first row of the label block and column 2 is the first
						// product column, and both restart from these values when the product loop
						// begins.
						plus = 6;
						dddd = 2;

						object value = null;

						XLCellRange range = null;

						// Row 5, just above the label block, holds the product-line group headers.
						int poc = 5;

						bool VELIKO = false;


						// The base style is bold, centred and bordered in thin grey; every other
						// label and product style below is a clone of it, so the original stays
						// unchanged.
						XLStyle XLST_NALOG1 = new XLStyle(c1XLBook);
						XLST_NALOG1.Font = new System.Drawing.Font("Arial", 10f, FontStyle.Bold);

						XLST_NALOG1.ForeColor = Color.Black;
						XLST_NALOG1.AlignHorz = XLAlignHorzEnum.Center;
						XLST_NALOG1.AlignVert = XLAlignVertEnum.Center;
						XLST_NALOG1.BorderBottom = XLLineStyleEnum.Thin;
						XLST_NALOG1.BorderLeft = XLLineStyleEnum.Thin;
						XLST_NALOG1.BorderRight = XLLineStyleEnum.Thin;
						XLST_NALOG1.BorderTop = XLLineStyleEnum.Thin;
						XLST_NALOG1.BorderColorBottom = XLST_NALOG1.BorderColorTop = XLST_NALOG1.BorderColorRight = XLST_NALOG1.BorderColorLeft = Color.FromArgb(192,
																																																																										 192,
																																																																										 192);
						XLST_NALOG1.WordWrap = true;
						// Each label spans columns 0 and 1 through a merge, and each of the six
						// label rows (6 to 11) gets its own height.
						sheet1[plus, 0].Style = XLST_NALOG1;
						sheet1[plus, 0].Value = "PRODUCT";
						sheet1[plus, 1].Style = XLST_NALOG1;
						sheet1[plus, 1].Value = "";
						range = new XLCellRange(plus, plus, 0, 1);
						sheet1.MergedCells.Add(range);
						sheet1.Rows[plus].Height = 1800;

						plus = plus + 1;

						sheet1[plus, 0].Style = XLST_NALOG1;
						sheet1[plus, 0].Value = "PACKAGE";
						sheet1[plus, 1].Style = XLST_NALOG1;
						sheet1[plus, 1].Value = "";
						range = new XLCellRange(plus, plus, 0, 1);
						sheet1.MergedCells.Add(range);
						sheet1.Rows[plus].Height = 540;


						plus = plus + 1;
						sheet1[plus, 0].Style = XLST_NALOG1;
						sheet1[plus, 0].Value = "LABEL TYPE";
						sheet1[plus, 1].Style = XLST_NALOG1;
						sheet1[plus, 1].Value = "";
						range = new XLCellRange(plus, plus, 0, 1);
						sheet1.MergedCells.Add(range);
						sheet1.Rows[plus].Height = 1160;


						plus = plus + 1;
						sheet1[plus, 0].Style = XLST_NALOG1;
						sheet1[plus, 0].Value = "BOTTLE/CAN IN CASE";
						sheet1[plus, 1].Style = XLST_NALOG1;
						sheet1[plus, 1].Value = "";
						range = new XLCellRange(plus, plus, 0, 1);
						sheet1.MergedCells.Add(range);
						sheet1.Rows[plus].Height = 600;


						plus = plus + 1;
						sheet1[plus, 0].Style = XLST_NALOG1;
						sheet1[plus, 0].Value = "SCHEDULED CASES";
						sheet1[plus, 1].Style = XLST_NALOG1;
						sheet1[plus, 1].Value = "";
						range = new XLCellRange(plus, plus, 0, 1);
						sheet1.MergedCells.Add(range);
						sheet1.Rows[plus].Height = 800;


						plus = plus + 1;
						sheet1[plus, 0].Style = XLST_NALOG1;
						sheet1[plus, 0].Value = "SCHEDULED TIME";
						sheet1[plus, 1].Style = XLST_NALOG1;
						sheet1[plus, 1].Value = "";
						range = new XLCellRange(plus, plus, 0, 1);
						sheet1.MergedCells.Add(range);
						sheet1.Rows[plus].Height = 540;


						var XLST_NALOG2 = XLST_NALOG1.Clone();
						XLST_NALOG2.Font = new System.Drawing.Font("Arial", 6f, FontStyle.Regular);

						// Row 12 splits into two captions, RAW MATERIALS in column 0 and TOTAL RM
						// in column 1, and each cell gets its own small-font clone.
						plus = plus + 1;
						sheet1[plus, 0].Style = XLST_NALOG2;
						sheet1[plus, 0].Value = "RAW MATERIALS";
						XLST_NALOG2 = XLST_NALOG1.Clone();
						XLST_NALOG2.Font = new System.Drawing.Font("Arial", 6f, FontStyle.Regular);

						sheet1[plus, 1].Style = XLST_NALOG2;
						sheet1[plus, 1].Value = "TOTAL RM";

						plus = plus + 1;
						// The shared text and number styles are cloned before their alignment and
						// format change, so other users of EpH_StylesUNI keep the originals.
						var XLST_REGULAR_T = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T.Clone();

						XLST_REGULAR_T.AlignHorz = XLAlignHorzEnum.Left;
						XLST_REGULAR_T.AlignVert = XLAlignVertEnum.Center;
						var XLST_REGULAR_N = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N.Clone();
						XLST_REGULAR_N.AlignHorz = XLAlignHorzEnum.Right;
						XLST_REGULAR_N.AlignVert = XLAlignVertEnum.Center;
						XLST_REGULAR_N.Format = "#######0.#######";

						#region Raw Materials

						// Each row of Tables[3] is one raw material, written from row 13 down. The
						// product loop later walks the same table in the same order, so each raw
						// material's row lines up across all columns.
						foreach (DataRow dr in exportEvents.EpH_DS.Tables[3].Rows)
						{
							VELIKO = dr["veliko"].AspToBoolean();
							// Styles are objects held by the cells, so cloning per row lets this
							// row's font size change without changing rows already written.
							XLST_REGULAR_T = XLST_REGULAR_T.Clone();
							XLST_REGULAR_N = XLST_REGULAR_N.Clone();
							if (VELIKO)
							{
								XLST_REGULAR_T.Font = new System.Drawing.Font("Arial", 14f, FontStyle.Regular);
								XLST_REGULAR_N.Font = new System.Drawing.Font("Arial", 14f, FontStyle.Regular);
							}
							else
							{
								XLST_REGULAR_T.Font = new System.Drawing.Font("Arial", 9f, FontStyle.Regular);
								XLST_REGULAR_N.Font = new System.Drawing.Font("Arial", 9f, FontStyle.Regular);
							}

							sheet1[plus, 0].Style = XLST_REGULAR_T;
							sheet1[plus, 0].Value = dr["naziv_sirovina"].ToString();
							sheet1[plus, 1].Style = (XLST_REGULAR_N);
							// Zero shows as an empty cell. Other values drop trailing zeros, so
							// 2.500 becomes "2.5" and 3.000 becomes "3", and a trailing dot is
							// trimmed as well.
							sheet1[plus, 1].Value = dr["total"].AspToDecimal() == 0
								? ""
								: dr["total"].AspToDecimal().ToString("#######0.#######").TrimEnd('.');

							plus = plus + 1;
						}
						#endregion

						VELIKO = false;
						// Row 6 is where each product column starts its own values, matching the
						// label rows beside it.
						plus = 6;

						// This copy serves as a lookup of quantities keyed by product line,
						// article and raw material for the raw-material cells of each product
						// column.
						DataTable tableZaSortiranje = exportEvents.EpH_DS.Tables[4].Copy();

						// s_igcfk_stavka keeps the fk_stavka of the last product row processed,
						// and the shift block below filters Tables[5] by that last value.
						int s_igcfk_stavka = 0;
						decimal deklarisana_kolicina = 0;
						int s_igcfk_sirovina = 0;


						int s_igcfk_stavka_fk_PL = 0;
						string naziv_PL = "";


						// poject is the first column of the current product-line group in row 5,
						// and over keeps the row of the last large-font raw material written.
						int poject = 2;
						int n = 0;


						int provera = 0;
						int over = 0;


						XLStyle XLST_ZAGLAVLJE = GetHeaderStyle(dddd, c1XLBook);

						// Each row of Tables[2] fills column dddd. Its values go into rows 6 to 11
						// and its raw-material quantities into rows 13 onward, after which dddd
						// moves one column right.
						foreach (DataRow dr in exportEvents.EpH_DS.Tables[2].Rows)
						{
							// The first row always starts a group unless its fk_PL is 0, since the
							// tracker starts at 0. Any later change of fk_PL from one row to the
							// next starts a new header.
							if (s_igcfk_stavka_fk_PL != dr["fk_PL"].AspToInt32())
							{
								s_igcfk_stavka_fk_PL = dr["fk_PL"].AspToInt32();
								try
								{
									// If Tables[0] has no row for this product line, First throws
									// and the header is left blank.
									naziv_PL = exportEvents.EpH_DS.Tables[0].AsEnumerable()
										.Where(
											x => x["fk_PL"].AspToInt32() == s_igcfk_stavka_fk_PL)
										.First()
										["naziv_PL"]
										.ToString();
								}
								catch
								{
									naziv_PL = "";
								}
								sheet1[poc, dddd].Style = XLST_ZAGLAVLJE;
								sheet1[poc, dddd].Value = naziv_PL.ToString();


								// When a new group starts after column 2, the previous group's
								// header is merged over columns poject to dddd-1. For example,
								// fk_PL values 1, 1, 2 in columns 2, 3, 4 merge columns 2 to 3 at
								// column 4, then poject becomes 4.
								if (dddd > 2)
								{
									range = new XLCellRange(poc, poc, poject, dddd - 1);
									sheet1.MergedCells.Add(range);
									for (int i1 = poject; i1 <= dddd - 1; i1++)
									{
										sheet1[poc, i1].Style = XLST_ZAGLAVLJE;
									}


									poject = dddd;
								}
							}


							sheet1[plus, (dddd)].Style = XLST_NALOG1;
							sheet1[plus, (dddd)].Value = dr["naziv_artikal"].ToString();


							plus = plus + 1;
							var XLST_NALOG2A = XLST_NALOG1.Clone();
							XLST_NALOG2A.Font = new System.Drawing.Font("Arial", 10f, FontStyle.Regular);

							sheet1[plus, (dddd)].Style = XLST_NALOG2A;
							sheet1[plus, (dddd)].Value = dr["litraza"].ToString();


							plus = plus + 1;
							sheet1[plus, (dddd)].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER;
							sheet1[plus, (dddd)].Value = dr["label_type"].ToString();


							plus = plus + 1;
							var XLST_NALOG3 = XLST_NALOG1.Clone();
							XLST_NALOG3.Font = new System.Drawing.Font("Arial", 14f, FontStyle.Regular);
							sheet1[plus, dddd].Style = XLST_NALOG3;
							sheet1[plus, (dddd)].Value = dr["kom_u_pak"].AspToDecimal().AspDecimalString(0);

							plus = plus + 1;
							var XLST_NALOG4 = XLST_NALOG1.Clone();
							XLST_NALOG4.Font = new System.Drawing.Font("Arial", 14f, FontStyle.Bold);
							XLST_NALOG4.Format = "#######0.#######";

							sheet1[plus, dddd].Style = XLST_NALOG4;
							sheet1[plus, (dddd)].Value = dr["kolicina"].AspToDecimal() == 0
								? ""
								: dr["kolicina"].AspToDecimal().ToString("#######0.#######").TrimEnd('.');


							plus = plus + 1;
							var XLST_NALOG5 = XLST_NALOG1.Clone();
							XLST_NALOG5.Font = new System.Drawing.Font("Arial", 9f, FontStyle.Regular);

							sheet1[plus, dddd].Style = XLST_NALOG5;
							sheet1[plus, (dddd)].Value = dr["vreme_od_s"].ToString();

							// Skipping two rows passes row 12, the RAW MATERIALS caption row, so
							// the quantities start at row 13, level with the raw-material names.
							plus = plus + 2;


							s_igcfk_stavka = dr["fk_stavka"].AspToInt32();
							deklarisana_kolicina = 0;
							// For every raw material, the quantity comes from the lookup copy
							// matching this row's product line, article and raw material; with no
							// match, the quantity is 0 and the cell stays empty.
							foreach (DataRow dr2 in exportEvents.EpH_DS.Tables[3].Rows)
							{
								s_igcfk_sirovina = dr2["fk_sirovina"].AspToInt32();
								VELIKO = dr2["veliko"].AspToBoolean();


								try
								{
									deklarisana_kolicina = tableZaSortiranje.AsEnumerable()
										.Where(
											x => x["fk_PL"].AspToInt32() == s_igcfk_stavka_fk_PL
												&& x["fk_artikal"].AspToInt32() == dr["fk_artikal"].AspToInt32()
												&& x["fk_sirovina"].AspToInt32() == s_igcfk_sirovina)
										.First()
										["kolicina"]
										.AspToDecimal();
								}
								catch
								{
									deklarisana_kolicina = 0;
								}

								var XLST_NALOG6 = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N.Clone();

								XLST_NALOG6.Font = new System.Drawing.Font("Arial", 11f, FontStyle.Regular);
								XLST_NALOG6.Format = "#######0.#######";
								XLST_NALOG6.AlignHorz = XLAlignHorzEnum.Right;
								XLST_NALOG6.AlignVert = XLAlignVertEnum.Center;
								if (VELIKO)
								{
									// Only the last large-font row written is kept, so a later
									// product column overwrites what an earlier one stored.
									over = plus;
									XLST_NALOG6.Font = new System.Drawing.Font("Arial", 14f, FontStyle.Regular);
								}

								sheet1[plus, dddd].Style = XLST_NALOG6;
								sheet1[plus, dddd].Value = deklarisana_kolicina.AspToDecimal() == 0
									? ""
									: deklarisana_kolicina.AspToDecimal().ToString("#######0.#######").TrimEnd('.');
								plus = plus + 1;
							}
							// Holds the row just after the last raw-material row, the point where
							// the later sections start; it stays 0 if Tables[2] has no rows.
							over500 = plus;


							plus = 6;
							dddd = dddd + 1;
						}

						// When a large-font material exists, its row is set to 600 and each row
						// after it up to the last raw-material row to 400. For example, materials
						// in rows 13 to 17 with the marked one at 15 give row 15 a height of 600
						// and rows 16 and 17 a height of 400.
						if (over > 0) sheet1.Rows[over].Height = 600;
						for (int i = over + 1; over > 0 && i < over500; i++)
						{
							sheet1.Rows[i].Height = 400;
						}





						// The loop merges a group only when the next one starts, so the last group
						// is merged here, from poject to the last used column.
						if (dddd > 2)
						{
							range = new XLCellRange(poc, poc, poject, dddd - 1);
							sheet1.MergedCells.Add(range);
							for (int i1 = poject; i1 <= dddd - 1; i1++)
							{
								sheet1[poc, i1].Style = XLST_ZAGLAVLJE;
							}
						}

						sheet1.Rows[poc].Height = 600;

						var XLST_NALOG22 = XLST_NALOG1.Clone();

						XLST_NALOG22.Font = (new System.Drawing.Font("Arial", 18f, FontStyle.Bold));
						// The title spans rows 1 to 2 and columns 1 to dddd-3. With five product
						// columns, dddd ends at 7, so columns 1 to 4 are merged.
						sheet1[1, 1].Style = (XLST_NALOG22);
						sheet1[1, 1].Value = "PRODUCTION SCHEDULE";

						range = new XLCellRange(1, 2, 1, dddd - 3);
						sheet1.MergedCells.Add(range);



						XLST_NALOG22 = XLST_NALOG1.Clone();

						XLST_NALOG22.Font = (new System.Drawing.Font("Arial", 12f, FontStyle.Regular));
						sheet1[3, 1].Style = (XLST_NALOG22);
						// Gives the weekday name and the short date, formatted by the current
						// culture.
						sheet1[3, 1].Value = date.Date.DayOfWeek + ", " + date.Date.ToShortDateString();
						range = new XLCellRange(3, 3, 1, dddd - 3);
						sheet1.MergedCells.Add(range);

						// The column count covers the two label columns plus one per product row.
						var brojKolona = dddd;

						// The syrup section starts one row below the last raw-material row, and
						// its header is merged across every used column.
						plus = over500;
						plus = plus + 1;

						sheet1[plus, 0].Style = XLST_ZAGLAVLJE;
						sheet1[plus, 0].Value = "SYRUP SCHEDULE";
						range = new XLCellRange(plus, plus, 0, brojKolona - 1);
						sheet1.MergedCells.Add(range);
						for (int i1 = 0; i1 <= brojKolona - 1; i1++)
						{
							sheet1[plus, i1].Style = XLST_ZAGLAVLJE;
						}

						sheet1.Rows[plus].Height = 600;

						plus = plus + 1;



						/******SMENE*****/
						var brojSmena = (exportEvents.EpH_DS.Tables[1].Rows.Count);
						// Columns are shared evenly among the shifts by integer division. If
						// Tables[1] has no rows, this divides by zero and the outer catch reports
						// the error.
						var sirA = Math.Abs(brojKolona / brojSmena).AspToInt32();
						var sirOst = brojKolona - sirA * brojSmena;

						var cnt = 0;

						// Each shift gets a block of 21 rows, from prvi through zadnji, under its
						// header.
						int prvi = plus + 1;
						int zadnji = plus + 1 + 20;
						var xxx = 1;

						var lista = new List<DataRow>();

						foreach (DataRow drsmena in exportEvents.EpH_DS.Tables[1].Rows)
						{
							brojSmena = brojSmena - 1;
							// xxx is 1 for every shift but the last, so each earlier shift spans
							// sirA columns and the last spans sirA+1. For example, 7 columns and 3
							// shifts give sirA 2 and ranges 0-1, 2-3 and 4-6.
							if (brojSmena == 0) xxx = 0;
							sheet1[plus, cnt].Style = XLST_ZAGLAVLJE;
							sheet1[plus, cnt].Value = drsmena["naziv_smena"].ToString();

							range = new XLCellRange(plus, plus, cnt, cnt + (sirA - xxx));
							sheet1.MergedCells.Add(range);
							for (int i1 = cnt; i1 <= cnt + (sirA - xxx); i1++)
							{
								sheet1[plus, i1].Style = XLST_ZAGLAVLJE;
							}

							try
							{

								// The entries for this shift are the Tables[5] rows whose
								// igcfk_smena matches the shift's pk_smena and whose fk_stavka
								// equals the value kept from the last product row.
								lista = exportEvents.EpH_DS.Tables[5]
										.AsEnumerable()
										.Where(x => x["igcfk_smena"].AspToInt32() == drsmena["pk_smena"].AspToInt32() &&
															x["fk_stavka"].AspToInt32() == s_igcfk_stavka)
										.ToList()
										;
							}
							catch
							{
								lista = new List<DataRow>();
							}


							// The whole block under this shift is first given the plain text style
							// and emptied.
							for (int i1 = prvi; i1 < zadnji + 1; i1++)
							{
								for (int i2 = cnt; i2 <= cnt + (sirA - xxx); i2++)
								{
									sheet1[i1, i2].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T;
									sheet1[i1, i2].Value = "";
								}
							}

							var pomf = prvi;
							// Each Opis value goes one per row into the shift's first column,
							// starting at prvi.
							foreach (DataRow drz in lista)
							{
								sheet1[pomf, cnt].Value = drz["Opis"].ToString();
								pomf = pomf + 1;
							}

							cnt = cnt + sirA;
						}


						sheet1.Rows[plus].Height = 600;

						// The product-line section starts just below the 21-row shift block and
						// uses the same even split of columns.
						plus = zadnji;
						plus = plus + 1;

						var brojPL = exportEvents.EpH_DS.Tables[0].Rows.Count;
						// The same even split applies to the rows of Tables[0]; an empty table
						// divides by zero here as well. This section only writes headers and empty
						// styled cells.
						var PLA = Math.Abs(brojKolona / brojPL).AspToInt32();
						var PLOst = brojKolona - PLA * brojPL;

						cnt = 0;

						prvi = plus + 1;
						zadnji = plus + 1 + 20;
						xxx = 1;


						foreach (DataRow drpl in exportEvents.EpH_DS.Tables[0].Rows)
						{
							brojPL = brojPL - 1;
							if (brojPL == 0) xxx = 0;
							sheet1[plus, cnt].Style = XLST_ZAGLAVLJE;
							sheet1[plus, cnt].Value = drpl["naziv_PL"].ToString();

							range = new XLCellRange(plus, plus, cnt, cnt + (PLA - xxx));
							sheet1.MergedCells.Add(range);
							for (int i1 = cnt; i1 <= cnt + (PLA - xxx); i1++)
							{
								sheet1[plus, i1].Style = XLST_ZAGLAVLJE;
							}

							for (int i1 = prvi; i1 < zadnji + 1; i1++)
							{
								for (int i2 = cnt; i2 <= cnt + (PLA - xxx); i2++)
								{
									sheet1[i1, i2].Style = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T;
									sheet1[i1, i2].Value = "";
								}
							}
							cnt = cnt + PLA;
						}

						sheet1.Rows[plus].Height = 600;





						// These captions go in the second-to-last used column, which is never
						// below column 0 because the column count starts at 2.
						sheet1[0, brojKolona - 2].Value = "Oznaka: ";
						sheet1[1, brojKolona - 2].Value = "Verzija :";
						sheet1[2, brojKolona - 2].Value = "Kopija :";
						sheet1[3, brojKolona - 2].Value = "Strana :";

						// These print settings give two black-and-white copies in portrait,
						// centred horizontally, with no side margins.
						XLPrintSettings xlps = c1XLBook.Sheets[0].PrintSettings;
						// set the paper size, landscape, etc
						xlps.BlackAndWhite = true;
						xlps.Copies = 2;




						xlps.MarginTop = 1;
						xlps.MarginBottom = 1;
						xlps.MarginLeft = 0;
						xlps.MarginRight = 0;
						xlps.Landscape = false;
						xlps.CenterHorizontal = true;

						// Since opsirnije is true here, the .xlsx extension and filter are the
						// ones used.
						bool opsirnije = true;

						// Three save modes follow: straight to the temp folder with no dialog, a
						// save dialog without opening the file, or the export folder with optional
						// opening.
						if (exportEvents.EpH_BezDialogaDirektnoUtempFolder)
						{
							string tempFolder = Path.GetTempPath();
							string fileExtension = ".xlsx";
							if (!opsirnije)
							{
								fileExtension = ".xls";
							}
							// The file name is the handler's name plus the current time, passed
							// through EpH_RemoveInvalidFilePathCharacters with "_" as the
							// replacement.
							string saveFileName =
								exportEvents.EpH_FILE_NAME + " - " +
								EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_") + fileExtension;

							string execelPutanja = tempFolder + saveFileName;
							try
							{
								c1XLBook.Save(execelPutanja);
								putanjaIzvestaja = execelPutanja;
							}
							catch (Exception ex)
							{
								// The exception message is compared as text; a match shows message
								// 6829 as information, and any other failure shows the raw error.
								// Both return false, and the finally block still raises the stop
								// event.
								if (ex.Message == "Failed to create storage file.")
								{
									PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
									return false;
								}
								PorukaDlg.PrikaziGresku(ex.Message);
								return false;
							}
						}
						else
						{
							// The dialog starts in PUTANJA_ZA_EXPORT and suggests the timestamped
							// file name.
							using (SaveFileDialog saveFile = new SaveFileDialog())
							{
								saveFile.InitialDirectory = PUTANJA_ZA_EXPORT;
								saveFile.FileName = exportEvents.EpH_FILE_NAME + " - " +
																		EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");

								string fileExtension = ".xlsx";
								if (!opsirnije)
								{
									saveFile.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
									fileExtension = ".xls";
								}
								else
								{
									saveFile.Filter = "Excel 2010|*.xlsx";
								}

								saveFile.FilterIndex = 1;
								// In this mode the file is saved through the dialog and never
								// opened. If the user cancels, nothing is saved, but the result is
								// still true, with an empty path.
								if (exportEvents.EpH_BezOtvaranjaExportovanogDokumenta)
								{
									if (saveFile.ShowDialog() == DialogResult.OK)
									{
										try
										{
											c1XLBook.Save(saveFile.FileName);
											putanjaIzvestaja = saveFile.FileName;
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
									}
								}
								else
								{
									if (exportEvents.EpH_OpenExcelAutomatically)
									{
										try
										{
											// No dialog is shown here; the dialog object only
											// supplies its file name, which is joined to
											// PUTANJA_ZA_EXPORT with the extension added, and the
											// saved file is then opened.
											string excelPutanja = PUTANJA_ZA_EXPORT + "\\" + saveFile.FileName + fileExtension;
											c1XLBook.Save(excelPutanja);
											putanjaIzvestaja = excelPutanja;
											BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(excelPutanja);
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
									}
									else
									{
										// After saving through the dialog, the user is asked
										// (message 6915) whether to open the file; a No answer
										// shows a message box built from texts 4 and 4389.
										if (saveFile.ShowDialog() == DialogResult.OK)
										{
											try
											{
												c1XLBook.Save(saveFile.FileName);
												putanjaIzvestaja = saveFile.FileName;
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
											if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
											{
												BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveFile.FileName);
											}
											else
											{
												EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"),
																					true, EpMessageBoxType.Buttons, EpMessageBoxIcon.Information);
											}
										}
									}
								}
							}
						}

						// This is reached after any save branch that did not return, including a
						// cancelled dialog.
						retVal = true;
					}
				}
				catch (Exception ex)
				{
					// Any other exception during the build or save is shown to the user, and the
					// result stays false.
					PorukaDlg.PrikaziGresku(ex.Message);
				}
				finally
				{
					// The stop event is raised on every path, including the early returns, with a
					// true failure flag unless the export finished, together with the saved path
					// or an empty string.
					OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!retVal, putanjaIzvestaja));
				}

				return retVal;
			}

		}
	}
}
