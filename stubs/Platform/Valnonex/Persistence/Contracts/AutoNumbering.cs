// Stand-in for the application platform: the object numbering of a type (prefix and digits).
namespace Valnonex.Persistence.Contracts
{
    public class AutoNumbering
    {
        public string Prefix { get; set; }

        public int Digits { get; set; }
    }
}
