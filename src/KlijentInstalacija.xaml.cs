/*
 * Installation page that starts the install once when it loads and blocks navigation away while
 * the install is running. Both checks read InstallProc.installation_running, where 0 means idle
 * and 1 means running.
 */
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;
using System.Windows;
using System.Windows.Controls;
using IntegraInstaller.InstallProc;
namespace IntegraInstaller
{
    public partial class KlijentInstalacija : UserControl, IContent
    {
        bool bInstalacijaZavrsena;
        internal static KlijentInstalacijaViewModel viewModel;

        public KlijentInstalacija()
        {
            InitializeComponent();
            // The view model is stored in a static field, so the most recently built page's model
            // is the one others reach through KlijentInstalacija.viewModel.
            viewModel = new KlijentInstalacijaViewModel();
            this.DataContext = viewModel;
            bpProgress.Visibility = Visibility.Hidden;
        }

        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {

        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {

        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {

        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // While the install runs, leaving the page is cancelled.
            if (InstallProc.InstallProc.installation_running == 1)
                e.Cancel = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            bpProgress.Visibility = Visibility.Visible;
            ((MainWindow)Application.Current.MainWindow).CustomHeight = 300;
            // Starts the install only when none is running, so reloading the page does not begin a
            // second run. The flag is set after InitInstallProc returns.
            if(InstallProc.InstallProc.installation_running == 0)
            {
                InstallProc.InstallProc.InitInstallProc();
                bInstalacijaZavrsena = true;
            }
        }

    }
}
