/*
 * Builds one language object per XML file in the lang folder beside the executable. Each object
 * takes its id and name from the root element's attributes and fills its message and control maps
 * from the root's direct child elements, keyed by their name attribute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace NORVORA
{
    /// <summary>
    /// Legge i file di lingua (lang/*.xml accanto al programma).
    /// </summary>
    public static class xmlParser
    {
        public static List<language> getLingue()
        {
            List<language> lingue = new List<language>();
            string cartella = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang");
            // A missing folder or a malformed file throws out of getLingue, because nothing here
            // catches it.
            foreach (string file in Directory.GetFiles(cartella, "*.xml"))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                language lingua = new language();
                lingua.id = doc.DocumentElement.GetAttribute("id");
                lingua.name = doc.DocumentElement.GetAttribute("name");
                // A repeated name overwrites the earlier entry, so the last element with that name
                // wins.
                foreach (XmlElement el in doc.DocumentElement.SelectNodes("message"))
                    lingua.messaggi[el.GetAttribute("name")] = el.InnerText;
                foreach (XmlElement el in doc.DocumentElement.SelectNodes("control"))
                    lingua.testiControlli[el.GetAttribute("name")] = el.InnerText;
                lingue.Add(lingua);
            }
            return lingue;
        }
    }
}
