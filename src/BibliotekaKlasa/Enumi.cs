namespace BibliotekaKlasa
{
    #region Tipovi podataka kolona (export / import)

    /// <summary>
    /// Tip (format) podatka kolone grida za export i import: datum, datum i vreme, vreme, decimalni broj,
    /// ceo broj, logicka vrednost kao znak, slika, centrirani tekst ...
    /// Vrednost se cuva u DefaultCellStyle.Tag kolone ili u listi tipova kolona za import.
    /// Skup imena je zbir imena koja koriste razne verzije exportera.
    /// </summary>
    public enum EpDataTypes
    {
        BOOLEAN,
        C1_AligneCenter,
        C1_Date,
        C1_DateTime,
        DATE,
        DATETIME,
        DATE_TIME,
        DEC,
        DECIMAL,
        DataGridViewDecimalColumn,
        DataGridViewMojButtonColumn,
        DataGridViewMojComboBoxColumn,
        DataGridViewMojDatumColonaMeseca,
        DataGridViewMojDatumSaVremenom,
        DataTypeDate,
        DataTypeDateTime,
        DataTypeDecimal,
        DataTypeImage,
        DataTypeTime,
        Date,
        DateTime,
        Datum,
        DatumVreme,
        Decimala,
        EP_DATE,
        EP_DATETIME,
        EP_DECIMAL,
        EP_TEXT,
        EP_TIME,
        ET_03_MONEY,
        ET_100_VREME,
        ET_97_BOOL_YESNO_EXPORT_DA_NE_ALIAS_AKTIVNOSTISTATUSOMMANUDA,
        ET_98_DATUM_VREME,
        ET_99_DATUM,
        EpBit,
        EpBool,
        EpBoolCenter,
        EpDTBoolAsBulletStarCheckMarkYesNo,
        EpDate,
        EpDateTime,
        EpDatum,
        EpDatumVrijeme,
        EpDecimal,
        EpDecimalPoentaza,
        EpDecimalniBroj,
        EpEnum_CHECK_MARK,
        EpEnum_DATE,
        EpEnum_DATETIME,
        EpEnum_DECIMAL,
        EpEnum_STRING_CENTER,
        EpH_Boolean,
        EpH_Date,
        EpH_DateTime,
        EpH_Decimal,
        EpH_FlagCenter,
        EpListaValuta,
        EpString,
        EpTextCenter,
        EpTime,
        EpTimeFromTicks,
        Godina,
        INT,
        INT_16,
        INT_32,
        INT_64,
        Integer,
        JMJ,
        STRING,
        TIME,
        TYPEBOOLEAN,
        TYPEDATE,
        TYPEDATETIME,
        TYPEDECIMAL,
        TYPETIME,
        VreExport,
        YYYYMMDDHH24MISS,
        _BOOL_YESNO,
        _DATE,
        _DATETIME,
        _NUMERIC,
        _TIME,
        dtDate,
        dtDateTime,
        dtDecimal,
        dtString,
        dtTime,
        epCENA,
        epDate,
        epDateTime,
        epEnum,
        epTime,
    }

    /// <summary>
    /// Oznaka formatiranja kolone za export (cuva se u DataGridViewColumn.DefaultCellStyle.Tag):
    /// decimalni broj, ceo broj, DA/NE, format broja, poravnanje udesno ...
    /// </summary>
    public enum EpH_ExportToAnyTagState
    {
        AsDecimal,
        AsInt32,
        AsYesNo,
        BOLCOL,
        BOOL,
        Bool,
        DECIMAL,
        Decimal,
        Decimal3,
        Double,
        EpBit,
        EpBoolAs01,
        EpDataTypes_Decimal,
        EpDataTypes_Int32,
        EpDataTypes_Int32_DA_NE,
        EpDecimal,
        EpETAS_BoolForRight,
        EpETAS_NumericForRight,
        EpETAS_StringForRight,
        EpH_BIT,
        EpH_Boolean,
        EpH_Decimal,
        EpH_INT32,
        EpH_Integer,
        EpH_Number,
        EpH_TagNumber,
        EpH_TagNumberInt,
        EpH_TagYN,
        EpInteger,
        EpNumberAsEnum,
        EpNumberDecimal,
        EpNumberFormatCurrency,
        EpNumberFormatGeneral,
        EpNumberInt32,
        INT,
        Int,
        Int32,
        Int32INT,
        Integer,
        NN_0_NEGATIVE_0_POSITIVE_NO_DECIMAL,
        NN_0_NE_1_DA_NO_DECIMAL,
        TN1,
        TN100000000000,
        ViewBitAsInteger,
        ViewIntegerAsBit,
        ViewIntegerAsDecimal,
        YESNO_IND,
        YesNo,
    }

    /// <summary>
    /// Tip podatka agregirane (sumirane) kolone u redu totala grupe.
    /// </summary>
    public enum EpAggregationDataType
    {
        DateTime,
        Decimal,
        EpDate,
        EpDouble,
        EpInt16,
        EpInt32,
        EpInt64,
        Int16,
        Int32,
        Int64,
        TYPEDATE,
        TYPEDECIMAL,
        TYPEINT16,
        TYPEINT32,
        TYPEINT64,
        YYYYMMDD,
        decim,
        int16,
        int32,
        int64,
    }

    #endregion

    #region Export / import

    /// <summary>
    /// Vrsta trazenog exporta.
    /// </summary>
    public enum EpH_ExportType
    {
        None,
        GridExport,
        ExportToAnyFileType,
    }

    /// <summary>
    /// Vrsta trazenog importa.
    /// </summary>
    public enum EpH_ImportType
    {
        NONE,
    }

    /// <summary>
    /// Tip reda u exportu master-detail grida.
    /// </summary>
    public enum EpH_TipRedaMasterDetailComponent
    {
        NULA,
        EpH_RedaItem,
    }

    #endregion

    #region Fiksne liste i PDV

    /// <summary>
    /// ID-evi fiksnih lista statickih stavki (sifarnik statickih stavki u bazi, kolone Fk_St_[ID]).
    /// </summary>
    public enum FIKSNE_LISTE
    {
        /// <summary>Poreske stope (Fk_St_645).</summary>
        PORESKE_STOPE = 645,
        /// <summary>Nacini oporezivanja (Fk_St_647).</summary>
        NACIN_POREZ = 647,
    }

    /// <summary>
    /// Tip unosa PDV stavke (kolona TipUnosa): A strana ili R strana.
    /// </summary>
    public enum PDVTipUnos
    {
        Unos_A_strana = 1,
    }

    /// <summary>
    /// Redni brojevi POPDV knjige, model 1 (PO-SD po prodaji, PO-ND po nabavci).
    /// </summary>
    public enum RBPODV_MODEL_KNJ_MODEL1_RB
    {
        po_prodaji = 1,
        po_nabavci = 2,
    }

    #endregion

    #region Greske

    /// <summary>
    /// Grupa obrade greske (prosledjuje se pomocnim funkcijama koje prijavljuju gresku).
    /// </summary>
    public enum ErrorHandling
    {
        Group5 = 5,
    }

    #endregion
}
