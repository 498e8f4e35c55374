/*
 * The images the identity lists show for an account's status: blank placeholders, each with its
 * tool tip in its tag.
 */
namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    using System.Drawing;

    /// <summary>
    /// The status images of base identities.
    /// </summary>
    public static class PublicStaticProperties
    {
        public static Image BaseIdentityProvisionally { get; } = Placeholder("Vorläufig");

        public static Image BaseIdentityActive { get; } = Placeholder("Aktiv");

        public static Image BaseIdentityInactive { get; } = Placeholder("Inaktiv");

        public static Image BaseIdentityDeleted { get; } = Placeholder("Gelöscht");

        public static Image BaseIdentityProviderNotAvailable { get; } = Placeholder("Provider nicht verfügbar");

        private static Image Placeholder(string toolTip)
        {
            return new Bitmap(16, 16) { Tag = new ImageAdditionals { ToolTip = toolTip } };
        }
    }

    /// <summary>
    /// What an image tells besides itself: its tool tip.
    /// </summary>
    public class ImageAdditionals
    {
        public string ToolTip { get; set; }
    }
}
