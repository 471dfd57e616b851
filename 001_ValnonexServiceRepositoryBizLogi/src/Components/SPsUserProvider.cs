/*
 * Answers user questions from the SPS security and data layer: the current user's id from the
 * interactive principal, and a user's display name read under a system access scope.
 */
using System;
using Valnonex.Common;
using Valnonex.ServiceRepository.Contracts.Components;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Security;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class SpsUserProvider : IUserProvider
    {
        public const string SpsUserClassBase = "SpsUserClassBase";

        public Guid GetCurrentUser()
        {
            if (SpsPrincipal.Current != null && SpsPrincipal.Current.InteractivePrincipal != null)
                return SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID;

            // Without an interactive principal there is no user to report, so this throws rather
            // than returning an empty id.
            throw new InvalidOperationException("SpsPrincipal is null");
        }


        public string GetUserNameById(Guid userId)
        {
            using(new SystemDbAccesScope())
            {
                var userName = talnerex.SPS.DataLayer.DataReader.ClassReader.GetValue(SpsUserClassBase, userId, UserDisplayExpression);
                return ConvertHelper.ParseString(userName, null);
            }
        }

        public string UserDisplayExpression
        {
			// Fetched from schema metadata on each access.
			get { return talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassGetMetaInfo(SpsUserClassBase, "DisplayExpression"); }
        }
    }
}
