/*
 * Splits credits text on a separator string and walks the pieces. Each empty piece, such as the
 * one between two separators in a row, appends a newline to the builder. Pieces containing an
 * image tag are skipped, and every other piece is logged and parsed as XML.
 */
using System.Text;
using UnityEngine;
using System.Xml.Linq;

namespace Assets.Scripts.Utils
{
    public class CreditsStringBuilder
    {
        private static string separator = "<br>";

        private StringBuilder Text { get; set; }

        public CreditsStringBuilder(string text)
        {
            Text = new StringBuilder();
            string[] lines = text.Split(new string[] { separator }, System.StringSplitOptions.None);
            foreach (string line in lines)
            {
                if (string.IsNullOrEmpty(line))
                {
                    Text.AppendLine();
                }
                else
                {
                    if (line.Contains("<image "))
                        continue;
                    Debug.Log($"{line}");
                    // XDocument.Parse throws an XmlException when the piece is not well-formed XML
                    // with a single root, and that aborts the constructor.
                    XDocument doc = XDocument.Parse(line);
                }
            }
        }

        
        public override string ToString()
        {
            return Text.ToString();
        }

        
    }
}
