/*
 * Keeps one change session per user, found by the current user's ID in the repository, and turns
 * its recorded objects into zip archives. StartSession, IsSessionOpened and GetSessionInfo create
 * or read that record. ReleaseSession, Makediff and GetCurrentSchema pick objects and hand them to
 * Pack. Pack asks the export manager for XML of kept objects and for delete scripts of removed
 * ones, and adds a session.json list. Of these methods, only ReleaseSession deletes the session,
 * and only when PreserveChanges is false.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Entity;
using Valnonex.Pandora.Persistence.Contracts.ChangeSession;
using Valnonex.Hosting.Contracts;

namespace Valnonex.Pandora.BizLogic.ChangeSession
{
    /// <summary>
    /// The current user's change session of the solution builder: opened here, filled by the
    /// <see cref="SolutionBuilderChangeObserver"/> while objects are saved, and released as a zip
    /// archive of the changed objects (exported data, or delete scripts for removed objects).
    /// </summary>
    public class SolutionBuilderChangeSessionService : ISolutionBuilderChangeSession
    {
        private readonly ISolutionBuilderChangeSessionRepository _repository;
        private readonly IPandoraUserProfile _userProfile;
        private readonly IDependencyResolver _resolver;

        public SolutionBuilderChangeSessionService(ISolutionBuilderChangeSessionRepository repository, IPandoraUserProfile userProfile, IDependencyResolver resolver)
        {
            _repository = repository;
            _userProfile = userProfile;
            _resolver = resolver;
        }

        public Guid StartSession()
        {
            _repository.CreateUserSession(_userProfile.UserId);
            // The returned session ID is the user's ID, the same key every other method uses to
            // look the session up.
            return _userProfile.UserId;
        }

        public bool IsSessionOpened() => _repository.UserSessionExists(_userProfile.UserId);

        public SolutionBuilderChangesInfo GetSessionInfo()
        {
            var session = _repository.GetUserSession(_userProfile.UserId);
            if (session == null)
            {
                return null;
            }

            // A session whose Objects is null is read as having no objects, instead of failing.
            var objects = session.Objects ?? Array.Empty<SolutionBuilderObjectChange>();
            // Deleted objects are not sent to the display lookup. They, and any object the lookup
            // returns nothing for, fall back to the DisplayName stored with the change.
            var displayStrings = _repository.GetObjectsDisplayStrings(objects.Where(o => o.ChangeType != SolutionBuilderChangeType.Delete).ToArray());
            return new SolutionBuilderChangesInfo
            {
                Id = session.UserId,
                Objects = objects.Select(o => new SolutionBuilderChangedObjectInfo
                {
                    Id = o.Id,
                    EntityType = o.SchemaName,
                    DisplayString = displayStrings.TryGetValue(o.Id, out var display) ? display : o.DisplayName,
                    ChangeType = o.ChangeType.ToString(),
                }).ToArray(),
            };
        }

        public byte[] ReleaseSession(ReleaseSolutionBuilderChangesInfo info)
        {
            var session = _repository.GetUserSession(_userProfile.UserId)
                          ?? throw new PandoraException("ChangeSessionNotOpened", "No change session is open.");
            // A null or empty IncludeObjects keeps every object; otherwise only listed IDs are
            // kept. For example, IncludeObjects [A] over objects A and B packs only A.
            var objects = (session.Objects ?? Array.Empty<SolutionBuilderObjectChange>())
                .Where(o => info.IncludeObjects == null || info.IncludeObjects.Length == 0 || info.IncludeObjects.Contains(o.Id))
                .ToArray();
            // The version joins Major.Minor.Build, so 1, 2, 3 gives entry names such as
            // Changes_1.2.3.xml and Changes_1.2.3_delete.xml.
            var archive = Pack(objects, $"{info.Major}.{info.Minor}.{info.Build}", info.SplitFilesByEntity);
            // The archive is built before the session is deleted, so an exception while packing
            // leaves the session in the repository.
            if (!info.PreserveChanges)
            {
                _repository.Delete(_userProfile.UserId);
            }

            return archive;
        }

        /// <summary>The archive of the objects changed in the current session but not in the session given (JSON).</summary>
        public byte[] Makediff(string data)
        {
            // Null input is read as an empty JSON object. A session with no objects then makes
            // every current object part of the diff, packed under the version "diff".
            var other = JsonConvert.DeserializeObject<SolutionBuilderChangeSession>(data ?? "{}") ?? new SolutionBuilderChangeSession();
            var known = (other.Objects ?? Array.Empty<SolutionBuilderObjectChange>()).Select(o => o.Id).ToArray();
            var current = _repository.GetUserSession(_userProfile.UserId)?.Objects ?? Array.Empty<SolutionBuilderObjectChange>();
            return Pack(current.Where(o => !known.Contains(o.Id)).ToArray(), "diff", false);
        }

        /// <summary>The archive of the current data of the objects given.</summary>
        public byte[] GetCurrentSchema(Guid[] includeObjects)
        {
            // A null ID list keeps every object. Each object is rewritten as an Update, so a
            // deleted one is exported with its current data instead of getting a delete script.
            var current = (_repository.GetUserSession(_userProfile.UserId)?.Objects ?? Array.Empty<SolutionBuilderObjectChange>())
                .Where(o => includeObjects == null || includeObjects.Contains(o.Id))
                .Select(o => new SolutionBuilderObjectChange { Id = o.Id, SchemaName = o.SchemaName, ChangeType = SolutionBuilderChangeType.Update })
                .ToArray();
            return Pack(current, "current", false);
        }

        private byte[] Pack(SolutionBuilderObjectChange[] objects, string version, bool splitByEntity)
        {
            var exportManager = _resolver.Get<IExportManager>();
            using (var stream = new MemoryStream())
            {
                // leaveOpen is true so the stream is still usable after the zip is disposed. The
                // zip must be disposed before ToArray, or the archive bytes are incomplete.
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    // With splitting off, every object shares the key "Changes" and one file pair
                    // is written; with it on, each schema name gets its own pair.
                    foreach (var group in objects.GroupBy(o => splitByEntity ? o.SchemaName : "Changes"))
                    {
                        var exported = group.Where(o => o.ChangeType != SolutionBuilderChangeType.Delete)
                            .Select(o => new EntityObject { ObjectId = o.Id, TypeName = o.SchemaName }).ToArray();
                        var deleted = group.Where(o => o.ChangeType == SolutionBuilderChangeType.Delete)
                            .Select(o => new EntityObject { ObjectId = o.Id, TypeName = o.SchemaName }).ToArray();
                        if (exported.Length > 0)
                        {
                            Write(zip, $"{group.Key}_{version}.xml", exportManager.ExportXml(exported, ExportOptions.ObjectAndMnRelations, false));
                        }

                        if (deleted.Length > 0)
                        {
                            Write(zip, $"{group.Key}_{version}_delete.xml", exportManager.MakeDelete(deleted));
                        }
                    }

                    // session.json lists every packed object, deleted ones included, even when no
                    // XML entry was written for a group.
                    Write(zip, "session.json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(objects, Formatting.Indented)));
                }

                return stream.ToArray();
            }
        }

        private static void Write(ZipArchive zip, string name, byte[] content)
        {
            using (var entry = zip.CreateEntry(name).Open())
            {
                entry.Write(content, 0, content.Length);
            }
        }
    }
}
