namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Generates UI and supplies display names.
    /// </summary>
    public interface IUiManager
    {
        /// <summary>
        /// Generation User Interface (Schema object Type and Ui page template)
        /// </summary>
        /// <param name="uiInfo">Generator information</param>
        /// <returns>Generated schema objects</returns>
        ObjectInfo[] GenerateUi(GenerateUiInfo uiInfo);

		/// <summary>
		/// Get schema dispaly names descriptions
		/// </summary>
		/// <returns>Table with descriptions</returns>
		UiDisplayNames GetDisplayNames();

    }
}
