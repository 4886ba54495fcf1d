/*
 * Picks a principal's constraint claims by passing its regex patterns to an
 * IOptionalClaimSelector, adding only a null check on the principal.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public class BasicPrivilegeProfileConstraintClaimSelector : IBasicPrivilegeProfileConstraintClaimSelector
    {
        private readonly IOptionalClaimSelector optionalClaimSelector;

        public BasicPrivilegeProfileConstraintClaimSelector(IOptionalClaimSelector optionalClaimSelector)
        {
            if (optionalClaimSelector == null)
            {
                throw new ArgumentNullException("optionalClaimSelector");
            }
            this.optionalClaimSelector = optionalClaimSelector;
        }

        /// <summary>
        /// The result passes through unchanged. With OptionalClaimSelector it is null when the
        /// principal has no identities, and it holds every claim when the pattern list is null.
        /// </summary>
        public IEnumerable<Claim> GetConstraintClaims(ClaimsPrincipal principal,
            IEnumerable<string> claimTypeRegexesList)
        {
            if (principal == null)
            {
                throw new ArgumentNullException("principal");
            }

            return optionalClaimSelector.SelectClaim(principal, claimTypeRegexesList);
        }
    }
}
