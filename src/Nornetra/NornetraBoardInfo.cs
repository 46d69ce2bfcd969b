/*
 * Describes the USB boards the program knows about and holds them in a fixed catalogue, BOARDS.
 * Each entry carries USB vendor and product IDs, a product type, an unversioned name with a
 * hardware version, a firmware version string, a microcontroller type, a capability list and
 * optionally a second entry for the board's bootloader. The full constructor links that bootloader
 * back to its board through a private parent field. The bootloader then takes McuType from the
 * board, and also the board's name and firmware version when building a file name while its own
 * are empty. ProductName, SKU and the firmware file name are worked out each time they are read,
 * so there is nothing precomputed to keep in step.
 */
using System.Collections.Generic;

namespace Nornetra
{
    /// <summary>
    /// One catalogue entry: either an application board or the bootloader of one. The two are told
    /// apart only by a non-null parent, which this class never exposes. VID, PID, Product,
    /// LatestFirmwareVersion and Bootloader are public writable fields, so any caller can change
    /// the shared BOARDS entries in place.
    /// </summary>
    public class NornetraBoardInfo
    {
     

        /// <summary>
        /// Set only in the full constructor, on the Bootloader passed to it, so it always points
        /// from a bootloader entry to its board. McuType and getLatestFirmwareFileName read through
        /// it; every other member uses this entry's own fields. It is null for application boards
        /// and for any entry never handed to that constructor as a bootloader.
        /// </summary>
        private NornetraBoardInfo parent = null;

        /// <summary>
        /// Product family of an entry. Several catalogue entries share one value and differ only in
        /// ProductVersion and PID, so this value alone does not pick out a revision.
        /// </summary>
        public enum ProductType
        {
            /// <summary>
            /// Default of the Product field, kept by the first two constructors when no type is
            /// given. Catalogue entries whose product has no member of its own also use it, such as
            /// the Mustang boards and DA42_AuxPumps. For those entries only the name tells the
            /// products apart.
            /// </summary>
            NONE,
            GMC710,
            GCU475,
            GDU1040A,
            GDU1040,
            GDU1044B,
            GDU1055,
            GMA1347,
            GDU1500,
            AV_CAN_NODE,
            AV_CAN_BUS_Gateway,
            DA42_Throttle,
            DA42_ElevatorTrim,
            DA42_RudderTrim
        };


        /// <summary>
        /// The name of the microcontroller.
        /// </summary>
        public enum MCUType
        {
            /// <summary>
            /// ATMEGA32u4
            /// </summary>
            ATMEGA32u4,
            /// <summary>
            /// AT90USB1287
            /// </summary>
            AT90USB1287,   //AT90USB1287
            /// <summary>
            /// ATMEGA3284p
            /// </summary>
            ATMEGA3284P,
        }

        /// <summary>
        /// Backing value for McuType on entries without a parent. Only the full constructor sets
        /// it; the other two leave the enum default, the member with underlying value 0, which is
        /// ATMEGA32u4.
        /// </summary>
        private MCUType _mcuType;

        /// <summary>
        /// Optional features an entry may have, tested through hasCapability. In the catalogue,
        /// LCDScreen goes to the display units and LCDBrightnessControl is added on some of them.
        /// CAN_BUS is given only to the gateway entry.
        /// </summary>
        public enum NornetraBoardCapability
        {
            LCDScreen,
            LCDBrightnessControl,
            /// <summary>
            /// In the catalogue this is held by the Mustang boards, the gateway and three of the
            /// four DA42 entries; DA42_ElevatorTrim lacks it.
            /// </summary>
            Retrigger,
            /// <summary>
            /// Held in the catalogue by both Mustang_Throttle revisions, DA42_Throttle,
            /// DA42_ElevatorTrim and Mustang_Emergency_Break.
            /// </summary>
            ThrottleMotorisedAxis,            
            CAN_BUS
        }
        /// <summary>
        /// MCU type
        /// </summary>
        public MCUType McuType { get
            {
                // A bootloader entry reports its board's MCU, because the constructor used for
                // bootloaders takes no MCU argument. For example, the GCU475 V3 bootloader answers
                // AT90USB1287 rather than its own default of ATMEGA32u4. The call follows parent
                // links upward until it reaches an entry with no parent.
                if (parent != null) return parent.McuType;
                // Reached only on an entry with no parent, so only a board's own setting is ever
                // returned.
                return _mcuType;
            } 
        }
        
        
       


