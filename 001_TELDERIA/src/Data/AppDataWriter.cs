/*
 * Saves the application's data as one binary stream in isolated storage. The stream goes to a file
 * with a ".new" suffix, which replaces the real file only when the writer is disposed normally. A
 * version byte comes first, and then the caller invokes the Write overloads in the exact order the
 * reader expects, since nothing in the stream names its fields. Nullable values and collections
 * are preceded by a presence boolean, collections also by a count, and contacts and profiles by a
 * one-byte type tag. Nested types go through the same overloads, so each string carries its own
 * presence flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.IO.IsolatedStorage;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;

using TELDERIA;
using TELDERIA.UI;
using TELDERIA.Server;
using TELDERIA.Server.FilesTeldeRia;
using TELDERIA.Server.Torvono;

namespace TELDERIA.Data
{
		public class AppDataWriter : BinaryWriter
		{
		   /// <summary>
		   /// Stored as the first byte of each file so that the layout of what follows can be
		   /// identified when it is read back.
		   /// </summary>
		   public const byte VERSION = 2;
		   bool   writeStarted;
		   /// <summary>
		   /// Together with file, this names where the finished ".new" file is moved in Dispose.
		   /// </summary>
		   IsolatedStorageFile storage;
		   string              file;
		   IntPtr              exceptionAtStart;

		   /// <summary>
		   /// FileMode.Create truncates any ".new" file left by an earlier save that did not
		   /// finish. The real file is not touched until Dispose. Strings are encoded as UTF-8.
		   /// </summary>
		   public AppDataWriter(IsolatedStorageFile storage, string file) :
		      base(storage.OpenFile(file + ".new", FileMode.Create, FileAccess.Write), Encoding.UTF8)
		   {
            this.storage = storage;
            this.file    = file;
            // The exception being handled, if any, while the writer is made: a save made in a
            // catch block still replaces the file.
            this.exceptionAtStart = Marshal.GetExceptionPointers();

            // Goes through the byte overload, so the version takes exactly one byte, ahead of any
            // Write call from the caller.
            Write(VERSION);
		   }

		   protected override void Dispose( bool disposing)
		   {
            // The base dispose runs first so that the ".new" stream is flushed and closed before
            // it is moved.
            base.Dispose(disposing);

            // The old file is replaced only on an explicit Dispose that is not running while a
            // later exception unwinds. If the writer is abandoned, finalized or fails partway, the
            // previous data file stays as it was.
            if (disposing && Marshal.GetExceptionPointers() == exceptionAtStart)
            {
               // The old file is deleted first because IsolatedStorageFile.MoveFile does not
               // overwrite an existing destination.
               if (storage.FileExists(file))
                  storage.DeleteFile(file);

               storage.MoveFile(file + ".new", file);
            }
         }

		   /// <summary>
		   /// Writes a presence flag and then lets the supplied overload write the body. A null
		   /// object costs a single false byte and nothing else.
		   /// </summary>
		   void WriteObject<T>(T src, Action<T> write) where T : class, new()
		   {
            while (src == null)
               { Write(false); return; }

            Write(true);
            write(src);
         }

		   /// <summary>
		   /// Writes a flag, the length, and then each element with its own flag. For example, an
		   /// array whose second item is null gives true, 2, true, the first item's fields, and
		   /// false.
		   /// </summary>
		   void WriteObjectsArray<T>(T[] src, Action<T> write) where T : class, new()
		   {
            while (src == null)
               { Write(false); return; }

            Write(true);
            Write(src.Length);
            for (int i = 0; i < src.Length; i++)
               WriteObject(src[i], write);
         }

         /// <summary>
         /// Each string goes through the overriding Write(string), so it has its own flag. For
         /// example, a list holding "hi" and null gives true, 2, true, "hi", false.
         /// </summary>
         internal void Write(List<string> args)
         {
            while (args == null)
               { Write(false); return; }

            Write(true);
            Write(args.Count);
            foreach (var arg in args)
               Write(arg);
         }

		   /// <summary>
		   /// Every string this class writes passes through here. A null string becomes one false
		   /// byte. Otherwise true is written, then BinaryWriter's length-prefixed UTF-8 form; "hi"
		   /// becomes true, a length of 2 and two bytes.
		   /// </summary>
		   public override void Write(string value)
		   {
            while (value == null)
               { Write(false); return; }

            Write(true);
            base.Write(value);
         }

         /// <summary>
         /// Enum values are widened to int and timestamps are stored as their Ticks values. The
         /// reader must consume the fields in this exact order.
         /// </summary>
         public void Write(AppSettings src)
         {
            while (src == null)
               { Write(false); return; }

            Write(true);
            Write((int)src.AutoDownloadFiles);

            Write(src.Language);
            Write(src.LaunchPassword);

            Write(src.UniqueIdentifier);
            Write((int)src.Flags);
            Write((int)src.ColorScheme);
            Write((int)src.PreviousScheme);
            Write(src.SchemeChangesDailyTimeStamp.Ticks);
            Write(src.SchemeChangesWeeklyTimeStamp.Ticks);
            Write(src.SchemeChangesMonthlyTimeStamp.Ticks);
            Write(src.SchemeChangesDaily);
            Write(src.SchemeChangesWeekly);
            Write(src.SchemeChangesMonthly);
            Write((int)src.AllowAuthRequest);
            Write(src.AntispamQestion);
            Write(src.AntispamAnswer);
            Write(src.AntispamMessage);
         }

         /// <summary>
         /// Only two values are kept, after the usual presence flag.
         /// </summary>
         public void Write(AppStatistics src)
         {
            while (src == null)
               { Write(false); return; }

            Write(true);
            Write(src.Guid);
            Write(src.SavedReferer);

         }

         /// <summary>
         /// Each URI has its own presence flag, so null entries keep their position in the
         /// collection when read back.
         /// </summary>
         internal void Write(ObservableCollection<Uri> uris)
         {
            while (uris == null)
               { Write(false); return; }

            Write(true);
            Write(uris.Count);
            foreach (var uri in uris)
               if (uri == null)
                  Write(false);
               else
               {
                  Write(true);
                  Write(uri);
               }
         }

		   /// <summary>
		   /// Has no presence flag of its own and needs a non-null src. The absolute flag comes
		   /// before the text, so a relative URI can be told apart from an absolute one.
		   /// </summary>
		   public void Write(Uri src)
		   {
            Write(src.IsAbsoluteUri);
            Write(src.ToString());
         }


         /// <summary>
         /// Unlike most collections here, no presence flag is written, so uploads must not be null.
         /// The count is followed by each upload in list order.
         /// </summary>
         public void Write(List<FileUpload> uploads)
         {
            Write(uploads.Count);
            foreach (var upload in uploads)
               Write(upload);
         }

         public void Write(FileUpload upload)
         {
            Write(upload.ID);
            Write(upload.LinkID);
            Write(upload.ULinkID);
            Write((int)upload.AccountType);
            Write(upload.FromContact);
            Write(upload.ToContact);
            Write(upload.Location);
            Write(upload.ThumbLocation);
            Write(upload.FriendlyName);
            Write((int)upload.State);
            Write(upload.UploaderUrl);
            Write(upload.MPopCookie);
            // Both times are formatted with the invariant culture, so the text does not depend on
            // the device's regional settings.
            Write(upload.UploadStarted.ToString(CultureInfo.InvariantCulture));
            Write(upload.UploadCompleted.ToString(CultureInfo.InvariantCulture));
            Write(upload.Resumed);
            Write(upload.ContentCheckRetry);
            Write(upload.Size);
            // Chunks are counted and written back to back with no per-chunk flag; each chunk is
            // three values in a fixed order.
            Write(upload.Chunks.Count);
            foreach (var chunk in upload.Chunks)
               Write(chunk);
         }

         public void Write(FileUpload.Chunk chunk)
         {
            Write(chunk.Number);
            Write(chunk.Sent);
            Write(chunk.Size);
         }

         /// <summary>
         /// Only ImNotification items are kept, and any other kind is dropped. The array helper
         /// adds a second flag, so two IM notifications give true, true, 2, then a flag and body
         /// for each.
         /// </summary>
         internal void Write(ObservableCollection<Notification> notifications)
         {
            while (notifications == null)
               { Write(false); return; }

            Write(true);
            var imNotifications = notifications.OfType<ImNotification>().ToArray();
            WriteObjectsArray(imNotifications, Write);
         }

         /// <summary>
         /// The notification is saved only as its Serialized value.
         /// </summary>
         internal void Write(ImNotification src) => Write(src.Serialized);

         internal void Write(ContactBase src)
         {
            while (src == null)
               { Write(false); return; }

            Write(true);

            // The type tag is 1 = WimContact, 3 = torvonoICQContact, 2 = torvonoContact. torvonoICQContact
            // is checked before torvonoContact, which suggests it derives from torvonoContact and would
            // otherwise be tagged 2.
            var wim = src as Server.Wim.WimContact;
            if (wim != null)
            {
               Write((byte)1);
               Write(wim);
               return;
            }

            if (src is torvonoICQContact)
            {
               Write((byte)3);
               Write((torvonoICQContact)src);
               return;
            }

            if (!(src is torvonoContact))
               return;

            Write((byte)2);
            Write((torvonoContact)src);
         }

         /// <summary>
         /// Each element passes through Write(ContactBase), so it carries its own presence flag and
         /// type tag after the count.
         /// </summary>
         void Write(List<ContactBase> src)
         {
            while (src == null)
               { Write(false); return; }

            Write(true);
            Write(src.Count);
            for (int i = 0; i < src.Count; i++)
               Write(src[i]);
         }

         internal void Write(ProfilesCollection src)
         {
            while (src == null)
               { Write(false); return; }

            Write(true);
            Write(src.Count);
            // Profiles have a per-item presence flag and a type tag (1 = Wim, 2 = Torvono). A profile
            // of another type writes "true" and nothing after it.
            foreach (var item in src)
               if (item == null)
                  Write(false);
               else
               {
                  Write(true);
                  if (item is Server.Wim.WimProfile)
                  {
                     Write((byte)1);
                     Write((Server.Wim.WimProfile)item);
                  }
                  else if (item is Server.Torvono.TorvonoProfile)
                  {
                     Write((byte)2);
                     Write((Server.Torvono.TorvonoProfile)item);
                  }
               }
         }

         internal void Write(GroupsCollection src)
         {
            while (src == null)
               { Write(false); return; }

            Write(true);
            Write(src.Count);
            // Groups have no per-item flag. A group that is neither Wim nor Torvono writes nothing at
            // all, yet it is still counted in Count, so the reader would read past the collection.
            foreach (var item in src)
            {
               if (item is Server.Wim.WimGroup)
               {
                  Write((byte)1);
                  Write((Server.Wim.WimGroup)item);
               }
               else if (item is Server.Torvono.torvonoGroup)
               {
                  Write((byte)2);
                  Write((Server.Torvono.torvonoGroup)item);
               }
            }
         }

         /// <summary>
         /// Each entry is its int key followed by its value string, which carries its own presence
         /// flag.
         /// </summary>
         internal void Write(Dictionary<int, string> src)
         {
            while (src == null)
               { Write(false); return; }

            Write(true);
            Write(src.Count);
            foreach (var item in src)
            {
               Write(item.Key);
               Write(item.Value);
            }
         }
         
         internal void Write(Dictionary<int, Chat> src)
         {
            while (src == null)
               { Write(false); return; }

            Write(true);
            Write(src.Count);
            // Only the values are written, in the dictionary's enumeration order; the int keys are
            // not stored.
            foreach (var item in src.Values)
            {
               Write(item.Contact);
               Write(item.unsentMessage);
               Write(item.currentMessageWasHere);
               Write((int)item.Messages);
               Write(item.inputUpdateTimer);
               Write(item.userTyping);
               Write(item.Flags);
               Write((int)item.State);
               Write(item.currentUserTypingCondition);
               Write(item.uniqueNewMessageLoadingTicket);
               Write(item.ltimer);
               Write(item.hasLastMessage);
               Write(item.lastMessage);
               // The time and id are formatted with the invariant culture, as the upload times
               // are.
               Write(item.LastMessageTime.ToString(CultureInfo.InvariantCulture));
               Write(item.LastMessageId.ToString(CultureInfo.InvariantCulture));
            }
         }

         /// <summary>
         /// Has no presence flag of its own; ProfilesCollection writes the flag and tag before
         /// calling this. Nested objects use WriteObject, so each of them may be null.
         /// </summary>
         public void Write(Server.Wim.WimProfile src)
         {
            Write(src._s_Password);
            Write(src._s_StatLoginNumber);
            Write(src._s_StatRecvNumber);
            Write(src._s_StatSendNumber);
            Write((int)src._s_Status);
            Write(src.AddressBookSynchronizationAllowed);
            Write(src.AutoConnect);
            Write(src.DateTimeDelta);
            Write(src.FetchBaseUrl);
            Write(src.InvisibleLogin);
            Write(src.Login);
            WriteObject(src.LoginState          , Write);
            WriteObject(src.NotInList           , Write);
            WriteObject(src.PhoneRegistrationContext  , Write);
            WriteObject(src.ServicesConfiguration     , Write);
            Write(src.SessionState        );

         }
         void Write(Server.Wim.StartSessionResponse src)
         {
            // A null response and a response with null data both become a single false byte, so
            // the reader cannot tell them apart.
            while (src == null || src.data == null)
               { Write(false); return; }

            Write(true);
            Write(src.data.aimsid);
            Write(src.data.fetchBaseURL);
            WriteObject(src.data.myInfo, Write);
            // These two fields follow only when myInfo was present, so the reader must read them
            // only after a true myInfo flag.
            if (src.data.myInfo != null)
            {
               Write(src.data.myInfo.AttachedPhoneNumber);
               WriteObject(src.data.myInfo.Expressions, Write);
            }

            Write(src.data.ts           );
            WriteObject(src.data.wellKnownUrls, Write);
         }

         public void Write(Server.Wim.WellKnownUrls src)
         {
            Write(src.mpnsTileImageUrl);
            Write(src.webApiBase);
         }

         public void Write(Server.Wim.LoginClientResponse src)
         {
            // A null response, data or token all collapse to one false byte. Otherwise the session
            // secret and the token's a value follow.
            while (src == null || src.data == null || src.data.token == null)
               { Write(false); return; }

            Write(true);
            Write(src.data.sessionSecret);
            Write(src.data.token.a);
         }

         public void Write(Server.Wim.LoginClientResponseData src)
         {
            Write(src.sessionSecret);
            // A missing token is written the same way as a null value, without a separate flag.
            Write(src.token == null ? null : src.token.a);
         }

         public void Write(Server.Wim.WimGroup src)
         {
            // Buddies go through the array helper, giving an array flag, a count, and a flag for
            // each buddy.
            WriteObjectsArray(src.Buddies, Write);
            Write(src.IsVirtual);
            Write(src.Name);
            Write(src.Service);
         }

         public void Write(Server.Wim.WimContact src)
         {
            Write(src.AimId);
            // The type argument is spelled out so that the IncomingAuthorizationNotification
            // overload writes the body.
            WriteObject<IncomingAuthorizationNotification>(src.AuthRequest, Write);
            Write(src.BuddyIcon);
            Write(src.DisplayName);
            Write(src.StatusMsg);
            Write(src.UnsentMessage);
         }

         void Write(Server.Wim.ExpressionList src)
         {
            Write(src.BigBuddyIconId);
            Write(src.BuddyIconId);
            Write(src.SmallBuddyIconId);
         }

         void Write(Server.Wim.Phone src)
         {
            Write(src.PhoneNumber);
            Write(src.RawNumber);
            Write((int)src.Type);
         }

         public void Write(IncomingAuthorizationNotification src)
         {
            Write(src.respond);
            Write(src.Message);
         }

         public void Write(Server.Wim.PhoneRegistrationState src)
         {
            Write(src.a);
            Write(src.AutoCreated);
            Write(src.CountryCode);
            Write(src.CountryId);
            Write(src.expiresIn);
            Write(src.HostTime);
            Write(src.LoginId);
            Write(src.MSISDN);
            Write(src.PhoneNumber);
            Write(src.R);
            Write(src.SessionKey);
            Write(src.SmsCode);
            Write(src.ValidationTransId);
         }

         public void Write(Server.Wim.ServicesConfiguration src)
         {
            // The configs and the URLs each get their own array flag, count and per-item flags,
            // configs first.
            WriteObjectsArray(src.ServiceConfigs, Write);
            WriteObjectsArray(src.ServiceURLs, Write);
         }

         public void Write(Server.Wim.ServiceURLSData src)
         {
            Write(src.Service);
            WriteObject(src.Urls, Write);
         }
         public void Write(Server.Wim.ServiceURLs src)
         {
            Write(src.Association);
         }
         public void Write(Server.Wim.ServiceConfigsData src)
         {
            Write(src.Associated);
            Write(src.AutoLogin);
            Write(src.FriendlyName);
            Write(src.MyFriendlyName);
            Write(src.Name);
            Write(src.Online);
         }

         void Write(Server.Wim.ServiceExpression src) { Write(src.BuddyIcon); }

         public void Write(Server.Wim.ServicePromoData src)
         {
            Write(src.AltText);
            Write(src.Enabled);
            Write(src.Height);
            Write(src.Image);
            Write(src.Service);
            Write(src.Url);
         }

         /// <summary>
         /// Covers fewer fields than the Wim profile and ends with SavePassword. The reader's order
         /// for tag 2 must match this one, not the Wim one.
         /// </summary>
         public void Write(Server.Torvono.TorvonoProfile src)
         {
            Write(src._s_Password);
            Write(src._s_StatLoginNumber);
            Write(src._s_StatRecvNumber);
            Write(src._s_StatSendNumber);
            Write((int)src._s_Status);
            Write(src.AutoConnect);
            Write(src.InvisibleLogin);
            Write(src.Login);
            Write(src.SavePassword);
         }

         public void Write(Server.Torvono.torvonoGroup src)
         {
            Write(src._s_Contacts);
            Write(src.Id);
            Write(src.Index);
            Write(src.IsVirtual);
            Write(src.Name);
         }

         /// <summary>
         /// The reader for tag 2 must follow this field order exactly.
         /// </summary>
         public void Write(Server.Torvono.torvonoContact src)
         {
            WriteObject(src.AuthRequest, Write);
            Write((int)src.Flags);
            Write(src.GroupId);
            Write(src.Id);
            Write(src.IsAuthorized);
            Write(src.m_DisplayName);
            Write(src.Phones);
            Write((int)src.Type);
            Write(src.IsInList);
            Write(src.UnsentMessage);
         }

         /// <summary>
         /// Differs from the plain contact layout: DisplayName comes right after the auth request,
         /// and m_Info follows m_DisplayName. The reader for tag 3 must follow this order.
         /// </summary>
         public void Write(Server.Torvono.torvonoICQContact src)
         {
            WriteObject(src.AuthRequest, Write);
            Write(src.DisplayName);
            Write((int)src.Flags);
            Write(src.GroupId);
            Write(src.Id);
            Write(src.IsAuthorized);
            Write(src.m_DisplayName);
            Write(src.m_Info);
            Write(src.Phones);
            Write((int)src.Type);
            Write(src.IsInList);
            Write(src.UnsentMessage);
         }

         /// <summary>
         /// Ten extended-info fields, written back to back in this fixed order with no presence
         /// flag of their own.
         /// </summary>
         public void Write(Server.Torvono.torvonoContact.torvonoExInfo src)
         {
            Write(src.ExBirthday);
            Write(src.ExCity);
            Write(src.ExCountry);
            Write(src.ExFirstName);
            Write(src.ExLastName);
            Write(src.ExLocation);
            Write(src.ExNickName);
            Write(src.ExPhone);
            Write(src.ExSex);
            Write(src.ExZodiac);
         }
		}
}
