/*
 * The resource a rule is about.
 */
namespace Torderel.Security.AccessManagement.DataContracts
{
    public class RuleResource
    {
        public string Identifier { get; set; }

        public string Displayname { get; set; }
    }
}
