/*
 * Declares the single call that accepts a user's FeedbackInfo.
 */
using Valnonex.Contracts.ServiceManagement.DataContracts;

namespace Valnonex.Contracts.ServiceManagement.ServiceContracts
{
    /// <summary>
    /// Receives users' feedback.
    /// </summary>
    public interface IFeedbackService
    {
        void Send(FeedbackInfo feedback);
    }
}
