/*
 * Collects photo files and a description in a dialog, keeping OK enabled only while the gallery
 * holds at least one photo. Files come either through the public AddFiles or from the gallery's
 * add button via a file dialog. On OK, CreateActivity turns the gallery's files and the text into
 * an Activity for CurrentBabyID. The engine receives it, and the dialog closes with
 * DialogResult.OK. Cancel closes through CancelButton with DialogResult.Cancel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BELMEZA.NorriLor.Base;
using BELMEZA.NorriLor.Engine;

namespace app
{
    /// <summary>
    /// A new diary entry of photos for the current baby: the chosen photos, the words, then OK
    /// hands the entry to the engine, which stores and uploads it.
    /// </summary>
    public class FormAddNew : QBBUI.SkinMain
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private PhotoGallery photoGallery;
        private TextBox textBoxDes;
        private BTButton btnOK;
        private BTButton btnCancel;
        private Label labelTitle;

        public FormAddNew()
        {
            InitializeComponent();
        }

        public long CurrentBabyID { get; set; }

        public void AddFiles(string[] fileNames)
        {
            photoGallery.AddFiles(fileNames);
            btnOK.Enabled = photoGallery.PhotoNum > 0;
        }

        /// <summary>
        /// The entry as the uploader and the cloud expect it: one picture item a photo, whose data
        /// names the local file; its time is the newest photo's.
        /// </summary>
        public Activity CreateActivity()
        {
            Activity activity = new Activity();
            activity.bid = CurrentBabyID;
            // actid and createTime both come from the clock in separate calls, so they can differ
            // by a few milliseconds.
            activity.actid = Utils.GetCurrentUNIXTime();
            // LatestDateTime is converted to UTC before the UTC epoch is subtracted, so the time
            // matches the UNIX milliseconds that Utils produces.
            activity.actiTime = (long)(photoGallery.LatestDateTime.ToUniversalTime() - Epoch).TotalMilliseconds;
            activity.createTime = Utils.GetCurrentUNIXTime();
            activity.owner = Engine.Instance.User.UserID;
            activity.des = textBoxDes.Text;
            activity.type = Activity.TypeNormal;
            activity.itemList = new List<ActivityItem>();
            foreach (string fileName in photoGallery.FileNames)
            {
                ActivityItem item = new ActivityItem();
                item.type = (int)ActivityItemType.Image;
                // The item only names the local file path; no itemid is set here.
                item.data = Json.ToJson(new LocalFileData { filePath = fileName });
                activity.itemList.Add(item);
            }
            activity.itemNum = activity.itemList.Count;
            return activity;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Repeats the check behind btnOK.Enabled, so an entry never goes out without photos.
            if (photoGallery.PhotoNum <= 0)
                return;
            Engine.Instance.AddActivity(CreateActivity());
            DialogResult = DialogResult.OK;
            Close();
        }

        private void photoGallery_AddPhoto(object sender, EventArgs e)
        {
            using (OpenFileDialog fileDlg = new OpenFileDialog())
            {
                fileDlg.Multiselect = true;
                fileDlg.Filter = Properties.Resources.PhotoFilter;
                if (fileDlg.ShowDialog(this) == DialogResult.OK)
                    AddFiles(fileDlg.FileNames);
            }
        }

        private void photoGallery_DeletePhoto(object sender, EventArgs e)
        {
            btnOK.Enabled = photoGallery.PhotoNum > 0;
        }

        private void InitializeComponent()
        {
            this.labelTitle = new Label();
            this.photoGallery = new PhotoGallery();
            this.textBoxDes = new TextBox();
            this.btnOK = new BTButton();
            this.btnCancel = new BTButton();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Location = new Point(0, 0);
            this.labelTitle.Size = new Size(440, 36);
            this.labelTitle.Text = "  上传照片";
            this.labelTitle.TextAlign = ContentAlignment.MiddleLeft;
            this.labelTitle.ForeColor = Color.White;
            this.labelTitle.BackColor = Config.BackColorYellow;
            // 
            // photoGallery
            // 
            this.photoGallery.Name = "photoGallery";
            this.photoGallery.Location = new Point(10, 46);
            this.photoGallery.Size = new Size(420, 170);
            this.photoGallery.ShowAddBtn = true;
            this.photoGallery.MaxPhotoNum = 9;
            this.photoGallery.AddPhoto += new EventHandler(this.photoGallery_AddPhoto);
            this.photoGallery.DeletePhoto += new EventHandler(this.photoGallery_DeletePhoto);
            // 
            // textBoxDes
            // 
            this.textBoxDes.Location = new Point(10, 226);
            this.textBoxDes.Multiline = true;
            this.textBoxDes.Size = new Size(420, 80);
            this.textBoxDes.Name = "textBoxDes";
            // 
            // btnOK
            // 
            this.btnOK.Name = "btnOK";
            this.btnOK.Location = new Point(250, 318);
            this.btnOK.Size = new Size(80, 26);
            this.btnOK.Text = Properties.Resources.OK;
            this.btnOK.Enabled = false;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Location = new Point(340, 318);
            this.btnCancel.Size = new Size(80, 26);
            this.btnCancel.Text = Properties.Resources.Cancel;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            // 
            // FormAddNew
            // 
            this.ClientSize = new Size(440, 356);
            this.BackColor = Config.BackColorWhite;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.photoGallery);
            this.Controls.Add(this.textBoxDes);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Name = "FormAddNew";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "上传照片";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
