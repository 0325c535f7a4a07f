/*
 * Defines the numbered presence states used for the user and for contacts, and the ordered subsets
 * of them that each part of the app offers. ClientStatusGeneral mixes explicit and implicit
 * numbering, so several values are fixed by counting on from the last explicit one. The static
 * arrays choose and order statuses for a general list, the agent toolbar, the agent profile and
 * agent contacts. IconSetStatusIndex ties icon-set positions to the same numbers, so a status
 * value indexes its icon directly.
 */
using System.Threading;
using TELDERIA.Localization;
using Timer = System.Threading.Timer;

namespace TELDERIA.Server {
    public class Statuses {
        /// <summary>
        /// Numbering: Unknown 0, NotAuthorized 1, Offline 2, Online 3; then explicit values restart
        /// the count further down. Changing any explicit value shifts every implicit member after
        /// it.
        /// </summary>
        public enum ClientStatusGeneral {
            Unknown,
            NotAuthorized,
            Offline,
            Online,
            /// <summary>
            /// Busy = 8 is the value Dnd also reaches by counting on from ReadyForChat, so Busy and
            /// Dnd compare equal and no member is numbered 4.
            /// </summary>
            Busy = 8,
            /// <summary>
            /// Counting resumes from 5: Away 6, Mobile 7, Dnd 8, NotAvailable 9, Invisible 10, Evil
            /// 11, Depressed 12, AtHome 13, AtWork 14, Lunch 15.
            /// </summary>
            ReadyForChat = 5,
            Away,
            Mobile,
            Dnd,
            NotAvailable,
            Invisible,
            Evil,
            Depressed,
            AtHome,
            AtWork,
            Lunch,
            /// <summary>
            /// Connecting = 16 matches what counting on from Lunch would give; NotFound follows as
            /// 17 and Undetermined as 18.
            /// </summary>
            Connecting = 16,
            NotFound,
            Undetermined,
            // TeldeRia Agent Custom Statuses
            AgentX01 = 101, AgentX02, AgentX03, AgentX04, AgentX05, AgentX06, AgentX07, AgentX08, AgentX09, AgentX10, 
            AgentX11, AgentX12, AgentX13, AgentX14, AgentX15, AgentX16, AgentX17, AgentX18, AgentX19, AgentX20,
            /// <summary>
            /// AgentX01 to AgentX48 are 101 to 148.
            /// </summary>
            AgentX21, AgentX22, AgentX23, AgentX24, AgentX25, AgentX26, AgentX27, AgentX28, AgentX29, AgentX30,
            /// <summary>
            /// AgentX31 = 131 equals the value counting on from AgentX30 (130) would give, so agent
            /// numbering stays continuous.
            /// </summary>
            AgentX31 = 131, AgentX32, AgentX33, AgentX34, AgentX35, AgentX36, AgentX37, AgentX38, AgentX39, AgentX40,
            AgentX41, AgentX42, AgentX43, AgentX44, AgentX45, AgentX46, AgentX47, AgentX48,
            // Aliases: Available is the name WimProfile keeps for Online; Pending (authorization
            // awaited) compares as NotAuthorized. Declared last, in this order, so that ToString of
            // every value (used for resource keys and icon names) stays as it was.
            Pending = NotAuthorized, Available = Online
        }

        /// <summary>
        /// General list of 17 entries in display order. It leaves out Connecting, Undetermined and
        /// all agent statuses, and puts Unknown last.
        /// </summary>
        internal static ClientStatusGeneral[] Status = new[] { ClientStatusGeneral.NotAuthorized, ClientStatusGeneral.Offline, ClientStatusGeneral.Online, ClientStatusGeneral.Busy, ClientStatusGeneral.ReadyForChat, ClientStatusGeneral.Away, ClientStatusGeneral.Mobile, ClientStatusGeneral.Dnd, ClientStatusGeneral.NotAvailable, ClientStatusGeneral.Invisible,
                                                              ClientStatusGeneral.Evil, ClientStatusGeneral.Depressed, ClientStatusGeneral.AtHome, ClientStatusGeneral.AtWork, ClientStatusGeneral.Lunch, ClientStatusGeneral.NotFound, ClientStatusGeneral.Unknown,
                                                            };

