using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

using System.Drawing;
using System.Reflection;


using BazneKlase;
using System.Linq;
using BibliotekaKlasa;

namespace SolreNo.UI.Stampa
{

    public static partial class EpH_C1_Helper
    {

        private static string GetTekstPoruke(int pIdLex)
        {
            return BazneKlase.BazneFunkcije.dajTextPoruke(pIdLex.ToString());
        }

        private static string GetTekstLekseme(int pIdLex)
        {
            return BazneKlase.BazneFunkcije.bfMojCaption(pIdLex.ToString());
        }

        private static string CHECK_MARK = "✔";				// Unicode symbol ✔

        /// <summary>
        /// Each call builds a new style bound to xlbook1, so a style from one book must not be
        /// reused in another. Both overloads produce the same look.
        /// </summary>
        private static C1.C1Excel.XLStyle GetHeaderStyle(int column, System.Drawing.Color[] colors, C1.C1Excel.C1XLBook xlbook1, List<int> OdKolone)
        {

            var headerStyle = new C1.C1Excel.XLStyle(xlbook1);
            headerStyle.Font = new Font("Arial", 8, FontStyle.Bold);
            headerStyle.BackColor = Color.LightYellow;
            headerStyle.ForeColor = Color.Black;
            headerStyle.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Center;
            headerStyle.AlignVert = C1.C1Excel.XLAlignVertEnum.Center;
            headerStyle.BorderBottom = C1.C1Excel.XLLineStyleEnum.Double;
            headerStyle.BorderLeft = C1.C1Excel.XLLineStyleEnum.Thin;
            headerStyle.BorderRight = C1.C1Excel.XLLineStyleEnum.Thin;
            headerStyle.BorderTop = C1.C1Excel.XLLineStyleEnum.Thin;
            headerStyle.WordWrap = true;
            headerStyle.BorderColorBottom = headerStyle.BorderColorTop =	headerStyle.BorderColorRight = headerStyle.BorderColorLeft = Color.FromArgb(192, 192, 192); //siva

            return headerStyle;
        }


        private static C1.C1Excel.XLStyle GetHeaderStyle(int column, C1.C1Excel.C1XLBook xlbook1)
        {
            var headerStyle = new C1.C1Excel.XLStyle(xlbook1);
            headerStyle.Font = new Font("Arial", 8, FontStyle.Bold);
            headerStyle.BackColor = Color.LightYellow;
            headerStyle.ForeColor = Color.Black;
            headerStyle.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Center;
            headerStyle.AlignVert = C1.C1Excel.XLAlignVertEnum.Center;
            headerStyle.BorderBottom = C1.C1Excel.XLLineStyleEnum.Double;
            headerStyle.BorderLeft = C1.C1Excel.XLLineStyleEnum.Thin;
            headerStyle.BorderRight = C1.C1Excel.XLLineStyleEnum.Thin;
            headerStyle.BorderTop = C1.C1Excel.XLLineStyleEnum.Thin;
            headerStyle.WordWrap = true;
            headerStyle.BorderColorBottom = headerStyle.BorderColorTop = headerStyle.BorderColorRight = headerStyle.BorderColorLeft = Color.FromArgb(192, 192, 192); //siva

            return headerStyle;
        }

        /// <summary>
        /// Null or whitespace names get the same 2000 as "Naziv", and "Naziv" is matched trimmed
        /// and case-insensitively. Every other column gets 1400.
        /// </summary>
        private static int GetColumnWidth(string columnName)
        {
            if (columnName.EpH_IsNullOrWhiteSpace()) return 2000;
            string cn = columnName;
            int colWidth = 0;

            if (cn.Trim().ToLower() == "Naziv".Trim().ToLower())
            {
                colWidth = 2000;
            }

            else
            {
                colWidth = 1400;
            }

            return colWidth;
        }

        /// <summary>
        /// Compares the names trimmed and case-insensitively. If either name is null, the exception
        /// is swallowed and the result stays true.
        /// </summary>
        private static bool IsContinue(DataGridViewColumn cl, string dataPropertyName)
        {
            bool isContinue = true;

            try
            {
                //neke kolone je potrebno preskociti:
                isContinue = (cl.DataPropertyName.ToLower().Trim().ToString().Equals(dataPropertyName.ToLower().Trim()));
            }
            catch { }

            return isContinue;
        }

