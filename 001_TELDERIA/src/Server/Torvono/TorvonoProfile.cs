using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization.Json;
using FlurryWP7SDK.Models;
using TELDERIA.Access;
using TELDERIA.Data;
using TELDERIA.Data.Adaptors;
using TELDERIA.Localization;
using TELDERIA.Mobilization;
using TELDERIA.UI;
using Microsoft.Phone.Controls;
using TELDERIA.Resources;
using Microsoft.Xna.Framework.Media;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using MRA;
using TELDERIA.Server.FilesTeldeRia;

namespace TELDERIA.Server.Torvono
{
    [DataContract]
    public partial class TorvonoProfile : ProfileBase, IContactCommonInfo
    {
        #region MESSAGES

        /// <summary>
        /// Torvono packets (node to node).
        /// </summary>
        public enum TorvonoPacketType
        {
            /// <summary>
            /// Packet is  allows.
            /// </summary>
            TORVONO_CS_OK = 0x1087,

            /// <summary>
            /// Packet is deny.
            /// </summary>
            TORVONO_CS_FAILURE = 0x1088,

            /// <summary>
            /// This packet should be sent by client when connection is established.
            /// </summary>
            TORVONO_CS_HELLO = 0x1001,

            /// <summary>
            /// Server`s response to HELLO packet.
            /// </summary>
            TORVONO_CS_HELLO_ACK = 0x1002,

            /// <summary>
            /// Server`s response to LOGIN packet. 
            /// </summary>
            TORVONO_CS_LOGIN_ACK = 0x1004,

            /// <summary>
            /// Server refuses LOGIN or LOGIN2 request.
            /// </summary>
            TORVONO_CS_LOGIN_REJ = 0x1005,

            /// <summary>
            /// Ping packet.
            /// </summary>
            TORVONO_CS_PING = 0x1006,

            /// <summary>
            /// Messagre (client->server, server->client).
            /// </summary>
            TORVONO_CS_MESSAGE = 0x1008,

            /// <summary>
            /// Message acknowledgement (server-to-client)
            /// </summary>
            TORVONO_CS_MESSAGE_ACK = 0x1009,

            /// <summary>
            /// Retrieve contact list from server for current user.
            /// </summary>
            TORVONO_CS_GET_CONTACTS = 0x100a,

            /// <summary>
            /// Server response to GET_CONTACTS packet or notifying that some contact are refuse/accept
            /// </summary>
            TORVONO_CS_CONTACTS = 0x100b,

            /// <summary>
            /// DEBUG answer to server (client->server)
            /// </summary>
            TORVONO_CS_DEBUG = 0x100e,

            /// <summary>
            /// Notify client about status change of another user (client->server,  server->client).
            /// </summary>
            TORVONO_CS_USER_STATUS = 0x100f,

            /// <summary>
            /// DEBUG answer from server to client
            /// </summary>
            TORVONO_CS_DEBUG_ANSWER = 0x1010,

            /// <summary>
            /// Notify sender that user receive offline messages.
            /// </summary>
            TORVONO_CS_MESSAGE_RECV = 0x1011,

            /// <summary>
            /// Notify sender about status of sending offline messages.
            /// </summary>
            TORVONO_CS_MESSAGE_STATUS = 0x1012,

            /// <summary>
            /// Exit from MMPP without closing connection.
            /// </summary>
            TORVONO_CS_LOGOUT = 0x1013,

            /// <summary>
            /// Get server ping period params.
            /// </summary>
            TORVONO_CS_CONNECTION_PARAMS = 0x1014,

            /// <summary>
            /// Request user info from user info base.
            /// </summary>
            TORVONO_CS_USER_INFO = 0x1015,

            /// <summary>
            /// Add contact in contact list for current user.
            /// </summary>
            TORVONO_CS_ADD_CONTACT = 0x1019,

            /// <summary>
            /// Answer on add contact request.
            /// </summary>
            TORVONO_CS_ADD_CONTACT_ACK = 0x101A,

            ///<summary>
            ///Modify contact packet (client->server) This packet is used to change params of a single contact of the current user's contact list.
            ///</summary>
            TORVONO_CS_MODIFY_CONTACT = 0x101B,

            /// <summary>
            /// Modify contact ack packet (server->client) 
            /// </summary>
            TORVONO_CS_MODIFY_CONTACT_ACK = 0x101c,

            /// <summary>
            /// Notify server that user successfully receive offline messages.
            /// </summary>
            TORVONO_CS_OFFLINE_MESSAGE_ACK = 0x101d,

            /// <summary>
            /// Notify server that user remove processed offline messages.
            /// </summary>
            TORVONO_CS_DELETE_OFFLINE_MESSAGE = 0x101e,

            /// <summary>
            /// Notify server about user's object authorization.
            /// </summary>
            TORVONO_CS_AUTHORIZE = 0x1020,

            /// <summary>
            /// Notify sender about authorization success.
            /// </summary>
            TORVONO_CS_AUTHORIZE_ACK = 0x1021,

            /// <summary>
            /// Client->server. Change user's status with modified parameters
            /// </summary>
            TORVONO_CS_CHANGE_STATUS = 0x1022,

            /// <summary>
            /// Request for generation of  mpop authentication packet. 
            /// </summary>
            TORVONO_CS_GET_MPOP_SESSION = 0x1024,

            /// <summary>
            /// Response on TORVONO_CS_GET_MPOP_SESSION.
            /// </summary>
            TORVONO_CS_GET_MPOP_SESSION_ACK = 0x1025,

            /// <summary>
            /// This packet is sent to initiate a file transfer or direct  connection. 
            /// </summary>
            TORVONO_CS_FILE_TRANSFER = 0x1026,

            /// <summary>
            /// This packet is sent to respond to a file transfer or direct connection request.
            /// </summary>
            TORVONO_CS_FILE_TRANSFER_ACK = 0x1027,

            /// <summary>
            /// Anketa info packet (client->server)
            /// </summary>
            TORVONO_CS_ANKETA_INFO = 0x1028,

            /// <summary>
            /// Web page request (client->server)
            /// </summary>
            TORVONO_CS_WP_REQUEST = 0x1029,

            /// <summary>
            /// New System Mail notification (eg: 'You have 3 new messages').
            /// </summary>
            TORVONO_CS_MAILBOX_STATUS = 0x1033,

            /// <summary>
            /// Notify client that it can start sending Voip.
            /// </summary>
            TORVONO_CS_TALK_SUCCESS = 0x1034,

            /// <summary>
            /// Different format of contact list packet. 
            /// </summary>
            TORVONO_CS_CONTACT_LIST2 = 0x1037,

            /// <summary>
            /// Different format of login packet.
            /// </summary>
            TORVONO_CS_LOGIN2 = 0x1038,

            /// <summary>
            /// This packet is send to inform you about incoming SMS Message.
            /// </summary>
            TORVONO_CS_SMS = 0x1039,

            /// <summary>
            /// Response to an SMS request.
            /// </summary>
            TORVONO_CS_SMS_ACK = 0x1040,

            /// <summary>
            /// Requests a proxy connection.
            /// </summary>
            TORVONO_CS_PROXY = 0x1044,

            /// <summary>
            /// Response to a proxy request.
            /// </summary>
            TORVONO_CS_PROXY_ACK = 0x1045,

            /// <summary>
            /// Initialize a proxy connection.
            /// </summary>
            TORVONO_CS_PROXY_HELLO = 0x1046,

