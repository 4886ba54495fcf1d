/*
 * Contract for turning one privilege claim into the text of a Privilege element.
 */
using System.Security.Claims;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public interface IPrivilegeClaimFormatter
    {
        string Format(Claim privilegeClaim);
    }
}
