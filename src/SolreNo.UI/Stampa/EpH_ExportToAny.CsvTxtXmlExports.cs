/*
 * Exports the visible contents of a DataGridView to CSV, TXT or XML files. Each exporter is first
 * given its grid, export type, name and optional folder through SetCurentExport. Its export method
 * then builds start-event arguments and lets EpH_StartExport handlers adjust them. It asks the
 * user for a target file, writes the file and raises EpH_StopExport from a finally block on every
 * call. CSV and TXT write the same delimited layout through one shared quoting routine, while XML
 * copies the grid's bound DataTable, keeps only the visible bound columns and writes it through a
 * DataSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;
using System.Text;
using BibliotekaKlasa;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {


        #region EpH_CSVExports
            public partial class EpH_CSVExports : IEpH_ExportEventHelper
            {

                #region EpH_ExportCSV_UNI_DGV()

                /// <summary>
                /// exports the visible columns of the dgv into a csv file
                /// </summary>
                /// <returns></returns>
                public bool EpH_ExportCSV_UNI_DGV()
                {
                    // Stays false unless the file was fully written. It is both the return value
                    // and, negated, the failure flag of the stop event, so a cancelled dialog, a
                    // missing grid or any exception all report failure.
                    bool is_Uspesno = false;
                    // Nothing in this method assigns it, so the stop event raised below carries an
                    // empty message on every path.
                    string PorukaZaIspis = "";
                    try
                    {
                        // The arguments start with the stored export type, method name and current
                        // grid, and start handlers may replace any of them. From here on the
                        // method reads the grid, file name and separator back from these
                        // arguments, not from its own fields.
                        EpH_StartExportEventArgs ess = new EpH_StartExportEventArgs(
                                                                                                                EXPORT_TYPE,
                                                                                                                EpH_ExportMethodName,
                                                                                                                false,
                                                                                                                null,
                                                                                                                null,
                                                                                                                "",
                                                                                                                "",
                                                                                                                new List<string>(),
                                                                                                                new List<EpH_DGV_Columns_Data>(),
                                                                                                                DGV,
                                                                                                                null,
                                                                                                                0, 0,
                                                                                                                new object[] { },
                                                                                                                ",",
                                                                                                                ",",
                                                                                                                false, true,
                                                                                                                false, false
                                                                                                                );

                        // Handlers run synchronously before any dialog opens. With none attached,
                        // the arguments keep the values set just above.
                        OnEpH_StartExport(new object(), ess);

                        // A null grid, whether never set or cleared by a start handler, skips the
                        // dialog and ends with a false result and a failure stop event.
                        if (ess.EpH_DGV != null)
                        {
                            string file_nazi = "";

                            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                            saveFileDialog1.InitialDirectory = EpH_ExportToAny.PUTANJA_ZA_EXPORT;
                            saveFileDialog1.Filter = @"CSV (*.csv)|*.csv";
                            // The suggested name is the handler-supplied file name, " - " and a
                            // dd.MM.yyyy HH:mm:ss timestamp with invalid path characters replaced
                            // by "_". If EpH_FILE_NAME is null, Trim throws and the outer catch
                            // shows the error instead of the dialog.
                            saveFileDialog1.FileName = ess.EpH_FILE_NAME.Trim() + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_") + ".csv";

                            // Only OK continues. Cancelling returns false, and the finally block
                            // still raises the stop event.
                            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // The existing file is removed before writing. If the delete fails
                                // with an IOException, only its message is shown and the export
                                // goes on, so the write below then either overwrites the file or
                                // throws into the outer catch.
                                if (File.Exists(saveFileDialog1.FileName))
                                {
                                    try
                                    {
                                        File.Delete(saveFileDialog1.FileName);
                                    }
                                    catch (IOException io)
                                    {
                                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(io.Message);

                                    }
                                }
                                StringBuilder sb = new StringBuilder();

                                // A start handler may blank the separator, so this falls back to a
                                // comma rather than joining fields with nothing.
                                if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(ess.EpH_CSV_Separator))
                                {
                                    ess.EpH_CSV_Separator = ",";
                                }
                                // Only visible columns are taken, in the Columns collection's
                                // index order and not the on-screen display order. The row filter
                                // below uses the same visibility test, so header and data fields
                                // stay aligned.
                                var headers =
                                  ess.EpH_DGV.Columns.Cast<DataGridViewColumn>()
                                   .Where(p => p.Visible == true);
                                // A blank header becomes an empty field. Each header is quoted by
                                // EpH_CsvEscape when it contains the separator, a quote or a line
                                // break.
                                sb.AppendLine(String.Join(ess.EpH_CSV_Separator,
                                   headers.Select(column => EpH_CsvEscape(EpExtendedMethodes.EpH_IsNullOrWhiteSpace(column.HeaderText) ? "" : column.HeaderText, ess.EpH_CSV_Separator)).ToArray()));

                                // Every row in Rows is written, including the grid's new-row line
                                // when it is shown. Cells without values produce a line made only
                                // of separators.
                                foreach (DataGridViewRow row in ess.EpH_DGV.Rows)
                                {

                                    // Cells are enumerated by column index and filtered by their
                                    // column's visibility, so they match the header order above.
                                    IEnumerable<DataGridViewCell> cells =
                                              row.Cells.Cast<DataGridViewCell>().Where(p => p.OwningColumn.Visible == true);


                                    // Null values become empty fields, and other values are turned
                                    // into text with their own ToString under the current culture.
                                    // For example, the decimal 1234.5 becomes "1234,5" under a
                                    // comma-decimal culture, which contains the "," separator and
                                    // is therefore written quoted as "1234,5" with the quotes.
                                    sb.AppendLine(String.Join(ess.EpH_CSV_Separator,
                                       cells.Select(cell => EpH_CsvEscape(
                                                              cell.Value == null
                                                              ? "" : cell.Value + "", ess.EpH_CSV_Separator)).ToArray()));
                                }

                                // Encoding.UTF8 makes WriteAllText write a byte-order mark before
                                // the text. The whole file is built in memory first, so nothing is
                                // written if row formatting throws.
                                File.WriteAllText(saveFileDialog1.FileName, sb.ToString(), System.Text.Encoding.UTF8);
                                is_Uspesno = true;
                            }
                        }
                    }
                    catch (Exception pg)
                    {
                        // Any exception from building the arguments through writing the file ends
                        // here. Its message is shown to the user and the result stays false.
                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(pg.Message);

                    }
                    finally
                    {
                        // Runs after success, cancel and error alike. The first argument is true
                        // when the export did not complete.
                        OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!is_Uspesno, PorukaZaIspis));
                    }

                    return is_Uspesno;
                }
                #endregion EpH_ExportCSV_UNI_DGV()

                /// <summary>
                /// Applies the usual CSV quoting. A field containing the separator, a double quote,
                /// CR or LF is wrapped in quotes with inner quotes doubled, and any other field is
                /// returned unchanged. For example, He said "hi" becomes "He said ""hi""" with the
                /// outer quotes. The separator may be several characters long, and callers pass ""
                /// instead of null values.
                /// </summary>
                internal static string EpH_CsvEscape(string value, string separator)
                {
                    if (value.Contains(separator) || value.Contains("\"") || value.Contains("\r") || value.Contains("\n"))
                    {
                        // Quotes are doubled before the wrapping quotes are added, so the added
                        // quotes are never doubled themselves.
                        return "\"" + value.Replace("\"", "\"\"") + "\"";
                    }
                    return value;
                }

                #region DGV

                /// <summary>
                /// Returns the grid stored by SetCurentExport. The export methods pass it into the
                /// start arguments as the default grid.
                /// </summary>
                public DataGridView DGV
                {
                    get { return dGV; }
                }

                #endregion DGV

                #region Current_EventHelper_ExportEvents

                #region StopExportOccured

                /// <summary>
                ///  Occurs when exort stops
                /// </summary>  
                public event EpH_StopExportEventHandler EpH_StopExport
                {
                    // Handlers added here are the ones OnEpH_StopExport invokes.
                    add { fl += value; }
                    remove { fl -= value; }
                }
                /// <summary>
                /// Invokes the handlers added through EpH_StopExport. When none were added, the
                /// call returns without any effect.
                /// </summary>
                public void OnEpH_StopExport(object sender, EpH_StopExportEventArgs e)
                {
                    if (fl != null)
                    {
                        fl(sender, e);
                    }
                }

                #endregion StopExportOccured

                #region StartExportOccured

                /// <summary>
                ///  Occurs when exort starts
                /// </summary>  
                public event EpH_StartExportEventHandler EpH_StartExport
                {
                    add { fm += value; }
                    remove { fm -= value; }
                }
                /// <summary>
                /// Invokes the start handlers with the caller's arguments object, so changes a
                /// handler makes to it are seen by the export method afterward.
                /// </summary>
                public void OnEpH_StartExport(object sender, EpH_StartExportEventArgs e)
                {
                    if (fm != null)
                    {
                        fm(sender, e);
                    }
                }

                #endregion StartExportOccured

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
                /// Must be called before an export, because the export methods read the grid, type
                /// and name stored here. The fields are assigned before
                /// Set_USER_DEFINED_EXPORT_PATH runs, so that method sees the new path.
                /// </summary>
                public void SetCurentExport(EpH_ExportType exportType, string exportName, DataGridView dgv, string user_defined_export_path)
                {
                    eXPORT_TYPE = exportType;
                    epH_ExportMethodName = exportName;
                    dGV = dgv;
                    uSER_DEFINED_EXPORT_PATH = user_defined_export_path;

                    Set_USER_DEFINED_EXPORT_PATH();
                }
                /// <summary>
                /// A non-blank path replaces xPUTANJA_ZA_EXPORT, which is reached through the
                /// EpH_ExportToAny type and so is shared by every exporter. A blank or null path
                /// leaves the earlier value in place, and any exception here is swallowed.
                /// </summary>
                private void Set_USER_DEFINED_EXPORT_PATH()
                {
                    try
                    {
                        if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(uSER_DEFINED_EXPORT_PATH))
                        {
                            EpH_ExportToAny.xPUTANJA_ZA_EXPORT = uSER_DEFINED_EXPORT_PATH;
                        }
                    }
                    catch
                    {
                    }
                }

                #endregion Current_EventHelper_ExportEvents

                #region BackUP_ProgressBarEvents

                #region InitExportTotalOccured

                /// <summary>
                ///  Occurs when exort is initializing
                /// </summary>  
                public event EpH_InitExportTotalEventHandler EpH_InitExportTotal
                {
                    add { fn += value; }
                    remove { fn -= value; }
                }
                /// <summary>
                /// Invokes the handlers added through EpH_InitExportTotal. When none were added,
                /// the call returns without any effect.
                /// </summary>
                public void OnEpH_InitExportTotal(object sender, EpH_InitExportTotalEventArgs e)
                {
                    if (fn != null)
                    {
                        fn(sender, e);
                    }
                }

                #endregion InitExportTotalOccured

                #endregion BackUP_ProgressBarEvents
            }
        #endregion EpH_CSVExports

        #region EpH_TxTExports
            /// <summary>
            /// Produces the same layout as the CSV exporter, but takes its separator from
            /// EpH_TxT_Separator and offers a .txt file. It keeps its own field-backed events and
            /// state, so handlers and settings on one exporter do not reach the other.
            /// </summary>
            public class
                  EpH_TxTExports : IEpH_ExportEventHelper
            {
                #region  EpH_TxTExports()

                public EpH_TxTExports()
                {
                }
                #endregion  EpH_TxTExports()

                #region EpH_ExportTxt_UNI_DGV()

                /// <summary>
                /// exports the visible columns of the dgv into a txt file
                /// </summary>
                /// <returns></returns>
                public bool EpH_ExportTxT_UNI_DGV()
                {
                    // False until the text file is written. It is the return value and, negated,
                    // the stop event's failure flag.
                    bool is_Uspesno = false;
                    string PorukaZaIspis = "";
                    try
                    {
                        // Built the same way as in the CSV exporter. Here the method later reads
                        // EpH_TxT_Separator, so a start handler that wants another delimiter must
                        // set that property.
                        EpH_StartExportEventArgs ess = new EpH_StartExportEventArgs(
                                                                                                                EXPORT_TYPE,
                                                                                                                EpH_ExportMethodName,
                                                                                                                false,
                                                                                                                null,
                                                                                                                null,
                                                                                                                "",
                                                                                                                "",
                                                                                                                new List<string>(),
                                                                                                                new List<EpH_DGV_Columns_Data>(),
                                                                                                                DGV,
                                                                                                                null,
                                                                                                                0, 0,
                                                                                                                new object[] { },
                                                                                                                ",",
                                                                                                                ",",
                                                                                                                false, true,
                                                                                                                false, false
                                                                                                                );

                        // A start handler can clear EpH_DGV to stop the export before the dialog
                        // opens.
                        OnEpH_StartExport(new object(), ess);

                        if (ess.EpH_DGV != null)
                        {
                            string file_nazi = "";

                            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                            saveFileDialog1.InitialDirectory = EpH_ExportToAny.PUTANJA_ZA_EXPORT;
                            saveFileDialog1.Filter = @"TXT (*.txt)|*.txt";
                            // The suggested file name is formed as in the CSV exporter, but with a
                            // .txt extension. A null EpH_FILE_NAME throws into the outer catch.
                            saveFileDialog1.FileName = ess.EpH_FILE_NAME.Trim() + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_") + ".txt";

                            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {


                                // The existing file is deleted first. An IOException from the
                                // delete is only shown, and the write below still runs.
                                if (File.Exists(saveFileDialog1.FileName))
                                {
                                    try
                                    {
                                        File.Delete(saveFileDialog1.FileName);
                                    }
                                    catch (IOException io)
                                    {
                                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(io.Message);

                                    }
                                }
                                StringBuilder sb = new StringBuilder();

                                // Falls back to a comma when a handler left the TXT separator
                                // blank.
                                if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(ess.EpH_TxT_Separator))
                                {
                                    ess.EpH_TxT_Separator = ",";
                                }
                                var headers =
                                  ess.EpH_DGV.Columns.Cast<DataGridViewColumn>()
                                   .Where(p => p.Visible == true);
                                // Uses the CSV quoting with the TXT separator. With a tab
                                // separator, for example, a value containing a tab is wrapped in
                                // quotes, while a value containing a comma is left as it is.
                                sb.AppendLine(String.Join(ess.EpH_TxT_Separator,
                                   headers.Select(column => EpH_CSVExports.EpH_CsvEscape(EpExtendedMethodes.EpH_IsNullOrWhiteSpace(column.HeaderText) ? "" : column.HeaderText, ess.EpH_TxT_Separator)).ToArray()));

                                foreach (DataGridViewRow row in ess.EpH_DGV.Rows)
                                {

                                    IEnumerable<DataGridViewCell> cells =
                                              row.Cells.Cast<DataGridViewCell>().Where(p => p.OwningColumn.Visible == true);


                                    // Null cells become empty fields. Cells come from visible
                                    // columns in index order, matching the header line.
                                    sb.AppendLine(String.Join(ess.EpH_TxT_Separator,
                                       cells.Select(cell => EpH_CSVExports.EpH_CsvEscape(
                                                              cell.Value == null
                                                              ? "" : cell.Value + "", ess.EpH_TxT_Separator)).ToArray()));
                                }

                                // Written as UTF-8 with a byte-order mark, like the CSV output.
                                File.WriteAllText(saveFileDialog1.FileName, sb.ToString(), System.Text.Encoding.UTF8);
                                is_Uspesno = true;
                            }
                        }
                    }
                    catch (Exception pg)
                    {
                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(pg.Message);

                    }
                    finally
                    {
                        // Raised on every path through the method, with true as the first argument
                        // when no file was written.
                        OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!is_Uspesno, PorukaZaIspis));
                    }

                    return is_Uspesno;
                }
                #endregion EpH_ExportTxt_UNI_DGV()

                #region DGV

                /// <summary>
                /// Null until SetCurentExport runs. An export started before that returns false,
                /// unless a start handler supplies a grid.
                /// </summary>
                private DataGridView dGV = null;
                public DataGridView DGV
                {
                    get { return dGV; }
                }

                #endregion DGV

                #region Current_EventHelper_ExportEvents

                #region StopExportOccured

                /// <summary>
                ///  Occurs when exort stops
                /// </summary>  
                public event EpH_StopExportEventHandler EpH_StopExport;
                /// <summary>
                /// Invokes the stop handlers only when at least one is attached.
                /// </summary>
                public void OnEpH_StopExport(object sender, EpH_StopExportEventArgs e)
                {
                    if (EpH_StopExport != null)
                    {
                        EpH_StopExport(sender, e);
                    }
                }

                #endregion StopExportOccured

                #region StartExportOccured

                /// <summary>
                ///  Occurs when exort starts
                /// </summary>  
                public event EpH_StartExportEventHandler EpH_StartExport;
                /// <summary>
                /// Handlers receive the live arguments object and may change the grid, file name or
                /// separator before the export reads them.
                /// </summary>
                public void OnEpH_StartExport(object sender, EpH_StartExportEventArgs e)
                {
                    if (EpH_StartExport != null)
                    {
                        EpH_StartExport(sender, e);
                    }
                }

                #endregion StartExportOccured

                /// <summary>
                /// Remains None until SetCurentExport assigns a type.
                /// </summary>
                EpH_ExportType eXPORT_TYPE = EpH_ExportType.None;

                public EpH_ExportType EXPORT_TYPE
                {
                    get { return eXPORT_TYPE; }
                }

                string epH_ExportMethodName = "";

                public string EpH_ExportMethodName
                {
                    get { return epH_ExportMethodName; }
                }
                string uSER_DEFINED_EXPORT_PATH = "";

                public string USER_DEFINED_EXPORT_PATH
                {
                    get { return uSER_DEFINED_EXPORT_PATH; }
                }

                /// <summary>
                /// Stores everything the TXT export reads. It must be called before
                /// EpH_ExportTxT_UNI_DGV, and a non-blank path also updates the shared export
                /// folder.
                /// </summary>
                public void SetCurentExport(EpH_ExportType exportType, string exportName, DataGridView dgv, string user_defined_export_path)
                {
                    eXPORT_TYPE = exportType;
                    epH_ExportMethodName = exportName;
                    dGV = dgv;
                    uSER_DEFINED_EXPORT_PATH = user_defined_export_path;
                    Set_USER_DEFINED_EXPORT_PATH();
                }
                /// <summary>
                /// Only a non-blank path overwrites the shared folder value, and any exception is
                /// swallowed.
                /// </summary>
                private void Set_USER_DEFINED_EXPORT_PATH()
                {
                    try
                    {
                        if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(uSER_DEFINED_EXPORT_PATH))
                        {
                            EpH_ExportToAny.xPUTANJA_ZA_EXPORT = uSER_DEFINED_EXPORT_PATH;
                        }
                    }
                    catch
                    {
                    }
                }

                #endregion Current_EventHelper_ExportEvents

                #region BackUP_ProgressBarEvents

                #region InitExportTotalOccured

                /// <summary>
                ///  Occurs when exort is initializing
                /// </summary>  
                public event EpH_InitExportTotalEventHandler EpH_InitExportTotal;
                /// <summary>
                /// Invokes the handlers added to EpH_InitExportTotal when there are any.
                /// </summary>
                public void OnEpH_InitExportTotal(object sender, EpH_InitExportTotalEventArgs e)
                {
                    if (EpH_InitExportTotal != null)
                    {
                        EpH_InitExportTotal(sender, e);
                    }
                }

                #endregion InitExportTotalOccured

                #endregion BackUP_ProgressBarEvents
            }
            #endregion EpH_TxTExports


        #region EpH_XmlExports

            /// <summary>
            /// Writes the grid's bound data as XML, not the displayed cell text. Only grids bound
            /// to a DataTable, DataSet, DataView or a chain of BindingSources ending in one of
            /// these can produce a file.
            /// </summary>
            public class
            EpH_XmlExports : IEpH_ExportEventHelper
            {

                public EpH_XmlExports()
                {
                }


                public bool EpH_ExportXml_UNI_DGV()
                {
                    // Stays false whenever no table could be resolved, so an unbound grid returns
                    // false even though the user confirmed a file name.
                    bool is_Uspesno = false;
                    string PorukaZaIspis = "";
                    try
                    {
                        // Same start arguments as the other exporters. Handlers may replace the
                        // grid, and the branches below read it back through ess.EpH_DGV.
                        EpH_StartExportEventArgs ess = new EpH_StartExportEventArgs(
                                                                                                                EXPORT_TYPE,
                                                                                                                EpH_ExportMethodName,
                                                                                                                false,
                                                                                                                null,
                                                                                                                null,
                                                                                                                "",
                                                                                                                "",
                                                                                                                new List<string>(),
                                                                                                                new List<EpH_DGV_Columns_Data>(),
                                                                                                                DGV,
                                                                                                                null,
                                                                                                                0, 0,
                                                                                                                new object[] { },
                                                                                                                ",",
                                                                                                                ",",
                                                                                                                false, true,
                                                                                                                false, false
                                                                                                                );
                        OnEpH_StartExport(new object(), ess);
                        // A grid cleared by a start handler ends the export without a dialog.
                        if (ess.EpH_DGV != null)
                        {
                            string file_nazi = "";

                            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                            saveFileDialog1.InitialDirectory = EpH_ExportToAny.PUTANJA_ZA_EXPORT;
                            saveFileDialog1.Filter = @"XML|*.xml";
                            // The suggested file name is built as for CSV and TXT, with a .xml
                            // extension.
                            saveFileDialog1.FileName = ess.EpH_FILE_NAME.Trim() + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_") + ".xml";
                            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // The existing file is deleted before the data source is checked.
                                // When no table can then be resolved, the export ends with no file
                                // at that path.
                                if (File.Exists(saveFileDialog1.FileName))
                                {
                                    try
                                    {
                                        File.Delete(saveFileDialog1.FileName);
                                    }
                                    catch (IOException io)
                                    {
                                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(io.Message);

                                    }
                                }
                                // dt receives a copy of the bound table, and dtn the projection of
                                // visible columns that is actually written.
                                DataSet ds = new DataSet();
                                DataTable dt = null;
                                DataTable dtn = new DataTable();

                                // This test reads the stored grid's DataSource, while the branches
                                // below read the grid in the start arguments.
                                if (DGV.DataSource != null)
                                {
                                    if (ess.EpH_DGV.DataSource is DataTable)
                                    {
                                        // The table is copied, so that the projection and WriteXml
                                        // below do not touch the table the grid is bound to.
                                        dt = ((DataTable)ess.EpH_DGV.DataSource).Copy();
                                    }
                                    else
                                        if (ess.EpH_DGV.DataSource is DataSet)
                                        {
                                            // The grid's DataMember names the table. A blank or
                                            // unknown name makes the indexer return null, so Copy
                                            // throws and the outer catch shows the error.
                                            dt = ((DataSet)ess.EpH_DGV.DataSource).Tables[ess.EpH_DGV.DataMember].Copy();
                                        }
                                        else if (ess.EpH_DGV.DataSource is DataView)
                                        {
                                            // The whole underlying table is copied, so rows hidden
                                            // by the view's filter, and the view's sort order, are
                                            // not carried into the copy.
                                            dt = ((DataView)ess.EpH_DGV.DataSource).Table.Copy();
                                        }
                                        else if (ess.EpH_DGV.DataSource is BindingSource)
                                        {
                                            string tableName = "";
                                            Object source = ess.EpH_DGV.DataSource;
                                            // Follows nested BindingSources down to the first data
                                            // source that is not a BindingSource. For example, a
                                            // BindingSource whose DataSource is a DataSet and
                                            // whose DataMember is "Orders" leaves source as the
                                            // DataSet and tableName as "Orders".
                                            while (source is BindingSource)
                                            {
                                                source = ((BindingSource)source).DataSource;
                                                try
                                                {
                                                    // Always reads the DataMember of the grid's
                                                    // outermost BindingSource, however deep the chain
                                                    // is.
                                                    tableName = ((BindingSource)ess.EpH_DGV.DataSource).DataMember;
                                                }
                                                catch { }
                                            }
                                            // Each branch copies a table, as in the direct cases
                                            // above.
                                            if (source is DataTable)
                                            {
                                                dt = ((DataTable)source).Copy();
                                            }
                                            else if (source is DataView)
                                            {
                                                dt = ((DataView)source).Table.Copy();
                                            }

                                            else if (source is DataSet)
                                            {
                                                // A DataSet with no table name leaves dt null, so
                                                // nothing is written and the result is false.
                                                if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(tableName))
                                                {
                                                    dt = ((DataSet)source).Tables[tableName].Copy();
                                                }
                                            }
                                        }

                                    if (dt != null)
                                    {
                                        //ODVOJI SAMO KOLONE KOJE SE PRIKAZUJU I POKUSAJ IH SPREMITI U XML
                                        try
                                        {
                                            // Keeps the DataPropertyName of each visible column,
                                            // in column index order. A visible unbound column has
                                            // an empty or foreign name, and ToTable throws when a
                                            // name is not a column of the table.
                                            var columnNames = ess.EpH_DGV.Columns.OfType<DataGridViewColumn>().Where(p => p.Visible).Select(p =>
                                              {
                                                  return p.DataPropertyName;
                                              });
                                            // With distinct set to false, ToTable keeps every row
                                            // of the copied table, including duplicate rows, and
                                            // only the listed columns in the listed order.
                                            dtn = dt.DefaultView.ToTable(
                                                                        false,
                                                                        columnNames.ToArray()).Copy();
                                        }
                                        catch
                                        {
                                            throw;
                                        }
                                        // A DataSet accepts only a table that belongs to no other
                                        // DataSet. The projected table is newly created, so it can
                                        // be added here.
                                        ds.Tables.Add(dtn);
                                        // WriteXml with only a path writes the data without an
                                        // inline schema, under the DataSet's default root element
                                        // name.
                                        ds.WriteXml(saveFileDialog1.FileName);
                                        is_Uspesno = true;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception pg)
                    {
                        // Errors from resolving, projecting or writing the table are shown here,
                        // and the result stays false.
                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(pg.Message);

                    }
                    finally
                    {
                        // Raised on every call. The first argument is true when no XML file was
                        // produced.
                        OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!is_Uspesno, PorukaZaIspis));
                    }

                    return is_Uspesno;
                }

                #region DGV

                /// <summary>
                /// Null until SetCurentExport stores a grid. Note that the data-source test above
                /// reads this field.
                /// </summary>
                private DataGridView dGV = null;
                public DataGridView DGV
                {
                    get { return dGV; }
                }

                #endregion DGV

                #region StopExportOccured

                /// <summary>
                ///  Occurs when exort stops
                /// </summary>  
                public event EpH_StopExportEventHandler EpH_StopExport;
                /// <summary>
                /// Invokes the stop handlers when any are attached.
                /// </summary>
                public void OnEpH_StopExport(object sender, EpH_StopExportEventArgs e)
                {
                    if (EpH_StopExport != null)
                    {
                        EpH_StopExport(sender, e);
                    }
                }

                #endregion StopExportOccured

                #region StartExportOccured

                /// <summary>
                ///  Occurs when exort starts
                /// </summary>  
                public event EpH_StartExportEventHandler EpH_StartExport;
                /// <summary>
                /// Start handlers can modify the arguments before the XML export reads them.
                /// </summary>
                public void OnEpH_StartExport(object sender, EpH_StartExportEventArgs e)
                {
                    if (EpH_StartExport != null)
                    {
                        EpH_StartExport(sender, e);
                    }
                }

                #endregion StartExportOccured



                /// <summary>
                /// Remains None until SetCurentExport is called.
                /// </summary>
                EpH_ExportType eXPORT_TYPE = EpH_ExportType.None;

                public EpH_ExportType EXPORT_TYPE
                {
                    get { return eXPORT_TYPE; }
                }

                string epH_ExportMethodName = "";

                public string EpH_ExportMethodName
                {
                    get { return epH_ExportMethodName; }
                }

                string uSER_DEFINED_EXPORT_PATH = "";

                public string USER_DEFINED_EXPORT_PATH
                {
                    get { return uSER_DEFINED_EXPORT_PATH; }
                }

                /// <summary>
                /// Must run before EpH_ExportXml_UNI_DGV, which reads the grid and the names stored
                /// here. A non-blank path also replaces the shared export folder.
                /// </summary>
                public void SetCurentExport(EpH_ExportType exportType, string exportName, DataGridView dgv, string user_defined_export_path)
                {
                    eXPORT_TYPE = exportType;
                    epH_ExportMethodName = exportName;
                    dGV = dgv;
                    uSER_DEFINED_EXPORT_PATH = user_defined_export_path;
                    Set_USER_DEFINED_EXPORT_PATH();
                }
                /// <summary>
                /// A blank path keeps the shared folder unchanged, and exceptions are ignored.
                /// </summary>
                private void Set_USER_DEFINED_EXPORT_PATH()
                {
                    try
                    {
                        if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(uSER_DEFINED_EXPORT_PATH))
                        {
                            EpH_ExportToAny.xPUTANJA_ZA_EXPORT = uSER_DEFINED_EXPORT_PATH;
                        }
                    }
                    catch
                    {
                    }
                }

                #region BackUP_ProgressBarEvents

                #region InitExportTotalOccured

                /// <summary>
                ///  Occurs when exort is initializing
                /// </summary>  
                public event EpH_InitExportTotalEventHandler EpH_InitExportTotal;
                /// <summary>
                /// Invokes the handlers added to EpH_InitExportTotal when there are any.
                /// </summary>
                public void OnEpH_InitExportTotal(object sender, EpH_InitExportTotalEventArgs e)
                {
                    if (EpH_InitExportTotal != null)
                    {
                        EpH_InitExportTotal(sender, e);
                    }
                }

                #endregion InitExportTotalOccured



                #endregion BackUP_ProgressBarEvents
            }
        #endregion EpH_XmlExports


        #region EpH_PdfExports
            public partial class EpH_PdfExports : IEpH_ExportEventHelper
            {
                private EpH_StopExportEventHandler go;
                private EpH_StartExportEventHandler gp;
                private EpH_InitExportTotalEventHandler gq;

                #region DGV

                /// <summary>
                /// Starts null, as in the other exporters.
                /// </summary>
                private DataGridView dGV = null;

                #endregion DGV

                EpH_ExportType eXPORT_TYPE = EpH_ExportType.None;

                string epH_ExportMethodName = "";

                string uSER_DEFINED_EXPORT_PATH = "";

                #region Constructors
                /// <summary>
                /// Leaves every field at its declared default: no grid, export type None, and an
                /// empty name and path.
                /// </summary>
                public EpH_PdfExports()
                {
                }
                #endregion Constructors
            }
        #endregion EpH_PdfExports

    }
}