        /// <summary>
        /// The product USB Vendor ID (VID).
        /// </summary>
        public int VID;
        /// <summary>
        /// The product USB Product ID (PID).
        /// </summary>
        public int PID;

        /// <summary>
        /// Public and settable. The minimal constructor never assigns it, so entries built that way
        /// stay NONE unless a caller changes the field.
        /// </summary>
        public ProductType Product = ProductType.NONE;

        /// <summary>
        /// Explicit override for SKU. While it is null the getter derives a code from the
        /// unversioned name each time it is read.
        /// </summary>
        private string _SKU;
        /// <summary>
        /// Stock keeping unit
        /// </summary>
        public string SKU
        {
            get
            {
                // An explicit value, set through the setter or the full constructor's SKU
                // argument, always wins over the derived code, even if it is an empty string.
                if (_SKU != null)
                    return (_SKU);
                // Prefixes are tested in the order GCU, GMC, GDU, and the first match decides.
                // Replace removes every occurrence of the prefix, so "GCU475" gives "AV.GCU.475"
                // and "GDU1044B" gives "AV.GDU.1044B". The unversioned name is used, so all
                // revisions of a board share one SKU.
                if (_ProductName.Contains("GCU"))
                    return ("AV.GCU." + _ProductName.Replace("GCU", ""));
                if (_ProductName.Contains("GMC"))
                    return ("AV.GMC." + _ProductName.Replace("GMC", ""));
                if (_ProductName.Contains("GDU"))
                    return ("AV.GDU." + _ProductName.Replace("GDU", ""));

                // A name that contains none of the prefixes is returned unchanged, e.g.
                // "Mustang_MIP", and an empty name gives an empty SKU. The parent is not consulted
                // here, so a bootloader derives its SKU from its own name.
                return (_ProductName);
            }
            set
            {
                // Assigning null brings the derived code back, since the getter checks only for
                // null.
                _SKU = value;   
            }
        }


        /// <summary>
        /// Only the second and third constructors set this, and there is no setter. It stays false
        /// otherwise, and no catalogue entry passes true.
        /// </summary>
        private bool _eepromConfig;
        /// <summary>
        /// hasEEPROMConfig
        /// </summary>
        public bool hasEEPROMConfig
        {
            get
            {
                return _eepromConfig;
            }
        }






        /// <summary>
        /// Null means no capabilities at all. The minimal constructor and every catalogue
        /// bootloader leave it null, as do catalogue entries built with capabilities: null. The
        /// constructors store the caller's list reference itself, so later changes to that list
        /// show up in hasCapability.
        /// </summary>
        private List<NornetraBoardInfo.NornetraBoardCapability> _capabilities;


        /// <summary>
        /// Minimal constructor used for the catalogue bootloaders. It sets only the IDs and the
        /// name, leaving ProductVersion null, LatestFirmwareVersion empty, Product at NONE, the MCU
        /// at its enum default and no capabilities. The MCU, and the firmware version used for the
        /// file name, are taken from the board once this entry is passed as Bootloader to the full
        /// constructor.
        /// </summary>
        public NornetraBoardInfo(int VID, int PID, string ProductName)
        {
            this.VID = VID;
            this.PID = PID;
            this._ProductName = ProductName;
        }

        /// <summary>
        /// Constructor with optional arguments but no version, firmware, MCU or bootloader.
        /// ProductName therefore returns the bare name. getLatestFirmwareFileName throws for such
        /// an entry unless LatestFirmwareVersion is assigned afterwards, because the entry has no
        /// parent to borrow from.
        /// </summary>
        public NornetraBoardInfo(int VID, int PID, ProductType productType = ProductType.NONE, string ProductName = "", bool hasEEPROMConfig = false, List<NornetraBoardCapability> capabilities = null)
        {
            this.VID = VID;
            this.PID = PID;
            this.Product = productType;
            _ProductName = ProductName;
            _eepromConfig = hasEEPROMConfig;
            // A null list is skipped and the field keeps its null default; hasCapability treats
            // that as having no capabilities.
            if (capabilities != null) _capabilities = capabilities;
        }

