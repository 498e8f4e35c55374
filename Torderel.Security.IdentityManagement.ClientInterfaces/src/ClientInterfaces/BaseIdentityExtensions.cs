/*
 * Derives display information from a BaseIdentity. GetStatusImage chooses one status image by a
 * fixed priority and writes a tooltip into that image's ImageAdditionals tag. For the
 * provider-not-available case it builds the tooltip from a cached base text plus the provider
 * endpoint. IsWindowsIdentity groups three provider types, and GetNukoUserGroups splits the stored
 * group string into names.
 */
namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Torderel.Framework.Security.IdentityManagement;
    using Torderel.Security.IdentityManagement.DataContracts;

    /// <summary>
    /// Contains extensions for <see cref="BaseIdentity"/>.
    /// </summary>
    public static class BaseIdentityExtensions
    {
        #region Static Fields

        /// <summary>
        /// The provider not available tool tip.
        /// </summary>
        private static string providerNotAvailableToolTip;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the provider not available tool tip.
        /// </summary>
        private static string ProviderNotAvailableToolTip
        {
            get
            {
                // The text is read from the image tag once, and kept after that, an empty text
                // too. GetStatusImage reads this property before writing its endpoint text
                // into the tag of the image the same property returns. Caching means a text
                // written there later is not read back as the base text.
                if (providerNotAvailableToolTip == null)
                {
                    var tag =
                        PublicStaticProperties.BaseIdentityProviderNotAvailable.Tag
                            as ImageAdditionals;
                    if (tag != null)
                    {
                        providerNotAvailableToolTip = tag.ToolTip ?? string.Empty;
                    }
                }

                return providerNotAvailableToolTip;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets the status image.
        /// </summary>
        /// <param name="baseIdentity">The
        /// base identity.</param>
        /// <returns>Image which represents BaseIdentity status.</returns>
        public static Image GetStatusImage(this BaseIdentity baseIdentity)
        {
            Image statusImage;

            // Order decides the image. Provisionally wins over everything else, then
            // IamIdentityState marks the identity active, and any identity without an error is
            // inactive. Only identities with an error reach the deleted check; an error identity
            // that is not deleted gets the provider-not-available image. For example, an inactive,
            // non-provisional identity with an error, for which IsDeleted returns true, gets
            // BaseIdentityDeleted.
            if (baseIdentity.Provisionally)
            {
                statusImage = PublicStaticProperties.BaseIdentityProvisionally;
                var tag = statusImage.Tag as ImageAdditionals;
                if (tag != null)
                {
                    // The tooltip becomes the return message text, or empty when there is no
                    // message, so text left by an earlier call does not remain.
                    tag.ToolTip = baseIdentity.ReturnMessage == null
                                      ? string.Empty
                                      : baseIdentity.ReturnMessage.MessageText;
                }
            }
            else if (baseIdentity.IamIdentityState)
            {
                statusImage = PublicStaticProperties.BaseIdentityActive;
            }
            else if (!ReturnMessage.IsError(baseIdentity))
            {
                statusImage = PublicStaticProperties.BaseIdentityInactive;
            }
            else if (baseIdentity.IsDeleted())
            {
                statusImage = PublicStaticProperties.BaseIdentityDeleted;
            }
            else
            {
                statusImage = PublicStaticProperties.BaseIdentityProviderNotAvailable;

                var tag = statusImage.Tag as ImageAdditionals;
                if (tag != null)
                {
                    // The provider comes from ProviderIdentifier, with
                    // ProviderInfo.ProviderIdentifier as the fallback. If neither is present, the
                    // tag's tooltip is left as it was.
                    ProviderIdentifier provider = null;

                    if (baseIdentity.ProviderIdentifier != null)
                    {
                        provider = baseIdentity.ProviderIdentifier;
                    }

                    if (provider == null && baseIdentity.ProviderInfo != null
                        && baseIdentity.ProviderInfo.ProviderIdentifier != null)
                    {
                        provider = baseIdentity.ProviderInfo.ProviderIdentifier;
                    }

                    if (provider != null)
                    {
                        // Without a base text the tooltip is just the endpoint line. Otherwise the
                        // endpoint line goes on a new line below the base text.
                        if (string.IsNullOrWhiteSpace(ProviderNotAvailableToolTip))
                        {
                            tag.ToolTip = "Endpunkt: " + provider.ProviderEndpoint;
                        }
                        else
                        {
                            tag.ToolTip = ProviderNotAvailableToolTip + Environment.NewLine
                                          + "Endpunkt: " + provider.ProviderEndpoint;
                        }
                    }
                }
            }

            return statusImage;
        }

        /// <summary>
        /// Checks whether the provider type is Windows.
        /// </summary>
        /// <param name="baseIdentity">The
        /// base identity.</param>
        /// <returns>Returns true if is Windows provider else false.</returns>
        public static bool IsWindowsIdentity(this BaseIdentity baseIdentity)
        {
            if (baseIdentity == null)
            {
                return false;
            }

            // Active Directory, local computer user and application pool providers count as
            // Windows identities. The provider comes from ProviderIdentifier, with
            // ProviderInfo.ProviderIdentifier as the fallback. A null identity, or one with
            // neither, gives false.
            ProviderIdentifier provider = baseIdentity.ProviderIdentifier
                                          ?? baseIdentity.ProviderInfo?.ProviderIdentifier;
            return provider != null && (provider.ProviderType == ProviderType.ActiveDirectory
                   || provider.ProviderType
                   == ProviderType.LocalComputerUsers || provider.ProviderType
                   == ProviderType.ApplicationPool);
        }

        /// <summary>
        /// Gets the nuko user core group memberships.
        /// </summary>
        /// <param name="nukoUser">The
        /// nukoUser.</param>
        /// <returns>
        /// Returns user groups.
        /// </returns>
        public static IEnumerable<string> GetNukoUserGroups(this BaseIdentity nukoUser)
        {
            if (nukoUser == null)
            {
                return null;
            }

            // The groups value is one colon-separated string, and empty entries are dropped, so
            // 'a::b:' yields 'a' and 'b'. A null user returns null rather than an empty sequence.
            return nukoUser.GetStringValue("groups").Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
        }

        #endregion
    }
}
