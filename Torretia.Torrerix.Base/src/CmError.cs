/*
 * Shows the given text in a modal message box titled "Error", with an OK button and the hand icon.
 */
using System.Windows.Forms;

namespace Torretia.Torrerix.Base
{
    public class CmError
    {
        public static void ShowError(string sErrorMesage)
        {
            MessageBox.Show(sErrorMesage, "Error",	MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
    }
}
