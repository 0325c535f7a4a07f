// Stand-in of the Windows Phone 7 platform: user data (contacts) types the code names.
namespace Microsoft.Phone.UserData
{
    public enum PhoneNumberKind { Mobile, Home, Work, Company, Pager, HomeFax, WorkFax }
}
