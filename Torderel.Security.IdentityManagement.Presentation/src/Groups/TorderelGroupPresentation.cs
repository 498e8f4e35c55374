/*
 * One row of the TORDEREL groups list: a group's identifier, name, description, source and number
 * of members, taken from the group when the row is made.
 */
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.Presentation.Groups
{
    public sealed class TorderelGroupPresentation
    {
        public string Identifier { get; private set; }

        public string GroupName { get; private set; }

        public string Description { get; private set; }

        public string Source { get; private set; }

        public int UserCount { get; private set; }

        public static TorderelGroupPresentation CreateTorderelGroupPresentation(TorderelGroup torderelGroup)
        {
            return new TorderelGroupPresentation
            {
                Identifier = torderelGroup.Identifier,
                GroupName = torderelGroup.GetStringValue("name"),
                Description = torderelGroup.GetStringValue("description"),
                Source = torderelGroup.GetStringValue("source"),
                UserCount = torderelGroup.Members.Count
            };
        }
    }
}
