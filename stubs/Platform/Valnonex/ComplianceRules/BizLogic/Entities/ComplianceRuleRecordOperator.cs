// Stand-in for the application platform (compliance rules): the comparison of a condition clause.
namespace Valnonex.ComplianceRules.BizLogic.Entities
{
    public enum ComplianceRuleRecordOperator
    {
        Equal = 0,
        NotEqual = 1,
        Less = 2,
        LessOrEqual = 3,
        Greater = 4,
        GreaterOrEqual = 5,
        Empty = 6,
        NotEmpty = 7,
        Contains = 8,
        NotContains = 9,
        In = 10
    }
}
