/*
 * Lets the user pick a non-virtual group for the static Contact and move the contact there, or
 * create a new group in a popup. Requests go to the contact's profile. Completion is detected
 * through the static ProfileBase.GroupsChanged event, whose handlers check the sender and
 * unsubscribe themselves before updating the UI on the dispatcher. While the popup is open the
 * application bar is hidden, and leaving the page closes the popup instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using TELDERIA.Data;
using TELDERIA.Server;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Colors = System.Windows.Media.Colors;
using System.Linq;

namespace TELDERIA.UI 
{
	public partial class MoveContactPage : PhoneApplicationPage
  {
    public static ContactBase Contact;

    static ProfileBase profileBase;

    public MoveContactPage()
    {
      InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
      base.OnNavigatedTo(e);

      // Returning by back keeps the list and selection the page already had.
      if (e.NavigationMode == NavigationMode.Back)
        return;

      profileBase = ContactHelper.GetProfile(Contact);


      // Virtual groups are excluded, both here and when the newly created group is looked up.
      listPicker1.ItemsSource = profileBase.Groups.Where(a => !a.IsVirtual).ToArray();

      listPicker1.SelectedItem = ContactHelper.GetGroup(Contact, true);
    }

    private void listPicker_OpenOnTap(object sender, System.Windows.Input.GestureEventArgs e)
    {
      var l = ((ListPicker)sender);

      // Tag toggles on each tap. A tap with Tag null sets it and opens the picker; the next tap
      // clears it and does nothing.
      if (l.Tag == null)
        l.Tag = true;
      else
      {
        l.Tag = null;
        return;
      }
      
      l.Open();
    }

    private void hyperlinkButton2_Click(object sender, RoutedEventArgs e)
    {
      CreateGroupPopup.IsOpen = true;
      ApplicationBar.IsVisible = false;
    }

    private void CreateGroupControl_OkHandler(object sender, EventArgs e)
    {
      // A spinning progress bar means a create is pending, so repeated OKs are ignored; an empty
      // name is ignored too.
      if (performanceProgressBar1.IsIndeterminate || string.IsNullOrEmpty(CreateGroupControl.NewName))
        return;


      // The handler is subscribed before AddGroup, so a GroupsChanged raised during the call is
      // still caught.
      ProfileBase.GroupsChanged += Profile_CreateGroupCompleted;
      profileBase.AddGroup(CreateGroupControl.NewName);
      performanceProgressBar1.IsIndeterminate = true;

    }

    void Profile_CreateGroupCompleted(object sender, EventArgs e)
    {
      // GroupsChanged is static. Changes from other profiles are ignored and leave the handler
      // subscribed.
      if (sender != profileBase)
        return;

      ProfileBase.GroupsChanged -= Profile_CreateGroupCompleted;

      this.Dispatcher.BeginInvoke(() => 
      {
        listPicker1.ItemsSource = null;
        listPicker1.ItemsSource = profileBase.Groups.Where(a => !a.IsVirtual).ToArray();


        // The new group is found by exact name among non-virtual groups. If none matches, the
        // selection is left as the picker has it.
        var createdGroup = profileBase.Groups.FirstOrDefault(a => !a.IsVirtual && a.Name == CreateGroupControl.NewName);

        if(createdGroup!=null)
          listPicker1.SelectedItem = createdGroup;

        CreateGroupPopup.IsOpen = false;

        ApplicationBar.IsVisible = true;

        performanceProgressBar1.IsIndeterminate = false;
      });

    }

    private void CreateGroupControl_CancelHandler(object sender, EventArgs e)
    {
      CreateGroupPopup.IsOpen = false;

      ApplicationBar.IsVisible = true;
    }

    protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
    {
      // Any navigation away while the popup is open only closes the popup and cancels the
      // navigation.
      if (CreateGroupPopup.IsOpen)
      {
        CreateGroupPopup.IsOpen = false;
        ApplicationBar.IsVisible = true;
        e.Cancel = true;
      }

      base.OnNavigatingFrom(e);
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
      // Leaving by back removes this page, so a pending move must not navigate from it.
      if (e.NavigationMode == NavigationMode.Back)
        ProfileBase.GroupsChanged -= Profile_MovedToGroup;

      base.OnNavigatedFrom(e);
    }
    
    private void ApplicationBarIconButton_Click(object sender, EventArgs e)
    {
      var selectedGroup = (GroupBase)listPicker1.SelectedItem;

      // Choosing the contact's current group goes back without sending a move.
      if (ContactHelper.GetGroup(Contact, true) == selectedGroup)
      {
        NavigationService.GoBack();
        return;
      }



      performanceProgressBar2.IsIndeterminate = true;
      // Subscribing before MoveToGroup means a GroupsChanged raised during the call is not missed.
      ProfileBase.GroupsChanged += Profile_MovedToGroup;
      profileBase.MoveToGroup(Contact, selectedGroup);
    }
    
    void Profile_MovedToGroup(object sender, EventArgs e)
    {
      if (sender != profileBase)
        return;

      ProfileBase.GroupsChanged -= Profile_MovedToGroup;


      this.Dispatcher.BeginInvoke( () =>
      {
        performanceProgressBar2.IsIndeterminate = false;
        // The page goes back only after this profile reports a group change, that is, after the
        // move request has completed.
        NavigationService.GoBack();
      });
    }
  }
}
