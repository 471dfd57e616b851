using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Persistence.Contracts.ChangeSession
{
    /// <summary>The users' open change sessions of the solution builder.</summary>
    public interface ISolutionBuilderChangeSessionRepository
    {
        bool UserSessionExists(Guid userId);

        /// <summary>The user's open session (null when none is open).</summary>
        SolutionBuilderChangeSession GetUserSession(Guid userId);

        /// <summary>Opens a session for the user (replacing an open one).</summary>
        SolutionBuilderChangeSession CreateUserSession(Guid userId);

        /// <summary>Stores the session as the user's open session.</summary>
        void Update(Guid userId, SolutionBuilderChangeSession session);

        /// <summary>Closes the user's session.</summary>
        void Delete(Guid userId);

        /// <summary>The display strings of the objects (by the display expression of their type's main class), keyed by object ID.</summary>
        Dictionary<Guid, string> GetObjectsDisplayStrings(params SolutionBuilderObjectChange[] objects);

        /// <summary>A script that writes the current values of the fragments' changed attributes.</summary>
        string GenerateUpdateScriptForFragments(IEnumerable<SolutionBuilderFragmentChange> fragments);

        /// <summary>A script that deletes the fragments.</summary>
        string GenerateDeleteScriptForObjects(IEnumerable<SolutionBuilderFragmentChange> fragments);
    }
}
