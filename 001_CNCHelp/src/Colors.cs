/*
 * Picks the window background and hot-key text brushes when constructed. The running assembly's
 * directory selects the lathe or mill folder. A parameter file there decides between a fixed
 * colour pair and colours read from a second XML file named in a text file. CheckIfLathe must run
 * before LoadColors, which reads isLathe.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Xml;

namespace CNCHelp
{
    public class Colors
    {
        public SolidColorBrush BackgroundColor { get; set; }
        public SolidColorBrush HotKeyColor { get; set; }

        private bool isLathe;

        public Colors()
        {
            CheckIfLathe();
            LoadColors();
        }

        private void LoadColors()
        {
            string parameterFilePath;
            string colorFilePath;
            if (isLathe)
            {
                parameterFilePath = @"C:\cnct\cnct.prm.xml";
                colorFilePath = @"C:\cnct\ColorPicker.txt";
            }
            else
            {
                parameterFilePath = @"C:\cncm\cncm.prm.xml";
                colorFilePath = @"C:\cncm\ColorPicker.txt";
            }

            var paramFile = new XmlDocument();
            paramFile.Load(parameterFilePath);
            bool onSevenInchMonitor = false;
            // Scans value elements for the one whose index attribute is 7; a non-numeric entry or
            // no match leaves the flag false.
            foreach (XmlNode node in paramFile.DocumentElement.SelectNodes("value"))
            {
                if (node.Attributes["index"].InnerText == "7")
                {
                    if (!Double.TryParse(node.InnerText?.Trim(), out var displayCode))
                        break;

                    // The parsed value is truncated, so 4.0 and 4.7 both count as code 4; any
                    // other code keeps the fixed pair.
                    onSevenInchMonitor = (int)displayCode == 4;
                    break;
                }
            }

            if (!onSevenInchMonitor)
            {
                BackgroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000080"));
                HotKeyColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                return;
            }

            // Only the first line of the text file is used, as the path of the colour XML.
            string[] paths = File.ReadAllLines(colorFilePath);

            var colorFile = new XmlDocument();
            colorFile.Load(paths[0]);

            XmlNodeList nodesSelected = colorFile.DocumentElement.SelectNodes("Colors");
            // The stored hex has no leading '#', so one is prepended before conversion; only the
            // first Colors element is read.
            BackgroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#" + nodesSelected[0].SelectSingleNode("backgroundColor").InnerText));
            HotKeyColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#" + nodesSelected[0].SelectSingleNode("secondInfoTextColor").InnerText));
        }

        private void CheckIfLathe()
        {
            var exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Any occurrence of cnct in the directory path selects lathe paths; otherwise mill
            // paths are used.
            if (exePath.Contains("cnct"))
            {
                isLathe = true;
            }
            else
            {
                isLathe = false;
            }
        }
    }
}
