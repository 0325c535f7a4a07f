// Types that the readers in Storage.cs, StateReader.cs and PersistanceV2iso.cs name and no file declares; members are the ones the readers set.
using System;

namespace TELDERIA.Modules.SMSN
{
    /// <summary>
    /// With no named members, a value of this enum is just its underlying int, and ToString gives
    /// the number.
    /// </summary>
    public enum SMSProviderResult
    {
    }

    /// <summary>
    /// Plain public fields with no checks; a field that is never set stays null, 0 or
    /// DateTime.MinValue.
    /// </summary>
    public class SMSContactInfo
    {
        public string Contact;
        public string DisplayName;
        public int Id;
        public TELDERIA.Server.ProfileTypes Type;
        public string Carrier;
        public string Login;
        public string Provider;
        public SMSProviderResult Status;
        public string PhoneNumber;
        public string ShortPhoneNumber;
        public string SecurePhoneNumber;
        public int CurrencyBalance;
        public string PasswordHint;
        public DateTime LastSMSDate;
        public DateTime LastBalanceDate;
    }
}

namespace TELDERIA.Server.VideoTeldeRia
{
    public class VideoBase
    {
        /// <summary>
        /// Empty, so an instance carries no data.
        /// </summary>
        public class VideoInProjectExtInfo
        {
        }
    }
}

internal enum ip
{
}

internal class iq
{
    public string Contact;
    public string eii;
    public int eig;
    public TELDERIA.Server.ProfileTypes eih;
    public string eij;
    public string eik;
    public string eil;
    /// <summary>
    /// The enum ip has no named members, so this field holds only a number.
    /// </summary>
    public ip eir;
    public string eim;
    public string ein;
    public string eio;
    public int eip;
    public string eiq;
}
