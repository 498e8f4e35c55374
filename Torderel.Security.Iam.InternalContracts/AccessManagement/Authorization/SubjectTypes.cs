/*
 * The kind of a subject: a TORDEREL identity (user) or group.
 */
namespace Torderel.Security.AccessManagement.Authorization
{
    public enum SubjectTypes
    {
        User,
        Group
    }
}
