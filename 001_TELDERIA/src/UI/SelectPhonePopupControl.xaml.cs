/*
 * Shows a contact's phone numbers so the user can pick one, and lets the user add, rename or
 * delete the numbers they entered. BeforeShow fills listPhones from the contact's
 * AvailablePhoneNumbers as editable rows. For a torvonoContact it also adds the ExPhone number
 * from the extended info as a read-only row, and runs a profile search for it when that info isn't
 * loaded yet. Edits go through PopupManager.EditThreePhones with ProcessUpdateNumbers as callback,
 * and editedPhoneIndex records which row is being changed. After each edit or deletion the
 * editable names are written back to the contact and the list is rebuilt from them.
 */
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELDERIA.Server;
using TELDERIA.Server.Torvono;
using System.ComponentModel;

namespace TELDERIA.UI
{
    public partial class SelectPhonePopupControl : PopupControlBase
    {
        #region PhoneItem
        /// <summary>
        /// One row of the list; CanEdit false marks the extended-info number, whose context menu is
        /// disabled.
        /// </summary>
        public class PhoneItem
        {
            string name;
            bool canEdit;
            public string Name { get { return name; } set { name = value; } }
            public bool CanEdit { get { return canEdit; } set { canEdit = value; } }
        }
        #endregion

        #region Constructor
        public SelectPhonePopupControl()
        {
            InitializeComponent();
        }
        #endregion
        #region overrides

        /// <summary>
        /// Subscribes to SearchHandler before starting the search so the reply cannot arrive
        /// unheard; a requestId of 0 is taken as no search started, so the handler is dropped at
        /// once.
        /// </summary>
        public override void BeforeShow()
        {
            ContactBase c = DataContext as ContactBase;
            if (c != null)
            {
                
                if (c is torvonoContact)
                {
                    var ex = (c as torvonoContact).ExtendedInfo;
                    if (ex != null)
                    {
                        CheckMobileNumber(ex.ExPhone);
                    }
                    else
                    {
                        var p = ((TorvonoProfile)c.Profile);
                        p.SearchHandler += OnSearchResult;
                        requestId = p.SearchEmailDataGet(c);
                        if (requestId == 0)
                            p.SearchHandler -= OnSearchResult;
                    }
                }
                foreach (var a in c.AvailablePhoneNumbers)
                {
                    listPhones.Add(new PhoneItem() { Name = a, CanEdit = true });
                }
            }
            RefreshListBox();
        }

        /// <summary>
        /// The search reply may come off the UI thread, so the work is marshalled to the
        /// Dispatcher. The handler unsubscribes only when the first returned contact's Id matches
        /// the shown contact, so replies about other contacts leave it listening.
        /// </summary>
        private void OnSearchResult(object s, DataEventArgs<TorvonoProfile.SearchResult> e)
        {
            if (e.Data == null || e.Data.Contacts == null || e.Data.Contacts.Count == 0)
                return;

            Dispatcher.BeginInvoke(() =>
            {
                var c = DataContext as torvonoContact;
                if (e.Data.Contacts[0].Id != c.Id)
                    return;
                ((TorvonoProfile)c.Profile).SearchHandler -= OnSearchResult;
                var result = e.Data.Contacts[0].ExtendedInfo.ExPhone;
                CheckMobileNumber(result);
            });

        }

        /// <summary>
        /// Adds the number as a read-only row unless a row with the same Name already exists. An
        /// 11-character number without '+' gets one, e.g. "12345678901" becomes "+12345678901", so
        /// it compares equal to a stored "+12345678901". The list is refreshed only when a row is
        /// added.
        /// </summary>
        private void CheckMobileNumber(string result)
        {
            if (result == null)
                return;
            if (string.IsNullOrWhiteSpace(result))
                return;
            if (result.Length == 11)
            {
                if (!result.StartsWith("+"))
                    result = '+' + result;
            }
            if (listPhones.Count(a => a.Name == result) == 0)
            {
                listPhones.Add(new PhoneItem() { Name = result, CanEdit = false });
                RefreshListBox();
            }

        }

        /// <summary>
        /// вызывается после последующего изменения списка телефонов
        /// </summary>
        void RefreshListBox()
        {
            // MaxPhones 0 means no limit; otherwise, e.g. MaxPhones 3 with 3 rows (read-only row
            // included) hides the add link.
            listboxPhones.ItemsSource = listPhones;
            hyperlinkAddPhone.Visibility = (MaxPhones == 0 || listPhones.Count() < MaxPhones) ? Visibility.Visible : Visibility.Collapsed;
        }

        public override void BeforeHide()
        {
        }

        #endregion

        /// <summary>
        /// Passes the tapped row's number to Hide.
        /// </summary>
        private void TextBlock_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Hide((((sender as FrameworkElement).DataContext as PhoneItem).Name));
        }

