namespace SolreNo.UI.Controls.WOutlookBar
{
    /// <summary>
    /// Vrsta objekta na koji je kliknuto
    /// </summary>
	public enum HittedObject
	{
        /// <summary>
        /// Bar is 1, so Item to None run 2 to 5; default 0 matches no member.
        /// </summary>
        Bar = 1,
		Item,
		UpScrollButton,
		DownScrollButton,
		None
	}
}
