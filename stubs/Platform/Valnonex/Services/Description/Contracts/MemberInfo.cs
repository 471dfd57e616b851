// Stand-in for the application platform: the description of a contract member.
using Newtonsoft.Json.Linq;

namespace Valnonex.Services.Description.Contracts
{
    public class MemberInfo
    {
        public string Title { get; set; }
        public string Documentation { get; set; }
        public JToken Type { get; set; }
    }
}