        /// <summary>
        /// Full constructor used by the catalogue. Besides filling in every field, it links the
        /// given Bootloader back to this entry, so the bootloader can fall back on this entry's MCU
        /// and firmware version.
        /// </summary>
        public NornetraBoardInfo(int VID, int PID, ProductType productType, string ProductName, System.Version ProductVersion, string FirmwareVersion, MCUType mcuType, List<NornetraBoardCapability> capabilities, NornetraBoardInfo Bootloader = null, bool hasEEPROMConfig = false, string SKU = null)
        {
            this.VID = VID;
            this.PID = PID;
            this.Product = productType;
            // Only a non-null SKU is stored, so passing null keeps the derived SKU. Running this
            // before the name is assigned is harmless, because the SKU getter reads the name only
            // when it is asked.
            if (SKU != null)
                this.SKU = SKU;
            this._ProductName = ProductName;
            this._ProductVersion = ProductVersion;
            // Bootloader stays a public field, so assigning another entry to it later does not set
            // that entry's parent; only this constructor creates the link.
            this.Bootloader = Bootloader;
            this.LatestFirmwareVersion = FirmwareVersion;
            this._mcuType = mcuType;
            this._eepromConfig = hasEEPROMConfig;
            // Stored even when null, unlike in the optional-argument constructor; hasCapability
            // gives the same answer either way.
            this._capabilities = capabilities;
            // Each catalogue entry builds its own bootloader object, so no link is overwritten. If
            // one bootloader instance were passed to two constructors, it would keep only the
            // later board as its parent.
            if (Bootloader != null) Bootloader.parent = this;
        }

        /// <summary>
        /// Hardware revision of the board. It is null unless set by the full constructor, there is
        /// no setter, and only Major and Minor are read.
        /// </summary>
        private System.Version _ProductVersion;
        public System.Version ProductVersion
        {
            get { return _ProductVersion; }
        }

        /// <summary>
        /// Contains the product name with the version in the Name_Vx_y format e.g. GDU1040_V2_6.
        /// </summary>
        public string ProductName
        {
            get
            {
                // A suffix is added only for versions above 1.0, meaning Major above 1 or Minor at
                // least 1. Traced through the catalogue: 1.0 gives "GDU1044B", 1.21 gives
                // "GDU1044B_V1_21", 2.0 gives "GDU1040A_V2" because a zero minor is dropped, and
                // 2.51 gives "GMC710_V2_51". Minor is written as a plain integer, so 2.5 gives
                // "_5" and 2.51 gives "_51"; Build and Revision never appear.
                if (_ProductVersion != null)
                    if (_ProductVersion.Major > 1 || _ProductVersion.Minor >= 1)
                        return _ProductName + "_V" + 
                            _ProductVersion.Major.ToString() + 
                            ((_ProductVersion.Minor > 0)?("_" + _ProductVersion.Minor.ToString()):"");
                // Reached with no version at all, or with version 1.0 or 0.0, which all yield the
                // bare name.
                return _ProductName;
            }
                
        }

        /// <summary>
        /// Contains the product name without the version.
        /// </summary>
        public string ProductNameWithoutVersion
        {
            get
            {
                // The name exactly as stored, and the same one SKU derives from. For a catalogue
                // bootloader this is its whole own name, e.g. "Nornetra GCU475 V3.B".
                return _ProductName;
            }

        }

        /// <summary>
        /// Every constructor assigns this, so the empty initializer only matters if a caller passes
        /// the default of the optional-argument constructor.
        /// </summary>
        private string _ProductName = "";

        /// <summary>
        /// Firmware version string with dots, such as "2.0.6". Empty means unset, which makes a
        /// bootloader borrow its board's value in getLatestFirmwareFileName. Only the full
        /// constructor assigns it, though callers may write the field at any time.
        /// </summary>
        public string LatestFirmwareVersion = "";

