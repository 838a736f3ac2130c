/*
 * Lets the user pick an .xlsx or .xls file and copies the first worksheet into a DataTable of
 * strings. It then uses the first row as column headers and returns the remaining rows under those
 * names. Between the two stages it raises the start-export event, so a handler can supply column
 * types through EpH_DODATNI_PODACI. The stop-export event is raised afterwards in every case. If
 * the dialog is cancelled or the sheet has no rows, the returned table has no columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;

using System.Windows.Forms;
using System.Linq;
using BibliotekaKlasa;
using C1.C1Excel;
using Europos.QR;


namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {
        #region EpH_ExcelExports
        public partial class EpH_ExcelExports : BibliotekaKlasa.IEpH_ExportEventHelper
        {
            /// <summary>
            /// import iz excela
            /// </summary>
            public DataTable EpH_ImportFromExcel()
            {
                DataTable tbl1 = new DataTable();
                DataTable tbl_temp = new DataTable();
                // These two values are reported through the stop-export event, and only the second
                // stage changes them.
                bool import_uspesan = true;
                string import_poruka = "";

                C1XLBook xlbook = new C1XLBook();
                xlbook.CompatibilityMode = CompatibilityMode.Excel2007;
                xlbook.Sheets.Clear();
                OpenFileDialog openFileDialog1 = new OpenFileDialog();

                // The initial directory is set only when an export path is configured.
                if (PUTANJA_ZA_EXPORT != "")
                {
                    openFileDialog1.InitialDirectory = PUTANJA_ZA_EXPORT;
                }

                openFileDialog1.Filter = "Office 2007 (*.xlsx)|*.xlsx|Office 97-03 (*.xls)|*.xls";

                bool ToolStripMenu = openFileDialog1.ShowDialog() == DialogResult.OK;

                if (ToolStripMenu)
                {
                    // A name ending in .xls, such as old.xls, is read as Biff8; any other name,
                    // such as report.xlsx, is read as OpenXml.
                    xlbook.Load(openFileDialog1.FileName, openFileDialog1.FileName.EndsWith(".xls", StringComparison.OrdinalIgnoreCase) ? C1.C1Excel.FileFormat.Biff8 : C1.C1Excel.FileFormat.OpenXml, true);
                    tbl_temp.TableName = "Table1";
                    try
                    {
                        int i = 0;
                        foreach (var item in xlbook.Sheets[0].Columns)
                        {
                            // Every cell is kept as a string under a positional name such as col0
                            // or col1, and the real names come later from the header row.
                            tbl_temp.Columns.Add("col" + i, Type.GetType("System.String"));
                            i += 1;
                        }

                        int j = 0;
                        // j follows the foreach position so that it can index cells by sheet row;
                        // an empty cell stays DBNull.
                        foreach (var item in xlbook.Sheets[0].Rows)
                        {
                            DataRow dr = tbl_temp.NewRow();
                            for (int k = 0; k < xlbook.Sheets[0].Columns.Count; k++)
                            {
                                if (xlbook.Sheets[0][j, k].Value != null)
                                    dr[k] = xlbook.Sheets[0][j, k].Value.ToString();
                            }
                            j += 1;
                            tbl_temp.Rows.Add(dr);
                        }
                    }
                    catch
                    {

                    }
                }

                try
                {

                    if (tbl_temp.Rows.Count > 0)
                    {
                        DataRow dr = tbl_temp.Rows[0];
                        // Clone copies only the schema, so names and types can still be changed
                        // below before any row is added.
                        tbl1 = tbl_temp.Clone();
                        int import_red = 1;
                        int import_columns = 23;
                        EpH_StartExportEventArgs e1 = new EpH_StartExportEventArgs(EXPORT_TYPE, EpH_ExportMethodName, false, null, null, NASLOV_IZVESTAJA, "", new List<string>(), new List<EpH_DGV_Columns_Data>(), DGV, null, import_red, import_columns, new object[0], ",", ",", false, true, false, false);
                        OnEpH_StartExport(new object(), e1);
                        if (e1.EpH_DODATNI_PODACI.Length > 0)
                        {
                            // Element 0 must be a List<Type> with one entry per column ordinal; a
                            // shorter list or any other object throws, which the catch below
                            // records as a failed import.
                            List<Type> import_tips = e1.EpH_DODATNI_PODACI[0] as List<Type>;
                            foreach (DataColumn item in tbl_temp.Columns)
                            {
                                var ime_kolone = dr[item.Ordinal].ToString();
                                // A header such as " Iznos " becomes "iznos"; two equal headers
                                // make this rename throw.
                                tbl1.Columns[item.Ordinal].ColumnName = ime_kolone.ToLower().Trim();
                                tbl1.Columns[item.Ordinal].DataType = import_tips[item.Ordinal];
                            }

                        }
                        else
                        {
                            foreach (DataColumn item in tbl_temp.Columns)
                            {
                                var ime_kolone = dr[item.Ordinal].ToString();
                                tbl1.Columns[item.Ordinal].ColumnName = ime_kolone.ToLower().Trim();
                            }

                        }
                        // Skip(1) drops the header row, and CopyToDataTable converts the strings
                        // to the assigned column types, so a value that can't be converted fails
                        // the import.
                        var query = tbl_temp.AsEnumerable().Skip(1);
                        query.CopyToDataTable(tbl1, LoadOption.OverwriteChanges);
                    }

                }
                catch (Exception ex)
                {
                    import_uspesan = false;
                    import_poruka = ex.Message;
                }
                // The third argument is the failure flag, the negation of import_uspesan.
                OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(true, "", !import_uspesan, import_poruka));
                return tbl1;
            }
        }
        #endregion


    }
}
