using System.Windows.Forms;

namespace NORVORA
{
    /// <summary>
    /// Pairs a display text with a byte value; combo boxes show the text through ToString and the
    /// code reads the byte back from id.
    /// </summary>
    public class ByteComboItem
    {
        public string text;
        public byte id;

        public ByteComboItem(string testo, byte valore)
        {
            text = testo;
            id = valore;
        }

        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>
    /// Same pairing for a boolean value.
    /// </summary>
    public class BoolComboItem
    {
        public string text;
        public bool value;

        public BoolComboItem(string testo, bool valore)
        {
            text = testo;
            value = valore;
        }

        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>
    /// Used for the hex key and address boxes, the dimmer level and the routing box.
    /// </summary>
    public class ExtNumericUpDown : NumericUpDown
    {
        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            UserEdit = true; // Mono non segna come modifica il primo tasto digitato: senza questo un numero di una cifra va perso
        }
    }
}
