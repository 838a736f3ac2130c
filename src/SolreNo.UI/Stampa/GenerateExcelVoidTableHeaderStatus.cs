namespace SolreNo.UI.Stampa
{
    /// <summary>
    /// Sta CreateExcelC1.GenerateExcelVoidTableHeader radi sa praznom tabelom (zaglavljem).
    /// </summary>
    public enum GenerateExcelVoidTableHeaderStatus
    {
        /// <summary>
        /// snima u EpDownload i salje mailom
        /// </summary>
        GenerateForMail,

        /// <summary>
        /// snima gde korisnik izabere i otvara datoteku
        /// </summary>
        SaveDialogOpenFile,

        /// <summary>
        /// snima gde korisnik izabere i salje mailom
        /// </summary>
        SaveDialogGenerateForMail
    }
}
