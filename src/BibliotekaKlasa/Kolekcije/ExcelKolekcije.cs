using System;
using System.Collections.Generic;

namespace BibliotekaKlasa.Kolekcije
{
    /// <summary>
    /// Vrsta (format) objekta Excel dokumenta: cena, kolicina, detalj, zaglavlje, podebljan tekst/total,
    /// i SQL tipovi kolona (date, numeric, currency ...).
    /// </summary>
    public enum ExcelObjectType
    {
        @double,
        @float,
        CalculationCrossGridStampaFormatNumber,
        CalculationCrossGridStampaFormatNumber4,
        Cena,
        Check,
        Decimal,
        Detalj,
        Detalj3Poz,
        HeaderCenterNoBackground,
        HeaderCenterNoBackgroundCol7,
        Kolicina,
        Number,
        String,
        TextInfoBold1,
        TextInfoBold2,
        TextTotalnoBold1,
        TextTotalnoBold2,
        TipDoc2,
        TipDoc3,
        TipDoc4,
        TipDoc5,
        currency,
        date,
        datetime,
        decimalnaCelija,
        decimalnaCelija2,
        desniText,
        desniTextBold,
        integer,
        numeric,
        smallint,
        text,
    }

    /// <summary>
    /// Jedna celija Excel dokumenta definisanog sablonom: red, kolona (od 1), vrednost, spajanje, podebljanje, boja pozadine i vrsta formata.
    /// </summary>
    [Serializable]
    public class ExcelDocumentObject
    {
        /// <summary>Red u dokumentu (od 1).</summary>
        public int DocumentRow { get; set; }
        /// <summary>Kolona u dokumentu (od 1).</summary>
        public int DocumentCol { get; set; }
        public object Value { get; set; }
        public ExcelObjectType TipObjekta { get; set; }
        public bool DaLiMerge { get; set; }
        public bool FontBold { get; set; }
        public bool ImaBackColor { get; set; }
    }

    /// <summary>
    /// Jedan sheet dokumenta: celije (ExcelDocumentObject) i naziv sheet-a.
    /// </summary>
    [Serializable]
    public class ExcelDocumentCollection : List<ExcelDocumentObject>
    {
        public string SheetName { get; set; }
    }

    /// <summary>
    /// Svi sheet-ovi dokumenta.
    /// </summary>
    [Serializable]
    public class ExcelSheetsCollection : List<ExcelDocumentCollection>
    {
    }
}
