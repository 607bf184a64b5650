namespace app
{
    public delegate void BabyChangedEventHandler(object sender, BabyChangedEventArgs e);

    /// <summary>
    /// Where the sign-in is: each step waits for its cloud reply.
    /// </summary>
    public enum ConnectionState
    {
        Idle,
        Auth,
        Login,
        GetFileConfig
    }

    public enum LoginType
    {
        Account,
        QQ,
        SinaWeibo
    }

    /// <summary>
    /// FormUpdate's steps.
    /// </summary>
    public enum CheckState
    {
        Checking,
        Waiting,
        Downloading,
        DownloadError,
        CheckError
    }

    /// <summary>
    /// An entry of a combo box: the text shown and its value.
    /// </summary>
    public class ItemObject
    {
        public ItemObject(string text, long value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; private set; }
        public long Value { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
