/*
 * Main window of the app: the Backup menu opens BackupForm, the Restore menu lets the user pick a
 * folder with the device folder browser and then opens RestoreForm on that folder, the picture
 * shows the About box, and Exit ends the application. The static product name and version feed
 * both the title bar and the About text. Each action lives in a do* method, and the event handlers
 * only forward to it, so menu items and buttons share one path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
using SmartPDA.Windows.Forms;

namespace velbeVia
{
	public class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// These are public static, so the title set in the constructor and the About box read the
        /// same values.
        /// </summary>
        public static string _version="1.0";
        public static string _author="Jane Sample";
        public static string _email="pda@contacts.example";
        public static string _productName="xmlContactBackup";
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.ComponentModel.IContainer components;

        public Form1()
		{
            //
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Replaces the designer's title with the product name and version, e.g.
            // "xmlContactBackup 1.0".
            this.Text = _productName + " " + _version;
		}

        private void doExit()
        {
            // Ends the message loop, which closes every open form, including any backup or restore
            // window still shown.
            System.Windows.Forms.Application.Exit();
        }

        private void doRestore()
        {
            string sFolder;
            SmartPDA.Windows.Forms.FolderBrowserDialog fbd = FolderBrowserDialogFactory.MakeFolderBrowserDialog();
            fbd.Text = "Source Folder";
            fbd.IconVisible = true;
            // Browsing starts at the device root "\".
            fbd.SelectedPath = @"\";
            fbd.IconNegative = false;
            fbd.ShowDialog();
            fbd.Dispose();
            // Any result other than OK, such as a cancel, leaves the main window as it is and
            // opens nothing.
            if (fbd.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                sFolder = fbd.SelectedPath;
                // RestoreForm reads the folder's list of XML files in its constructor, so the path
                // must be known before the form is built.
                RestoreForm rform = new RestoreForm(sFolder);
                rform.Show();
            }
        }

        private void doBackup()
        {
            // Shown modelessly, so the main window stays open behind it.
            BackupForm bform = new BackupForm();
            bform.Show();
        }

        private void btnBackup_Click(object sender, EventArgs e)
        {
            doBackup();
        }

        private void btnRestore_Click(object sender, EventArgs e)
        {
            doRestore();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            doExit();
        }

        private void btnAbout_Click(object sender, EventArgs e)
        {
            doAbout();
        }

        private void doAbout()
        {
            MessageBox.Show(_productName + "v. " + _version + "\n by " + _author + "\n " + _email, "About", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            doAbout();
        }

        private void Form1_Load(object sender, EventArgs e)
        {

        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            doBackup();
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            doRestore();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(40, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(161, 162);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(84, 180);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(72, 20);
            this.btnExit.TabIndex = 3;
            this.btnExit.Text = "Exit";
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Backup";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Restore";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Font = new System.Drawing.Font("Tahoma", 8F);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "xmlContactBackup";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
