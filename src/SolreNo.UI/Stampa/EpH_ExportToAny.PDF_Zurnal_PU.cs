/*
 * Builds a PDF of a POS receipt journal with a QR code, then saves it and may open it, telling
 * listeners when the export starts and stops. SetCurentExport stores the export settings that the
 * read-only properties expose. The export method raises the start event so a subscriber can fill
 * the event args with the journal text, the QR content, the file name and the open options. A
 * nested layout helper prints the text line by line on A4 pages and adds pages as needed. The stop
 * event is raised from a finally block on every path, carrying the outcome, the saved path and any
 * message.
 */
using System;
using System.Linq;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {
        #region EpH_PdfExports

        public partial class EpH_PdfExports : BibliotekaKlasa.IEpH_ExportEventHelper
        {
            #region Events

            /// <summary>
            /// Raised once at the end of every EpH_Export_PDF_Zurnal_PU call, whether it succeeded,
            /// failed or was cancelled.
            /// </summary>
            public event BibliotekaKlasa.EpH_StopExportEventHandler EpH_StopExport;
            public void OnEpH_StopExport(object sender, BibliotekaKlasa.EpH_StopExportEventArgs e)
            {
                // Copy to a temporary variable to be thread-safe.  
                BibliotekaKlasa.EpH_StopExportEventHandler stopExportEventHandler = EpH_StopExport;
                if (stopExportEventHandler != null)
                {
                    stopExportEventHandler(sender, e);
                }
            }

            /// <summary>
            /// Raised before any PDF work, so subscribers can fill in the event args that the
            /// export then reads.
            /// </summary>
            public event BibliotekaKlasa.EpH_StartExportEventHandler EpH_StartExport;
            public void OnEpH_StartExport(object sender, BibliotekaKlasa.EpH_StartExportEventArgs e)
            {
                // Copy to a temporary variable to be thread-safe.  
                BibliotekaKlasa.EpH_StartExportEventHandler startExportEventHandler = EpH_StartExport;
                if (startExportEventHandler != null)
                {
                    startExportEventHandler(sender, e);
                }
            }

            /// <summary>
            /// Passed into the start event args, so handlers can tell which export is running.
            /// </summary>
            public BibliotekaKlasa.EpH_ExportType EXPORT_TYPE
            {
                get
                {
                    return eXPORT_TYPE;
                }
            }

            public string EpH_ExportMethodName
            {
                get
                {
                    return epH_ExportMethodName;
                }
            }

            public System.Windows.Forms.DataGridView DGV
            {
                get
                {
                    return dGV;
                }
            }

            public string USER_DEFINED_EXPORT_PATH
            {
                get
                {
                    return uSER_DEFINED_EXPORT_PATH;
                }
            }

            /// <summary>
            /// Must be called before the export method, since the start event args are built from
            /// these four values.
            /// </summary>
            public void SetCurentExport(BibliotekaKlasa.EpH_ExportType exportType, string exportName, System.Windows.Forms.DataGridView dgv, string user_defined_export_path)
            {
                eXPORT_TYPE = exportType;
                epH_ExportMethodName = exportName;
                dGV = dgv;
                uSER_DEFINED_EXPORT_PATH = user_defined_export_path;

                Set_USER_DEFINED_EXPORT_PATH();
            }


            /// <summary>
            /// Only a path that is not null or whitespace is copied into the shared static export
            /// path, so an empty argument keeps the previous folder. Any exception here is
            /// swallowed and the stored instance values are kept.
            /// </summary>
            private void Set_USER_DEFINED_EXPORT_PATH()
            {
                try
                {
                    if (!BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(uSER_DEFINED_EXPORT_PATH))
                    {
                        EpH_ExportToAny.xPUTANJA_ZA_EXPORT = uSER_DEFINED_EXPORT_PATH;
                    }
                }
                catch
                {
                }
            }


            /// <summary>
            /// Declared and raisable but not raised by the export method in this file.
            /// </summary>
            public event BibliotekaKlasa.EpH_InitExportTotalEventHandler EpH_InitExportTotal;
            public void OnEpH_InitExportTotal(object sender, BibliotekaKlasa.EpH_InitExportTotalEventArgs e)
            {
                // Copy to a temporary variable to be thread-safe.  
                BibliotekaKlasa.EpH_InitExportTotalEventHandler initExportTotalEventHandler = EpH_InitExportTotal;
                if (initExportTotalEventHandler != null)
                {
                    initExportTotalEventHandler(sender, e);
                }
            }

            #endregion Events

            #region Variables

            #endregion Variables

            #region Pdf Export

            /// <summary>
            /// Returns true only when the PDF was written to disk. Missing journal data, a
            /// cancelled dialog or a failed save all return false, and the stop event still fires
            /// through the finally block.
            /// </summary>
            public bool EpH_Export_PDF_Zurnal_PU()
            {
                bool IsExportDone = false;
                string exportedFilePath = "";

                string eexportedFileMessage = "";

                string PosRacunZurnal = "";
                string PosRacunZurnal_QR_KOD = "";

                try
                {
                    // The extra-data argument starts as an empty object array, so a handler has to
                    // replace EpH_DODATNI_PODACI with an array holding the journal text at index 0
                    // and the QR content at index 1.
                    var e = new BibliotekaKlasa.EpH_StartExportEventArgs(EXPORT_TYPE, EpH_ExportMethodName, false, null, null, "", "", new System.Collections.Generic.List<string>(), new System.Collections.Generic.List<BibliotekaKlasa.EpH_DGV_Columns_Data>(), DGV, null, 0, 0, new object[] { });
                    OnEpH_StartExport(new object(), e);

                    // Each index is read in its own try, so a missing array or a short array
                    // leaves that value as an empty string instead of ending the export.
                    try
                    {
                        PosRacunZurnal = (((object[])e.EpH_DODATNI_PODACI)[0] as string);
                    }
                    catch { }

                    try
                    {
                        PosRacunZurnal_QR_KOD = (((object[])e.EpH_DODATNI_PODACI)[1] as string);
                    }
                    catch { }


                    // Both checks use the same message 3788. Setting eexportedFileMessage before
                    // returning lets the finally block pass it on in the stop event.
                    if (BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(PosRacunZurnal))
                    {
                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(BibliotekaKlasa.Class1.EpH_GetTekstPoruke(3788));
                        eexportedFileMessage = BibliotekaKlasa.Class1.EpH_GetTekstPoruke(3788);
                        return false;
                    }

                    if (BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(PosRacunZurnal_QR_KOD))
                    {
                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(BibliotekaKlasa.Class1.EpH_GetTekstPoruke(3788));
                        eexportedFileMessage = BibliotekaKlasa.Class1.EpH_GetTekstPoruke(3788);
                        return false;
                    }

                    // The fallback name is used only when no handler supplied a file name.
                    if (BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(e.EpH_FILE_NAME))
                    {
                        e.EpH_FILE_NAME = "PosRacun_Zurnal";
                    }

                 

                    // Lines are split on CRLF only, so lone LF characters stay inside a line.
                    // Split always returns at least one element, which keeps the index 0 access
                    // below in range.
                    string[] PosRacunZurnalLinije = PosRacunZurnal.Split(new string[] { "\r\n" }, StringSplitOptions.None);


                    // A null return from a failed encoding is not checked here, so the error goes
                    // to the outer catch.
                    System.IO.Stream QR_Code_Stream = Get_QR_Code_AsImageStream(PosRacunZurnal_QR_KOD);

                    using (QR_Code_Stream)
                    using (PdfSharp.Drawing.XImage qr_Code = PdfSharp.Drawing.XImage.FromStream(QR_Code_Stream))
                    using (PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument())
                    {
                        // The helper starts text at 2.5 cm from the top and starts a new page once
                        // a line would pass 27.2 cm.
                        var layoutHelper = new LayoutHelper(document, PdfSharp.Drawing.XUnit.FromCentimeter(2.5), PdfSharp.Drawing.XUnit.FromCentimeter(27.2));
                        PdfSharp.Drawing.XUnit x = PdfSharp.Drawing.XUnit.FromCentimeter(2.5);
                        PdfSharp.Drawing.XFont font = new PdfSharp.Drawing.XFont("Consolas", 10, PdfSharp.Drawing.XFontStyleEx.Regular);
                        // The GDI pixel height of the first line sets the QR size below, not the
                        // spacing of the text lines.
                        System.Drawing.Size proba = System.Windows.Forms.TextRenderer.MeasureText(PosRacunZurnalLinije[0], new System.Drawing.Font("Consolas", 10f, System.Drawing.FontStyle.Regular));

                        int broj_Linija = PosRacunZurnalLinije.Count();

                        for (int i = 0; i < broj_Linija; i++)
                        {
                            // The QR code goes above the second-to-last line, and the loop then
                            // stops. With 5 lines, indices 0 to 2 print normally, index 3 prints
                            // under the image and index 4 is not printed. With a single line the
                            // index is -1, so no QR is drawn.
                            if (i == broj_Linija - 2)
                            {
                                // The check reserves the whole QR square plus 10 points, so the
                                // image and its caption move to a new page together. The position
                                // then moves on by only 12, which is harmless because the loop
                                // ends.
                                PdfSharp.Drawing.XUnit m = layoutHelper.GetLinePosition(12, proba.Height * 10 + 10);

                                // The image is a square whose side is ten line heights, shifted 5
                                // points right of the text margin.
                                layoutHelper.Gfx.DrawImage(qr_Code, new PdfSharp.Drawing.XRect(x + 5, m, proba.Height * 10, proba.Height * 10));

                                // The caption starts right below the image, at the reserved
                                // position plus the image height.
                                layoutHelper.Gfx.DrawString(PosRacunZurnalLinije[i], font, PdfSharp.Drawing.XBrushes.Black, x, (m + (proba.Height * 10)), PdfSharp.Drawing.XStringFormats.TopLeft);
                                break;
                            }

                            // Each line moves the position down by 12 points but needs only 10
                            // free. Starting at 2.5 cm (about 70.9 pt) with the bottom at about
                            // 771 pt, roughly 58 lines fit on one page.
                            PdfSharp.Drawing.XUnit y = layoutHelper.GetLinePosition(12, 10);
                            layoutHelper.Gfx.DrawString(PosRacunZurnalLinije[i], font, PdfSharp.Drawing.XBrushes.Black, x, y, PdfSharp.Drawing.XStringFormats.TopLeft);
                        }

                        using (var saveFileDialog1 = new System.Windows.Forms.SaveFileDialog())
                        {
                            saveFileDialog1.InitialDirectory = PUTANJA_ZA_EXPORT;
                            // The timestamp contains colons, which Windows does not allow in file
                            // names, so it goes through EpH_RemoveInvalidFilePathCharacters with
                            // "_" as the replacement.
                            saveFileDialog1.FileName = e.EpH_FILE_NAME.Trim() + " - " + BibliotekaKlasa.EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");

                            string ext = ".pdf";


                            saveFileDialog1.Filter = "PDF|*.pdf";
                            saveFileDialog1.FilterIndex = 1;


                            // Three cases follow. With this flag the user picks a path and the
                            // file is not opened. Otherwise, if EpH_OpenExcelAutomatically is set,
                            // the file is saved without a dialog and opened. In the remaining case
                            // the user picks a path and is then asked whether to open it.
                            if (e.EpH_BezOtvaranjaExportovanogDokumenta)
                            {
                                if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                {
                                    try
                                    {
                                        document.Save(saveFileDialog1.FileName);

                                        exportedFilePath = saveFileDialog1.FileName;

                                        IsExportDone = true;
                                    }
                                    catch (System.Exception ex)
                                    {
                                        // The exact text of this exception message is matched, so
                                        // a different message text falls through to the generic
                                        // error display.
                                        if (ex.Message == "Failed to create storage file.")
                                        {
                                            Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                            eexportedFileMessage = BibliotekaKlasa.Class1.EpH_GetTekstPoruke(6829);
                                            return false;
                                        }

                                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                        eexportedFileMessage = ex.Message;

                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                if (e.EpH_OpenExcelAutomatically)
                                {
                                    try
                                    {
                                        // The dialog is never shown in this case, so its FileName
                                        // is still the preset name. The extension is added by
                                        // hand, giving the export folder plus that name plus
                                        // ".pdf".
                                        var putanja = EpH_ExportToAny.PUTANJA_ZA_EXPORT + "\\" + saveFileDialog1.FileName + ext;

                                        document.Save(putanja);

                                        exportedFilePath = putanja;

                                        BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(putanja);

                                        IsExportDone = true;
                                    }
                                    catch (System.Exception ex)
                                    {
                                        if (ex.Message == "Failed to create storage file.")
                                        {
                                            Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                            eexportedFileMessage = BibliotekaKlasa.Class1.EpH_GetTekstPoruke(6829);
                                            return false;
                                        }

                                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                        eexportedFileMessage = ex.Message;

                                        return false;
                                    }
                                }
                                else
                                {
                                    // If the dialog is cancelled nothing is saved, IsExportDone
                                    // stays false and the stop event reports failure without a
                                    // message.
                                    if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        try
                                        {
                                            document.Save(saveFileDialog1.FileName);

                                            exportedFilePath = saveFileDialog1.FileName;
                                            IsExportDone = true;
                                        }
                                        catch (System.Exception ex)
                                        {
                                            if (ex.Message == "Failed to create storage file.")
                                            {
                                                Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                                eexportedFileMessage = BibliotekaKlasa.Class1.EpH_GetTekstPoruke(6829);
                                                return false;
                                            }

                                            Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                            eexportedFileMessage = ex.Message;

                                            return false;
                                        }

                                        // The question about opening the file is asked only after
                                        // a save that succeeded, because a failed save has already
                                        // returned.
                                        if (Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == System.Windows.Forms.DialogResult.Yes)
                                        {
                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveFileDialog1.FileName);
                                        }
                                        else
                                        {
                                            Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("4389"));

                                        }

                                    }
                                }
                            }
                        }
                    }

                }
                catch (System.Exception ex)
                {

                    // Errors caught here, including PDF or QR failures, are shown but leave
                    // eexportedFileMessage empty for the stop event.
                    Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // The failure flag is passed twice, as the first and third arguments,
                    // alongside the saved path (empty unless a save succeeded) and the message.
                    OnEpH_StopExport(new object(), new BibliotekaKlasa.EpH_StopExportEventArgs(!IsExportDone, exportedFilePath, !IsExportDone, eexportedFileMessage));
                }

                return IsExportDone;
            }

          

            /// <summary>
            /// Encodes the text as a PNG QR code in a memory stream. It returns null if encoding
            /// throws, and the caller takes ownership of the stream.
            /// </summary>
            private System.IO.Stream Get_QR_Code_AsImageStream(string VerifyUrl)
            {
                System.IO.Stream QR_Image_Stream = null;

                try
                {
                    Europos.QR.Codec.QRCodeEncoder qrCodeEncoder = new Europos.QR.Codec.QRCodeEncoder();

                    //From string
                    QR_Image_Stream = new System.IO.MemoryStream(qrCodeEncoder.Encode(VerifyUrl, System.Drawing.Imaging.ImageFormat.Png));
                }
                catch
                {
                }

                return QR_Image_Stream;
            }

            /// <summary>
            /// Returns the GIF-encoded QR bytes, or null if encoding throws.
            /// </summary>
            public byte[] Get_QR_Code_AsByteArray(string VerifyUrl)
            {
                byte[] QR_Image_Stream = null;

                try
                {
                    Europos.QR.Codec.QRCodeEncoder qrCodeEncoder = new Europos.QR.Codec.QRCodeEncoder();

                    //From string
                    QR_Image_Stream = qrCodeEncoder.Encode(VerifyUrl, System.Drawing.Imaging.ImageFormat.Gif);
                }
                catch
                {
                }

                return QR_Image_Stream;
            }

            /// <summary>
            /// Converts the GIF-encoded QR bytes into an Image through EpH_ByteArrayToImage. It
            /// returns null if either step throws.
            /// </summary>
            public System.Drawing.Image Get_QR_Code_AsImage(string VerifyUrl)
            {
                System.Drawing.Image QR_Image_Stream = null;

                try
                {
                    Europos.QR.Codec.QRCodeEncoder qrCodeEncoder = new Europos.QR.Codec.QRCodeEncoder();

                    //From string
                    QR_Image_Stream = BibliotekaKlasa.EpExtendedMethodes.EpH_ByteArrayToImage(qrCodeEncoder.Encode(VerifyUrl, System.Drawing.Imaging.ImageFormat.Gif));
                }
                catch
                {
                }

                return QR_Image_Stream;
            }


            /// <summary>
            /// Hands out vertical positions for successive lines and creates A4 pages as needed.
            /// Gfx and Page stay null until the first GetLinePosition call, so drawing must always
            /// come after that call.
            /// </summary>
            private class LayoutHelper
            {
                public LayoutHelper(PdfSharp.Pdf.PdfDocument document, PdfSharp.Drawing.XUnit topPosition, PdfSharp.Drawing.XUnit bottomMargin)
                {
                    _document = document;
                    _topPosition = topPosition;
                    _bottomMargin = bottomMargin;
                    // Starting far below the bottom margin makes the first GetLinePosition call
                    // always create the first page.
                    _currentPosition = bottomMargin + 10000;
                }

                public PdfSharp.Drawing.XUnit GetLinePosition(PdfSharp.Drawing.XUnit requestedHeight)
                {
                    return GetLinePosition(requestedHeight, -1);
                }

                /// <summary>
                /// The requested height is how far the position moves. The required height, if
                /// given, is the space that must fit before the bottom margin. A value of -1 means
                /// "use the requested height".
                /// </summary>
                public PdfSharp.Drawing.XUnit GetLinePosition(PdfSharp.Drawing.XUnit requestedHeight, PdfSharp.Drawing.XUnit requiredHeight)
                {
                    PdfSharp.Drawing.XUnit height = (requiredHeight == -1 ? requestedHeight : requiredHeight);

                    // The new page resets the position to the top, so the returned value is the
                    // top of the new page.
                    if ((_currentPosition + height) > _bottomMargin)
                        CreatePage();


                    PdfSharp.Drawing.XUnit result = _currentPosition;

                    
                    // The position moves by the requested height, not the required one, so a
                    // caller can reserve more space than it uses.
                    _currentPosition = _currentPosition + requestedHeight;

                    return result;
                }

                /// <summary>
                /// Replaced on each new page, so a graphics object held from an earlier call keeps
                /// drawing on the old page.
                /// </summary>
                public PdfSharp.Drawing.XGraphics Gfx { get; private set; }
                public PdfSharp.Pdf.PdfPage Page { get; private set; }

                private void CreatePage()
                {
                    Page = _document.AddPage();
                    Page.Size = PdfSharp.PageSize.A4;
                    Gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(Page);
                    // Each new page starts at the same top offset. The bottom margin is measured
                    // from the top edge of the page.
                    _currentPosition = _topPosition;
                }

                private readonly PdfSharp.Pdf.PdfDocument _document;

                private readonly PdfSharp.Drawing.XUnit _topPosition;
                private readonly PdfSharp.Drawing.XUnit _bottomMargin;
                private PdfSharp.Drawing.XUnit _currentPosition;
            }


            #endregion Pdf Export
        }

        #endregion EpH_PdfExports
    }
}
