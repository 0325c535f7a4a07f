/*
 * Tests the main page's contact list and the chat bubbles in-process, without a device. The list
 * test fills two groups of a WimProfile with contacts in mixed states and reads MainPage.ListItems
 * under three combinations of the shared AppData.Instance.Settings. The chat tests put messages
 * into an InstantMessagesGroup, give it to a ChatItem and call Measure so that its children exist
 * before they are inspected. The last test checks, through weak references, that a dropped
 * ChatItem and ContactListItem can be collected.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TELDERIA.Data;
using TELDERIA.Server;
using TELDERIA.Server.Wim;
using TELDERIA.UI;
using Xunit;

namespace Tests
{
    // The rules the main page's list and the chat's message groups rest on.
    public class ContactListTest
    {
        static WimContact Contact(WimProfile profile, string id, Statuses.ClientStatusGeneral state)
        {
            // Id and DisplayName are both the given id, so the names in the expected arrays are
            // these ids.
            return new WimContact(profile) { Id = id, DisplayName = id, State = state };
        }

        [Fact]
        public void GroupsHeadTheirContactsInNameOrderAndOfflineOnesFollowTheSettings()
        {
            var profile = new WimProfile { Login = "ann@mail.test" };
            var work = new WimGroup { Name = "Work" };
            var home = new WimGroup { Name = "Home" };
            // Work's contacts are added out of name order and in three states, so the results show
            // both the sort by name and the offline filter.
            work.Contacts.Add(Contact(profile, "zed", Statuses.ClientStatusGeneral.Online));
            work.Contacts.Add(Contact(profile, "amy", Statuses.ClientStatusGeneral.Offline));
            work.Contacts.Add(Contact(profile, "bob", Statuses.ClientStatusGeneral.Away));
            home.Contacts.Add(Contact(profile, "cat", Statuses.ClientStatusGeneral.Online));
            profile.Groups.Add(work);
            profile.Groups.Add(home);
            // This settings object belongs to the whole app, so the finally block turns both
            // options back on for other tests.
            AppSettings settings = AppData.Instance.Settings;
            try
            {
                settings.ShowGroups = true;
                settings.ShowOffline = true;
                // Work stays ahead of Home, the order in which they were added, even though Home
                // sorts first by name; only the contacts are sorted.
                Assert.Equal(new[] { "[Work]", "amy", "bob", "zed", "[Home]", "cat" }, Names(MainPage.ListItems(profile)));

                settings.ShowOffline = false;
                // amy, the only offline contact, drops out while her group stays.
                Assert.Equal(new[] { "[Work]", "bob", "zed", "[Home]", "cat" }, Names(MainPage.ListItems(profile)));

                settings.ShowGroups = false;
                // ShowOffline is still false here, so amy is still missing; cat falls between bob
                // and zed in one list with no headers.
                Assert.Equal(new[] { "bob", "cat", "zed" }, Names(MainPage.ListItems(profile)));
            }
            finally
            {
                settings.ShowGroups = settings.ShowOffline = true;
            }
        }

        static string[] Names(System.Collections.Generic.List<object> items)
        {
            // Any item that is neither a UiGroup nor a ContactBase would throw on the cast.
            return items.Select(i => i is UiGroup ? "[" + ((UiGroup)i).Name + "]" : ((ContactBase)i).DisplayName).ToArray();
        }

        [Fact]
        public void AMessageSplitsIntoTextSmilesAndLinksWithoutTheirTrailingDots()
        {
            var profile = new WimProfile { Login = "ann@mail.test" };
            var bob = Contact(profile, "bob", Statuses.ClientStatusGeneral.Online);
            var group = new InstantMessagesGroup();
            group.Add(new InstantMessage(bob, bob, DateTime.Now, "hi :) see www.pics.test/a.. or http://[x now", InstantMessageFlags.Incoming));

            var item = new ChatItem { Messages = group };
            item.Measure(new Size(480, 800));

            // The first child is taken to be the Canvas that holds the message's pieces in reading
            // order.
            var canvas = (Canvas)item.Children[0];
            var parts = canvas.Children.Select(c => c is SmileElement ? "smile " + ((SmileElement)c).SmileData.Alt
                : (((TextBlock)c).TextDecorations == TextDecorations.Underline ? "link " : "") + ((TextBlock)c).Text).ToArray();
            Assert.Equal(new[] { "hi ", "smile :)", " see ", "link www.pics.test/a", ".. or ", "http://[x", " now" }, parts);
        }

        [Fact]
        public void AnOutgoingBubbleTakesTheDeliveredColoursOnceItsMessageIsDelivered()
        {
            var bob = Contact(new WimProfile { Login = "ann@mail.test" }, "bob", Statuses.ClientStatusGeneral.Online);
            var sent = new TELDERIA.Server.TorvonoInstantMessage(bob, bob, 0, DateTime.Now, "hi", InstantMessageFlags.Outgoing, 7);
            var group = new InstantMessagesGroup();
            group.Add(sent);
            var item = new ChatItem { Messages = group };
            item.Measure(new Size(480, 800));
            // While no delivery status has been set, the outgoing bubble uses the Delivering
            // scheme.
            Assert.Same(AppResources.UiScheme.ChatItem.Delivering, item.Scheme);

            sent.DeliveryStatus = TELDERIA.Server.Torvono.TorvonoProfile.TORVONO_CS_MESSAGE_ACK_STATUS.MESSAGE_DELIVERED;
            // The switch to the Outgoing scheme is polled with WaitFor rather than asserted at
            // once.
            Phone.WaitFor(() => item.Scheme == AppResources.UiScheme.ChatItem.Outgoing);
        }

        // A list or chat item that is made and dropped is not kept by the frame, the settings or the resources.
        [Fact]
        public void ItemsThatAreDroppedAreNotKept()
        {
            // The items are made inside Made, so no local variable of this method refers to them.
            WeakReference chatItem = Made(() => new ChatItem()), listItem = Made(() => new ContactListItem());
            // Collect, run the finalizers, then collect again, so that objects kept only by
            // finalizable ones are reclaimed too.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.False(chatItem.IsAlive);
            Assert.False(listItem.IsAlive);
        }

        /// <summary>
        /// NoInlining keeps the made object inside Made's own frame; if Made were inlined, the JIT
        /// could keep it alive in the test method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static WeakReference Made(Func<object> make)
        {
            return new WeakReference(make());
        }
    }
}
