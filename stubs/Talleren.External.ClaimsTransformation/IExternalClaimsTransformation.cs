// Stand-in for the host's IExternalClaimsTransformation, written from the plug-in's use of it.
using System.Collections.Generic;
using System.Security.Claims;

namespace Talleren.External.ClaimsTransformation
{
    public interface IExternalClaimsTransformation
    {
        ClaimsPrincipal Transform(ClaimsPrincipal principal, IDictionary<string, string> inputs,
            IExternalClaimTransformationPipelineContext pipelineContext);
    }
}
