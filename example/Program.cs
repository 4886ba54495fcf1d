/*
 * Reads command-line arguments of the form name=value and splits them into two sets. Names
 * starting with "urn:claim:type:", in any case, become transformation settings, and all other
 * arguments become claims on a single identity. The code then runs the basic privilege profile
 * transformation and prints each resulting claim, decoding the Base64 privileges claim to UTF-8
 * text. If the transformation throws, only its message goes to standard error and the exit code is
 * 1.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Text;
using Talleren.External.ClaimsTransformation;

namespace Talleren.Customization.BasicPrivilegeProfile.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var inputs = new Dictionary<string, string>();
            var identity = new ClaimsIdentity();
            foreach (var argument in args)
            {
                // Each argument needs an '='. The split is at the first one, so "a=b=c" gives the
                // name "a" and the value "b=c".
                var separator = argument.IndexOf('=');
                var name = argument.Substring(0, separator);
                var value = argument.Substring(separator + 1);
                if (name.StartsWith("urn:claim:type:", StringComparison.OrdinalIgnoreCase))
                {
                    // A repeated setting name keeps the last value given, but keys that differ
                    // only in case are kept as separate entries.
                    inputs[name] = value;
                }
                else
                {
                    identity.AddClaim(new Claim(name, value));
                }
            }

            IExternalClaimsTransformation transformation = new BasicPrivilegeProfileClaimsTransformation();
            ClaimsPrincipal result;
            try
            {
                // The pipeline context is passed as null here.
                result = transformation.Transform(new ClaimsPrincipal(identity), inputs, null);
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception.Message);
                return 1;
            }

            foreach (var claim in result.Claims)
            {
                var value = claim.Value;
                if (claim.Type == "dk:gov:saml:attribute:Privileges_intermediate")
                {
                    value = Encoding.UTF8.GetString(Convert.FromBase64String(value));
                }
                Console.WriteLine("{0}: {1}", claim.Type, value);
            }
            return 0;
        }
    }
}
