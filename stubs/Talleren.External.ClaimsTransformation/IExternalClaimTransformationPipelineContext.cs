// Stand-in for the host's IExternalClaimTransformationPipelineContext; the plug-in calls none of its members.
namespace Talleren.External.ClaimsTransformation
{
    public interface IExternalClaimTransformationPipelineContext
    {
    }
}
