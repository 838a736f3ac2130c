/*
 * A TextBox whose input rules follow the Mask setting. Numeric mode filters keystrokes against
 * decimal places and min/max bounds, and rewrites Text in fixed-decimal form on every set and on
 * focus loss. Date mode overwrites characters in place inside a fixed ten-character day/month/year
 * string, whose field order comes from the current culture. It also fills an empty field with
 * today's date on the first keystroke and rejects unparsable dates on validation. Arrow keys move
 * the shared positionCursor, Up, Down and Enter move focus between controls, and OnWndProc hands
 * messages to the ProccessMessage subscribers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace SolreNo.UI.Controls
{
	[ToolboxItem(false)]
	public class WTextBoxBaseAllowNull : TextBox , ISupportInitialize
	{
		/// <summary>
		/// Picks which input rules apply; changing it through Mask clears the text.
		/// </summary>
		WEditBox_Mask m_WEditBox_Mask = WEditBox_Mask.Text;
		/// <summary>
		/// Digits after the separator, used both in the "f"+n format strings and in the keystroke
		/// filter; 2 turns 5 into "5.00".
		/// </summary>
		int m_DecPlaces = 2;
		/// <summary>
		/// Typed digits that would push the value outside these bounds are refused, and focus loss
		/// clamps any value still outside them.
		/// </summary>
		decimal m_DecMinValue = -9999999999999m;
		decimal m_DecMaxValue = 9999999999999m;
		bool m_Initing = false;
		private IContainer components = null;

		/// <summary>
		/// Backing delegate for ProccessMessage, invoked by OnWndProc.
		/// </summary>
		private WMessage_EventHandler ht;
		public event WMessage_EventHandler ProccessMessage 
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { ht += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { ht -= value; }
		}

		/// <summary>
		/// Caret index tracked by MoveCursor for the date layout and reset to 0 on focus loss or
		/// failed validation.
		/// </summary>
		int positionCursor;
		/// <summary>
		/// When true, an empty Date field is left empty by focus loss and passes validation.
		/// </summary>
		bool izlazEnter = false;
		public bool IzlazEnter
		{
			get {return izlazEnter;}
			set {izlazEnter = value;}
		}
		#region Constructors
		public WTextBoxBaseAllowNull() 
		{
			if (!m_Initing)
				m_Initing = false;
			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.Validating += new CancelEventHandler(WTextBoxBase_Validating);
		}
		public WTextBoxBaseAllowNull(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);

			InitializeComponent();
		}
		#endregion
		#region Event Handlers
		/// <summary>
		/// Setting Handled suppresses the default insertion. Handle_Date always returns true, so in
		/// Date mode the text is edited only by Handle_Date itself.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			switch (m_WEditBox_Mask) 
			{
				case WEditBox_Mask.Numeric:
					e.Handled = !IsNeedeKey_Numeric(e.KeyChar);
					break;
				case WEditBox_Mask.Date:
					System.Diagnostics.Trace.WriteLine(e.KeyChar);
					e.Handled = Handle_Date(e.KeyChar);
					break;
			}
			base.OnKeyPress(e);
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Delete empties the whole date at once, and Handled stops the base control from
			// removing a single character.
			if (this.Mask == WEditBox_Mask.Date && e.KeyData == Keys.Delete)
			{
				this.Text = null;
				base.Text=null;
				e.Handled = true;
			}

			base.OnKeyDown(e);
		}
		
		protected override void OnTextChanged(EventArgs e)
		{
			// The getter maps a lone "-" to "0", so typing just a minus leaves the colour black.
			if (m_WEditBox_Mask == WEditBox_Mask.Numeric) 
			{
				if (this.Text.StartsWith("-")) 
				{
					this.ForeColor = Color.Red;
				} 
				else 
				{
					this.ForeColor = Color.Black;
				}
			}
			// Let Windows.Forms handle its OnTextChanged messages
			base.OnTextChanged(e);
		}
		
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			
			// Caret goes back to the start. IsDateOk accepts empty text, so only unparsable text
			// is replaced, and base.Text skips the overridden setter.
			if (m_WEditBox_Mask == WEditBox_Mask.Date) 
			{
				this.SelectionStart = 0;
				this.positionCursor = 0;
				if (!(this.izlazEnter && this.Text == string.Empty))
				{
					if (!IsDateOk(this.Text))
						base.Text = this.DateToString(DateTime.Today);
				}
			}
			// DecValue reads unparsable text as 0, so it becomes "0.00" with two places.
			// Out-of-range values are clamped through the DecValue setter, which formats them.
			if (m_WEditBox_Mask == WEditBox_Mask.Numeric) 
			{
				if (!this.DecValue.HasValue) 
				{
					this.Text = null;
				} 
				else 
				{
					decimal val = this.DecValue.Value;
					if (val > m_DecMaxValue) 
					{
						val = m_DecMaxValue;
						this.DecValue = val;
					} 
					else if (val < m_DecMinValue) 
					{
						val = m_DecMinValue;
						this.DecValue = val;
					} 
					else if (this.Text.Length > 0) 
					{
						if (this.Text != val.ToString("f" + m_DecPlaces.ToString()))
						{
							this.Text = val.ToString("f" + m_DecPlaces.ToString());
						}

					} 
					else 
					{
						this.Text = val.ToString();
					}
				}
			}
		}
		

		#endregion

		#region Overrides
		protected override bool IsInputKey(Keys keyData)
		{
			// Up and Down are not treated as input, so they reach ProcessDialogKey as navigation.
			// Left and Right stay input keys and also step positionCursor.
			switch (keyData) 
			{
				case Keys.Up:
					return false;
				case Keys.Down:
					return false;
				case Keys.Right:
					MoveCursor(true);
					return true;
				case Keys.Left:
					MoveCursor(false);
					return true;
			}
			return base.IsInputKey (keyData);
		}

		protected override bool  ProcessDialogKey(Keys keyData)
		{
			switch (keyData) 
			{
				case Keys.Up:
					// LButton|Back has the same value as Tab, so Up is forwarded as Shift+Tab and
					// moves focus backwards.
					return base.ProcessDialogKey(Keys.LButton|Keys.Shift|Keys.Back);
				case Keys.Down:
					// Down and Enter act as Tab and move focus forwards.
					return base.ProcessDialogKey(Keys.Tab);
					
				case Keys.Return:
					return base.ProcessDialogKey(Keys.Tab);
					
				case Keys.Right:
					break;
			}
			
			return base.ProcessDialogKey (keyData);
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg,System.Windows.Forms.Keys keyData)
		{
			if (m_WEditBox_Mask == WEditBox_Mask.Date) 
			{
				// Matches on the key name, so a modified key such as "Left, Shift" does not move
				// positionCursor.
				string Key = keyData.ToString().ToUpper();
				switch (Key) 
				{
					case "LEFT":
						MoveCursor(false);
						break;
					case "RIGHT":
						MoveCursor(true);
						break;
				}
			}
			return base.ProcessCmdKey (ref msg,keyData);
		}

		/// <summary>
		/// Steps positionCursor by one and stops at 0 going left; any value of 10 or more is left
		/// unchanged.
		/// </summary>
		private void MoveCursor(bool Right)
		{
			int position=this.positionCursor;
			if (position<10) 
			{
			}
			else
				return;
			if (position<0) 
			{
				return;
			}
			if (Right==true && position==10) 
			{
				return;
			}
			if (Right==false && position==0) 
			{
				return;
			}
			if (Right==true)
				position++; 
			else 
			{
				position--;
			}
			this.positionCursor = position;
		}
		
		
		/// <summary>
		/// Always returns true, so every key in Date mode is swallowed and handled here. Assumes
		/// the ten-character DateToString layout, with fields at offsets 0 and 3 and the year at
		/// 6-9.
		/// </summary>
		private bool Handle_Date(char keyChar)
		{
			if (this.ReadOnly) return true;
			int cur = this.SelectionStart;
			string p;
			string s = this.Text;
			int x=0;
			int y=3;
			if (this.izlazEnter && this.Text == string.Empty) 
			{
				this.Text = this.DateToString(DateTime.Now);
				s = this.Text;
			}
			else
			if (cur >= 10 || s.Length < 10) 
			{
				if (this.Text != null && this.Text != "")
					return true;
				this.Text = this.DateToString(DateTime.Now);
				s = this.Text;
			}
			DateTime dt = new DateTime(2000,2,1);
			string format = dt.ToShortDateString();
			// Feb 1, 2000 printed as "2/1/2000" puts "1" after "2", so x=0 and y=3. "01.02.2000"
			// gives x=3 and y=0, so x is the offset of the month, matching DateToString.
			if (format.IndexOf("1") > format.IndexOf("2"))  
			{
				y=3;
				x=0;
			} 
			else 
			{
				y=0;
				x=3;
			}
			string loDay;
			int i,day,month;
			if (Char.IsDigit(keyChar)) 
			{
				// Inserting and then removing the next character overwrites it in place.
				p = s.Insert(cur, keyChar.ToString());
				p = p.Remove(cur+1, 1);
				i = cur = cur + 1;
				if (cur >= x && cur <= x + 2) 
				{
					day = Convert.ToInt32(p.Substring(x,1));
					loDay = p.Substring(x+1,1);
					// A first month digit above 1 becomes "0d" and the caret jumps to the next
					// field: on "15.03.2024" with the caret at 3, typing 5 gives "15.05.2024" with
					// the caret at 6.
					if (day > 1) 
					{
						p = p.Insert(x,"0");
						p = p.Remove(x+1,1);
						p = p.Insert(x+1,day.ToString());
						p = p.Remove(x+2,1);
						loDay = day.ToString();
						day = 0;
						i = x + 3;
					}
					// Typing 1 over "15.03.2024" at offset 3 first yields "15.13.2024". The second
					// digit is then forced to 0, giving "10".
					if (day == 1 && Convert.ToInt32(loDay) > 2 && (x == cur-1 || x == cur-2)) 
					{
						p = p.Insert(x+1,"0");
						p = p.Remove(x+2,1);
					}
					// Turns month "00" into "01".
					if (day == 0 && Convert.ToInt32(loDay) == 0) 
					{
						p = p.Insert(x+1,"1");
						p = p.Remove(x+2,1);
					}
				}
				if (cur >= y && cur < y + 2) 
				{
					day = Convert.ToInt32(p.Substring(y,1));
					loDay = p.Substring(y+1,1);
					month = Convert.ToInt32(p.Substring(x,2));
					int year = Convert.ToInt32(p.Substring(6,4));
					int automDay = 2;
					int danaUMj = 0;
					if (DateTime.DaysInMonth(year,month) >= 30) 
					{
						automDay = 3;
						danaUMj=DateTime.DaysInMonth(year,month)-30;
					}
					else 
					{
						danaUMj=DateTime.DaysInMonth(year,month)-20;
					}
				}
				
				this.Text = p;
				// The i < 9 bound keeps Substring in range; the caret steps over a separator.
				if (i < 9 && (p.Substring(i,1)=="," || p.Substring(i,1)=="." || p.Substring(i,1)=="/")) 
					i++;
				this.SelectionStart = i;
						
			} 
			else 
			{
				string key = keyChar.ToString();
				// A comma or dot jumps the caret past the next "." in the text.
				if (key == "," || key == ".") 
				{
					if (cur > 0) 
					{
						if (s.Substring(cur-1,1)!="," || s.Substring(cur-1,1)!="." || s.Substring(cur-1,1)!="/") 
						{
							if (s.IndexOf(".",cur)>-1) 
							{
								this.SelectionStart = s.IndexOf(".",cur-1)+1;
							}
						}
					}
				} 
			}
			return true;
		}
		/// <summary>
		/// Returns true when the character may be inserted. It tests the candidate text t, built
		/// from base.Text with any selection removed, so the typed character replaces the
		/// selection.
		/// </summary>
		bool IsNeedeKey_Numeric(char pressedChar)
		{
			if (this.ReadOnly) 
			{
				return true;
			}
			char decimalSeparator = Convert.ToChar(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
			string s = base.Text;
			bool containsDecSeparator = s.IndexOf(decimalSeparator) > -1;
			int oldLength = s.Length;
			int curPos = this.SelectionStart;
			int decIndex = s.IndexOf(decimalSeparator);
			if (this.SelectionLength>0) 
			{
				s = s.Remove(this.SelectionStart,this.SelectionLength);
				oldLength = s.Length;
			}
			string t = s.Insert(curPos,pressedChar.ToString());
			if (char.IsDigit(pressedChar)) 
			{
				decimal value = Core.ConvertToDeciaml(t);
				if (value>m_DecMaxValue || value < m_DecMinValue) 
				{
					return false;
				}
				// No digit may go in front of an existing minus.
				if ((s.IndexOf("-")>-1) && s.IndexOf("-") > curPos - 1) 
				{
					return false;
				}
				// Refuses a digit right after a leading "0" or "-0", preventing "05".
				if((s.StartsWith("0") && curPos == 1) || (s.StartsWith("-0") && curPos == 2)) 
				{
					return false;
				}

				if (containsDecSeparator) 
				{
					if (curPos > decIndex) 
					{
						if (curPos - decIndex > m_DecPlaces) 
						{
							return false;
						}
						// With the decimals full, the next digit is overwritten instead: "1.25"
						// with the caret at 2 and key 7 becomes "1.75" with the caret at 3. Text
						// is set here, so false blocks a second insertion.
						if (oldLength - decIndex > m_DecPlaces) 
						{
							string decValue = s.Remove(curPos,1);
							decValue = decValue.Insert(curPos,pressedChar.ToString());
							this.Text = decValue;
							this.SelectionStart = curPos+1;
							return false;
						}
					}
				}
				// A zero is refused in front of existing digits, including just after a leading
				// minus.
				if (pressedChar == '0') 
				{
					if (s.StartsWith("-") && oldLength > 1 && curPos == 1) 
					{
						return false;
					}
					if (oldLength > 0 && curPos == 0) 
					{
						return false;
					}
				}
				return true;
			}
			else if (pressedChar == decimalSeparator && !containsDecSeparator && m_DecPlaces > 0) 
			{
				// The separator is refused if more than DecimalPlaces digits would follow it: in
				// "12345" with places 2, caret 1 is refused and caret 3 yields "123.45".
				if (oldLength - curPos > m_DecPlaces) 
				{
					return false;
				}
				return true;
			} 
			else 
			{
				decimal value = Core.ConvertToDeciaml(t);
				// A minus is allowed only at position 0 when none exists; backspace always passes,
				// and everything else is refused.
				if (value > m_DecMinValue && pressedChar == '-') 
				{
					if (!s.StartsWith("-") && curPos == 0) 
					{
						return true;
					}
				}
				if (pressedChar == '\b') 
				{
					return true;
				}
				return false;
			}
		}

		void Handle_Ip()
		{
		}
		/// <summary>
		/// Empty or null counts as valid; otherwise the text must parse with Convert.ToDateTime
		/// under the current culture.
		/// </summary>
		private bool IsDateOk(string date)
		{
			if (date == null || date == "")
				return true;
			try 
			{
				DateTime dt = Convert.ToDateTime(date);
				return true;
			} 
			catch 
			{
				return false;
			}
		}
		/// <summary>
		/// Uses the same culture order test as Handle_Date and returns two-digit day and month plus
		/// a four-digit year, always ten characters with a one-character separator.
		/// </summary>
		private string DateToString(DateTime val)
		{
			string ds = DateTimeFormatInfo.CurrentInfo.DateSeparator;
			string format = "";
			DateTime dt=new DateTime(2000,2,1);
			string str = dt.ToShortDateString();
			if (str.IndexOf("1") > str.IndexOf("2"))
				format = "MM"+ds+"dd"+ds+"yyyy";
			else
				format = "dd"+ds+"MM"+ds+"yyyy";
			return val.ToString(format);
		}
		#endregion
		#region Properties
		
		public WEditBox_Mask Mask
		{
			get { return m_WEditBox_Mask; }
			set 
			{ 
				if (m_WEditBox_Mask != value) 
				{
					m_WEditBox_Mask = value;
					// Going through the override, a switch to Numeric turns this into "0" with
					// DecimalPlaces decimals.
					Text = "";
				}
			}
		}
		/// <summary>
		/// Changing this does not reformat the current text until the next set or focus loss.
		/// </summary>
		public int DecimalPlaces 
		{
			get { return m_DecPlaces; }
			set { m_DecPlaces = value; }
		}
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DateTime? DateValue 
		{
			get 
			{
				if (this.Mask == WEditBox_Mask.Date)
				{
					if (this.Text == null || this.Text =="") 
					{
						return null;
					}
					try 
					{
						return Convert.ToDateTime(this.Text);
					} 
					catch 
					{
						return null;
					}
				}
				else 
				{
					// Outside Date mode the getter reports today, and the setter does nothing.
					return DateTime.Today;
				}
			}
			set 
			{
				if (Mask == WEditBox_Mask.Date)
				{
					if (!value.HasValue)
						this.Text = null;
					else
						this.Text = DateToString(value.Value);
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public decimal? DecValue 
		{
			get 
			{
				if (this.Mask == WEditBox_Mask.Numeric)
				{
					try 
					{
						if (this.Text == null) 
						{
							return null;
						}
						return Convert.ToDecimal(this.Text);
					} 
					catch 
					{
						// Parse failures and non-Numeric masks both read as 0, not null.
						return 0;
					}
				}
				else 
				{
					return 0;
				}
			}
			set 
			{
				if (Mask == WEditBox_Mask.Numeric)
				{
					if (!value.HasValue)
						this.Text = null;
					else
						this.Text = value.Value.ToString("f" + m_DecPlaces.ToString());
				}
			}
		}   
        
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get 
			{
				string value = base.Text;
				// Empty text or a lone minus reads as "0", so DecValue can always parse partial
				// input.
				if (Mask == WEditBox_Mask.Numeric && value.Length == 0) 
				{
					value = "0";
				}
				if (Mask == WEditBox_Mask.Numeric && value == "-") 
				{
					value = "0";
				}
				return value;
			}
			set 
			{
				string t = value;
				if (Mask == WEditBox_Mask.Numeric) 
				{
					if (string.IsNullOrEmpty(t)) 
					{
						t = "0";
					}
					char decSeparator = Convert.ToChar(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
					// Both ',' and '.' become the culture separator before formatting; with "," as
					// separator, "1.5" becomes "1,50".
					t = t.Replace(',',decSeparator);
					t = t.Replace('.',decSeparator);
					t = Core.ConvertToDeciaml(t).ToString("f" + m_DecPlaces.ToString());
				}
				if (Mask == WEditBox_Mask.Date) 
				{
					base.Text = t;
				} 
				else 
				{
					base.Text =  t;
					// Clears Modified, so programmatic assignment does not count as a user edit.
					this.Modified = false;
				}
			}
		}

		public decimal DecMinValue 
		{
			get { return m_DecMinValue;}
			set {m_DecMinValue = value;}
		}
		
		public decimal DecMaxValue 
		{
			get {return m_DecMaxValue;}
			set {m_DecMaxValue = value;}
		}
		#endregion Properties
		#region WindowsHook
		/// <summary>
		/// Returns the last subscriber's result, or false when there are none.
		/// </summary>
		public virtual bool OnWndProc(ref Message m)
		{
			// provera poruka (sprecavanje ulaska znakova)
			if (ht != null)
				return ht(this, ref m);
			return false;
		}
		#endregion WindowsHook
			#region ISupportInitialize Members

		public void BeginInit()
		{
			m_Initing = true;
		}
		public void EndInit()
		{
			m_Initing = false;
			if (Mask == WEditBox_Mask.Date)
			{
				string date = Text;
				// Invalid text is replaced by a fixed fallback date. Dots and slashes are then
				// swapped for the culture separator; empty text counts as valid and stays empty.
				if (!IsDateOk(Text))
				{
					date = "01.01.2002";
				}
				string format = DateTimeFormatInfo.CurrentInfo.DateSeparator;
				date = date.Replace(".",format);
				date = date.Replace("/",format);
                
				Text = date;
			}
		}
		#endregion
		#region Nested classes

		private void WTextBoxBase_Validating(object sender, CancelEventArgs e)
		{
			if (m_WEditBox_Mask == WEditBox_Mask.Date) 
			{
				if (this.izlazEnter && this.Text == string.Empty)
				{
					return;
				}
				// Cancelling keeps focus in the box until the date parses.
				if (!IsDateOk(this.Text))
				{
					e.Cancel = true;	
					this.positionCursor = 0;
				}
			}
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the container that Dispose releases.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
	}
}
