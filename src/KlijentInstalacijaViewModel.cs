/*
 * Bindable state for the installation page: progress position and maximum, progress bar
 * visibility, button visibility and a run flag. Each setter raises PropertyChanged with the
 * property's own name, which must match the name used in the XAML bindings.
 */
using System.ComponentModel;
using System.Windows;

namespace IntegraInstaller
{
    class KlijentInstalacijaViewModel : INotifyPropertyChanged
    {
        KlijentInstalacijaModel klijentModel;

        /// <summary>
        /// Starting with an empty delegate lets setters raise the event with no null check, even
        /// before any binding subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (delegate { });

        public int posto_gotovo
        {
            get { return pbar_pos; }
            set
            {
                // Returning early on an equal value means the event fires only when the value
                // actually changes.
                if (pbar_pos == value) return;
                pbar_pos = value;
                PropertyChanged(this, new PropertyChangedEventArgs("posto_gotovo"));
            }
        }

        public int posto_max
        {
            get { return pbar_max; }
            set
            {
                if (pbar_max == value) return;
                pbar_max =value;
                PropertyChanged(this, new PropertyChangedEventArgs("posto_max"));
            }
        }

        public bool RunApp
        {
            get { return run_app; }
            set
            {
                if (run_app == value) return;
                run_app = value;
                PropertyChanged(this, new PropertyChangedEventArgs("RunApp"));
            }
        }

        public int ButtonVisible
        {
            get { return btn_visible; }
            set
            {
                if (btn_visible == value) return;
                btn_visible = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ButtonVisible"));
            }
        }

        public Visibility progress_visible
        {
            get { return pbar_visible; }
            set
            {
                if (pbar_visible == value) return;
                pbar_visible = value;
                PropertyChanged(this, new PropertyChangedEventArgs("progress_visible"));
            }
        }
        /// <summary>
        /// Defaults: the bar goes from 0 to 100, starts hidden, RunApp is true and ButtonVisible is
        /// 0.
        /// </summary>
        private int pbar_max = 100;
        private int pbar_pos;
        private bool run_app = true;
        private int btn_visible = 0;
        private Visibility pbar_visible = Visibility.Hidden;
        public KlijentInstalacijaViewModel()
        {
            klijentModel = new KlijentInstalacijaModel();
        }
    }
}
