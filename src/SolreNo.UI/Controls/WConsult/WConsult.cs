/*
 * A lookup control: the user either ticks the checkbox to accept every record, or types a code
 * that a stored procedure named by SPGetData resolves into a name shown in the read-only box
 * beside it. Ticking hides the code row by shrinking the control 22 pixels, and unticking restores
 * the row and re-enables entry. The Lista button raises the cancellable PreListClicked and passes
 * BwsForm to BazneFunkcije.bfStartujFormu. It then takes the code from Setuj.pGlavniVratioSam,
 * runs the same validation as leaving the code box, and raises PosleListClicked. Each lookup
 * leaves its result in pIdSloga, pKolonaCetiri and pKolonaPet, and PoslePopunjavanjaPodataka fires
 * at the end of every validation pass and whenever the box is ticked.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

using BazneKlase;
using BibliotekaKlasa;


namespace SolreNo.UI.Controls.WConsult
{

	public class WConsult : System.Windows.Forms.UserControl
	{
		#region Fields

		public GroupBox groupBox1;
		public SolreNo.UI.Controls.WCheckBox.WCheckBox wCheckBox1;
		public WLabel wLabel1;
		public WEditBox wEditBox1;
		public WEditBox wEditBox2;
		public WButton wButton1;

		#region Delegates

		public delegate void PreIzvrsenjaDugmetaListaClickedEventHandler(object source, CancelEventArgs ea); 
		public delegate void PosleIzvrsenjaDugmetaListaClickedEventHandler(object source, WConsultEventArgs ea); 
		public delegate void PoslePopunjavanjaPodatakaDelegat(object source,WConsultEventArgs ea);

		#endregion

		/// <summary>
		/// Backing delegates for the three custom events declared below: hu for PreListClicked, hv
		/// for PosleListClicked, hw for PoslePopunjavanjaPodataka.
		/// </summary>
		private PreIzvrsenjaDugmetaListaClickedEventHandler hu;
		private PosleIzvrsenjaDugmetaListaClickedEventHandler hv;
		private PoslePopunjavanjaPodatakaDelegat hw;

		private string m_TextID ="";
		private bool m_Required = false;
		private bool m_FormaPartneraCitaKonfiguraciju=true;
		private string m_SPGetData ="";
		private string m_Table ="";
		private string m_BwsForm ="";
		private string m_ParameterID="";
		private string m_GroupID="";
		private int _rowsReturned=0;

        /// <summary>
        /// Results of the last lookup: pIdSloga from the Id column, pKolonaCetiri from column index
        /// 3, pKolonaPet from column index 4; ticking the box resets them to "0" and empty.
        /// </summary>
        public string pIdSloga = "0";
        public string pKolonaCetiri = "";
        public string pKolonaPet = string.Empty;

        /// <summary>
        /// Caches the configuration value read in the BwsForm getter; a value of 1 switches the
        /// partner browse form.
        /// </summary>
        private int DaLiStaraFormaPartnera = 0;


		public System.ComponentModel.Container components = null;
        /// <summary>
        /// Code returned by the browse form on the last Lista click; cleared whenever the checkbox
        /// changes.
        /// </summary>
        private string sifrePrethodnoUcitanogPodatka = string.Empty;

		//property fields
        private int m_SirinaPoljaSifre = 60;
        private bool m_RadimValidaciju = true;
        private string xParametarStaticnaStavka1 = string.Empty;
		#endregion

		#region Constructors

		public WConsult()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			InicijalizujToolTip();
		}

		#endregion

        /// <summary>
        /// Each of the three inputs gets its own ToolTip, with the text fetched by message id
        /// through BazneFunkcije.dajTextPoruke.
        /// </summary>
        private void InicijalizujToolTip()
        {
            System.Windows.Forms.ToolTip tol = new ToolTip();
            tol.SetToolTip(wEditBox1, BazneKlase.BazneFunkcije.dajTextPoruke("3951"));
            tol.InitialDelay = 50;
            tol.AutoPopDelay = 2000;
            tol.Active = true;
            tol.AutomaticDelay = 500;

            ToolTip tol1 = new ToolTip();
            tol1.SetToolTip(wEditBox2, BazneKlase.BazneFunkcije.dajTextPoruke("3952"));
            tol1.InitialDelay = 50;
            tol1.AutoPopDelay = 2000;
            tol1.Active = true;
            tol1.AutomaticDelay = 500;

            ToolTip tol2 = new ToolTip();
            tol2.SetToolTip(wCheckBox1, BazneKlase.BazneFunkcije.dajTextPoruke("3953"));
            tol2.InitialDelay = 50;
            tol2.AutoPopDelay = 2000;
            tol2.Active = true;
            tol2.AutomaticDelay = 500;


        }

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// The checkbox and label sit on the visible strip, while the code box, name box and Lista
		/// button sit at y=33. The group box starts at y=-5 and is 32 high, and the control is 29
		/// high, so that row stays hidden until unticking adds 22 pixels. The checkbox starts
		/// ticked before its handler is attached, so no CheckedChanged runs here.
		/// </summary>
		private void InitializeComponent()
		{
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.wButton1 = new WButton();
            this.wEditBox2 = new WEditBox();
            this.wEditBox1 = new WEditBox();
            this.wLabel1 = new WLabel();
            this.wCheckBox1 = new SolreNo.UI.Controls.WCheckBox.WCheckBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.wButton1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wEditBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wEditBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wCheckBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.wButton1,
            this.wEditBox2,
            this.wEditBox1,
            this.wLabel1,
            this.wCheckBox1});
            this.groupBox1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(0, -5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(353, 32);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            // 
            // wButton1
            // 
            this.wButton1.Location = new System.Drawing.Point(288, 33);
            this.wButton1.Name = "wButton1";
            this.wButton1.Size = new System.Drawing.Size(60, 18);
            this.wButton1.TabIndex = 4;
            this.wButton1.TabStop = false;
            this.wButton1.Text = "Lista";
            this.wButton1.TextID = "119";
            this.wButton1.ButtonPressed += new ButtonPressedEventHandler(wButton1_Click);
            // 
            // wEditBox2
            // 
            this.wEditBox2.DecMaxValue = new decimal(new int[] {
            1316134911,
            2328,
            0,
            0});
            this.wEditBox2.DecMinValue = new decimal(new int[] {
            1316134911,
            2328,
            0,
            -2147483648});
            this.wEditBox2.Enabled = false;
            this.wEditBox2.Font = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wEditBox2.Location = new System.Drawing.Point(96, 33);
            this.wEditBox2.Name = "wEditBox2";
            this.wEditBox2.ReadOnly = true;
            this.wEditBox2.Size = new System.Drawing.Size(184, 18);
            this.wEditBox2.TabIndex = 3;
            this.wEditBox2.TabStop = false;
            this.wEditBox2.ViewStyle.EditColor = System.Drawing.Color.WhiteSmoke;
            this.wEditBox2.ViewStyle.EditDisabledColor = System.Drawing.Color.WhiteSmoke;
            this.wEditBox2.ViewStyle.EditReadOnlyColor = System.Drawing.Color.WhiteSmoke;
            // 
            // wEditBox1
            // 
            this.wEditBox1.DecimalPlaces = 0;
            this.wEditBox1.DecMaxValue = new decimal(new int[] {
            1316134911,
            2328,
            0,
            0});
            this.wEditBox1.DecMinValue = new decimal(new int[] {
            1316134911,
            2328,
            0,
            -2147483648});
            this.wEditBox1.Font = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wEditBox1.Location = new System.Drawing.Point(3, 33);
            this.wEditBox1.Name = "wEditBox1";
            this.wEditBox1.Size = new System.Drawing.Size(85, 18);
            this.wEditBox1.TabIndex = 2;
            this.wEditBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.wEditBox1.ViewStyle.EditColor = System.Drawing.Color.WhiteSmoke;
            this.wEditBox1.ViewStyle.EditFocusedColor = System.Drawing.Color.White;
            this.wEditBox1.Validating += new System.ComponentModel.CancelEventHandler(this.wEditBox1_Validating);
            // 
            // wLabel1
            // 
            this.wLabel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.wLabel1.Location = new System.Drawing.Point(19, 10);
            this.wLabel1.Name = "wLabel1";
            this.wLabel1.Required = false;
            this.wLabel1.Size = new System.Drawing.Size(329, 18);
            this.wLabel1.TabIndex = 1;
            this.wLabel1.TabStop = false;
            this.wLabel1.ViewStyle.ControlBackColor = System.Drawing.Color.WhiteSmoke;
            // 
            // wCheckBox1
            // 
            this.wCheckBox1.Checked = true;
            this.wCheckBox1.Font = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wCheckBox1.Location = new System.Drawing.Point(3, 12);
            this.wCheckBox1.Name = "wCheckBox1";
            this.wCheckBox1.ReadOnly = false;
            this.wCheckBox1.Size = new System.Drawing.Size(13, 13);
            this.wCheckBox1.TabIndex = 0;
            this.wCheckBox1.TabStop = false;
            this.wCheckBox1.UseStaticViewStyle = false;
            this.wCheckBox1.CheckedChanged += new System.EventHandler(this.wCheckBox1_CheckedChanged);
            // 
            // WConsult
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(219)))), ((int)(((byte)(216)))), ((int)(((byte)(209)))));
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.groupBox1});
            this.Name = "WConsult";
            this.Size = new System.Drawing.Size(353, 29);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.wButton1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wEditBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wEditBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wCheckBox1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
		#region Properties

		[Browsable(true)]
		[Category("Europos Properties")]
		[Description("Lexem ID.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string TextID
		{
			get {return m_TextID;}
			set
			{
				m_TextID = value;
				// Forwards the id to the caption label, which shows the matching text.
				wLabel1.TextID = TextID;
			}
		}
		[Browsable(true)]
		[Category("Europos Properties")]
		[Description("Ako je bws podesen na BwsPartnerFKSt8_F da li se cita konfiguracija ili se dize navedena forma. FALSE - bezuslovno se dize forma BwsPartnerFKSt8_F")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool FormaPartneraCitaKonfiguraciju
		{
			get {return m_FormaPartneraCitaKonfiguraciju;}
			set { m_FormaPartneraCitaKonfiguraciju=value;}
		}

		[Browsable(true)]
		[Category("Europos Properties")]
		[Description("Is required on/off.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Required
		{
			get {return m_Required;}
			set
			{
				m_Required = value;
				// Mirrors the flag on the label; Validating also reads Required to decide whether
				// an empty name keeps focus in the code box.
				wLabel1.Required = Required;
			}
		}
		[Browsable(true)]
		[Category("Europos Properties")]
		[Description("SP to get data from.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string SPGetData
		{
			get {return m_SPGetData;}
			set {m_SPGetData = value;}
		}
		[Browsable(true)]
		[Category("Europos Properties")]
		[Description("Table to lookup data from.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Table
		{
			get {return m_Table;}
			set {m_Table = value;}
		}
		[Browsable(true)]
		[Category("Europos Properties")]
		[Description("Name of Browse Form.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string BwsForm
		{
			get
			{
				// Outside the designer, reading this property may rewrite the form and table. When
				// the form is BwsPartnerFKSt8_F (in any letter case) and
				// FormaPartneraCitaKonfiguraciju is true, a configuration value of 1 replaces them
				// with BwsPartner and m_Partner. After that the name no longer matches, so the
				// configuration is not read again.
				if (!DesignMode)
				{
					if( m_BwsForm.ToLower()=="bwspartnerfkst8_f" && FormaPartneraCitaKonfiguraciju )
					{
						try
						{
							// A failed read counts as 0, which keeps the configured form.
							DaLiStaraFormaPartnera = BazneFunkcije.GetStaticneStavkeKonfiguracijaPodatakInt(1099 );
						}
						catch{DaLiStaraFormaPartnera = 0 ;}

						if (DaLiStaraFormaPartnera == 1)
						{
							m_BwsForm="BwsPartner";
							Table="m_Partner";
						}
					}
				}
				return m_BwsForm;
			}
			set {m_BwsForm = value;}
		}
		[Browsable(true)]
		[Category("Europos Properties")]
		[Description("Parameter place (4 numeric / 5 nvarchar).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ParameterID
		{
			get {return m_ParameterID;}
			set {m_ParameterID = value;}
		}
		[Browsable(true)]
		[Category("Europos Properties")]
		[Description("Additional parameter for groups.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string GroupID
		{
			get {return m_GroupID;}
			set {m_GroupID = value;}
		}
        [Browsable(true)]
        [Category("Europos Properties")]
        [Description("Sirina polja sifra")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int SirinaPoljaSifre
        {
            get { return m_SirinaPoljaSifre; }
            set 
            {
                // Moves width between the two boxes. For example, going from 60 to 80 widens the
                // code box by 20, narrows the name box by 20, and places the name box 2 pixels
                // right of the code box. OnLayout later recomputes the name box width from the
                // control width.
                int RazlikaPoSirinamaPolja = m_SirinaPoljaSifre;
                m_SirinaPoljaSifre = value;
                wEditBox1.Width = m_SirinaPoljaSifre;
                wEditBox2.Width = wEditBox2.Width + (RazlikaPoSirinamaPolja - m_SirinaPoljaSifre);
                wEditBox2.Left = wEditBox1.Right + 2;
            }
        }

    
        /// <summary>
        /// Gates lookups in Validating and UradiValidacijuIUcitajPodatak; the checkbox sets it to
        /// the opposite of its state, and a caller may set it afterwards.
        /// </summary>
        public bool RadimValidaciju
        {
            get { return m_RadimValidaciju; }
            set { m_RadimValidaciju = value; }
        }
		#endregion

		#region Events

		public void wCheckBox1_CheckedChanged(object sender, System.EventArgs e)
		{
            // Any change of the checkbox discards the previous browse result and the shown name.
            sifrePrethodnoUcitanogPodatka = string.Empty;

            wEditBox2.Text = string.Empty;
			wEditBox1.Enabled = !wCheckBox1.Checked;
			wButton1.Enabled = !wCheckBox1.Checked;
            
            //validaciju radim samo ako je wcheck Checked==false 
            RadimValidaciju = !wCheckBox1.Checked;

			// Ticking hides the code row by shrinking both the group box and the control 22
			// pixels, and resets the code to "0" and every result field.
			if(wCheckBox1.Checked)
			{
				groupBox1.Height -= 22;
				this.Height -= 22;
				wEditBox1.Text = "0";
				pKolonaCetiri = string.Empty ;
				pKolonaPet = string.Empty;
				pIdSloga = "0";

                //Ako sam cekirao sve org. jedinice moram da popunim naziv na ekranu na osnovu odabira
                if (hw != null)
                {
                    // Subscribers learn that the selection is now every record: id "0", empty
                    // name, code "0".
                    hw(this, new WConsultEventArgs(pIdSloga, wEditBox2.Text, wEditBox1.Text));
                }
			}
			else
			{
				// Unticking clears the code, shows the row again and puts focus in the code box.
				wEditBox1.Text = string.Empty;
				groupBox1.Height += 22;
				this.Height += 22;
                wEditBox1.Focus();
			}
		}


      
		#endregion
        
		/// <summary>
		/// Stretches the group box and label to the control width and gives the name box what
		/// remains after the code box, the button and 11 pixels of spacing. With width 353, a
		/// 60-wide button and an 85-wide code box, the name box gets 197 and the button sits 2
		/// pixels to its right.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			groupBox1.Width = this.Width;
			wLabel1.Width = this.Width - 24;
			wEditBox2.Width = this.Width - wButton1.Width - wEditBox1.Width - 11;
			wButton1.Left= wEditBox2.Left + wEditBox2.Width + 2;

		}

		private SqlCommand KreirajSqlSelectCmd()
		{
            
			try
			{
				SqlCommand cmdSelect = new SqlCommand(SPGetData , BazneKlase.Setuj.epConn);
				cmdSelect.CommandType = CommandType.StoredProcedure;
				Setuj.epConn.Open();
				try
				{
					SqlCommandBuilder.DeriveParameters(cmdSelect);
				}
				finally
				{
					Setuj.epConn.Close();
				}
				cmdSelect.Parameters["@Sifra_Preduzeca"].Value = BazneKlase.Setuj.pAktivnoPreduzece.ToString();

				// The table name is resolved from Table, the full type name of the host form and
				// this control's Name, so the control must already sit on a form.
				cmdSelect.Parameters["@tabela"].Value = BibliotekaKlasa.KonfiguracijaSpVratiNazivTabela.VratiNazivTabeleStatStavka(Table, 3553, this.FindForm().GetType().FullName, this.Name);
                cmdSelect.Parameters["@jezik_id"].Value = BazneKlase.Setuj.pGlavniJezik.ToString();

                // ParameterID chooses where the typed code goes. "4" sends it as @sifra, while "5"
                // sends "0" as @sifra and the code as @sifra_nvar; any other value leaves both as
                // derived. For m_radnikgarant with "4", @sifra_nvar carries
                // ParametarStaticnaStavka1 instead of the code.
                if (Table.ToLower() == "m_radnikgarant")
                {
                        if (ParameterID == "4")
                        {
                            cmdSelect.Parameters["@sifra"].Value = wEditBox1.Text.Trim();
                            cmdSelect.Parameters["@sifra_nvar"].Value = ParametarStaticnaStavka1;

                        }
                        else if (ParameterID == "5")
                        {
                            cmdSelect.Parameters["@sifra"].Value = "0";
                            cmdSelect.Parameters["@sifra_nvar"].Value = wEditBox1.Text.Trim();
                        }
                        if (GroupID != "") cmdSelect.Parameters["@StaticnaStavka"].Value = GroupID;

                    }
                else
                    {
                        if (ParameterID == "4")
                        {
                            cmdSelect.Parameters["@sifra"].Value = wEditBox1.Text.Trim();
                            cmdSelect.Parameters["@sifra_nvar"].Value = wEditBox1.Text.Trim();
                        }
                        else if (ParameterID == "5")
                        {
                            cmdSelect.Parameters["@sifra"].Value = "0";
                            cmdSelect.Parameters["@sifra_nvar"].Value = wEditBox1.Text.Trim();
                        }
                        if (GroupID != "") cmdSelect.Parameters["@StaticnaStavka"].Value = GroupID;

                        // For these four tables, the parameter at index 7 of the derived list
                        // (where @RETURN_VALUE comes first) gets the current user's code. For
                        // other tables it gets ParametarStaticnaStavka1 when that is not empty.
                        if (Table.ToLower() == "m_robnagrupaartikal" || Table.ToLower() == "m_artikal" || Table.ToLower() == "m_orgjedinicakorid" || Table.ToLower() == "m_artikalexartikal")
                        {
                            cmdSelect.Parameters[7].Value = BazneKlase.Setuj.pSifraUsera.ToString();
                        }
                        else if (ParametarStaticnaStavka1 != string.Empty)
                        {
                            cmdSelect.Parameters[7].Value = ParametarStaticnaStavka1;
                        }
                }
				return cmdSelect;
			}
			catch
			{
				throw;
			}

		}


		/// <summary>
		/// Fills a DataSet from the command and maps the adapter's default first result table to
		/// the procedure name, so GetConsultData can fetch it as Tables[SPGetData].
		/// </summary>
		private DataSet IzvrsiSelectSqlCmd(SqlCommand scGetData)
		{
			try
			{
				SqlDataAdapter myCommand = new SqlDataAdapter(scGetData);
				DataSet ds = new DataSet("KonsultPodaci");
				myCommand.TableMappings.Clear();
				myCommand.TableMappings.Add("Table", m_SPGetData);
				myCommand.Fill(ds);
				return ds;			
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Runs the lookup for the current code and returns the Naziv of the first row, or an empty
		/// string when nothing is found or anything throws. Along the way it fills pIdSloga,
		/// pKolonaCetiri and pKolonaPet and may show a message dialog.
		/// </summary>
		public string GetConsultData(string m_SPGetData)
		{
			string konsulNaziv = string.Empty;
			try
			{
				_rowsReturned=0;

				SqlCommand myCommand = KreirajSqlSelectCmd();
				DataSet consData = IzvrsiSelectSqlCmd(myCommand);
				// The return value is read after Fill has completed the call; 0 means found, and
				// any other value is treated as no data.
				_rowsReturned= (int)myCommand.Parameters["@RETURN_VALUE"].Value;
				if (_rowsReturned==0)
				{
					DataTable dt = consData.Tables[SPGetData];
					// A zero return with no rows makes Rows[0] throw, and the catch below handles
					// that.
					DataRow dr = dt.Rows[0];
					konsulNaziv=dr["Naziv"].ToString();
					// Without an id column, the id is "0".
					if (dt.Columns.Contains("id"))
					{
						pIdSloga = dr["Id"].ToString();
					}
					else pIdSloga="0";

					// Column indexes 3 and 4 are optional extra columns; with fewer columns the
					// matching field is emptied.
					if (dt.Columns.Count >= 4) pKolonaCetiri=dr[3].ToString();
					else pKolonaCetiri=string.Empty;
					try
					{
						if (dt.Columns.Count >= 5)
						{
                            // A five-column result whose column 3 is named poruka carries a
                            // message: a non-empty message is shown, and the code box is replaced
                            // with the value in column 4.
                            if (dt.Columns.Count == 5 && dt.Columns[3].ColumnName.ToLower() == "poruka")
                            {
                                if (dt.Rows[0][3].ToString().Length > 0)
                                {
                                    Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(dt.Rows[0][3].ToString());
                                    wEditBox1.Text = dt.Rows[0][4].ToString();
                                }
                            }
                            pKolonaPet = dr[4].ToString();

                        }
						else pKolonaPet = string.Empty;
					}
					catch
					{
						pKolonaPet = string.Empty;
					}
				}
				else
				{
					// Non-zero return: show the no-data text, clear the result fields and both
					// boxes, and return focus to the code box.
					Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(
                        ((Europos.DomenskiModel.DomenskiObjekatNaziv)Europos.Init.AktivniLeksemi.GetLeksemu(
                            (long)Europos.Systems.LeksemeIDs.NemaPodataka)).Naziv.Originalni);
					pIdSloga = "0";
					pKolonaCetiri="";
                    pKolonaPet = "";
                    wEditBox1.Text = string.Empty;
                    wEditBox2.Text = string.Empty;
				    ActiveControl = wEditBox1;
					wEditBox1.Focus();
					wEditBox1.Select();
				}
			}
			catch(Exception exc)
			{
				// Any failure is logged and shown, the id and the column-3 value are reset, both
				// boxes are cleared, and focus returns to the code box; the empty name is still
				// returned.
				Europos.Systems.ErrorHandling.LastError.LogErrorUEventLog(exc.Message);
				pIdSloga = "0";
				pKolonaCetiri="";
                wEditBox1.Text = string.Empty;
                wEditBox2.Text = string.Empty;
                ActiveControl = wEditBox1;
                wEditBox1.Focus();
                wEditBox1.Select();
				Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(exc.Message);
			}
			return konsulNaziv;
		}

		/// <summary>
		/// True when the last procedure return was 0. The field is reset to 0 at the start of each
		/// lookup, so it also reads true before any lookup and when a lookup throws before the
		/// return value is read.
		/// </summary>
		public bool ImaPodataka
		{
			get {return (_rowsReturned==0);}
		}

		/// <summary>
		/// With lookups enabled, this resolves the code and then keeps focus in the code box when
		/// Required is set and no name was found. Focus is not kept while the mouse is over the
		/// Lista button, so a click there to browse still goes through. The button rectangle is
		/// built from this control's and the button's positions and compared with the cursor in the
		/// form's client coordinates.
		/// </summary>
		private void wEditBox1_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
            System.Diagnostics.Debug.WriteLine("Started wEditBox1_Validating", "WConsult");
            if (RadimValidaciju)
            {
                UradiValidacijuIUcitajPodatak();

                System.Windows.Forms.Form frm = this.FindForm();
                Rectangle lokacijaButona = new Rectangle(this.Left + wButton1.Left, this.Top + wButton1.Top, wButton1.Width, wButton1.Height);
                if (Required && !lokacijaButona.Contains(frm.PointToClient(Cursor.Position))  && wEditBox2.Text == "")
                    e.Cancel = true;
            }
            System.Diagnostics.Debug.WriteLine("Ended wEditBox1_Validating", "WConsult");
		}


		#region UserEvents


		public event WConsult.PreIzvrsenjaDugmetaListaClickedEventHandler PreListClicked
		{
			add { hu+=value; } 
			remove{ hu -=value; } 
		}

		public event WConsult.PosleIzvrsenjaDugmetaListaClickedEventHandler PosleListClicked
		{
			add { hv+=value; } 
			remove{ hv -=value; } 
		}

		public event WConsult.PoslePopunjavanjaPodatakaDelegat PoslePopunjavanjaPodataka
		{
			add { hw+=value; } 
			remove{ hw -=value; } 
		}


        /// <summary>
        /// Metoda vrsi validaciju kada je konsult Partner i unet je string za @šifru i sa njim se poziva partner
        /// </summary>
        private void UradiValidacijuIUcitajPodatak()
        {
            System.Diagnostics.Debug.WriteLine("Started UradiValidacijuIUcitajP\todatak", "WConsult");

            // For ParameterID "4", an empty code clears both boxes and stops there. A code that
            // does not parse as Int32, such as "12a" or the overflowing "3000000000", clears them,
            // shows a message and refocuses the code box.
            if (RadimValidaciju)
            {
                bool Nastavi = true;
                if (ParameterID == "4")
                {
                    try
                    {
                        if (wEditBox1.Text.Trim().Length == 0)
                        {
                            Nastavi = false;
                            IsprazniVrednostiKonsulta();
                        }
                        else Convert.ToInt32(wEditBox1.Text.Trim());
                    }
                    catch (Exception)
                    {
                        Nastavi = false;
                        IsprazniVrednostiKonsulta();

                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("3954"));
                        SetUnosSifreFocus();
                
                    }

                }

                if (Nastavi)
                {
                    // Unticked: an empty code clears the name; otherwise the code is stored in the
                    // shared Setuj.pGlavniVratioSam and the name is looked up. The ticked branch
                    // runs only if RadimValidaciju was turned back on after ticking, and it treats
                    // "0" like empty.
                    if (!wCheckBox1.Checked)
                    {
                        if (wEditBox1.Text == "") wEditBox2.Text = "";
                        else
                        {
                            Setuj.pGlavniVratioSam = wEditBox1.Text;
                            wEditBox2.Text = GetConsultData(SPGetData);
                        }

                    }
                    else
                    {
                        if (wEditBox1.Text == "0" || wEditBox1.Text == "") wEditBox2.Text = "";
                        else
                        {
                            Setuj.pGlavniVratioSam = wEditBox1.Text;
                            wEditBox2.Text = GetConsultData(SPGetData);
                        }
                    }
                }
            }            
            //PosleGetData
            if (hw != null)
            {
                // Raised whether or not a lookup ran, so subscribers see the current id, name and
                // code after every pass.
                hw(this, new WConsultEventArgs(pIdSloga, wEditBox2.Text, wEditBox1.Text));
            }

            System.Diagnostics.Debug.WriteLine("Ended UradiValidacijuIUcitajPodatak", "WConsult");
        }

        /// <summary>
        /// Clears both boxes but leaves pIdSloga and the column fields from any earlier lookup.
        /// </summary>
        private void IsprazniVrednostiKonsulta()
        {
            wEditBox1.Text = string.Empty;
            wEditBox2.Text = string.Empty;
        }

     
		private void wButton1_Click(object sender, System.EventArgs e)
		{
			//The control is now responsible for throwing the events and managing two separate lists.
			CancelEventArgs cea = new CancelEventArgs(); 
			// A PreListClicked subscriber can set Cancel to stop the browse, and then
			// PosleListClicked is not raised either.
			if (hu != null ) hu(sender,cea ); 
			if(cea.Cancel) return;

         
                // The browse runs only when BazneFunkcije.meVratiSPzaFormu accepts BwsForm, and
                // reading BwsForm may first switch the form. The chosen code comes back in
                // Setuj.pGlavniVratioSam; a null or blank result refocuses the code box and
                // returns without raising PosleListClicked.
                if (BazneFunkcije.meVratiSPzaFormu(BwsForm))
                {

                    BazneFunkcije.bfStartujFormu(Class1.pFormaNamespace.Trim(), BwsForm);
                    if (Setuj.pGlavniVratioSam == null)
                    {
                        SetUnosSifreFocus();

                        return;
                    }
                    else
                        if (Setuj.pGlavniVratioSam.Trim().ToUpper().Length == 0)
                        {
                            SetUnosSifreFocus();

                            return;
                        }
                    sifrePrethodnoUcitanogPodatka = Setuj.pGlavniVratioSam.Trim();
                        // The chosen code goes through the normal validation path, and TAB then
                        // moves focus on past the control.
                        wEditBox1.Text = Setuj.pGlavniVratioSam.Trim();  
                        ActiveControl = wEditBox1;
                        UradiValidacijuIUcitajPodatak();
                        if (sifrePrethodnoUcitanogPodatka.Length != 0)

                            SendKeys.Send("{TAB}");
                }
			// Reached after a completed browse, or when the form check failed, and reports the
			// current id, name and code.
			if (hv != null ) hv(this, new WConsultEventArgs(pIdSloga,wEditBox2.Text,wEditBox1.Text) ); 
		}

        private void SetUnosSifreFocus()
        {
            this.ActiveControl = wEditBox1;
            this.ActiveControl.Focus();
            this.ActiveControl.Select();
        }

#endregion
        #region properties



        /// <summary>
        /// Direct access to the code text; setting it does not start a lookup, while UcitajNaziv
        /// does.
        /// </summary>
        [Browsable(false)]
        public string Sifra
        {
            get { return wEditBox1.Text; }
            set { wEditBox1.Text = value; }
        }

        /// <summary>
        /// Originalna metoda, popunjava naziv na forme za unetu sifru
        /// </summary>
        [Browsable(false)]
        public void UcitajNaziv()
        {
            UcitajNaziv(Sifra);
        }

        /// <summary>
        /// Metoda koju pozivaju SolreNo da popune podatak na konsultu
        /// sifraTrazenogPodatka - @sifru trazi se metodom GetData
        /// </summary>
        /// <param name="sifraTrazenogPodatka"></param>
        public void UcitajNaziv(string sifraTrazenogPodatka)
        {
            // Sets the code and runs the same validation as leaving the code box, so with the box
            // ticked and RadimValidaciju false only PoslePopunjavanjaPodataka fires. An exception
            // from that path is logged and shown together with the code.
            try
            {
                System.Diagnostics.Debug.WriteLine("Started UcitajNaziv", "WConsult");
                Sifra = sifraTrazenogPodatka;
                UradiValidacijuIUcitajPodatak();
                System.Diagnostics.Debug.WriteLine("Ended UcitajNaziv", "WConsult");
            }
            catch (Exception e)
            {

                Europos.Systems.ErrorHandling.LastError.LogErrorUEventLog(e);
                Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(BazneKlase.BazneFunkcije.dajTextPoruke("3955") + " " + wEditBox1.Text + " " + BazneKlase.BazneFunkcije.dajTextPoruke("3956"));
            }
        }



        [Browsable(false)]
        public long IDIzabranogPodatka
        {
            // -1 stands for all records while the box is ticked; otherwise the stored id is
            // parsed, which throws if it is not a number.
            get
            {
                if (SveOrganizacioneJedinice)
                    return -1;
                else
                    return Convert.ToInt64(pIdSloga);
            }
        }

        [Browsable(false)]
        public bool SveOrganizacioneJedinice
        {
            get { return this.wCheckBox1.Checked; }
        }
        [Browsable(false)]
        /// <summary>
        /// Vrati naziv sloga za unetu sifru
        /// </summary>
        public string Naziv
        {
            get { return wEditBox2.Text; }
            set { wEditBox2.Text = value; }
        }

        [Browsable(false)]
        public int SirinaConsultPolja
        {
            set
            {
            }
        }
        public string ParametarStaticnaStavka1
        {
            get { return xParametarStaticnaStavka1; }
            set { xParametarStaticnaStavka1 = value; }
        }
           
   

		#endregion

	}
}
