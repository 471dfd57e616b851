// Stand-in for the legacy service manager engine of the platform: visibility of knowledge base articles.
using System;

namespace talnerex.ServiceManager.Common
{
    public static class KBArticleHelper
    {
        /// <summary>
        /// The condition (over SVMKBArticleClassBase) of the articles a user may read. The stand-in has no
        /// article permissions: every article is visible to a known user, none to an unknown one.
        /// </summary>
        public static string GetKBArticleBasicWhereExpression(Guid userFragmentId) => userFragmentId == Guid.Empty ? "1=0" : "1=1";
    }
}
