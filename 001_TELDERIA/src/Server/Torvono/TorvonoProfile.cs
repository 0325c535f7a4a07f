using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization.Json;
using TELDERIA.UI.Helper;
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

namespace TELDERIA.Server.Torvono
{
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
                        // from this switch is not read at all, which leaves the rest of the record
                        // out of step.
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
                                    // not read, so the record's remaining bytes stay unconsumed.
                                    if(contact != null)
                                    {
                                        exInfo.ExNickName = ReadLPSW();
                                    }

                                    break;
                                }

                            case "FirstName":
                                {
                                    if(contact != null)
                                    {
                                        exInfo.ExFirstName = ReadLPSW();
                                    }

                                    break;
                                }

                            case "LastName":
                                {
                                    if(contact != null)
                                    {
                                        exInfo.ExLastName = ReadLPSW();
                                    }

                                    break;
                                }

                            case "status_title":
                                {
                                    if(contact != null)
                                    {
                                        contact.StatusDesc = ReadLPSW();
                                    }

                                    break;
                                }

                            case "status_desc":
                                {
                                    if(contact != null)
                                    {
                                        // The status description is read only to advance past it,
                                        // and the value is discarded.
                                        ReadLPSW();
                                    }

                                    break;
                                }

                            case "Location":
                                {
                                    if(contact != null)
                                    {
                                        exInfo.ExLocation = ReadLPSW();
                                    }

                                    break;
                                }

                            case "Phone":
                                {
                                    if(contact != null)
                                    {
                                        exInfo.ExPhone = ReadLPSA();
                                    }

                                    break;
                                }

                            case "torvono_status":
                                {
                                    if(contact != null)
                                    {
                                        string statusText = ReadLPSA();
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
                                    if(contact != null)
                                    {
                                        contact.StatusPict = ReadLPSA();
                                    }

                                    break;
                                }

                            case "Sex":
                                {
                                    if(contact != null)
                                    {
                                        exInfo.ExSex = ReadLPSA();
                                    }

                                    break;
                                }

                            case "Birthday":
                                {
                                    if(contact != null)
                                    {
                                        exInfo.ExBirthday = ReadLPSA();
                                    }

                                    break;
                                }

                            case "Zodiac":
                                {
                                    if(contact != null)
                                    {
                                        exInfo.ExZodiac = ReadLPSA();
                                    }

                                    break;
                                }

                            case "Country_id":
                                {
                                    if(contact != null)
                                    {
                                        exInfo.ExCountry = ReadLPSA();
                                    }

                                    break;
                                }

                            case "City_ID":
                                {
                                    if(contact != null)
                                    {
                                        exInfo.ExCity = ReadLPSA();
                                    }

                                    break;
                                }

                            case "ua_features":
                                {
                                    if(contact != null)
                                    {
                                        var featuresText = ReadLPSA();
                                        uint features;
                                        if(uint.TryParse(featuresText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out features))
                                        {
                                            contact.Caps = features;
                                        }
                                    }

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
    }
}
