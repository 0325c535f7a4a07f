/*
 * Notification modes valued 0 to 4, each paired with a string by its JsonString attribute;
 * Disabled is 0 and so is the default value.
 */
namespace TELDERIA.Server.Wim
{
    public enum NotificationMode
    {
        [JsonString( "disabled" )] Disabled = 0,
        [JsonString( "sendOnlyOne" )] SendOnlyOne = 1,
        [JsonString( "sendOnePerConversation" )] SendOnePerConversation = 2,
        [JsonString( "applePushNotification" )] ApplePushNotification = 3,
        [JsonString( "microsoftPushNotification" )] MicrosoftPushNotification = 4
    }
}
