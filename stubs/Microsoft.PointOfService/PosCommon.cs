// Stand-in for POS for .NET's PosCommon: the members that every service object of this project
// overrides, and the configuration properties that PosExplorer hands to an instance it creates.
using System.Collections.Generic;

namespace Microsoft.PointOfService
{
    /// <summary>
    /// Declares the abstract members a service object must implement, and keeps a map of
    /// configuration properties that PosExplorer.CreateInstance fills from the device's entry;
    /// GetConfigurationProperty reads that map and gives null for a name not in it.
    /// </summary>
    public abstract class PosCommon
    {
        internal Dictionary<string, string> ConfigurationProperties = new Dictionary<string, string>();

        protected string GetConfigurationProperty(string propertyName)
        {
            string value;
            return ConfigurationProperties.TryGetValue(propertyName, out value) ? value : null;
        }

        public abstract void Open();
        public abstract void Claim(int timeout);
        public abstract void Release();
        public abstract void Close();
        public abstract string CheckHealth(HealthCheckLevel level);
        public abstract DirectIOData DirectIO(int command, int data, object obj);
        public abstract CompareFirmwareResult CompareFirmwareVersion(string firmwareFileName);
        public abstract void UpdateFirmware(string firmwareFileName);
        public abstract string RetrieveStatistic(string statistic);
        public abstract string RetrieveStatistics();
        public abstract string RetrieveStatistics(string[] statistics);
        public abstract string RetrieveStatistics(StatisticCategories statistics);
        public abstract void ResetStatistic(string statistic);
        public abstract void ResetStatistics();
        public abstract void ResetStatistics(string[] statistics);
        public abstract void ResetStatistics(StatisticCategories statistics);
        public abstract void UpdateStatistic(string name, object value);
        public abstract void UpdateStatistics(Statistic[] statistics);
        public abstract void UpdateStatistics(StatisticCategories statistics, object value);

        public abstract bool CapCompareFirmwareVersion { get; }
        public abstract PowerReporting CapPowerReporting { get; }
        public abstract bool CapStatisticsReporting { get; }
        public abstract bool CapUpdateFirmware { get; }
        public abstract bool CapUpdateStatistics { get; }
        public abstract string CheckHealthText { get; }
        public abstract bool Claimed { get; }
        public abstract bool DeviceEnabled { get; set; }
        public abstract string DeviceDescription { get; }
        public abstract string DeviceName { get; }
        public abstract bool FreezeEvents { get; set; }
        public abstract PowerNotification PowerNotify { get; set; }
        public abstract PowerState PowerState { get; }
        public abstract string ServiceObjectDescription { get; }
        public abstract ControlState State { get; }

        public abstract event DirectIOEventHandler DirectIOEvent;
        public abstract event StatusUpdateEventHandler StatusUpdateEvent;
    }
}