        private static bool IsContinue(this DataColumn cl, string columnName)
        {
            bool isContinue = true;

            try
            {
                //neke kolone je potrebno preskociti:
                isContinue = (cl.ColumnName.ToLower().Trim().ToString().Equals(columnName.ToLower().Trim()));
            }
            catch { }

            return isContinue;
        }



        /// <summary>
        /// An empty or all-space argument matches every column, because Contains("") is true. A
        /// null name leaves the result true.
        /// </summary>
        private static bool IsContaining(DataGridViewColumn cl, string dataPropertyName)
        {
            bool isContinue = true;

            try
            {
                //neke kolone je potrebno preskociti:
                isContinue = (cl.DataPropertyName.ToLower().Trim().ToString().Contains(dataPropertyName.ToLower().Trim()));
            }
            catch { }

            return isContinue;
        }

        private static bool IsContaining(DataColumn cl, string columnName)
        {
            bool isContinue = true;

            try
            {
                //neke kolone je potrebno preskociti:
                isContinue = (cl.ColumnName.ToLower().Trim().ToString().Contains(columnName.ToLower().Trim()));
            }
            catch { }

            return isContinue;
        }



        /// <summary>
        /// An empty or all-space argument matches every column, because StartsWith("") is true. A
        /// null name leaves the result true.
        /// </summary>
        private static bool IsStartsWith(this DataColumn cl, string columnName)
        {
            bool isContinue = true;

            try
            {
                //neke kolone je potrebno preskociti:
                isContinue = (cl.ColumnName.ToLower().Trim().ToString().StartsWith(columnName.ToLower().Trim()));
            }
            catch { }

            return isContinue;
        }

        private static bool IsStartsWith(DataGridViewColumn cl, string dataPropertyName)
        {
            bool isContinue = true;

            try
            {
                //neke kolone je potrebno preskociti:
                isContinue = (cl.DataPropertyName.ToLower().Trim().ToString().StartsWith(dataPropertyName.ToLower().Trim()));
            }
            catch { }

            return isContinue;
        }


