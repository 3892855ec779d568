// Stand-in for Microsoft.WindowsMobile.PocketOutlook, the device's Pocket Outlook contacts store,
// which no registry serves. Only the members the program calls; the store is a list in memory
// for the life of the process, shared by every session.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class OutlookSession : IDisposable
    {
        private static readonly ContactFolder contacts = new ContactFolder();

        public ContactFolder Contacts
        {
            get { return contacts; }
        }

        /// <summary>
        /// Empty in this stub, so disposing a session leaves its contacts in place and usable; the
        /// real OutlookSession releases its hold on the Pocket Outlook store when disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ContactFolder
    {
        private readonly ContactCollection items = new ContactCollection();

        public ContactCollection Items
        {
            get { return items; }
        }
    }

    public class ContactCollection : Collection<Contact>
    {
        /// <summary>
        /// The index of the first contact whose property equals key, else -1.
        /// </summary>
        public int Find(PropertyDescriptor property, object key)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (Object.Equals(property.GetValue(this[i]), key)) return i;
            }
            return -1;
        }
    }

    public class Contact
    {
        private string fileAs;
        private Bitmap picture;

        /// <summary>
        /// Unset, it reads as the device files a new contact: "LastName, FirstName", or the one
        /// name that is set.
        /// </summary>
        public string FileAs
        {
            get
            {
                if (fileAs != null) return fileAs;
                if (String.IsNullOrEmpty(FirstName)) return LastName;
                if (String.IsNullOrEmpty(LastName)) return FirstName;
                return LastName + ", " + FirstName;
            }
            set { fileAs = value; }
        }

        public Bitmap Picture
        {
            get { return picture; }
        }

        public void SetPicture(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (Image image = Image.FromStream(stream))
            {
                picture = new Bitmap(image);
            }
        }

        public DateTime Anniversary { get; set; }
        public DateTime Birthday { get; set; }
        public string AccountName { get; set; }
        public string AssistantName { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string Body { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string Categories { get; set; }
        public string Children { get; set; }
        public string CompanyName { get; set; }
        public string CompanyTelephoneNumber { get; set; }
        public string CustomerId { get; set; }
        public string Department { get; set; }
        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }
        public string FirstName { get; set; }
        public string GovernmentId { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddressCountry { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string HomeAddressState { get; set; }
        public string HomeAddressStreet { get; set; }
        public string HomeFaxNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string IM1Address { get; set; }
        public string IM2Address { get; set; }
        public string IM3Address { get; set; }
        public string JobTitle { get; set; }
        public string LastName { get; set; }
        public string Manager { get; set; }
        public string MiddleName { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string Nickname { get; set; }
        public string OfficeLocation { get; set; }
        public string OtherAddressCity { get; set; }
        public string OtherAddressPostalCode { get; set; }
        public string OtherAddressState { get; set; }
        public string OtherAddressStreet { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string RingTone { get; set; }
        public string Spouse { get; set; }
        public string Suffix { get; set; }
        public string Title { get; set; }
        public string YomiCompanyName { get; set; }
        public string YomiFirstName { get; set; }
    }
}
