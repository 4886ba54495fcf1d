/*
 * Contract for choosing a principal's privilege claims from a list of claim-type regex patterns.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public interface IBasicPrivilegeProfilePrivilegeClaimSelector
    {
        IEnumerable<Claim> GetPrivilegeClaims(ClaimsPrincipal principal, IEnumerable<string> claimTypeRegexesList);
    }
}