            /// <summary>
            /// Acknowledge proxy connection.
            /// </summary>
            TORVONO_CS_PROXY_HELLO_ACK = 0x1047,

            TORVONO_CS_MAILBOX_STATUS_2 = 0x1048,

            TORVONO_CS_UA_DATA = 0x1054,

            TORVONO_CS_PUT_UA_DATA = 0x1055,

            TORVONO_CS_USER_BLOG_STATUS = 0x1063,

            TORVONO_CS_CHANGE_USER_BLOG_STATUS = 0x1064,

            TORVONO_CS_MAIL_DELETED = 0x1073,

            TORVONO_CS_MAIL_READED = 0x1074,

            TORVONO_CS_LOGIN3 = 0x1078,

            TORVONO_CS_USER_SETTINGS = 0x1079,

            TORVONO_CS_INVISIBLE_OUT = 0x1093,

            TORVONO_CS_COMPRESS_SERVER_STREAM = 0x1089,

            TORVONO_CS_SET_BACKGROUND_PN_TOKEN = 0x1099
        }

        /// <summary>
        /// This is the set of flags for the TORVONO_CS_MESSAGE packet.
        /// </summary>
        [Flags]
        public enum TORVONO_CS_MESSAGE_FLAGS : uint
        {
            /// <summary>
            /// Delivered by server to sender when receiver is offline. 
            /// </summary>
            MESSAGE_FLAG_OFFLINE = 0x00000001,

            /// <summary>
            /// Sent by authorized user to all recipients that are in other users lists. 
            /// </summary>
            MESSAGE_FLAG_BROADCAST = 0x00000002,

            /// <summary>
            /// Sender isn't interested in the delivery notification. MESSAGE_FLAG_NORECV flag supersedes values of any MESSAGE_FLAG_NOTIFY, MESSAGE_FLAG_FLASH and MESSAGE_FLAG_SPAM flags.
            /// </summary>
            MESSAGE_FLAG_NORECV = 0x00000004,

            /// <summary>
            /// Request authorization from recipient (or give one). 
            /// </summary>
            MESSAGE_FLAG_AUTHORIZE = 0x00000008,

            /// <summary>
            /// Sender requests delivery confirmation with the recipient location.
            /// </summary>
            MESSAGE_FLAG_URL = 0x00000020,

            /// <summary>
            /// Typical system message message.
            /// </summary>
            MESSAGE_FLAG_SYSTEM = 0x00000040,

            /// <summary>
            /// Sender-formatted message. 
            /// </summary>
            MESSAGE_FLAG_RTF = 0x00000080,

            /// <summary>
            /// Message of this type should be treated by client in a special way (the message title should be interpreted as a user email, the message body - as a user nickname).
            /// </summary>
            MESSAGE_FLAG_CONTACT = 0x00000200,

            /// <summary>
            /// This flag requests notification display from the client. 
            /// </summary>
            MESSAGE_FLAG_NOTIFY = 0x00000400,

            MESSAGE_FLAG_SMS = 0x00000800,

            MESSAGE_FLAG_MULTICAST = 0x00001000,

            MESSAGE_SMS_DELIVERY_REPORT = 0x00002000,

            /// <summary>
            /// Client should activate and restore its window to the normal state.
            /// </summary>
            MESSAGE_FLAG_WAKEUP = 0x00004000,

            /// <summary>
            /// Message is flash (should open new message window when received).
            /// </summary>
            MESSAGE_FLAG_FLASH = 0x00008000,

            /// <summary>
            /// Message is SPAM. 
            /// </summary>
            MESSAGE_FLAG_SPAM = 0x00010000,

            /// <summary>
            /// Message came from Filter.
            /// </summary>
            MESSAGE_FLAG_SPAMF_SPAM = 0x00020000,

            /// <summary>
            /// Message from user who has authorized by user.
            /// </summary>
            MESSAGE_FLAG_FROM_AUTH_USER = 0x00040000,

            /// <summary>
            /// Invitation to my mail box
            /// </summary>
            MESSAGE_FLAG_MYMAIL_INVITE = 0x00080000,

            /// <summary>
            /// Server MESSAGE_FLAG supported - msg is cut to the 1309 bytes if client not support this flag (MESSAGE_FLAG_MULTICHAT and MESSAGE_FLAG_V1P16). 
            /// </summary>
            MESSAGE_FLAG_v1p16 = 0x00100000,

            /// <summary>
            /// Message is in CP1251 encoding, not in UTF-8.
            /// </summary>
            MESSAGE_FLAG_CP1251 = 0x00200000,

            /// <summary>
            /// Message to multichat.
            /// </summary>
            MESSAGE_FLAG_MULTICHAT = 0x00400000,

            /// <summary>
            /// Message to statistic.
            /// </summary>
            MESSAGE_FLAG_STATISTIC_OF = 0x00800000,

            /// <summary>
            /// Miss video call
            /// </summary>
            MESSAGE_FLAG_VIDEOMISS = 0x01000000,

            /// <summary>
            /// Miss voice call
            /// </summary>
            MESSAGE_FLAG_VOICEMISS = 0x02000000
        }

        /// <summary>
        /// Reason of a mpop authentication failure.
        /// </summary>
        public enum TORVONO_CS_GET_MPOP_SESSION_ACK_STATUS
        {
            /// <summary>
            /// Authentication successed.
            /// </summary>
            Success = 1,

            /// <summary>
            /// Authentication failed.
            /// </summary>
            Error = 0
        }

        /// <summary>
        /// Result codes for TORVONO_CS_CONTACT_LIST2. Only GET_CONTACTS_OK is followed by contact
        /// data.
        /// </summary>
        internal enum TORVONO_CS_CONTACT_LIST2_STATUS
        {
            GET_CONTACTS_OK = 0,
            GET_CONTACTS_ERROR = 1,
            GET_CONTACTS_INTERR = 2
        }

        /// <summary>
        /// Status of sendig message.
        /// </summary>
        internal enum TORVONO_CS_MESSAGE_ACK_STATUS
        {
            /// <summary>
            /// The MRA server had successfully placed the offline message into it's message queue. In this case, you should expect to receive a TORVONO_CS_MESSAGE_STATUS packet indicating the final status of the message later on.
            /// </summary>
            MESSAGE_DELIVERED = 0x0000,

            /// <summary>
            /// The message was rejected because the passed email address does not exist in the database.
            /// </summary>
            MESSAGE_REJECTED_NOUSER = 0x8001,

            /// <summary>
            /// The message was rejected because of a server error condition, like database unavailability.
            /// </summary>
            MESSAGE_REJECTED_INTERR = 0x8003,

            /// <summary>
            /// The message was rejected because the sender has exceeded the max. number of offline messages he can have waiting on the recipient's side.
            /// </summary>
            MESSAGE_REJECTED_LIMIT_EXCEEDED = 0x8004,

            /// <summary>
            /// The message contains too much text (more than TORVONO_MAX_OFFLINE_MESS_SIZE bytes).
            /// </summary>
            MESSAGE_REJECTED_TOO_LARGE = 0x8005,

            /// <summary>
            /// The recipient kept their inbox empty and did not accept offline messages for a long time and they are forgotten/deleted now.
            /// </summary>
            MESSAGE_REJECTED_RESTRICT_OFFMSG = 0x8007,

