/*
 * Reads claim-type settings from a dictionary of inputs and hands them to a privilege-profile
 * formatter that rewrites the principal. Transform sorts the input entries by key into privilege
 * patterns, constraint patterns and one CVR claim type name, then makes a single Format call. The
 * parameterless constructor wires the default selectors and formatters, and the other constructor
 * accepts any formatter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using Talleren.External.ClaimsTransformation;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public class BasicPrivilegeProfileClaimsTransformation : IExternalClaimsTransformation
    {
        private readonly IBasicPrivilegeProfileClaimFormatter basicPrivilegeProfileClaimFormatter;

        /// <summary>
        /// Default wiring: regex-based selectors for privileges and constraints and the CVR scope
        /// selector. DefaultClaimFormatter supplies privilege and constraint text, and
        /// ScopeClaimFormatter supplies the scope text.
        /// </summary>
        public BasicPrivilegeProfileClaimsTransformation()
            : this(new BasicPrivilegeProfileClaimFormatter(
                new BasicPrivilegeProfilePrivilegeClaimSelector(new OptionalClaimSelector()),
                new BasicPrivilegeProfileConstraintClaimSelector(new OptionalClaimSelector()),
                new BasicPrivilegeProfileCvrScopeClaimSelector(new OptionalClaimSelector()),
                new DefaultClaimFormatter(),
                new DefaultClaimFormatter(),
                new ScopeClaimFormatter()))
        {
        }

        public BasicPrivilegeProfileClaimsTransformation(IBasicPrivilegeProfileClaimFormatter basicPrivilegeProfileClaimFormatter)
        {
            if (basicPrivilegeProfileClaimFormatter == null)
            {
                throw new ArgumentNullException("basicPrivilegeProfileClaimFormatter");
            }
            this.basicPrivilegeProfileClaimFormatter = basicPrivilegeProfileClaimFormatter;
        }

        /// <summary>
        /// A null principal returns null before inputs is read. Otherwise inputs must not be null,
        /// because enumerating a null dictionary throws.
        /// </summary>
        public ClaimsPrincipal Transform(ClaimsPrincipal principal, IDictionary<string, string> inputs,
            IExternalClaimTransformationPipelineContext pipelineContext)
        {
            if (principal == null)
            {
                return null;
            }

            var privilegeClaimTypeList = new List<string>();
            foreach (var item in inputs)
            {
                // Prefix match ignoring case, so keys such as urn:claim:type:privilege1 and
                // URN:CLAIM:TYPE:PRIVILEGE2 both count, and their values are regex patterns.
                // Repeated values are kept once, compared case-sensitively.
                if (item.Key.StartsWith("urn:claim:type:privilege", true, CultureInfo.InvariantCulture))
                {
                    if (!privilegeClaimTypeList.Contains(item.Value))
                    {
                        privilegeClaimTypeList.Add(item.Value);
                    }
                }
            }

            var constraintClaimTypeList = new List<string>();
            foreach (var item in inputs)
            {
                // Same prefix rule as for privileges, but repeated values are all kept.
                if (item.Key.StartsWith("urn:claim:type:constraint", true, CultureInfo.InvariantCulture))
                {
                    constraintClaimTypeList.Add(item.Value);
                }
            }

            var cvrClaimType = string.Empty;
            foreach (var item in inputs)
            {
                // The whole key must match, ignoring case, and the first matching entry wins.
                if (item.Key.Equals("urn:claim:type:CVR", StringComparison.InvariantCultureIgnoreCase))
                {
                    cvrClaimType = item.Value;
                    break;
                }
            }

            // A missing or empty CVR setting stops the transformation before the formatter runs.
            if (string.IsNullOrEmpty(cvrClaimType))
            {
                throw new Exception(
                    "Cvr claim type setting is not found. Please contact administrator for more details.");
            }

            return basicPrivilegeProfileClaimFormatter.Format(principal, privilegeClaimTypeList,
                constraintClaimTypeList, cvrClaimType);
        }
    }
}