        /// <summary>
        /// Builds "nornetra_&lt;versioned name&gt;-&lt;firmware with dots as underscores&gt;.hex".
        /// For GCU475 version 3.3 with firmware "2.0.6" this is "nornetra_GCU475_V3_3-2_0_6.hex".
        /// The versioned name is used, so each hardware revision maps to its own file even when the
        /// firmware version is shared.
        /// </summary>
        public string getLatestFirmwareFileName() {
            // For a catalogue bootloader the name comes from itself and the version from its
            // board. The GCU475 V3 bootloader, for example, gives "nornetra_Nornetra GCU475
            // V3.B-2_0_6.hex".
            string pn = null;
            // The parent's name is used only when this entry's name is empty. Catalogue
            // bootloaders carry their own non-empty name, such as "Nornetra GCU475 V3.B", so that
            // name goes into the file name instead of the board's.
            if (ProductName.Length > 0) pn = ProductName;
            else if (parent != null) pn = parent.ProductName;

            // pn stays null only when this entry's name is empty and there is no parent. With a
            // parent, the parent's name is taken even if it is empty too, and then no exception is
            // raised and the file name starts with "nornetra_-".
            if (pn == null) throw new System.Exception("No product name.");

            string fv = null;
            // Same fallback as for the name. A board entry uses its own version; a bootloader's
            // empty field pulls in the board's version.
            if (LatestFirmwareVersion.Length > 0) fv = LatestFirmwareVersion;
            else if (parent != null) fv = parent.LatestFirmwareVersion;

            // Thrown for an entry with an empty firmware version and no parent, such as one built
            // by the first two constructors and never given a version later.
            if (fv == null) throw new System.Exception("No firmware version.");
            // Only the firmware part has its dots turned into underscores; the name goes in as it
            // is, spaces and dots included, so "2.0.6" becomes "2_0_6" while "V3.B" stays
            // unchanged.
            return "nornetra_" + pn + "-" + fv.Replace('.', '_') + ".hex";
        }

        /// <summary>
        /// Bootloader info.
        /// </summary>
        public NornetraBoardInfo Bootloader = null;



        public bool hasCapability(NornetraBoardInfo.NornetraBoardCapability capability)
        {
            // The null check comes first, so entries without a list answer false for every
            // capability instead of failing. Duplicates in the list make no difference to the
            // result.
            return _capabilities != null && _capabilities.Contains(capability);
        }