            /// <summary>
            /// Sender does not have permission to send message for this recipient.
            /// </summary>
            MESSAGE_REJECTED_PERMISSION = 0x8008,

            /// <summary>
            /// Sender reach daily message limit.
            /// </summary>
            MESSAGE_REJECTED_LIMIT = 0x8009,

            /// <summary>
            /// These values are not protocol codes. They sit at the top of the ushort range so they
            /// cannot collide with the server's status codes.
            /// </summary>
            _InProgress = ushort.MaxValue,
            _Timeout = ushort.MaxValue - 1
        }

        internal enum TORVONO_CS_SMS_ACK_STATUS
        {
            /// <summary>
            /// Message delivered.
            /// </summary>
            SMS_ACK_DELIVERY_STATUS_SUCCESS = 0x0001,

            /// <summary>
            /// Message service unavailable.
            /// </summary>
            SMS_ACK_SERVICE_UNAVAILABLE = 0x0002,

            /// <summary>
            /// Message was rejected due to SMS header parameters error.
            /// </summary>
            SMS_ACK_DELIVERY_STATUS_INVALID_PARAMS = 0x00010000
        }

        public enum TORVONO_STATISTICS_TYPE
        {
            TORVONO_STAT_TYPE_LPSA					= 0x00000001,
            TORVONO_STAT_TYPE_DW					= 0x00000002,
            TORVONO_STAT_TYPE_STATISTIC_PACKET		= 0x00000003,
            TORVONO_STAT_TYPE_LPSW					= 0x00000101,
        }

        public enum TORVONO_STATISTICS_ID
        {
            TORVONO_STAT_LOGIN_CNT						= 0x00000001,

            TORVONO_STAT_GUID							= 44, 
            TORVONO_STAT_EXT_STATISTIC					= 48,
            TORVONO_STAT_EXT_LOGIN_STR					= 49,
            TORVONO_STAT_EXT_PROTOCOL_STR				= 50,
            TORVONO_STAT_EXT_LOGIN_CNT					= 51,
            TORVONO_STAT_EXT_MSG_SEND_CNT				= 52,
            TORVONO_STAT_EXT_MSG_RECV_CNT				= 53,

            TORVONO_STAT_SYSTEM_INFO_OS_CAPTION		= 67,
            TORVONO_STAT_SYSTEM_INFO_OS_ARCHITECTURE	= 68,
            TORVONO_STAT_SYSTEM_INFO_OS_LOCALE			= 69,
            TORVONO_STAT_SYSTEM_INFO_COMPUTER_VENDOR	= 76, 
            TORVONO_STAT_SYSTEM_INFO_MEMORY_TOTAL		= 77,
            TORVONO_STAT_EXT_SCREEN_STR				= 79,

            TORVONO_STAT_REFERER						= 131,
            TORVONO_STAT_FIRST_REFERER					= 133,

            TORVONO_STAT_DAY_INSTALL_TIME				= 140,

            TORVONO_STAT_MOBILE_NETWORK_TYPE			= 145
        }

        public enum PostMicroblogResult
        {
            Success = 0,
            WrongPass = 1,
            Error = 2
        }

        private enum cg
        {
            bfy = 0,
            bfz = 1,
            bga = 2,
            bgb = 3,
            bgc = 4,
            bgd = 5,
            bge = 6,
            bgf = 7,
            bgg = 8,
            bgh = 9
        }

        private enum ch
        {
            bgi = 1,
            bgj = 2,
            bgk = 4,
            bgl = 8,
            bgm = 16,
            bgn = 32,
            bgo = 64,
            bgp = 128,
            bgq = 256,
            bgr = 512,
            bgs = 1024,
            bgt = 2048
        }

        public enum torvonoPacketFileTransferAckStatus
        {
            Success = 1,
            Decline = 0,
            Error = 2,
            IncompatibleVersion = 3,
            Mirror = 4
        }

        public enum torvonoPacketProxyAckStatus
        {
            Success = 1,
            Decline = 0,
            Error = 2,
            IncompatibleVersion = 3,
            NoHadrware = 4,
            Mirror = 5,
            Closed = 6,
            ChangeProtocol = 7
        }

        public enum torvonoPacketProxyDataType
        {
            Voice = 1,
            Files = 2,
            Phone = 3,
            Video = 4,
            UdpVoice = 5,
            UdpVideo = 6,
            UdpPhone = 7
        }

        partial class cn : torvonoPacket
        {
            public enum ResultCode
            {
                Success = 1,
                Failure = 0,
                Error = 2,
                InternalError = 3
            }

            public List<torvonoContact> bih =
				new List<torvonoContact>();

