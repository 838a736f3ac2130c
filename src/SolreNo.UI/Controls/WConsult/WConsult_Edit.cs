/*
 * Implements a code-lookup box: the user types a code into wEditBox1, or picks one through the
 * Lista button's browse form, and on validation a stored procedure is run with parameters derived
 * from the server. The found name goes into the read-only wEditBox2, and pIdSloga, pKolonaCetiri
 * and pKolonaPet keep the id and extra columns of the first row. Checking wCheckBox1 switches to
 * an "all" mode that collapses the entry row, forces the code to "0" and turns validation off. The
 * shared BazneKlase.Setuj.pGlavniVratioSam carries the code into each lookup and back from the
 * browse form. PreListClicked and PosleListClicked bracket the list button, and the first of them
 * can cancel it.
 */
namespace SolreNo.UI.Controls.WConsult
{
   using System;
   using System.Data;
   using System.Data.SqlClient;
   using System.Drawing;
   using System.Windows.Forms;
   using System.ComponentModel;

   /// <summary>
   /// Summary description for WConsult.
   /// </summary>
   public class WConsult_Edit : System.Windows.Forms.UserControl
   {
      #region Declaration
      /// <summary>
      /// Handlers get a CancelEventArgs before the list button does anything; setting Cancel ends
      /// wButton1_Click at once.
      /// </summary>
      public delegate void PreIzvrsenjaDugmetaListaClickedEventHandler(object source, CancelEventArgs ea);

      /// <summary>
      /// Raised at the end of a list click that was not cancelled and did not return early on a
      /// blank browse result, with pIdSloga, the name in wEditBox2 and the code in wEditBox1.
      /// </summary>
      public delegate void PosleIzvrsenjaDugmetaListaClickedEventHandler(object source, WConsultEventArgs ea);

      public System.Windows.Forms.GroupBox groupBox1;

      public SolreNo.UI.Controls.WCheckBox.WCheckBox wCheckBox1;

      public WLabel wLabel1;

      public WEditBox wEditBox1;

      public WEditBox wEditBox2;

      public WButton wButton1;

      private PreIzvrsenjaDugmetaListaClickedEventHandler preListClicked;

      private PosleIzvrsenjaDugmetaListaClickedEventHandler posleListClicked;
      /// <summary>
      /// The value is also pushed to wEditBox1; the getter reads only the local copy.
      /// </summary>
      public bool DaLiFocus
      {
         get { return daliFocus; }
         set
         {
            daliFocus = value;
            wEditBox1.DaLiFocus = value;
         }
      }

      private string m_TextID = "";
      private bool m_Required = false;
      private bool m_FormaPartneraCitaKonfiguraciju = true;
      private string m_SPGetData = "";
      private string m_Table = "";
      private string m_BwsForm = "";
      private string m_ParameterID = "";
      private string m_GroupID = "";
      /// <summary>
      /// Return value of the stored procedure from the last lookup: 0 means a row was found, as
      /// ImaPodataka reports. GetConsultData resets it to 0 before each query.
      /// </summary>
      private int _rowsReturned = 0;

      /// <summary>
      /// Id of the last found record, kept as text; "0" when nothing is selected or the result has
      /// no id column. IDIzabranogPodatka converts it to long.
      /// </summary>
      public string pIdSloga = "0";
      /// <summary>
      /// Fourth result column (index 3) of the last found row, or empty.
      /// </summary>
      public string pKolonaCetiri = "";
      /// <summary>
      /// Fifth result column (index 4) of the last found row, or empty.
      /// </summary>
      public string pKolonaPet = string.Empty;
      /// <summary>
      /// Result of reading configuration item 1099 in the BwsForm getter; the value 1 swaps the
      /// browse form and the table.
      /// </summary>
      int DaLiStaraFormaPartnera = 0;
      public System.ComponentModel.Container components = null;

      private bool daliFocus = false;
      /// <summary>
      /// Code returned by the browse form during the current list click. Toggling the checkbox
      /// clears it.
      /// </summary>
      private string sifrePrethodnoUcitanogPodatka = string.Empty;
      #endregion 

