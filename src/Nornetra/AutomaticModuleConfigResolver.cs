/*
 * Picks an embedded .mcc configuration for each connected board from its product type, the
 * connected simulator, the loaded aircraft name and whether a NornetraNXi process is running, then
 * loads its input and output items into in-memory lookups. The module connect and disconnect
 * callbacks keep _connectedModules current and drop items by serial. The simulator callbacks set
 * the connection flags and reload every module through _Reset(). GetConfigFileForModule builds the
 * resource name, LoadModuleConfig reads it, and GetConfigItemFromButtonEvent and
 * GetOutputConfigItems hand out the results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using PrineTra;
using System.Reflection;
using System.Diagnostics;

namespace Nornetra
{
    public class AutomaticModuleConfigResolver
    {
        /// <summary>
        /// Keys into CONFIGS for the fallback tables, next to the aircraft-name keys.
        /// </summary>
        const String XPLANE_DEFAULT_AFCT = "XPLANEDEFAULT";
        const String MSFS_DEFAULT_AFCT = "MSFSDEFAULT";
        const String NORNETRA_NXi_AFCT = "NORNETRANXI";
        /// <summary>
        /// Set only by the two connection callbacks; they choose both the fallback table and the
        /// resource folder.
        /// </summary>
        bool isXPlaneConnected = false;
        bool isMSFS2020Connected = false;
        bool isPrepar3DConnected = false;
        /// <summary>
        /// Set when a Nornetra AV_CAN_BUS_Gateway connects while a simulator is connected, and
        /// cleared when a registered gateway disconnects.
        /// </summary>
        bool hasCanBusGatewayConnected = false;

        /// <summary>
        /// Outer key is a default key or a lowercase aircraft name; the inner map gives a resource
        /// base name per product. Example: aircraft "DA42.acf" with only the X-Plane flag set
        /// yields "PrineTra.Configs.X_Plane.Nornetra_DA42.CAN_Gateway.mcc" for a gateway. The NXi
        /// table maps GDU1040A and GDU1040 to the "GDU 1044B" config.
        /// </summary>
        private Dictionary<string, Dictionary<NornetraBoardInfo.ProductType, string>> CONFIGS = new Dictionary<string, Dictionary<NornetraBoardInfo.ProductType, string>>()
        {
            {
                XPLANE_DEFAULT_AFCT,
                new Dictionary<NornetraBoardInfo.ProductType, string>() {
                    { NornetraBoardInfo.ProductType.GDU1040A, "GDU 1040A" },
                    { NornetraBoardInfo.ProductType.GDU1044B, "GDU 1044B" },
                    { NornetraBoardInfo.ProductType.GDU1055, "GDU 1055" },
                    { NornetraBoardInfo.ProductType.GDU1040, "GDU 1040" },
                    { NornetraBoardInfo.ProductType.GMA1347, "GMA 1347" },
                    { NornetraBoardInfo.ProductType.GMC710, "GMC 710" },
                    { NornetraBoardInfo.ProductType.GDU1500, "GDU 1500" },
                    { NornetraBoardInfo.ProductType.GCU475, "GCU 475" },
                    { NornetraBoardInfo.ProductType.DA42_Throttle , "DA42 Throttle" },
                    { NornetraBoardInfo.ProductType.DA42_ElevatorTrim , "DA42 Elevator Trim" },
                    { NornetraBoardInfo.ProductType.DA42_RudderTrim , "DA42 Rudder Trim" }
                }
            },
            {
                "cirrussf50",
                new Dictionary<NornetraBoardInfo.ProductType, string>()  {
                    { NornetraBoardInfo.ProductType.GMC710, "GMC 710 SF50" },
                }
            },
            {
                "tbm900",
                new Dictionary<NornetraBoardInfo.ProductType, string>()
                {
                    { NornetraBoardInfo.ProductType.GCU475, "HotStart_TBM_900.GCU 475" } ,
                    { NornetraBoardInfo.ProductType.GMC710, "HotStart_TBM_900.GMC 710" },
                    { NornetraBoardInfo.ProductType.GMA1347, "HotStart_TBM_900.GMA 1347" },
                }
            },
            {
                "da42",
                new Dictionary<NornetraBoardInfo.ProductType, string>()
                {
                    { NornetraBoardInfo.ProductType.AV_CAN_BUS_Gateway, "Nornetra_DA42.CAN_Gateway" },
                }
            },
            {
                "da40-xp12",
                new Dictionary<NornetraBoardInfo.ProductType, string>()
                {
                    { NornetraBoardInfo.ProductType.AV_CAN_BUS_Gateway, "Nornetra_DA40.CAN_Gateway" },
                    { NornetraBoardInfo.ProductType.DA42_Throttle, "Nornetra_DA40.DA42 Throttle" },
                }
            },
            {
                "da62",
                new Dictionary<NornetraBoardInfo.ProductType, string>()
                {
                    { NornetraBoardInfo.ProductType.AV_CAN_BUS_Gateway, "Nornetra_DA62.CAN_Gateway" },
                }
            },
            {
                MSFS_DEFAULT_AFCT,
                new Dictionary<NornetraBoardInfo.ProductType, string>() {
                    { NornetraBoardInfo.ProductType.GDU1040A, "GDU 1040A" },
                    { NornetraBoardInfo.ProductType.GDU1044B, "GDU 1044B" },
                    { NornetraBoardInfo.ProductType.GDU1055, "GDU 1055" },
                    { NornetraBoardInfo.ProductType.GDU1040, "GDU 1040" },
                    { NornetraBoardInfo.ProductType.GMA1347, "GMA 1347" },
                    { NornetraBoardInfo.ProductType.GMC710, "GMC 710" },
                    { NornetraBoardInfo.ProductType.GCU475, "GCU 475" },
                    { NornetraBoardInfo.ProductType.GDU1500, "GDU 1500" },
                }
            },
            {
                NORNETRA_NXi_AFCT,
                new Dictionary<NornetraBoardInfo.ProductType, string>() {
                    { NornetraBoardInfo.ProductType.GDU1040A, "GDU 1044B" },
                    { NornetraBoardInfo.ProductType.GDU1044B, "GDU 1044B" },
                    { NornetraBoardInfo.ProductType.GDU1055, "GDU 1055" },
                    { NornetraBoardInfo.ProductType.GDU1040, "GDU 1044B" },
                    { NornetraBoardInfo.ProductType.GMC710, "GMC 710" },
                    { NornetraBoardInfo.ProductType.GDU1500, "GDU 1500" },
                    { NornetraBoardInfo.ProductType.GCU475, "GCU 475" },
                    { NornetraBoardInfo.ProductType.GMA1347, "GMA 1347" },
                }
            }
        };

        /// <summary>
        /// Lowercase aircraft name without ".acf", or "" when none is known; looked up directly as
        /// a CONFIGS key.
        /// </summary>
        string loadedAircraftName = "";
        /// <summary>
        /// Each key is serial + type + input name; the list holds every item that shares that key.
        /// </summary>
        Dictionary<string, List<PrineTra.InputConfigItem>> _inputConfigItems = new Dictionary<string, List<InputConfigItem>>();
        List<PrineTra.OutputConfigItem> _outputConfigItems = new List<OutputConfigItem>();
        /// <summary>
        /// Every module reported as connected, keyed by serial, including non-Nornetra boards, so a
        /// later _Reset() can load them.
        /// </summary>
        Dictionary<String, PrineTra.PrineTraModule> _connectedModules = new Dictionary<string, PrineTraModule>();
        public AutomaticModuleConfigResolver()
        {
        }

        /// <summary>
        /// Plain concatenation with no separator, e.g. "A1" + "Button" + "X" gives "A1ButtonX".
        /// LoadModuleConfig and GetConfigItemFromButtonEvent must build the key the same way for
        /// lookups to hit.
        /// </summary>
        string GenerateInputKey(string serial, string inputType, string inputName)
        {
            return serial + inputType + inputName;
        }

        /// <summary>
        /// Checked again each time a config file is resolved, so the result follows the process
        /// list at that moment.
        /// </summary>
        bool IsNornetraNXiOpened()
        {
            return Process.GetProcessesByName("NornetraNXi").Any();
        }

        // we recognize what to load based on the board type,
        // the loaded aircraft and the connected sim
        string GetConfigFileForModule(ref PrineTraModule module)
        {

            // special treatment for NornetraNXi aircrafts
            string assyPath = "";
            // Resource base name; it gets a screen suffix, a firmware version suffix and ".mcc"
            // below.
            string assyName = "";

            NornetraBoardInfo boardInfo = module.BoardInfo;
            bool NornetraNXiRunning = IsNornetraNXiOpened();
            bool UsedNornetraNXiConfig = false;
            // A running NornetraNXi process overrides any aircraft or simulator match, even when no
            // simulator is connected.
            if (NornetraNXiRunning && CONFIGS[NORNETRA_NXi_AFCT].ContainsKey(boardInfo.Product))
            {
                UsedNornetraNXiConfig = true;
                assyName = CONFIGS[NORNETRA_NXi_AFCT][boardInfo.Product];
            }
            else if (CONFIGS.ContainsKey(loadedAircraftName) && CONFIGS[loadedAircraftName].ContainsKey(boardInfo.Product))
            {
                // An aircraft-specific entry wins over both simulator defaults, even when no
                // simulator flag is set.
                assyName = CONFIGS[loadedAircraftName][boardInfo.Product];
            }
            else if (isXPlaneConnected && CONFIGS[XPLANE_DEFAULT_AFCT].ContainsKey(boardInfo.Product))
            {
                // When both flags are set, the X-Plane table is tried before the MSFS one.
                assyName = CONFIGS[XPLANE_DEFAULT_AFCT][boardInfo.Product];
            }
            else if (isMSFS2020Connected && CONFIGS[MSFS_DEFAULT_AFCT].ContainsKey(boardInfo.Product))
            {
                assyName = CONFIGS[MSFS_DEFAULT_AFCT][boardInfo.Product];
            }
            else
            {
                // LoadModuleConfig logs the null result and loads nothing for this module.
                return null;
            }

            // The folder follows the same priority as the lookup: the NXi folder is used only when
            // the NXi table was actually used. With no simulator flag set the prefix stays empty,
            // giving "PrineTra.Configs.".
            if (NornetraNXiRunning && UsedNornetraNXiConfig)
                assyPath = "NornetraNXi.";
            else if (isXPlaneConnected)
                assyPath = "X_Plane.";
            else if (isMSFS2020Connected)
                assyPath = "MSFS2020.";

            // Example: NXi not running, X-Plane connected, GDU1055 as PFD gives
            // "PrineTra.Configs.X_Plane.GDU 1055 - PFD.mcc".
            assyPath = "PrineTra.Configs." + assyPath;

            // if it's a G1000 MFD/PFD, we need some more checks here
            if (boardInfo.Product == NornetraBoardInfo.ProductType.GDU1040A ||
                boardInfo.Product == NornetraBoardInfo.ProductType.GDU1044B ||
                boardInfo.Product == NornetraBoardInfo.ProductType.GDU1055 ||
                boardInfo.Product == NornetraBoardInfo.ProductType.GDU1040 ||
                boardInfo.Product == NornetraBoardInfo.ProductType.GDU1500)
            {
                // GDU1500 always gets " - MFD"; the other displays get PFD, PFD2 or MFD according
                // to the module's screen type.
                if (module.G1000ScreenType == PrineTraModule.G1000ScreenTypes.PFD && boardInfo.Product != NornetraBoardInfo.ProductType.GDU1500)
                {
                    assyName += " - PFD";
                }
                else if (module.G1000ScreenType == PrineTraModule.G1000ScreenTypes.PFD2 && boardInfo.Product != NornetraBoardInfo.ProductType.GDU1500)
                {
                    assyName += " - PFD2";
                }
                else
                    assyName += " - MFD";
            }

            // Newer firmware versions may have their own config. We try to load a config containing the
            // Major firmware version in the file name. If it's not found, the old file remains.
            System.Version newNornetraFirmware = module.BoardInfo.ProductVersion;
            // Only firmware 2.x and later probes for versioned files. For version 2.3 it tries
            // "name V2" and then "name V2_3", and the later hit wins; if neither resource exists,
            // the base name stays. With minor 0 both probes look up the same name.
            if (newNornetraFirmware != null && newNornetraFirmware.Major > 1)
            {
                var fallback = assyName;
                var newResourceName = assyName + " V" + newNornetraFirmware.Major.ToString();
                var resourceFullName = assyPath + newResourceName + ".mcc";
                try
                {
                    // GetManifestResourceStream returns null for a missing resource; the stream is
                    // opened only to test that it exists and is closed at once.
                    Stream configStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceFullName);
                    if (configStream != null)
                    {
                        fallback = newResourceName;
                        configStream.Close();
                    }
                }
                catch (Exception) { }
                newResourceName = assyName + " V" + newNornetraFirmware.Major.ToString() + (newNornetraFirmware.Minor > 0 ? "_" + newNornetraFirmware.Minor.ToString() : "");
                resourceFullName = assyPath + newResourceName + ".mcc";
                try
                {
                    Stream configStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceFullName);
                    if (configStream != null)
                    {
                        fallback = newResourceName;
                        configStream.Close();
                    }
                }
                catch (Exception) { }
                assyName = fallback;
            }

            assyName = assyName + ".mcc";

            return assyPath + assyName;
        }

        /// <summary>
        /// Resolves the file, then reads every "settings" element of the input and output sections.
        /// Input items are grouped by key and appended; output items are tagged with the module
        /// serial so a disconnect can remove them.
        /// </summary>
        private void LoadModuleConfig(PrineTraModule module)
        {
            string configFile = GetConfigFileForModule(ref module);
            if (configFile == null) {
                Log.Instance.log("AutomaticModuleConfigResolver: Can't find auto config for " + module.BoardInfo.ProductName + "/" + module.Serial + ((!isMSFS2020Connected && !isPrepar3DConnected && !isXPlaneConnected) ? " (no sim connected)" : ""), LogSeverity.Error);
                return;
            }
            var cfg = new PrineTra.ConfigFile(configFile);
            Log.Instance.log("AutomaticModuleConfigResolver.LoadModuleConfig(). File: " + cfg.FileName, LogSeverity.Debug);
            cfg.IsEmbeddedResource = true;
            // A file that fails to open leaves this module without items and raises no error here.
            if (cfg.OpenFile() == false) return;
            XmlReader rdr = cfg.getInputConfig();
            while (rdr.Read())
            {
                if (rdr.LocalName != "settings") continue;
                InputConfigItem cfgItem = new InputConfigItem();
                cfgItem.ReadXml(rdr);
                cfgItem.ModuleSerial = module.Serial;
                // A non-empty CanNodeID replaces the name in the key, so CAN inputs are matched by
                // node id.
                string inputName = cfgItem.CanNodeID.Length > 0 ? cfgItem.CanNodeID : cfgItem.Name;
                string inputKey = GenerateInputKey(module.Serial, cfgItem.Type, inputName);
                if (!_inputConfigItems.ContainsKey(inputKey))
                {
                    _inputConfigItems[inputKey] = new List<InputConfigItem>();
                }
                _inputConfigItems[inputKey].Add(cfgItem);
            }
            XmlReader rdrOut = cfg.getOutputConfig();
            while (rdrOut.Read())
            {
                if (rdrOut.LocalName != "settings")
                    continue;
                OutputConfigItem cfgItem = new OutputConfigItem();
                cfgItem.ReadXml(rdrOut);
                cfgItem.DisplaySerial = module.Serial;
                _outputConfigItems.Add(cfgItem);
            }
        }

        /// <summary>
        /// Clears every item and reloads all connected modules.
        /// </summary>
        public void Reset()
        {
            _Reset((PrineTraModule)null);
        }

        // Clears all configs for all modules.
        // If we know which module was changed only reset it.
        private void _Reset(PrineTraModule module = null)
        {
            PrineTra.Log.Instance.log("AutomaticModuleConfigResolver._Reset(" + module + ")", LogSeverity.Debug);
            // Only a full reset clears the lookups; a single-module reset leaves the existing
            // items in place and loads that module's config.
            if (module == null)
            {
                Log.Instance.log("AutomaticModuleConfigResolver: Clearing all configs.", LogSeverity.Debug);
                _outputConfigItems.Clear();
                _inputConfigItems.Clear();
            }
            foreach (var entry in _connectedModules)
            {
                // Every known module is reloaded, including non-Nornetra boards. A board with no
                // matching product simply logs an error.
                if(module == null || entry.Value.Serial == module.Serial)
                    LoadModuleConfig(entry.Value);
            }
            
        }

        /// <summary>
        /// True when any of the three simulator flags is set.
        /// </summary>
        bool IsSimConnected()
        {
            return isMSFS2020Connected || isPrepar3DConnected || isXPlaneConnected;
        }

        /// <summary>
        /// A serial already registered is ignored. A new module is always stored, but its config is
        /// loaded only for a Nornetra board while a simulator is connected; otherwise the next
        /// simulator connection loads it through _Reset().
        /// </summary>
        public void OnModuleConnected(PrineTraModule module)
        {
            // only do something with connected modules if they're nornetra boards
            if (_connectedModules.ContainsKey(module.Serial))
                return;

            _connectedModules[module.Serial] = module;

            if (!module.isNornetraBoard || !IsSimConnected())
                return;

            if (module.BoardInfo.Product == NornetraBoardInfo.ProductType.AV_CAN_BUS_Gateway)
                hasCanBusGatewayConnected = true;

            _Reset(module);
        }

        /// <summary>
        /// Removes items by serial even when the module was never registered, and only drops the
        /// registration and gateway flag for a known serial.
        /// </summary>
        public void OnModuleDisconnected(ref PrineTraModule module)
        {
            // only do something with removed modules if we really had that module
            var serial = module.Serial;
            // Keys are collected with ToList() first, because removing entries while enumerating
            // the dictionary would throw. A whole list is dropped as soon as any of its items has
            // this serial.
            var inputKeys = _inputConfigItems.Where(entry => entry.Value.Any(item => item.ModuleSerial == serial)).Select(entry => entry.Key).ToList();
            foreach (var inputKey in inputKeys)
            {
                _inputConfigItems.Remove(inputKey);
            }
            // Iterating backwards keeps RemoveAt from shifting items that have not been checked
            // yet.
            for (int i = _outputConfigItems.Count - 1; i >= 0; i--)
            {
                if (_outputConfigItems[i].DisplaySerial == module.Serial)
                    _outputConfigItems.RemoveAt(i);
            }
            if (_connectedModules.ContainsKey(module.Serial))
            {
                if (module.BoardInfo.Product == NornetraBoardInfo.ProductType.AV_CAN_BUS_Gateway)
                    hasCanBusGatewayConnected = false;
                _connectedModules.Remove(module.Serial);
            }
        }

        /// <summary>
        /// "DA42.acf" becomes "da42"; a name without ".acf" is only lowercased. A disconnect clears
        /// the flag but keeps the loaded items until the next reset.
        /// </summary>
        public void OnXPlaneConnectionChange(bool isConnected, string aircraftName)
        {
                isXPlaneConnected = isConnected;
                loadedAircraftName = aircraftName == null? "" : aircraftName.Split(new string[] { ".acf" }, StringSplitOptions.None)[0].ToLower();
                if (isConnected)
                {
                    _Reset();
                }
        }

        public void OnSimConnectConnectionChange(bool isConnected)
        {
                // Each flag needs both a connection and a running process with the matching name;
                // if neither process is found, both stay false, yet _Reset() still runs and
                // aircraft or NXi matches can apply.
                isPrepar3DConnected = isConnected && Process.GetProcessesByName("prepar3d").Length != 0;
                isMSFS2020Connected = isConnected && ((Process.GetProcessesByName("FlightSimulator").Length != 0) || (Process.GetProcessesByName("FlightSimulator2024").Length != 0));
                if (isConnected)
                {
                    _Reset();
                }
        }

        /// <summary>
        /// Returns null when no item matches; the event's Type.ToString() has to equal the Type
        /// string read from the config for the key to match.
        /// </summary>
        public List<InputConfigItem> GetConfigItemFromButtonEvent(ButtonArgs eventArgs)
        {
            var inputKey = GenerateInputKey(eventArgs.Serial, eventArgs.Type.ToString(), eventArgs.ButtonName);
            if (_inputConfigItems.ContainsKey(inputKey))
            {
                return _inputConfigItems[inputKey];
            }
            return null;
        }

        /// <summary>
        /// Returns a reference to the field itself, so callers see later additions and removals.
        /// </summary>
        public ref List<OutputConfigItem> GetOutputConfigItems()
        {
            return ref _outputConfigItems;
        }
    }
}
