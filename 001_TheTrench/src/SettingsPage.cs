using System.Windows.Forms;
using Callavio;

namespace The_Trench
{
    /// <summary>
    /// Shows the engine's settings for editing; closing the page saves them and resumes the game.
    /// </summary>
    public class SettingsPage : Form
    {
        public SettingsPage()
        {
            Text = "Settings";
            PropertyGrid grid = new PropertyGrid();
            grid.Dock = DockStyle.Fill;
            grid.SelectedObject = Callavio.Properties.Settings.Default;
            Controls.Add(grid);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Callavio.Properties.Settings.Default.Save();
            GameManager.Paused = false;
            base.OnFormClosed(e);
        }
    }
}
