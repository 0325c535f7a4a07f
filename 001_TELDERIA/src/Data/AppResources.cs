/*
 * Exposes the localized UI strings, the scheme and the toolbar smiles as properties of one shared
 * instance, while the values themselves live in static fields. Code that swaps UiStrings or
 * UiScheme then calls the matching Fire method, which raises PropertyChanged for that property so
 * bound views read it again.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows;
using TELDERIA.Localization;

namespace TELDERIA.Data
{
	public class AppResources : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until assigned, so Scheme returns null before then.
        /// </summary>
        public static AppScheme UiScheme;

        private AppResources()
        {
        }

        public static AppResources Instance = new AppResources();

        public static Localization.UI UiStrings = new Localization.UI();

        public Localization.UI Strings
        {
            get { return UiStrings; }
        }

        public static void FireUiStringsChanged()
        {
            Instance.OnPropertyChanged("Strings");
        }

        public AppScheme Scheme
        {
            get { return UiScheme; }
        }

        public static void FireUiSchemeChanged()
        {
            Instance.OnPropertyChanged("Scheme");
        }

        public SmilesData[] Smiles
        {
            get { return SmilesData.ToolbarSmiles; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            // Queues the event on the dispatcher, so the Fire methods can be called from any
            // thread; subscribers are read when the callback runs, not when it is queued.
            Deployment.Current.Dispatcher.BeginInvoke(new Action<string>(a => { 
                    PropertyChangedEventHandler handler = PropertyChanged;
                    if (handler != null)
                        handler(this, new PropertyChangedEventArgs(a));
                }), property);
        }
    }
}
