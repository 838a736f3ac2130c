/*
 * Event data that hands the clicked Bar to handlers; it is fixed at construction and read-only.
 */
namespace SolreNo.UI.Controls.WOutlookBar
{
	using System.Windows.Forms;
	
	public class BarClicked_EventArgs
   {
		private Bar m_Bar = null;
		
		public BarClicked_EventArgs(Bar clickedBar)
		{
			m_Bar = clickedBar;
		}

		public Bar Bar
      {
			get
         {
				return m_Bar;
			}
		}
	}
}
