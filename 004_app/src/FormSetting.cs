/*
 * Lets the user edit backup and startup settings. The constructor copies the current values from
 * the `Engine` singleton into private snapshot fields and into the controls. `btnOK_Click` then
 * checks the folder, compares each control with its snapshot, writes only changed values back to
 * the engine and closes the dialog. A backup folder change is also passed to `ModifyLib`, which
 * moves the shell library from the old backup subfolder to the new one. The mouse handlers on
 * `panel1` let the user drag the window by its top strip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using BELMEZA.NorriLor.Engine;

namespace app
{
    public partial class FormSetting : QBBUI.SkinMain
    {
        /// <summary>
        /// These snapshot fields hold the engine's values as they were when the dialog opened;
        /// `btnOK_Click` compares the controls against them so that unchanged settings are not
        /// written back.
        /// </summary>
        private string _backupPath = null;
        private long _backupTime = -1;
        private bool _autoStart = false;
        private bool _desktopLNK = false;
        /// <summary>
        /// A value of 1 means exit the program; any other value is treated as hiding to the taskbar
        /// notification area.
        /// </summary>
        private int _closeAction = 0;

        public FormSetting()
        {
            InitializeComponent();

            // The LightGray panel is made 2 pixels larger than the combo, which sits at (1,1), so
            // it shows as a 1-pixel border: a 120-wide combo gives a panel width of 122.
            pnl_combo.SuspendLayout();
            this.pnl_combo.Height = 27;
            this.pnl_combo.Width = this.comboBoxTime.Size.Width + 2;
            pnl_combo.ResumeLayout();

            // Each item pairs a label with an interval in seconds, for example 3 hours is 3 × 3600
            // = 10800. Index 4 is the 86400 (one day) entry used as the fallback below.
            comboBoxTime.Items.AddRange(new ItemObject[] 
            { 
                new ItemObject("1小时", 3600L),
                new ItemObject("3小时", 10800L),
                new ItemObject("6小时", 21600L),
                new ItemObject("12小时", 43200L),
                new ItemObject("1天", 86400L),
                new ItemObject("3天", 259200L)
            });            

            Engine engine = BELMEZA.NorriLor.Engine.Engine.Instance;
            _backupPath = engine.BackupPath;
            _backupTime = engine.BackupTime;
            _autoStart = engine.AutoStart;
            _desktopLNK = engine.DesktopLNK;
            _closeAction = engine.CloseAction;


            btnClose.FlatAppearance.BorderColor      = Config.BorderColor;
            btnClose.FlatAppearance.BorderSize       = 0;
            btnClose.FlatAppearance.MouseDownBackColor = Config.MouseDownBackColor;
            btnClose.FlatAppearance.MouseOverBackColor = Config.MouseOverBackColor;
            btnClose.FlatStyle                       = FlatStyle.Flat;
            this.BackColor = Config.BackColorYellow;
            panelContent.BackColor                   = Config.BackColorWhite;


            textBoxFolder.Text      = _backupPath;
            cbAutoStart.Checked     = _autoStart;
            cbDesktopLNK.Checked    = _desktopLNK;

            // Only 1 selects the exit option, so 0 or any unexpected stored value shows the tray
            // option.
            if (1 == _closeAction)
            {
                rbExit.Checked = true;
            }
            else
            {
                rbTaskBar.Checked = true;
            }

            // If the stored interval matches no item (for example 7200) or is zero or negative,
            // nothing is selected and the index stays -1.
            if (_backupTime > 0)
            {                
                foreach (var obj in comboBoxTime.Items)
                {
                    ItemObject item = obj as ItemObject;
                    if (item != null && _backupTime == item.Value)
                    {
                        comboBoxTime.SelectedItem = obj;
                    }
                }
            }

            // This fallback guarantees a selection, which `btnOK_Click` relies on when it casts
            // `SelectedItem` without a null check.
            if (comboBoxTime.SelectedIndex < 0
                || comboBoxTime.SelectedIndex >= comboBoxTime.Items.Count)
            {                
                comboBoxTime.SelectedIndex = 4;
            }
            comboBoxTime.Select();
            comboBoxTime.Update();
        }

        /// <summary>
        /// `_isMouseDown` is set only when a left press lands in the title strip, so presses on
        /// other areas never move the window.
        /// </summary>
        private bool _isMouseDown = false;
        private Point _mouseOffset;//记录鼠标指针的坐标偏移量

        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            // The drag zone spans the full width, from the top down to where `panelContent`
            // starts, which is the 30-pixel title strip in the designer layout.
            Rectangle rect = new Rectangle(0, 0, this.ClientSize.Width, panelContent.Location.Y);

            if (e.Button == MouseButtons.Left && rect.Contains(e.X, e.Y))
            {
                _isMouseDown = true;
                // The offset is the negated press point, which keeps the cursor at the same spot
                // on the window. For example, a press at (100,10) followed by the cursor at screen
                // (600,400) puts the window at (500,390).
                _mouseOffset = new Point(-e.X, -e.Y);//得到变量的值
            }
        }
        private void panel1_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseDown && e.Button == MouseButtons.Left)
            {           
                Point mousePos = Control.MousePosition;
                mousePos.Offset(_mouseOffset.X, _mouseOffset.Y);
                this.Location = mousePos;
            }
        }
        private void panel1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _isMouseDown = false;
            }
        }
        

        /// <summary>
        /// `ModifyLib` returns silently when shell libraries are unsupported or the backup
        /// subfolder under `newPath` cannot be created. Each failure is logged and never rethrown.
        /// </summary>
        private void ModifyLib(string oldPath, string newPath)
        {
            if (!Microsoft.WindowsAPICodePack.Shell.ShellLibrary.IsPlatformSupported)
            {
                return;
            }

            string folder = Path.Combine(newPath, Properties.Resources.BackupFolder);
            if (!Directory.Exists(folder))
            {
                try
                {
                    Directory.CreateDirectory(folder);
                }
                catch (Exception ex)
                {
                    BELMEZA.NorriLor.Engine.Engine.Instance.Log(BELMEZA.NorriLor.Engine.MsgType.Warning, BELMEZA.NorriLor.Engine.Engine.GetLogInfo(), ex);

                    Console.WriteLine("{0} Exception caught.", ex);
                }
            }
            if (!Directory.Exists(folder))
            {
                return;
            }

            Microsoft.WindowsAPICodePack.Shell.ShellLibrary lib = null;

            try
            {
                string libName = Properties.Resources.LibName;
            
                try
                {
                    // The library is opened writable; if loading throws, `lib` stays null and a
                    // new library with the same name is created instead.
                    lib = Microsoft.WindowsAPICodePack.Shell.ShellLibrary.Load(libName, false);
                }
                catch (Exception ex)
                {
                    BELMEZA.NorriLor.Engine.Engine.Instance.Log(BELMEZA.NorriLor.Engine.MsgType.Warning, BELMEZA.NorriLor.Engine.Engine.GetLogInfo(), ex);

                    Console.WriteLine("{0} Exception caught.", ex);
                }
                
                if (lib == null)
                {
                    lib = new Microsoft.WindowsAPICodePack.Shell.ShellLibrary(libName, false);
                }
                                    
                // An exception here, such as the old subfolder not being in the library, is only
                // logged. A library that was already obtained still gets the new folder added
                // below.
                string libFolder = Path.Combine(oldPath, Properties.Resources.BackupFolder);            
                lib.Remove(libFolder);
            }
            catch (Exception ex)
            {
                BELMEZA.NorriLor.Engine.Engine.Instance.Log(BELMEZA.NorriLor.Engine.MsgType.Warning, BELMEZA.NorriLor.Engine.Engine.GetLogInfo(), ex);

                Console.WriteLine("{0} Exception caught.", ex);
            }

            if (lib != null)
            {
                try
                {
                    // The new folder is added, made the default save folder, and given an icon
                    // from this executable's resources. `Dispose` runs even if one of these steps
                    // throws.
                    lib.Add(folder);
                    lib.DefaultSaveFolder = folder;
                    lib.IconResourceId
                        = new Microsoft.WindowsAPICodePack.Shell.IconReference(System.Reflection.Assembly.GetExecutingAssembly().Location, -32512);
                }
                catch (Exception ex)
                {
                    BELMEZA.NorriLor.Engine.Engine.Instance.Log(BELMEZA.NorriLor.Engine.MsgType.Warning, BELMEZA.NorriLor.Engine.Engine.GetLogInfo(), ex);

                    Console.WriteLine("{0} Exception caught.", ex);
                }
                lib.Dispose();
            }
        }

        /// <summary>
        /// Nothing is saved until the folder passes validation, so each early return leaves the
        /// engine unchanged and the dialog open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            BELMEZA.NorriLor.Engine.Engine engine = BELMEZA.NorriLor.Engine.Engine.Instance;

            // Verify backup folder
            string folder = textBoxFolder.Text;
            folder = folder.Trim();
            if (false == Directory.Exists(folder))
            {
                // A missing folder must be drive-rooted with no `/ : * ? " < > |` after the drive,
                // or be a bare drive such as `C:` or `C:\`. For example, `Photos\Baby` fails both
                // patterns and shows the format error.
                string foldPattern = @"^\s*([a-zA-Z]:\\)([^\/:*?""<>|]+\\)*([^\/:*?""<>|]+)$";

                Regex reFolderPattern = new Regex(foldPattern);
                if (!reFolderPattern.IsMatch(folder))
                {
                    string patternDisk = @"^\s*([a-zA-Z]:\\?)$";
                    Regex re = new Regex(patternDisk);
                    if (!re.IsMatch(folder))
                    {
                        MessageBox.Show(Properties.Resources.FolderFormatError, Properties.Resources.AppName);
                        return;
                    }                        
                }

                bool folderCreated = false;
                try
                {
                    Directory.CreateDirectory(folder);
                    folderCreated = true;
                }
                catch (Exception ex)
                {
                    BELMEZA.NorriLor.Engine.Engine.Instance.Log(BELMEZA.NorriLor.Engine.MsgType.Warning, BELMEZA.NorriLor.Engine.Engine.GetLogInfo(), ex);

                    Console.WriteLine("{0} Exception caught.", ex);
                    folderCreated = false;
                }
                if (!folderCreated)
                {
                    string strTips = string.Format(Properties.Resources.FolderCreateFailed, folder);
                    MessageBox.Show(strTips, Properties.Resources.AppName);
                    return;
                }
            }
            // 修改备份文件夹
            if (!folder.Equals(_backupPath, StringComparison.OrdinalIgnoreCase))
            {
                engine.BackupPath = folder;

                ModifyLib(_backupPath, folder);
            }

            // Verify auto start
            if (_autoStart != cbAutoStart.Checked)
            {
                engine.AutoStart = cbAutoStart.Checked;

                // The registration is applied right away, using the value just stored in the
                // engine.
                Program.RunWhenStart(engine.AutoStart);
            }

            // 是否创建桌面快捷方式
            if (_desktopLNK != cbDesktopLNK.Checked)
            {
                engine.DesktopLNK = cbDesktopLNK.Checked;
            }

            // Verify backup time
            long value = ((ItemObject)comboBoxTime.SelectedItem).Value;
            if (value != _backupTime)
            {
                engine.BackupTime = value;
            }

            // The same encoding as the constructor is used here: 1 for exit, 0 for tray.
            int closeAction = 0;
            if (rbExit.Checked)
            {
                closeAction = 1;
            }
            if (closeAction != _closeAction)
            {
                engine.CloseAction = closeAction;
            }

            // 500 × 1024 × 1024 = 524,288,000 bytes. This is only a warning: the settings are
            // already saved and the dialog still closes.
            long space = Utils.GetAvailableFreeSpace(folder);
            if (space < (500 * 1024 * 1024))
            {
                string strTips = string.Format(Properties.Resources.PoorFreeSpace, 500);
                MessageBox.Show(strTips, Properties.Resources.AppName);
            }

            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnChangeFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog folderBrowserDlg = new FolderBrowserDialog())
            {
                // The chosen path only goes into the text box; it is validated and saved only when
                // OK is clicked.
                folderBrowserDlg.SelectedPath = textBoxFolder.Text;
                if (folderBrowserDlg.ShowDialog() == DialogResult.OK)
                {
                    string folder = folderBrowserDlg.SelectedPath;
                    textBoxFolder.Text = folderBrowserDlg.SelectedPath;

                    long space = Utils.GetAvailableFreeSpace(folder);
                    if (space < (500 * 1024 * 1024))
                    {
                        string strTips = string.Format(Properties.Resources.PoorFreeSpace, 500);
                        MessageBox.Show(strTips, Properties.Resources.AppName);
                    }
                }
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// These two handlers swap the close icon to its highlighted image on hover and restore it
        /// on leave.
        /// </summary>
        private void btnClose_MouseEnter(object sender, EventArgs e)
        {
            btnClose.BackgroundImage = Properties.Resources.t_icon_close_32_y_w_push;
        }
        private void btnClose_MouseLeave(object sender, EventArgs e)
        {
            btnClose.BackgroundImage = Properties.Resources.t_icon_close_32_y;
        }
    }
}
