/*
 * Runs the main, backup and restore forms on the real message loop against the stub contact store
 * and a scratch folder. Each test empties the shared store, builds contacts or .xml files, drives
 * the forms by clicking their buttons, and checks the store, the files and the captions of the
 * boxes that opened. Answer handles every modal box: a timer clicks the wanted button while the
 * action blocks. Restore, Names, Click and Call reach controls and private methods by name, so
 * renaming a control or a method breaks these tests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
using Xunit;

// The forms share one contacts store and one display: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace velbeVia.Tests
{
    public class FormTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own random temp folder,
        /// and Dispose deletes it with all its files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// The stub keeps one static folder, so this is the same collection the forms read and
        /// write through their own sessions.
        /// </summary>
        private readonly ContactCollection store = new OutlookSession().Contacts.Items;

        public FormTests()
        {
            Directory.CreateDirectory(folder);
            // Clearing here means each test starts with no contacts, whatever an earlier test
            // added.
            store.Clear();
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void StartOpensTheMainWindowWithItsMenu()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                Assert.Equal("xmlContactBackup 1.0", form.Text);
                Assert.Equal(new[] { "Backup", "Restore" }, form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
            }
        }

        [Fact]
        public void TappingTheLogoShowsAbout()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                Control logo = form.Controls.Find("pictureBox1", true)[0];
                // OnClick is protected, so reflection raises the Click event as a tap on the logo
                // would; the About box that opens is answered with OK.
                MethodInfo onClick = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.Equal(new[] { "About" }, Answer(() => onClick.Invoke(logo, new object[] { EventArgs.Empty }), "OK"));
            }
        }

        [Fact]
        public void ExitEndsTheMessageLoop()
        {
            Form1 form = new Form1();
            bool timedOut = false;
            // Both timers tick inside Application.Run. The click timer presses Exit after 200 ms.
            // If Exit fails to close the form, the guard closes it after 10 s and sets timedOut,
            // so the test fails instead of hanging.
            Timer click = new Timer { Interval = 200 };
            click.Tick += delegate { click.Stop(); Click(form, "btnExit"); };
            Timer guard = new Timer { Interval = 10000 };
            guard.Tick += delegate { guard.Stop(); timedOut = true; form.Close(); };
            click.Start();
            guard.Start();
            Application.Run(form);
            click.Dispose();
            guard.Dispose();
            Assert.False(timedOut);
        }

        [Fact]
        public void RestoreAddsTheCheckedFilesToTheStore()
        {
            File.WriteAllText(Path.Combine(folder, "Ann.xml"), "<Contact><FirstName>Ann</FirstName><LastName>Doe</LastName>"
                + "<MobileTelephoneNumber>555 1234</MobileTelephoneNumber><Birthday><Day>5</Day><Month>3</Month><Year>1980</Year></Birthday>"
                + "<Picture>Ann.jpg</Picture></Contact>");
            SavePicture(Path.Combine(folder, "Ann.jpg"));
            File.WriteAllText(Path.Combine(folder, "Bob.xml"), "<Contact><FirstName>Bob</FirstName><CompanyName>Acme</CompanyName>"
                + "<BusinessAddressCity>Springfield</BusinessAddressCity></Contact>");

            Assert.Equal(new[] { "Ann.", "Bob." }, Restore(folder, false, "OK").OrderBy(n => n));

            Contact ann = store.Single(c => c.FileAs == "Doe, Ann");
            Assert.Equal("555 1234", ann.MobileTelephoneNumber);
            // Day 5, Month 3, Year 1980 from the file must give 5 March 1980; DateTime takes year,
            // month, day.
            Assert.Equal(new DateTime(1980, 3, 5), ann.Birthday);
            // 16 by 12 is the size SavePicture uses, so this proves the Ann.jpg named in Picture
            // was loaded.
            Assert.Equal(new Size(16, 12), ann.Picture.Size);
            Contact bob = store.Single(c => c.FileAs == "Bob");
            Assert.Equal("Acme", bob.CompanyName);
            Assert.Equal("Springfield", bob.BusinessAddressCity);
            Assert.Null(bob.Picture);
        }

        [Fact]
        public void RestoreOverwritesAsTheBoxAndPromptSay()
        {
            // Ann's old birthday of 1970 lets the last check show that an overwrite drops it
            // rather than keeping it.
            store.Add(new Contact { FirstName = "Ann", LastName = "Doe", JobTitle = "Old", Birthday = new DateTime(1970, 1, 2) });
            store.Add(new Contact { FirstName = "Bob", JobTitle = "Old" });
            File.WriteAllText(Path.Combine(folder, "Ann.xml"), "<Contact><FirstName>Ann</FirstName><LastName>Doe</LastName>"
                + "<JobTitle>New</JobTitle><Birthday><Day>5</Day><Month>3</Month><Year>1900</Year></Birthday></Contact>");
            File.WriteAllText(Path.Combine(folder, "Bob.xml"), "<Contact><FirstName>Bob</FirstName><JobTitle>New</JobTitle></Contact>");

            // No keeps each old contact; the summary follows.
            Restore(folder, false, "No", "No", "OK");
            Assert.Equal(new[] { "Old", "Old" }, store.Select(c => c.JobTitle));
            // Cancel at the first prompt ends the run: one prompt, then the abort box.
            Assert.Equal(new[] { "Info..", "Info" }, Answer(() => Restore(folder, false), "Cancel", "OK"));
            Assert.Equal(new[] { "Old", "Old" }, store.Select(c => c.JobTitle));
            // Ticked, both are replaced without a prompt; Year 1900 leaves the birthday unset.
            Restore(folder, true, "OK");
            Assert.Equal(new[] { "New", "New" }, store.Select(c => c.JobTitle));
            // After the overwrite the 1970 birthday is gone too, so the restored Ann does not keep
            // the old contact's date.
            Assert.Equal(default(DateTime), store.Single(c => c.FileAs == "Doe, Ann").Birthday);
        }

        [Fact]
        public void BackupWritesFilesThatRestoreBringsBack()
        {
            Contact ann = new Contact { FirstName = "Ann", LastName = "Doe", JobTitle = "Pilot", Birthday = new DateTime(1980, 3, 5) };
            SavePicture(Path.Combine(folder, "source.jpg"));
            ann.SetPicture(Path.Combine(folder, "source.jpg"));
            // SetPicture has already copied the image into a Bitmap, so the file can go; only
            // backup output then remains for the listing below.
            File.Delete(Path.Combine(folder, "source.jpg"));
            store.Add(ann);
            store.Add(new Contact { FirstName = "Bob", Email1Address = "bob@example.org" });
            // This snapshot holds the original contact objects, so they can still be compared
            // after store.Clear empties the shared collection.
            List<Contact> before = store.ToList();

            using (Form1 main = new Form1())
            {
                // The first menu item opens a BackupForm that the test finds in
                // Application.OpenForms, so that form must be shown without a modal loop.
                main.Menu.MenuItems[0].PerformClick();
                using (BackupForm form = Application.OpenForms.OfType<BackupForm>().Single())
                {
                    Assert.Equal(new[] { "Doe, Ann", "Bob" }, Names(form));
                    Click(form, "btnSelect");
                    // doBackup is called directly with the temp folder, which skips the folder
                    // dialog. Only the summary box should open.
                    Assert.Equal(new[] { "Info" }, Answer(() => Call(form, "doBackup", folder), "OK"));
                }
            }
            // Files are named by FileAs: Bob has no last name, so he is "Bob". Only Ann has a
            // picture, so only she gets a .jpg.
            Assert.Equal(new[] { "Bob.xml", "Doe, Ann.jpg", "Doe, Ann.xml" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));

            store.Clear();
            Restore(folder, false, "OK");
            foreach (Contact original in before)
            {
                Contact restored = store.Single(c => c.FileAs == original.FileAs);
                // Every property except Picture must survive the round trip, including FileAs,
                // which is rebuilt from the names. A Bitmap compares by reference and JPEG is
                // lossy, so pictures are compared by size only.
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(Contact)))
                {
                    if (property.Name != "Picture") Assert.Equal(property.GetValue(original), property.GetValue(restored));
                }
                Assert.Equal(original.Picture == null ? (Size?)null : original.Picture.Size, restored.Picture == null ? (Size?)null : restored.Picture.Size);
            }
        }

        [Fact]
        public void BackupNeedsOkAndGoesOnPastAFailedWrite()
        {
            // The slash in FileAs points the .xml path into a subfolder that does not exist, so
            // writing Ann fails while Bob still succeeds.
            store.Add(new Contact { FirstName = "Ann", FileAs = "No/Such" });
            store.Add(new Contact { FirstName = "Bob" });
            using (BackupForm form = new BackupForm())
            {
                form.Show();
                Click(form, "btnSelect");
                // Cancel in the folder dialog: no backup, so no summary box.
                Assert.Single(Answer(() => Click(form, "btnStart"), "Cancel"));
                // The failed write shows an Exception box before the loop moves on to Bob, then
                // the summary closes the run.
                Assert.Equal(new[] { "Exception", "Info" }, Answer(() => Call(form, "doBackup", folder), "OK", "OK"));
            }
            Assert.Equal(new[] { "Bob.xml" }, Directory.GetFiles(folder).Select(Path.GetFileName));
        }

        /// <summary>
        /// Opens a RestoreForm on the folder, ticks the overwrite box as asked, selects all and
        /// starts, answering the boxes in turn. Returns the listed names.
        /// </summary>
        private static string[] Restore(string source, bool overwrite, params string[] answers)
        {
            using (RestoreForm form = new RestoreForm(source))
            {
                form.Show();
                ((CheckBox)form.Controls.Find("checkBox1", true)[0]).Checked = overwrite;
                Click(form, "btnSelect");
                // With no answers, the click is made directly so that a caller can wrap the whole
                // call in its own Answer, as the Cancel case does.
                if (answers.Length > 0) Answer(() => Click(form, "btnStart"), answers);
                else Click(form, "btnStart");
                // The names are read while the form is still open, before using disposes it.
                return Names(form);
            }
        }

        /// <summary>
        /// Runs the action while a timer answers each modal box that opens with the next button
        /// text (then "OK"). Returns the boxes' captions.
        /// </summary>
        private static List<string> Answer(Action action, params string[] answers)
        {
            List<string> captions = new List<string>();
            // A Windows Forms timer ticks on the UI thread. It keeps firing while a modal box runs
            // its own message loop, so it can click buttons while action is still blocked.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // The number of boxes answered so far picks the next answer. For example, with
                // answers No, No, OK, the third box gets OK, and any box after that also gets OK.
                string wanted = captions.Count < answers.Length ? answers[captions.Count] : "OK";
                foreach (Form box in Application.OpenForms)
                {
                    // Hidden forms are skipped, and so are forms without a button of that text.
                    // The tick then waits for the next one.
                    Button button = box.Visible ? box.Controls.OfType<Button>().FirstOrDefault(b => b.Text == wanted) : null;
                    if (button == null) continue;
                    captions.Add(box.Text);
                    button.PerformClick();
                    // Only one button is clicked per tick, so each box that opens next receives
                    // the following answer.
                    return;
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Disposing the timer stops it even if action throws, so it cannot click boxes in
                // a later test.
                timer.Dispose();
            }
            return captions;
        }

        private static string[] Names(Form form)
        {
            ListView list = (ListView)form.Controls.Find("listView1", true)[0];
            // The first column only holds the check box; the name is in SubItems[1].
            return list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
        }

        private static void Click(Form form, string name)
        {
            ((Button)form.Controls.Find(name, true)[0]).PerformClick();
        }

        private static void Call(Form form, string method, params object[] arguments)
        {
            // doBackup and the other handlers are private instance methods, hence NonPublic |
            // Instance.
            form.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, arguments);
        }

        private static void SavePicture(string path)
        {
            // A blank 16 by 12 image is enough to test a picture; its size is what the tests
            // compare.
            using (Bitmap picture = new Bitmap(16, 12))
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                picture.Save(stream, ImageFormat.Jpeg);
            }
        }
    }
}
