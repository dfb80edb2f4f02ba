/*
 * Base for bindable objects; OnPropertyChanged called inside a property setter reports that
 * property's name automatically through CallerMemberName.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

internal class PropertyNotifier : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
