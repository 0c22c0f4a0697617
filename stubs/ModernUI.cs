// Stand-in for FirstFloor.ModernUI (the ModernUI.WPF package is not served here):
// only the navigation interface and event arguments that the installer's page uses.
namespace FirstFloor.ModernUI.Windows
{
    using FirstFloor.ModernUI.Windows.Navigation;

    public interface IContent
    {
        void OnFragmentNavigation(FragmentNavigationEventArgs e);
        void OnNavigatedFrom(NavigationEventArgs e);
        void OnNavigatedTo(NavigationEventArgs e);
        void OnNavigatingFrom(NavigatingCancelEventArgs e);
    }
}

namespace FirstFloor.ModernUI.Windows.Navigation
{
    public class FragmentNavigationEventArgs : System.EventArgs
    {
    }

    public class NavigationEventArgs : System.EventArgs
    {
    }

    public class NavigatingCancelEventArgs : System.EventArgs
    {
        public bool Cancel { get; set; }
    }
}
