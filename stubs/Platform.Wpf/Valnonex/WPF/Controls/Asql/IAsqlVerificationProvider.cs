// Stand-in for the application platform.
namespace Valnonex.WPF.Controls.Asql
{
    public interface IAsqlVerificationProvider
    {
    }
}
