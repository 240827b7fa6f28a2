/*
 * Raises PropertyChanged for subclasses; when called from a setter with no argument,
 * CallerMemberName supplies the calling property's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FarmManagement.Core.DotNetExtensions
{
    public class PropertyChangedViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
