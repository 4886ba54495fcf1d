/*
 * Contract for finding a principal's claims either by one claim type name or by a list of
 * claim-type regex patterns.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public interface IOptionalClaimSelector
    {
        Claim SelectClaim(ClaimsPrincipal principal, string claimType);
        IEnumerable<Claim> SelectClaim(ClaimsPrincipal principal, IEnumerable<string> claimTypeRegexesList);
    }
}