        /// <summary>
        /// An empty editable row is added first so ProcessUpdateNumbers can overwrite it by index,
        /// or remove it if the editor returns no number.
        /// </summary>
        private void hyperlinkAddPhone_Click(object sender, RoutedEventArgs e)
        {
            listPhones.Add(new PhoneItem()
            {
                CanEdit = true,
                Name = ""
            });
            editedPhoneIndex = listPhones.Count - 1;
            var contact = DataContext as ContactBase;
            if (contact != null)
            {
                Helper.PopupManager.EditThreePhones(contact.DisplayName.ToUpper(), TELDERIA.Localization.UI.Wim_Profile_EditPhones, null, listPhones[editedPhoneIndex].Name, null, null, 1, ProcessUpdateNumbers);
            }
        }

        /// <summary>
        /// Upper bound on rows before the add link is hidden; 0 disables the limit.
        /// </summary>
        public int MaxPhones = 0;

        private void Rename_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
                return;
            var item = (menuItem).DataContext as PhoneItem;
            if (item == null)
                return;
            // Remembered for ProcessUpdateNumbers, which runs later as the editor's callback.
            editedPhoneIndex = listPhones.IndexOf(item);
            var contact = DataContext as ContactBase;
            if (contact != null)
            {
                Helper.PopupManager.EditThreePhones(contact.DisplayName.ToUpper(), TELDERIA.Localization.UI.Wim_Profile_EditPhones, null, listPhones[editedPhoneIndex].Name, null, null, 1, ProcessUpdateNumbers);
            }
        }

        /// <summary>
        /// Only the first returned number is used; an empty list deletes the edited row. Only
        /// editable rows are saved to the contact, so the list is rebuilt from the saved numbers
        /// and the read-only ExPhone row is added again from ExtendedInfo.
        /// </summary>
        void ProcessUpdateNumbers(List<string> numbers)
        {
            if (numbers.Count > 0)
                listPhones[editedPhoneIndex].Name = numbers[0];
            else
                listPhones.RemoveAt(editedPhoneIndex);
            var c = DataContext as ContactBase;
            c.AvailablePhoneNumbers = listPhones.Where(a => a.CanEdit == true).Select(a => a.Name).ToArray();
            listPhones.Clear();
            foreach (var a in (DataContext as ContactBase).AvailablePhoneNumbers)
            {
                listPhones.Add(new PhoneItem() { Name = a, CanEdit = true });
            }
            var pc = DataContext as torvonoContact;
            if (pc != null)
            {
                var info = pc.ExtendedInfo;
                if (info != null)
                    CheckMobileNumber(info.ExPhone);
            }
            RefreshListBox();
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
                return;
            var item = (menuItem).DataContext as PhoneItem;
            if (item == null)
                return;
            // Deletion happens only when the user confirms with OK; then the same save-and-rebuild
            // sequence as ProcessUpdateNumbers runs.
            var res = MessageBox.Show(string.Format(TELDERIA.Localization.UI.Msg_DeletePhone, item.Name), TELDERIA.Localization.UI.Msg_DeletePhoneHeader, MessageBoxButton.OKCancel);
            if (res == MessageBoxResult.OK)
            {
                listPhones.Remove(item);
                var c = DataContext as ContactBase;
                c.AvailablePhoneNumbers = listPhones.Where(a => a.CanEdit == true).Select(a => a.Name).ToArray();
                listPhones.Clear();
                foreach (var a in (DataContext as ContactBase).AvailablePhoneNumbers)
                {
                    listPhones.Add(new PhoneItem() { Name = a, CanEdit = true });
                }
                var pc = DataContext as torvonoContact;
                if (pc != null)
                {
                    var info = pc.ExtendedInfo;
                    if (info != null)
                        CheckMobileNumber(info.ExPhone);
                }
                RefreshListBox();
            }
        }
        /// <summary>
        /// Press and release handlers play the shared tile storyboards on the touched element.
        /// </summary>
        private void MouseUpDefaultAnimation(object sender, MouseButtonEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }

        private void MouseDownDefaultAnimation(object sender, MouseButtonEventArgs e)
        {
            Helper.PlayTilePressStoryboard(sender as FrameworkElement);
        }

        private void MouseLeaveDefaultAnimation(object sender, MouseEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }
        /// <summary>
        /// Row being edited; valid only between opening the editor and its callback.
        /// </summary>
        int editedPhoneIndex;
        uint requestId;
        ObservableCollection<PhoneItem> listPhones = new ObservableCollection<PhoneItem>();

        /// <summary>
        /// The row is read from the first menu item's DataContext, and the menu plus each item are
        /// enabled only for editable rows.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var menu = sender as ContextMenu;

            if (menu == null)
                return;
            var p = menu.Items.Cast<MenuItem>().First().DataContext as PhoneItem;
            if (p == null)
                return;
            menu.IsEnabled = p.CanEdit;
            foreach (var a in menu.Items)
            {
                var b = a as MenuItem;
                b.IsEnabled = p.CanEdit;
            }
        }
    }
}
