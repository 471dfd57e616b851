// Stand-in for the application platform: a described column computed by an ASQL expression.
namespace Valnonex.Persistence.Contracts
{
    public class QueryColumn : ColumnInfo
    {
        public string Expression { get; set; }

        public bool Keyword { get; set; }

        public bool IsInvisible { get; set; }
    }
}
