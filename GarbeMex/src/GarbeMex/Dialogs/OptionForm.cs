using System.Windows.Forms;
using WUL.Localization;

namespace GarbeMex.Dialogs
{
    /// <summary>The program's options that a dialog can send the user to: here, the folder downloads are saved to.</summary>
    public static class OptionForm
    {
        /// <summary>Lets the user pick another download folder; true when one was chosen.</summary>
        public static bool Execute(IWin32Window owner, bool downloadFolder)
        {
            AppSettings.PathSettings pathSettings = AppSettings.Instance.GetPathSettings();
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = ML.GetText("INF_SelectDownloadFolder", "Choose the folder downloads are saved to");
                // The dialog opens at the current download folder.
                dialog.SelectedPath = pathSettings.GetDownloadedSavePath();
                // Cancelling returns false and leaves the saved folder unchanged.
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                {
                    return false;
                }
                pathSettings.SetDownloadedSavePath(dialog.SelectedPath);
                return true;
            }
        }
    }
}
