/*
 * Callback given only an EpOnFormatDataHeaderEventArgs, with no sender parameter.
 */
namespace SolreNo.UI.Stampa
{
    public delegate void EpOnFormatDataHeaderEventHandler(EpOnFormatDataHeaderEventArgs e);
}
