using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Program-code, text or script-language
    /// </summary>
    public enum LogTextKind
    {
        /// <summary>
        /// AnyText is zero and therefore the default value of this enum.
        /// </summary>
        [Description("Any Text")]
        AnyText = 0,

        [Description("HTML")]
        Html = 1,

        [Description("XML")]
        Xml = 2,

        [Description("SQL")]
        Sql = 3,

        [Description("ASQL")]
        Asql = 4,

        [Description("ASQL-XML")]
        AsqlXml = 5,

        [Description("JSON")]
        Json = 6,

        [Description("ModelScript")]
        ModelScript = 7,

        /// <summary>
        /// No member has the value 8. The numbering jumps from ModelScript at 7 to Java at 9.
        /// </summary>
        [Description("Java")]
        Java = 9,

        [Description("JavaScript")]
        JavaScript = 10,

        [Description("C#")]
        CSharp = 11,

        [Description("VB.NET")]
        VbDotNet = 12,

        [Description("PowerShell")]
        PowerShell = 13,

        [Description("PHP")]
        Php = 14,

        [Description("Typescript")]
        Typescript = 15,

        [Description("F#")]
        FSharp = 16,

        [Description("C++")]
        Cpp = 17,

        [Description("CSS")]
        Css = 18,

        [Description("Aspx")]
        Aspx = 19,

        /// <summary>
        /// No member has the value 20. After HtmlCode, the values 22 to 31 are also left
        /// unassigned.
        /// </summary>
        [Description("HTML code")]
        HtmlCode = 21,

        [Description("Workflow Instance-ID")]
        WorkflowInstanceId = 32,
        

        /// <summary>
        /// The values are explicit, so a new member needs an unused number. Changing an existing
        /// number changes which member a stored integer maps to.
        /// </summary>
        [Description("Any Code")]
        AnyCode = 98

    }
}
