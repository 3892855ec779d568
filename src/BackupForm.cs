using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using Microsoft.WindowsMobile.PocketOutlook;
using SmartPDA.Windows.Forms;
using System.Xml;

namespace velbeVia
{
    /// <summary>
    /// Lists the contacts of the Pocket Outlook store as checkable items and writes the checked
    /// ones to a folder, one .xml file each plus a .jpg for a picture, as RestoreForm reads them.
    /// </summary>
    public class BackupForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.Button btnSelect;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.ComponentModel.IContainer components;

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
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.listView1 = new System.Windows.Forms.ListView();
            this.btnSelect = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.CheckBoxes = true;
            this.listView1.Location = new System.Drawing.Point(4, 3);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(233, 206);
            this.listView1.TabIndex = 10;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // btnSelect
            // 
            this.btnSelect.Location = new System.Drawing.Point(4, 215);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(91, 20);
            this.btnSelect.TabIndex = 11;
            this.btnSelect.Text = "Select All";
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(164, 215);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(72, 20);
            this.btnStart.TabIndex = 12;
            this.btnStart.Text = "Start";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(4, 242);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(232, 20);
            // 
            // BackupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Font = new System.Drawing.Font("Tahoma", 8F);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.listView1);
            this.Menu = this.mainMenu1;
            this.Name = "BackupForm";
            this.Text = "Backup";
            this.ResumeLayout(false);

        }

        #endregion


        /// <summary>
        /// True while the next Select All click will check every item; it flips after each click.
        /// </summary>
        private bool selectMode = true;
        public BackupForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            int width = this.Width;
            // As in RestoreForm, the first column only carries the check box and the name is
            // SubItems[1]. Each item keeps its contact in Tag.
            listView1.Columns.Add("  ", -1, HorizontalAlignment.Left);
            listView1.Columns.Add("Contact Name", width, HorizontalAlignment.Left);
            using (OutlookSession mySession = new OutlookSession())
            {
                foreach (Contact contact in mySession.Contacts.Items)
                {
                    ListViewItem lvItem = new ListViewItem();
                    lvItem.SubItems.Add(contact.FileAs);
                    lvItem.Tag = contact;
                    this.listView1.Items.Add(lvItem);
                }
                progressBar1.Maximum = mySession.Contacts.Items.Count;
            }
        }

        /// <summary>
        /// Checks or unchecks all items according to selectMode, then sets the caption to the
        /// opposite action.
        /// </summary>
        private void btnSelect_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem lvItem in listView1.Items)
            {
                lvItem.Checked = selectMode;
            }
            if (selectMode)
                btnSelect.Text = "Deselect All";
            else
                btnSelect.Text = "Select All";
            selectMode = !selectMode;
        }

        /// <summary>
        /// Asks for a destination folder, starting at the root, and backs up only when the dialog
        /// ends with OK.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            SmartPDA.Windows.Forms.FolderBrowserDialog fbd = FolderBrowserDialogFactory.MakeFolderBrowserDialog();
            fbd.Text = "Destination Folder";
            fbd.IconVisible = true;
            fbd.SelectedPath = @"\";
            fbd.IconNegative = false;
            fbd.ShowDialog();
            fbd.Dispose();
            if (fbd.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                doBackup(fbd.SelectedPath);
            }
        }

        /// <summary>
        /// Writes each checked contact to the folder. A failing write is reported and the loop
        /// goes on with the next item.
        /// </summary>
        private void doBackup(string destFolder)
        {
            int n = 0;
            int saved = 0;
            // The root "\" becomes an empty string, as in RestoreForm, so paths are "\name.xml".
            if (destFolder.Equals("\\")) destFolder = "";
            foreach (ListViewItem lvItem in listView1.Items)
            {
                progressBar1.Value = ++n;
                if (lvItem.Checked)
                {
                    try
                    {
                        writeXmlContact((Contact)lvItem.Tag, destFolder);
                        saved++;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString(), "Exception");
                    }
                }
            }
            MessageBox.Show("Backup completed.\n" + saved + " contacts saved.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            progressBar1.Value = 0;
        }

        /// <summary>
        /// Writes FileAs + ".xml" in the form RestoreForm.parseXmlContact reads: an element for
        /// each non-empty text property, Day, Month and Year inside Anniversary and Birthday, and
        /// a Picture element naming FileAs + ".jpg", saved beside it, when the contact has a
        /// picture. FileAs itself is left out: the device files the restored contact by its names.
        /// </summary>
        private void writeXmlContact(Contact contact, string destFolder)
        {
            string name = destFolder + "\\" + contact.FileAs;
            using (XmlTextWriter writer = new XmlTextWriter(name + ".xml", System.Text.Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("Contact");
                foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(typeof(Contact)))
                {
                    object value = descriptor.GetValue(contact);
                    if (value is DateTime)
                    {
                        DateTime date = (DateTime)value;
                        writer.WriteStartElement(descriptor.Name);
                        writer.WriteElementString("Day", date.Day.ToString());
                        writer.WriteElementString("Month", date.Month.ToString());
                        writer.WriteElementString("Year", date.Year.ToString());
                        writer.WriteEndElement();
                    }
                    else if (value is string && ((string)value).Length > 0 && !descriptor.Name.Equals("FileAs"))
                    {
                        writer.WriteElementString(descriptor.Name, (string)value);
                    }
                }
                if (contact.Picture != null)
                {
                    writer.WriteElementString("Picture", contact.FileAs + ".jpg");
                    using (FileStream stream = new FileStream(name + ".jpg", FileMode.Create))
                    {
                        contact.Picture.Save(stream, ImageFormat.Jpeg);
                    }
                }
                writer.WriteEndElement();
            }
        }
    }
}
