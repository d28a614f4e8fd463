/*
 * Holds a detached copy of the postal meter settings with the same seven properties as Config. The
 * empty constructor leaves every property at its type default; LoadFromConfig fills them by
 * constructing a Config, which reads the XML file, and copying each value across.
 */
namespace Telrino.Client.PostalMeter
{
    using Configuration;

    internal class ConfigSettings
    {
        #region Properties

        public MeterType CurrentType { get; set; }

        public MeterConnectionType CurrentConnectionType { get; set; }

        public string CurrentComPort { get; set; }

        public string CurrentName { get; set; }

        public string CurrentDescription { get; set; }

        public int CurrentBatchModeTimeout { get; set; }

        public bool CurrentLogStatus { get; set; }
        #endregion

        #region Constructor

        public ConfigSettings()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Rereads the file on every call, since each new Config loads in its constructor; changes
        /// made to these properties are not written back.
        /// </summary>
        public void LoadFromConfig()
        {
            Config currentConfig = new Config();
            CurrentType = currentConfig.CurrentType;
            CurrentConnectionType = currentConfig.CurrentConnectionType;
            CurrentComPort = currentConfig.CurrentComPort;
            CurrentName = currentConfig.CurrentName;
            CurrentDescription = currentConfig.CurrentDescription;
            CurrentBatchModeTimeout = currentConfig.CurrentBatchModeTimeout;
            CurrentLogStatus = currentConfig.CurrentLogStatus;
        }

        #endregion
    }
}
