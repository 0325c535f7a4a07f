/*
 * Gathers photos, picked from the gallery or taken with the camera, into a list that is handed to
 * the chat page. Each pick becomes an FTItem holding the file name, a 172x172 preview, a readable
 * size, a progress of 0 and the photo stream. Camera shots are first saved to the camera roll,
 * rewound, and then handled like gallery picks. Done sets isComplete and goes back, and
 * OnNavigatedFrom passes the list on only when that flag is set and the page being entered is a
 * ChatPage. The static Contact must be set first, or the page leaves as soon as it is shown.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Windows;

namespace TELDERIA.UI {
    
    
    /// <summary>
    /// CollectTransferFilesPage
    /// </summary>
    public class CollectTransferFilesPage : global::Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal global::System.Windows.Controls.Grid LayoutRoot;
        
        internal global::System.Windows.Controls.TextBlock PageTitle;
        
        internal global::System.Windows.Controls.Grid ContentPanel;

        internal WrapPanelEx FileListBox;

        private bool _contentLoaded;

        /// <summary>
        /// One picked file; its properties are plain get/set pairs that raise no change events.
        /// </summary>
        public class FTItem
        {
            string filename;

            public string Name
            {
                get
                {
                    return filename;
                }
                set
                {
                    filename = value;
                }
            }
            
            global::System.Windows.Media.Imaging.WriteableBitmap preview;

            public global::System.Windows.Media.Imaging.WriteableBitmap Preview
            {
                get
                {
                    return preview;
                }
                set
                {
                    preview = value;
                }
            }

            string size;

            public string Size
            {
                get
                {
                    return size;
                }
                set
                {
                    size = value;
                }
            }

            int progress;

            public int Progress
            {
                get
                {
                    return progress;
                }
                set
                {
                    progress = value;
                }
            }

            /// <summary>
            /// Holds the stream the chooser returned, not a copy of its bytes.
            /// </summary>
            System.IO.Stream _stream;

            public System.IO.Stream stream
            {
                get
                {
                    return _stream;
                }
                set
                {
                    _stream = value;
                }
            }
        }

        /// <summary>
        /// Grows by one item per successful pick and is never cleared on this page, so every pick
        /// since the page was created is handed over.
        /// </summary>
        List<FTItem> FilesListItems = new List<FTItem>();
        global::Microsoft.Phone.Tasks.PhotoChooserTask photoChooser;
        global::Microsoft.Phone.Tasks.CameraCaptureTask cameraChooser;

        public CollectTransferFilesPage()
        {
            this.InitializeComponent();

            // Chooser tasks are created once here, with their Completed handlers attached, so a
            // result can reach the page when it is rebuilt after the chooser returns.
            photoChooser = new global::Microsoft.Phone.Tasks.PhotoChooserTask();
            photoChooser.Completed += ChoosePhotoCompleted;

            cameraChooser = new global::Microsoft.Phone.Tasks.CameraCaptureTask();
            cameraChooser.Completed += CameraCaptureCompleted;
        }

        public static TELDERIA.Server.ContactBase Contact;

        /// <summary>
        /// Only Done sets this, so leaving by the back key hands nothing to ChatPage.
        /// </summary>
        bool isComplete = false;

        protected override void OnNavigatedTo(global::System.Windows.Navigation.NavigationEventArgs e)
        {
            // With no contact the page leaves at once: it goes back if history allows and
            // otherwise opens the main page. base.OnNavigatedTo still runs afterwards.
            if (Contact == null)
            {
                if (this.NavigationService.CanGoBack)
                    this.NavigationService.GoBack();
                else
                    Helper.Navigate.MainPage(this);
            }
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(global::System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // e.Content is the page being navigated to, so the list reaches a ChatPage only when
            // that page is the destination.
            if (e.Content is ChatPage &&
                isComplete)
            {
                (e.Content as ChatPage).OnFilesSelected(FilesListItems);
            }
        }

        private void ApplicationBarIconButton_Add_Click(object sender, EventArgs e)
        {

            // Any exception from Show is caught, so the tap cannot crash the page; a message box
            // appears instead.
            try
            {
                photoChooser.Show();
            }
            catch
            {
                MessageBox.Show("");
            }
        }

        private void ApplicationBarIconButton_Camera_Click(object sender, EventArgs e)
        {
            try
            {
                cameraChooser.Show();
            }
            catch
            {
                MessageBox.Show("");
            }
        }


        void ChoosePhotoCompleted(object sender, global::Microsoft.Phone.Tasks.PhotoResult e)
        {
            Exception error = e.Error;

            // A cancelled or failed pick adds nothing.
            if (error == null && e.TaskResult == global::Microsoft.Phone.Tasks.TaskResult.OK)
            {
                FTItem item = new FTItem()
                {
                    Name = System.IO.Path.GetFileName(e.OriginalFileName),
                    Preview = Microsoft.Phone.PictureDecoder.DecodeJpeg(e.ChosenPhoto, 172, 172),
                    Progress = 0,
                    stream = e.ChosenPhoto
                };
                
                // Size text examples: 500 bytes gives "500" with no unit, 2048 gives 2048/1024 =
                // "2.00kB", and 3145728 gives "3.00MB". "F" gives two decimals, with the separator
                // set by the current culture.
                if (e.ChosenPhoto.Length < 1024)
                    item.Size = e.ChosenPhoto.Length.ToString();
                else if (e.ChosenPhoto.Length < 1024 * 1024)
                    item.Size = ((double)e.ChosenPhoto.Length / 1024).ToString("F") + "kB";
                else
                    item.Size = ((double)e.ChosenPhoto.Length / (1024 * 1024)).ToString("F") + "MB";

                FilesListItems.Add(item);

                FileListBox.ItemsSource = FilesListItems;
            }
        }

        void CameraCaptureCompleted(object sender, global::Microsoft.Phone.Tasks.PhotoResult e)
        {
            if (e.TaskResult == global::Microsoft.Phone.Tasks.TaskResult.OK)
            {
                // Save image to the device's standard photo album
                global::Microsoft.Xna.Framework.Media.MediaLibrary mediaLibrary = new global::Microsoft.Xna.Framework.Media.MediaLibrary();
                global::Microsoft.Xna.Framework.Media.Picture pic = mediaLibrary.SavePictureToCameraRoll(System.IO.Path.GetFileName(e.OriginalFileName), e.ChosenPhoto);
                
                // rewind the stream before reading the image again
                e.ChosenPhoto.Position = 0;
                
                // Reuses the gallery handler, which reads the rewound stream, so camera shots join
                // the list the same way.
                this.ChoosePhotoCompleted(sender, e);
            }
        }

        private void ApplicationBarIconButton_Delete_Click(object sender, EventArgs e)
        {
        }

        private void ApplicationBarIconButton_Done_Click(object sender, EventArgs e)
        {
            isComplete = true;
            // isComplete is set before GoBack because OnNavigatedFrom checks the flag during the
            // navigation that GoBack starts.
            this.NavigationService.GoBack();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/Core;component/UI/CollectTransferFiles.xaml", global::System.UriKind.Relative));
            this.LayoutRoot = ((global::System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.PageTitle = ((global::System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.ContentPanel = ((global::System.Windows.Controls.Grid)(this.FindName("ContentPanel")));
            this.FileListBox = ((WrapPanelEx)(this.FindName("FileListBox")));
        }
    }
}

#pragma warning restore 1591
