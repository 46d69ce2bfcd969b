/*
 * Checks the board catalogue in NornetraBoardInfo: lookup by the product name a board reports,
 * capabilities, product names built from the version, SKU derivation, firmware file names and a
 * bootloader's MCU and firmware.
 */
using Nornetra;
using System.Linq;
using Xunit;

namespace PrineTra.Tests
{
    public class CatalogueTests
    {
        /// <summary>
        /// Single fails the test if a name is missing from BOARDS or listed twice.
        /// </summary>
        static NornetraBoardInfo Find(string productName)
        {
            return NornetraBoardInfo.BOARDS.Single(board => board.ProductName == productName);
        }

        [Fact]
        public void TheGatewayIsFoundByTheNameItReports()
        {
            var gateway = Find("Nornetra_CAN_BUS_Gateway");
            Assert.Equal(NornetraBoardInfo.ProductType.AV_CAN_BUS_Gateway, gateway.Product);
            Assert.True(gateway.hasCapability(NornetraBoardInfo.NornetraBoardCapability.CAN_BUS));
            Assert.False(gateway.hasCapability(NornetraBoardInfo.NornetraBoardCapability.LCDScreen));
            Assert.Equal("nornetra_Nornetra_CAN_BUS_Gateway-2_0_6.hex", gateway.getLatestFirmwareFileName());
        }

        [Fact]
        public void ProductNamesCarryTheVersionAboveOnePointZero()
        {
            // Version 1.0 adds no suffix, while 1.21 adds _V1_21.
            Assert.Equal("GCU475", new NornetraBoardInfo(1, 2, NornetraBoardInfo.ProductType.GCU475, "GCU475", new System.Version(1, 0), "2.0.6", NornetraBoardInfo.MCUType.AT90USB1287, null).ProductName);
            Assert.Single(NornetraBoardInfo.BOARDS, board => board.ProductName == "GCU475_V3");
            Assert.Single(NornetraBoardInfo.BOARDS, board => board.ProductName == "GCU475_V3_3");
            Assert.Equal("GDU1044B_V1_21", new NornetraBoardInfo(1, 2, NornetraBoardInfo.ProductType.GDU1044B, "GDU1044B", new System.Version(1, 21), "2.0.6", NornetraBoardInfo.MCUType.AT90USB1287, null).ProductName);
            Assert.Equal("GCU475", Find("GCU475_V3_3").ProductNameWithoutVersion);
        }

        [Fact]
        public void SkuIsDerivedFromTheNameUnlessSet()
        {
            var gcu = new NornetraBoardInfo(1, 2, NornetraBoardInfo.ProductType.GCU475, "GCU475");
            // A derived SKU splits the letters from the number: GCU475 gives AV.GCU.475, while
            // GMA1347 stays unchanged. Setting null brings the derived value back.
            Assert.Equal("AV.GCU.475", gcu.SKU);
            Assert.Equal("AV.GDU.1044B", new NornetraBoardInfo(1, 2, NornetraBoardInfo.ProductType.GDU1044B, "GDU1044B").SKU);
            Assert.Equal("GMA1347", new NornetraBoardInfo(1, 2, NornetraBoardInfo.ProductType.GMA1347, "GMA1347").SKU);
            gcu.SKU = "CUSTOM";
            Assert.Equal("CUSTOM", gcu.SKU);
            gcu.SKU = null;
            Assert.Equal("AV.GCU.475", gcu.SKU);
        }

        [Fact]
        public void ABootloaderTakesItsMcuAndFirmwareVersionFromItsBoard()
        {
            var bootloader = Find("GCU475_V3_3").Bootloader;
            Assert.Equal(NornetraBoardInfo.MCUType.AT90USB1287, bootloader.McuType);
            Assert.Equal("nornetra_Nornetra GCU475 V3_3.B-2_0_6.hex", bootloader.getLatestFirmwareFileName());
            // Assert.Throws needs exactly System.Exception, not a subclass of it.
            Assert.Throws<System.Exception>(() => new NornetraBoardInfo(1, 2, "").getLatestFirmwareFileName());
        }
    }
}
