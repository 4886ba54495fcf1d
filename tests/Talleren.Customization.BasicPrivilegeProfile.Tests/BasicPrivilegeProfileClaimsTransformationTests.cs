/*
 * xUnit tests that run the transformation on a principal built from alternating claim type and
 * value strings. Each test Base64-decodes the resulting privileges claim as UTF-8 and compares it
 * with expected XML. The settings map keys to patterns: the privilege and constraint values are
 * regexes matched against claim types, and the CVR value names the claim type that holds the CVR
 * number.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Text;
using Xunit;

namespace Talleren.Customization.BasicPrivilegeProfile.Tests
{
    public class BasicPrivilegeProfileClaimsTransformationTests
    {
        /// <summary>
        /// This declaration and opening root element are expected at the start of every decoded
        /// privilege list.
        /// </summary>
        private const string Header =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
            "<bpp:PrivilegeList xmlns:bpp=\"http://itst.dk/oiosaml/basic_privilege_profile\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">";

        /// <summary>
        /// Each call builds a new dictionary, so a test can add or remove entries without affecting
        /// other tests.
        /// </summary>
        private static Dictionary<string, string> Settings()
        {
            return new Dictionary<string, string>
            {
                { "urn:claim:type:privilege1", "^urn:app:role:" },
                { "urn:claim:type:constraint1", "^urn:scope:" },
                { "urn:claim:type:CVR", "urn:org:cvr" }
            };
        }

        private static ClaimsPrincipal Transform(IDictionary<string, string> inputs, params string[] claimTypesAndValues)
        {
            var identity = new ClaimsIdentity();
            // Arguments are consumed in pairs of type and value, so an odd count fails at index +
            // 1.
            for (var index = 0; index < claimTypesAndValues.Length; index += 2)
            {
                identity.AddClaim(new Claim(claimTypesAndValues[index], claimTypesAndValues[index + 1]));
            }
            return new BasicPrivilegeProfileClaimsTransformation().Transform(new ClaimsPrincipal(identity), inputs, null);
        }

        private static string Privileges(ClaimsPrincipal principal)
        {
            // The test fails if this claim is absent, because FindFirst then yields no claim to
            // read.
            var claim = principal.FindFirst("dk:gov:saml:attribute:Privileges_intermediate");
            return Encoding.UTF8.GetString(Convert.FromBase64String(claim.Value));
        }

        [Fact]
        public void AddsPrivilegeListScopedToCvrWithEveryConstraint()
        {
            // In the expected output, each privilege claim type gets its own PrivilegeGroup,
            // scoped to the CVR claim value and listing every constraint claim type. Claim values
            // such as "1" and "25.*" do not appear.
            var principal = Transform(Settings(), "urn:app:role:reader", "1", "urn:app:role:writer", "1",
                                      "urn:scope:kle", "25.*", "urn:org:cvr", "87654321");

            Assert.Equal(Header +
                         "<PrivilegeGroup Scope=\"urn:dk:gov:saml:cvrNumberIdentifier:87654321\"><Privilege>urn:app:role:reader</Privilege><Constraint>urn:scope:kle</Constraint></PrivilegeGroup>" +
                         "<PrivilegeGroup Scope=\"urn:dk:gov:saml:cvrNumberIdentifier:87654321\"><Privilege>urn:app:role:writer</Privilege><Constraint>urn:scope:kle</Constraint></PrivilegeGroup>" +
                         "</bpp:PrivilegeList>",
                         Privileges(principal));
        }

        [Fact]
        public void ReportsMissingSettingsAndClaims()
        {
            var withoutCvrSetting = Settings();
            withoutCvrSetting.Remove("urn:claim:type:CVR");
            var exception = Assert.Throws<Exception>(() => Transform(withoutCvrSetting, "urn:app:role:reader", "1", "urn:org:cvr", "1"));
            Assert.Equal("Cvr claim type setting is not found. Please contact administrator for more details.", exception.Message);

            // No claim type here matches "^urn:app:role:", and that case is expected to throw
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Transform(Settings(), "urn:other:role", "1", "urn:org:cvr", "1"));

            exception = Assert.Throws<Exception>(() => Transform(Settings(), "urn:app:role:reader", "1"));
            Assert.Equal("Cvr claim is not found. Please contact administrator for more details.", exception.Message);

            var overlapping = Settings();
            // "reader$" also matches "urn:app:role:reader", and the error message quotes that
            // claim as type:value.
            overlapping["urn:claim:type:constraint2"] = "reader$";
            exception = Assert.Throws<Exception>(() => Transform(overlapping, "urn:app:role:reader", "1", "urn:org:cvr", "1"));
            Assert.Equal("There is claim 'urn:app:role:reader:1' matching to both privilege regex and constraint regex", exception.Message);

            // A null principal yields null instead of an exception.
            Assert.Null(new BasicPrivilegeProfileClaimsTransformation().Transform(null, Settings(), null));
        }

        [Fact]
        public void MatchesClaimTypesAndSettingKeysIgnoringCase()
        {
            // The keys differ in case and suffix, and the pattern is uppercase, yet both still
            // match lowercase claim types.
            var inputs = new Dictionary<string, string>
            {
                { "URN:CLAIM:TYPE:PRIVILEGE-Roles", "^URN:APP:ROLE:" },
                { "Urn:Claim:Type:Cvr", "urn:org:cvr" }
            };

            // Two claims with the same type but different values still produce only one
            // PrivilegeGroup.
            var principal = Transform(inputs, "urn:app:role:reader", "1", "urn:app:role:reader", "2", "urn:org:cvr", "1");

            Assert.Equal(Header +
                         "<PrivilegeGroup Scope=\"urn:dk:gov:saml:cvrNumberIdentifier:1\"><Privilege>urn:app:role:reader</Privilege></PrivilegeGroup>" +
                         "</bpp:PrivilegeList>",
                         Privileges(principal));
        }
    }
}
