using System.Windows;

namespace DRABELIO
{
    /// <summary>
    ///   Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
