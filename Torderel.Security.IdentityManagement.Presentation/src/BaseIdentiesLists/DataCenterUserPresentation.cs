/*
 * Flattens a base identity's attributes into a plain object with typed properties for a
 * data-center user. Create reads each value by its attribute key and converts the identifier to an
 * int. LinkedTorderelUserDisplayName is not filled by Create and stays null afterwards.
 */
using Torderel.Security.IdentityManagement.DataContracts;

namespace Torderel.Security.IdentityManagement.Presentation.BaseIdentiesLists
{
  public class DataCenterUserPresentation
  {
    public int Identifier { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string TelephoneNumber { get; set; }

    public string MailAddress { get; set; }

    public string LinkedTorderelUserDisplayName { get; set; }

    public string Postcode { get; set; }

    public string Site { get; set; }

    public string Street { get; set; }

    public bool SmartCardFlag { get; set; }

    public bool NpaFlag { get; set; }

    public bool LinkedWithTorderelUserFlag { get; set; }

    public bool AutomaticCreation { get; set; }

    /// <summary>
    /// int.Parse throws a FormatException if the identity's identifier is not an integer, and an
    /// OverflowException if it falls outside the int range.
    /// </summary>
    internal static DataCenterUserPresentation Create(BaseIdentity baseIdentity)
    {
      return new DataCenterUserPresentation()
      {
        Identifier = int.Parse(baseIdentity.Identifier),
        FirstName = baseIdentity.GetStringValue("firstname"),
        LastName = baseIdentity.GetStringValue("lastname"),
        TelephoneNumber = baseIdentity.GetStringValue("telefon"),
        MailAddress = baseIdentity.GetStringValue("email"),
        Postcode = baseIdentity.GetStringValue("zipCode"),
        Site = baseIdentity.GetStringValue("location"),
        Street = baseIdentity.GetStringValue("street"),
        SmartCardFlag = baseIdentity.GetBooleanValue("smartcardFlag"),
        NpaFlag = baseIdentity.GetBooleanValue("nPaFlag"),
        LinkedWithTorderelUserFlag = baseIdentity.GetBooleanValue("linkedFlag"),
        AutomaticCreation = baseIdentity.GetBooleanValue("generatedFlag")
      };
    }
  }
}
