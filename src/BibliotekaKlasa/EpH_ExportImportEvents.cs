using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace BibliotekaKlasa
{
    #region Interfejsi

    /// <summary>
    /// Ugovor klasa za export (EpH_ExcelExports, EpH_CSVExports, EpH_PdfExports, EpH_TxTExports, EpH_XmlExports):
    /// dogadjaji EpH_StartExport / EpH_StopExport / EpH_InitExportTotal.
    /// </summary>
    public interface IEpH_ExportEventHelper
    {
    }

    /// <summary>
    /// Ugovor klasa za import (EpH_ExcelImports, EpH_CSVImports, EpH_TxTImports):
    /// dogadjaji EpH_StartImport / EpH_StopImport / EpH_InitImportTotal.
    /// </summary>
    public interface IEpH_ImportEventHelper
    {
    }

    /// <summary>
    /// Zaglavlje kolone grida sa komentarom kolone (u Excel-u ide kao komentar celije) i alternativnim tekstom zaglavlja.
    /// </summary>
    public interface IEpDGV_ColumnHeaderCell
    {
        string EpKomentarKolone { get; }
        string EpAlternateHeaderText { get; }
    }

    #endregion

    #region Delegati

    public delegate void EpH_StartExportEventHandler(object sender, EpH_StartExportEventArgs e);
    public delegate void EpH_StopExportEventHandler(object sender, EpH_StopExportEventArgs e);
    public delegate void EpH_InitExportTotalEventHandler(object sender, EpH_InitExportTotalEventArgs e);

    public delegate void EpH_StartImportEventHandler(object sender, EpH_StartImportEventArgs e);
    public delegate void EpH_StopImportEventHandler(object sender, EpH_StopImportEventArgs e);
    public delegate void EpH_InitImportTotalEventHandler(object sender, EpH_InitImportTotalEventArgs e);

    #endregion

    #region EXPORT

    /// <summary>
    /// Parametri exporta: exporter ih pravi i salje formi kroz EpH_StartExport, forma popunjava grid, kolone,
    /// redove zaglavlja, grupe, naziv fajla/sheet-a i opcije, a exporter ih zatim cita.
    /// </summary>
    public class EpH_StartExportEventArgs : EventArgs
    {
        private readonly EpH_ExportType xEXPORT_TYPE;
        private readonly string xEXPORT_METHOD_NAME;
        private readonly bool xCANCEL;
        private readonly DataTable xDT;
        private readonly bool xSTAMPA_TEST_STRANICE;
        private readonly bool xSHEET_STYLE_REGULAR;
        private readonly bool xSET_REPORT_FOOTER;

        /// <param name="exportType">vrsta exporta</param>
        /// <param name="exportMethodName">naziv metode exporta</param>
        /// <param name="cancel">prekid exporta</param>
        /// <param name="dt">tabela podataka</param>
        /// <param name="ds">skup podataka</param>
        /// <param name="fileName">naziv fajla (naslov izvestaja)</param>
        /// <param name="sheetName">naziv sheet-a</param>
        /// <param name="redoviZaglavlja">redovi zaglavlja izvestaja</param>
        /// <param name="columnsData">kolone za export</param>
        /// <param name="dgv">grid za export</param>
        /// <param name="groupRowItemList">nivoi grupisanja</param>
        /// <param name="brojRedovaZaglavlja">broj redova zaglavlja</param>
        /// <param name="rowZaglavljaHeight">visina reda zaglavlja</param>
        /// <param name="dodatniPodaci">dodatni podaci exporta</param>
        /// <param name="csvSeparator">separator za CSV</param>
        /// <param name="txtSeparator">separator za TXT</param>
        /// <param name="stampaTestStranice">stampa test stranice</param>
        /// <param name="exportSaZaglavljemDokumenta">export sa zaglavljem dokumenta</param>
        /// <param name="sheetStyleRegular">obican stil sheet-a</param>
        /// <param name="setReportFooter">podnozje izvestaja</param>
        /// <param name="customFormat">posebno formatiranje Excel dokumenta</param>
        public EpH_StartExportEventArgs(EpH_ExportType exportType, string exportMethodName, bool cancel, DataTable dt, DataSet ds,
            string fileName, string sheetName, List<string> redoviZaglavlja, List<EpH_DGV_Columns_Data> columnsData, DataGridView dgv,
            EpH_DGV_GroupedRowsItemList groupRowItemList, int brojRedovaZaglavlja, int rowZaglavljaHeight, object[] dodatniPodaci,
            string csvSeparator = ",", string txtSeparator = ",", bool stampaTestStranice = false, bool exportSaZaglavljemDokumenta = true,
            bool sheetStyleRegular = false, bool setReportFooter = false, EpH_CustomFormatExcelDocument customFormat = null)
        {
            xEXPORT_TYPE = exportType;
            xEXPORT_METHOD_NAME = exportMethodName;
            xCANCEL = cancel;
            xDT = dt;
            EpH_DS = ds;
            EpH_FILE_NAME = fileName;
            EpH_SHEET_NAME = sheetName;
            EpH_REDOVI_ZAGLAVLJA = redoviZaglavlja;
            EpH_COLUMNS_DATA = columnsData;
            EpH_DGV = dgv;
            EpH_GROUP_ROW_ITEM_LIST = groupRowItemList ?? new EpH_DGV_GroupedRowsItemList();
            EpH_BrojRedovaZaglavlja = brojRedovaZaglavlja;
            EpH_RowZaglavljaHeight = rowZaglavljaHeight;
            EpH_DODATNI_PODACI = dodatniPodaci;
            EpH_CSV_Separator = csvSeparator;
            EpH_TxT_Separator = txtSeparator;
            xSTAMPA_TEST_STRANICE = stampaTestStranice;
            EpH_ExportSaZaglavljemDokumenta = exportSaZaglavljemDokumenta;
            xSHEET_STYLE_REGULAR = sheetStyleRegular;
            xSET_REPORT_FOOTER = setReportFooter;
            XCustomFormat = customFormat ?? new EpH_CustomFormatExcelDocument();
        }

        public DataSet EpH_DS { get; set; }
        public string EpH_FILE_NAME { get; set; }
        public string EpH_SHEET_NAME { get; set; }
        public List<string> EpH_REDOVI_ZAGLAVLJA { get; set; }
        public List<EpH_DGV_Columns_Data> EpH_COLUMNS_DATA { get; set; }
        public DataGridView EpH_DGV { get; set; }
        public EpH_DGV_GroupedRowsItemList EpH_GROUP_ROW_ITEM_LIST { get; set; }
        public int EpH_BrojRedovaZaglavlja { get; set; }
        public int EpH_RowZaglavljaHeight { get; set; }
        public object[] EpH_DODATNI_PODACI { get; set; }
        public string EpH_CSV_Separator { get; set; }
        public string EpH_TxT_Separator { get; set; }
        public bool EpH_ExportSaZaglavljemDokumenta { get; set; }
        public EpH_CustomFormatExcelDocument XCustomFormat { get; set; }

        /// <summary>Exportovani dokument se ne otvara.</summary>
        public bool EpH_BezOtvaranjaExportovanogDokumenta { get; set; }
        /// <summary>Bez dijaloga za snimanje: fajl ide direktno u temp folder.</summary>
        public bool EpH_BezDialogaDirektnoUtempFolder { get; set; }
        /// <summary>Exportovani Excel se otvara bez pitanja.</summary>
        public bool EpH_OpenExcelAutomatically { get; set; }
    }

    /// <summary>
    /// Rezultat exporta (dogadjaj EpH_StopExport).
    /// </summary>
    public class EpH_StopExportEventArgs : EventArgs
    {
        /// <param name="cancel">export nije uradjen</param>
        /// <param name="fileName">putanja exportovanog fajla</param>
        public EpH_StopExportEventArgs(bool cancel, string fileName)
        {
            EpH_Cancel = cancel;
            EpH_FILE_NAME = fileName;
        }

        /// <param name="cancel">export nije uradjen</param>
        /// <param name="fileName">putanja exportovanog fajla</param>
        /// <param name="greska">doslo je do greske</param>
        /// <param name="poruka">poruka o exportu</param>
        public EpH_StopExportEventArgs(bool cancel, string fileName, bool greska, string poruka)
            : this(cancel, fileName)
        {
            EpH_Greska = greska;
            EpH_Poruka = poruka;
        }

        public bool EpH_Cancel { get; }
        public string EpH_FILE_NAME { get; }
        public bool EpH_Greska { get; }
        public string EpH_Poruka { get; }
    }

    /// <summary>
    /// Forma kroz dogadjaj EpH_InitExportTotal daje grid totala i opsege tekstova za red(ove) totala exporta.
    /// </summary>
    public class EpH_InitExportTotalEventArgs : EventArgs
    {
        private readonly DataTable xDT;
        private readonly DataSet xDS;
        private readonly object[] xDODATNI_PODACI;

        public EpH_InitExportTotalEventArgs(bool cancel, DataTable dt, DataSet ds, List<EpH_ExcelRange_Data> rangeData, DataGridView dgv, object[] dodatniPodaci)
        {
            EpH_Cancel = cancel;
            xDT = dt;
            xDS = ds;
            EpH_RANGE_DATA = rangeData;
            EpH_DGV = dgv;
            xDODATNI_PODACI = dodatniPodaci;
        }

        public bool EpH_Cancel { get; set; }
        /// <summary>Grid totala (cita se red 0).</summary>
        public DataGridView EpH_DGV { get; set; }
        /// <summary>Opsezi tekstova u redu totala.</summary>
        public List<EpH_ExcelRange_Data> EpH_RANGE_DATA { get; set; }
    }

    #endregion

    #region IMPORT

    /// <summary>
    /// Parametri importa: ciljni grid, ocekivani tipovi kolona, separatori (dogadjaj EpH_StartImport).
    /// </summary>
    public class EpH_StartImportEventArgs : EventArgs
    {
        private readonly EpH_ImportType xIMPORT_TYPE;
        private readonly string xIMPORT_METHOD_NAME;
        private readonly bool xCANCEL;
        private readonly DataTable xDT;
        private readonly DataSet xDS;
        private readonly object[] xDODATNI_PODACI;
        private readonly string xCSV_SEPARATOR;
        private readonly string xTXT_SEPARATOR;
        private readonly bool xSA_ZAGLAVLJEM;

        public EpH_StartImportEventArgs(EpH_ImportType importType, string importMethodName, bool cancel, DataTable dt, DataSet ds, DataGridView dgv,
            List<EpDataTypes> columnsTypes, object[] dodatniPodaci, string csvSeparator, string txtSeparator, bool saZaglavljem)
        {
            xIMPORT_TYPE = importType;
            xIMPORT_METHOD_NAME = importMethodName;
            xCANCEL = cancel;
            xDT = dt;
            xDS = ds;
            EpH_DGV = dgv;
            EpH_COLUMNS_TYPES = columnsTypes;
            xDODATNI_PODACI = dodatniPodaci;
            xCSV_SEPARATOR = csvSeparator;
            xTXT_SEPARATOR = txtSeparator;
            xSA_ZAGLAVLJEM = saZaglavljem;
        }

        /// <summary>Grid ciji tipovi kolona vaze kada EpH_COLUMNS_TYPES nije zadat.</summary>
        public DataGridView EpH_DGV { get; set; }
        /// <summary>Tipovi kolona importa, po redosledu kolona.</summary>
        public List<EpDataTypes> EpH_COLUMNS_TYPES { get; set; }
    }

    /// <summary>
    /// Rezultat importa (dogadjaj EpH_StopImport): ucitani podaci i naziv fajla.
    /// </summary>
    public class EpH_StopImportEventArgs : EventArgs
    {
        /// <param name="cancel">import nije uradjen</param>
        /// <param name="poruka">poruka o greskama</param>
        /// <param name="ds">ucitani skup podataka</param>
        /// <param name="dt">ucitana tabela</param>
        /// <param name="fileName">naziv importovanog fajla</param>
        public EpH_StopImportEventArgs(bool cancel, string poruka, DataSet ds, DataTable dt, string fileName)
        {
            EpH_Cancel = cancel;
            EpH_Poruka = poruka;
            EpH_DS = ds;
            EpH_DT = dt;
            EpH_FILE_NAME = fileName;
        }

        public bool EpH_Cancel { get; }
        public string EpH_Poruka { get; }
        public DataSet EpH_DS { get; }
        public DataTable EpH_DT { get; }
        public string EpH_FILE_NAME { get; }
    }

    /// <summary>
    /// Argumenti dogadjaja EpH_InitImportTotal.
    /// </summary>
    public class EpH_InitImportTotalEventArgs : EventArgs
    {
    }

    #endregion
}
