/*
 * Builds the workflow designer's profile data for the current interactive user, but only after a
 * license check; without a license, Initialize throws instead of returning anything.
 */
using System.Diagnostics.CodeAnalysis;
using Valnonex.Common;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Pandora.Contracts;

namespace Valnonex.DWP.Workflows.BizLogic
{
    public class WorkflowDesignerAccountService : IWorkflowDesignerAccountService
    {
        private readonly IPandoraUserProfile _userProfile;
        private readonly ICertificationManager _certificationManager;

        public WorkflowDesignerAccountService(IPandoraUserProfile userProfile, ICertificationManager certificationManager)
        {
            _userProfile = userProfile;
            _certificationManager = certificationManager;
        }

        public ProfileData Initialize()
        {
            // The license check runs before any profile lookup, so an unlicensed call fails with
            // the NoLicense message key.
            if (!_certificationManager.IsLicensed("DWPWorkflowType"))
            {
                throw new PandoraException(false, nameof(MessageCollection.NoLicense), "The operation is not licensed. Either the certificate is absent or the license is expired.");
            }

            var interactiveUserInfo = _userProfile.GetInteractiveUserInfo();
            if (interactiveUserInfo == null)
            {
                // When there is no interactive user, an empty ProfileData is returned rather than
                // null.
                return new ProfileData();
            }

            return new ProfileData()
            {
                LanguageId = interactiveUserInfo.LanguageId,
                Email = interactiveUserInfo.Email,
                FirstName = interactiveUserInfo.FirstName,
                LastName = interactiveUserInfo.LastName,
                Icon = interactiveUserInfo.Phone
            };
        }
    }
}