            public cn(torvonoPacket packet, TorvonoProfile profile)
                : base(packet)
            {
                // Any result other than Success leaves the contact list empty and reads nothing
                // more from the packet.
                if((ResultCode)(int)ReadUL() != ResultCode.Success)
                {
                    return;
                }

                // The field count is followed by two 32-bit values that this parser skips, so
                // these reads keep the cursor aligned with the field names that come next.
                uint fieldCount = ReadUL();
                ReadUL();
                ReadUL();
                // The field count must be non-zero and no greater than a quarter of the bytes
                // left, so a corrupt count cannot allocate a huge name array. Each name needs at
                // least a 4-byte length prefix, which sets that bound. Worked example: with 40
                // bytes left, at most 10 fields pass.
                if(fieldCount == 0 || fieldCount > RestBufSize() / 4)
                {
                    return;
                }

                string[] fieldNames = new string[fieldCount];
                for(int i = 0; i < fieldCount; i++)
                {
                    fieldNames[i] = ReadLPSA();
                }

                // Each pass reads one record with every field in header order. The loop ends only
                // when the buffer is used up, so it relies on every named field being consumed
                // here.
                while(RestBufSize() > 0)
                {
                    string userName = "";
                    string domain = "";
                    torvonoContact contact = null;
                    torvonoContact.torvonoExInfo exInfo = new torvonoContact.torvonoExInfo();
                    for(int i = 0; i < fieldCount; i++)
                    {
                        // Names match case-sensitively and exactly as sent. A field name missing
                        // from this switch is read as a string and its value dropped.
                        switch(fieldNames[i])
                        {
                            case "Username":
                                {
                                    userName = ReadLPSA();
                                    break;
                                }

                            // The contact is looked up only after Domain is read, so Username has
                            // to come before Domain in the field list. Otherwise the id is built
                            // from an empty user name and no contact is found.
                            case "Domain":
                                {
                                    domain = ReadLPSA();
                                    if(userName.Length > 0 && domain.Length > 0)
                                    {
                                        string id = userName + "@" + domain;
                                        // Ids are compared without regard to case. Real groups are
                                        // searched before virtual groups, and a new contact is
                                        // created only when neither has the id.
                                        contact = (torvonoContact)profile.Groups.SelectMany(g => g.Contacts).FirstOrDefault(c => string.Equals(c.Id, id, StringComparison.InvariantCultureIgnoreCase));
                                        if(contact == null)
                                        {
                                            contact = (torvonoContact)profile.VirtualGroups.SelectMany(g => g.Contacts).FirstOrDefault(c => string.Equals(c.Id, id, StringComparison.InvariantCultureIgnoreCase));
                                        }

                                        if(contact == null)
                                        {
                                            // This check decides whether the id gets an ICQ-type
                                            // contact or a regular one.
                                            if(!torvonoContact.alx(id))
                                            {
                                                contact = torvonoContact.alw(profile, id, "", torvonoContact.ContactType.Contact);
                                            }
                                            else
                                            {
                                                contact = torvonoICQContact.CreateNew(profile, id, "");
                                            }
                                        }
                                    }

                                    break;
                                }

                            case "Nickname":
                                {
                                    // While no contact is resolved, this and the fields below are
                                    // read and their values dropped.
                                    string value = ReadLPSW();
                                    if(contact != null)
                                    {
                                        exInfo.ExNickName = value;
                                    }

                                    break;
                                }

                            case "FirstName":
                                {
                                    string value = ReadLPSW();
                                    if(contact != null)
                                    {
                                        exInfo.ExFirstName = value;
                                    }

                                    break;
                                }

                            case "LastName":
                                {
                                    string value = ReadLPSW();
                                    if(contact != null)
                                    {
                                        exInfo.ExLastName = value;
                                    }

                                    break;
                                }

                            case "status_title":
                                {
                                    string value = ReadLPSW();
                                    if(contact != null)
                                    {
                                        contact.StatusDesc = value;
                                    }

                                    break;
                                }

                            case "status_desc":
                                {
                                    // The status description is read only to advance past it,
                                    // and the value is discarded.
                                    ReadLPSW();

                                    break;
                                }

                            case "Location":
                                {
                                    string value = ReadLPSW();
                                    if(contact != null)
                                    {
                                        exInfo.ExLocation = value;
                                    }

                                    break;
                                }

                            case "Phone":
                                {
                                    string value = ReadLPSA();
                                    if(contact != null)
                                    {
                                        exInfo.ExPhone = value;
                                    }

                                    break;
                                }

                            case "torvono_status":
                                {
                                    string statusText = ReadLPSA();
                                    if(contact != null)
                                    {
                                        uint status;
                                        // torvono_status and ua_features arrive as hexadecimal text.
                                        // When a value does not parse, the contact keeps its
                                        // previous value. Worked example: "1A" gives 26.
                                        if(uint.TryParse(statusText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out status))
                                        {
                                            contact.TorvonoStatus = status;
                                        }
                                    }

                                    break;
                                }

                            case "status_uri":
                                {
                                    string value = ReadLPSA();
                                    if(contact != null)
                                    {
                                        contact.StatusPict = value;
                                    }

                                    break;
                                }

                            case "Sex":
                                {
                                    string value = ReadLPSA();
                                    if(contact != null)
                                    {
                                        exInfo.ExSex = value;
                                    }

                                    break;
                                }

                            case "Birthday":
                                {
                                    string value = ReadLPSA();
                                    if(contact != null)
                                    {
                                        exInfo.ExBirthday = value;
                                    }

                                    break;
                                }

                            case "Zodiac":
                                {
                                    string value = ReadLPSA();
                                    if(contact != null)
                                    {
                                        exInfo.ExZodiac = value;
                                    }

                                    break;
                                }

                            case "Country_id":
                                {
                                    string value = ReadLPSA();
                                    if(contact != null)
                                    {
                                        exInfo.ExCountry = value;
                                    }

                                    break;
                                }

                            case "City_ID":
                                {
                                    string value = ReadLPSA();
                                    if(contact != null)
                                    {
                                        exInfo.ExCity = value;
                                    }

                                    break;
                                }

                            case "ua_features":
                                {
                                    var featuresText = ReadLPSA();
                                    if(contact != null)
                                    {
                                        uint features;
                                        if(uint.TryParse(featuresText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out features))
                                        {
                                            contact.Caps = features;
                                        }
                                    }

                                    break;
                                }

                            default:
                                {
                                    ReadLPSA();
                                    break;
                                }
                        }
                    }

                    if(contact != null)
                    {
                        // The display name is replaced only when it is empty or equal to the id,
                        // so a name the user chose is kept. Sources are tried in this order:
                        // nickname, then "First Last", then last name alone, then first name
                        // alone.
                        if(contact.DisplayName.Length == 0 || contact.DisplayName == contact.Id)
                        {
                            if(exInfo.ExNickName.Length > 0)
                            {
                                contact.DisplayName = exInfo.ExNickName;
                            }
                            else
                            {
                                if(exInfo.ExFirstName.Length > 0 && exInfo.ExLastName.Length > 0)
                                {
                                    contact.DisplayName = exInfo.ExFirstName + " " + exInfo.ExLastName;
                                }
                                else
                                {
                                    if(exInfo.ExLastName.Length > 0)
                                    {
                                        contact.DisplayName = exInfo.ExLastName;
                                    }
                                    else
                                    {
                                        if(exInfo.ExFirstName.Length > 0)
                                        {
                                            contact.DisplayName = exInfo.ExFirstName;
                                        }
                                    }
                                }
                            }
                        }

                        // The extended info is replaced whole on every record, and a contact is
                        // added once for each record it appears in.
                        contact.ExtendedInfo = exInfo;
                        bih.Add(contact);
                    }
                }
            }
        }

        /// <summary>
        /// Describes a file transfer. It can be built outbound from a request or parsed from an
        /// inbound packet, and both paths use the same field order.
        /// </summary>
        class cq : torvonoPacket
        {
            public torvonoContact Contact;

            public uint biu;

            public string biv;

            public string biw;

            public string bix;

            public uint biy;

            public cq(bv request)
                : base(TorvonoPacketType.TORVONO_CS_FILE_TRANSFER)
            {
                // The layout is the contact id, two 32-bit values, and then a length-prefixed
                // buffer holding a name, a list of names, and another string. The parsing
                // constructor reads exactly this order.
                WriteLPSA(request.Contact.Id);
                WriteUL(request.bcg);
                WriteUL(request.fjt);
                torvonoStream stream = new torvonoStream();
                // The same single name is written twice: once as a plain string and once as a
                // one-element counted list.
                string[] names = new[] { request.bcs() };
                stream.WriteLPSA(names[0]);
                stream.WriteCLPSW(names);
                stream.WriteLPSA(request.bcv());
                WriteLPSBuf(stream.GetBuffer());
            }

            public cq(torvonoPacket packet, TorvonoProfile profile)
                : base(packet)
            {
                var contactId = ReadLPSA();
                // The contact is looked up by the id as it was sent. The result is cast straight
                // to torvonoContact.
                Contact = (torvonoContact)profile.GetContactById(contactId, true);
                biu = ReadUL();
                // The second 32-bit value goes to biy and the first to biu, which matches the
                // order the outbound constructor writes bcg and fjt.
                biy = ReadUL();
                torvonoStream stream = new torvonoStream(ReadLPSBuf());
                biv = stream.ReadLPSA();
                string[] names = stream.ReadCLPSW();
                // Only the first entry of the name list is kept. An empty list makes this index
                // throw.
                biw = names[0];
                bix = stream.ReadLPSA();
            }
        }
        #endregion

        #region Session

        /// <summary>
        /// The Torvono server as "host:port"; the setting (environment variable) TORVONO_SERVER
        /// replaces it when set.
        /// </summary>
        const string TorvonoServer = "im.agent.service.example:2042";

        const string ClientDescription = "wp7";

        /// <summary>
        /// Flag of the status word asking to look Offline to others.
        /// </summary>
        const uint StatusFlagInvisible = 0x80000000;

        /// <summary>
        /// Contact-list flags: the contact has not authorised us, and our visible, invisible and
        /// ignore lists.
        /// </summary>
        const uint ContactFlagNotAuthorized = 0x1;
        const uint ContactFlagInvisible = 0x4;
        const uint ContactFlagVisible = 0x8;
        const uint ContactFlagIgnore = 0x10;

