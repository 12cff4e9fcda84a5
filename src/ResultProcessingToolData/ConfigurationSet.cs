using NationalInstruments.TestStand.Interop.API;

namespace ResultProcessingToolData
{
    /// <summary>
    /// A result processing configuration of the process model: the reports a processed file gets.
    /// </summary>
    public class ConfigurationSet
    {
        internal ConfigurationSet(PropertyObject configuration)
        {
            Configuration = configuration;
            Name = configuration.GetValString("Name", 0);
            GUID = configuration.GetValString("GUID", 0);
        }

        public string Name { get; private set; }

        public string GUID { get; private set; }

        internal PropertyObject Configuration { get; private set; }
    }
}
