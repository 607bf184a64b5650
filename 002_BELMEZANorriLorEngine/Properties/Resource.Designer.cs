namespace BELMEZA.NorriLor.Engine.Properties
{
    /// <summary>
    /// Strongly typed access to Resource.resx.
    /// </summary>
    internal class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("BELMEZA.NorriLor.Engine.Properties.Resource", typeof(Resource).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// The desktop shortcut's description; {0} is the backup folder's name.
        /// </summary>
        internal static string BookLNKDes
        {
            get { return ResourceManager.GetString("BookLNKDes"); }
        }
    }
}
