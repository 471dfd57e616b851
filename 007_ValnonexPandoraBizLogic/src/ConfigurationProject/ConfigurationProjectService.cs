/*
 * Handles configuration project operations: recording, package export, conflict lookup,
 * validation, layout properties and change ordering. Recording stores the project's fragment ID in
 * the current user's ActiveConfigurationProject field on the SPSUserClassBase fragment.
 * StopRecording clears that field only while it still points at the same project. StartRecording
 * and both GeneratePackage overloads check the packaging license and do nothing when it is
 * missing; the other methods pass straight through to the injected validation, schema, package and
 * ordering services.
 */
using Valnonex.Contracts.Platform.Licensing;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.ConfigurationProject.Layout;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter;
using Valnonex.Persistence.Contracts;
using System;
using System.Collections.Generic;
using Valnonex.Common;
using Valnonex.Pandora.Contracts.Export;
using Valnonex.Pandora.Persistence.Contracts.ConfigurationProject;
using talnerex.SPS.DataLayer;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject
{
    public class ConfigurationProjectService : IConfigurationProjectService
    {
        private readonly IPandoraUserProfile _user;
        private readonly IConfigurationProjectValidation _validation;
        private readonly ISchemaService _schemaService;
        private readonly IPackageGenerator _packageGenerator;
        private readonly ILicenseProvider _licenseProvider;
        private readonly IChangeOrderArranger _changeOrderArranger;
        private readonly IConfigurationProjectRepository _configurationProjectRepository;

        public ConfigurationProjectService(IPandoraUserProfile user, IConfigurationProjectValidation validation,
            ISchemaService schemaService, IPackageGenerator packageGenerator, ILicenseProvider licenseProvider, 
            IChangeOrderArranger changeOrderArranger, IConfigurationProjectRepository configurationProjectRepository)
        {
            _user = user;
            _validation = validation;
            _schemaService = schemaService;
            _packageGenerator = packageGenerator;
            _licenseProvider = licenseProvider;
            _changeOrderArranger = changeOrderArranger;
            _configurationProjectRepository = configurationProjectRepository;
        }

        public void StartRecording(Guid projectId)
        {
            // The license check comes before argument validation, so without the license even an
            // empty id returns without an exception.
            if (!_licenseProvider.IsLicensed("M42ConfigurationPackaging"))
                return;

            if(projectId == Guid.Empty)
                throw new ArgumentNullException(nameof(projectId));

            // Loads the current user's own fragment from the user class so the active project can
            // be stored on it.
            var fragment = global::talnerex.SPS.DataLayer.FragmentRequest.GetSPSFragment(global::talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassGetIDFromName("SPSUserClassBase"), _user.UserId);
            // Stores the resolved fragment ID, not the object id passed in. GetProjectFragmentId
            // throws PandoraException for an unknown project, so nothing is written in that case.
            fragment["ActiveConfigurationProject"] = GetProjectFragmentId(projectId);
            fragment.Update();
        }

        public void StopRecording(Guid projectId)
        {
            // There is no license check here, so recording can still be stopped after the license
            // is gone.
            if (projectId == Guid.Empty) throw new ArgumentNullException(nameof(projectId));
            var currentProjectFragmentId = GetProjectFragmentId(projectId);

            var fragment = FragmentRequest.GetSPSFragment(global::talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassGetIDFromName("SPSUserClassBase"), _user.UserId);
            // The pattern match fails for DBNull or any non-Guid value. A user with no active
            // project, or with a different one, is left untouched and no update is written.
            if (fragment["ActiveConfigurationProject"] is Guid projectFragmentId &&
                projectFragmentId == currentProjectFragmentId)
            {
                fragment["ActiveConfigurationProject"] = DBNull.Value;
                fragment.Update();
            }

        }

        private Guid GetProjectFragmentId(Guid prjObjId)
        {
            var fragment = global::talnerex.SPS.DataLayer.DataReader.ObjectReader.GetValue("PDRConfigurationProjectType",
                                                                                                                                prjObjId, "ID");

            // Any result other than a Guid, such as the value for a missing object, counts as "not
            // found".
            if (!(fragment is Guid fragmentGuid))
                throw new PandoraException($"Configuration Project with Id '{prjObjId}' not found");
            return fragmentGuid;
        }

        public byte[] GeneratePackage(Guid projectObjectId, ConfigurationProjectExportPackageRequest request, out string fileName)
        {
            if (!_licenseProvider.IsLicensed("M42ConfigurationPackaging"))
            {
                fileName = null;
                return null;
            }

            // Returns the generator's bytes and file name unchanged.
            var result = _packageGenerator.Generate(projectObjectId, request.IsReleasePackage, request.ElevateMajorVersion, request.ElevateMinorVersion, out fileName);
            return result;

        }

        public byte[] GeneratePackage(Guid projectObjectId, ConfigurationProjectExportPackagePayload payload, out string fileName)
        {
            if (!_licenseProvider.IsLicensed("M42ConfigurationPackaging"))
            {
                fileName = null;
                return null;
            }

            // Conflict actions from the payload are saved before generating, so Generate runs only
            // after the external-reference choices in the payload have been stored.
            _configurationProjectRepository.UpdateConflictActions(projectObjectId, payload.ExternalReferences);

            var result = _packageGenerator.Generate(projectObjectId, payload.IsReleasePackage, payload.ElevateMajorVersion, payload.ElevateMinorVersion, out fileName);
            return result;
        }

        public IEnumerable<ExternalReference> GetConflicts(Guid projectObjectId)
        {
            // Not license-gated, unlike package generation.
            return _packageGenerator.GetConflicts(projectObjectId);
        }

        // Interface Valnonex.Pandora.Contracts.ConfigurationProject.IConfigurationProjectService
        public ConfigurationProjectValidationResult ValidateChanges(ConfigurationProjectChange[] changes)
        {
            return _validation.ValidateChanges(changes);
        }

        // Interface Valnonex.Pandora.Contracts.ConfigurationProject.IConfigurationProjectService
        public LayoutObjectProperty[] GetLayoutObjectProperties(string ciName)
        {
            // A new helper is created on each call and shares only the schema service.
            var helper = new LayoutSchemaHelper(_schemaService);
            return helper.GetProperties(ciName);
        }

        public ChangeOrderDetails[] OrderChanges(Guid configurationProjectId, bool preserveExportedOrder, bool saveChanges)
        {
            return _changeOrderArranger.OrderChanges(configurationProjectId, preserveExportedOrder, saveChanges);
        }

        public void SetChangesOrder(Guid configurationProjectId, ChangeOrderData[] orderData)
        {
            _changeOrderArranger.SetChangesOrder(configurationProjectId, orderData);
        }
    }
}
