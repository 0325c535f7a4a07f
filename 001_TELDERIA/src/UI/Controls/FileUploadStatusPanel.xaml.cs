/*
 * Shows the status of one FileUpload as a panel with a progress bar, a "done / total" size message
 * and a cancel button. Assigning Upload moves the event subscriptions from the previous upload to
 * the new one, primes the bar and text from its current progress, and syncs the controls to its
 * state. Upload events then reach UpdateControlsToStateUndispatchered through dispatcher-queued
 * lambdas, which read the shared _FileUpload field when they run, not when the event fired. A
 * Failed, Cancelled or MessageSent state collapses the whole panel.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

using TELDERIA.Server.FilesTeldeRia;
using UploadProgressChangedEventArgs = TELDERIA.Server.FilesTeldeRia.UploadProgressChangedEventArgs;
using TELDERIA.Localization;


namespace TELDERIA.UI.Controls
{
    public partial class FileUploadStatusPanel : UserControl
    {

        #region Статические поля

        /// <summary>
        ///     Картинка "Ошибка загрузки"
        /// </summary>
        private readonly static BitmapImage BrokenFileIcon;

        /// <summary>
        ///     Картинка "Файл загружен"
        /// </summary>
        private readonly static BitmapImage OkFileIcon;

        #endregion

        #region Поля


        /// <summary>
        ///     Файл, статус которого отображает данный контрол
        /// </summary>
        private FileUpload _FileUpload;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Runs once per type, so both status icons are built a single time and shared by every
        /// panel instance.
        /// </summary>
        static FileUploadStatusPanel()
        {
            BrokenFileIcon = new BitmapImage(new Uri("/Images/ft-red-cross-icon.png", UriKind.Relative))
            {
                CreateOptions = BitmapCreateOptions.None
            };

            OkFileIcon = new BitmapImage(new Uri("/Images/ft-success-icon.png", UriKind.Relative))
            {
                CreateOptions = BitmapCreateOptions.None
            };

        }

        public FileUploadStatusPanel()
        {
            InitializeComponent();
            // The cancel caption comes from localized resources, so it is set in code after
            // InitializeComponent has created the button.
            UploadCancelButton.Content = TELDERIA.Localization.UI.BAR_Cancel;
        }

        #endregion


        /// <summary>
        ///     Выводимый элемент
        /// </summary>
        public FileUpload Upload
        {
            get
            {
                return _FileUpload;
            }
            set
            {
                // 3000 when replacing an earlier upload and 0 on the first assignment, so only a
                // swap passes a non-zero duration to the bar.
                int animationDuration;

                if (_FileUpload != null)
                {
                    // Unsubscribing the old upload first keeps its later events from updating this
                    // panel, which would otherwise show another file's progress.
                    _FileUpload.ProgressChanged -= Upload_ProgressChanged;
                    _FileUpload.Failed -= Upload_Failed;
                    _FileUpload.FileSent -= Upload_FileSent;
                    _FileUpload.Cancelled -= Upload_Cancelled;
                    _FileUpload.MessageSent -= Upload_MessageSent;

                    animationDuration = 3000;
                }
                else
                {
                    animationDuration = 0;
                }

                _FileUpload = value;

                if (_FileUpload != null)
                {
                    _FileUpload.ProgressChanged += Upload_ProgressChanged;
                    _FileUpload.Failed += Upload_Failed;
                    _FileUpload.FileSent += Upload_FileSent;
                    _FileUpload.Cancelled += Upload_Cancelled;
                    _FileUpload.MessageSent += Upload_MessageSent;


                    // Only Uploading and Uploaded have meaningful progress; other states leave the
                    // bar and text to UpdateControlsToState.
                    switch (_FileUpload.State)
                    {
                        case FileUploadState.Uploading:
                        case FileUploadState.Uploaded:

                            // The bar gets Progress + 0.1, so an upload at 0 still shows a sliver;
                            // progress 0.5 gives 0.6.
                            UploadProgressBar.SetValue(_FileUpload.Progress + 0.1, animationDuration);

                            // Bytes done are derived as Progress times Size: 0.5 of 2,097,152
                            // bytes gives "1.0 MB / 2.0 MB".
                            UploadStateMessage.Text = string.Format("{0} / {1}",
                                FileSizeToString((long)(_FileUpload.Progress * _FileUpload.Size)),
                                FileSizeToString(_FileUpload.Size));
                            break;
                    }
                }


                // The controls follow the state only when an upload is assigned.
                if (_FileUpload != null)
                    UpdateControlsToState(_FileUpload.State);
            }
        }

        #region Private implementation


        /// <summary>
        /// Like the Cancelled, FileSent and Failed handlers below, this ignores its event arguments
        /// and re-reads the upload's current State.
        /// </summary>
        private void Upload_MessageSent(object sender, EventArgs e)
        {
            UpdateControlsToState(_FileUpload.State);
        }

        void Upload_Cancelled(object sender, EventArgs e)
        {
            UpdateControlsToState(_FileUpload.State);
        }

        void Upload_FileSent(object sender, EventArgs e)
        {
            UpdateControlsToState(_FileUpload.State);
        }

        void Upload_Failed(object sender, UploadFailedEventArgs e)
        {
            UpdateControlsToState(_FileUpload.State);
        }

        /// <summary>
        /// Turns a byte count into whole KB below 1024 KB and MB with one decimal above; negative
        /// counts and counts from 0xffffffff up keep the "O_o" text. Example: 1800 bytes gives
        /// 1.76, printed "2 KB"; 3,145,728 bytes gives 3072 KB, so 3 MB, printed "3.0 MB". The
        /// decimal separator follows the current culture.
        /// </summary>
        private string FileSizeToString(long fileSize)
        {
            string str = "O_o";
            if (fileSize >= 0L)
            {
                if (fileSize < 0xffffffffL)
                {
                    float num = ((float)fileSize) / 1024f;
                    if (num < 1024f)
                    {
                        str = string.Format("{0:F0} KB", num);
                    }
                    else
                    {
                        float num2 = num / 1024f;
                        str = string.Format("{0:F1} MB", num2);
                    }
                }
            }


            return str;
        }

        private void Upload_ProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            // BeginInvoke queues the work on the panel's dispatcher so the UI elements are touched
            // on their own thread; it returns at once without waiting.
            Dispatcher.BeginInvoke(() =>
            {
                // The bar value is scaled by 0.8: progress 0.5 gives (0.5 + 0.1) * 0.8 = 0.48 and
                // 1.0 gives 0.88; the Uploaded state later sets it to 1.
                this.UploadProgressBar.SetValue((e.Progress + 0.1) * 0.8, 3000);
                this.UploadStateMessage.Text = string.Format("{0} / {1}",
                    FileSizeToString((long)(e.Progress * this._FileUpload.Size)),
                    FileSizeToString(this._FileUpload.Size));



                // Runs the state update directly because this lambda is already on the dispatcher;
                // the dispatching variant would queue a second pass.
                this.UpdateControlsToStateUndispatchered(this._FileUpload.State);

                LayoutGrid.InvalidateArrange();
                UploadProgressBar.InvalidateArrange();
                UploadStateMessage.InvalidateArrange();

                UpdateLayout();

            });
        }


        /// <summary>
        /// Queued counterpart used by the event handlers and the Upload setter; the state value is
        /// captured at call time, unlike the progress handler's field reads.
        /// </summary>
        private void UpdateControlsToState(FileUploadState state)
        {
            Dispatcher.BeginInvoke(() =>
            {
                UpdateControlsToStateUndispatchered(state);

                UpdateLayout();

                LayoutGrid.InvalidateArrange();
                UploadProgressBar.InvalidateArrange();
                UploadStateMessage.InvalidateArrange();
            });
        }

        /// <summary>
        /// Resets to a baseline first, with bar and cancel button collapsed and the button enabled,
        /// so each state only turns on what it needs.
        /// </summary>
        public void UpdateControlsToStateUndispatchered(FileUploadState state)
        {
            UploadProgressBar.Visibility = System.Windows.Visibility.Collapsed;
            UploadCancelButton.Visibility = System.Windows.Visibility.Collapsed;
            UploadCancelButton.IsEnabled = true;

            switch (state)
            {
                case FileUploadState.Queued:
                    UploadStateMessage.Visibility = System.Windows.Visibility.Visible;
                    UploadCancelButton.Visibility = System.Windows.Visibility.Visible;

                    UploadStateMessage.Text = TELDERIA.Localization.UI.FileTransfer_Queued;

                    break;

                // StorageSelect shows the bar with zero bytes done against the full size.
                case FileUploadState.StorageSelect:

                    UploadProgressBar.Visibility = System.Windows.Visibility.Visible;
                    UploadCancelButton.Visibility = System.Windows.Visibility.Visible;

                    UploadStateMessage.Text = string.Format("0 KB / {0}",
                        FileSizeToString(_FileUpload.Size));


                    UploadStateMessage.InvalidateArrange();


                    break;

                // Uploading leaves the text alone; the progress handler keeps it current.
                case FileUploadState.Uploading:

                    UploadProgressBar.Visibility = System.Windows.Visibility.Visible;
                    UploadCancelButton.Visibility = System.Windows.Visibility.Visible;


                    UploadStateMessage.InvalidateArrange();

                    break;

                case FileUploadState.Uploaded:
                    UploadStateMessage.Text = string.Format("{0} / {0}",
                        FileSizeToString(_FileUpload.Size));
                    UploadProgressBar.Visibility = System.Windows.Visibility.Visible;
                    UploadCancelButton.Visibility = System.Windows.Visibility.Visible;

                    // Fills the bar completely, passing 5000 as the duration.
                    UploadProgressBar.SetValue(1, 5000);
                    break;

                case FileUploadState.Failed:
                case FileUploadState.Cancelled:
                case FileUploadState.MessageSent:
                    // Terminal states collapse the whole panel, and nothing in this method makes
                    // it visible again; the text and bar are reset so a reused panel starts empty.
                    Visibility = Visibility.Collapsed;
                    UploadStateMessage.Text = "";
                    UploadProgressBar.SetValue(0, 0);
                    break;
            }



            UpdateLayout();
        }

        /// <summary>
        ///     Отменяет загрузку
        /// </summary>
        private void OnUploadCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            // Without an assigned upload the click does nothing.
            if (_FileUpload != null)
                FileUploader.Cancel(_FileUpload);
        }

        #endregion
    }
}
