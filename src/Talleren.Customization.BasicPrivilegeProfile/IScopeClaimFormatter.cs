/*
 * Contract for turning the scope claim into the text of a PrivilegeGroup's Scope attribute.
 */
using System.Security.Claims;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public interface IScopeClaimFormatter
    {
        string Format(Claim scopeClaim);
    }
}
