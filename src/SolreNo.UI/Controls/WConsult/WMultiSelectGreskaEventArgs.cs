/*
 * Event data holding a Greska string and a BrGreska integer, both supplied by the constructor and
 * replaceable later through their read-write properties.
 */
using System;
using System.Windows.Forms;

namespace SolreNo.UI.Controls.WConsult 
{
	#region Delegate definition
	public class WMultiSelectGreskaEventArgs : EventArgs 
	{
		public string Greska
		{
			get { return this.greska; }
			set { this.greska = value; }
		}

		public int BrGreska
		{
			get { return this.brGreska; }
			set { this.brGreska = value; }
		}

		private string greska = string.Empty;
		private int brGreska = 0;

		public WMultiSelectGreskaEventArgs(string xGreska, int xBrGreska) 
		{
			this.greska = xGreska;
			this.brGreska = xBrGreska;
		}
	}
	#endregion
}
