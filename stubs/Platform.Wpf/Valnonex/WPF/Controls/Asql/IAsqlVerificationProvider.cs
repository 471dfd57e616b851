// Stand-in for the platform's WPF controls (Valnonex.WPF.Controls).
namespace Valnonex.WPF.Controls.Asql
{
    /// <summary>Checks ASQL text; null when it is valid, else the message.</summary>
    public interface IAsqlVerificationProvider
    {
        string Verify(string text);
    }
}
