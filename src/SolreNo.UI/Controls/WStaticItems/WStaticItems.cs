/*
 * Shows a caption label and a drop-down whose items come from a stored procedure in a SQL Server
 * database, and keeps the chosen row's name, ID and five parameter columns in public properties.
 * On Load, FillDataSet derives the procedure's parameters, fills dataSet1 and adds each row's
 * Naziv_Stavke to the combo in row order, so combo index k addresses dataSet1.Tables[0].Rows[k].
 * The Load handler then copies row 0 into the properties and applies a default selection when
 * StaticTableID is 22. Picking an item copies that row's values and raises
 * WSelectionChangeCommitted; writing PostaviStaticItemID selects the item with a matching
 * Fk_Stat_Stavke and raises the event too. Setting Parametar4_SpOnDemand to 0 or more refills the
 * list, passing that value as an extra procedure argument.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using Europos.Windows.Controls.HubieDialogs;




namespace SolreNo.UI.Controls.WStaticItems
{
    public partial class WStaticItems : UserControl
    {
        public WStaticItems()
        {
            // Builds the label, the combo and the group box, and wires the Load and
            // SelectedIndexChanged handlers that drive all database access.
            InitializeComponent();
        }

        #region Event part

        /// <summary>
        /// Raised with the combo's new index after a user selection or after PostaviStaticItemID
        /// finds a matching row.
        /// </summary>
        public event WStaticItemsEventHandler WSelectionChangeCommitted;
        
       // Invoker
       protected virtual void OnWStaticItemsWSelectionChangeCommitted(WStaticItemsEventArgs e)
       {
          // The null check lets the control raise the event when no handler is attached.
          if (WSelectionChangeCommitted != null) WSelectionChangeCommitted(this, e);
       }

       /// <summary>
       /// Carries a snapshot of the combo index; a handler reads row data through
       /// dataSet1.Tables[0].Rows at that index or through the control's properties.
       /// </summary>
       public class WStaticItemsEventArgs : EventArgs
       {
          private readonly int m_SelectedIndex;

          public WStaticItemsEventArgs(int SelectedIndex)
          {
             m_SelectedIndex = SelectedIndex;
          }

          public int SelectedIndex
          {
             get { return m_SelectedIndex; }
          }
       }

       // Delegate declaration.
       public delegate void WStaticItemsEventHandler(object sender, WStaticItemsEventArgs e);
       #endregion
        

       /// <summary>
       /// The adapter and command are reused by both fill methods; the command's parameters are
       /// derived again on each fill.
       /// </summary>
       private SqlDataAdapter sqlDataAdapter1 = new SqlDataAdapter();
       private SqlCommand sqlCommand1 = new SqlCommand();
       /// <summary>
       /// Replaced by a fresh DataSet on each FillDataSet call, so a caller holding the old
       /// reference keeps the earlier rows.
       /// </summary>
       public DataSet dataSet1 = new DataSet();

       string m_Par = "";
       string m_Par1 = "";
       string m_Par2 = "";
       string m_Par3 = "";
       string m_Par4 = "";

       /// <summary>
       /// Loads the item list. The connection is opened only so DeriveParameters can read the
       /// procedure's signature, then closed, and Fill reopens and closes it on its own. Nothing
       /// runs in the designer.
       /// </summary>
       private void FillDataSet()
       {
           if (!DesignMode)
           {
               using (SqlConnection connection = new SqlConnection())
               {
                   string ir = "HUBIE";

                   connection.ConnectionString = Europos.Systems.Configurations.AppSettingsHelper.FormirajKonekcioniStringZaBazu(ir);

                   // An empty procedure name falls back to the default, so the property cannot
                   // leave the command without text.
                   if (StoredProcedure.Length == 0) StoredProcedure = "sp_VratiStaticneStavkeJezik";

                   sqlCommand1.CommandText = StoredProcedure;

                   sqlCommand1.CommandType = CommandType.StoredProcedure;
                   sqlCommand1.Connection = connection;
                   connection.Open();
                   try
                   {
                       // DeriveParameters replaces any parameters from a previous call and puts
                       // @RETURN_VALUE at index 0, so indexes 1 to 3 below are the procedure's
                       // first three declared parameters.
                       SqlCommandBuilder.DeriveParameters(sqlCommand1);
                   }
                   catch (Exception ex)
                   {
                       MessageBox.Show(ex.Message);
                   }
                   connection.Close();
                   // Company, language and table ID are set only after the parameters are derived,
                   // because deriving them would discard earlier values.
                   sqlCommand1.Parameters[1].Value = BazneKlase.Setuj.pAktivnoPreduzece;
                   sqlCommand1.Parameters[2].Value = BazneKlase.Setuj.pGlavniJezik;
                   sqlCommand1.Parameters[3].Value = StaticTableID;
                   sqlDataAdapter1.SelectCommand = sqlCommand1;

                   dataSet1 = new DataSet();

                   try
                   {
                       // On a repeated call the "Table" mapping already exists from the earlier
                       // call, and the exception from adding it again is swallowed so that mapping
                       // stays in use. The first result set becomes a table of that name, and a
                       // second one is left unmapped.
                       sqlDataAdapter1.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] { new System.Data.Common.DataTableMapping("Table", "sp_VratiStaticneStavkeJezik") });
                   }
                   catch { }

                   sqlDataAdapter1.Fill(dataSet1);
               }

               try { wComboBox1.Items.Clear(); }
               catch { }

               // The return value is read after Fill, once the procedure has finished. A nonzero
               // value leaves the combo empty and shows an error message.
               if ((int)sqlCommand1.Parameters["@RETURN_VALUE"].Value == 0)
               {
                   foreach (DataRow returnRow in dataSet1.Tables[0].Rows)
                   {
                       // Items are added in row order with surrounding spaces trimmed; the
                       // index-based lookups elsewhere depend on that order.
                       wComboBox1.Items.Add(returnRow["Naziv_Stavke"].ToString().Trim());
                   }

                   if (wComboBox1.Items.Count > 0) wComboBox1.SelectedIndex = 0;

                   // With TextID "0", the label text is taken from the first row of the second
                   // result set.
                   if (TextID == "0")
                   {
                       if (dataSet1.Tables[1] != null)
                       {
                           if (dataSet1.Tables[1].Rows.Count > 0) wLabel1.Text = dataSet1.Tables[1].Rows[0]["Naziv_Stat_Tab"].ToString();
                       }
                   }
               }
               else
               {

                   PorukaDlg.PrikaziGresku(BazneKlase.BazneFunkcije.dajTextPoruke("2"));
               } 
           }

       }

       /// <summary>
       /// Backing fields for the designer-visible properties; the setters for TextID and Required
       /// also forward the value to the label.
       /// </summary>
       bool m_Required = false;
       int m_StaticTableID = 0;
       string m_TextID = "";


       string m_StoredProcedure = "sp_VratiStaticneStavkeJezik";

       #region Properties
       [Description("Stored procedure 4 execution."), Browsable(true),
       DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("Europos Properties")]
       public string StoredProcedure
       {
          get { return m_StoredProcedure; }
          set { m_StoredProcedure = value; }
       }

       [Category("Europos Properties"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("Lexem ID.")]
       public string TextID
       {
          get { return m_TextID; }
          set
          {
              m_TextID = value;
              wLabel1.TextID = TextID;
          }
       }

       [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("Is required on/off."), Category("Europos Properties")]
       public bool Required
       {
          get { return m_Required; }
          set
          {
              m_Required = value;
              wLabel1.Required = Required;
          }
       }

       [Browsable(true), Description("Static table ID."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("Europos Properties")]
       public int StaticTableID
       {
          get { return m_StaticTableID; }
          set  { m_StaticTableID = value; }
       }

       int m_StaticItemID = 0;
       [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("Static table ID."), Browsable(true), Category("Europos Properties")]
       public int StaticItemID
       {
          get { return m_StaticItemID; }
          set { m_StaticItemID = value; }
       }

       string m_StaticItem = "";

       [Description("Static table ID."), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("Europos Properties")]
       public string StaticItem
       {
          get { return m_StaticItem; }
          set { m_StaticItem = value; }
       }

       [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("Parameter."), Browsable(true), Category("Europos Properties")]
       public string Par
       {
          get { return m_Par; }
          set { m_Par = value; }
       }

       [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("Parameter 01."), Category("Europos Properties"), Browsable(true)]
       public string Par1
       {
          get { return m_Par1; }
          set { m_Par1 = value; }
       }

       [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("Europos Properties"), Description("Parameter 02.")]
       public string Par2
       {
          get { return m_Par2; }
          set { m_Par2 = value; }
       }

       [Category("Europos Properties"), Description("Parameter 03."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true)]
       public string Par3
       {
          get { return m_Par3; }
          set { m_Par3 = value; }
       }

       [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("Europos Properties"), Description("Parameter 04.")]
       public string Par4
       {
          get { return m_Par4; }
          set { m_Par4 = value; }
       }

       /// <summary>
       /// While true, PostaviFkST22 may apply its default selection. PostaviStaticItemID clears it,
       /// so a value written before Load (when the list is still empty) still suppresses that
       /// default.
       /// </summary>
       public bool setDefaultValueFkSt22 = true;
       [Browsable(false), Description("Postavlja kombo box na StaticItemID")]
       public int PostaviStaticItemID
       {
           set 
           {
               
               // Scans the rows for Fk_Stat_Stavke equal to the value and selects the combo item
               // at the same index. For example, with IDs 101, 104 and 107 and value 104, k
               // reaches 1 and SelectedIndex becomes 1. With no match, the selection stays
               // unchanged and no event is raised.
               if (!DesignMode && dataSet1 != null)
               {
                   try
                       {
                           if (wComboBox1.Items.Count > 0 && dataSet1.Tables.Count>0)
                           {
                               int k = 0;

                               foreach (DataRow x in dataSet1.Tables[0].Rows)
                               {
                                   if (Convert.ToInt32(x["Fk_Stat_Stavke"]) == (value))
                                   {
                                       wComboBox1.SelectedIndex = k;
                                       OnWStaticItemsWSelectionChangeCommitted(new WStaticItemsEventArgs(wComboBox1.SelectedIndex));
                                       break;
                                   }
                                   k++;
                               }
                           }
                           // Cleared even when no row matched or the list was empty, which marks
                           // the selection as set by a caller.
                           setDefaultValueFkSt22 = false;
                       }
                       catch (Exception ex)
                       {
                           // Failures, such as a non-numeric Fk_Stat_Stavke, are only written to
                           // the trace output, and the selection stays where it was.
                           Trace.WriteLine(ex.Message);
                       }
               }
           }
       }

       #endregion

       /// <summary>
       /// -1 means no extra argument; only values from 0 upward trigger a refill.
       /// </summary>
       int m_Parametar4_SpOnDemand = -1;
       public int Parametar4_SpOnDemand
       {
           get { return m_Parametar4_SpOnDemand; }
           set { m_Parametar4_SpOnDemand = value;
           // Setting the property reloads the list at once, using the value just stored.
           if (value > -1) FillAfterLoadOnDemand();
           }
       }

       /// <summary>
       /// Works like FillDataSet, but it empties the existing DataSet instead of replacing it, and
       /// it clears the table mappings so that re-adding the "Table" mapping cannot collide. It
       /// sends the stored value as the fourth declared parameter. It does not copy row values into
       /// StaticItem or the Par properties itself.
       /// </summary>
       private void FillAfterLoadOnDemand()
       {
           if (!DesignMode)
           {
                wComboBox1.Items.Clear();
                dataSet1.Tables.Clear();

                if (sqlDataAdapter1.TableMappings.Count > 0) sqlDataAdapter1.TableMappings.Clear();

                using (SqlConnection connection = new SqlConnection())
                {
                    string ir = "HUBIE";

                    connection.ConnectionString = Europos.Systems.Configurations.AppSettingsHelper.FormirajKonekcioniStringZaBazu(ir);

                    if (StoredProcedure.Length == 0) StoredProcedure = "sp_VratiStaticneStavkeJezik";

                    sqlCommand1.CommandText = StoredProcedure;

                    sqlCommand1.CommandType = CommandType.StoredProcedure;
                    sqlCommand1.Connection = connection;
                    connection.Open();
                    try
                    {
                        SqlCommandBuilder.DeriveParameters(sqlCommand1);
                    }
                    catch (Exception ex)
                    {
                        // Here a failure to derive parameters is shown in an error dialog, not a
                        // plain message box.
                        PorukaDlg.PrikaziGresku(ex.Message);
                    }
                    connection.Close();


                    sqlCommand1.Parameters[1].Value = BazneKlase.Setuj.pAktivnoPreduzece;
                    sqlCommand1.Parameters[2].Value = BazneKlase.Setuj.pGlavniJezik;
                    sqlCommand1.Parameters[3].Value = StaticTableID;

                    if (Parametar4_SpOnDemand >= 0)
                        sqlCommand1.Parameters[4].Value = Parametar4_SpOnDemand;

                    sqlDataAdapter1.SelectCommand = sqlCommand1;
                    sqlDataAdapter1.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] { new System.Data.Common.DataTableMapping("Table", "sp_VratiStaticneStavkeJezik") });

                    sqlDataAdapter1.Fill(dataSet1);
                }

                if ((int)sqlCommand1.Parameters["@RETURN_VALUE"].Value == 0)
                {
                    foreach (DataRow returnRow in dataSet1.Tables[0].Rows)
                        wComboBox1.Items.Add(returnRow["Naziv_Stavke"].ToString().Trim());

                    // Selects the first item; StaticItem and the Par properties change only
                    // through the combo's change handler.
                    wComboBox1.SelectedIndex = 0;

                    if (TextID == "0")
                    {
                        if (dataSet1.Tables[1] != null)
                        {
                            if (dataSet1.Tables[1].Rows.Count > 0) wLabel1.Text = dataSet1.Tables[1].Rows[0]["Naziv_Stat_Tab"].ToString();
                        }
                    }
                }
                else
                {
                    PorukaDlg.PrikaziGresku(BazneKlase.BazneFunkcije.dajTextPoruke("2"));
                }
           }
       }

       /// <summary>
       /// Runs the first fill, then fills StaticItem, StaticItemID and Par to Par4 from row 0. The
       /// count guard skips that copy when the procedure returned no rows.
       /// </summary>
       private void WStaticItems_Load(object sender, EventArgs e)
       {
           if (!DesignMode)
           {
               FillDataSet();

               if (dataSet1.Tables.Count > 0 && dataSet1.Tables[0].Rows.Count > 0)
               {
               StaticItem = dataSet1.Tables[0].Rows[0]["Naziv_Stavke"].ToString();
               StaticItemID = Convert.ToInt32(dataSet1.Tables[0].Rows[0]["Fk_Stat_Stavke"].ToString());
               Par = dataSet1.Tables[0].Rows[0]["Parametar_Stavke"].ToString();
               Par1 = dataSet1.Tables[0].Rows[0]["Parametar_Stavke1"].ToString();
               Par2 = dataSet1.Tables[0].Rows[0]["Parametar_Stavke2"].ToString();
               Par3 = dataSet1.Tables[0].Rows[0]["Parametar_Stavke3"].ToString();
               Par4 = dataSet1.Tables[0].Rows[0]["Parametar_Stavke4"].ToString();
               }

               wComboBox1.EditStyle = EditStyle.Selectable;

               // Runs last so that the table 22 default overrides the row 0 selection made by the
               // fill.
               PostaviFkST22();
           }
       }

       /// <summary>
       /// Applies only to StaticTableID 22, and only while no caller has already chosen an item.
       /// The default ID is 104 unless the configuration lookup returns a positive value: a lookup
       /// result of 0 selects 104, and 57 selects 57.
       /// </summary>
       private void PostaviFkST22()
       {
           if(StaticTableID!= 22)
               return;

           if (!setDefaultValueFkSt22)
               return;

           int id_StP = 104;
           int idKonf = BazneKlase.BazneFunkcije.GetStaticneStavkeKonfiguracijaPodatakInt(1642);

           if (idKonf > 0)
               id_StP = idKonf;

           PostaviStaticItemID = id_StP;
           // PostaviStaticItemID clears the flag; setting it back lets a later reload apply the
           // default again.
           setDefaultValueFkSt22 = true;
       }

       /// <summary>
       /// Copies the selected row's columns into the public properties and then raises the
       /// committed event. It relies on combo index and row index matching.
       /// </summary>
       private void wComboBox1_SelectedIndexChanged(object sender, EventArgs e)
       {
           StaticItem = dataSet1.Tables[0].Rows[wComboBox1.SelectedIndex]["Naziv_Stavke"].ToString();
           StaticItemID = Convert.ToInt32(dataSet1.Tables[0].Rows[wComboBox1.SelectedIndex]["Fk_Stat_Stavke"].ToString());
           Par = dataSet1.Tables[0].Rows[wComboBox1.SelectedIndex]["Parametar_Stavke"].ToString();
           Par1 = dataSet1.Tables[0].Rows[wComboBox1.SelectedIndex]["Parametar_Stavke1"].ToString();
           Par2 = dataSet1.Tables[0].Rows[wComboBox1.SelectedIndex]["Parametar_Stavke2"].ToString();
           Par3 = dataSet1.Tables[0].Rows[wComboBox1.SelectedIndex]["Parametar_Stavke3"].ToString();
           Par4 = dataSet1.Tables[0].Rows[wComboBox1.SelectedIndex]["Parametar_Stavke4"].ToString();

           OnWStaticItemsWSelectionChangeCommitted(new WStaticItemsEventArgs(wComboBox1.SelectedIndex));
       }

       /// <summary>
       /// Repeats the Load sequence on demand: refill, copy row 0 into the properties, set the edit
       /// style and apply the table 22 default.
       /// </summary>
       public void zzReload()
       {
           if (!DesignMode)
           {
               FillDataSet();

               StaticItem = dataSet1.Tables[0].Rows[0]["Naziv_Stavke"].ToString();
               StaticItemID = Convert.ToInt32(dataSet1.Tables[0].Rows[0]["Fk_Stat_Stavke"].ToString());
               Par = dataSet1.Tables[0].Rows[0]["Parametar_Stavke"].ToString();
               Par1 = dataSet1.Tables[0].Rows[0]["Parametar_Stavke1"].ToString();
               Par2 = dataSet1.Tables[0].Rows[0]["Parametar_Stavke2"].ToString();
               Par3 = dataSet1.Tables[0].Rows[0]["Parametar_Stavke3"].ToString();
               Par4 = dataSet1.Tables[0].Rows[0]["Parametar_Stavke4"].ToString();

               wComboBox1.EditStyle = EditStyle.Selectable;
               PostaviFkST22();
           }
       }
    }
}
