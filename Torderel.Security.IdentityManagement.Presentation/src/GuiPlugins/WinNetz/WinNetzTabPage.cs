/*
 * Enumerates the tab pages one value can select.
 */
namespace Torderel.Security.IdentityManagement.Presentation.GuiPlugins.WinNetz {
    public enum WinNetzTabPage {
        
        /// <summary>
        /// First member, so it is zero and the enum's default value.
        /// </summary>
        Common,
        
        Groups,
        
        Mail,
    }
}
