/*
 * Lets the user pick an Excel, CSV or text file and turns it into a typed DataTable for event
 * subscribers. Three nested importer classes do this, and they share the folder logic of the outer
 * class. Each importer is set up through SetCurentImport. Its import method then raises
 * EpH_StartImport and shows an OpenFileDialog that starts in the shared folder. It loads the file
 * into a raw table and copies the rows into a second table, whose column types come from the
 * start-event column-type list, else the grid's column value types, else String. Once the dialog
 * has been shown, the run ends by raising EpH_StopImport with a failure flag, error text, the
 * table and the file name. The folder is one static field that any importer's SetCurentImport
 * overwrites for all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using C1.C1Excel;

using BibliotekaKlasa;
using Bas = BazneKlase.BazneFunkcije;

using BibKla = BibliotekaKlasa.EpExtendedMethodes;


using System.ComponentModel;




namespace SolreNo.UI.Stampa
{
	public class EpH_ImportFromAny
	{

		/// <summary>
		/// Builds a header cell style tied to the given book: bold 8-point Arial, black on light
		/// yellow, centred both ways and word-wrapped. It has a double bottom border and thin left,
		/// right and top borders, all in grey (192,192,192).
		/// </summary>
		private static XLStyle GetHeaderStyle(int column, C1XLBook xlbook1)
		{
			XLStyle _ret_style = new XLStyle(xlbook1);
			_ret_style.Font = new Font("Arial", 8, FontStyle.Bold);
			_ret_style.BackColor = Color.LightYellow;
			_ret_style.ForeColor = Color.Black;
			_ret_style.AlignHorz = XLAlignHorzEnum.Center;
			_ret_style.AlignVert = XLAlignVertEnum.Center;
			_ret_style.BorderBottom = XLLineStyleEnum.Double;
			_ret_style.BorderLeft = XLLineStyleEnum.Thin;
			_ret_style.BorderRight = XLLineStyleEnum.Thin;
			_ret_style.BorderTop = XLLineStyleEnum.Thin;
			_ret_style.WordWrap = true;
			_ret_style.BorderColorBottom = _ret_style.BorderColorTop = _ret_style.BorderColorRight = _ret_style.BorderColorLeft = Color.FromArgb(192, 192, 192);
			return _ret_style;
		}





		#region  PUTANJA_ZA_IMPORT
		private static string CHECK_BULLET = "■";
		private static string CHECK_MARK = "✔";
		/// <summary>
		/// Mozete zadati putanju u kojoj se nalaze fajlovi za import
		/// </summary>
		[Category("Contoso : Properties")]
		[Description("Piutanja sa koje se uzimaju fajlovi za import")]
		[Browsable(true)]
		private static string xPUTANJA_ZA_IMPORT = "";
		/// <summary>
		/// Runs Get_PUTANJA_ZA_IMPORT on every read, so each read can touch the file system and
		/// even change the stored folder. The import methods read it twice, once for the check and
		/// once for the assignment.
		/// </summary>
		private static string PUTANJA_ZA_IMPORT
		{
			get
			{
				return Get_PUTANJA_ZA_IMPORT();
			}
		}
		/// <summary>
		/// Resolves the shared import folder: a blank stored value becomes the user's Personal
		/// (Documents) folder, and a missing folder is created. If creation throws, the stored
		/// value is replaced by the Personal folder, so a path set through SetCurentImport is lost
		/// for later reads until it is set again. Any other exception is swallowed and the stored
		/// value is returned as it is.
		/// </summary>
		private static string Get_PUTANJA_ZA_IMPORT()
		{
			try
			{
				if (xPUTANJA_ZA_IMPORT.EpH_IsNullOrWhiteSpace())
				{
					xPUTANJA_ZA_IMPORT = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				}
				if (!Directory.Exists(xPUTANJA_ZA_IMPORT))
				{
					try
					{
						Directory.CreateDirectory(xPUTANJA_ZA_IMPORT);
					}
					catch
					{
						xPUTANJA_ZA_IMPORT = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					}
				}
			}
			catch
			{
			}
			return xPUTANJA_ZA_IMPORT;
		}

		#endregion

		#region  NASLOV_IZVESTAJA
		private static string NASLOV_IZVESTAJA
		{
			get
			{
				return Get_NASLOV_IZVESTAJA();
			}
		}
		/// <summary>
		/// Returns the caption of the last form in Application.OpenForms. With no open forms, Last
		/// throws, the exception is swallowed and the empty string is returned.
		/// </summary>
		private static string Get_NASLOV_IZVESTAJA()
		{
			string _name = "";
			try
			{
				_name = Application.OpenForms.Cast<Form>().Last().Text;
			}
			catch
			{
			}
			return _name;
		}


		#endregion
		/// <summary>
		/// Excel importer: takes the first table produced by Europos.Excel.ImportExcel, uses its
		/// first row as the header and passes a retyped copy to EpH_StopImport subscribers.
		/// </summary>
		public class EpH_ExcelImports : BibliotekaKlasa.IEpH_ImportEventHelper
		{
			/// <summary>
			/// Returns false when the dialog is cancelled, the load reports an error, or the
			/// retyping or row copy throws; otherwise it returns true. The stop event at the end
			/// carries the opposite of this value as its failure flag.
			/// </summary>
			public bool EpH_ImportFromExcel_UNI()
			{
				bool _ret = true;
				DataSet _ds = new DataSet();
				DataTable dtClear = new DataTable();
				DataTable _excel_dt = new DataTable();
				C1XLBook xlbook1 = new C1XLBook() { CompatibilityMode = CompatibilityMode.Excel2007 };

				xlbook1.Sheets.Clear();

				// The column-type list starts empty and the grid is the one stored by
				// SetCurentImport. After the handlers run, EpH_COLUMNS_TYPES and EpH_DGV are read
				// back from this same args object to choose column types, so whatever the handlers
				// leave there decides the typing below.
				BibliotekaKlasa.EpH_StartImportEventArgs epH_StartImport_ea = new BibliotekaKlasa.EpH_StartImportEventArgs(IMPORT_TYPE, EpH_ImportMethodName, false, null, null, DGV, new List<BibliotekaKlasa.EpDataTypes>(), new object[] { }, ",", ",", false);
				OnEpH_StartImport(new object(), epH_StartImport_ea);

				OpenFileDialog file = new OpenFileDialog();
				if (PUTANJA_ZA_IMPORT != "")
				{
					file.InitialDirectory = PUTANJA_ZA_IMPORT;
				}
				file.Filter = "Office 2007 (*.xlsx)|*.xlsx|Office 97-03 (*.xls)|*.xls";
				// Only OK counts as a choice. Cancel, or closing the dialog, goes to the else
				// branch, which fails the run with message 3645.
				bool _unete_podloge = file.ShowDialog() == DialogResult.OK;
				string _error = "";
				string _import_file_name = "";   // file which has been imported
				bool DA_NASTAVIM = true;
				if (_unete_podloge)
				{

					try
					{
						_excel_dt = GetTableFromExcelFile(file, ref _error);

						// A null table means loading failed. The run is marked failed only when
						// non-blank error text came back, so a blank message leaves _ret true; the
						// copy is still skipped and subscribers get an empty table.
						if (_excel_dt == null)
						{
							DA_NASTAVIM = false;
							if (!_error.EpH_IsNullOrWhiteSpace())
							{
								_ret = false;
							}
						}
						if (DA_NASTAVIM)
						{
							try
							{

								_import_file_name = file.FileName;
							}
							catch
							{
							}
							try
							{
								// Row 0 of the loaded table is the header. Each column of both
								// tables is renamed to its row-0 text, lowercased and trimmed, so
								// a cell " Iznos " names the column "iznos". Two headers that
								// match after this make the rename throw, and the catch below
								// turns that into a failed import. With an empty loaded table
								// nothing is renamed and dtClear stays the column-less new table.
								if (_excel_dt.Rows.Count > 0)
								{
									DataRow _dr = _excel_dt.Rows[0];
									dtClear = _excel_dt.Clone();

									// First choice is a non-empty column-type list from the start
									// event, matched by column position. If the list is shorter
									// than the table, GetDataType throws for the extra columns,
									// and those columns fall back to String here.
									if (epH_StartImport_ea.EpH_COLUMNS_TYPES.Count > 0)
									{
										foreach (DataColumn dc in _excel_dt.Columns)
										{
											string _name = _dr[dc.Ordinal].ToString();
											dtClear.Columns[dc.Ordinal].ColumnName = dc.ColumnName = _name.ToLower().Trim();
											try
											{
												var _type = GetDataType(dc.Ordinal, epH_StartImport_ea.EpH_COLUMNS_TYPES);
												dtClear.Columns[dc.Ordinal].DataType = _type;
											}
											catch
											{
												dtClear.Columns[dc.Ordinal].DataType = typeof(String);
											}
										}
									}
									else if (epH_StartImport_ea.EpH_DGV != null)
									{
										// Second choice is the value type of each grid column,
										// matched by position; a column beyond the grid's column
										// count throws in the indexer and becomes String. If the
										// grid has no columns, nothing is renamed or retyped and
										// the loaded names and types stay. The header row is still
										// skipped below.
										if (epH_StartImport_ea.EpH_DGV.Columns.Count > 0)
										{
											foreach (DataColumn dc in _excel_dt.Columns)
											{
												string _name = _dr[dc.Ordinal].ToString();
												dtClear.Columns[dc.Ordinal].ColumnName = dc.ColumnName = _name.ToLower().Trim();
												try
												{
													var _type = epH_StartImport_ea.EpH_DGV.Columns[dc.Ordinal].ValueType;
													dtClear.Columns[dc.Ordinal].DataType = _type;
												}
												catch
												{
													dtClear.Columns[dc.Ordinal].DataType = typeof(String);
												}
											}
										}
									}
									else
									{
										// When no types are supplied and there is no grid, every
										// column is renamed from the header and typed as String.
										foreach (DataColumn dc in _excel_dt.Columns)
										{
											string _name = _dr[dc.Ordinal].ToString();
											dtClear.Columns[dc.Ordinal].ColumnName = dc.ColumnName = _name.ToLower().Trim();
											dtClear.Columns[dc.Ordinal].DataType = typeof(String);
										}
									}
								}
								// Skips the header row and copies each remaining row by ItemArray,
								// so values are converted to the chosen column types as they are
								// added. A cell that does not convert, such as "abc" in an Int32
								// column, throws and the run fails; dtClear keeps only the rows
								// added before it.
								var tmp = from dr in _excel_dt.AsEnumerable()
										  .Skip(1)
										  select dr;

								foreach (var _dr in tmp)
								{
									DataRow _dr_clear = dtClear.NewRow();
									_dr_clear.ItemArray = _dr.ItemArray;
									dtClear.Rows.Add(_dr_clear);
								}

								_ret = true;

							}
							catch (Exception ex)
							{
								// Errors build up one per line in _error, which subscribers
								// receive in the stop event.
								_error = _error + ex.Message + "\n";
								_ret = false;
							}
						}
					}
					catch (Exception ex)
					{
						_ret = false;
						_error = _error + ex.Message + "\n";
					}
				}
				else
				{
					_ret = false;
					_error = _error + Bas.dajTextPoruke("3645") + "\n";
				}

				// EpH_StopImport 
				OnEpH_StopImport(new object(), new BibliotekaKlasa.EpH_StopImportEventArgs(!_ret, _error, _ds, dtClear, _import_file_name));
				// The stop event above passed !_ret as its failure flag and _ds as created, with
				// no tables, so the data reaches subscribers only as dtClear.
				return _ret;
			}

			/// <summary>
			/// Loads the file through the static Europos.Excel.ImportExcel loader and returns a
			/// copy of the first table of its SetPodaciExcel result. It returns null with error
			/// text when loading fails or throws. It returns an empty table with no error when
			/// loading succeeds but yields no tables.
			/// </summary>
			private System.Data.DataTable GetTableFromExcelFile(OpenFileDialog file, ref string error)
			{
				DataTable _dt = new DataTable();
				bool _unet_excel = false;
				try
				{
					// Version 2 is chosen only for names ending in lowercase ".xlsx", because
					// EndsWith is case-sensitive here: "a.xlsx" gives 2, while "A.XLSX" and any
					// ".xls" file give 1.
					int _excel_ver = file.FileName.EndsWith(".xlsx") ? 2 : 1;
					// The assignment inside the condition records success before SetPodaciExcel is
					// read. If reading it then throws, the empty table is returned as a success.
					if (_unet_excel = Europos.Excel.ImportExcel.UcitavanjeExcela(file.FileName, _excel_ver))
					{
						if (Europos.Excel.ImportExcel.SetPodaciExcel != null)
						{
							if (Europos.Excel.ImportExcel.SetPodaciExcel.Tables.Count > 0)
							{
								_dt = Europos.Excel.ImportExcel.SetPodaciExcel.Tables[0].Copy();
							}
						}
					}
				}
				catch
				{
				}

				if (!_unet_excel)
				{
					// When KoristiSe is set, the error text is replaced by message 6031 instead of
					// being appended to; otherwise message 3645 is appended.
					if (Europos.Excel.ImportExcel.KoristiSe)
					{
						error = Bas.dajTextPoruke("6031") + "\n";
					}
					else
					{
						error = error + Bas.dajTextPoruke("3645") + "\n";
					}
					_dt = null;
				}

				return _dt;
			}




			/// <summary>
			/// Raised once per run after the dialog step. The raise helpers in this class call a
			/// handler only when one is attached.
			/// </summary>
			public event BibliotekaKlasa.EpH_StopImportEventHandler EpH_StopImport;
			public void OnEpH_StopImport(object sender, BibliotekaKlasa.EpH_StopImportEventArgs e)
			{
				if (EpH_StopImport != null)
				{
					EpH_StopImport(sender, e);
				}
			}




			/// <summary>
			/// Raised before the file dialog opens, so handlers run ahead of any file access and
			/// can prepare the args object read afterwards.
			/// </summary>
			public event BibliotekaKlasa.EpH_StartImportEventHandler EpH_StartImport;
			public void OnEpH_StartImport(object sender, BibliotekaKlasa.EpH_StartImportEventArgs e)
			{
				if (EpH_StartImport != null)
				{
					EpH_StartImport(sender, e);
				}
			}

			#region IImport Members

			/// <summary>
			/// These values are set only through SetCurentImport. Until it is called they are NONE
			/// and empty strings, and DGV is null.
			/// </summary>
			public BibliotekaKlasa.EpH_ImportType IMPORT_TYPE
			{
				get
				{
					return iMPORT_TYPE;
				}
			}

			public string EpH_ImportMethodName
			{
				get
				{
					return epH_ImportMethodName;
				}
			}

			public string USER_DEFINED_IMPORT_PATH
			{
				get
				{
					return uSER_DEFINED_IMPORT_PATH;
				}
			}

			/// <summary>
			/// Call this before the import method, because the start-event args are built from
			/// these values. A non-blank path is written into the outer class's static folder
			/// field, which changes the starting folder for all three importer classes. A blank
			/// path leaves the previously stored folder in place.
			/// </summary>
			public void SetCurentImport(BibliotekaKlasa.EpH_ImportType importType, string importName, System.Windows.Forms.DataGridView dgv, string user_defined_import_path)
			{
				iMPORT_TYPE = importType;
				epH_ImportMethodName = importName;
				dGV = dgv;
				uSER_DEFINED_IMPORT_PATH = user_defined_import_path;
				Set_USER_DEFINED_IMPORT_PATH();
			}
			private void Set_USER_DEFINED_IMPORT_PATH()
			{
				try
				{
					if (!uSER_DEFINED_IMPORT_PATH.EpH_IsNullOrWhiteSpace())
					{
						xPUTANJA_ZA_IMPORT = uSER_DEFINED_IMPORT_PATH;
					}
				}
				catch
				{
				}
			}

			public event BibliotekaKlasa.EpH_InitImportTotalEventHandler EpH_InitImportTotal;
			public void OnEpH_InitImportTotal(object sender, BibliotekaKlasa.EpH_InitImportTotalEventArgs e)
			{
				if (EpH_InitImportTotal != null)
				{
					EpH_InitImportTotal(sender, e);
				}
			}

			/// <summary>
			/// Maps the enum value at the column's position to a CLR type; STRING and any unlisted
			/// value give String. The list lookup is outside the try, so a position past the end of
			/// the list throws to the caller, which types that column as String.
			/// </summary>
			private System.Type GetDataType(int columnIndex, List<BibliotekaKlasa.EpDataTypes> types)
			{
				System.Type _type = typeof(System.String);
				BibliotekaKlasa.EpDataTypes _myType = types[columnIndex];
				try
				{
					switch (_myType)
					{
						case BibliotekaKlasa.EpDataTypes.INT_16:
							_type = typeof(System.Int16);
							break;
						case BibliotekaKlasa.EpDataTypes.INT_32:
							_type = typeof(System.Int32);
							break;
						case BibliotekaKlasa.EpDataTypes.INT_64:
							_type = typeof(System.Int64);
							break;
						case BibliotekaKlasa.EpDataTypes.DECIMAL:
							_type = typeof(System.Decimal);
							break;
						case BibliotekaKlasa.EpDataTypes.DATE:
							_type = typeof(System.DateTime);
							break;
						case BibliotekaKlasa.EpDataTypes.STRING:
							_type = typeof(System.String);
							break;
						default:
							_type = typeof(System.String);
							break;
					}
				}
				catch
				{
				}
				return _type;
			}

			private System.Windows.Forms.DataGridView dGV = null;
			public System.Windows.Forms.DataGridView DGV
			{
				get { return dGV; }
			}


			private BibliotekaKlasa.EpH_ImportType iMPORT_TYPE = BibliotekaKlasa.EpH_ImportType.NONE;
			private string epH_ImportMethodName = "";
			private string uSER_DEFINED_IMPORT_PATH = "";

			#endregion
		}

		/// <summary>
		/// CSV importer: same flow as the Excel importer, but the file is parsed here line by line.
		/// The header line becomes the column names during parsing, so no row is skipped and no
		/// column is renamed during retyping.
		/// </summary>
		public class EpH_CSVImports : BibliotekaKlasa.IEpH_ImportEventHelper
		{
			public bool EpH_ImportFromCSV_UNI()
			{
				bool _ret = true;
				DataSet _ds = new DataSet();
				DataTable dtClear = new DataTable();
				DataTable _fromcsv_dt = new DataTable();

				BibliotekaKlasa.EpH_StartImportEventArgs epH_StartImport_ea = new BibliotekaKlasa.EpH_StartImportEventArgs(IMPORT_TYPE, EpH_ImportMethodName, false, null, null, DGV, new List<BibliotekaKlasa.EpDataTypes>(), new object[] { }, ",", ",", false);
				OnEpH_StartImport(new object(), epH_StartImport_ea);

				OpenFileDialog file = new OpenFileDialog();
				if (PUTANJA_ZA_IMPORT != "")
				{
					file.InitialDirectory = PUTANJA_ZA_IMPORT;
				}
				file.Filter = "CSV (*.csv)|*.csv";
				bool _unete_podloge = file.ShowDialog() == DialogResult.OK;
				string _error = "";
				string _import_file_name = "";   // file which has been imported
				bool DA_NASTAVIM = true;
				if (_unete_podloge)
				{

					try
					{
						_fromcsv_dt = GetTableFromCSVFile(file, ref _error);

						if (_fromcsv_dt == null)
						{
							DA_NASTAVIM = false;
							if (!_error.EpH_IsNullOrWhiteSpace())
							{
								_ret = false;
							}
						}
						if (DA_NASTAVIM)
						{
							try
							{

								_import_file_name = file.FileName;
							}
							catch
							{
							}
							try
							{
								// Types follow the same order as in the Excel importer:
								// column-type list, then grid value types by position, then
								// String. Column names from the header line are kept unchanged,
								// including their case.
								if (_fromcsv_dt.Rows.Count > 0)
								{
									dtClear = _fromcsv_dt.Clone();

									if (epH_StartImport_ea.EpH_COLUMNS_TYPES.Count > 0)
									{
										foreach (DataColumn dc in _fromcsv_dt.Columns)
										{
											try
											{
												var _type = GetDataType(dc.Ordinal, epH_StartImport_ea.EpH_COLUMNS_TYPES);
												dtClear.Columns[dc.Ordinal].DataType = _type;
											}
											catch
											{
												dtClear.Columns[dc.Ordinal].DataType = typeof(String);
											}
										}
									}
									else if (epH_StartImport_ea.EpH_DGV != null)
									{
										if (epH_StartImport_ea.EpH_DGV.Columns.Count > 0)
										{
											foreach (DataColumn dc in _fromcsv_dt.Columns)
											{
												try
												{
													var _type = epH_StartImport_ea.EpH_DGV.Columns[dc.Ordinal].ValueType;
													dtClear.Columns[dc.Ordinal].DataType = _type;
												}
												catch
												{
													dtClear.Columns[dc.Ordinal].DataType = typeof(String);
												}
											}
										}
									}
									else
									{
										foreach (DataColumn dc in _fromcsv_dt.Columns)
										{
											dtClear.Columns[dc.Ordinal].DataType = typeof(String);
										}
									}
								}
								// Every parsed row is data, since the header line never became a
								// row. A value that fails to convert to its column type fails the
								// whole run, as in the Excel importer.
								foreach (DataRow _dr in _fromcsv_dt.Rows)
								{
									DataRow _dr_clear = dtClear.NewRow();
									_dr_clear.ItemArray = _dr.ItemArray;
									dtClear.Rows.Add(_dr_clear);
								}

								_ret = true;

							}
							catch (Exception ex)
							{
								_error = _error + ex.Message + "\n";
								_ret = false;
							}
						}
					}
					catch (Exception ex)
					{
						_ret = false;
						_error = _error + ex.Message + "\n";
					}
				}
				else
				{
					_ret = false;
					_error = _error + Bas.dajTextPoruke("3645") + "\n";
				}

				// EpH_StopImport 
				OnEpH_StopImport(new object(), new BibliotekaKlasa.EpH_StopImportEventArgs(!_ret, _error, _ds, dtClear, _import_file_name));
				return _ret;

			}

			/// <summary>
			/// Lazy iterator: the file is opened when enumeration starts and closed when
			/// enumeration ends or the enumerator is disposed. Each enumeration opens the file
			/// again, so GetTableFromCSVFile reads it twice, once for First and once for Skip(1).
			/// </summary>
			static IEnumerable<string> ReadAsLines(string filename)
		    {
		        using (StreamReader reader = new StreamReader(filename))
		        {
		            while (!reader.EndOfStream)
		                yield return reader.ReadLine();

					yield break;
		        }
		    }



			/// <summary>
			/// Parses the file as comma-separated text with no quote handling: quotes are removed
			/// through EpH_ToStringReplaceChar and every comma splits, so a quoted "a,b" becomes
			/// two fields. Any exception, such as First throwing on an empty file, yields null and
			/// appends message 3645.
			/// </summary>
			private System.Data.DataTable GetTableFromCSVFile(OpenFileDialog file, ref string error)
			{
				DataTable _dt = new DataTable();
				bool _unet_csv = false;
				try
				{
					IEnumerable<string> slajnovi = ReadAsLines(file.FileName);

					DataTable tmp = new DataTable();
					var prvi_slajn = slajnovi.First();


					var _kol = prvi_slajn.Split(',');
					foreach (var _col in _kol)
					{
						var _kolona = _col.EpH_ToStringReplaceChar("\"", "");
							// Columns.Add gives a blank name a default, then the rename sets blank
							// or whitespace names to "kolona_" plus the column's index. For
							// example, header "id,,naziv" gives id, kolona_1, naziv. An exactly
							// repeated header name throws in Columns.Add and fails the whole
							// parse.
							tmp.Columns.Add(_kolona);
							tmp.Columns[tmp.Columns.Count-1].ColumnName = _kolona.EpH_IsNullOrWhiteSpace() ? "kolona_" + (tmp.Columns.Count - 1).ToString() : _kolona;
						
					}
					
					var tmp2 = slajnovi.Skip(1);

					foreach (var _sl in tmp2)
					{
						var _slajn = _sl.EpH_ToStringReplaceChar("\"", "");
						// Each data line has its quotes removed and is split on commas into string
						// values. With header "a,b,c", the line "1,2" leaves c as DBNull, while
						// "1,2,3,4" makes Rows.Add throw and the whole parse returns null.
						DataRow dr = tmp.Rows.Add(_slajn.Split(','));
					}

					// tmp cannot be null at this point, so reaching it always counts as success.
					if (tmp != null)
					{
						_dt = tmp.Copy();
						_unet_csv = true;
					}

				}
				catch
				{
				}

				if (!_unet_csv)
				{
					error = error + Bas.dajTextPoruke("3645") + "\n";
					_dt = null;
				}

				return _dt;
			}




			/// <summary>
			/// Same mapping as the Excel importer's GetDataType, including the out-of-range throw
			/// that the caller turns into String.
			/// </summary>
			private System.Type GetDataType(int columnIndex, List<BibliotekaKlasa.EpDataTypes> types)
			{
				System.Type _type = typeof(System.String);
				BibliotekaKlasa.EpDataTypes _myType = types[columnIndex];
				try
				{
					switch (_myType)
					{
						case BibliotekaKlasa.EpDataTypes.INT_16:
							_type = typeof(System.Int16);
							break;
						case BibliotekaKlasa.EpDataTypes.INT_32:
							_type = typeof(System.Int32);
							break;
						case BibliotekaKlasa.EpDataTypes.INT_64:
							_type = typeof(System.Int64);
							break;
						case BibliotekaKlasa.EpDataTypes.DECIMAL:
							_type = typeof(System.Decimal);
							break;
						case BibliotekaKlasa.EpDataTypes.DATE:
							_type = typeof(System.DateTime);
							break;
						case BibliotekaKlasa.EpDataTypes.STRING:
							_type = typeof(System.String);
							break;
						default:
							_type = typeof(System.String);
							break;
					}
				}
				catch
				{
				}
				return _type;
			}





			/// <summary>
			/// Raised once per run after the dialog step, with the failure flag, accumulated
			/// errors, the typed table and the chosen file name.
			/// </summary>
			public event BibliotekaKlasa.EpH_StopImportEventHandler EpH_StopImport;
			public void OnEpH_StopImport(object sender, BibliotekaKlasa.EpH_StopImportEventArgs e)
			{
				if (EpH_StopImport != null)
				{
					EpH_StopImport(sender, e);
				}
			}




			public event BibliotekaKlasa.EpH_StartImportEventHandler EpH_StartImport;
			public void OnEpH_StartImport(object sender, BibliotekaKlasa.EpH_StartImportEventArgs e)
			{
				if (EpH_StartImport != null)
				{
					EpH_StartImport(sender, e);
				}
			}

			#region IImport Members

			public BibliotekaKlasa.EpH_ImportType IMPORT_TYPE
			{
				get
				{
					return iMPORT_TYPE;
				}
			}

			public string EpH_ImportMethodName
			{
				get
				{
					return epH_ImportMethodName;
				}
			}

			public string USER_DEFINED_IMPORT_PATH
			{
				get
				{
					return uSER_DEFINED_IMPORT_PATH;
				}
			}

			/// <summary>
			/// Same rules as the Excel importer: call before importing. A non-blank path overwrites
			/// the shared static folder used by all three importers.
			/// </summary>
			public void SetCurentImport(BibliotekaKlasa.EpH_ImportType importType, string importName, System.Windows.Forms.DataGridView dgv, string user_defined_import_path)
			{
				iMPORT_TYPE = importType;
				epH_ImportMethodName = importName;
				dGV = dgv;
				uSER_DEFINED_IMPORT_PATH = user_defined_import_path;
				Set_USER_DEFINED_IMPORT_PATH();
			}
			private void Set_USER_DEFINED_IMPORT_PATH()
			{
				try
				{
					if (!uSER_DEFINED_IMPORT_PATH.EpH_IsNullOrWhiteSpace())
					{
						xPUTANJA_ZA_IMPORT = uSER_DEFINED_IMPORT_PATH;
					}
				}
				catch
				{
				}
			}

			public event BibliotekaKlasa.EpH_InitImportTotalEventHandler EpH_InitImportTotal;
			public void OnEpH_InitImportTotal(object sender, BibliotekaKlasa.EpH_InitImportTotalEventArgs e)
			{
				if (EpH_InitImportTotal != null)
				{
					EpH_InitImportTotal(sender, e);
				}
			}

			private System.Windows.Forms.DataGridView dGV = null;
			public System.Windows.Forms.DataGridView DGV
			{
				get { return dGV; }
			}


			private BibliotekaKlasa.EpH_ImportType iMPORT_TYPE = BibliotekaKlasa.EpH_ImportType.NONE;
			private string epH_ImportMethodName = "";
			private string uSER_DEFINED_IMPORT_PATH = "";

			#endregion
		}
		
		/// <summary>
		/// Text importer: the same as the CSV importer apart from the dialog filter. Lines are
		/// still split on commas, whatever the file's extension.
		/// </summary>
		public class EpH_TxTImports : BibliotekaKlasa.IEpH_ImportEventHelper
		{
			public bool EpH_ImportFromTxT_UNI()
			{
				bool _ret = true;
				DataSet _ds = new DataSet();
				DataTable dtClear = new DataTable();
				DataTable _fromtxt_dt = new DataTable();

				BibliotekaKlasa.EpH_StartImportEventArgs epH_StartImport_ea = new BibliotekaKlasa.EpH_StartImportEventArgs(IMPORT_TYPE, EpH_ImportMethodName, false, null, null, DGV, new List<BibliotekaKlasa.EpDataTypes>(), new object[] { }, ",", ",", false);
				OnEpH_StartImport(new object(), epH_StartImport_ea);

				OpenFileDialog file = new OpenFileDialog();
				if (PUTANJA_ZA_IMPORT != "")
				{
					file.InitialDirectory = PUTANJA_ZA_IMPORT;
				}
				// The All files option lets any file through, but GetTableFromTxTFile still treats
				// it as comma-separated text with a header line.
				file.Filter = "Txt files (*.txt)|*.txt|All files (*.*)|*.*";
				bool _unete_podloge = file.ShowDialog() == DialogResult.OK;
				string _error = "";
				string _import_file_name = "";   // file which has been imported
				bool DA_NASTAVIM = true;
				if (_unete_podloge)
				{

					try
					{
						_fromtxt_dt = GetTableFromTxTFile(file, ref _error);

						if (_fromtxt_dt == null)
						{
							DA_NASTAVIM = false;
							if (!_error.EpH_IsNullOrWhiteSpace())
							{
								_ret = false;
							}
						}
						if (DA_NASTAVIM)
						{
							try
							{

								_import_file_name = file.FileName;
							}
							catch
							{
							}
							try
							{
								// Same typing and copy rules as the CSV importer; an empty parsed
								// table leaves dtClear with no columns.
								if (_fromtxt_dt.Rows.Count > 0)
								{
									dtClear = _fromtxt_dt.Clone();

									if (epH_StartImport_ea.EpH_COLUMNS_TYPES.Count > 0)
									{
										foreach (DataColumn dc in _fromtxt_dt.Columns)
										{
											try
											{
												var _type = GetDataType(dc.Ordinal, epH_StartImport_ea.EpH_COLUMNS_TYPES);
												dtClear.Columns[dc.Ordinal].DataType = _type;
											}
											catch
											{
												dtClear.Columns[dc.Ordinal].DataType = typeof(String);
											}
										}
									}
									else if (epH_StartImport_ea.EpH_DGV != null)
									{
										if (epH_StartImport_ea.EpH_DGV.Columns.Count > 0)
										{
											foreach (DataColumn dc in _fromtxt_dt.Columns)
											{
												try
												{
													var _type = epH_StartImport_ea.EpH_DGV.Columns[dc.Ordinal].ValueType;
													dtClear.Columns[dc.Ordinal].DataType = _type;
												}
												catch
												{
													dtClear.Columns[dc.Ordinal].DataType = typeof(String);
												}
											}
										}
									}
									else
									{
										foreach (DataColumn dc in _fromtxt_dt.Columns)
										{
											dtClear.Columns[dc.Ordinal].DataType = typeof(String);
										}
									}
								}
								foreach (DataRow _dr in _fromtxt_dt.Rows)
								{
									DataRow _dr_clear = dtClear.NewRow();
									_dr_clear.ItemArray = _dr.ItemArray;
									dtClear.Rows.Add(_dr_clear);
								}

								_ret = true;

							}
							catch (Exception ex)
							{
								_error = _error + ex.Message + "\n";
								_ret = false;
							}
						}
					}
					catch (Exception ex)
					{
						_ret = false;
						_error = _error + ex.Message + "\n";
					}
				}
				else
				{
					_ret = false;
					_error = _error + Bas.dajTextPoruke("3645") + "\n";
				}

				// EpH_StopImport 
				OnEpH_StopImport(new object(), new BibliotekaKlasa.EpH_StopImportEventArgs(!_ret, _error, _ds, dtClear, _import_file_name));
				return _ret;

			}

			/// <summary>
			/// Same lazy reader as in the CSV importer; the file is opened once per enumeration.
			/// </summary>
			static IEnumerable<string> ReadAsLines(string filename)
			{
				using (StreamReader reader = new StreamReader(filename))
				{
					while (!reader.EndOfStream)
						yield return reader.ReadLine();
				}
			}



			/// <summary>
			/// Same parsing as GetTableFromCSVFile. The header line becomes column names, with
			/// blanks named "kolona_" plus the index, quotes are stripped and lines are split on
			/// commas. Any exception returns null with message 3645.
			/// </summary>
			private System.Data.DataTable GetTableFromTxTFile(OpenFileDialog file, ref string error)
			{
				DataTable _dt = new DataTable();
				bool _unet_txt = false;
				try
				{
					IEnumerable<string> slajnovi = ReadAsLines(file.FileName);

					DataTable tmp = new DataTable();
					var prvi_slajn = slajnovi.First();


					var _kol = prvi_slajn.Split(',');
					foreach (var _col in _kol)
					{
						var _kolona = _col.EpH_ToStringReplaceChar("\"", "");
						tmp.Columns.Add(_kolona);
						tmp.Columns[tmp.Columns.Count - 1].ColumnName = _kolona.EpH_IsNullOrWhiteSpace() ? "kolona_" + (tmp.Columns.Count - 1).ToString() : _kolona;

					}

					var tmp2 = slajnovi.Skip(1);

					foreach (var _sl in tmp2)
					{
						var _slajn = _sl.EpH_ToStringReplaceChar("\"", "");
						DataRow dr = tmp.Rows.Add(_slajn.Split(','));
					}

					if (tmp != null)
					{
						_dt = tmp.Copy();
						_unet_txt = true;
					}

				}
				catch
				{
				}

				if (!_unet_txt)
				{
					error = error + Bas.dajTextPoruke("3645") + "\n";
					_dt = null;
				}

				return _dt;
			}




			/// <summary>
			/// Same enum-to-type mapping as the other importers; a position past the end of the
			/// list throws to the caller.
			/// </summary>
			private System.Type GetDataType(int columnIndex, List<BibliotekaKlasa.EpDataTypes> types)
			{
				System.Type _type = typeof(System.String);
				BibliotekaKlasa.EpDataTypes _myType = types[columnIndex];
				try
				{
					switch (_myType)
					{
						case BibliotekaKlasa.EpDataTypes.INT_16:
							_type = typeof(System.Int16);
							break;
						case BibliotekaKlasa.EpDataTypes.INT_32:
							_type = typeof(System.Int32);
							break;
						case BibliotekaKlasa.EpDataTypes.INT_64:
							_type = typeof(System.Int64);
							break;
						case BibliotekaKlasa.EpDataTypes.DECIMAL:
							_type = typeof(System.Decimal);
							break;
						case BibliotekaKlasa.EpDataTypes.DATE:
							_type = typeof(System.DateTime);
							break;
						case BibliotekaKlasa.EpDataTypes.STRING:
							_type = typeof(System.String);
							break;
						default:
							_type = typeof(System.String);
							break;
					}
				}
				catch
				{
				}
				return _type;
			}





			/// <summary>
			/// Raised once per run after the dialog step, carrying the failure flag, accumulated
			/// error text, the typed table and the chosen file name.
			/// </summary>
			public event BibliotekaKlasa.EpH_StopImportEventHandler EpH_StopImport;
			public void OnEpH_StopImport(object sender, BibliotekaKlasa.EpH_StopImportEventArgs e)
			{
				if (EpH_StopImport != null)
				{
					EpH_StopImport(sender, e);
				}
			}




			public event BibliotekaKlasa.EpH_StartImportEventHandler EpH_StartImport;
			public void OnEpH_StartImport(object sender, BibliotekaKlasa.EpH_StartImportEventArgs e)
			{
				if (EpH_StartImport != null)
				{
					EpH_StartImport(sender, e);
				}
			}

			#region IImport Members

			public BibliotekaKlasa.EpH_ImportType IMPORT_TYPE
			{
				get
				{
					return iMPORT_TYPE;
				}
			}

			public string EpH_ImportMethodName
			{
				get
				{
					return epH_ImportMethodName;
				}
			}

			public string USER_DEFINED_IMPORT_PATH
			{
				get
				{
					return uSER_DEFINED_IMPORT_PATH;
				}
			}

			/// <summary>
			/// Call before EpH_ImportFromTxT_UNI. A non-blank path also moves the starting folder
			/// for the Excel and CSV importers, since the folder field is shared.
			/// </summary>
			public void SetCurentImport(BibliotekaKlasa.EpH_ImportType importType, string importName, System.Windows.Forms.DataGridView dgv, string user_defined_import_path)
			{
				iMPORT_TYPE = importType;
				epH_ImportMethodName = importName;
				dGV = dgv;
				uSER_DEFINED_IMPORT_PATH = user_defined_import_path;
				Set_USER_DEFINED_IMPORT_PATH();
			}
			private void Set_USER_DEFINED_IMPORT_PATH()
			{
				try
				{
					if (!uSER_DEFINED_IMPORT_PATH.EpH_IsNullOrWhiteSpace())
					{
						xPUTANJA_ZA_IMPORT = uSER_DEFINED_IMPORT_PATH;
					}
				}
				catch
				{
				}
			}

			public event BibliotekaKlasa.EpH_InitImportTotalEventHandler EpH_InitImportTotal;
			public void OnEpH_InitImportTotal(object sender, BibliotekaKlasa.EpH_InitImportTotalEventArgs e)
			{
				if (EpH_InitImportTotal != null)
				{
					EpH_InitImportTotal(sender, e);
				}
			}

			private System.Windows.Forms.DataGridView dGV = null;
			public System.Windows.Forms.DataGridView DGV
			{
				get { return dGV; }
			}


			private BibliotekaKlasa.EpH_ImportType iMPORT_TYPE = BibliotekaKlasa.EpH_ImportType.NONE;
			private string epH_ImportMethodName = "";
			private string uSER_DEFINED_IMPORT_PATH = "";

			#endregion
		}
	}
}