        /// <summary>
        /// Agent toolbar choices: six general statuses, then Connecting, then all 48 agent
        /// statuses, 55 entries in this order.
        /// </summary>
        public static ClientStatusGeneral[] StatusAgentToolbar = {
            ClientStatusGeneral.Online, ClientStatusGeneral.ReadyForChat, ClientStatusGeneral.Away, ClientStatusGeneral.Busy, ClientStatusGeneral.Invisible, ClientStatusGeneral.Offline, ClientStatusGeneral.Connecting,
            ClientStatusGeneral.AgentX01, ClientStatusGeneral.AgentX02, ClientStatusGeneral.AgentX03, ClientStatusGeneral.AgentX04, ClientStatusGeneral.AgentX05, ClientStatusGeneral.AgentX06, ClientStatusGeneral.AgentX07, ClientStatusGeneral.AgentX08, ClientStatusGeneral.AgentX09, ClientStatusGeneral.AgentX10,
            ClientStatusGeneral.AgentX11, ClientStatusGeneral.AgentX12, ClientStatusGeneral.AgentX13, ClientStatusGeneral.AgentX14, ClientStatusGeneral.AgentX15, ClientStatusGeneral.AgentX16, ClientStatusGeneral.AgentX17, ClientStatusGeneral.AgentX18, ClientStatusGeneral.AgentX19, ClientStatusGeneral.AgentX20,
            ClientStatusGeneral.AgentX21, ClientStatusGeneral.AgentX22, ClientStatusGeneral.AgentX23, ClientStatusGeneral.AgentX24, ClientStatusGeneral.AgentX25, ClientStatusGeneral.AgentX26, ClientStatusGeneral.AgentX27, ClientStatusGeneral.AgentX28, ClientStatusGeneral.AgentX29, ClientStatusGeneral.AgentX30,
            ClientStatusGeneral.AgentX31, ClientStatusGeneral.AgentX32, ClientStatusGeneral.AgentX33, ClientStatusGeneral.AgentX34, ClientStatusGeneral.AgentX35, ClientStatusGeneral.AgentX36, ClientStatusGeneral.AgentX37, ClientStatusGeneral.AgentX38, ClientStatusGeneral.AgentX39, ClientStatusGeneral.AgentX40,
            ClientStatusGeneral.AgentX41, ClientStatusGeneral.AgentX42, ClientStatusGeneral.AgentX43, ClientStatusGeneral.AgentX44, ClientStatusGeneral.AgentX45, ClientStatusGeneral.AgentX46, ClientStatusGeneral.AgentX47, ClientStatusGeneral.AgentX48
        };

        /// <summary>
        /// Same as the toolbar list without Connecting, 54 entries.
        /// </summary>
        public static ClientStatusGeneral[] StatusAgentProfile = {
           ClientStatusGeneral.Online, ClientStatusGeneral.ReadyForChat, ClientStatusGeneral.Away, ClientStatusGeneral.Busy, ClientStatusGeneral.Invisible, ClientStatusGeneral.Offline,
           ClientStatusGeneral.AgentX01, ClientStatusGeneral.AgentX02, ClientStatusGeneral.AgentX03, ClientStatusGeneral.AgentX04, ClientStatusGeneral.AgentX05, ClientStatusGeneral.AgentX06, ClientStatusGeneral.AgentX07, ClientStatusGeneral.AgentX08, ClientStatusGeneral.AgentX09, ClientStatusGeneral.AgentX10,
           ClientStatusGeneral.AgentX11, ClientStatusGeneral.AgentX12, ClientStatusGeneral.AgentX13, ClientStatusGeneral.AgentX14, ClientStatusGeneral.AgentX15, ClientStatusGeneral.AgentX16, ClientStatusGeneral.AgentX17, ClientStatusGeneral.AgentX18, ClientStatusGeneral.AgentX19, ClientStatusGeneral.AgentX20,
           ClientStatusGeneral.AgentX21, ClientStatusGeneral.AgentX22, ClientStatusGeneral.AgentX23, ClientStatusGeneral.AgentX24, ClientStatusGeneral.AgentX25, ClientStatusGeneral.AgentX26, ClientStatusGeneral.AgentX27, ClientStatusGeneral.AgentX28, ClientStatusGeneral.AgentX29, ClientStatusGeneral.AgentX30,
           ClientStatusGeneral.AgentX31, ClientStatusGeneral.AgentX32, ClientStatusGeneral.AgentX33, ClientStatusGeneral.AgentX34, ClientStatusGeneral.AgentX35, ClientStatusGeneral.AgentX36, ClientStatusGeneral.AgentX37, ClientStatusGeneral.AgentX38, ClientStatusGeneral.AgentX39, ClientStatusGeneral.AgentX40,
           ClientStatusGeneral.AgentX41, ClientStatusGeneral.AgentX42, ClientStatusGeneral.AgentX43, ClientStatusGeneral.AgentX44, ClientStatusGeneral.AgentX45, ClientStatusGeneral.AgentX46, ClientStatusGeneral.AgentX47, ClientStatusGeneral.AgentX48
        };

