// Stand-in for the application platform: a secret (password) carried between platform services.
namespace talnerex.SPS.Security
{
    public class SecureData
    {
        public SecureData(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => "********";
    }
}
