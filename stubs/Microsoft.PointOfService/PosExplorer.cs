// Stand-in for POS for .NET's PosExplorer. It finds the logical devices in a configuration file
// (the POS_CONFIGURATION environment variable names it; else PosConfiguration.xml beside the
// program) and the service-object classes by their ServiceObject attribute in the assemblies
// beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Microsoft.PointOfService
{
    /// <summary>
    /// GetDevice takes the first Device element whose Type and LogicalName both match, and a
    /// repeated Property name keeps its last value; CreateInstance creates the first matching type
    /// it finds and gives it its own copy of those properties. A missing device throws
    /// PosControlException with NoExist and a missing service object with NoService, while a DLL
    /// that fails to load or does not reference this assembly is skipped.
    /// </summary>
    public class DeviceInfo
    {
        internal DeviceInfo(string type, string serviceObjectName, Dictionary<string, string> properties)
        {
            Type = type;
            ServiceObjectName = serviceObjectName;
            Properties = properties;
        }

        public string Type { get; private set; }
        public string ServiceObjectName { get; private set; }
        internal Dictionary<string, string> Properties { get; private set; }
    }

    public class PosExplorer
    {
        static string Folder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public DeviceInfo GetDevice(string type, string logicalName)
        {
            string file = Environment.GetEnvironmentVariable("POS_CONFIGURATION");
            XmlDocument config = new XmlDocument();
            config.Load(string.IsNullOrEmpty(file) ? Path.Combine(Folder, "PosConfiguration.xml") : file);
            foreach (XmlElement device in config.SelectNodes("/PosConfiguration/Device"))
            {
                if (device.GetAttribute("Type") != type || device.GetAttribute("LogicalName") != logicalName)
                {
                    continue;
                }
                Dictionary<string, string> properties = new Dictionary<string, string>();
                foreach (XmlElement property in device.SelectNodes("Property"))
                {
                    properties[property.GetAttribute("Name")] = property.GetAttribute("Value");
                }
                return new DeviceInfo(type, device.GetAttribute("ServiceObject"), properties);
            }
            throw new PosControlException("No " + type + " device named " + logicalName, ErrorCode.NoExist);
        }

        public PosCommon CreateInstance(DeviceInfo device)
        {
            foreach (string file in Directory.GetFiles(Folder, "*.dll"))
            {
                foreach (Type type in ServiceObjectTypes(file))
                {
                    ServiceObjectAttribute attribute = (ServiceObjectAttribute)Attribute.GetCustomAttribute(type, typeof(ServiceObjectAttribute));
                    if (attribute != null && attribute.DeviceType == device.Type && attribute.Name == device.ServiceObjectName)
                    {
                        PosCommon instance = (PosCommon)Activator.CreateInstance(type);
                        instance.ConfigurationProperties = new Dictionary<string, string>(device.Properties);
                        return instance;
                    }
                }
            }
            throw new PosControlException("No service object " + device.ServiceObjectName, ErrorCode.NoService);
        }

        static IEnumerable<Type> ServiceObjectTypes(string file)
        {
            try
            {
                Assembly assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                {
                    if (reference.Name == typeof(PosExplorer).Assembly.GetName().Name)
                    {
                        return assembly.GetTypes();
                    }
                }
            }
            catch (Exception)
            {
                // not an assembly that this process can load: it holds no service object
            }
            return new Type[0];
        }
    }
}
