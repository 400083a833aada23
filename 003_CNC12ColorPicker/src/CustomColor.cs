using System.ComponentModel;
using System.Windows.Media;

namespace CNC12ColorPicker
{
	public class CustomColor : INotifyPropertyChanged
	{
		private SolidColorBrush color;
		private string hexCode;

		public string Name { get; set; }

		public string XmlElementName { get; set; }

		public int IndexNumber { get; set; }

		/// <summary>
		/// Each row's Label and TextBox carry this as their Uid; the handlers turn it back into
		/// the colour's index.
		/// </summary>
		public string Uid
		{
			get { return IndexNumber.ToString(); }
		}

		public SolidColorBrush Color
		{
			get { return color; }
			set
			{
				color = value;
				OnPropertyChanged("Color");
			}
		}

		/// <summary>
		/// Hex without '#'.
		/// </summary>
		public string HexCode
		{
			get { return hexCode; }
			set
			{
				hexCode = value;
				OnPropertyChanged("HexCode");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
