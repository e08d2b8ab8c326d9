/*
 * Defines an interface that lets callers raise property-change notifications explicitly.
 */
using System.ComponentModel;

namespace DBUserPasswordManager
{
    public interface IRaisePropertyChanged : System.ComponentModel.INotifyPropertyChanged
    {
        void RaisePropertyChanged(string propertyName);
    }
}
