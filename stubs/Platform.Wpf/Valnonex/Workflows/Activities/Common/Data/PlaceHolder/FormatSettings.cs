// Stand-in for the application platform.
namespace Valnonex.Workflows.Activities.Common.Data.PlaceHolder
{
    public class FormatSettings
    {
    }
}