        /// <summary>
        /// Contact list: nine general entries, among them NotAuthorized and Undetermined, followed
        /// by the 48 agent statuses, 57 entries in all.
        /// </summary>
        public static ClientStatusGeneral[] StatusAgentContact = {
            ClientStatusGeneral.NotAuthorized, ClientStatusGeneral.Offline, ClientStatusGeneral.Online, ClientStatusGeneral.Busy, ClientStatusGeneral.ReadyForChat, ClientStatusGeneral.Away, ClientStatusGeneral.Busy, ClientStatusGeneral.Invisible, ClientStatusGeneral.Undetermined,
            ClientStatusGeneral.AgentX01, ClientStatusGeneral.AgentX02, ClientStatusGeneral.AgentX03, ClientStatusGeneral.AgentX04, ClientStatusGeneral.AgentX05, ClientStatusGeneral.AgentX06, ClientStatusGeneral.AgentX07, ClientStatusGeneral.AgentX08, ClientStatusGeneral.AgentX09, ClientStatusGeneral.AgentX10,
            ClientStatusGeneral.AgentX11, ClientStatusGeneral.AgentX12, ClientStatusGeneral.AgentX13, ClientStatusGeneral.AgentX14, ClientStatusGeneral.AgentX15, ClientStatusGeneral.AgentX16, ClientStatusGeneral.AgentX17, ClientStatusGeneral.AgentX18, ClientStatusGeneral.AgentX19, ClientStatusGeneral.AgentX20,
            ClientStatusGeneral.AgentX21, ClientStatusGeneral.AgentX22, ClientStatusGeneral.AgentX23, ClientStatusGeneral.AgentX24, ClientStatusGeneral.AgentX25, ClientStatusGeneral.AgentX26, ClientStatusGeneral.AgentX27, ClientStatusGeneral.AgentX28, ClientStatusGeneral.AgentX29, ClientStatusGeneral.AgentX30,
            ClientStatusGeneral.AgentX31, ClientStatusGeneral.AgentX32, ClientStatusGeneral.AgentX33, ClientStatusGeneral.AgentX34, ClientStatusGeneral.AgentX35, ClientStatusGeneral.AgentX36, ClientStatusGeneral.AgentX37, ClientStatusGeneral.AgentX38, ClientStatusGeneral.AgentX39, ClientStatusGeneral.AgentX40,
            ClientStatusGeneral.AgentX41, ClientStatusGeneral.AgentX42, ClientStatusGeneral.AgentX43, ClientStatusGeneral.AgentX44, ClientStatusGeneral.AgentX45, ClientStatusGeneral.AgentX46, ClientStatusGeneral.AgentX47, ClientStatusGeneral.AgentX48
        };
    }

    /// <summary>
    /// Positions in the network icon sets (AppScheme.StatusSet.Icq and the like), which are
    /// indexed by status value.
    /// </summary>
    public enum IconSetStatusIndex {
        /// <summary>
        /// Values worked through: Unauthorized 1, Offline 2, Chat 5, Away 6, Dnd 8. Because Busy is
        /// also 8, a Busy status picks the Dnd icon.
        /// </summary>
        Unauthorized = (int)Statuses.ClientStatusGeneral.NotAuthorized,
        Offline = (int)Statuses.ClientStatusGeneral.Offline,
        Chat = (int)Statuses.ClientStatusGeneral.ReadyForChat,
        Away = (int)Statuses.ClientStatusGeneral.Away,
        Dnd = (int)Statuses.ClientStatusGeneral.Dnd
    }
}
