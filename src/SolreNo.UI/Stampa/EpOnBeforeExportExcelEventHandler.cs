/*
 * Callback given only an EpOnBeforeExportExcelEventArgs, with no sender parameter.
 */
namespace SolreNo.UI.Stampa
{
    public delegate void EpOnBeforeExportExcelEventHandler(EpOnBeforeExportExcelEventArgs e);
}