        /// <summary>
        /// A lost session that had signed in is tried again after this many milliseconds.
        /// </summary>
        const int RetryPeriod = 10000;

        /// <summary>
        /// One connection: its socket, the bytes not yet parsed, the packet counter, and the
        /// messages waiting for their MESSAGE_ACK by seq.
        /// </summary>
        class Session
        {
            public Socket Socket;
            public MemoryStream Received = new MemoryStream();
            public uint Seq;
            public bool LoggedIn;
            public Timer Ping;
            public readonly Dictionary<uint, TorvonoInstantMessage> Sent = new Dictionary<uint, TorvonoInstantMessage>();
        }

        Session m_Session;
        Statuses.ClientStatusGeneral m_Status;
        Timer m_Retry;
        torvonoGroup m_NotInList;

        /// <summary>
        /// The short-lived statistics login (AppStatistics): sends the session statistics with
        /// LOGIN3 and plays no sounds.
        /// </summary>
        [IgnoreDataMember]
        public bool StatisticsMode { get; set; }

        [DataMember]
        public bool SavePassword { get; set; }

        [IgnoreDataMember]
        public override ClientState State
        {
            get
            {
                Session session = m_Session;
                if (session == null)
                    return ClientState.Offline;
                return session.LoggedIn ? ClientState.Online : ClientState.Connecting;
            }
        }

        /// <summary>
        /// Above Offline connects (or sends CHANGE_STATUS when signed in); Offline disconnects.
        /// </summary>
        [IgnoreDataMember]
        public override Statuses.ClientStatusGeneral Status
        {
            get { return m_Status; }
            set
            {
                if (value <= Statuses.ClientStatusGeneral.Offline)
                {
                    m_Status = Statuses.ClientStatusGeneral.Offline;
                    Drop(m_Session);
                }
                else
                {
                    bool changed = m_Status != value;
                    m_Status = value;
                    Session session = m_Session;
                    if (session == null)
                        Connect();
                    else if (changed && session.LoggedIn)
                        Send(session, ChangeStatusPacket());
                }
                _s_Status = m_Status;
                OnPropertyChanged("Status");
                OnPropertyChanged("StateIcon");
            }
        }

        [IgnoreDataMember]
        public override IEnumerable AcceptableStatuses
        {
            get { return AppResources.UiScheme.StatusesSet.AgentProfile; }
        }

        [IgnoreDataMember]
        public override BitmapImage StateIcon
        {
            get
            {
                try
                {
                    ClientState state = State;
                    Statuses.ClientStatusGeneral shown = state == ClientState.Online ? Status
                        : state == ClientState.Connecting ? Statuses.ClientStatusGeneral.Connecting : Statuses.ClientStatusGeneral.Offline;
                    var set = AppResources.UiScheme.StatusesSet.AgentToolbar;
                    return (set.FirstOrDefault(s => s.Value == shown) ?? set.First(s => s.Value == Statuses.ClientStatusGeneral.Offline)).Icon;
                }
                catch
                {
                }
                return null;
            }
            protected set { }
        }

        /// <summary>
        /// The "not in list" group, holding the contacts that wrote to us from outside the list.
        /// </summary>
        internal override IEnumerable<GroupBase> VirtualGroups
        {
            get
            {
                torvonoGroup group = m_NotInList;
                return group == null ? Enumerable.Empty<GroupBase>() : new GroupBase[] { group };
            }
        }

        /// <summary>
        /// With create, an unknown id gets a new contact in the "not in list" group.
        /// </summary>
        public override ContactBase GetContactById(string id, bool create = false)
        {
            ContactBase contact = base.GetContactById(id, create);
            if (contact != null || !create || string.IsNullOrEmpty(id))
                return contact;
            lock (InternalSync)
            {
                contact = base.GetContactById(id, false);
                if (contact == null)
                {
                    if (m_NotInList == null)
                        m_NotInList = new torvonoGroup { Id = 1000004, Name = Localization.UI.TORVONO_VirtualGroup_NotInList, IsVirtual = true };
                    torvonoContact created = NewContact(id, "");
                    created.IsInList = false;
                    m_NotInList.Contacts.Add(created);
                    contact = created;
                }
            }
            InvalidateContactList();
            return contact;
        }

        torvonoContact NewContact(string id, string name)
        {
            if (torvonoContact.alx(id))
                return torvonoICQContact.CreateNew(this, id, name);
            return torvonoContact.alw(this, id, name, torvonoContact.ContactType.Contact);
        }

