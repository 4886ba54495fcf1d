/*
 * Contract for rewriting a principal from privilege patterns, constraint patterns and a CVR claim
 * type name, returning the resulting principal.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public interface IBasicPrivilegeProfileClaimFormatter
    {
        ClaimsPrincipal Format(ClaimsPrincipal principal, IEnumerable<string> claimTypePrivilegeRegexesList,
                               IEnumerable<string> claimTypeConstraintRegexesList, string cvrClaimType);
    }
}
