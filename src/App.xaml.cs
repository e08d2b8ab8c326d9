using System.Windows;

namespace DBUserPasswordManager
{
    public partial class App : Application
    {
    }
}
