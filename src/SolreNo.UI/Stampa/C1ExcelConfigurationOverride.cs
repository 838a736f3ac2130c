namespace SolreNo.UI.Stampa
{
    /// <summary>
    /// Da li je CreateExcelC1.ExportExcelOpenOffice* radio po podrazumevanoj konfiguraciji ili po izmenjenoj (ForsiramXLSX).
    /// </summary>
    public enum C1ExcelConfigurationOverride
    {
        Default,
        Override
    }
}
