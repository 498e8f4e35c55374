/*
 * Holds the search settings of an AdFilter: containers, distinct attribute, page size, time-outs,
 * sub-domains and sort keys.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common.Filter
{
    public class SpecialParametersFromAdFilter
    {
        public List<string> DistinguishedNames { get; } = new List<string>();

        public bool IsDistinct { get; set; }

        public string DistinctAttr { get; set; }

        /// <summary>
        /// Page size of the search; 0 keeps the default.
        /// </summary>
        public int Pagesize { get; set; }

        /// <summary>
        /// Connection timeout; MinValue keeps the default.
        /// </summary>
        public TimeSpan ServerTimeout { get; set; } = TimeSpan.MinValue;

        /// <summary>
        /// Search time limit; Zero keeps the default.
        /// </summary>
        public TimeSpan TimeLimit { get; set; }

        public bool IsWithoutSubDomains { get; set; }

        /// <summary>
        /// Sort keys (attribute names) in order, each with its direction.
        /// </summary>
        public Dictionary<string, SortDirection> Sortproperties { get; set; }
    }
}