        /// <summary>
        /// Static catalogue of the board revisions the program knows; readonly fixes only the
        /// reference, so the list and its entries can still be changed. Every entry uses VID
        /// 0x16D0, firmware "2.0.6" and AT90USB1287, and each bootloader's PID is the board's PID
        /// plus one, e.g. 0x0E7A and 0x0E7B. VID and PID do not single out an entry: GCU475 3.0 and
        /// 3.3 share 0x0E7A, and 0x0E22 is shared by the Mustang throttle, the DA42 boards and
        /// others, which differ only in type, name or version.
        /// </summary>
        public static readonly List<NornetraBoardInfo> BOARDS = new List<NornetraBoardInfo>()
        {
            // GCU 475
            new NornetraBoardInfo(
                0x16D0,
                0x0E7A, 
                productType: NornetraBoardInfo.ProductType.GCU475,
                ProductName: "GCU475",
                ProductVersion: new System.Version(3, 0), 
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E7B, "Nornetra GCU475 V3.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E7A,
                productType: NornetraBoardInfo.ProductType.GCU475,
                ProductName: "GCU475",
                ProductVersion: new System.Version(3, 3),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E7B, "Nornetra GCU475 V3_3.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E8A,
                productType: NornetraBoardInfo.ProductType.GCU475,
                ProductName: "GCU475",
                ProductVersion: new System.Version(3, 6),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E8B, "Nornetra GCU475 V3_6.B")               
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0F06,
                productType: NornetraBoardInfo.ProductType.GCU475,
                ProductName: "GCU475",
                ProductVersion: new System.Version(3, 7),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0F07, "Nornetra GCU475 V3_7.B")                
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E2A,
                productType: NornetraBoardInfo.ProductType.GCU475,
                ProductName: "GCU475",
                ProductVersion: new System.Version(3, 8),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E2B, "Nornetra GCU475 V3_8.B")
            ),


            new NornetraBoardInfo(
                0x16D0,
                0x0E2A,
                productType: NornetraBoardInfo.ProductType.GCU475,
                ProductName: "GCU475",
                ProductVersion: new System.Version(3, 9),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E2B, "Nornetra GCU475 V3_9.B")
            ),

            // GMC 710

            new NornetraBoardInfo(
                0x16D0,
                0x0E7C,
                productType: NornetraBoardInfo.ProductType.GMC710,
                ProductName: "GMC710",
                ProductVersion: new System.Version(2, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E7D, "Nornetra GMC710 V2.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E7C,
                productType: NornetraBoardInfo.ProductType.GMC710,
                ProductName: "GMC710",
                ProductVersion: new System.Version(2, 5),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E7D, "Nornetra GMC710 V2_5.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E7C,
                productType: NornetraBoardInfo.ProductType.GMC710,
                ProductName: "GMC710",
                ProductVersion: new System.Version(2, 51),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E7D, "Nornetra GMC710 V2_51.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E24,
                productType: NornetraBoardInfo.ProductType.GMC710,
                ProductName: "GMC710",
                ProductVersion: new System.Version(3, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E25, "Nornetra GMC710 V3.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E24,
                productType: NornetraBoardInfo.ProductType.GMC710,
                ProductName: "GMC710",
                ProductVersion: new System.Version(3, 1),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E25, "Nornetra GMC710 V31.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E24,
                productType: NornetraBoardInfo.ProductType.GMC710,
                ProductName: "GMC710",
                ProductVersion: new System.Version(3, 2),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E25, "Nornetra GMC710 V32.B")
            ),

            // GDU 1044
            new NornetraBoardInfo(
                0x16D0,
                0x0E7E,
                productType: NornetraBoardInfo.ProductType.GDU1044B,
                ProductName: "GDU1044B",
                ProductVersion: new System.Version(1, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E7F, "Nornetra GDU1044B.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E16,
                productType: NornetraBoardInfo.ProductType.GDU1044B,
                ProductName: "GDU1044B",
                ProductVersion: new System.Version(1, 21),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E17, "Nornetra GDU1044B V1_21.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0F04,
                productType: NornetraBoardInfo.ProductType.GDU1044B,
                ProductName: "GDU1044B",
                ProductVersion: new System.Version(2, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0F05, "Nornetra GDU1044B V2.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0F04,
                productType: NornetraBoardInfo.ProductType.GDU1044B,
                ProductName: "GDU1044B",
                ProductVersion: new System.Version(2, 6),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0F05, "Nornetra GDU1044B V2_6.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0F04,
                productType: NornetraBoardInfo.ProductType.GDU1044B,
                ProductName: "GDU1044B",
                ProductVersion: new System.Version(2, 61),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0F05, "Nornetra GDU1044B V2_61.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0F04,
                productType: NornetraBoardInfo.ProductType.GDU1044B,
                ProductName: "GDU1044B",
                ProductVersion: new System.Version(2, 62),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0F05, "Nornetra GDU1044B V2_62.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0F04,
                productType: NornetraBoardInfo.ProductType.GDU1044B,
                ProductName: "GDU1044B",
                ProductVersion: new System.Version(2, 63),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0F05, "Nornetra GDU1044B V2_63.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E2E,
                productType: NornetraBoardInfo.ProductType.GDU1055,
                ProductName: "GDU1055",
                ProductVersion: new System.Version(2, 6),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E2F, "Nornetra GDU1055 V2_6.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E2E,
                productType: NornetraBoardInfo.ProductType.GDU1055,
                ProductName: "GDU1055",
                ProductVersion: new System.Version(2, 61),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E2F, "Nornetra GDU1055 V2_61.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E2E,
                productType: NornetraBoardInfo.ProductType.GDU1055,
                ProductName: "GDU1055",
                ProductVersion: new System.Version(2, 62),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E2F, "Nornetra GDU1055 V2_62.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E8E,
                productType: NornetraBoardInfo.ProductType.GDU1040A,
                ProductName: "GDU1040A",
                ProductVersion: new System.Version(1, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E8F, "Nornetra GDU1040A.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E18,
                productType: NornetraBoardInfo.ProductType.GDU1040A,
                ProductName: "GDU1040A",
                ProductVersion: new System.Version(1, 21),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E19, "Nornetra GDU1040A V1_21.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E20,
                productType: NornetraBoardInfo.ProductType.GDU1040A,
                ProductName: "GDU1040A",
                ProductVersion: new System.Version(2, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E21, "Nornetra GDU1040A V2.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E20,
                productType: NornetraBoardInfo.ProductType.GDU1040A,
                ProductName: "GDU1040A",
                ProductVersion: new System.Version(2, 6),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E21, "Nornetra GDU1040A V2_6.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E20,
                productType: NornetraBoardInfo.ProductType.GDU1040A,
                ProductName: "GDU1040A",
                ProductVersion: new System.Version(2, 61),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E21, "Nornetra GDU1040A V2_61.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E20,
                productType: NornetraBoardInfo.ProductType.GDU1040A,
                ProductName: "GDU1040A",
                ProductVersion: new System.Version(2, 62),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E21, "Nornetra GDU1040A V2_62.B")
            ),

            new NornetraBoardInfo(
               0x16D0, 0x0E26,
                productType: NornetraBoardInfo.ProductType.GDU1040,
                ProductName: "GDU1040",
                ProductVersion: new System.Version(2, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E27, "Nornetra GDU1040 V2.B")
            ),

            new NornetraBoardInfo(
               0x16D0, 0x0E26,
                productType: NornetraBoardInfo.ProductType.GDU1040,
                ProductName: "GDU1040",
                ProductVersion: new System.Version(2, 6),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E27, "Nornetra GDU1040 V2_6.B")
            ),

            new NornetraBoardInfo(
                0x16D0, 0x0E26,
                productType: NornetraBoardInfo.ProductType.GDU1040,
                ProductName: "GDU1040",
                ProductVersion: new System.Version(2, 61),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E27, "Nornetra GDU1040 V2_61.B")
            ),

            new NornetraBoardInfo(
                0x16D0, 0x0E26,
                productType: NornetraBoardInfo.ProductType.GDU1040,
                ProductName: "GDU1040",
                ProductVersion: new System.Version(2, 62),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E27, "Nornetra GDU1040 V2_62.B")
            ),

            new NornetraBoardInfo(
                0x16D0, 0x0E26,
                productType: NornetraBoardInfo.ProductType.GDU1040,
                ProductName: "GDU1040",
                ProductVersion: new System.Version(2, 63),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E27, "Nornetra GDU1040 V2_63.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E8C,
                productType: NornetraBoardInfo.ProductType.GMA1347,
                ProductName: "GMA1347",
                ProductVersion: new System.Version(1, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E8D, "Nornetra GMA1347.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E08,
                productType: NornetraBoardInfo.ProductType.GMA1347,
                ProductName: "GMA1347",
                ProductVersion: new System.Version(2, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E09, "Nornetra GMA1347 V2.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E08,
                productType: NornetraBoardInfo.ProductType.GMA1347,
                ProductName: "GMA1347",
                ProductVersion: new System.Version(2, 1),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E09, "Nornetra GMA1347 V2_1.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E08,
                productType: NornetraBoardInfo.ProductType.GMA1347,
                ProductName: "GMA1347",
                ProductVersion: new System.Version(2, 2),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: null,
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E09, "Nornetra GMA1347 V2_2.B")
            ),


            // GDU1500 G1000 Display

            new NornetraBoardInfo(
                0x16D0,
                0x0E9C,
                productType: NornetraBoardInfo.ProductType.GDU1500,
                ProductName: "GDU1500",
                ProductVersion: new System.Version(1, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E9D, "Nornetra GDU1500.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E12,
                productType: NornetraBoardInfo.ProductType.GDU1500,
                ProductName: "GDU1500",
                ProductVersion: new System.Version(1, 1),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E13, "Nornetra GDU1500 V1_1.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E12,
                productType: NornetraBoardInfo.ProductType.GDU1500,
                ProductName: "GDU1500",
                ProductVersion: new System.Version(1, 2),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.LCDScreen, NornetraBoardCapability.LCDBrightnessControl },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E13, "Nornetra GDU1500 V1_2.B")
            ),

            // OTHER DEVICES

            new NornetraBoardInfo(
                0x16D0,
                0x0E9E,
                productType: NornetraBoardInfo.ProductType.NONE,
                ProductName: "Mustang_Switches",
                ProductVersion: new System.Version(1, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.Retrigger },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E9F, "Nornetra Mustang Switches.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E10,
                productType: NornetraBoardInfo.ProductType.NONE,
                ProductName: "Mustang_Switches",
                ProductVersion: new System.Version(1, 1),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.Retrigger },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E11, "Nornetra Mustang Switches V1_1.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0F00,
                productType: NornetraBoardInfo.ProductType.NONE,
                ProductName: "Mustang_Pedestal",
                ProductVersion: new System.Version(1, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.Retrigger },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0F01, "Nornetra Mustang Pedestal.B")
            ),

            new NornetraBoardInfo( 
                0x16D0,
                0x0E28,
                productType: NornetraBoardInfo.ProductType.NONE,
                ProductName: "Mustang_Pedestal",
                ProductVersion: new System.Version(1, 1),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.Retrigger },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E29, "Nornetra Mustang Pedestal V1_1.B")
            ),

            new NornetraBoardInfo( 
                0x16D0,
                0x0F02,
                productType: NornetraBoardInfo.ProductType.NONE,
                ProductName: "Mustang_MIP",
                ProductVersion: new System.Version(1, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.Retrigger },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0F03, "Nornetra Mustang MIP.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E14,
                productType: NornetraBoardInfo.ProductType.NONE,
                ProductName: "Mustang_MIP",
                ProductVersion: new System.Version(1, 1),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.Retrigger },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E15, "Nornetra Mustang MIP V1_1.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E14,
                productType: NornetraBoardInfo.ProductType.NONE,
                ProductName: "Mustang_MIP",
                ProductVersion: new System.Version(1, 2),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.Retrigger },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E15, "Nornetra Mustang MIP V1_2.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E22,
                productType: NornetraBoardInfo.ProductType.NONE,
                ProductName: "Mustang_Throttle",
                ProductVersion: new System.Version(1, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability> { NornetraBoardCapability.Retrigger, NornetraBoardCapability.ThrottleMotorisedAxis },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E23, "Nornetra Mustang Throttle.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E22,
                productType: NornetraBoardInfo.ProductType.NONE,
                ProductName: "Mustang_Throttle",
                ProductVersion: new System.Version(1, 21),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability> { NornetraBoardCapability.Retrigger, NornetraBoardCapability.ThrottleMotorisedAxis },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E23, "Nornetra Mustang Throttle V1_21.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E22,
                productType: NornetraBoardInfo.ProductType.DA42_Throttle,
                ProductName: "DA42_Throttle",
                ProductVersion: new System.Version(1, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability> { NornetraBoardCapability.Retrigger, NornetraBoardCapability.ThrottleMotorisedAxis },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E23, "Nornetra DA42 Throttle.B")
            ),
            new NornetraBoardInfo(
                0x16D0,
                0x0E22,
                productType: NornetraBoardInfo.ProductType.DA42_ElevatorTrim,
                ProductName: "DA42_ElevatorTrim",
                ProductVersion: new System.Version(1, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability> {  NornetraBoardCapability.ThrottleMotorisedAxis },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E23, "Nornetra DA42 Elevator Trim.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E22,
                productType: NornetraBoardInfo.ProductType.DA42_RudderTrim,
                ProductName: "DA42_RudderTrim",
                ProductVersion: new System.Version(1, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability> { NornetraBoardCapability.Retrigger },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E23, "Nornetra DA42 Rudder Trim.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E22,
                productType: NornetraBoardInfo.ProductType.NONE,
                ProductName: "DA42_AuxPumps",
                ProductVersion: new System.Version(1, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.Retrigger },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E23, "Nornetra DA42 Aux Pumps.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E22,
                productType: NornetraBoardInfo.ProductType.NONE,
                ProductName: "Mustang_Emergency_Break",
                ProductVersion: new System.Version(1, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.ThrottleMotorisedAxis},
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E23, "Nornetra Mustang Emergency Break.B")
            ),

            new NornetraBoardInfo(
                0x16D0,
                0x0E2C,
                productType: NornetraBoardInfo.ProductType.AV_CAN_BUS_Gateway,
                ProductName: "Nornetra_CAN_BUS_Gateway",
                ProductVersion: new System.Version(1, 0),
                FirmwareVersion: "2.0.6",
                mcuType: MCUType.AT90USB1287,
                capabilities: new List<NornetraBoardCapability>() { NornetraBoardCapability.Retrigger, NornetraBoardCapability.CAN_BUS },
                Bootloader: new NornetraBoardInfo(0x16D0, 0x0E2D, "Nornetra CAN BUS Gateway.B")
            )


        };



    }
}
