namespace SolreNo.UI.Controls.WOutlookBar
{
	/// <summary>
	/// stilovi Prikaza Itema
	/// mogu da se kada se kombinuju: FullSelect, SmallIcon, SupressText
    /// ValueOf za ItemsStyle.IconSelect = 2
    /// ValueOf za ItemsStyle.UseDefault = 7
	/// </summary>
	public enum ItemsStyle 
	{
		FullSelect = 1, // 1
		IconSelect = 2, // 2
		SmallIcon = 4, // 4
		/// <summary>
		/// 7 is the bitwise OR of 1, 2 and 4, all three styles together.
		/// </summary>
		UseDefault = 7 // 7
	}
}
