/*
 * Re-sorts the data behind a Crystal Reports document and rebinds it. Each report method first
 * clears the report's data source and refreshes it. It then sorts the given table through its
 * DefaultView and copies the rows in view order into a new table with CreateTable. A new DataSet
 * holds that table first and, where given, a copy of the second table; the report is bound to it
 * and refreshed. Overloads differ in where the report comes from and in whether the second table
 * is included. PresortiraniDataSet builds the same DataSet without touching a report.
 */
using Albeno.Windows.Controls.HubieDialogs;

using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Windows.Forms;
using System;
using System.Data;

namespace SolreNo.UI.Stampa
{
    public class SortiranjePostojecegIzvestaja
    {
        public SortiranjePostojecegIzvestaja()
        { }


        /// <summary>
        /// Takes the report from the viewer, so it works on whatever the viewer currently shows.
        /// </summary>
        public static ReportDocument PresortiraniReport(CrystalReportViewer _Viewer, DataTable _TabelaLexeme, DataTable _TabelaSorta, string _StringSorta)
        {
            ReportDocument rpt = null;
            DataSet dset = new DataSet();
            DataTable dtSort = null;
            DataTable newTable = null;
            DataView dv = null;
            try
            {
                // A ReportSource that is not a ReportDocument makes the cast throw, so the error
                // message is shown and null is returned. A null ReportSource casts to null with no
                // message and also returns null.
                rpt = (ReportDocument)_Viewer.ReportSource;
            }
            catch
            {
                PorukaDlg.PrikaziGresku("Ne postoji izveštaj za presortiravanje.");
                rpt = null;
            }

            if (rpt != null)
            {
                // Detaches the old data before binding the new set, so the report does not keep
                // the previous rows.
                rpt.SetDataSource((DataSet)null);
                rpt.Refresh();
                dtSort = _TabelaLexeme.Copy();
                dv = _TabelaSorta.DefaultView;
                // The sort stays set on the caller's DefaultView after the method returns.
                dv.Sort = _StringSorta;
                // An empty sort string skips CreateTable and copies the table in its existing row
                // order.
                if (_StringSorta.Length == 0)
                    newTable = _TabelaSorta.Copy();
                else
                    newTable = CreateTable(dv);

                // Marks every row Unchanged so the bound table carries no pending added or
                // modified states.
                newTable.AcceptChanges();

                // Table order matters to the report: the sorted table is first and the second
                // table's copy is second.
                dset.Tables.AddRange(new DataTable[] { newTable, dtSort });
                rpt.SetDataSource(dset);
                rpt.Refresh();
            }

            return rpt;
        }

        public static ReportDocument PresortiraniReport(ReportDocument _ViewersRpt, DataTable _TabelaLexeme, DataTable _TabelaSorta, string _StringSorta)
        {
            ReportDocument rpt = null;
            DataSet dset = new DataSet();
            DataTable dtSort = null;
            DataTable newTable = null;
            DataView dv = null;
            try
            {
                rpt = _ViewersRpt;
            }
            catch
            {
                PorukaDlg.PrikaziGresku("Ne postoji izveštaj za presortiravanje.");
                rpt = null;
            }

            // A null report skips all work and null is returned without a message.
            if (rpt != null)
            {
                rpt.SetDataSource((DataSet)null);
                rpt.Refresh();
                dtSort = _TabelaLexeme.Copy();
                dv = _TabelaSorta.DefaultView;
                dv.Sort = _StringSorta;
                if (_StringSorta.Length == 0)
                    newTable = _TabelaSorta.Copy();
                else
                    newTable = CreateTable(dv);

                newTable.AcceptChanges();

                dset.Tables.AddRange(new DataTable[] { newTable, dtSort });
                rpt.SetDataSource(dset);
                rpt.Refresh();
            }

            return rpt;
        }

