/*
 * Restores contacts from a folder of per-contact XML files into the device's Outlook contact
 * store. The constructor lists every *.xml file in the folder as a checkable row and keeps each
 * name with its trailing dot, so the .xml and .jpg paths can be rebuilt by appending an extension.
 * Select All toggles all the checks. Start opens an Outlook session, parses each checked file with
 * parseXmlContact, settles clashes by FileAs and adds the contact, advancing the progress bar for
 * every row. sourceFolder is set once in the constructor and is shared by all these steps.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using Microsoft.WindowsMobile.PocketOutlook;
using System.Xml;

namespace velbeVia
{
    public class RestoreForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.Button btnSelect;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.CheckBox checkBox1;
        /// <summary>
        /// Holds the folder passed to the constructor. The root "\" is stored as an empty string,
        /// so every later sourceFolder + "\\" + name gives a single leading backslash: "\Ann.xml"
        /// rather than "\\Ann.xml".
        /// </summary>
        private string sourceFolder;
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
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.CheckBoxes = true;
            this.listView1.Location = new System.Drawing.Point(4, 3);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(233, 180);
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
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(4, 189);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(232, 20);
            this.checkBox1.TabIndex = 13;
            this.checkBox1.Text = "Overwrite existing contacts";
            // 
            // RestoreForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Font = new System.Drawing.Font("Tahoma", 8F);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.listView1);
            this.Menu = this.mainMenu1;
            this.Name = "RestoreForm";
            this.Text = "Restore";
            this.ResumeLayout(false);

        }

        #endregion


        /// <summary>
        /// True when the next Select All click should check every row; it is flipped after each
        /// click.
        /// </summary>
        private bool selectMode = true;
        public RestoreForm(string sFolder)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            sourceFolder = sFolder;
            // The form's width is used for the name column, so the column spans the whole view.
            int width = this.Width;
            // The first column has an empty header and shows only each row's check box. The item's
            // own text stays empty, and the contact name goes into the second column.
            listView1.Columns.Add("  ", -1, HorizontalAlignment.Left);
            listView1.Columns.Add("Contact Name", width, HorizontalAlignment.Left);

            // GetFiles runs before the root is mapped to an empty string, so the root is still
            // searched as "\".
            string[] paths = Directory.GetFiles(sourceFolder, "*.xml");
            if (sourceFolder.Equals("\\")) sourceFolder = "";
            foreach (string path in paths)
            {
                ListViewItem lvItem = new ListViewItem();
                // Worked example: with sourceFolder "\Backup" and path "\Backup\Ann Lee.xml", this
                // leaves "\Ann Lee.xml". LastIndexOf(".") is 8, so Substring(1, 8) gives "Ann
                // Lee." with the dot kept; Start and parseXmlContact later extend it to "Ann
                // Lee.xml" and "Ann Lee.jpg".
                string s = path.Substring(sourceFolder.Length);
                s = s.Substring(1, s.LastIndexOf("."));
                // SubItems.Add appends after the item's own empty text, so the name lands at index
                // 1, which btnStart_Click reads back as SubItems[1].
                lvItem.SubItems.Add(s);
                this.listView1.Items.Add(lvItem);
            }
            // The bar gets one step per listed file, because btnStart_Click advances it for every
            // row, checked or not.
            progressBar1.Maximum = paths.Length;
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            // Every row is set to the current mode, so a partly checked list becomes all checked
            // or all unchecked.
            foreach (ListViewItem lvItem in listView1.Items)
            {
                lvItem.Checked = selectMode;
            }
            if (selectMode)
                btnSelect.Text = "Deselect All";
            else
                btnSelect.Text = "Select All";
            // The flag is toggled after the label is updated, so the label always names what the
            // next click will do.
            selectMode = !selectMode;
        }

        /**
         * Start restore.
         */
        private void btnStart_Click(object sender, EventArgs e)
        {
            // Each checked item is parsed and added. A contact with the same FileAs is replaced at
            // once when the overwrite box is ticked, otherwise only after a Yes in a prompt. n
            // counts every item for the progress bar, selected only the contacts added.
            int n=0;
            int selected = 0;
            // The check box is read once before the loop, and that value applies to every clash in
            // this run.
            bool overwriteMode = this.checkBox1.Checked;
            // The FileAs property descriptor drives Find below, which looks for an existing
            // contact whose FileAs equals the parsed contact's.
            PropertyDescriptorCollection propertyDescriptors = TypeDescriptor.GetProperties(typeof(Contact));
            PropertyDescriptor descriptor = propertyDescriptors["FileAs"];

            // create an Outlook session.
            using (OutlookSession mySession = new OutlookSession())
            {
                // The session wraps the whole loop, and the using block disposes it even on the
                // early Cancel return or when a parse error escapes.
                foreach (ListViewItem lvItem in listView1.Items)
                {
                    // Example: with 5 files of which 2 are checked, the bar still reaches its
                    // maximum of 5.
                    progressBar1.Value = ++n;
                    if (lvItem.Checked)
                    {
                        // Rebuilds the path from the stored name, which already ends in a dot. For
                        // the root folder, "" + "\" + "Ann." + "xml" gives "\Ann.xml".
                        string path = sourceFolder + "\\" + lvItem.SubItems[1].Text + "xml";
                        XmlTextReader reader = new XmlTextReader(path);
                        // With no resolver set, the reader does not fetch external resources that
                        // the file refers to, such as an external DTD.
                        reader.XmlResolver = null;
                        // Parse errors, such as a non-numeric date part, are thrown here outside
                        // the try around Add and end the whole loop; the file is closed either way.
                        Contact nc;
                        try
                        {
                            nc = this.parseXmlContact(reader, this.sourceFolder,lvItem.SubItems[1].Text);
                        }
                        finally
                        {
                            reader.Close();
                        }
                        string fileAs = nc.FileAs;
                        // Find returns a negative index when no contact has this FileAs, and the
                        // parsed contact is then simply added.
                        int idx = mySession.Contacts.Items.Find(descriptor, fileAs);
                        if (idx >= 0)
                        {
                            if (overwriteMode)
                            {
                                // With overwrite ticked, the existing entry is removed without
                                // asking.
                                mySession.Contacts.Items.RemoveAt(idx);
                            }
                            else
                            {
                                // Asks once for each clash; Yes falls through to remove the
                                // existing entry and add the new one.
                                DialogResult res = MessageBox.Show("Overwrite contact " + fileAs, "Info..", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                // No skips this contact.
                                if (res == DialogResult.No) continue;
                                if (res == DialogResult.Cancel)
                                {
                                    MessageBox.Show("Operation aborted.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                                    // Returns at once. Contacts already added stay in the store,
                                    // no summary is shown and the progress bar keeps its position.
                                    return;
                                }
                                mySession.Contacts.Items.RemoveAt(idx);
                            }
                        }
                        try
                        {
                            // If Add fails, the error is shown in a message box and the loop moves
                            // on to the next row.
                            mySession.Contacts.Items.Add(nc);
                            selected++;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.ToString(), "Exception");
                        }
                    }
                }
                // selected counts only the contacts added, not declined ones or failed adds.
                MessageBox.Show("Restore completed.\n"+selected + " contacts restored.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                // The bar is reset only after a run that finishes; the Cancel path skips this.
                progressBar1.Value=0;
            }
        }

        /// <summary>
        /// Reads one contact file into a new Contact in a single forward pass. intVal holds the
        /// text of the latest text node. When an end tag follows, that tag's name picks the Contact
        /// property to set, and intVal is cleared so the value is used only once. End tags with
        /// names not listed here set nothing. sourceFolder and itemName are used only to build the
        /// picture path.
        /// </summary>
        private Contact parseXmlContact(XmlTextReader reader, string sourceFolder, string itemName)
        {
            Contact nc = new Contact();
            // Whitespace-only nodes are skipped, so the loop sees only elements, text and end
            // tags.
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // Positions the reader on the root element; Read then steps into its children.
            reader.MoveToContent();
            string intVal = null;
            string day = null;
            string month = null;
            string year = null;

            // Example: for <FirstName>Ann</FirstName>, the text node sets intVal to "Ann", and the
            // FirstName end tag copies it into nc.FirstName and clears intVal.
            while (reader.Read())
            {
                string n = reader.Name;
                if (reader.NodeType == XmlNodeType.Text)
                {
                    intVal = reader.Value;
                }
                else if (reader.NodeType == XmlNodeType.EndElement&&intVal!=null)
                {
                    if (n.Equals("FirstName"))
                    {
                        nc.FirstName = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("LastName"))
                    {
                        nc.LastName = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("JobTitle"))
                    {
                        nc.JobTitle = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("MobileTelephoneNumber"))
                    {
                        nc.MobileTelephoneNumber = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("AccountName"))
                    {
                        nc.AccountName = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("AssistantName"))
                    {
                        nc.AssistantName = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("AssistantTelephoneNumber"))
                    {
                        nc.AssistantTelephoneNumber = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("Body"))
                    {
                        nc.Body = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("Business2TelephoneNumber"))
                    {
                        nc.Business2TelephoneNumber = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("BusinessAddressCity"))
                    {
                        nc.BusinessAddressCity = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("BusinessAddressCountry"))
                    {
                        nc.BusinessAddressCountry = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("BusinessAddressPostalCode"))
                    {
                        nc.BusinessAddressPostalCode = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("BusinessAddressState"))
                    {
                        nc.BusinessAddressState = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("BusinessAddressStreet"))
                    {
                        nc.BusinessAddressStreet = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("BusinessFaxNumber"))
                    {
                        nc.BusinessFaxNumber = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("BusinessTelephoneNumber"))
                    {
                        nc.BusinessTelephoneNumber = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("CarTelephoneNumber"))
                    {
                        nc.CarTelephoneNumber = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("Categories"))
                    {
                        nc.Categories = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("Children"))
                    {
                        nc.Children = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("CompanyName"))
                    {
                        nc.CompanyName = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("CompanyTelephoneNumber"))
                    {
                        nc.CompanyTelephoneNumber = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("CustomerId"))
                    {
                        nc.CustomerId = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("Department"))
                    {
                        nc.Department = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("Email1Address"))
                    {
                        nc.Email1Address = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("Email2Address"))
                    {
                        nc.Email2Address = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("Email3Address"))
                    {
                        nc.Email3Address = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("GovernmentId"))
                    {
                        nc.GovernmentId = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("Home2TelephoneNumber"))
                    {
                        nc.Home2TelephoneNumber = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("HomeAddressCity"))
                    {
                        nc.HomeAddressCity = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("HomeAddressCountry"))
                    {
                        nc.HomeAddressCountry = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("HomeAddressPostalCode"))
                    {
                        nc.HomeAddressPostalCode = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("HomeAddressState"))
                    {
                        nc.HomeAddressState = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("HomeAddressStreet"))
                    {
                        nc.HomeAddressStreet = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("HomeFaxNumber"))
                    {
                        nc.HomeFaxNumber = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("HomeTelephoneNumber"))
                    {
                        nc.HomeTelephoneNumber = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("IM1Address"))
                    {
                        nc.IM1Address = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("IM2Address"))
                    {
                        nc.IM2Address = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("IM3Address"))
                    {
                        nc.IM3Address = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("Manager"))
                    {
                        nc.Manager = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("MiddleName"))
                    {
                        nc.MiddleName = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("Nickname"))
                    {
                        nc.Nickname = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("OfficeLocation"))
                    {
                        nc.OfficeLocation = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("OtherAddressCity"))
                    {
                        nc.OtherAddressCity = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("OtherAddressPostalCode"))
                    {
                        nc.OtherAddressPostalCode = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("OtherAddressState"))
                    {
                        nc.OtherAddressState = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("OtherAddressStreet"))
                    {
                        nc.OtherAddressStreet = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("RadioTelephoneNumber"))
                    {
                        nc.RadioTelephoneNumber = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("RingTone"))
                    {
                        nc.RingTone = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("Spouse"))
                    {
                        nc.Spouse = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("Suffix"))
                    {
                        nc.Suffix = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("Title"))
                    {
                        nc.Title = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("YomiCompanyName"))
                    {
                        nc.YomiCompanyName = intVal;
                        intVal = null;
                    }
                    else if (n.Equals("YomiFirstName"))
                    {
                        nc.YomiFirstName = intVal;
                        intVal = null;
                    }
                    else
                    {
                        // Picture's text must be present to reach this branch, but its value is
                        // not read. The image is loaded from the .jpg beside the XML file with the
                        // same name, e.g. "\Backup\Ann Lee.jpg".
                        if (n.Equals("Picture"))
                        {
                            nc.SetPicture(sourceFolder+"\\"+itemName+"jpg");
                        }
                        // Date parts are kept as strings until the enclosing Anniversary or
                        // Birthday element closes.
                        if (n.Equals("Day"))
                        {
                            day = intVal;
                            intVal = null;
                        }
                        else if (n.Equals("Month"))
                        {
                            month = intVal;
                            intVal = null;
                        }
                        else if (n.Equals("Year"))
                        {
                            year = intVal;
                            intVal = null;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement&&intVal==null)
                {
                    // Worked example:
                    // <Birthday><Day>5</Day><Month>3</Month><Year>1980</Year></Birthday> stores
                    // "5", "3" and "1980". At </Birthday> all three are set, 1980 passes the year
                    // check, and Birthday becomes 5 March 1980.
                    if (day != null && month != null && year != null)
                    {
                        Int16 iyear = Int16.Parse(year);
                        // A year before 1901 leaves the date unset.
                        if (iyear >= 1901)
                        {
                            if (n.Equals("Anniversary"))
                            {
                                nc.Anniversary = new DateTime(iyear, Int16.Parse(month), Int16.Parse(day));
                            }
                            else if (n.Equals("Birthday"))
                            {
                                nc.Birthday = new DateTime(iyear, Int16.Parse(month), Int16.Parse(day));
                            }
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    // An opening Anniversary or Birthday clears the stored parts, so one date's
                    // parts never complete the other; a Birthday missing its Year will not reuse
                    // the Anniversary's year.
                    if (n.Equals("Anniversary"))
                    {
                        day = null;
                        month = null;
                        year = null;
                        intVal = null;
                    }
                    if (n.Equals("Birthday"))
                    {
                        day = null;
                        month = null;
                        year = null;
                        intVal = null;
                    }
                }
            }
            return nc;
        }

        /// <summary>
        /// Copies eight properties from src to dest: account name, FileAs, first and last name,
        /// assistant name and number, birthday and body. Every other property of dest keeps its
        /// value.
        /// </summary>
        private void copyContact(Contact src, Contact dest)
        {
            dest.AccountName=src.AccountName;
            dest.FileAs=src.FileAs;
            dest.FirstName=src.FirstName;
            dest.LastName=src.LastName;
            dest.AssistantName = src.AssistantName;
            dest.AssistantTelephoneNumber = src.AssistantTelephoneNumber;
            dest.Birthday = src.Birthday;
            dest.Body = src.Body;
        }
    }
}
