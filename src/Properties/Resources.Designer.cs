namespace ResultProcessingTool.Properties
{
    using System.Drawing;

    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Resources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("ResultProcessingTool.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Icon OfflineProcessingUtilityIcon
        {
            get { return (Icon)ResourceManager.GetObject("OfflineProcessingUtilityIcon"); }
        }

        internal static Icon OfflineProcessingUtilityIconActive
        {
            get { return (Icon)ResourceManager.GetObject("OfflineProcessingUtilityIconActive"); }
        }

        internal static Icon OfflineProcessingUtilityIconError
        {
            get { return (Icon)ResourceManager.GetObject("OfflineProcessingUtilityIconError"); }
        }

        internal static Icon OfflineProcessingUtilityIconPaused
        {
            get { return (Icon)ResourceManager.GetObject("OfflineProcessingUtilityIconPaused"); }
        }

        internal static Icon OfflineProcessingUtilityIconProcessing
        {
            get { return (Icon)ResourceManager.GetObject("OfflineProcessingUtilityIconProcessing"); }
        }
    }
}
