/*
 * Implements the feedback service by passing calls to one Feedback component created per service
 * instance; only sending runs inside an SpsBizLogicSecurityContext.
 */
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using talnerex.SPS.Security;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    public class FeedbackService : IFeedbackService
    {
        public FeedbackService()
        {
            FeedbackComponent = new talnerex.ServiceManager.BizLogic.Components.Feedback();
        }

        protected talnerex.ServiceManager.BizLogic.Components.Feedback FeedbackComponent { get; }

        public void Send(FeedbackInfo feedbackInfo)
        {
            // The using block disposes the context once the send returns or throws.
            using (new SpsBizLogicSecurityContext())
            {
                FeedbackComponent.Send(feedbackInfo);
            }
        }

        public bool Enabled()
        {
            return FeedbackComponent.Enabled();
        }
    }
}
