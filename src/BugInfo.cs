/*
 * Records an exception with the local time, application name and version, runtime version and
 * Windows version, and writes the record to a file as XML. The second constructor fills every
 * property from the running process. XmlSerializer writes public read-write properties, so the raw
 * Exception is left out and its text goes through ExceptionDetails instead.
 */
using System;
using System.IO;
using System.Windows.Forms;
using XSystem.Core;
using XSystem.Logging;
using System.Xml.Serialization;

namespace RenroVik
{
    [Serializable]
    public class BugInfo
    {
        #region Members

        private string m_osVersion;
        private string m_envVersion;
        private string m_devMessage;
        private string m_appName;
        private string m_appVersion;
        private DateTime m_occuredAt;
        private Exception m_exceptionInfo;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Leaves every string and ExceptionInfo null and the time at DateTime.MinValue until
        /// properties are set; XmlSerializer needs this constructor.
        /// </summary>
        public BugInfo()
        {
        }

        public BugInfo(Exception e, string devMessage)
        {
            ExceptionInfo = e;
            OccuredAtLocalDate = DateTime.Now;
            ApplicationName = Application.ProductName;
            ApplicationVersion = Application.ProductVersion;
            EnvironmentVersion = Environment.Version.ToString();
            OperatingSystem = BugInfoHelper.GetWindowsVersion();
            DeveloperMessage = devMessage;
        }

        #endregion Constructor

        #region Properties

        public string OperatingSystem
        {
            get { return m_osVersion; }
            set { m_osVersion = value; }
        }

        public string EnvironmentVersion
        {
            get { return m_envVersion; }
            set { m_envVersion = value; }
        }

        public string DeveloperMessage
        {
            get { return m_devMessage; }
            set { m_devMessage = value; }
        }

        public string ApplicationName
        {
            get { return m_appName; }
            set { m_appName = value; }
        }

        public string ApplicationVersion
        {
            get { return m_appVersion; }
            set { m_appVersion = value; }
        }

        public DateTime OccuredAtLocalDate
        {
            get { return m_occuredAt; }
            set { m_occuredAt = value; }
        }

        /// <summary>
        /// XmlSerializer skips this property because it has no setter; it is computed from the
        /// local time on each read.
        /// </summary>
        public DateTime OccuredAtUtcDate
        {
            get { return OccuredAtLocalDate.ToUniversalTime(); }
        }


        [XmlIgnore]
        public Exception ExceptionInfo
        {
            get { return m_exceptionInfo; }
            set { m_exceptionInfo = value; }
        }

        /// <summary>
        /// Carries the exception text into the XML. The setter ignores its value, and ExceptionInfo
        /// is never read back, so an instance loaded from XML returns an empty string here.
        /// </summary>
        public string ExceptionDetails
        {
            get
            {
                if (ExceptionInfo != null)
                    return ExceptionInfo.ToString();

                return "";
            }
            set
            {
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Overwrites any existing file at filePath. Failures go to CoreTools.ShowError and are not
        /// rethrown, so the caller cannot tell whether the write succeeded.
        /// </summary>
        public void SaveToFile(string filePath)
        {
            StreamWriter streamWriter = null;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(BugInfo));
                streamWriter = new StreamWriter(filePath);
                serializer.Serialize(streamWriter, this);
            }
            catch (Exception ex)
            {
                CoreTools.ShowError(ex);
            }
            finally
            {
                // Runs whether or not serialization failed, so the file handle is released;
                // streamWriter is null if its constructor threw.
                if (streamWriter != null)
                    streamWriter.Close();
            }
        }


        #endregion Methods
    }
}
