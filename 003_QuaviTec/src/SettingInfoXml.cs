/*
 * Merges a device list embedded as a string resource into SettingInfo.xml in the SetupPOS folder,
 * so InstallInfo.Create must run before construction. The constructor parses the resource and,
 * when the destination file exists, loads it with XmlResolver null so external references are not
 * fetched. WriteToDestination first records each category's device values in the installer state.
 * It then adds missing categories and devices into the existing DeviceSettings element, or saves
 * the whole resource over the file when there is none.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Xml;

namespace QuaviTec {
    public class SettingInfoXml {
        private XmlDocument _srcDoc;
        private XmlDocument _dstDoc;

        public string DstFile { get; private set; }
        public bool Exists { get; private set; }

        public SettingInfoXml() {
            _srcDoc = new XmlDocument();
            _srcDoc.LoadXml(Properties.Resources.Devices);

            DstFile = InstallInfo.Get.SetupPOSPath + @"\SettingInfo.xml";
            Exists = File.Exists(DstFile);

            if (Exists) {
                _dstDoc = new XmlDocument();
                _dstDoc.XmlResolver = null;
                _dstDoc.Load(DstFile);
            }
        }

        public void WriteToDestination(IDictionary stateSaver) {
            StringDictionary selectedDeviceMap = new StringDictionary();
            // Takes the first DeviceSettings in document order. If the resource has none, the next
            // line throws NullReferenceException.
            XmlNode srcDeviceSettingsNode = _srcDoc.DocumentElement.SelectSingleNode("descendant::DeviceSettings");
            foreach (XmlNode deviceCategoryNode in srcDeviceSettingsNode.SelectNodes("descendant::CategorySetting")) {
                string category = deviceCategoryNode.Attributes["Name"].Value;
                List<string> selectedDevices = new List<string>();

                XmlNodeList deviceNodes = deviceCategoryNode.SelectNodes("descendant::DeviceSetting");
                foreach (XmlNode deviceNode in deviceNodes) {
                    selectedDevices.Add(deviceNode.Attributes["Value"].Value);
                }

                // Values are joined with "|", so a category holding devices "A" and "B" maps to
                // "A|B". StringDictionary keys ignore case, and a repeated category name throws
                // ArgumentException.
                selectedDeviceMap.Add(category, string.Join("|", selectedDevices.ToArray()));
            }

            stateSaver.Add("FISCALDEVICES", selectedDeviceMap);

            XmlNode dstDeviceSettingsNode = null;
            if(_dstDoc != null) {
                XmlNode rootNode = _dstDoc.DocumentElement;
                dstDeviceSettingsNode = rootNode.SelectSingleNode("descendant::DeviceSettings");
                if (dstDeviceSettingsNode != null) {
                    AddDevices(srcDeviceSettingsNode, dstDeviceSettingsNode);
                    _dstDoc.Save(DstFile);
                }
            }
            
            // Also reached when the file exists but has no DeviceSettings. In that case its whole
            // content is replaced by the resource document.
            if(dstDeviceSettingsNode == null) {
                _srcDoc.Save(DstFile);
            }
        }

        /// <summary>
        /// The merge only adds: categories match on Name and devices on Value by exact string
        /// comparison, and nothing already in the destination is changed or removed.
        /// </summary>
        private void AddDevices(XmlNode srcDeviceSettingsNode, XmlNode dstDeviceSettingsNode) {
            foreach (XmlNode deviceCategoryNode in srcDeviceSettingsNode.SelectNodes("descendant::CategorySetting")) {
                string category = deviceCategoryNode.Attributes["Name"].Value;

                XmlNodeList dstCategoryNodes = dstDeviceSettingsNode.SelectNodes("descendant::CategorySetting");
                XmlNode dstCategoryNode = null;
                foreach (XmlNode testDstCategoryNode in dstCategoryNodes) {
                    if(testDstCategoryNode.Attributes["Name"].Value == category) {
                        dstCategoryNode = testDstCategoryNode;
                        break;
                    }
                }

                if(dstCategoryNode == null) {
                    // ImportNode makes a deep copy owned by the destination document, which
                    // AppendChild requires. The device loop below then finds every device already
                    // present and adds none.
                    dstCategoryNode = _dstDoc.ImportNode(deviceCategoryNode, true);
                    dstDeviceSettingsNode.AppendChild(dstCategoryNode);
                }

                XmlNodeList srcDeviceNodes = deviceCategoryNode.SelectNodes("descendant::DeviceSetting");
                foreach (XmlNode srcDeviceNode in srcDeviceNodes) {
                    string value = srcDeviceNode.Attributes["Value"].Value;

                    // The descendant axis also matches DeviceSetting elements nested at any depth
                    // inside the category.
                    XmlNodeList dstDeviceNodes = dstCategoryNode.SelectNodes("descendant::DeviceSetting");
                    XmlNode dstDeviceNode = null;
                    foreach (XmlNode testDstDeviceNode in dstDeviceNodes) {
                        if(testDstDeviceNode.Attributes["Value"].Value == value) {
                            dstDeviceNode = testDstDeviceNode;
                            break;
                        }
                    }

                    if(dstDeviceNode == null) {
                        dstDeviceNode = _dstDoc.ImportNode(srcDeviceNode, true);
                        dstCategoryNode.AppendChild(dstDeviceNode);
                    }
                }
            }
        }
    }
}