        /// <summary>
        /// Single-table variant: only the sorted table goes into the DataSet.
        /// </summary>
        public static ReportDocument PresortiraniReport(CrystalReportViewer _Viewer, DataTable _TabelaSorta, string _StringSorta)
        {
            ReportDocument rpt = null;
            DataSet dset = new DataSet();
            DataTable newTable = null;
            DataView dv = null;
            try
            {
                rpt = (ReportDocument)_Viewer.ReportSource;
            }
            catch
            {
                PorukaDlg.PrikaziGresku("Ne postoji izveštaj za presortiravanje.");
                rpt = null;
            }

            if (rpt != null)
            {
                rpt.SetDataSource((DataSet)null);
                rpt.Refresh();
                dv = _TabelaSorta.DefaultView;
                dv.Sort = _StringSorta;
                if (_StringSorta.Length == 0)
                    newTable = _TabelaSorta.Copy();
                else
                    newTable = CreateTable(dv);

                newTable.AcceptChanges();

                dset.Tables.AddRange(new DataTable[] { newTable });
                rpt.SetDataSource(dset);
                rpt.Refresh();
            }

            return rpt;
        }

        public static DataSet PresortiraniDataSet(DataTable _TabelaLexeme, DataTable _TabelaSorta, string _StringSorta)
        {
            DataSet dset = new DataSet();
            DataTable dtSort = null;
            DataTable newTable = null;
            DataView dv = null;
            // A null sort table gives back an empty DataSet; otherwise the second table is copied
            // as well and must not be null.
            if (_TabelaSorta != null)
            {
                dtSort = _TabelaLexeme.Copy();
                dv = _TabelaSorta.DefaultView;
                dv.Sort = _StringSorta;
                if (_StringSorta.Length == 0)
                    newTable = _TabelaSorta.Copy();
                else
                    newTable = CreateTable(dv);

                newTable.AcceptChanges();

                dset.Tables.AddRange(new DataTable[] { newTable, dtSort });
            }
            return dset;
        }

        public static ReportDocument PresortiraniReportMatricni(ReportDocument rpt, DataTable _TabelaLexeme, DataTable _TabelaSorta, string _StringSorta)
        {
            DataSet dset = new DataSet();
            DataTable dtSort = null;
            DataTable newTable = null;
            DataView dv = null;
            // Same steps as the ReportDocument overload, but a null report is returned as null
            // with no message.
            if (rpt != null)
            {
                rpt.SetDataSource((DataSet)null);
                rpt.Refresh();
                dtSort = _TabelaLexeme.Copy();
                dv = _TabelaSorta.DefaultView;
                dv.Sort = _StringSorta;
                if (_StringSorta.Length == 0)
                    newTable = _TabelaSorta.Copy();
                else
                    newTable = CreateTable(dv);

                newTable.AcceptChanges();

                dset.Tables.AddRange(new DataTable[] { newTable, dtSort });

                rpt.SetDataSource(dset);
                rpt.Refresh();
            }
            return rpt;
        }

        /// <summary>
        /// Copies the rows of a DataView, in the view's current order, into a new table with the
        /// same schema. For example, a view sorted "Naziv ASC" over rows B then A yields a table
        /// holding A then B.
        /// </summary>
        private static DataTable CreateTable(DataView xDataView)
        {
            if (null == xDataView)
            {
                // A null view is rejected before Table is read.
                throw new ArgumentNullException("DataView", "Objekat DataView nije validan");
            }

            //Clone the DataTable which is the wrapped in the DataView to get the exact table 
            //schema because the new table returned will contain exactly the same columns with 
            //the table contained within the DataView
            DataTable tbl = xDataView.Table.Clone();

            int i = 0;
            // The column names come from the clone, so every column of the underlying table is
            // copied.
            string[] strColNames = new string[tbl.Columns.Count];
            //Get the DataTable's column names
            foreach (DataColumn col in tbl.Columns)
            {
                //save the column name in my temp array
                strColNames[i++] = col.ColumnName;
            }

            System.Collections.IEnumerator viewEnumerator = xDataView.GetEnumerator();
            DataRowView drv = null;
            DataRow dr = null;
            while (viewEnumerator.MoveNext())
            {
                //get the next DataRowView from the DataView
                drv = (DataRowView)viewEnumerator.Current;
                //create a new DataRow
                dr = tbl.NewRow();

                //Extract and save the values for each of the value in the strColNames
                //this is important to leave out unwanted columns from the DataView. 
                try
                {
                    // Inside the try, if one column assignment throws, the remaining columns of
                    // that row keep their defaults and the row is still added.
                    foreach (string strName in strColNames)
                    {
                        dr[strName] = drv[strName];
                    }
                }
                catch { }

                // Rows are appended in enumeration order, which is the sorted order of the view.
                tbl.Rows.Add(dr);
            }

            //return the Table
            return tbl;
        }
    }
}
