/*
 * Builds a shared set of Excel cell styles for a C1XLBook and exposes them as static properties.
 * The styles use two row-band colours (level-1 and top-group) and a lightened header/total colour.
 * GetStylesUNI must run with the target book before any of the XLStyle properties declared here
 * are used, because until then they stay null. Each call builds new style objects bound to that
 * book and replaces every property. The nested export class carries static start and stop export
 * events, raised through methods that skip invocation when no handler is attached.
 */
using C1.C1Excel;
using System;
using System.IO.Compression;
using System.Net.Mail;
using System.Drawing;
using System.Windows.Forms;
using Europos.QR;
using Europos.Excel;
using EpControls;
using System.Runtime.Serialization.Formatters.Binary;
using Color = System.Drawing.Color;

namespace SolreNo.UI.Stampa
{
    public static partial class EpH_C1_Helper
    {      
        public static partial class EpH_StylesUNI
        {           
            /// <summary>
            /// Background for the level-1 bold styles. setStyles reads these public fields when it
            /// runs, so changing them affects only styles built by later GetStylesUNI calls.
            /// </summary>
            public static Color Nivo1BC = System.Drawing.ColorTranslator.FromHtml("#C5EFF7");
            public static Color Nivo1FC = System.Drawing.Color.Black;
            /// <summary>
            /// Background for the "TOP" bold variants and ST_TOP_GRP. These mark the outermost
            /// grouping level, as opposed to Nivo1BC.
            /// </summary>
            public static Color NivoTopGroupBC = System.Drawing.ColorTranslator.FromHtml("#C8F7C5");
            public static Color NivoTopGroupFC = System.Drawing.Color.Black;
            /// <summary>
            /// ControlPaint.LightLight lightens the teal base colour. The value is computed once at
            /// type initialization. It is shared by ST_HEADER and all three total styles.
            /// </summary>
            public static Color HeaderTotalBackColor = System.Windows.Forms.ControlPaint.LightLight(System.Drawing.ColorTranslator.FromHtml("#4ECDC4"));
            /// <summary>
            /// These properties are set only inside setStyles. Reading one before GetStylesUNI has
            /// run returns null.
            /// </summary>
            public static XLStyle ST_TOTAL_D { get; private set; }
            public static XLStyle ST_BOLD_T_GROUP { get; private set; }
            public static XLStyle ST_BOLD_PCT { get; private set; }
            public static XLStyle ST_REGULAR_PCT { get; private set; }
            public static XLStyle ST_BOLD_TOP_PCT { get; private set; }
            public static XLStyle ST_CHECK_MARK { get; private set; }
            public static XLStyle ST_CHECK_BULLET { get; private set; }
            public static XLStyle ST_BOLD_TIME { get; private set; }
            public static XLStyle ST_REGULAR_TIME { get; private set; }
            public static XLStyle ST_BOLD_DATE { get; private set; }
            public static XLStyle ST_REGULAR_DATE { get; private set; }
            public static XLStyle ST_BOLD_DECIMAL { get; private set; }
            public static XLStyle ST_REGULAR_DECIMAL { get; private set; }
            public static XLStyle ST_BOLD_TOP_DECIMAL { get; private set; }
            public static XLStyle ST_BOLD_TEXT_CENTER { get; private set; }
            public static XLStyle ST_REGULAR_TEXT_CENTER { get; private set; }
            public static XLStyle ST_BOLD_TOP_TEXT_CENTER { get; private set; }
            public static XLStyle ST_TOP_GRP { get; private set; }
            public static XLStyle ST_TOP1_GRP { get; private set; }
            public static XLStyle ST_BOLD_DATETIME { get; private set; }
            public static XLStyle ST_REGULAR_DATETIME { get; private set; }

            /// <summary>
            /// Public entry point for building the styles. Call it once for each workbook before
            /// writing styled cells. After a second workbook is prepared, every property refers to
            /// that workbook's styles.
            /// </summary>
            public static void GetStylesUNI(C1.C1Excel.C1XLBook xbook)
            {               
                setStyles(xbook);
            }

