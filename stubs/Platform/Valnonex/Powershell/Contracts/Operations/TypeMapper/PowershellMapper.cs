// Stand-in for the application platform.
using System;

namespace Valnonex.Powershell.Contracts.Operations.TypeMapper
{
    /// <summary>Maps a PowerShell type name to the type name of the service contracts.</summary>
    public class PowershellMapper
    {
        private readonly string _type;

        public PowershellMapper(string powershellType)
        {
            _type = (powershellType ?? string.Empty).Trim().TrimStart('[').TrimEnd(']').Trim();
            if (_type.StartsWith("System.", StringComparison.OrdinalIgnoreCase)) _type = _type.Substring(7);
        }

        /// <summary>No type, or void: the script returns nothing.</summary>
        public bool IsVoid() => _type.Length == 0 || _type.Equals("void", StringComparison.OrdinalIgnoreCase);

        /// <summary>The contract type: StringType, IntType, ... for simple types, System_Void for none, else the name with '_' for '.'.</summary>
        public string ContractType
        {
            get
            {
                if (IsVoid()) return "System_Void";
                switch (_type.ToLowerInvariant())
                {
                    case "string": return "StringType";
                    case "int": case "int32": case "int16": case "byte": return "IntType";
                    case "long": case "int64": return "LongType";
                    case "bool": case "boolean": case "switch": return "BoolType";
                    case "datetime": return "DateType";
                    case "guid": return "GuidType";
                    case "decimal": return "DecimalType";
                    case "double": case "float": case "single": return "FloatType";
                    default: return _type.Replace('.', '_');
                }
            }
        }
    }
}
