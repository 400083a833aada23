/*
 * Adds a settable Group string to a Viewbox, with no other behavior.
 */
using System.Windows.Controls;

namespace VirtualControlPanel
{
    public class VCPViewBox : Viewbox
    {

        public string Group { get; set; }


        public VCPViewBox()
        {
        }

    }
}
