/*
 * Builds one base64-encoded privilege-list claim from a principal's claims and adds it to the
 * principal's first identity. Format picks privilege claims, constraint claims and a scope claim
 * through three injected selectors. CreatePrivilegesClaim then turns each selected claim into text
 * through three injected formatters and assembles the XML. Before assembling, a check rejects any
 * claim that was selected as both a privilege and a constraint. The only state is the six readonly
 * collaborators set by the constructor, and the principal passed in is changed in place and
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public class BasicPrivilegeProfileClaimFormatter : IBasicPrivilegeProfileClaimFormatter
    {

        /// <summary>
        /// Selectors decide which of the principal's claims take part, and formatters decide the
        /// text each claim contributes. All six are set once in the constructor and cannot be null
        /// after it.
        /// </summary>
        protected readonly IBasicPrivilegeProfilePrivilegeClaimSelector privilegeClaimSelector;
        protected readonly IBasicPrivilegeProfileConstraintClaimSelector constraintClaimSelector;
        protected readonly IBasicPrivilegeProfileScopeClaimSelector scopeClaimSelector;
        protected readonly IPrivilegeClaimFormatter privilegeClaimFormatter;
        protected readonly IConstraintClaimFormatter constraintClaimFormatter;
        protected readonly IScopeClaimFormatter scopeClaimFormatter;


        /// <summary>
        /// Every collaborator is required. A null one fails here with ArgumentNullException naming
        /// the parameter, instead of failing later inside Format.
        /// </summary>
        public BasicPrivilegeProfileClaimFormatter(IBasicPrivilegeProfilePrivilegeClaimSelector privilegeClaimSelector,
                                                   IBasicPrivilegeProfileConstraintClaimSelector constraintClaimSelector,
                                                   IBasicPrivilegeProfileScopeClaimSelector scopeClaimSelector,
                                                   IPrivilegeClaimFormatter privilegeClaimFormatter,
                                                   IConstraintClaimFormatter constraintClaimFormatter,
                                                   IScopeClaimFormatter scopeClaimFormatter)
        {
            if (privilegeClaimSelector == null)
            {
                throw new ArgumentNullException("privilegeClaimSelector");
            }

            if (constraintClaimSelector == null)
            {
                throw new ArgumentNullException("constraintClaimSelector");
            }

            if (scopeClaimSelector == null)
            {
                throw new ArgumentNullException("scopeClaimSelector");
            }

            if (privilegeClaimFormatter == null)
            {
                throw new ArgumentNullException("privilegeClaimFormatter");
            }

            if (constraintClaimFormatter == null)
            {
                throw new ArgumentNullException("constraintClaimFormatter");
            }

            if (scopeClaimFormatter == null)
            {
                throw new ArgumentNullException("scopeClaimFormatter");
            }

            this.privilegeClaimSelector = privilegeClaimSelector;
            this.constraintClaimSelector = constraintClaimSelector;
            this.constraintClaimFormatter = constraintClaimFormatter;
            this.scopeClaimSelector = scopeClaimSelector;
            this.privilegeClaimFormatter = privilegeClaimFormatter;
            this.scopeClaimFormatter = scopeClaimFormatter;
        }

        /// <summary>
        /// Returns the same principal instance with at most one claim added. The checks run in a
        /// fixed order: the CVR type name is checked first, so an empty name throws even when
        /// principal is null. A null principal then gives null, and a principal with no identities
        /// is returned unchanged. Missing privilege claims are an error, while a null constraint or
        /// scope result leaves the principal unchanged.
        /// </summary>
        public ClaimsPrincipal Format(ClaimsPrincipal principal, IEnumerable<string> claimTypePrivilegeRegexesList,
                                      IEnumerable<string> claimTypeConstraintRegexesList, string cvrClaimType)
        {
            if (string.IsNullOrEmpty(cvrClaimType))
            {
                throw new ArgumentNullException("cvrClaimType");
            }

            if (principal == null)
            {
                return null;
            }

            if (!principal.Identities.Any())
            {
                return principal;
            }

            // An empty privilege selection throws InvalidOperationException instead of producing a
            // list with no groups.
            var privilegeClaims = privilegeClaimSelector.GetPrivilegeClaims(principal, claimTypePrivilegeRegexesList);
            if (privilegeClaims == null || !privilegeClaims.Any())
            {
                throw new InvalidOperationException("There is no privilege claims found.");
            }

            // An empty constraint list is accepted and yields groups without Constraint elements;
            // only null stops the transformation here.
            var constraintClaims = constraintClaimSelector.GetConstraintClaims(principal, claimTypeConstraintRegexesList);
            if (constraintClaims == null)
            {
                return principal;
            }

            // BasicPrivilegeProfileCvrScopeClaimSelector never returns null and throws when the
            // claim is missing, so with that selector the branch below does not return.
            var scopeValueClaim = scopeClaimSelector.GetScopeClaim(principal, cvrClaimType);
            if (scopeValueClaim == null)
            {
                return principal;
            }

            // The new claim goes only on the first identity, and other identities are left as they
            // are. Calling Format twice on the same principal adds a second claim of the same
            // type.
            principal.Identities.First().AddClaim(this.CreatePrivilegesClaim(privilegeClaims, constraintClaims, scopeValueClaim));
            return principal;
        }

        /// <summary>
        /// Virtual, so a subclass may override the layout. Each privilege claim becomes its own
        /// PrivilegeGroup, and each group repeats the same scope and the same full set of
        /// Constraint elements. Example with the default wiring: privilege claims of types roleA
        /// and roleB, one constraint of type dept and scope value 12345678 give two groups. Each
        /// group has Scope "urn:dk:gov:saml:cvrNumberIdentifier:12345678", then Privilege roleA or
        /// roleB, then &lt;Constraint&gt;dept&lt;/Constraint&gt;. The XML is encoded as UTF-8, then
        /// base64, and returned as a Privileges_intermediate claim.
        /// </summary>
        public virtual Claim CreatePrivilegesClaim(IEnumerable<Claim> privilegeClaims,
                                                   IEnumerable<Claim> constraintClaims,
                                                   Claim scopeValueClaim)
        {
            if (privilegeClaims == null)
            {
                throw new ArgumentNullException("privilegeClaims");
            }

            if (constraintClaims == null)
            {
                throw new ArgumentNullException("constraintClaims");
            }

            if (scopeValueClaim == null)
            {
                throw new ArgumentNullException("scopeValueClaim");
            }

            // Runs before any text is built, so an overlap aborts the whole claim instead of
            // yielding a list that names one claim as both privilege and constraint.
            this.ValidateClaimTypeRegexesLists(privilegeClaims, constraintClaims);
            
            // The constraint text is built once and then inserted unchanged into every privilege
            // group below.
            var sbConstraints = new StringBuilder();
            foreach (var constraintClaim in constraintClaims)
            {
                sbConstraints.AppendFormat("<Constraint>{0}</Constraint>",
                                           this.constraintClaimFormatter.Format(constraintClaim));
            }

            var sbPrivileges = new StringBuilder();
            foreach (var claim in privilegeClaims)
            {
                // The scope is formatted again for each privilege. An empty privilege list gives a
                // PrivilegeList element with no children.
                sbPrivileges.AppendFormat("<PrivilegeGroup Scope=\"{0}\"><Privilege>{1}</Privilege>{2}</PrivilegeGroup>",
                                          this.scopeClaimFormatter.Format(scopeValueClaim),
                                          this.privilegeClaimFormatter.Format(claim),
                                          sbConstraints);
            }

            var xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                      "<bpp:PrivilegeList xmlns:bpp=\"http://itst.dk/oiosaml/basic_privilege_profile\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" +
                      sbPrivileges.ToString() +
                      "</bpp:PrivilegeList>";

            // To read the claim back, decode the base64 and then decode the bytes as UTF-8.
            var encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(xml));

            return new Claim("dk:gov:saml:attribute:Privileges_intermediate", encoded);
        }


        /// <summary>
        /// Compares every privilege claim with every constraint claim, n times m comparisons, and
        /// throws on the first pair with equal Type and equal Value. The comparison is ordinal and
        /// case-sensitive, unlike the case-insensitive regex selection, so Role:x and role:x do not
        /// count as a clash.
        /// </summary>
        private void ValidateClaimTypeRegexesLists(IEnumerable<Claim> privilegeClaims, IEnumerable<Claim> constraintClaims)
        {
            foreach (var privilegeClaim in privilegeClaims)
            {
                foreach (var constraintClaim in constraintClaims)
                {
                    if (privilegeClaim.Type.Equals(constraintClaim.Type) &&
                        privilegeClaim.Value.Equals(constraintClaim.Value))
                    {
                        throw new Exception(String.Format("There is claim '{0}' matching to both privilege regex and constraint regex", constraintClaim.Type + ":" + constraintClaim.Value));
                    }

                }
            }
        }
    }
}
