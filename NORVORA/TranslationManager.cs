/*
 * Sets the form's caption and each nested control's Text from the current language's table; a
 * control with no entry keeps its existing text.
 */
using System.Windows.Forms;

namespace NORVORA
{
    /// <summary>
    /// Dà ai controlli di una form i testi della lingua corrente.
    /// </summary>
    public static class TranslationManager
    {
        public static void localize(Form form)
        {
            string testo;
            if (Program.linguaCorr.testiControlli.TryGetValue(form.Name, out testo))
                form.Text = testo;
            localize(form.Name, form.Controls);
        }

        private static void localize(string nomeForm, Control.ControlCollection controlli)
        {
            string testo;
            foreach (Control ctr in controlli)
            {
                // Keys are form name, dot, control name, e.g. frmParameters.btnWrite; the
                // recursion passes the form name down, not the parent control's.
                if (Program.linguaCorr.testiControlli.TryGetValue(nomeForm + "." + ctr.Name, out testo))
                    ctr.Text = testo;
                localize(nomeForm, ctr.Controls);
            }
        }
    }
}
