// Stand-in for SmartPDA.Windows.Forms, an outside folder dialog for the device that no registry
// serves. Only the members the program calls; ShowDialog hands on to the Windows Forms
// FolderBrowserDialog.
using System;
using System.Windows.Forms;

namespace SmartPDA.Windows.Forms
{
    public class FolderBrowserDialog : IDisposable
    {
        public string Text { get; set; }
        public bool IconVisible { get; set; }
        public bool IconNegative { get; set; }
        public string SelectedPath { get; set; }
        /// <summary>
        /// The result of the last ShowDialog; like SelectedPath, it outlasts Dispose.
        /// </summary>
        public DialogResult DialogResult { get; private set; }

        public DialogResult ShowDialog()
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = this.Text;
                dialog.SelectedPath = this.SelectedPath;
                this.DialogResult = dialog.ShowDialog();
                this.SelectedPath = dialog.SelectedPath;
            }
            return this.DialogResult;
        }

        public void Dispose()
        {
        }
    }

    public static class FolderBrowserDialogFactory
    {
        public static FolderBrowserDialog MakeFolderBrowserDialog()
        {
            return new FolderBrowserDialog();
        }
    }
}
