/*
 * Builds the query string for a workflow studio URL from optional settings. Each property is added
 * under its own key only when it has a value: a non-empty string, a non-empty GUID or a true flag.
 * The result starts with a question mark, or is empty when nothing is set, so it can be appended
 * directly to a base URL.
 */
using System;
using System.Web;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    internal class WorkflowStudioUrlParams
    {
        public string Server { get; set; }
        public string ServiceAccount { get; set; }
        public string UserName { get; set; }
        public bool IsDebug { get; set; }
        public String Culture { get; set; }
        public Guid WorkflowId { get; set; }
        public Guid WorkflowInstanceId { get; set; }
        public String LicensedFor { get; set; }
        public bool TokenBased { get; set; }
        public bool M42Accounts { get; set; }
        public String ClientId { get; set; }
        public String Scope { get; set; }
        public String RedirectUrl { get; set; }
        public String Scheme { get; set; }
        public String TokenId { get; set; }

        public override string ToString()
        {
            // Parsing an empty string yields an empty collection whose ToString URL-encodes keys
            // and values and joins the pairs with ampersands.
            var querystring = HttpUtility.ParseQueryString(string.Empty);
            if (!string.IsNullOrEmpty(Scheme))
            {
                querystring.Add("scheme", Scheme);
            }
            if (!string.IsNullOrEmpty(Server))
            {
                querystring.Add("servername", Server);
            }
            if (!string.IsNullOrEmpty(LicensedFor))
            {
                // Keys use mixed casing, such as LicensedFor, IsDebug and workflowInstanceId,
                // exactly as written here, and a reader of the query must match them.
                querystring.Add("LicensedFor", LicensedFor);
            }
            if (!string.IsNullOrEmpty(ServiceAccount))
            {
                // ServiceAccount is sent under the key identity, not under a key named after the
                // property.
                querystring.Add("identity", ServiceAccount);
            }
            if (!String.IsNullOrEmpty(UserName))
            {
                querystring.Add("username", UserName);
            }
            if (!string.IsNullOrEmpty(Culture))
            {
                querystring.Add("culture", Culture);
            }
            if (WorkflowId != Guid.Empty)
            {
                // GUIDs are written in the default hyphenated form, such as
                // 3f2504e0-4f89-11d3-9a0c-0305e82c3301.
                querystring.Add("workflowid", WorkflowId.ToString());
            }
            if (WorkflowInstanceId != Guid.Empty)
            {
                querystring.Add("workflowInstanceId", WorkflowInstanceId.ToString());
            }
            // Flags are added only when true, so their value is always the text True; a false flag
            // shows as a missing key.
            if (IsDebug)
            {
                querystring.Add("IsDebug", IsDebug.ToString());
            }
            if (!string.IsNullOrEmpty(Scope))
            {
                querystring.Add("scope", Scope);
            }
            if (!string.IsNullOrEmpty(ClientId))
            {
                querystring.Add("clientId", ClientId);
            }
            if (!string.IsNullOrEmpty(RedirectUrl))
            {
                querystring.Add("redirectUrl", RedirectUrl);
            }
            if (TokenBased)
            {
                querystring.Add("tokenBased", TokenBased.ToString());
            }
            if (M42Accounts)
            {
                querystring.Add("m42accounts", M42Accounts.ToString());
            }
            if (!string.IsNullOrEmpty(TokenId))
            {
                querystring.Add("tokenId", TokenId);
            }

            // With only Server set to srv1 and IsDebug true, the result is
            // ?servername=srv1&IsDebug=True; the key order follows the Add calls above.
            return querystring.Count > 0 ? $"?{querystring}" : string.Empty;
        }
    }
}