        static void ServerAddress(out string host, out int port)
        {
            string server = Environment.GetEnvironmentVariable("TORVONO_SERVER");
            if (string.IsNullOrEmpty(server))
                server = TorvonoServer;
            int colon = server.LastIndexOf(':');
            host = server.Substring(0, colon);
            port = int.Parse(server.Substring(colon + 1), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Opens the connection; HELLO, LOGIN3 and the rest follow from the socket callbacks.
        /// </summary>
        void Connect()
        {
            string host;
            int port;
            ServerAddress(out host, out port);
            Session session = new Session { Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) };
            lock (InternalSync)
            {
                if (m_Session != null)
                {
                    session.Socket.Close();
                    return;
                }
                m_Session = session;
            }
            OnPropertyChanged("State");
            OnPropertyChanged("StateIcon");
            SocketAsyncEventArgs args = new SocketAsyncEventArgs { RemoteEndPoint = new DnsEndPoint(host, port), UserToken = session };
            args.Completed += OnSocketCompleted;
            try
            {
                if (!session.Socket.ConnectAsync(args))
                    OnSocketCompleted(session.Socket, args);
            }
            catch (Exception)
            {
                Drop(session);
            }
        }

        void OnSocketCompleted(object sender, SocketAsyncEventArgs args)
        {
            Session session = (Session)args.UserToken;
            if (args.LastOperation == SocketAsyncOperation.Connect)
            {
                if (args.SocketError != SocketError.Success)
                {
                    Drop(session);
                    return;
                }
                Send(session, new torvonoPacket(TorvonoPacketType.TORVONO_CS_HELLO));
                args.SetBuffer(new byte[8192], 0, 8192);
                Receive(session, args);
            }
            else if (args.LastOperation == SocketAsyncOperation.Receive && OnReceived(session, args))
            {
                Receive(session, args);
            }
        }

        void Receive(Session session, SocketAsyncEventArgs args)
        {
            try
            {
                // A receive that completes at once raises no Completed, so it is handled here.
                while (!session.Socket.ReceiveAsync(args))
                {
                    if (!OnReceived(session, args))
                        return;
                }
            }
            catch (Exception)
            {
                Drop(session);
            }
        }

        /// <summary>
        /// Handles every whole packet received; false when the session is over.
        /// </summary>
        bool OnReceived(Session session, SocketAsyncEventArgs args)
        {
            if (args.SocketError != SocketError.Success || args.BytesTransferred == 0 || session != m_Session)
            {
                Drop(session);
                return false;
            }
            try
            {
                session.Received.Write(args.Buffer, args.Offset, args.BytesTransferred);
                torvonoPacket packet;
                while (session == m_Session && (packet = new torvonoPacket(ref session.Received)).avt != 0)
                {
                    try
                    {
                        Dispatch(session, packet);
                    }
                    catch (EndOfStreamException)
                    {
                        // a short body: the packet is skipped
                    }
                }
            }
            catch (Exception)
            {
                Drop(session);
                return false;
            }
            return session == m_Session;
        }

        void Dispatch(Session session, torvonoPacket packet)
        {
            switch (packet.avt)
            {
                case TorvonoPacketType.TORVONO_CS_HELLO_ACK:
                    {
                        uint period = packet.ReadUL() * 1000;
                        if (period > 0)
                            session.Ping = new Timer(state => Send(session, new torvonoPacket(TorvonoPacketType.TORVONO_CS_PING)), null, period, period);
                        Send(session, LoginPacket(session));
                        break;
                    }
                case TorvonoPacketType.TORVONO_CS_LOGIN_ACK:
                    session.LoggedIn = true;
                    // The sign-in names the account by its login where no name is kept (a profile read back at start).
                    if (string.IsNullOrEmpty(DisplayName))
                        DisplayName = Login;
                    IncLogin();
                    OnPropertyChanged("State");
                    OnPropertyChanged("StateIcon");
                    break;
                case TorvonoPacketType.TORVONO_CS_LOGIN_REJ:
                case TorvonoPacketType.TORVONO_CS_LOGOUT:
                    // A refused sign-in, or the account signed in elsewhere: offline for good.
                    m_Status = Statuses.ClientStatusGeneral.Offline;
                    _s_Status = m_Status;
                    Drop(session);
                    OnPropertyChanged("Status");
                    break;
                case TorvonoPacketType.TORVONO_CS_CONTACT_LIST2:
                    OnContactList(packet);
                    break;
                case TorvonoPacketType.TORVONO_CS_USER_STATUS:
                    OnUserStatus(packet);
                    break;
                case TorvonoPacketType.TORVONO_CS_MESSAGE:
                    OnMessage(packet);
                    break;
                case TorvonoPacketType.TORVONO_CS_MESSAGE_ACK:
                    OnMessageAck(session, packet);
                    break;
                case TorvonoPacketType.TORVONO_CS_ADD_CONTACT_ACK:
                    OnAddContactAck(packet);
                    break;
                case TorvonoPacketType.TORVONO_CS_ANKETA_INFO:
                    OnAnketaInfo(packet);
                    break;
                case TorvonoPacketType.TORVONO_CS_USER_BLOG_STATUS:
                    OnUserBlogStatus(packet);
                    break;
                case TorvonoPacketType.TORVONO_CS_GET_MPOP_SESSION_ACK:
                    {
                        uint status = packet.ReadUL();
                        string mpop = packet.ReadLPSA();
                        OnUserInfo(status == (uint)TORVONO_CS_GET_MPOP_SESSION_ACK_STATUS.Success ? mpop : null);
                        break;
                    }
                case TorvonoPacketType.TORVONO_CS_MAILBOX_STATUS:
                    {
                        // "UL unread": the letters the mailbox has unread, told at sign-in.
                        uint unread = packet.ReadUL();
                        if (unread > 0 && AppData.Instance.Settings.NewMailOn)
                            UI.Helper.NotificationManager.ShowNewMail(this, Login, unread.ToString(), Uri_pda.Another_folder);
                        break;
                    }
                case TorvonoPacketType.TORVONO_CS_MAILBOX_STATUS_2:
                    {
                        // A letter has come: "UL unread | LPSA from | LPSA subject | UIDL folder", read by cj.
                        cj letter = new cj(packet, this);
                        if (AppData.Instance.Settings.NewMailOn)
                            UI.Helper.NotificationManager.ShowNewMail(this, letter.bhs, letter.bht, letter.bhu);
                        break;
                    }
                case TorvonoPacketType.TORVONO_CS_AUTHORIZE_ACK:
                    {
                        torvonoContact contact = GetContactById(packet.ReadLPSA(), false) as torvonoContact;
                        if (contact != null)
                        {
                            contact.IsAuthorized = true;
                            contact.UpdateInfo();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Sends the packet numbered with the session's next seq; 0 when it could not be sent.
        /// </summary>
        uint Send(Session session, torvonoPacket packet)
        {
            if (session == null)
                return 0;
            bool failed = false;
            lock (session)
            {
                packet.seq = ++session.Seq;
                byte[] body = packet.GetPacketBody();
                byte[] head = packet.GetPacketHead();
                byte[] bytes = new byte[head.Length + body.Length];
                head.CopyTo(bytes, 0);
                body.CopyTo(bytes, head.Length);
                SocketAsyncEventArgs args = new SocketAsyncEventArgs { UserToken = session };
                args.SetBuffer(bytes, 0, bytes.Length);
                args.Completed += (sender, e) =>
                {
                    if (e.SocketError != SocketError.Success)
                        Drop(session);
                };
                try
                {
                    session.Socket.SendAsync(args);
                }
                catch (Exception)
                {
                    failed = true;
                }
            }
            if (!failed)
                return packet.seq;
            Drop(session);
            return 0;
        }

        /// <summary>
        /// Ends the session, if it is still the current one: the socket closes (the server takes
        /// that as signing out) and messages still waiting for their ACK time out. A session
        /// that had signed in and was not ended by choosing Offline is tried again later.
        /// </summary>
        void Drop(Session session)
        {
            if (session == null)
                return;
            bool current;
            lock (InternalSync)
            {
                current = session == m_Session;
                if (current)
                    m_Session = null;
            }
            if (session.Ping != null)
                session.Ping.Dispose();
            try
            {
                session.Socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            session.Socket.Close();
            if (!current)
                return;
            TorvonoInstantMessage[] waiting;
            lock (session)
            {
                waiting = session.Sent.Values.ToArray();
                session.Sent.Clear();
            }
            foreach (TorvonoInstantMessage im in waiting)
                SetDelivery(im, TORVONO_CS_MESSAGE_ACK_STATUS._Timeout);
            OnPropertyChanged("State");
            OnPropertyChanged("StateIcon");
            if (session.LoggedIn && m_Status > Statuses.ClientStatusGeneral.Offline)
                m_Retry = new Timer(state =>
                {
                    if (m_Session == null && m_Status > Statuses.ClientStatusGeneral.Offline)
                        Connect();
                }, null, RetryPeriod, Timeout.Infinite);
        }

        torvonoPacket LoginPacket(Session session)
        {
            uint status;
            string uri;
            WireStatus(m_Status, out status, out uri);
            torvonoPacketLogin3 login = new torvonoPacketLogin3(Login, Password, status, uri, StatusTitle(m_Status), "", 0, ClientDescription,
                CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            if (StatisticsMode && AppData.Instance.Statistics != null)
                AppData.Instance.Statistics.AddSessionStatistics(login, session.Socket);
            login.WriteStatistics();
            return login;
        }

        torvonoPacket ChangeStatusPacket()
        {
            uint status;
            string uri;
            WireStatus(m_Status, out status, out uri);
            torvonoPacket packet = new torvonoPacket(TorvonoPacketType.TORVONO_CS_CHANGE_STATUS);
            packet.WriteUL(status);
            packet.WriteLPSA(uri);
            packet.WriteLPSW(StatusTitle(m_Status));
            packet.WriteLPSW("");
            packet.WriteUL(0);
            return packet;
        }

        /// <summary>
        /// Own status on the wire: the inverse of torvonoContact's reading (dnd and chat are Online
        /// with their picture, the extended statuses Online with their ExStats picture).
        /// </summary>
        static void WireStatus(Statuses.ClientStatusGeneral status, out uint wire, out string uri)
        {
            wire = (uint)StatusAgent.Online;
            uri = "status_1";
            switch (status)
            {
                case Statuses.ClientStatusGeneral.Away:
                    wire = (uint)StatusAgent.Away;
                    uri = "status_2";
                    break;
                case Statuses.ClientStatusGeneral.Busy:
                    uri = "status_dnd";
                    break;
                case Statuses.ClientStatusGeneral.ReadyForChat:
                    uri = "status_chat";
                    break;
                case Statuses.ClientStatusGeneral.Invisible:
                    wire |= StatusFlagInvisible;
                    break;
                default:
                    foreach (KeyValuePair<string, Statuses.ClientStatusGeneral> pair in torvonoContact.ExStats)
                    {
                        if (pair.Value == status)
                        {
                            uri = pair.Key;
                            break;
                        }
                    }
                    break;
            }
        }

        static string StatusTitle(Statuses.ClientStatusGeneral status)
        {
            return Localization.UI.ResourceManager.GetString("Agent_ClientStatus_" + status) ?? "";
        }

        /// <summary>
        /// CONTACT_LIST2: the groups, then the contacts with their presence; see torvono-framing.
        /// </summary>
        void OnContactList(torvonoPacket packet)
        {
            if (packet.ReadUL() != (uint)TORVONO_CS_CONTACT_LIST2_STATUS.GET_CONTACTS_OK)
                return;
            List<GroupBase> groups = new List<GroupBase>();
            uint count = packet.ReadUL();
            for (uint i = 0; i < count; i++)
                torvonoGroup.InsertGroup(groups, new torvonoGroup { Id = packet.ReadUL(), Name = packet.ReadLPSW(), Index = i });
            count = packet.ReadUL();
            for (uint i = 0; i < count; i++)
            {
                uint flags = packet.ReadUL();
                uint groupId = packet.ReadUL();
                torvonoContact contact = NewContact(packet.ReadLPSA(), packet.ReadLPSW());
                contact.GroupId = groupId;
                contact.IsAuthorized = (flags & ContactFlagNotAuthorized) == 0;
                contact.IsInvisible = (flags & ContactFlagInvisible) != 0;
                contact.IsVisible = (flags & ContactFlagVisible) != 0;
                contact.IsIgnore = (flags & ContactFlagIgnore) != 0;
                contact.IsInList = true;
                uint status = packet.ReadUL();
                string uri = packet.ReadLPSA();
                string title = packet.ReadLPSW();
                string desc = packet.ReadLPSW();
                SetPresence(contact, status, uri, title, desc, packet.ReadUL());
                contact.Phones = packet.ReadLPSA();
                contact.Microblog = ReadMicroblog(packet);
                GroupBase group = groups.FirstOrDefault(g => ((torvonoGroup)g).Id == groupId) ?? groups.FirstOrDefault();
                if (group != null)
                    group.Contacts.Add(contact);
            }
            // Contacts that now arrive in the list are taken out of "Not in list" and replaced app-wide, as WimProfile does.
            lock (InternalSync)
                foreach (ContactBase listed in groups.SelectMany(g => g.Contacts))
                {
                    ContactBase outside = m_NotInList == null ? null : m_NotInList.Contacts.FirstOrDefault(c => string.Equals(c.Id, listed.Id, StringComparison.OrdinalIgnoreCase));
                    if (outside == null)
                        continue;
                    AppData.Instance.ReplaceContact(outside, listed);
                    m_NotInList.Contacts.Remove(outside);
                }
            OnContactListUpdated(groups, true);
            // The pages that changed a contact (its lists, its group) wait for the list the server sends after it.
            foreach (torvonoContact listed in Groups.SelectMany(g => g.Contacts).OfType<torvonoContact>())
                listed.Modified();
        }

        static void SetPresence(torvonoContact contact, uint status, string uri, string title, string desc, uint features)
        {
            // The picture and texts go first: setting TorvonoStatus reads them.
            contact.StatusPict = uri;
            contact.StatusName = title;
            contact.StatusDesc = desc;
            contact.Caps = features;
            contact.TorvonoStatus = status;
        }

        void OnUserStatus(torvonoPacket packet)
        {
            uint status = packet.ReadUL();
            string uri = packet.ReadLPSA();
            string title = packet.ReadLPSW();
            string desc = packet.ReadLPSW();
            torvonoContact contact = GetContactById(packet.ReadLPSA(), false) as torvonoContact;
            uint features = packet.ReadUL();
            string client = packet.ReadLPSA();
            if (contact == null)
                return;
            contact.ClientDesc = client;
            SetPresence(contact, status, uri, title, desc, features);
            InvalidateContactList();
        }

        /// <summary>
        /// MESSAGE from the server: "UL msgId | UL flags | LPSA from | LPSW text | LPSU rtf".
        /// Typing notices are dropped; an authorisation request goes to the contact's AuthRequest and to the chat.
        /// </summary>
        void OnMessage(torvonoPacket packet)
        {
            packet.ReadUL();
            uint flags = packet.ReadUL();
            string from = packet.ReadLPSA();
            string text = packet.ReadLPSW();
            if ((flags & (uint)TORVONO_CS_MESSAGE_FLAGS.MESSAGE_FLAG_NOTIFY) != 0)
                return;
            torvonoContact contact = GetContactById(from, true) as torvonoContact;
            if (contact == null)
                return;
            if ((flags & (uint)TORVONO_CS_MESSAGE_FLAGS.MESSAGE_FLAG_AUTHORIZE) != 0)
            {
                // Shown in the chat and as a banner, as WIM's requests are.
                contact.AuthRequest = new IncomingAuthorizationNotification(AuthRequestText(text), true);
                TorvonoInstantMessage request = new TorvonoInstantMessage(contact, contact, flags, DateTime.Now, contact.AuthRequest.Message, InstantMessageFlags.Incoming | InstantMessageFlags.Unread);
                SoundPlayer.PlayAuthRequest();
                Deployment.Current.Dispatcher.BeginInvoke(() => OnIncomingMessage(request));
                return;
            }
            // A file's link goes to the chat as the file (fetched by the link), the rest as text, as WIM's messages do.
            FileMessageFilter.ProcessMessage(TorvonoInstantMessage.FormatSmilesFromTorvonoToMai(text.GetConditioned()),
                rest =>
                {
                    TorvonoInstantMessage im = new TorvonoInstantMessage(contact, contact, flags, DateTime.Now, rest, InstantMessageFlags.Incoming | InstantMessageFlags.Unread);
                    Deployment.Current.Dispatcher.BeginInvoke(() => OnIncomingMessage(im));
                },
                link =>
                {
                    FileTransferCellViewModel.Send(this, contact, contact, link);
                    InstantMessage notice = new InstantMessage(contact, contact, DateTime.Now, Localization.UI.IncomingImageNotification, InstantMessageFlags.Incoming | InstantMessageFlags.Unread | InstantMessageFlags.Delivered);
                    Deployment.Current.Dispatcher.BeginInvoke(() => OnIncomingFile(notice));
                });
        }

        /// <summary>
        /// The text of an authorisation request, packed as cl writes it (Base64 of "UL 2 | LPSW |
        /// LPSW text").
        /// </summary>
        static string AuthRequestText(string text)
        {
            try
            {
                torvonoStream stream = new torvonoStream(Convert.FromBase64String(text));
                stream.ReadUL();
                stream.ReadLPSW();
                return stream.ReadLPSW();
            }
            catch (Exception)
            {
                return text;
            }
        }

        void OnMessageAck(Session session, torvonoPacket packet)
        {
            uint status = packet.ReadUL();
            TorvonoInstantMessage im;
            lock (session)
            {
                if (!session.Sent.TryGetValue(packet.seq, out im))
                    return;
                session.Sent.Remove(packet.seq);
            }
            SetDelivery(im, (TORVONO_CS_MESSAGE_ACK_STATUS)status);
        }

        static void SetDelivery(TorvonoInstantMessage im, TORVONO_CS_MESSAGE_ACK_STATUS status)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => im.DeliveryStatus = status);
        }

        /// <summary>
        /// Sends a MESSAGE and returns its outgoing copy, waiting for the MESSAGE_ACK with the same
        /// seq; one that could not be sent is marked timed out at once.
        /// </summary>
        TorvonoInstantMessage Post(ContactBase dst, torvonoPacket packet, string text, InstantMessageFlags kind)
        {
            Session session = m_Session;
            TorvonoInstantMessage im;
            if (session == null || !session.LoggedIn)
            {
                im = new TorvonoInstantMessage(dst, this, 0, DateTime.Now, text, kind);
                im.DeliveryStatus = TORVONO_CS_MESSAGE_ACK_STATUS._Timeout;
            }
            else
            {
                lock (session)
                {
                    uint seq = Send(session, packet);
                    im = new TorvonoInstantMessage(dst, this, 0, DateTime.Now, text, kind, seq);
                    if (seq != 0)
                        session.Sent[seq] = im;
                    else
                        im.DeliveryStatus = TORVONO_CS_MESSAGE_ACK_STATUS._Timeout;
                }
            }
            OnOutgoingMessage(im);
            return im;
        }

        internal override InstantMessage SendMessage(ContactBase dst, string message)
        {
            return Post(dst, new cl(dst, TorvonoInstantMessage.FormatSmilesFromMaiToTorvono(message), cl.cm.bhy), message, InstantMessageFlags.Outgoing);
        }

        /// <summary>
        /// An uploaded file goes out as its link; the local copy carries the upload's id, as WIM's.
        /// </summary>
        internal override InstantMessage SendMessage(ContactBase dst, FileUpload upload)
        {
            return Post(dst, new cl(dst, upload.FriendlyLink, cl.cm.bhy), upload.ID.ToString(), InstantMessageFlags.FileTransfer);
        }

        internal override void SendMessage(IEnumerable<ContactBase> dsts, string message)
        {
            List<ContactBase> list = dsts.ToList();
            if (list.Count == 0)
                return;
            uint seq = Send(m_Session, new cl(list, TorvonoInstantMessage.FormatSmilesFromMaiToTorvono(message)));
            foreach (ContactBase dst in list)
            {
                // One MESSAGE goes to all of them, so the copies are not matched to its ACK.
                TorvonoInstantMessage im = new TorvonoInstantMessage(dst, this, 0, DateTime.Now, message, InstantMessageFlags.Outgoing);
                if (seq == 0)
                    im.DeliveryStatus = TORVONO_CS_MESSAGE_ACK_STATUS._Timeout;
                OnOutgoingMessage(im);
            }
        }

        /// <summary>
        /// The wake-up message (cl kind bib, WAKEUP with its fixed packed payload).
        /// </summary>
        internal InstantMessage messageLocked(ContactBase contact)
        {
            return Post(contact, new cl(contact, "", cl.cm.bib), "", InstantMessageFlags.Outgoing);
        }

        /// <summary>
        /// A message sent as flash ("flash") or SMS ("sms"); other options send it plain.
        /// </summary>
        internal InstantMessage optionMessage(torvonoContact contact, string message, string options)
        {
            cl.cm kind = options == "flash" ? cl.cm.bic : options == "sms" ? cl.cm.bie : cl.cm.bhy;
            return Post(contact, new cl(contact, message, kind), message, InstantMessageFlags.Outgoing);
        }

        internal override void BeginUpdateContactList()
        {
            Send(m_Session, new torvonoPacket(TorvonoPacketType.TORVONO_CS_GET_CONTACTS));
        }

        /// <summary>
        /// Accepting sends AUTHORIZE (the contact may see our presence); declining sends nothing.
        /// </summary>
        internal override void AuthReply(ContactBase contact, bool accept)
        {
            if (!accept)
                return;
            torvonoPacket packet = new torvonoPacket(TorvonoPacketType.TORVONO_CS_AUTHORIZE);
            packet.WriteLPSA(contact.Id);
            Send(m_Session, packet);
        }

        internal override void AuthRequest(ContactBase contact, string message)
        {
            Send(m_Session, new cl(contact, message, cl.cm.bia));
        }

        // Contact-list editing: ADD_CONTACT and MODIFY_CONTACT (see TorvonoProfile.Search.cs); the
        // server answers with the list as it is then.
        internal override void AddContact(GroupBase group, string id, string friendlyName, string authMessage)
        {
            torvonoGroup g = group as torvonoGroup;
            SendAddContact(0, g == null ? 0 : g.Id, id, friendlyName, authMessage);
        }

        internal override void RemoveContact(ContactBase contact)
        {
            torvonoContact c = (torvonoContact)contact;
            ModifyContact(c, ContactFlags(c) | ContactFlagRemoved, c.GroupId, c.DisplayName, c.Phones);
        }

        internal override void Rename(ContactBase contact, string newfriendlyname)
        {
            torvonoContact c = (torvonoContact)contact;
            ModifyContact(c, ContactFlags(c), c.GroupId, newfriendlyname, c.Phones);
        }

        internal override void MoveToGroup(ContactBase contact, GroupBase group)
        {
            torvonoContact c = (torvonoContact)contact;
            ModifyContact(c, ContactFlags(c), ((torvonoGroup)group).Id, c.DisplayName, c.Phones);
        }

        internal override void AddGroup(string name)
        {
            SendAddContact(ContactFlagGroup, 0, "", name, "");
        }

        internal override void RemoveGroup(GroupBase group)
        {
            SendModify(ContactFlagGroup | ContactFlagRemoved, ((torvonoGroup)group).Id, "", group.Name, "");
        }

        internal override void RenameGroup(GroupBase group, string name)
        {
            SendModify(ContactFlagGroup, ((torvonoGroup)group).Id, "", name, "");
        }

        internal override void SetContactPhone(ContactBase contact, string phones)
        {
            torvonoContact c = (torvonoContact)contact;
            ModifyContact(c, ContactFlags(c), c.GroupId, c.DisplayName, phones);
        }

        internal override void RequestContactInfo(string id, string tag)
        {
            GetInfoOperation(id);
        }

        /// <summary>
        /// The phone closes sockets of a deactivated app; the chosen status stays, so activation
        /// connects again.
        /// </summary>
        public override void OnAppDeactivated()
        {
            Drop(m_Session);
            base.OnAppDeactivated();
        }

        /// <summary>
        /// A session on the old network is dropped; the base connects again when a network is
        /// there.
        /// </summary>
        public override void OnNetworkAvailabilityChanged(bool available, bool notWifi)
        {
            Drop(m_Session);
            base.OnNetworkAvailabilityChanged(available, notWifi);
        }
        #endregion
    }
}
