/*
 * Contract for choosing a principal's constraint claims from a list of claim-type regex patterns.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public interface IBasicPrivilegeProfileConstraintClaimSelector
    {
        IEnumerable<Claim> GetConstraintClaims(ClaimsPrincipal principal, IEnumerable<string> claimTypeRegexesList);
    }
}
