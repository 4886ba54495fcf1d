/*
 * Formats the scope claim as a fixed URN prefix followed by the claim's value.
 */
using System;
using System.Security.Claims;

namespace Talleren.Customization.BasicPrivilegeProfile
{
    public class ScopeClaimFormatter : IScopeClaimFormatter
    {
        public string Format(Claim claim)
        {
            if (claim == null)
            {
                throw new ArgumentNullException("claim");
            }

            if (string.Empty.Equals(claim.Type) &&
                string.Empty.Equals(claim.Value))
            {
                return string.Empty;
            }

            // The claim type is ignored here: value 12345678 gives
            // urn:dk:gov:saml:cvrNumberIdentifier:12345678.
            return "urn:dk:gov:saml:cvrNumberIdentifier:" + claim.Value;
        }
    }
}
