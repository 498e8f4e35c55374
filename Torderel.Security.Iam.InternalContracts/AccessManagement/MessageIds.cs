/*
 * The ids of the rights administration's messages: names of the texts in Messages.resx.
 */
namespace Torderel.Security.AccessManagement
{
    public static class MessageIds
    {
        public const string InvalidRightsVersionAndOffline = "Torderel.Security.AccessManagement.InvalidRightsVersionAndOffline";

        public const string RightsConverterFailed = "Torderel.Security.AccessManagement.RightsConverterFailed";

        public const string RescueExpired = "Torderel.Security.AccessManagement.RescueExpired";

        public const string NoDetailsForTorderelRolePa = "Torderel.Security.AccessManagement.NoDetailsForTorderelRolePa";
    }
}
