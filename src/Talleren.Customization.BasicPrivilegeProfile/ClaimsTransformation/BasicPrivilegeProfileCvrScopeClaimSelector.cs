/*
 * Finds the claim holding the CVR value and reissues that value under a fixed claim type that the
 * scope formatter reads.
 */
using System;
using System.Security.Claims;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public class BasicPrivilegeProfileCvrScopeClaimSelector : IBasicPrivilegeProfileScopeClaimSelector
    {
        private readonly IOptionalClaimSelector optionalClaimSelector;

        public BasicPrivilegeProfileCvrScopeClaimSelector(IOptionalClaimSelector optionalClaimSelector)
        {
            if (optionalClaimSelector == null)
            {
                throw new ArgumentNullException("optionalClaimSelector");
            }
            this.optionalClaimSelector = optionalClaimSelector;
        }

        public Claim GetScopeClaim(ClaimsPrincipal principal, string cvrClaimType)
        {
            if (principal == null)
            {
                throw new ArgumentNullException("principal");
            }

            // A null or empty type name falls back to a built-in default claim type.
            if (String.IsNullOrEmpty(cvrClaimType))
            {
                cvrClaimType = "dk:gov:saml:attribute:CvrNumberIdentifier";
            }

            // Only the first claim whose type equals the name exactly, case-sensitively, is used.
            // A missing claim throws instead of returning null.
            var cvrClaim = optionalClaimSelector.SelectClaim(principal, cvrClaimType);
            if (cvrClaim == null)
            {
                throw new Exception("Cvr claim is not found. Please contact administrator for more details.");
            }

            // The returned claim is new and is not added to the principal; ScopeClaimFormatter
            // reads only its Value.
            return new Claim("urn:dk:gov:saml:cvrNumberIdentifier", cvrClaim.Value);
        }
    }
}
