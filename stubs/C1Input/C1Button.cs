// Zamena za ComponentOne C1.Win.C1Input.C1Button (stand-in).
// WPrintButtonsVertical koristi samo nasledjene clanove System.Windows.Forms.Button.
namespace C1.Win.C1Input
{
    public class C1Button : System.Windows.Forms.Button { }
}
