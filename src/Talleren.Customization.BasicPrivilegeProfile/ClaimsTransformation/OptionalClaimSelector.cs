/*
 * Selects claims from a principal either by one exact claim type or by a list of regex patterns
 * over claim types. The exact-type methods return the first match or all matches across
 * identities, in identity order. The pattern method returns at most one claim per type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text.RegularExpressions;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public class OptionalClaimSelector : IOptionalClaimSelector
    {
        /// <summary>
        /// Type comparison is ordinal and case-sensitive. Returns null when there are no identities
        /// or no match.
        /// </summary>
        public Claim SelectClaim(ClaimsPrincipal principal, string claimType)
        {
            if (principal == null)
            {
                throw new ArgumentNullException("principal");
            }

            if (claimType == null)
            {
                throw new ArgumentNullException("claimType");
            }

            if (!principal.Identities.Any())
            {
                return null;
            }

            return principal.Identities
                .SelectMany(id => id.Claims.Where(c => c.Type == claimType))
                .FirstOrDefault();
        }

        /// <summary>
        /// A null pattern list returns every claim of the principal, and this is checked before
        /// identities. No identities returns null, and an empty pattern list returns an empty list.
        /// </summary>
        public IEnumerable<Claim> SelectClaim(ClaimsPrincipal principal, IEnumerable<string> claimTypeRegexesList)
        {
            if (principal == null)
            {
                throw new ArgumentNullException("principal");
            }

            if (claimTypeRegexesList == null)
            {
                return principal.Claims;
            }

            if (!principal.Identities.Any())
            {
                return null;
            }

            var result = new List<Claim>();

            // Patterns are tried in list order, and matching is unanchored and ignores case, so
            // pattern role also matches myRoles. Only the first claim of each type is kept,
            // ignoring case: claims Role=a, role=b and group=c with pattern ROLE give just Role=a.
            // An invalid pattern throws ArgumentException from Regex.
            foreach (var regex in claimTypeRegexesList)
            {
                foreach (Claim claim in principal.Claims)
                {
                    if (Regex.Match(claim.Type, regex, RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.IgnoreCase).Success &&
                        !result.Any(c => c.Type.Equals(claim.Type, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        result.Add(claim);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a lazy sequence of all claims with exactly this type, so changes made to the
        /// principal before enumeration are seen. It is not part of IOptionalClaimSelector.
        /// </summary>
        public IEnumerable<Claim> SelectClaimsSet(ClaimsPrincipal principal, string claimType)
        {
            if (principal == null)
            {
                throw new ArgumentNullException("principal");
            }

            if (claimType == null)
            {
                throw new ArgumentNullException("claimType");
            }

            if (!principal.Identities.Any())
            {
                return null;
            }

            return principal.Identities
                .SelectMany(id => id.Claims.Where(c => c.Type == claimType));
        }
    }
}
