namespace SolreNo.UI.Stampa.ExcelDokumenta
{
    /// <summary>
    /// Template is 0, so an unset KojiExcel value defaults to Template.
    /// </summary>
    public enum KojiExcel
    {
        /// <summary>
        /// Template Excel 
        /// </summary>
        Template,

        /// <summary>
        /// C1Excel
        /// </summary>
        C1,

		/// <summary>
		/// standardni Excel
		/// </summary>
		Sirovi
    }
}
