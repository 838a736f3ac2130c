/*
 * Shows a modal message box. The many alias values of the type and icon enums collapse onto the
 * standard buttons and icons. By default the box is owned by a hidden topmost form. A second
 * overload accepts a nullable stay-on-top flag and forwards to the first.
 */
using System.Windows.Forms;

namespace BazneKlase.EpUtil
{
    /// <summary>
    /// Vrsta poruke; odredjuje dugmad (Da/Ne ili U redu).
    /// </summary>
    public enum EpMessageBoxType
    {
        /// <summary>
        /// Only YesNo, btnYesNo and Buttons_Yes_No give Yes/No buttons. Every other value,
        /// including Buttons, shows OK alone.
        /// </summary>
        OK,
        Ok,
        Info,
        Information,
        YesNo,
        btnYesNo,
        Buttons,
        Buttons_Yes_No,
        Done,
        EP_11_OK,
        EpOKDugme,
        FilesSavedToExcel,
        MBT_WARNING,
        PopUpTimer,
        Undefined
    }

    /// <summary>
    /// Ikona poruke.
    /// </summary>
    public enum EpMessageBoxIcon
    {
        /// <summary>
        /// Error, Question/MBI_PROMPT and Asterisk/Asterix map to their own icons. All other
        /// values, such as Info or EpInformation, show Information.
        /// </summary>
        Information,
        Info,
        Error,
        Question,
        Asterisk,
        Asterix,
        EP_2_INFORMATION,
        EpInformation,
        MBI_PROMPT,
        MsgIcoQuameViaExport
    }

    /// <summary>
    /// Modalna poruka ERP-a (naslov, tekst, uvek na vrhu, vrsta, ikona).
    /// </summary>
    public static class EpMessageBox
    {
        public static DialogResult Show(string _Caption, string _Text, bool _bStayTop = true,
            EpMessageBoxType _Type = EpMessageBoxType.OK, EpMessageBoxIcon _Icon = EpMessageBoxIcon.Information)
        {
            MessageBoxButtons dugmad = MessageBoxButtons.OK;
            switch (_Type)
            {
                case EpMessageBoxType.YesNo:
                case EpMessageBoxType.btnYesNo:
                case EpMessageBoxType.Buttons_Yes_No:
                    dugmad = MessageBoxButtons.YesNo;
                    break;
            }

            MessageBoxIcon ikona = MessageBoxIcon.Information;
            switch (_Icon)
            {
                case EpMessageBoxIcon.Error:
                    ikona = MessageBoxIcon.Error;
                    break;
                case EpMessageBoxIcon.Question:
                case EpMessageBoxIcon.MBI_PROMPT:
                    ikona = MessageBoxIcon.Question;
                    break;
                case EpMessageBoxIcon.Asterisk:
                case EpMessageBoxIcon.Asterix:
                    ikona = MessageBoxIcon.Asterisk;
                    break;
            }
            // Warning takes priority over the mapped icon unless the icon is Error. For example,
            // MBT_WARNING with Question shows Warning.
            if (_Type == EpMessageBoxType.MBT_WARNING && _Icon != EpMessageBoxIcon.Error)
                ikona = MessageBoxIcon.Warning;

            if (!_bStayTop)
                return MessageBox.Show(_Text, _Caption, dugmad, ikona);

            // A throwaway topmost owner keeps the box above other windows. The using block
            // disposes the owner after the box closes.
            using (Form vlasnik = new Form())
            {
                vlasnik.TopMost = true;
                return MessageBox.Show(vlasnik, _Text, _Caption, dugmad, ikona);
            }
        }

        /// <summary>
        /// Isti poziv sa imenovanim argumentima messageBoxType:/icon: (SolreNo/UI/Stampa/EpEpH_ExportToAny/EpC1_ExcelExports/EpH_ExcelExports.cs).
        /// </summary>
        public static DialogResult Show(string caption, string text, bool? stayOnTop,
            EpMessageBoxType messageBoxType, EpMessageBoxIcon icon)
        {
            // A null flag counts as true, matching the first overload's default.
            return Show(caption, text, stayOnTop ?? true, messageBoxType, icon);
        }
    }
}