      public WConsult_Edit()
      {
         InitializeComponent();
         InicijalizujToolTip();

      }

      /// <summary>
      /// Gives each of the three child controls its own ToolTip instance with the same timing.
      /// </summary>
      private void InicijalizujToolTip()
      {
         ToolTip tt = new ToolTip();
         tt.SetToolTip(this.wEditBox1, "Unesite šifru za pretragu");
         tt.InitialDelay = 50;
         tt.AutoPopDelay = 2000;
         tt.Active = true;
         // In WinForms, assigning AutomaticDelay recomputes the other delays. Because it is
         // assigned last, the effective values become 500 ms initial and 5000 ms auto-pop.
         tt.AutomaticDelay = 500;

         ToolTip tt2 = new ToolTip();
         tt2.SetToolTip(this.wEditBox2, "Naziv naðenog podatka");
         tt2.InitialDelay = 50;
         tt2.AutoPopDelay = 2000;
         tt2.Active = true;
         tt2.AutomaticDelay = 500;

         ToolTip tt3 = new ToolTip();
         tt3.SetToolTip(this.wCheckBox1, "Oznaèite polje za sve podatke ili unesite šifru za konkretan podatak");
         tt3.InitialDelay = 50;
         tt3.AutoPopDelay = 2000;
         tt3.Active = true;
         tt3.AutomaticDelay = 500;
      }
      #region Component Designer generated code
      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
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

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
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
         this.groupBox1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
         this.wButton1.ButtonPressed += new ButtonPressedEventHandler(this.wButton1_Click);
         // 
         // wEditBox2
         // 
         this.wEditBox2.DecMaxValue = (new System.Decimal(new int[] {
                                                                     1316134911,
                                                                     2328,
                                                                     0,
                                                                     0}));
         this.wEditBox2.DecMinValue = (new System.Decimal(new int[] {
                                                                     1316134911,
                                                                     2328,
                                                                     0,
                                                                     -2147483648}));
         this.wEditBox2.Enabled = false;
         this.wEditBox2.Font = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
         this.wEditBox1.DecMaxValue = (new System.Decimal(new int[] {
                                                                     1316134911,
                                                                     2328,
                                                                     0,
                                                                     0}));
         this.wEditBox1.DecMinValue = (new System.Decimal(new int[] {
                                                                     1316134911,
                                                                     2328,
                                                                     0,
                                                                     -2147483648}));
         this.wEditBox1.Font = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
         this.wCheckBox1.Font = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
         this.wCheckBox1.Location = new System.Drawing.Point(3, 12);
         this.wCheckBox1.Name = "wCheckBox1";
         this.wCheckBox1.ReadOnly = false;
         this.wCheckBox1.Size = new System.Drawing.Size(13, 13);
         this.wCheckBox1.TabIndex = 0;
         this.wCheckBox1.TabStop = false;
         this.wCheckBox1.UseStaticViewStyle = false;
         this.wCheckBox1.CheckedChanged += new System.EventHandler(this.wCheckBox1_CheckedChanged);
         // 
         // WConsult_Edit
         // 
         this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(219)), ((System.Byte)(216)), ((System.Byte)(209)));
         this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                      this.groupBox1});
         this.Name = "WConsult_Edit";
         this.Size = new System.Drawing.Size(353, 29);
         this.groupBox1.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.wButton1)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.wEditBox2)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.wEditBox1)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.wCheckBox1)).EndInit();
         this.ResumeLayout(false);

      }
      #endregion

      [Description("Lexem ID.")]
      [Browsable(true)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      [Category("Albeno Properties")]
      public string TextID
      {
         get
         {
            return this.m_TextID;
         }
         set
         {
            this.m_TextID = value;
            // Forwarded so the label's caption follows the same text id.
            wLabel1.TextID = TextID;
         }
      }

      /// <summary>
      /// Only the BwsForm getter reads this; false keeps the configured partner form name without
      /// consulting configuration.
      /// </summary>
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      [Browsable(true)]
      [Description("Ako je bws podesen na BwsPartnerFKSt8_F da li se cita konfiguracija ili se dize navedena forma. FALSE - bezuslovno se dize forma BwsPartnerFKSt8_F")]
      [Category("Albeno Properties")]
      public bool FormaPartneraCitaKonfiguraciju
      {
         get
         {
            return this.m_FormaPartneraCitaKonfiguraciju;
         }
         set
         {
            this.m_FormaPartneraCitaKonfiguraciju = value;
         }
      }

      /// <summary>
      /// Mirrored to the label. When true, wEditBox1_Validating holds focus in the code box while
      /// no name has been found.
      /// </summary>
      [Browsable(true)]
      [Description("Is required on/off.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      [Category("Albeno Properties")]
      public bool Required
      {
         get
         {
            return this.m_Required;
         }
         set
         {
            this.m_Required = value;
            wLabel1.Required = Required;
         }
      }

      /// <summary>
      /// Name of the stored procedure that KreirajSqlSelectCmd runs. The first result table is also
      /// mapped under this name.
      /// </summary>
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      [Category("Albeno Properties")]
      [Description("SP to get data from.")]
      [Browsable(true)]
      public string SPGetData
      {
         get
         {
            return this.m_SPGetData;
         }
         set
         {
            this.m_SPGetData = value;
         }
      }
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      [Category("Albeno Properties")]
      [Description("Table to lookup data from.")]
      [Browsable(true)]
      public string Table
      {
         get
         {
            return this.m_Table;
         }
         set
         {
            this.m_Table = value;
         }
      }

      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      [Browsable(true)]
      [Description("Name of Browse Form.")]
      [Category("Albeno Properties")]
      public string BwsForm
      {
         // Reading this name has a side effect outside design mode. For the partner form with
         // FormaPartneraCitaKonfiguraciju true, it reads configuration item 1099, and a value of 1
         // overwrites m_BwsForm with "BwsPartner" and Table with "m_Partner". Later reads no
         // longer match the partner form name, so the switch stays.
         get
         {
            if (!this.DesignMode)
            {
               if (this.m_BwsForm.ToLower() == "bwspartnerfkst8_f" && FormaPartneraCitaKonfiguraciju)
               {
                  try
                  {
                     DaLiStaraFormaPartnera = BazneKlase.BazneFunkcije.GetStaticneStavkeKonfiguracijaPodatakInt(1099);
                  }
                  catch
                  {
                     // Any failure reading the setting counts as 0, so the configured form is
                     // kept.
                     DaLiStaraFormaPartnera = 0;
                  }
                  if (DaLiStaraFormaPartnera == 1)
                  {
                     m_BwsForm = "BwsPartner";
                     Table = "m_Partner";
                  }
               }
            }
            return this.m_BwsForm;
         }
         set
         {
            this.m_BwsForm = value;
         }
      }

      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      [Category("Albeno Properties")]
      [Description("Parameter place (4 numeric / 5 nvarchar).")]
      [Browsable(true)]
      public string ParameterID
      {
         get
         {
            return this.m_ParameterID;
         }
         set
         {
            this.m_ParameterID = value;
         }
      }
      [Description("Additional parameter for groups.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      [Category("Albeno Properties")]
      [Browsable(true)]
      public string GroupID
      {
         get
         {
            return this.m_GroupID;
         }
         set
         {
            this.m_GroupID = value;
         }
      }      

      private int m_SirinaPoljaSifre = 60;

      [Category("Albeno Properties")]
      [Browsable(true)]
      [Description("Sirina polja sifra")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      public int SirinaPoljaSifre
      {
         get
         {
            return this.m_SirinaPoljaSifre;
         }
         // The name box absorbs the change. Going from 60 to 80 makes wEditBox1 80 wide, shrinks
         // wEditBox2 by 20 and places it 2 px right of wEditBox1. OnLayout later recomputes the
         // name box width from the control width.
         set
         {
            int pomerajPocetneSirine = this.m_SirinaPoljaSifre;
            this.m_SirinaPoljaSifre = value;
            wEditBox1.Width = m_SirinaPoljaSifre;
            wEditBox2.Width = wEditBox2.Width + (pomerajPocetneSirine - this.m_SirinaPoljaSifre);
            wEditBox2.Left = wEditBox1.Right + 2;
         }
      }         



      /// <summary>
      /// When false, the Validating handler and UradiValidacijuIUcitajPodatak skip the lookup. The
      /// checkbox handler sets it to the opposite of Checked.
      /// </summary>
      private bool m_RadimValidaciju = true;

      public bool RadimValidaciju
      {
         get
         {
            return m_RadimValidaciju;
         }
         set
         {
            m_RadimValidaciju = value;
         }
      }

      //*******************Click check box empty panel****************
      public void wCheckBox1_CheckedChanged(object sender, EventArgs e)
      {
         // Checked means all records: the entry row collapses by 22 px, the code becomes "0", the
         // id and extra columns reset, and validation stops. Unchecking restores the 22 px, clears
         // the code and focuses it for typing. The designer sets Checked before attaching this
         // handler, so the initial 29 px height is already the checked layout.
         sifrePrethodnoUcitanogPodatka = string.Empty;
         wEditBox2.Text = string.Empty;
         wEditBox1.Enabled = !wCheckBox1.Checked;
         wButton1.Enabled = !wCheckBox1.Checked;
         RadimValidaciju = !wCheckBox1.Checked;

         if (wCheckBox1.Checked)
         {
            this.groupBox1.Height -= 22; this.Height -= 22;
            wEditBox1.Text = "0";
            pKolonaCetiri = string.Empty;
            pKolonaPet = string.Empty;
            pIdSloga ="0";
         }
         else
         {
            wEditBox1.Text = string.Empty;
            this.groupBox1.Height += 22; this.Height += 22;
            wEditBox1.Focus();
         }
      }

      /// <summary>
      /// Stretches the group and label to the control width, fills the remaining width with the
      /// name box, then puts the button 2 px after it. For example, width 353 with a 60 px button
      /// and an 85 px code box gives 353 − 60 − 85 − 11 = 197 px.
      /// </summary>
      protected override void OnLayout(LayoutEventArgs e)
      {
         base.OnLayout(e);
         groupBox1.Width = this.Width;
         wLabel1.Width = this.Width - 24;
         wEditBox2.Width = this.Width - wButton1.Width - wEditBox1.Width - 11;
         wButton1.Left = wEditBox2.Left + wEditBox2.Width + 2;
      }
      /// <summary>
      /// Builds the lookup command on the shared connection epConn. DeriveParameters needs an open
      /// connection, so the connection is opened only for that call and closed in finally. The data
      /// adapter then opens and closes it again for the query.
      /// </summary>
      private SqlCommand KreirajSqlSelectCmd()
      {
         try
         {


            SqlCommand cmdGetData = new SqlCommand(this.SPGetData, BazneKlase.Setuj.epConn);
            cmdGetData.CommandType = CommandType.StoredProcedure;
            BazneKlase.Setuj.epConn.Open();
            try
            {
               SqlCommandBuilder.DeriveParameters(cmdGetData);
            }
            finally
            {
               BazneKlase.Setuj.epConn.Close();
            }
            // These names must exist in the procedure, because the parameter indexer throws when
            // one is absent; GetConsultData catches and reports that.
            cmdGetData.Parameters["@Sifra_Preduzeca"].Value = BazneKlase.Setuj.pAktivnoPreduzece.ToString();

            // The table name is resolved through static configuration item 3553 from the hosting
            // form's type name and this control's name. FindForm is dereferenced, so the control
            // must be on a form.
            cmdGetData.Parameters["@tabela"].Value = BibliotekaKlasa.KonfiguracijaSpVratiNazivTabela.VratiNazivTabeleStatStavka(Table, 3553, this.FindForm().GetType().FullName, this.Name);
            cmdGetData.Parameters["@jezik_id"].Value = BazneKlase.Setuj.pGlavniJezik.ToString();

            // For m_radnikgarant with ParameterID "4", @sifra_nvar receives
            // ParametarStaticnaStavka1 instead of the code.
            if (Table.ToLower() == "m_radnikgarant")
            {
               if (ParameterID == "4")
               {
                  cmdGetData.Parameters["@sifra"].Value = wEditBox1.Text.Trim();
                  cmdGetData.Parameters["@sifra_nvar"].Value = ParametarStaticnaStavka1;
               }
               else if (ParameterID == "5")
               {
                  cmdGetData.Parameters["@sifra"].Value = "0";
                  cmdGetData.Parameters["@sifra_nvar"].Value = wEditBox1.Text.Trim();
               }
               if (GroupID != "")
                  cmdGetData.Parameters["@StaticnaStavka"].Value = GroupID;
            }

            else
            {
               if (ParameterID == "4")
               {
                  cmdGetData.Parameters["@sifra"].Value = wEditBox1.Text.Trim();
                  cmdGetData.Parameters["@sifra_nvar"].Value = wEditBox1.Text.Trim();
               }
               else if (ParameterID == "5")
               {
                  cmdGetData.Parameters["@sifra"].Value = "0";
                  cmdGetData.Parameters["@sifra_nvar"].Value = wEditBox1.Text.Trim();
               }
               if (GroupID != "")
                  cmdGetData.Parameters["@StaticnaStavka"].Value = GroupID;

               // Index 7 is positional, and DeriveParameters puts @RETURN_VALUE at index 0. For
               // these four tables it receives the current user's code; for other tables it
               // receives ParametarStaticnaStavka1, but only when that is set.
               if (Table.ToLower() == "m_robnagrupaartikal" || Table.ToLower() == "m_artikal" || Table.ToLower() == "m_orgjedinicakorid"
                  || Table.ToLower() == "m_artikalexartikal")
               {
                  cmdGetData.Parameters[7].Value = BazneKlase.Setuj.pSifraUsera.ToString();
               }
               else
               {
                  if (this.ParametarStaticnaStavka1 != string.Empty)
                  {
                     cmdGetData.Parameters[7].Value = this.ParametarStaticnaStavka1;
                  }
               }
            }

            return cmdGetData;
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// Fills a new DataSet. The first result set, which the adapter would name "Table", is mapped
      /// to the stored procedure name so that GetConsultData can find it as ds.Tables[SPGetData].
      /// </summary>
      private System.Data.DataSet IzvrsiSelectSqlCmd(System.Data.SqlClient.SqlCommand scGetData)
      {
         try
         {

            System.Data.SqlClient.SqlDataAdapter sdaPodaci = new System.Data.SqlClient.SqlDataAdapter(scGetData);
            System.Data.DataSet ds = new System.Data.DataSet("KonsultPodaci");
            sdaPodaci.TableMappings.Clear();
            sdaPodaci.TableMappings.Add("Table", this.m_SPGetData);
            sdaPodaci.Fill(ds);
            return ds;
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// Runs the lookup for the current code and returns the found name, filling pIdSloga and the
      /// extra columns from the first row. When nothing is found or anything throws, it clears both
      /// boxes, refocuses the code box, shows a message and returns an empty string.
      /// </summary>
      public string GetConsultData(string m_SPGetData)
      {
         string nazivPodatka = string.Empty;
         try
         {
            _rowsReturned = 0;
            SqlCommand cmdGetData = KreirajSqlSelectCmd();
            DataSet ds = IzvrsiSelectSqlCmd(cmdGetData);

            // The return value is read after Fill has consumed the results. 0 means found; any
            // other value is handled as no data.
            _rowsReturned = (int)cmdGetData.Parameters["@RETURN_VALUE"].Value;

            if (_rowsReturned == 0)
            {
               DataTable dtPodaci = ds.Tables[this.SPGetData];
               DataRow drRed = dtPodaci.Rows[0];
               nazivPodatka = drRed["Naziv"].ToString();
               // DataColumnCollection.Contains ignores case, so "id" also finds a column named Id.
               if (dtPodaci.Columns.Contains("id"))
               {
                  this.pIdSloga = drRed["Id"].ToString();
               }
               else this.pIdSloga = "0";
#region  treca kolona  
               // Columns are read by position. A result with fewer than four columns clears
               // pKolonaCetiri.
               if (dtPodaci.Columns.Count >= 4)
                  this.pKolonaCetiri = drRed[3].ToString();
               else this.pKolonaCetiri = string.Empty;
#endregion
#region  cetvrta kolona 
               try
               {
                  if (dtPodaci.Columns.Count >= 5)
                  {
                     // A five-column result whose fourth column is named poruka carries a message.
                     // If that text is non-empty it is shown, and the fifth column replaces the
                     // typed code.
                     if (dtPodaci.Columns.Count == 5 && dtPodaci.Columns[3].ColumnName.ToLower() == "poruka")
                     {
                        if (dtPodaci.Rows[0][3].ToString().Length > 0)
                        {
                           Albeno.Windows.Controls.GalromexDialogs.PorukaDlg.PrikaziInfoPoruku(dtPodaci.Rows[0][3].ToString());
                           this.wEditBox1.Text = dtPodaci.Rows[0][4].ToString();
                        }
                     }
                     this.pKolonaPet = drRed[4].ToString();
                  }
                  else this.pKolonaPet = string.Empty;
               }
               catch
               {
                  // A failure while reading the fifth column clears only pKolonaPet; the name and
                  // id already read are kept.
                  this.pKolonaPet = string.Empty;
               }
#endregion
            }
            else
            {
               // The no-data text comes from the active lexeme set, and the whole selection state
               // is reset after it is shown.
               Albeno.Windows.Controls.GalromexDialogs.PorukaDlg.PrikaziInfoPoruku(((Albeno.DomenskiModel.DomenskiObjekatNaziv)Albeno.Init.AktivniLeksemi.GetLeksemu((long)Albeno.Systems.LeksemeIDs.NemaPodataka)).Naziv.Originalni);
               this.pIdSloga = "0"; this.pKolonaCetiri = ""; this.pKolonaPet = "";
               wEditBox1.Text = string.Empty;
               wEditBox2.Text = string.Empty;
               this.ActiveControl = wEditBox1;
               this.ActiveControl.Focus();
               this.ActiveControl.Select();

            }
         }
         catch (Exception ex)
         {
            // The error is logged first, then the boxes are cleared and focus returned before the
            // message is shown.
            Albeno.Systems.ErrorHandling.LastError.LogErrorUEventLog(ex.Message);
            this.pIdSloga = "0"; this.pKolonaCetiri = "";
            wEditBox1.Text = string.Empty;
            wEditBox2.Text = string.Empty;
            this.ActiveControl = wEditBox1;
            wEditBox1.Focus();
            wEditBox1.Select();
            Albeno.Windows.Controls.GalromexDialogs.PorukaDlg.PrikaziInfoPoruku(ex.Message);
         }
         return nazivPodatka;
      }
      
      /// <summary>
      /// True when the last lookup returned 0; 0 is also the initial value.
      /// </summary>
      public bool ImaPodataka
      {
         get
         {
            return this._rowsReturned == 0;
         }
      }
      /// <summary>
      /// Runs the lookup first. For a required control, it then cancels leaving the code box while
      /// the name is empty, except when the mouse is over the list button, so Lista can still be
      /// clicked. The button rectangle adds this control's parent-relative Left and Top and is
      /// compared with the cursor in form client coordinates.
      /// </summary>
      private void wEditBox1_Validating(object sender, System.ComponentModel.CancelEventArgs e)
      {

         System.Diagnostics.Debug.WriteLine("Started wEditBox1_Validating", "WConsult_Edit");

         // da ne bi radila validacija kada smo sa selekcije presli na rukovanje
         if (RadimValidaciju)
         {
            UradiValidacijuIUcitajPodatak();

            Form f = this.FindForm();
            Rectangle r = new Rectangle(this.Left + this.wButton1.Left, this.Top + this.wButton1.Top, this.wButton1.Width, this.wButton1.Height);
            if (Required)
            {
               if (!r.Contains(f.PointToClient(Cursor.Position)))
               {
                  if (this.wEditBox2.Text == "")
                     e.Cancel = true;
               }
            }
         }

         System.Diagnostics.Debug.WriteLine("Ended wEditBox1_Validating", "WConsult_Edit");
      }

      /// <summary>
      /// Add and remove are synchronized on the instance; the same holds for PosleListClicked.
      /// </summary>
      public event PreIzvrsenjaDugmetaListaClickedEventHandler PreListClicked
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add { this.preListClicked += value; }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove { this.preListClicked -= value; }
      }

      public event PosleIzvrsenjaDugmetaListaClickedEventHandler PosleListClicked
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add { this.posleListClicked += value; }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove { this.posleListClicked -= value; }
      }

      /// <summary>
      /// Does nothing while RadimValidaciju is false. With ParameterID "4", an empty code clears
      /// both boxes, and a non-integer such as "12a" also shows a format message and refocuses the
      /// box. These checks run even when the box is disabled or read-only, but the query does not.
      /// </summary>
      private void UradiValidacijuIUcitajPodatak()
      {
         System.Diagnostics.Debug.WriteLine("Started UradiValidacijuIUcitajP\todatak", "WConsult_Edit");
         bool readWrite_ok = true;
         if (RadimValidaciju)
         {
            readWrite_ok = wEditBox1.Enabled && !wEditBox1.ReadOnly;

            bool can_search = true;

            if (ParameterID == "4")
            {
               try
               {
                  if (wEditBox1.Text.Trim().Length == 0)
                  {
                     can_search = false;
                     IsprazniVrednostiKonsulta();
                  }
                  else
                     Convert.ToInt32(wEditBox1.Text.Trim());
               }
               catch (Exception)
               {
                  can_search = false;
                  IsprazniVrednostiKonsulta();
                  Albeno.Windows.Controls.GalromexDialogs.PorukaDlg.PrikaziInfoPoruku("Podatak nije u oèekivanom formatu.\nUnesite celobrojnu vrednost za šifru");
                  SetUnosSifreFocus();
               }
            }

            if (can_search == true)
               if (readWrite_ok == true)
               {
                  // Unchecked: an empty code clears the name without a query. Checked: "0" or
                  // empty clears it. Any other code is copied to pGlavniVratioSam and looked up.
                  if (wCheckBox1.Checked == false)
                  {
                     if (wEditBox1.Text == "")
                        wEditBox2.Text = "";
                     else
                     {
                        BazneKlase.Setuj.pGlavniVratioSam = wEditBox1.Text;
                        wEditBox2.Text = this.GetConsultData(this.SPGetData);
                     }
                  }
                  else
                  {
                     if (wEditBox1.Text == "0" || wEditBox1.Text == "")
                     {
                        wEditBox2.Text = "";
                     }
                     else
                     {
                        BazneKlase.Setuj.pGlavniVratioSam = wEditBox1.Text;
                        wEditBox2.Text = this.GetConsultData(this.SPGetData);
                     }
                  }
               }
         }
         System.Diagnostics.Debug.WriteLine("Ended UradiValidacijuIUcitajPodatak", "WConsult_Edit");
      }

      private void IsprazniVrednostiKonsulta()
      {
         wEditBox1.Text = string.Empty;
         wEditBox2.Text = string.Empty;
      }

      /// <summary>
      /// Passes the button as sender to PreListClicked. The BwsForm name is checked with
      /// meVratiSPzaFormu; reading it may swap the form, as its getter describes. When accepted,
      /// the form is started and the chosen code is read back from pGlavniVratioSam. A null or
      /// blank result refocuses the code box and returns without raising PosleListClicked.
      /// </summary>
      private void wButton1_Click(object sender, System.EventArgs e)
      {
         CancelEventArgs eargs = new CancelEventArgs();
         if (preListClicked != null) preListClicked(sender, eargs);
         if (eargs.Cancel) return;

         if (BazneKlase.BazneFunkcije.meVratiSPzaFormu(BwsForm))
         {
            BazneKlase.BazneFunkcije.bfStartujFormu(BibliotekaKlasa.Class1.pFormaNamespace.Trim(), this.BwsForm);
            if (BazneKlase.Setuj.pGlavniVratioSam == null)
            {
               SetUnosSifreFocus();
               return;
            }
            if (BazneKlase.Setuj.pGlavniVratioSam.Trim().ToUpper().Length == 0)
            {
               SetUnosSifreFocus();
               return;
            }
            sifrePrethodnoUcitanogPodatka = BazneKlase.Setuj.pGlavniVratioSam.Trim();

            // The returned code is written into the box and looked up through the normal
            // validation path.
            wEditBox1.Text = BazneKlase.Setuj.pGlavniVratioSam.Trim();

            this.ActiveControl = wEditBox1;

            UradiValidacijuIUcitajPodatak();
            // SendKeys queues a TAB to the active window, moving focus on from the code box.
            if (sifrePrethodnoUcitanogPodatka.Length != 0)
               SendKeys.Send("{TAB}");

         }
         // Passes this control as the source, whereas PreListClicked receives the button.
         if (posleListClicked != null) posleListClicked(this, new WConsultEventArgs(this.pIdSloga, this.wEditBox2.Text, this.wEditBox1.Text));


      }

      private void SetUnosSifreFocus()
      {
         this.ActiveControl = wEditBox1;
         this.ActiveControl.Focus();
         this.ActiveControl.Select();
      }



      /// <summary>
      /// Setting this changes only the text; UcitajNaziv also loads the name.
      /// </summary>
      [Browsable(false)]
      public string Sifra
      {
         get
         {
            return this.wEditBox1.Text;
         }
         set
         {
            this.wEditBox1.Text = value;
         }
      }

      [Browsable(false)]
      public void UcitajNaziv()
      {
         UcitajNaziv(Sifra);
      }

      /// <summary>
      /// Sets the code and runs the same path as leaving the box, so it loads nothing while the
      /// checkbox is checked or the box is disabled. Lookup errors are handled inside
      /// GetConsultData; this catch covers the rest.
      /// </summary>
      public void UcitajNaziv(string sifraTrazenogPodatka)
      {
         try
         {
            System.Diagnostics.Debug.WriteLine("Started UcitajNaziv", "WConsult_Edit");
            Sifra = sifraTrazenogPodatka;
            UradiValidacijuIUcitajPodatak();
            System.Diagnostics.Debug.WriteLine("Ended UcitajNaziv", "WConsult_Edit");
         }
         catch (Exception ex)
         {
            Albeno.Systems.ErrorHandling.LastError.LogErrorUEventLog(ex);
            Albeno.Windows.Controls.GalromexDialogs.PorukaDlg.PrikaziGresku("Uèitavanje podataka šifru : " + wEditBox1.Text + " nije uspešno izvršen");
         }
      }

      /// <summary>
      /// -1 stands for all when the checkbox is checked; otherwise pIdSloga is converted, so "42"
      /// gives 42.
      /// </summary>
      [Browsable(false)]
      public long IDIzabranogPodatka
      {
         get
         {
            if (this.SveOrganizacioneJedinice)
               return -1;
            else
               return Convert.ToInt64(this.pIdSloga);
         }
      }

      /// <summary>
      /// Reads the checkbox state directly.
      /// </summary>
      [Browsable(false)]
      public bool SveOrganizacioneJedinice
      {
         get
         {
            return wCheckBox1.Checked;
         }
      }

      [Browsable(false)]
      public string Naziv
      {
         get
         {
            return this.wEditBox2.Text;
         }
         set
         {
            this.wEditBox2.Text = value;
         }
      }

      [Browsable(false)]
      public int SirinaConsultPolja
      {
         set
         {
         }
      }
      private string xParametarStaticnaStavka1 = string.Empty;
      public string ParametarStaticnaStavka1
      {
         get { return xParametarStaticnaStavka1; }
         set { xParametarStaticnaStavka1 = value; }
      }

   }

}
