using System;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Europos.Excel
{
    /// <summary>
    /// Ucitavanje Excel datoteke (.xls ili .xlsx) u DataSet: jedna tabela po listu, kolone F1..Fn,
    /// svi redovi lista (i prvi, u kome su obicno nazivi kolona) sa vrednostima celija
    /// (broj kao double, datum kao DateTime, tekst, logicka vrednost; prazna celija DBNull).
    /// </summary>
    public class ImportExcel
    {
        /// <summary>
        /// Podaci poslednjeg uspesnog ucitavanja.
        /// </summary>
        public static DataSet SetPodaciExcel { get; private set; }

        /// <summary>
        /// true ako poslednje ucitavanje nije uspelo jer datoteku koristi drugi program (npr. otvorena je u Excel-u).
        /// </summary>
        public static bool KoristiSe { get; private set; }

        /// <summary>
        /// Ucitava datoteku u SetPodaciExcel; verzijaExcela 2 = .xlsx (Excel 2007+), inace .xls (Excel 97-2003).
        /// </summary>
        public static bool UcitavanjeExcela(string nazivDatoteke, int verzijaExcela)
        {
            SetPodaciExcel = null;
            KoristiSe = false;

            FileStream tok;
            try
            {
                tok = new FileStream(nazivDatoteke, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (IOException) when (File.Exists(nazivDatoteke))
            {
                KoristiSe = true;
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            try
            {
                using (tok)
                {
                    IWorkbook knjiga = verzijaExcela == 2 ? (IWorkbook)new XSSFWorkbook(tok) : new HSSFWorkbook(tok);
                    DataSet podaci = new DataSet();
                    for (int i = 0; i < knjiga.NumberOfSheets; i++)
                    {
                        podaci.Tables.Add(UcitajList(knjiga.GetSheetAt(i)));
                    }
                    SetPodaciExcel = podaci;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static DataTable UcitajList(ISheet list)
        {
            DataTable tabela = new DataTable(list.SheetName);

            int brojKolona = 0;
            for (int r = list.FirstRowNum; r <= list.LastRowNum; r++)
            {
                IRow red = list.GetRow(r);
                if (red != null && red.LastCellNum > brojKolona) brojKolona = red.LastCellNum;
            }
            for (int k = 0; k < brojKolona; k++)
            {
                tabela.Columns.Add("F" + (k + 1), typeof(object));
            }

            for (int r = list.FirstRowNum; r <= list.LastRowNum; r++)
            {
                IRow red = list.GetRow(r);
                if (red == null) continue;
                DataRow dr = tabela.NewRow();
                for (int k = 0; k < brojKolona; k++)
                {
                    dr[k] = VrednostCelije(red.GetCell(k));
                }
                tabela.Rows.Add(dr);
            }
            return tabela;
        }

        private static object VrednostCelije(ICell celija)
        {
            if (celija == null) return DBNull.Value;

            CellType tip = celija.CellType == CellType.Formula ? celija.CachedFormulaResultType : celija.CellType;
            switch (tip)
            {
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(celija))
                        return (object)celija.DateCellValue ?? DBNull.Value;
                    return celija.NumericCellValue;
                case CellType.String:
                    return celija.StringCellValue;
                case CellType.Boolean:
                    return celija.BooleanCellValue;
                default:
                    return DBNull.Value;
            }
        }
    }
}