        public static int GetMaxRowsPerSheet()
        {
            int Max_Rows_Per_WorkSheet = 0;

            try
            {

                using (C1.C1Excel.C1XLBook xlbook = new C1.C1Excel.C1XLBook())
                {

                    // The compatibility mode has to be set before MaxRows is read, because the row
                    // limit depends on it.
                    xlbook.CompatibilityMode = C1.C1Excel.CompatibilityMode.Excel2007;	// Excel2000 = 65536 rows, Excel2007 = 1048576 rows

                    // MaxRows is not public, so it is read through reflection after the Excel2007
                    // mode is set. Any failure on the way, such as a missing property or a null
                    // value, is swallowed and the method returns 0, so callers must treat 0 as
                    // "limit unknown".
                    Max_Rows_Per_WorkSheet = typeof(C1.C1Excel.C1XLBook).GetProperty("MaxRows", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(xlbook, null).AspToInt32();

                }


            }
            catch { }

            return Max_Rows_Per_WorkSheet;
        }


        #region klase EpH_ListaGrupaKolona i EpH_GrupaKolona
        /// <summary>
        /// A list of column groups keyed by ZajednickiHeaderText. Lookups assume header texts are
        /// unique, because only the first match is ever used.
        /// </summary>
        [Serializable]
        public class EpH_ListaGrupaKolona : List<EpH_GrupaKolona>
        {

            /// <summary>
            /// First throws when no group has this header text, and the catch then creates the
            /// group. Matching is case-sensitive, and the same index can be added twice to one
            /// group.
            /// </summary>
            public void FillGrupaKolona(string nazivGrupe, int columnIndex)
            {
                try
                {
                    EpH_GrupaKolona grupaKolona = this.First(p => p.ZajednickiHeaderText == nazivGrupe);
                    grupaKolona.SetGrupaKolona(nazivGrupe, columnIndex);
                }
                catch
                {
                    EpH_GrupaKolona grupaKolona = new EpH_GrupaKolona(nazivGrupe, columnIndex);
                    this.Add(grupaKolona);
                }
            }

            /// <summary>
            /// The group name is the second '_' segment of DataPropertyName, so "Iznos_Q1_X" gives
            /// "Q1". With no '_' or no matching group, the exception is swallowed and an empty
            /// group with "" header and no indexes is returned, never null.
            /// </summary>
            public EpH_GrupaKolona GetSelectedGroup(System.Windows.Forms.DataGridViewColumn cl, int rectangleHeight)
            {
                EpH_GrupaKolona grupaKolona = new EpH_GrupaKolona();
                try
                {
                    char[] delimiterChars = { Convert.ToChar("_") };
                    string[] tekst = cl.DataPropertyName.Split(delimiterChars);

                    string nazivGrupe = tekst[1];
                    grupaKolona = this.Where(p => p.ZajednickiHeaderText == nazivGrupe).First();
                }
                catch
                { }

                return grupaKolona;
            }


            /// <summary>
            /// Same as the overload above, but stringIndex picks the segment, counted from 0. An
            /// index past the last segment gives the empty group.
            /// </summary>
            public EpH_GrupaKolona GetSelectedGroup(System.Windows.Forms.DataGridViewColumn cl, int rectangleHeight, int stringIndex)
            {
                EpH_GrupaKolona grupaKolona = new EpH_GrupaKolona();
                try
                {
                    char[] delimiterChars = { Convert.ToChar("_") };
                    string[] tekst = cl.DataPropertyName.Split(delimiterChars);

                    string nazivGrupe = tekst[stringIndex];
                    grupaKolona = this.Where(p => p.ZajednickiHeaderText == nazivGrupe).First();
                }
                catch
                { }

                return grupaKolona;
            }

            /// <summary>
            /// The name is the second '_' segment of columnName, as above. A null name or a name
            /// without '_' gives the empty group.
            /// </summary>
            public EpH_GrupaKolona GetSelectedGroup(string columnName)
            {
                EpH_GrupaKolona grupaKolona = new EpH_GrupaKolona();
                try
                {
                    char[] delimiterChars = { Convert.ToChar("_") };
                    string[] tekst = columnName.Split(delimiterChars);

                    string nazivGrupe = tekst[1];
                    grupaKolona = this.Where(p => p.ZajednickiHeaderText == nazivGrupe).First();
                }
                catch
                { }

                return grupaKolona;
            }
        }

        [Serializable]
        public class EpH_GrupaKolona
        {
            public System.Drawing.Rectangle GrupaKolonaRectangle { get; set; }
            public List<int> ColumnsIndexList { get; private set; }
            public string ZajednickiHeaderText { get; private set; }

            /// <summary>
            /// This empty group, with "" header text and no indexes, is what the GetSelectedGroup
            /// methods return when nothing matches.
            /// </summary>
            public EpH_GrupaKolona()
            {
                ZajednickiHeaderText = "";
                ColumnsIndexList = new List<int>();
            }

            public EpH_GrupaKolona(string nazivGrupe, int columnIndex)
                : this()
            {
                ZajednickiHeaderText = nazivGrupe;
                ColumnsIndexList.Add(columnIndex);
            }

            public void SetGrupaKolona(string nazivGrupe, int columnIndex)
            {
                ColumnsIndexList.Add(columnIndex);
            }
        }
        #endregion

        #region klase EpH_ExcelColumnsData i EpH_OutlineLevels
        [Serializable]
        public class EpH_ExcelColumnsData
        {
            public string ColumnHeader { get; set; }
            public int ColumnWidth { get; set; }
            public int ColumnIndex { get; set; }
            public EpH_GrupaKolona GRUPA_KOLONA { get; set; }

            /// <summary>
            /// The default width of 2000 matches what GetColumnWidth gives "Naziv" and unnamed
            /// columns. ColumnIndex stays 0 unless the four-argument constructor is used.
            /// </summary>
            public EpH_ExcelColumnsData()
            {
                ColumnHeader = "";
                ColumnWidth = 2000;
                GRUPA_KOLONA = null;
            }

            public EpH_ExcelColumnsData(string columnHeader, int columnWidth, EpH_GrupaKolona grupaKolona)
                : this()
            {
                ColumnHeader = columnHeader;
                ColumnWidth = columnWidth;
                GRUPA_KOLONA = grupaKolona;
            }

            public EpH_ExcelColumnsData(string columnHeader, int columnWidth, EpH_GrupaKolona grupaKolona, int columnIndex)
                : this()
            {
                ColumnHeader = columnHeader;
                ColumnWidth = columnWidth;
                GRUPA_KOLONA = grupaKolona;
                ColumnIndex = columnIndex;
            }
        }


        /// <summary>
        /// Maps group numbers to Excel outline levels. The whole mapping is fixed when the object
        /// is constructed.
        /// </summary>
        [Serializable]
        public class EpH_OutlineLevels : List<EpH_OutlineLevelData>
        {
            /// <summary>
            /// Levels are given in list order starting at 1, and group 100 is skipped without using
            /// up a level. Group 0 always gets the last level. For example, {3, 100, 5} maps 3→1,
            /// 5→2 and 0→3.
            /// </summary>
            public EpH_OutlineLevels(List<int> groups)
            {
                int outlineLevel = 1;
                foreach (var group in groups)
                {
                    if (group == 100) continue;
                    this.Add(new EpH_OutlineLevelData(group, outlineLevel));
                    outlineLevel++;
                }
                this.Add(new EpH_OutlineLevelData(0, outlineLevel));
            }

            /// <summary>
            /// Returns -1 when the group is not in the list. If a group appears more than once, the
            /// level of its first entry wins.
            /// </summary>
            public int GetOutlineLevelByGroup(int group)
            {
                int outlineLevel = -1;
                try
                {
                    outlineLevel = this.Where(p => p.GROUP == group).First().OUTLINELEVEL;
                }
                catch
                { }

                return outlineLevel;
            }
        }

        [Serializable]
        public class EpH_OutlineLevelData
        {
            public int GROUP { get; set; }
            public int OUTLINELEVEL { get; set; }

            public EpH_OutlineLevelData()
            {
                GROUP = -1;
                OUTLINELEVEL = -1;
            }

            public EpH_OutlineLevelData(int group, int outlineLevel)
                : this()
            {
                GROUP = group;
                OUTLINELEVEL = outlineLevel;
            }
        }
        #endregion

        [Serializable]
        public static partial class EpH_StylesUNI
        {
            /// <summary>
            /// These styles can be set only inside this class, so they stay null until that code
            /// assigns them.
            /// </summary>
            public static C1.C1Excel.XLStyle ST_BOLD_T { get; private set; }
            public static C1.C1Excel.XLStyle ST_REGULAR_T { get; private set; }
            public static C1.C1Excel.XLStyle ST_BOLD_TOP_T { get; private set; }

            public static C1.C1Excel.XLStyle ST_BOLD_N { get; private set; }
            public static C1.C1Excel.XLStyle ST_REGULAR_N { get; private set; }
            public static C1.C1Excel.XLStyle ST_BOLD_TOP_N { get; private set; }

            public static C1.C1Excel.XLStyle ST_HEADER { get; private set; }

            public static C1.C1Excel.XLStyle ST_HEADER_N { get; private set; }
            public static C1.C1Excel.XLStyle ST_HEADER_N1 { get; private set; }
            public static C1.C1Excel.XLStyle ST_HEADER_N2 { get; private set; }
            public static C1.C1Excel.XLStyle ST_HEADER_0 { get; private set; }
            public static C1.C1Excel.XLStyle ST_HEADER_1 { get; private set; }

            public static C1.C1Excel.XLStyle ST_TOTAL { get; private set; }
            public static C1.C1Excel.XLStyle ST_TOTAL_N { get; private set; }

        }

        // define outlining or subtotal formattings
        [Serializable]
        public class EpH_XLStyles
        {
            public class EpH_XLStyleBold : C1.C1Excel.XLStyle
            {
                public EpH_XLStyleBold(C1.C1Excel.C1XLBook book, string format, Color backColor)
                    : base(book)
                {
                    Font = new Font("Arial", 8, FontStyle.Bold);
                    // "@" is Excel's text format, so text and unformatted cells align left and
                    // anything with a number format aligns right.
                    AlignHorz = (format == "@" || format.EpH_IsNullOrWhiteSpace() ? C1.C1Excel.XLAlignHorzEnum.Left : C1.C1Excel.XLAlignHorzEnum.Right);
                    BackColor = backColor;
                    ForeColor = Color.Black;
                    Format = format;
                    BorderBottom = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderLeft = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderRight = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderTop = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderColorBottom = BorderColorTop = BorderColorRight = BorderColorLeft = Color.FromArgb(166, 166, 166); //svetlo siva
                }
            }

            public class EpH_XLStyleRegular : C1.C1Excel.XLStyle
            {
                public EpH_XLStyleRegular(C1.C1Excel.C1XLBook book, string format, Color backColor)
                    : base(book)
                {
                    Font = new Font("Arial", 8, FontStyle.Regular);
                    // Same alignment rule as the bold style: "@" or no format aligns left, any
                    // other format aligns right.
                    AlignHorz = (format == "@" || format.EpH_IsNullOrWhiteSpace() ? C1.C1Excel.XLAlignHorzEnum.Left : C1.C1Excel.XLAlignHorzEnum.Right);
                    BackColor = backColor;
                    ForeColor = Color.Black;
                    Format = format;
                    BorderBottom = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderLeft = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderRight = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderTop = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderColorBottom = BorderColorTop = BorderColorRight = BorderColorLeft = Color.FromArgb(166, 166, 166); //svetlo siva
                }
            }

            public class EpH_XLStyleNormal : C1.C1Excel.XLStyle
            {
                public EpH_XLStyleNormal(C1.C1Excel.C1XLBook book, string format)
                    : base(book)
                {
                    Font = new Font("Arial", 8, FontStyle.Regular);
                    // This style has no back or fore colour, so those stay at the XLStyle
                    // defaults. The alignment rule matches the bold and regular styles.
                    AlignHorz = (format == "@" || format.EpH_IsNullOrWhiteSpace() ? C1.C1Excel.XLAlignHorzEnum.Left : C1.C1Excel.XLAlignHorzEnum.Right);
                    Format = format;
                    BorderBottom = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderLeft = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderRight = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderTop = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderColorBottom = BorderColorTop = BorderColorRight = BorderColorLeft = Color.FromArgb(166, 166, 166); //svetlo siva
                }
            }

            public class EpH_XLStyleHeader : C1.C1Excel.XLStyle
            {
                public EpH_XLStyleHeader(C1.C1Excel.C1XLBook book, Color backColor)
                    : base(book)
                {
                    Font = new Font("Arial", 8, FontStyle.Bold);
                    BackColor = backColor;
                    ForeColor = Color.Black;
                    AlignHorz = C1.C1Excel.XLAlignHorzEnum.Center;
                    AlignVert = C1.C1Excel.XLAlignVertEnum.Center;
                    BorderBottom = C1.C1Excel.XLLineStyleEnum.Double;
                    BorderLeft = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderRight = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderTop = C1.C1Excel.XLLineStyleEnum.Thin;
                    WordWrap = true;
                    BorderColorBottom = BorderColorTop = BorderColorRight = BorderColorLeft = Color.FromArgb(166, 166, 166); //svetlo siva
                }

                /// <summary>
                /// This overload sets no borders or colours, unlike the one above, so it suits a
                /// title cell rather than a column header.
                /// </summary>
                public EpH_XLStyleHeader(C1.C1Excel.C1XLBook book, float fontSize)
                    : base(book)
                {
                    Font = new Font("Arial", fontSize, FontStyle.Bold);
                    AlignHorz = C1.C1Excel.XLAlignHorzEnum.Center;
                    AlignVert = C1.C1Excel.XLAlignVertEnum.Center;
                    WordWrap = true;
                }
            }

            public class EpH_XLStyleTotal : C1.C1Excel.XLStyle
            {
                public EpH_XLStyleTotal(C1.C1Excel.C1XLBook book, Color backColor)
                    : base(book)
                {
                    Font = new Font("Arial", 8, FontStyle.Bold);
                    BackColor = backColor;
                    ForeColor = Color.Black;
                    AlignHorz = C1.C1Excel.XLAlignHorzEnum.Center;
                    AlignVert = C1.C1Excel.XLAlignVertEnum.Center;
                    BorderBottom = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderLeft = C1.C1Excel.XLLineStyleEnum.Thin;
                    BorderRight = C1.C1Excel.XLLineStyleEnum.Thin;
                    // The double border is on top here. It mirrors the header style, which has the
                    // double line at the bottom.
                    BorderTop = C1.C1Excel.XLLineStyleEnum.Double;
                    WordWrap = true;
                    BorderColorBottom = BorderColorTop = BorderColorRight = BorderColorLeft = Color.FromArgb(166, 166, 166); //svetlo siva
                }
            }

        }
    }
}
