/*
 * HTTP request methods defined as named static instances of an Enumeration-derived class, each
 * pairing an integer value with the method name as it is written in a request.
 */
namespace Valnonex.CUSTUtility.Core {
    public class HttpProtocolVerb : Enumeration {
        /// <summary>
        /// displayName is optional and is passed to the base together with a fixed false flag,
        /// while value and name pass through unchanged.
        /// </summary>
        public HttpProtocolVerb(int value, string name, string displayName = null)
            : base(value, name, displayName, false) {
        }
        public static HttpProtocolVerb Get = new HttpProtocolVerb(0, "GET");
        /// <summary>
        /// Head carries value 4 although it is declared second, so code relying on values must not
        /// assume they follow declaration order.
        /// </summary>
        public static HttpProtocolVerb Head = new HttpProtocolVerb(4, "HEAD");
        public static HttpProtocolVerb Post = new HttpProtocolVerb(1, "POST");
        public static HttpProtocolVerb Put = new HttpProtocolVerb(2, "PUT");
        public static HttpProtocolVerb Delete = new HttpProtocolVerb(3, "DELETE");
        public static HttpProtocolVerb Trace = new HttpProtocolVerb(5, "TRACE");
        public static HttpProtocolVerb Options = new HttpProtocolVerb(6, "OPTIONS");
        public static HttpProtocolVerb Patch = new HttpProtocolVerb(7, "PATCH");
        public static HttpProtocolVerb Purge = new HttpProtocolVerb(8, "PURGE");
        public static HttpProtocolVerb Copy = new HttpProtocolVerb(9, "COPY");
        public static HttpProtocolVerb Link = new HttpProtocolVerb(10, "LINK");
        public static HttpProtocolVerb Unlink = new HttpProtocolVerb(11, "UNLINK");
        public static HttpProtocolVerb Lock = new HttpProtocolVerb(12, "LOCK");
        public static HttpProtocolVerb Unlock = new HttpProtocolVerb(13, "UNLOCK");
        public static HttpProtocolVerb PropertyFind = new HttpProtocolVerb(14, "PROPFIND");
        public static HttpProtocolVerb View = new HttpProtocolVerb(15, "VIEW");
    }
}
