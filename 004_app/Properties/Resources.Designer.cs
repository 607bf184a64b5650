namespace app.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("app.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static string ConfirmBusy
        {
            get { return ResourceManager.GetString("ConfirmBusy"); }
        }

        internal static string LoginExpired
        {
            get { return ResourceManager.GetString("LoginExpired"); }
        }

        internal static string LoginFailed
        {
            get { return ResourceManager.GetString("LoginFailed"); }
        }

        internal static string ActivityInfo
        {
            get { return ResourceManager.GetString("ActivityInfo"); }
        }

        internal static string AfterUpdate
        {
            get { return ResourceManager.GetString("AfterUpdate"); }
        }

        internal static string AppName
        {
            get { return ResourceManager.GetString("AppName"); }
        }

        internal static string BabyActiNum
        {
            get { return ResourceManager.GetString("BabyActiNum"); }
        }

        internal static string BackupFolder
        {
            get { return ResourceManager.GetString("BackupFolder"); }
        }

        internal static string BackupFolderCreateFailed
        {
            get { return ResourceManager.GetString("BackupFolderCreateFailed"); }
        }

        internal static string BackupNoRight
        {
            get { return ResourceManager.GetString("BackupNoRight"); }
        }

        internal static string Cancel
        {
            get { return ResourceManager.GetString("Cancel"); }
        }

        internal static string CheckNewVersion1
        {
            get { return ResourceManager.GetString("CheckNewVersion1"); }
        }

        internal static string CheckNewVersion3
        {
            get { return ResourceManager.GetString("CheckNewVersion3"); }
        }

        internal static string CheckNewVersion4
        {
            get { return ResourceManager.GetString("CheckNewVersion4"); }
        }

        internal static string CreateTime
        {
            get { return ResourceManager.GetString("CreateTime"); }
        }

        internal static string DownloadNewVersion1
        {
            get { return ResourceManager.GetString("DownloadNewVersion1"); }
        }

        internal static string DownloadNewVersion2
        {
            get { return ResourceManager.GetString("DownloadNewVersion2"); }
        }

        internal static string ErrorInputNameORPassword
        {
            get { return ResourceManager.GetString("ErrorInputNameORPassword"); }
        }

        internal static string ErrorNoBookFile
        {
            get { return ResourceManager.GetString("ErrorNoBookFile"); }
        }

        internal static string FolderCreateFailed
        {
            get { return ResourceManager.GetString("FolderCreateFailed"); }
        }

        internal static string FolderFormatError
        {
            get { return ResourceManager.GetString("FolderFormatError"); }
        }

        internal static string LibName
        {
            get { return ResourceManager.GetString("LibName"); }
        }

        internal static string OK
        {
            get { return ResourceManager.GetString("OK"); }
        }

        internal static string PhotoFilter
        {
            get { return ResourceManager.GetString("PhotoFilter"); }
        }

        internal static string PoorFreeSpace
        {
            get { return ResourceManager.GetString("PoorFreeSpace"); }
        }

        internal static string UploadProgress
        {
            get { return ResourceManager.GetString("UploadProgress"); }
        }

        internal static string UploadState
        {
            get { return ResourceManager.GetString("UploadState"); }
        }

        internal static string UploadTip
        {
            get { return ResourceManager.GetString("UploadTip"); }
        }

        internal static string UploadTip1
        {
            get { return ResourceManager.GetString("UploadTip1"); }
        }

        internal static string UploadTip2
        {
            get { return ResourceManager.GetString("UploadTip2"); }
        }

        internal static string VersionTitle
        {
            get { return ResourceManager.GetString("VersionTitle"); }
        }

        internal static string backup_data
        {
            get { return ResourceManager.GetString("backup_data"); }
        }

        internal static string backup_db
        {
            get { return ResourceManager.GetString("backup_db"); }
        }

        internal static string backup_done
        {
            get { return ResourceManager.GetString("backup_done"); }
        }

        internal static string backup_failed
        {
            get { return ResourceManager.GetString("backup_failed"); }
        }

        internal static string backup_none
        {
            get { return ResourceManager.GetString("backup_none"); }
        }

        internal static string backup_start
        {
            get { return ResourceManager.GetString("backup_start"); }
        }

        internal static string backup_stop
        {
            get { return ResourceManager.GetString("backup_stop"); }
        }

        internal static string welcome
        {
            get { return ResourceManager.GetString("welcome"); }
        }

        internal static global::System.Drawing.Bitmap avater_mask
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("avater_mask"); }
        }

        internal static global::System.Drawing.Bitmap close
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("close"); }
        }

        internal static global::System.Drawing.Bitmap default_avater
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("default_avater"); }
        }

        internal static global::System.Drawing.Bitmap line
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("line"); }
        }

        internal static global::System.Drawing.Bitmap loading
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("loading"); }
        }

        internal static global::System.Drawing.Bitmap login
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("login"); }
        }

        internal static global::System.Drawing.Bitmap nobaby
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("nobaby"); }
        }

        internal static global::System.Drawing.Bitmap qbblogin
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("qbblogin"); }
        }

        internal static global::System.Drawing.Bitmap qqclick
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("qqclick"); }
        }

        internal static global::System.Drawing.Bitmap qqhover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("qqhover"); }
        }

        internal static global::System.Drawing.Bitmap qqlogin
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("qqlogin"); }
        }

        internal static global::System.Drawing.Bitmap t_cover_1
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_cover_1"); }
        }

        internal static global::System.Drawing.Bitmap t_cover_2
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_cover_2"); }
        }

        internal static global::System.Drawing.Bitmap t_icon_addphoto
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_icon_addphoto"); }
        }

        internal static global::System.Drawing.Bitmap t_icon_close_32_y
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_icon_close_32_y"); }
        }

        internal static global::System.Drawing.Bitmap t_icon_close_32_y_w_push
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_icon_close_32_y_w_push"); }
        }

        internal static global::System.Drawing.Bitmap t_icon_upload
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_icon_upload"); }
        }

        internal static global::System.Drawing.Bitmap t_img_bg
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_img_bg"); }
        }

        internal static global::System.Drawing.Bitmap t_img_logo
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_img_logo"); }
        }

        internal static global::System.Drawing.Bitmap t_img_qrc
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_img_qrc"); }
        }

        internal static global::System.Drawing.Bitmap t_indicator_dot_focused
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_indicator_dot_focused"); }
        }

        internal static global::System.Drawing.Bitmap t_indicator_dot_unfocused
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_indicator_dot_unfocused"); }
        }

        internal static global::System.Drawing.Bitmap t_line
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_line"); }
        }

        internal static global::System.Drawing.Bitmap t_welcome_txt_1
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_welcome_txt_1"); }
        }

        internal static global::System.Drawing.Bitmap t_welcome_txt_2
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_welcome_txt_2"); }
        }

        internal static global::System.Drawing.Bitmap t_welcome_txt_3
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("t_welcome_txt_3"); }
        }

        internal static global::System.Drawing.Bitmap upload_done
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("upload_done"); }
        }

        internal static global::System.Drawing.Bitmap upload_failed
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("upload_failed"); }
        }

        internal static global::System.Drawing.Bitmap uploading
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("uploading"); }
        }

        internal static global::System.Drawing.Bitmap weiboclick
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("weiboclick"); }
        }

        internal static global::System.Drawing.Bitmap weibohover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("weibohover"); }
        }

        internal static global::System.Drawing.Bitmap weibologin
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("weibologin"); }
        }

        internal static global::System.Drawing.Bitmap welcome_1
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("welcome_1"); }
        }

        internal static global::System.Drawing.Bitmap welcome_2
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("welcome_2"); }
        }

        internal static global::System.Drawing.Bitmap welcome_3
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("welcome_3"); }
        }

        internal static global::System.Drawing.Icon Icon
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("Icon"); }
        }
    }
}
