namespace IntegraInstaller
{
    public partial class App : System.Windows.Application
    {

    }
}
