// Stand-in for the application platform: how a message to the user is shown.
namespace Valnonex.BizLogic.Client
{
    public enum MessageType
    {
        None = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
    }
}
