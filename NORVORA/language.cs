using System.Collections.Generic;

namespace NORVORA
{
    /// <summary>
    /// Una lingua dell'interfaccia: i messaggi per nome e i testi dei controlli ("form.controllo").
    /// </summary>
    public class language
    {
        public string id;
        public string name;
        public Dictionary<string, string> messaggi = new Dictionary<string, string>();
        public Dictionary<string, string> testiControlli = new Dictionary<string, string>();

        public string getMessaggioByName(string nome)
        {
            string testo;
            if (messaggi.TryGetValue(nome, out testo))
                return testo;
            // A missing message falls back to its own name, so an untranslated text shows the key
            // instead of failing.
            return nome;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