            private static void setStyles(C1XLBook book)
            {
                // "@" is Excel's text format, so values keep their typed form. "#" shows digits
                // without a forced zero, so 1234 shows as 1234 and 0 shows as an empty cell.
                ST_BOLD_T = new EpH_XLStyles.EpH_XLStyleBold(book, "@", Nivo1BC);
                ST_REGULAR_T = new EpH_XLStyles.EpH_XLStyleNormal(book, "@");
                ST_BOLD_TOP_T = new EpH_XLStyles.EpH_XLStyleBold(book, "@", NivoTopGroupBC);
                ST_BOLD_N = new EpH_XLStyles.EpH_XLStyleBold(book, "#", Nivo1BC);
                ST_REGULAR_N = new EpH_XLStyles.EpH_XLStyleNormal(book, "#");
                ST_BOLD_TOP_N = new EpH_XLStyles.EpH_XLStyleBold(book, "#", NivoTopGroupBC);
                // The header constructor is called either with a background colour or with a float
                // argument. The variants below differ only in that argument and in alignment.
                ST_HEADER = new EpH_XLStyles.EpH_XLStyleHeader(book, HeaderTotalBackColor);
                ST_HEADER_N = new EpH_XLStyles.EpH_XLStyleHeader(book, 12F);
                ST_HEADER_N1 = new EpH_XLStyles.EpH_XLStyleHeader(book, 8F);
                ST_HEADER_N2 = new EpH_XLStyles.EpH_XLStyleHeader(book, 10F);
                ST_HEADER_0 = new EpH_XLStyles.EpH_XLStyleHeader(book, 7.5F);
                // The constructor's horizontal alignment is overridden here, so these two header
                // variants are left-aligned.
                ST_HEADER_0.AlignHorz = XLAlignHorzEnum.Left;
                ST_HEADER_1 = new EpH_XLStyles.EpH_XLStyleHeader(book, 10F);
                ST_HEADER_1.AlignHorz = XLAlignHorzEnum.Left;
                // All three total styles share one background. The _N and _D styles then replace
                // the format and right-align numbers. With "#,##0.00", 1234.5 shows as 1,234.50.
                ST_TOTAL = new EpH_XLStyles.EpH_XLStyleTotal(book, HeaderTotalBackColor);
                ST_TOTAL_N = new EpH_XLStyles.EpH_XLStyleTotal(book, HeaderTotalBackColor);
                ST_TOTAL_N.Format = "#";
                ST_TOTAL_N.AlignHorz = XLAlignHorzEnum.Right;
                ST_TOTAL_D = new EpH_XLStyles.EpH_XLStyleTotal(book, HeaderTotalBackColor);
                ST_TOTAL_D.Format = "#,##0.00";
                ST_TOTAL_D.AlignHorz = XLAlignHorzEnum.Right;
                // The group caption has no number format and no band colour. It is anchored at the
                // top left with a double bottom border, separating the group title from its rows.
                ST_BOLD_T_GROUP = new EpH_XLStyles.EpH_XLStyleBold(book, "", Color.Empty);
                ST_BOLD_T_GROUP.AlignHorz = XLAlignHorzEnum.Left;
                ST_BOLD_T_GROUP.AlignVert = XLAlignVertEnum.Top;
                ST_BOLD_T_GROUP.BorderBottom = XLLineStyleEnum.Double;
                // The percent format multiplies by 100, so a stored 0.1234 shows as 12.34%. There
                // are bold level-1, regular and bold top-group variants, as for decimals below.
                ST_BOLD_PCT = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00%", Nivo1BC);
                ST_REGULAR_PCT = new EpH_XLStyles.EpH_XLStyleNormal(book, "#,##0.00%");
                ST_BOLD_TOP_PCT = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00%", NivoTopGroupBC);
                ST_BOLD_DECIMAL = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00", Nivo1BC);
                ST_REGULAR_DECIMAL = new EpH_XLStyles.EpH_XLStyleNormal(book, "#,##0.00");
                ST_BOLD_TOP_DECIMAL = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00", NivoTopGroupBC);
                // With an empty format and centred alignment, a single marker character sits in
                // the middle of the cell.
                ST_CHECK_MARK = new EpH_XLStyles.EpH_XLStyleNormal(book, "");
                ST_CHECK_MARK.AlignHorz = XLAlignHorzEnum.Center;
                // Time styles are centred in both the bold level-1 and the regular variant.
                ST_BOLD_TIME = new EpH_XLStyles.EpH_XLStyleBold(book, "00:00", Nivo1BC);
                ST_BOLD_TIME.AlignHorz = XLAlignHorzEnum.Center;
                ST_REGULAR_TIME = new EpH_XLStyles.EpH_XLStyleNormal(book, "00:00");
                ST_REGULAR_TIME.AlignHorz = XLAlignHorzEnum.Center;
                // Date styles use day.month.year order and are centred.
                ST_BOLD_DATE = new EpH_XLStyles.EpH_XLStyleBold(book, "dd.MM.yyyy", Nivo1BC);
                ST_BOLD_DATE.Format = "dd.MM.yyyy";
                ST_BOLD_DATE.AlignHorz = XLAlignHorzEnum.Center;
                ST_REGULAR_DATE = new EpH_XLStyles.EpH_XLStyleNormal(book, "dd.MM.yyyy");
                ST_REGULAR_DATE.Format = "dd.MM.yyyy";
                ST_REGULAR_DATE.AlignHorz = XLAlignHorzEnum.Center;
                // Centred text variants follow the same bold, regular and top-group pattern as the
                // left-aligned text styles above.
                ST_BOLD_TEXT_CENTER = new EpH_XLStyles.EpH_XLStyleBold(book, "@", Nivo1BC);
                ST_BOLD_TEXT_CENTER.AlignHorz = XLAlignHorzEnum.Center;
                ST_REGULAR_TEXT_CENTER = new EpH_XLStyles.EpH_XLStyleNormal(book, "@");
                ST_REGULAR_TEXT_CENTER.AlignHorz = XLAlignHorzEnum.Center;
                ST_BOLD_TOP_TEXT_CENTER = new EpH_XLStyles.EpH_XLStyleBold(book, "@", NivoTopGroupBC);
                ST_BOLD_TOP_TEXT_CENTER.AlignHorz = XLAlignHorzEnum.Center;
                // Band-only styles with no number format. They colour whole group rows with the
                // top-group or level-1 background.
                ST_TOP_GRP = new EpH_XLStyles.EpH_XLStyleBold(book, "", NivoTopGroupBC);
                ST_TOP1_GRP = new EpH_XLStyles.EpH_XLStyleBold(book, "", Nivo1BC);
                // Unlike ST_CHECK_MARK, this style is also centred vertically.
                ST_CHECK_BULLET = new EpH_XLStyles.EpH_XLStyleNormal(book, "");
                ST_CHECK_BULLET.AlignHorz = XLAlignHorzEnum.Center;
                ST_CHECK_BULLET.AlignVert = XLAlignVertEnum.Center;
                // Date-time styles add hours, minutes and seconds in 24-hour form to the date
                // pattern.
                ST_BOLD_DATETIME = new EpH_XLStyles.EpH_XLStyleBold(book, "dd.MM.yyyy HH:mm:ss", Nivo1BC);
                ST_BOLD_DATETIME.Format = "dd.MM.yyyy HH:mm:ss";
                ST_BOLD_DATETIME.AlignHorz = XLAlignHorzEnum.Center;
                ST_REGULAR_DATETIME = new EpH_XLStyles.EpH_XLStyleNormal(book, "dd.MM.yyyy HH:mm:ss");
                ST_REGULAR_DATETIME.Format = "dd.MM.yyyy HH:mm:ss";
                ST_REGULAR_DATETIME.AlignHorz = XLAlignHorzEnum.Center;
            }
        }

        [Serializable]
        public static partial class EpH_ExportToExcel
        {
            /// <summary>
            /// The event is static, so a subscribed handler stays attached across all exports until
            /// it is removed.
            /// </summary>
            public static event EpH_C1_StartExportEventHandler EpOnEpH_C1_StartExport;
            public static void OnEpH_C1_StartExport(object sender, EpH_C1_StartExportEventArgs e)
            {
                // The null check covers the case of no subscribers. Invoking a null delegate would
                // throw NullReferenceException.
                if (EpOnEpH_C1_StartExport != null)
                {
                    EpOnEpH_C1_StartExport(sender, e);
                }  
            }
            /// <summary>
            /// Counterpart of the start event, raised through OnEpH_C1_StopExport with the same
            /// no-subscriber check.
            /// </summary>
            public static event EpH_C1_StopExportEventHandler EpOnEpH_C1_StopExport;
            public static void OnEpH_C1_StopExport(object sender, EpH_C1_StopExportEventArgs e)
            {
                if (EpOnEpH_C1_StopExport != null)
                {
                    EpOnEpH_C1_StopExport(sender, e);
                }
            }
            private static Func<DataGridViewColumn, bool> filterFunc;
        }
    }
}
