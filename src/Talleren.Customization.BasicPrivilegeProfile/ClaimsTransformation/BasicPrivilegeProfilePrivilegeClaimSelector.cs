/*
 * Picks a principal's privilege claims by passing its regex patterns to an IOptionalClaimSelector
 * after checking the principal for null.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public class BasicPrivilegeProfilePrivilegeClaimSelector : IBasicPrivilegeProfilePrivilegeClaimSelector
    {
        private readonly IOptionalClaimSelector optionalClaimSelector;

        public BasicPrivilegeProfilePrivilegeClaimSelector(IOptionalClaimSelector optionalClaimSelector)
        {
            if (optionalClaimSelector == null)
            {
                throw new ArgumentNullException("optionalClaimSelector");
            }
            this.optionalClaimSelector = optionalClaimSelector;
        }
        
        /// <summary>
        /// The result passes through unchanged. With OptionalClaimSelector it holds at most one
        /// claim per claim type, ignoring case, and is null when there are no identities.
        /// </summary>
        public IEnumerable<Claim> GetPrivilegeClaims(ClaimsPrincipal principal, IEnumerable<string> claimTypeRegexesList)
        {
            if (principal == null) {
                throw new ArgumentNullException("principal");
            }

            return optionalClaimSelector.SelectClaim(principal, claimTypeRegexesList);
        }
    }
}
