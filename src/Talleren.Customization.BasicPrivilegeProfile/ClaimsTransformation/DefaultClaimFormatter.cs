/*
 * Formats a claim as its type name and serves as the privilege, constraint and scope formatter at
 * once.
 */
using System;
using System.Security.Claims;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public class DefaultClaimFormatter : IPrivilegeClaimFormatter, IConstraintClaimFormatter, IScopeClaimFormatter
    {
        /// <summary>
        /// Privilege and scope formatting are explicit interface members, and the public Format
        /// below serves IConstraintClaimFormatter. All three route to DoFormat, so overriding it
        /// changes all three.
        /// </summary>
        string IPrivilegeClaimFormatter.Format(Claim privilegeClaim)
        {
            return DoFormat(privilegeClaim);
        }

        string IScopeClaimFormatter.Format(Claim scopeClaim)
        {
            return DoFormat(scopeClaim);
        }

        /// <summary>
        /// Returns the claim's Type, not its Value. A claim with an empty type and an empty value
        /// yields an empty string.
        /// </summary>
        public virtual string DoFormat(Claim claim)
        {
            if (claim == null) {
                throw new ArgumentNullException("claim");
            }

            if (string.Empty.Equals(claim.Type) &&
                string.Empty.Equals(claim.Value)) {
                return string.Empty;
            }

            return claim.Type;
        }

        public string Format(Claim constraintClaim)
        {
            return DoFormat(constraintClaim);
        }
    }
}
