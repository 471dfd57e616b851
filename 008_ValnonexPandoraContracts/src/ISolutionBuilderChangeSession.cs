using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// A change session: it is started, queried and released, and the release returns diff data.
    /// </summary>
    public interface ISolutionBuilderChangeSession
    {
        /// <summary>
        /// Start a change session
        /// </summary>
        /// <returns>Change Session id</returns>
        Guid StartSession();
        /// <summary>
        /// Verify session opened
        /// </summary>
        /// <returns></returns>
        bool IsSessionOpened();
        /// <summary>
        /// Returns current session info
        /// </summary>
        /// <returns></returns>
        SolutionBuilderChangesInfo GetSessionInfo();
        /// <summary>
        /// Release session - called from SB
        /// </summary>
        /// <param name="info"></param>
        /// <returns>makediff data</returns>
        byte[] ReleaseSession(ReleaseSolutionBuilderChangesInfo info);

        /// <summary>
        /// Makediff has to be exposed for SB
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        byte[] Makediff(string data);
        /// <summary>
        /// Returns the schema
        /// </summary>
        /// <param name="includeObjects">can be null</param>
        /// <returns></returns>
        byte[] GetCurrentSchema(Guid[] includeObjects);
    }
}
