namespace BELMEZA.NorriLor.Engine
{
    /// <summary>
    /// Codes the server answers in rc.
    /// </summary>
    public enum DWERROR
    {
        S_OK = 0,
        S_INVALIDTOKEN = 1001
    }

    /// <summary>
    /// Results of a file download; they agree with ErrorCode.
    /// </summary>
    public enum BTErrorCode
    {
        Ok = ErrorCode.OK,
        Cancel = ErrorCode.Cancelled,
        CloudDownNotFound = ErrorCode.ErrorFileNoExist,
        ServCloudDownError = ErrorCode.ErrorServerEeception
    }

    /// <summary>
    /// Activity.local of an entry being uploaded; 4 (Activity.StatusFailed) marks a failed one.
    /// </summary>
    public enum LocalActivityState
    {
        Uploaded = 0,
        UploadFiles = 1,
        Creating = 2,
        CreateActivity = 3,
        Canceled = 5
    }

    /// <summary>
    /// ActivityItem.local of a file item; 4 marks a failed one.
    /// </summary>
    public enum LocalItemState
    {
        Uploaded = 0,
        Waiting = 1,
        Uploading = 2
    }

    /// <summary>
    /// ActivityItem.type of the file items, as Activity.ItemTypePhoto, ItemTypeVideo and
    /// ItemTypeAudio.
    /// </summary>
    public enum ActivityItemType
    {
        Image = 0,
        Video = 1,
        Audio = 2
    }
}
