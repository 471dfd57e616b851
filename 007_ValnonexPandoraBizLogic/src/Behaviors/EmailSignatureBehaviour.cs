/*
 * After an email signature record is added, the current user is put into its audience and the
 * record is saved again. Before each save, the signature's IsEnabled flag is mapped onto the State
 * value in SPSCommonClassBase.
 */
namespace Valnonex.Pandora.BizLogic.Behaviors
{
    using talnerex.SPS.DataLayer;
    using talnerex.SPS.DataLayer.Schema.Internal;
    using Valnonex.Contracts.Common.Security;
    using Valnonex.Hosting.Contracts;
    using Valnonex.Pandora.Contracts;
    using Valnonex.Pandora.Persistence.Contracts;
    using Valnonex.Pandora.Persistence.Contracts.Entities;
    using Valnonex.Persistence;
    using Valnonex.Persistence.Contracts;

    /// <summary>
    /// Handles the creation of an EmailSignatureRecord
    /// </summary>
    public class EmailSignatureBehaviour : GenericEntityBehavior<EmailSignatureRecord>
    {
        /// <summary>
        /// Used to create the matching audience entry and to collect the current user
        /// </summary>
        private readonly IDependencyResolver _dependencyResolver;

        public EmailSignatureBehaviour(IDependencyResolver dependencyResolver)
        {
            this._dependencyResolver = dependencyResolver;
        }

        public override void OnAdded(EmailSignatureRecord dbRecord, BehaviorActionContext context)
        {
            // The base handler runs first, and without a user profile the audience is left
            // unchanged.
            base.OnAdded(dbRecord, context);

            var userProfile = this._dependencyResolver.Get<IPandoraUserProfile>();
            if (userProfile == null)
            {
                return;
            }

            var repositoryProvider = this._dependencyResolver.Get<IGenericRecordRepositoryProvider>();
            var repository =
                repositoryProvider.GetRepository<EmailSignatureRecord>(PandoraPersistenceConstants
                    .EmailSignatureTypeClassName);

            // The audience change comes after the record has been added, so the Modify call below
            // persists it. dbRecord is passed by ref, so the repository may replace the instance.
            dbRecord.Audience.AddUser(userProfile.UserId);

            repository.Modify(ref dbRecord, context);
        }

        public override void OnSaving(EmailSignatureRecord dbRecord, BehaviorActionContext context)
        {
            base.OnSaving(dbRecord, context);

            // The adapter source must be an SPSObject, or the cast throws. State becomes 3010 when
            // the signature is enabled and 3011 when it is disabled.
            var spsObject = (SPSObject) dbRecord.Adapter.Source;
            spsObject["SPSCommonClassBase"]["State"] =
                dbRecord.Signature.IsEnabled ? 3010 : 3011;
        }
    }
}
