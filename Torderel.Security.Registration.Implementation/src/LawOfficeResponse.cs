using Newtonsoft.Json;

namespace Torderel.Security.Registration.Implementation
{
    /// <summary>
    /// Ergebnis einer Kanzleiregistrierung
    /// </summary>
    public struct LawOfficeResponse
    {
        /// <summary>
        /// Gets or sets the lawoffice tenant id.
        /// </summary>
        [JsonProperty("tenant_id")]
        public long LawOfficeTenantId { get; set; }
    }
}
