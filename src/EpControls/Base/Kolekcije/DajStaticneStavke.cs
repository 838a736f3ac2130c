using System.Data;
using System.Data.SqlClient;
using BazneKlase;

namespace EpControls.Base.Kolekcije
{
    /// <summary>
    /// Puni staticne stavke jedne staticne tabele iz baze (sp_VratiStaticneStavkeJezik, kao WStaticItems):
    /// parametri po redu aktivno preduzece, jezik i id staticne tabele. Tabela 0 su stavke, tabela 1 naziv
    /// staticne tabele (Naziv_Stat_Tab). Procedura vraca stavke konfigurisane za aktivno preduzece
    /// (zajednicke i njegove), pa Napuni i NapuniSamoKonfigurisane citaju isti skup.
    /// </summary>
    public static class DajStaticneStavke
    {
        private const string SP_STATICNE_STAVKE = "sp_VratiStaticneStavkeJezik";

        public static EpStStCollection Napuni(int idStaticneTabele)
        {
            return Ucitaj(idStaticneTabele);
        }

        public static EpStStCollection NapuniSamoKonfigurisane(int idStaticneTabele)
        {
            return Ucitaj(idStaticneTabele);
        }

        private static EpStStCollection Ucitaj(int idStaticneTabele)
        {
            DataSet podaci = new DataSet();
            using (SqlCommand cmd = new SqlCommand(SP_STATICNE_STAVKE, Setuj.epConn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                Setuj.epConn.Open();
                try
                {
                    SqlCommandBuilder.DeriveParameters(cmd);
                }
                finally
                {
                    Setuj.epConn.Close();
                }
                cmd.Parameters[1].Value = Setuj.pAktivnoPreduzece;
                cmd.Parameters[2].Value = Setuj.pGlavniJezik;
                cmd.Parameters[3].Value = idStaticneTabele;

                using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                    adapter.Fill(podaci);

                if ((int)cmd.Parameters["@RETURN_VALUE"].Value != 0)
                    throw new DataException(BazneFunkcije.dajTextPoruke("2"));
            }

            string nazivTabele = string.Empty;
            if (podaci.Tables.Count > 1 && podaci.Tables[1].Rows.Count > 0)
                nazivTabele = podaci.Tables[1].Rows[0]["Naziv_Stat_Tab"].ToString();

            EpStStCollection stavke = new EpStStCollection(nazivTabele);
            if (podaci.Tables.Count > 0)
            {
                foreach (DataRow red in podaci.Tables[0].Rows)
                    stavke.Add(new EpStaticnaStavka(red));
            }
            return stavke;
        }
    }
}
