/*
 * Runs AV CAN node firmware updates end to end against a scripted peer. ScriptedBootloader answers
 * the uploader's bootloader frames the way node 0x100 would and records every byte it is sent. The
 * test class writes a one-record hex image of board version 10 into a temporary working directory.
 * Updates are started three ways: from the panel's button, from a bootloader announce, and by
 * calling the uploader directly. The uploader's failure paths are checked as well. The current
 * directory is process-wide, so the constructor switches it and Dispose switches it back.
 */
using Nornetra;
using PrineTra.Config;
using PrineTra.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PrineTra.Tests
{
    /// <summary>
    /// Node 0x100's bootloader, scripted on the peer: announces itself when told to enter it,
    /// takes one flash init, and flashes what it is sent.
    /// </summary>
    class ScriptedBootloader
    {
        /// <summary>
        /// These are the extended ids of bootloader frames: ToNode carries commands to the
        /// bootloader and FromNode carries its replies and announces.
        /// </summary>
        public const uint ToNode = 0x9FFFFF02, FromNode = 0x9FFFFF01;
        public readonly List<byte> Flashed = new List<byte>();
        /// <summary>
        /// The announce payload is node id high and low (1, 0 gives 0x100), command 2, a zero,
        /// three signature bytes, then the board version, here 10. Tests replace it to give a wrong
        /// signature or another board version.
        /// </summary>
        public int[] Announce = { 1, 0, 2, 0, 0x1E, 0x97, 0x05, 10 };
        /// <summary>
        /// Counts done commands (16), so a test can wait until a given number of updates has
        /// finished.
        /// </summary>
        public int Done;
        int _address;
        bool _initDone;

        public ScriptedBootloader(ScriptedPeer peer)
        {
            peer.Responder = frame =>
            {
                // The node command with payload {2} enters the bootloader. It clears the init
                // flag, so each new update must send exactly one flash init before it is answered
                // again.
                if (frame.Id == ScriptedPeer.NodeId && frame.Data.SequenceEqual(new[] { 2 }))
                {
                    _initDone = false;
                    peer.Rx(FromNode, Announce);
                    return true;
                }
                // Only frames that are neither the enter command nor addressed to the bootloader
                // give false.
                if (frame.Id != ToNode) return false;
                var d = frame.Data;
                int written = 0;
                switch (d[2])
                {
                    case 6:
                        // A repeated init gets no reply at all.
                        if (_initDone) return true;
                        _initDone = true;
                        break;
                    case 32:
                        Flashed.Clear();
                        _address = 0;
                        break;
                    case 10:
                        _address = d[4] << 24 | d[5] << 16 | d[6] << 8 | d[7];
                        break;
                    case 8:
                        written = d[3] >> 5;
                        // Each data chunk must start where the flashed bytes end, so the uploader
                        // has to write contiguously from address 0 after the erase.
                        Assert.Equal(_address, Flashed.Count);
                        Flashed.AddRange(d.Skip(4).Take(written).Select(b => (byte)b));
                        _address += written;
                        break;
                    case 16:
                        Done++;
                        // Done is answered with command 128 and no ready frame.
                        peer.Rx(FromNode, 1, 0, 128, 0, 0, 0, 0, 0);
                        return true;
                }
                // The ready reply is node 0x100, command 4, the bytes just written shifted left by
                // 5, then the address big-endian after the write. For example, 4 bytes written
                // from address 8 give 128, then 0, 0, 0, 12.
                peer.Rx(FromNode, 1, 0, 4, written << 5, _address >> 24 & 0xFF, _address >> 16 & 0xFF, _address >> 8 & 0xFF, _address & 0xFF);
                return true;
            };
        }
    }

    public class FirmwareUpdateTests : IDisposable
    {
        /// <summary>
        /// These are the data bytes of the one data record in the image written by the constructor.
        /// </summary>
        static readonly byte[] Image = { 0x0C, 0x94, 0x34, 0x00, 0xDE, 0xAD, 0xBE, 0xEF, 0x01 };
        readonly string _directory = Environment.CurrentDirectory;
        readonly string _workDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        /// <summary>
        /// Runs in a folder that holds the image of board version 10 where the uploader looks.
        /// </summary>
        public FirmwareUpdateTests()
        {
            Directory.CreateDirectory(Path.Combine(_workDirectory, "firmware-nornetra", "AV_CAN"));
            // The file has an extended linear address record of 0, one 9-byte data record at
            // address 0, and an end-of-file record.
            File.WriteAllLines(Path.Combine(_workDirectory, "firmware-nornetra", "AV_CAN", "AVCANNode_10_0.1.7.hex"), new[]
            {
                ":020000040000FA",
                ":090000000C943400DEADBEEF01EA",
                ":00000001FF"
            });
            Environment.CurrentDirectory = _workDirectory;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _directory;
            Directory.Delete(_workDirectory, true);
        }

        static void AssertFlashedImage(ScriptedBootloader bootloader)
        {
            // The uploader sends a 32768-byte image: the record's bytes at its start, then 0xFF
            // for every byte that no record writes.
            Assert.Equal(32768, bootloader.Flashed.Count);
            Assert.Equal(Image, bootloader.Flashed.Take(Image.Length));
            Assert.All(bootloader.Flashed.Skip(Image.Length), b => Assert.Equal(0xFF, b));
        }

        [Fact]
        public void ThePanelUpdatesANodeTwiceAndIsUsableAfterwards()
        {
            using (var peer = ScriptedPeer.WithNode())
            using (var ui = new UiThread())
            {
                var bootloader = new ScriptedBootloader(peer);
                var panel = PanelTests.ShowPanel(ui, peer);
                // Two passes check that a second update still works after the first and that the
                // panel is enabled again each time.
                for (int update = 1; update <= 2; update++)
                {
                    ui.Post(() => PanelTests.Field<Button>(panel, "updateFirmwareButton").PerformClick());
                    // UiThread.Answer is given the dialog title and the reply to give it.
                    UiThread.Answer("Node Firmware Alert", DialogResult.Yes);
                    Wait.Until(() => bootloader.Done == update, 30000);
                    AssertFlashedImage(bootloader);
                    Wait.Until(() => ui.Run(() => panel.Enabled));
                    Assert.False(HIDFirmwareUploader.isRunning);
                }
            }
        }

        [Fact]
        public void ABootloaderAnnounceAsksAndFlashesWhenListeningIsOn()
        {
            using (var peer = ScriptedPeer.WithNode())
            using (var ui = new UiThread())
            {
                var bootloader = new ScriptedBootloader(peer);
                // With listening off, an announce must bring no frame back within 500 ms and
                // nothing is flashed.
                Settings.Default.AVCANfirmwareBootloaderListenEnabled = false;
                peer.Rx(ScriptedBootloader.FromNode, bootloader.Announce);
                Assert.Null(peer.Next(500));
                Assert.Empty(bootloader.Flashed);

                Settings.Default.AVCANfirmwareBootloaderListenEnabled = true;
                peer.Rx(ScriptedBootloader.FromNode, bootloader.Announce);
                UiThread.Answer("Device Firmware Alert", DialogResult.Yes);
                Wait.Until(() => bootloader.Done == 1, 30000);
                AssertFlashedImage(bootloader);
                Wait.Until(() => !HIDFirmwareUploader.isRunning);

                // Board 12 has no image; a press sent after the announce is raised once its
                // handler has returned. The next plain update must still enter the bootloader.
                peer.Rx(ScriptedBootloader.FromNode, 1, 0, 2, 0, 0x1E, 0x97, 0x05, 12);
                UiThread.Answer("Device Firmware Alert", DialogResult.Yes);
                // This is a press from node 0x100: command 5, pin 2, value 1. NextButton takes its
                // event before the direct upload starts.
                peer.Rx(ScriptedPeer.NodeId, 5, 2, 1);
                peer.NextButton();
                AVCANFirmwareUploader.GetInstance().upload(CANNode.GetFirmwareFileName(10), ScriptedPeer.NodeId);
                Wait.Until(() => bootloader.Done == 2, 30000);
                Wait.Until(() => !HIDFirmwareUploader.isRunning);
            }
        }

        [Fact]
        public void AnUpdateStopsOnAWrongSignatureAnOldBootloaderOrNoImage()
        {
            using (var peer = ScriptedPeer.WithNode())
            {
                var bootloader = new ScriptedBootloader(peer);
                var uploader = AVCANFirmwareUploader.GetInstance();
                int failures = 0;
                EventHandler failed = (sender, e) => failures++;
                uploader.OnUploadFailed += failed;
                try
                {
                    uploader.init(peer.Gateway);
                    // The signature bytes differ from the ones the uploader expects, so the upload
                    // starts asynchronously and then fails once.
                    bootloader.Announce = new[] { 1, 0, 2, 0, 0x1E, 0x95, 0x0F, 10 };
                    Assert.Equal(HIDFirmwareUploader.ExitCode.RUNNING_ASYNC, uploader.upload(CANNode.GetFirmwareFileName(10), ScriptedPeer.NodeId));
                    Wait.Until(() => failures == 1);

                    uploader.init(peer.Gateway);
                    // A board version of 0 fails the update the same way, before anything is
                    // flashed.
                    bootloader.Announce = new[] { 1, 0, 2, 0, 0x1E, 0x97, 0x05, 0 };
                    uploader.upload(CANNode.GetFirmwareFileName(10), ScriptedPeer.NodeId);
                    Wait.Until(() => failures == 2);
                    Assert.False(HIDFirmwareUploader.isRunning);
                    Assert.Empty(bootloader.Flashed);

                    // Board 12 has no image, so both entry points return HEX_FILE_DOESNT_EXIST at
                    // once. The null from Next shows that no frame was sent.
                    Assert.Equal(HIDFirmwareUploader.ExitCode.HEX_FILE_DOESNT_EXIST, uploader.upload(CANNode.GetFirmwareFileName(12), ScriptedPeer.NodeId));
                    Assert.Equal(HIDFirmwareUploader.ExitCode.HEX_FILE_DOESNT_EXIST, uploader.uploadFromEvent(CANNode.GetFirmwareFileName(12),
                        new CANBUSArgs { can_id = ScriptedBootloader.FromNode, can_dlc = 8, can_payload = new[] { 1, 0, 2, 0, 0x1E, 0x97, 0x05, 12 } }));
                    Assert.False(HIDFirmwareUploader.isRunning);
                    Assert.Null(peer.Next(300));
                }
                finally
                {
                    // The uploader is a single shared instance, so the handler is removed even
                    // when an assert fails.
                    uploader.OnUploadFailed -= failed;
                }
            }
        }
    }
}
