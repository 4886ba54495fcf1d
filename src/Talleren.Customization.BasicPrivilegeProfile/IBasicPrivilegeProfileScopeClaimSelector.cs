/*
 * Contract for producing a principal's scope claim from a CVR claim type name.
 */
using System.Security.Claims;

namespace Talleren.Customization.BasicPrivilegeProfile
{

    public interface IBasicPrivilegeProfileScopeClaimSelector
    {
        Claim GetScopeClaim(ClaimsPrincipal principal, string cvrClaimType);
    }
}
