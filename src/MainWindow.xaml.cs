/*
 * Main window that exposes its own Height under a second name, CustomHeight, which reads and
 * writes it.
 */
namespace IntegraInstaller
{
    public partial class MainWindow : System.Windows.Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        public double CustomHeight
        {
            get { return Height; }
            set { Height = value; }
        }
    }
}
