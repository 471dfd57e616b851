/*
 * Assembles the current user's profile from the thread principal, a profile repository, database
 * queries and configuration. GetInteractiveUserInfo is the main path: it loads the repository
 * record and then adds customization flags, role names, language, photo, user type, creation date
 * and last login. When there is no record, it returns a placeholder user only if the principal
 * holds the business-layer role, and null otherwise. Role names sit in a static cache that every
 * instance shares and that is filled on demand. The development-mode flag is cached per instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Valnonex.Contracts.Common.Security;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Contracts.User;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.ServiceRepository.Contracts.Settings;
using System.Data;
using Valnonex.Pandora.BizLogicServices;
using talnerex.SPS.Utility.GlobalConfiguration;

namespace Valnonex.Pandora.BizLogic
{
    public class PandoraUserProfile : IPandoraUserProfile, IUserOwnership, IConcurrencyParticipant
    {
        /// <summary>
        /// Maps role IDs to names; entries are only ever added, so a name stays cached for the
        /// process lifetime.
        /// </summary>
        static readonly ConcurrentDictionary<Guid, string> RoleNames = new ConcurrentDictionary<Guid, string>();

        readonly IGlobalConfiguration globalConfiguration;
        readonly IUserProfileRepository userProfileRepository;
        readonly ICultureConfuguration cultureConfiguration;
        readonly ICertificateValidator certificateValidator;
        readonly ISchemaConfigurationProvider schemaConfig;
        readonly IDependencyResolver resolver;
        readonly IDbProvider dbProvider;


        public PandoraUserProfile(IGlobalConfiguration globalConfiguration, IUserProfileRepository userProfileRepository, ICultureConfuguration cultureConfiguration, ICertificateValidator certificateValidator, ISchemaConfigurationProvider schemaConfig, IDependencyResolver resolver, IDbProvider dbProvider)
        {
            this.globalConfiguration = globalConfiguration;
            this.userProfileRepository = userProfileRepository;
            this.cultureConfiguration = cultureConfiguration;
            this.certificateValidator = certificateValidator;
            this.schemaConfig = schemaConfig;
            this.resolver = resolver;
            this.dbProvider = dbProvider;
        }

        bool? _isDevMode = null;

        /// <summary>
        /// The first read runs the certificate check and stores the result in _isDevMode, so later
        /// reads on this instance reuse it without checking again.
        /// </summary>
        public bool IsDevelopmentMode => _isDevMode ?? (_isDevMode = certificateValidator.IsCertificateValid("m42InternalDEV")).Value;

        void AddRoleNames(IEnumerable<Guid> roles)
        {
            // Both contexts stay active for the query and are disposed in reverse order when the
            // block ends.
            using (resolver.Get<IBizLogicSecurityContext>())
            using (resolver.Get<IInvariantCultureContext>())
            {
                // Fetches every requested role in one query through an ID IN condition, not just
                // the roles missing from the cache, and maps each row to an (ID, name) pair.
                var rolesNames = dbProvider.GetData("SPSSecurityClassRole", "ID, Name", AsqlHelper.BuildInCondition("ID", roles), st => (ConvertHelper.ParseGuid(st["ID"]), st["Name"].ToString()));

                foreach (var role in rolesNames)
                {
                    var roleId = role.Item1;
                    var roleName = role.Item2;
                    // TryAdd keeps whichever name was stored first, so concurrent loads of the
                    // same role do not overwrite each other.
                    RoleNames.TryAdd(roleId, roleName);
                }
            }
        }

        DateTime? GetLastActivity(Guid userId)
        {
            using (resolver.Get<IBizLogicSecurityContext>())
            {
                // Dates that fail to parse become DateTime.MinValue and are filtered out; the
                // result is the latest successful login, or null when none remain.
                return dbProvider.GetData("DWPLoginTracking", "DateTime", $"UserId = '{userId}' And Success = 1", st => ConvertHelper.ParseDateTime(st["DateTime"], DateTime.MinValue))
                    .Where(r => r != DateTime.MinValue)
                    .OrderByDescending(r => r)
                    .Select(r => (DateTime?)r)
                    .FirstOrDefault();
            }
        }

        /// <summary>
        /// Null when the thread principal is not an IM42Principal; the properties below then fall
        /// back to Guid.Empty, false or an empty array.
        /// </summary>
        public IM42Principal Current => Thread.CurrentPrincipal as IM42Principal;

        public Guid UserId => this.Current?.InteractivePrincipal.M42Identity.UserFragmentID ?? Guid.Empty;

        public bool IsCustomizationMode => IsAdmin || IsDevelopmentMode;

        /// <summary>
        /// Comparing with true turns a null result (no principal) into false.
        /// </summary>
        public bool IsAdmin => Current?.InteractivePrincipal.IsInRole(PandoraConsts.AdministratorsString) == true;

        public bool IsM42User => this.Current?.InteractivePrincipal.M42Identity.IsM42User == true;

        public string[] Roles => this.Current?.InteractivePrincipal.Roles ?? Array.Empty<string>();

        public Guid OrgUnit => this.Current?.InteractivePrincipal.OrgUnit ?? Guid.Empty;

        public Guid Location => this.Current?.InteractivePrincipal.Location ?? Guid.Empty;

        string[] GetInvariantRoleNames(ICollection<Guid> roles)
        {
            // The database is queried only if at least one requested ID is not cached. For
            // example, with roles A and B where only A is cached, both are fetched again.
            if (!roles.All(RoleNames.ContainsKey))
            {
                this.AddRoleNames(roles);
            }

            // Output follows the dictionary's enumeration order, not the input order, and IDs the
            // database did not return are simply left out.
            return RoleNames.Where(r => roles.Contains(r.Key)).Select(r => r.Value).ToArray();
        }

        public UserInfo GetInteractiveUserInfo(Guid userId = default)
        {
            var info = this.userProfileRepository.GetUserInfo(userId);

            if (info != null)
            {
                info.CustomizationSettings = new CustomizationSettings
                {
                    IsCustomizationMode = this.IsCustomizationMode,
                    IsDevMode = this.IsDevelopmentMode,
                    CustomizationPrefix = schemaConfig.GetCustomizationPrefix(),
                    HasReferenceDb = schemaConfig.HasReferenceDb(),
                };

                info.IsAdmin = this.IsAdmin;

                try
                {
                    // Role strings are parsed to GUIDs before lookup; any exception from parsing
                    // or the query is swallowed, leaving InvariantRoleNames as the repository
                    // returned it.
                    info.InvariantRoleNames = GetInvariantRoleNames(Roles.Select(ConvertHelper.ParseGuid).ToList());
                }
                catch
                {
                }

                // Read from the static provider instance rather than the injected
                // globalConfiguration.
                info.ProfileDialogId = GlobalConfigurationProvider.Instance.GlobalConfiguration.ProfileDialogId;

                // An unset language falls back to the culture configuration's default language.
                if (info.LanguageId == Guid.Empty)
                {
                    info.LanguageId = this.cultureConfiguration.DefaultLanguage.ID;
                }

                info.Photo = NormalizePhoto(info.Photo);

                var userService = resolver.Get<IUserService>();
                // A user record is looked up by ID only to copy the type title and creation date;
                // if none is found, those fields keep their repository values.
                var user = userService.GetUsers($"ID = '{info.Id}'").FirstOrDefault();

                if (user != null)
                {
                    info.UserType = user.UserTypeTitle;
                    info.CreatedDate = user.CreatedDate;
                }

                info.LastActivityDate = this.GetLastActivity(info.Id);
            }
            else if (Array.Exists(Roles, role => role == PandoraConsts.BizLayerRole.ToString()))
            {
                return new UserInfo
                {
                    FirstName = "DebugMode",
                    LastName = "User",
                    InvariantRoleNames = new[] { "Debug role" },
                    CustomizationSettings = new CustomizationSettings
                    {
                        IsCustomizationMode = this.IsCustomizationMode,
                        IsDevMode = this.IsDevelopmentMode,
                        CustomizationPrefix = schemaConfig.GetCustomizationPrefix(),
                        HasReferenceDb = schemaConfig.HasReferenceDb(),
                    }
                };
            }

            return info;
        }

        /// <summary>
        /// Returns the photo unchanged if it is null or empty, or if it does not start,
        /// case-insensitively, with any entry in UserService.DistortedPhotoUrlPatterns; otherwise
        /// the first 11 characters are dropped.
        /// </summary>
        static string NormalizePhoto(string value) => string.IsNullOrEmpty(value) || !Array.Exists(UserService.DistortedPhotoUrlPatterns, x => value.ToLowerInvariant().StartsWith(x.ToLowerInvariant())) ? value : value.Substring(11);

        public void SaveInteractiveUserInfo(UserInfo info)
        {
            this.userProfileRepository.SaveUserInfo(info);
        }

        public CalendarEntryInfo[] GetCalendarEntries(DateTime? dateFrom, DateTime? dateTo)
        {
            return this.userProfileRepository.GetCalendarEntries(this.UserId, dateFrom, dateTo);
        }

        public Guid ParticipantId => this.UserId;

        public string ParticipantName
        {
            get
            {
                // Each read runs the full GetInteractiveUserInfo, including its repository and
                // database queries.
                var userInfo = this.GetInteractiveUserInfo();
                if (userInfo == null)
                {
                    return string.Empty;
                }
                // A blank first name yields the last name alone; first name X and last name Y give
                // "X Y".
                return string.IsNullOrWhiteSpace(userInfo.FirstName) ? userInfo.LastName : userInfo.FirstName + " " + userInfo.LastName;
            }
        }

        public bool IsNewLook()
        {
            // The global flag overrides the per-user setting; otherwise the stored NewUiEnabled
            // value must be exactly "1".
            if (globalConfiguration.General.ForceNewLookForEveryone)
            {
                return true;
            }
            var storageService = resolver.Get<IUserStorageService>();
            var val = storageService.GetData("NewUiEnabled");
            return val == "1";
        }
    }
}
