/*
 * Holds a line of text and its brush colour, and raises a change notification whenever either is
 * assigned so that WPF bindings refresh.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace CNCHelp
{
    public class TextItem : INotifyPropertyChanged
    {
        private string _text;
        private SolidColorBrush _textColor;

        public string Text
        {
            get { return _text; }
            set
            {
                // The notification is raised on every assignment, even when the new value equals
                // the old one.
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public SolidColorBrush TextColor
        {
            get { return _textColor; }
            set
            {
                _textColor = value;
                OnPropertyChanged("TextColor");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // If no handler is subscribed, nothing is raised. The name passed must match the
            // property exactly, or bound views won't update.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
