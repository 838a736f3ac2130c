// Zamena za Crystal Reports (CrystalDecisions.Shared) — stand-in koji ne renderuje izvestaje (.rpt se ne cita),
// samo enumi koje kod koristi.
namespace CrystalDecisions.Shared
{
    public enum ExportFormatType
    {
        PortableDocFormat = 5
    }

    // Vrednosti su Windows DMPAPER_ kodovi (kao u pravom Crystal-u), pa (PaperSize)PrinterSettings.PaperSize.RawKind vazi.
    public enum PaperSize
    {
        DefaultPaperSize = 0,
        PaperLetter = 1
    }
}
