/*
 * Reads users from the user or account tables, maps each row to UserData and works out its user
 * type from roles and available applications. It also builds compact display records for user
 * pickers, holding the title, initials and avatar, and caches them per user ID. Avatars come from
 * a stored thumbnail or a downloaded file inlined as a base64 data URL, or otherwise from the
 * photo value itself. Both public user queries share one private mapper, so their column lists
 * must use the same aliases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.User;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.Settings;

namespace Valnonex.Pandora.BizLogic
{
    public class UserService : IUserService
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IUserProfileRepository userProfileRepository;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IDbProvider dbProvider;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IDataQueryService dataQueryService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IFileStorageService fileStorageService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IApplicationService applicationService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IGlobalConfiguration globalConfiguration;

        /// <summary>
        /// Keyed by user ID and filled only by ToUserMinimumDisplayInfo, so a cached entry hides
        /// later name or photo changes until it leaves the cache.
        /// </summary>
        private readonly ICollectionCache<Guid, UserMinimumDisplayInfo> _minDisplayInfoCache;
        private readonly Lazy<EntityEnumerationValue[]> _userTypes;
        /// <summary>
        /// A user whose role list contains this ID is treated as an administrator.
        /// </summary>
        private const string AdminRoleId = "a5d7b682-b211-4d94-a96d-8c57eedafdea";
        /// <summary>
        /// This role is removed from every parsed role list, so it never counts toward IsAdmin or
        /// the PortalProvider decision.
        /// </summary>
        private const string EveryoneRoleId = "6167bcdb-9a7d-4736-b215-4218fb64360d";

        /// <summary>
        /// Each pattern begins with the 11-character prefix "/WM/Images/", which NormalizePhoto
        /// strips off.
        /// </summary>
        public static readonly string[] DistortedPhotoUrlPatterns = new string[]
        {
            "/WM/Images/api/fileStorage",
            "/WM/Images/http://",
            "/WM/Images/https://",
        };

        public UserService(
            IUserProfileRepository userProfileRepository,
            IDbProvider dbProvider,
            IDataQueryService dataQueryService,
            IFileStorageService fileStorageService,
            IApplicationService applicationService,
            ICacheProvider cacheProvider,
            IGlobalConfiguration globalConfiguration,
            IEntityDataService entityDataService)
        {
            this.userProfileRepository = userProfileRepository;
            this.dbProvider = dbProvider;
            this.dataQueryService = dataQueryService;
            this.fileStorageService = fileStorageService;
            this.applicationService = applicationService;
            this.globalConfiguration = globalConfiguration;
            // Creates the per-user display cache under the field's own name.
            _minDisplayInfoCache = cacheProvider.Create<Guid, UserMinimumDisplayInfo>(nameof(_minDisplayInfoCache), 30 * 60);
            // The enumeration is read on first use and then kept for the life of this service
            // instance.
            _userTypes = new Lazy<EntityEnumerationValue[]>(() => entityDataService.GetEnumeration("SPSUserPickupType").Values);
        }

        public UserData[] GetUsers(string whereExpression, (string ColumnName, object Value)[] parameters,
            Func<UserData, bool> postFilter)
        {
            // Reads user rows directly. The aliases here (UserID, RoleIDs, Applications and so on)
            // are the names the private GetUsers reads.
            return GetUsers(
                "SPSUserClassBase",
                @"	ID as UserID,
	CreatedDate As CreatedDate,
	UserType As UserType,
	IsNull(DisplayName, IsNull(FirstName + ' ', '') + LastName) As DisplayName,
	T(SPSCommonClassBase).OU.ID as OrgUnitID,
	T(SPSCommonClassBase).Location.ID as LocationID,
	Substring(Combine(SPSUserClassBase as r, ',' + Cast(r.MemberOf.ID, string), r.ID = base.ID), 2, 100000) as RoleIDs,
	T(SPSCommonClassBase).State.Value as Status,
	T(SPSCommonClassBase).State.DisplayString as StatusTitle,
	EmploymentType.DisplayString as EmploymentTypeTitle,
	Applications",
                whereExpression, parameters, postFilter);
        }

        public UserData[] GetUsersByAccount(string whereExpression, (string ColumnName, object Value)[] parameters,
            Func<UserData, bool> postFilter)
        {
            // Same aliases as GetUsers, but starting from accounts and reading the owning user's
            // fields. DisplayName comes from the account itself.
            return GetUsers(
                "SPSAccountClassBase",
                @"	Owner.ID as UserID,
	Owner.CreatedDate As CreatedDate,
	Owner.UserType As UserType,
	DisplayName As DisplayName,
	Owner.T(SPSCommonClassBase).OU.ID as OrgUnitID,
	Owner.T(SPSCommonClassBase).Location.ID as LocationID,
	Substring(Combine(SPSAccountClassBase as r, ',' + Cast(r.Owner.MemberOf.ID, string), r.ID = base.ID), 2, 100000) as RoleIDs,
	Owner.T(SPSCommonClassBase).State.Value as Status,
	Owner.T(SPSCommonClassBase).State.DisplayString as StatusTitle,
	Owner.EmploymentType.DisplayString as EmploymentTypeTitle,
	Owner.Applications as Applications",
                whereExpression, parameters, postFilter);
        }

        private UserData[] GetUsers(string tableName, string columns, string whereExpression,
            (string ColumnName, object Value)[] parameters, Func<UserData, bool> postFilter)
        {
            // A null parameter list is replaced with an empty array before the query runs.
            return dbProvider
                .GetUnsecureData(tableName, columns, whereExpression, parameters ?? Array.Empty<(string ColumnName, object Value)>())
                .Rows.Cast<DataRow>()
                .Select(row =>
                {
                    // Example: "ADMIN,,EVERYONE", using the two role constants, gives ["ADMIN"].
                    // The Everyone entry and empty entries are dropped case-insensitively, so a
                    // null or empty cell gives no roles.
                    var roles = ConvertHelper.ParseString(row["RoleIDs"])
                        .Split(',')
                        .Where(id => id != "" && !EveryoneRoleId.Equals(id, StringComparison.OrdinalIgnoreCase)).ToArray();
                    var userId = ConvertHelper.ParseGuid(row["UserID"]);
                    // The admin check runs on the already-filtered list.
                    var isAdmin = Array.Exists(roles, r => AdminRoleId.Equals(r, StringComparison.OrdinalIgnoreCase));

                    // Applications keep only entries that parse as GUIDs, so stray text or empty
                    // cells drop out. A missing UserType defaults to Portal.
                    var user = new UserData
                    {
                        Roles = roles,
                        Applications = ConvertHelper.ParseString(row["Applications"])
                            .Split(',')
                            .Select(g => Guid.TryParse(g, out var value) ? (Guid?) value : null)
                            .Where(g => g.HasValue)
                            .Select(g => g.Value)
                            .ToArray(),
                        UserId = userId,
                        CreatedDate = dateTime(row["CreatedDate"]),
                        UserName = ConvertHelper.ParseString(row["DisplayName"]),
                        OrgUnit = ConvertHelper.ParseGuid(row["OrgUnitID"], Guid.Empty),
                        Location = ConvertHelper.ParseGuid(row["LocationID"], Guid.Empty),
                        IsAdmin = isAdmin,
                        Status = ConvertHelper.ParseInt(row["Status"]),
                        StatusTitle = ConvertHelper.ParseString(row["StatusTitle"]),
                        EmploymentTypeTitle = ConvertHelper.ParseString(row["EmploymentTypeTitle"]),
                        UserType = (UserType) ConvertHelper.ParseInt(row["UserType"], (int) UserType.Portal)
                    };

                    // Only Portal users are reclassified; any other stored type is kept.
                    if (UserType.Portal == user.UserType)
                    {
                        if (isAdmin)
                        {
                            user.UserType = UserType.PortalAdmin;
                        }
                        else if (applicationService.GetIds(user, id => id != globalConfiguration.General.PortalApplication).Length > 0)
                        {
                            user.UserType = UserType.SmartClient;
                        }
                        else
                        {
                            // Example: a non-admin with no other applications but one remaining
                            // role becomes PortalProvider; with no roles the user becomes
                            // PortalUser.
                            user.UserType = roles.Length > 0 ? UserType.PortalProvider : UserType.PortalUser;
                        }
                    }

                    // The title comes from the SPSUserPickupType enumeration entry with the same
                    // numeric value; if there is none, the enum name is used.
                    user.UserTypeTitle = _userTypes.Value.FirstOrDefault(x => x.Value == (int) user.UserType)?.DisplayString ?? user.UserType.ToString();

                    return user;
                })
                .Where(user => null == postFilter || postFilter(user))
                .ToArray(); 
        }

        /// <summary>
        /// An existing cache entry for the ID is returned without reading the photo or names again.
        /// </summary>
        private UserMinimumDisplayInfo ToUserMinimumDisplayInfo(UserInfo user) => _minDisplayInfoCache.AddOrGetExisting(user.Id, () =>
        {
            // A null photo becomes an empty string. After trimming, a known "/WM/Images/" prefix
            // is removed.
            string photo = NormalizePhoto((user.Photo ?? "").Trim());
            string photoUrl = null;

            // A file-storage photo must end in a GUID; its last 36 characters, the hyphenated GUID
            // length, are parsed as the file ID.
            if (photo.IndexOf("fileStorage", StringComparison.OrdinalIgnoreCase) >= 0 &&
                Guid.TryParse(photo.Substring(photo.Length - 36), out Guid fileId))
            {
                // A stored thumbnail for the file is used when present; otherwise the file itself
                // is downloaded.
                var thumbnail = dbProvider
                    .GetData("DWPFileInfo", "Thumbnail", $"UniqueFileId = '{fileId}'", r => ConvertHelper.ParseString(r["Thumbnail"]))
                    .FirstOrDefault();

                if (string.IsNullOrEmpty(thumbnail))
                {
                    // Any failure during download or encoding leaves photoUrl null, so the user is
                    // shown without an avatar.
                    try
                    {
                        string fileName = null;
                        using var stream = fileStorageService.Download(fileId, ref fileName);
                        // A MemoryStream result is used as is; any other stream is copied into a
                        // new one.
                        var memoryStream = stream as MemoryStream ?? new MemoryStream();

                        if (!ReferenceEquals(stream, memoryStream))
                            stream.CopyTo(memoryStream);

                        var extension = Path.GetExtension(fileName);
                        // Example: "photo.png" gives "data:image/png;base64,", while a name with
                        // no extension gives "data:;base64,".
                        var preamble = string.IsNullOrEmpty(extension) ? "data:;base64," : $"data:image/{extension.Trim('.')};base64,";
                        photoUrl = $"{preamble}{Convert.ToBase64String(memoryStream.ToArray())}";
                    }
                    catch
                    {
                    }
                }
                else
                {
                    photoUrl = thumbnail;
                }
            }
            else if (photo.Length > 0)
            {
                // Any other non-empty photo value, including a URL with its prefix stripped, is
                // used as the avatar unchanged.
                photoUrl = photo;
            }

            // With no first name, the title and initials come from the last name alone. An empty
            // last name adds no initial.
            var displayNameEmpty = string.IsNullOrWhiteSpace(user.FirstName);

            // Example: first name "anna" and last name "smith" give Title "anna smith" and Abbr
            // "AS"; a blank first name with last name "lee" gives "lee" and "L".
            return new UserMinimumDisplayInfo
            {
                Id = user.Id,
                Title = displayNameEmpty ? user.LastName : $"{user.FirstName} {user.LastName}",
                Avatar = photoUrl,
                Abbr = (displayNameEmpty ? string.Concat((user.LastName ?? "").Take(1)) : $"{user.FirstName[0]}{string.Concat((user.LastName ?? "").Take(1))}").ToUpperInvariant()
            };
        });

        /// <summary>
        /// The users (by user ID) whose name contains the filter, for user pickers: at most top
        /// users (0: all), ordered by last name.
        /// </summary>
        public UserMinimumDisplayInfo[] GetAvailableUserDetails(string filter, int top) =>
            GetUserInfos(string.IsNullOrWhiteSpace(filter)
                    ? null
                    : "LastName LIKE @filter OR FirstName LIKE @filter OR IsNull(FirstName + ' ', '') + LastName LIKE @filter",
                string.IsNullOrWhiteSpace(filter) ? Array.Empty<(string, object)>() : new (string, object)[] { ("@filter", "%" + filter.Trim() + "%") },
                top);

        /// <summary>The users with the IDs given (IDs that are not GUIDs are left out).</summary>
        public UserMinimumDisplayInfo[] GetAvailableUserDetailsById(string[] ids)
        {
            // Null input counts as empty. Values that are not GUIDs, Guid.Empty and duplicates are
            // dropped, and with none left no query runs.
            var guids = (ids ?? Array.Empty<string>()).Select(id => ConvertHelper.ParseGuid(id, Guid.Empty)).Where(id => id != Guid.Empty).Distinct().ToArray();
            // A top of 0 means every matching user is returned.
            return guids.Length == 0 ? Array.Empty<UserMinimumDisplayInfo>() : GetUserInfos(AsqlHelper.BuildInCondition("ID", guids), Array.Empty<(string, object)>(), 0);
        }

        private UserMinimumDisplayInfo[] GetUserInfos(string whereExpression, (string, object)[] parameters, int top)
        {
            // Rows with an empty last name are dropped. The rest are sorted by last name using
            // culture-aware, case-insensitive comparison.
            var rows = dbProvider.GetUnsecureData("SPSUserClassBase", "ID, FirstName, LastName, Photo", whereExpression, parameters).Rows.Cast<DataRow>()
                .Where(row => !string.IsNullOrEmpty(ConvertHelper.ParseString(row["LastName"])))
                .OrderBy(row => ConvertHelper.ParseString(row["LastName"]), StringComparer.CurrentCultureIgnoreCase);
            // The limit is applied after sorting, so top keeps the first users alphabetically.
            // Each row then goes through the per-user display cache.
            return (top > 0 ? rows.Take(top) : rows)
                .Select(row => ToUserMinimumDisplayInfo(new UserInfo
                {
                    Id = ConvertHelper.ParseGuid(row["ID"]),
                    FirstName = ConvertHelper.ParseString(row["FirstName"]),
                    LastName = ConvertHelper.ParseString(row["LastName"]),
                    Photo = ConvertHelper.ParseString(row["Photo"]),
                }))
                .ToArray();
        }

        private static string NormalizePhoto(string value)
        {
            if (!string.IsNullOrEmpty(value) && Array.Exists(DistortedPhotoUrlPatterns, x => value.ToLowerInvariant().StartsWith(x.ToLowerInvariant())))
                return value.Substring(11);

            return value;
        }

        /// <summary>
        /// Drops fractions of a second, so 10:15:30.750 becomes 10:15:30 with the same Kind. A
        /// missing or unparsable value gives default(DateTime), which is returned unchanged.
        /// </summary>
        internal static DateTime dateTime(object dateTime)
        {
            var value = ConvertHelper.ParseDateTime(dateTime, default(DateTime));
            return value == default(DateTime) ? value : new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, value.Kind);
        }
    }
}
