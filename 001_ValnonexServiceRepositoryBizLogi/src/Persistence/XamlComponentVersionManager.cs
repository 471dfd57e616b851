/*
 * Fills in version records for XAML components and keeps their publishing data, using the XAML
 * component type id resolved once in the constructor. OnCreateVersion stamps creation time, user,
 * the Protected state and version numbers. A brand-new component becomes 1.0; otherwise the minor
 * number of the component's current version is increased and the major one kept. UpdatePublished
 * records the publisher on a set of versions. GetPreviousReleasedVersion finds the newest other
 * released version of a component.
 */
using Valnonex.Common;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using System;
using talnerex.SPS.DataLayer;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class XamlComponentVersionManager
    {
        private readonly IUserProvider _userProvider;
        private readonly IDbProvider _dbProvider;
        private readonly Guid _typeId;

        public XamlComponentVersionManager(IUserProvider userProvider, IDbProvider dbProvider)
        {
            _userProvider = userProvider;
            _dbProvider = dbProvider;
            _typeId = dbProvider.TypeGetIdFromName(XamlComponentRepository.PLSLXamlComponentType);
        }

        /// <summary>
        /// Reads the current version's major number through the component's related class-base row,
        /// with 1 as the fallback passed to ParseInt.
        /// </summary>
        private int GetMajorVersion(Guid componentId)
        {
            return ConvertHelper.ParseInt(_dbProvider.GetValue(_typeId, componentId, $"Related{XamlComponentRepository.PLSLXamlComponentClassBase}.CurrentVersion.MajorVersion", null), 1);
        }

        private int GetMinorVersion(Guid componentId)
        {
            return ConvertHelper.ParseInt(_dbProvider.GetValue(_typeId, componentId, $"Related{XamlComponentRepository.PLSLXamlComponentClassBase}.CurrentVersion.MinorVersion", null), 0);
        }

        public void OnCreateVersion(XamlComponentVersionRecord component, bool isNew = false)
        {
            component.Created = new ChangeInfo
            {
                Date = DateTime.UtcNow,
                UserId = _userProvider.GetCurrentUser()
            };
            component.State = ComponentVersionState.Protected;
            // Example: if the current version is 2.3, the new record becomes 2.4. The major number
            // is never increased here.
            component.MinorVersion = isNew ? 0 : GetMinorVersion(component.ComponentId) + 1;
            component.MajorVersion = isNew ? 1 : GetMajorVersion(component.ComponentId);
        }

        public void UpdatePublished(Guid[] versionIds)
        {
            // A null or empty id array makes no database call.
            if (versionIds == null || versionIds.Length == 0)
            {
                return;
            }

            var whereCondition = AsqlHelper.BuildInCondition("ID", versionIds);
            var userId = _userProvider.GetCurrentUser();

            var userClassId = _dbProvider.ClassGetIdFromName("SPSUserClassBase");
            // If the current user has no row in SPSUserClassBase, the method returns without
            // updating anything.
            var userExists = _dbProvider.GetClassValue(userClassId, userId, "ID") != null;
            if (!userExists)
            {
                return;
            }

            LoggerManager.GetLog().Debug("Setting Publisher {0} to Xaml Component Versions {1}", userId, whereCondition);
            // PublishedDate comes from the database's GETDATE(), whereas Created in
            // OnCreateVersion uses DateTime.UtcNow.
            _dbProvider.Update(XamlComponentRepository.PLSLXamlComponentClassVersionId, "PublishedDate, PublishedBy", $"GETDATE() As PublishedDate, '{userId}' AS PublishedBy", whereCondition);
        }

        /// <summary>
        /// Sorts the component's other released versions by major then minor, descending, and takes
        /// the top row. For example, with released versions 1.2, 2.0 and a current 2.1, it returns
        /// the id of 2.0. Guid.Empty means no other released version exists.
        /// </summary>
        public virtual Guid GetPreviousReleasedVersion(Guid componentId, Guid currentVersionId)
        {
            var fragment = new FragmentRequestBase("PLSLXamlComponentClassVersion", ColumnSelectOption.List, "ID, MajorVersion, MinorVersion") { Where = $"[Expression-ObjectID] = '{componentId}' AND ID <> '{currentVersionId}' AND State = {(int)ComponentVersionState.Released}" };
            fragment.AddExtension(new FragmentRequestExtensionOrdered(new[] { "MajorVersion", "DESC", "MinorVersion", "DESC" }));
            fragment.TopClause = 1;
            fragment.Load();

            var dataTable = fragment.DataSet.Tables[0];
            var versionId = Guid.Empty;
            if (dataTable.Rows.Count > 0)
            {
                versionId = ConvertHelper.ParseGuid((Guid)dataTable.Rows[0]["ID"], Guid.Empty);
            }

            return versionId;
        }
    }
}
