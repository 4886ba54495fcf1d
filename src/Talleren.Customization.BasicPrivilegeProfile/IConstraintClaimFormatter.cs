/*
 * Contract for turning one constraint claim into the text of a Constraint element.
 */
using System.Security.Claims;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public interface IConstraintClaimFormatter
    {
        string Format(Claim constraintClaim);
    }
}
