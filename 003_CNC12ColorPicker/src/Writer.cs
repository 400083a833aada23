using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace CNC12ColorPicker
{
    class Writer
    {
        /// <summary>
        /// The constructor does all the work. A failure in the page rewrite is swallowed so the
        /// skin change still stands.
        /// </summary>
        public Writer (CustomColorList colorList)
        {
            WriteVCPBackgroundColor(colorList);

            //This doesn't always work because html can change at any arbitrary time. Wrap in a try block instead.
            try
            {
                WriteHTML(@".\resources\html\utility_menu_info.htm", colorList);
            }
            catch {}
        }

        private void WriteVCPBackgroundColor(CustomColorList colorList)
        {
            string filePath = @".\resources\vcp\skins\" + GetVCPSkinName() + ".vcp";
            bool elementFound = true;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(filePath);

            XmlNode docNode = xmlDoc.DocumentElement;

            XmlElement bgColorElem;
            if (docNode.SelectSingleNode("background") != null)
            {
                bgColorElem = (XmlElement) docNode.SelectSingleNode("background");
            }
            else
            {
                bgColorElem = xmlDoc.CreateElement("background");
                // Only a newly created element is prepended; an existing one is edited in place.
                elementFound = false;
            }

            bgColorElem.InnerText = '#' + colorList.Colors[(int)CustomColorList.ColorIndex.VCP_Background_Color].HexCode;

            if (!elementFound)
                docNode.PrependChild(bgColorElem);

            xmlDoc.Save(filePath);
        }

        /// <summary>
        /// Each child of the root must have Name and Value elements, or SelectSingleNode returns
        /// null and this throws.
        /// </summary>
        private string GetVCPSkinName()
        {
            string filePath = @".\resources\vcp\options.xml";
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(filePath);

            foreach(XmlNode node in xmlDoc.DocumentElement.ChildNodes)
            {
                if(node.SelectSingleNode("Name").InnerText == "Skin")
                {
                    return node.SelectSingleNode("Value").InnerText;
                }
            }

            return "";
        }

        /// <summary>
        /// A colorTag or bgColorTag marker names a profile entry, and a later token on the same
        /// line holding color or BGCOLOR gets that entry's hex. Example: &lt;font colorTag="Text"
        /// color="#000000"&gt; becomes &lt;font colorTag="Text" color="#hex" &gt; with Text's hex.
        /// Lines are rejoined with single spaces, so indentation is lost.
        /// </summary>
        private void WriteHTML(string htmlPath, CustomColorList colorList)
        {
            List<string> htmlFile = File.ReadAllLines(htmlPath).ToList();
            List<string> newFile = new List<string>();

            foreach (string line in htmlFile)
            {
                string newLine = "";
                string[] words = Regex.Replace(line, @"\s+", " ").Replace("\">", "\" >").Split(' ');
                bool nextWordsColor = false;
                bool nextWordsBGColor = false;
                string colorTag = "";
                string bgColorTag = "";

                foreach (string word in words)
                {
                    string newWord = word;
                    if (word.Contains("colorTag"))
                    {
                        // The key is the text between the first and last quote of this same token,
                        // so the marker needs a quoted value with no spaces inside. Otherwise
                        // Substring throws, the loop ends before WriteAllLines, and the
                        // constructor's catch leaves the page unchanged.
                        colorTag = word.Substring(word.IndexOf('"') + 1, word.LastIndexOf('"') - word.IndexOf('"') - 1);
                        nextWordsColor = true;
                    }
                    if (word.Contains("bgColorTag"))
                    {
                        bgColorTag = word.Substring(word.IndexOf('"') + 1, word.LastIndexOf('"') - word.IndexOf('"') - 1);
                        nextWordsBGColor = true;
                    }
                    if (word.Contains("color") && !word.Contains("colorTag") && nextWordsColor)
                    {
                        newWord = "color=\"#" + colorList.GetHexFromXML(colorTag) + "\"";
                        nextWordsColor = false;
                    }
                    if (word.Contains("BGCOLOR") && nextWordsBGColor)
                    {
                        newWord = "BGCOLOR=\"#" + colorList.GetHexFromXML(bgColorTag) + "\"";
                        nextWordsBGColor = false;
                    }

                    newLine += (newWord + " ");
                }

                newFile.Add(newLine);
            }

            File.WriteAllLines(htmlPath, newFile);
        }
    }
}
