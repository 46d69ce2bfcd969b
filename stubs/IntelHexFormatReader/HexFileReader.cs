// Replacement for the IntelHexFormatReader library, which no package registry here serves: only
// the members that the node firmware uploader calls. Reads data, end-of-file and extended
// address records of an Intel HEX file into a memory image.
using IntelHexFormatReader.Model;
using System;
using System.Globalization;
using System.IO;

namespace IntelHexFormatReader.Model
{
    public class MemoryCell
    {
        public int Address { get; set; }
        public byte Value { get; set; }
    }

    public class MemoryBlock
    {
        public MemoryCell[] Cells { get; set; }
    }
}

namespace IntelHexFormatReader
{
    public class HexFileReader
    {
        private const int DataRecord = 0x00;
        private const int EndOfFileRecord = 0x01;
        private const int ExtendedSegmentAddressRecord = 0x02;
        private const int ExtendedLinearAddressRecord = 0x04;

        private readonly string _path;
        private readonly int _memorySize;

        public HexFileReader(string path, int memorySize)
        {
            _path = path;
            _memorySize = memorySize;
        }

        /// <summary>
        /// One cell for each address below memorySize; cells that no record writes hold 0xFF.
        /// </summary>
        public MemoryBlock Parse()
        {
            var cells = new MemoryCell[_memorySize];
            for (int i = 0; i < _memorySize; i++)
            {
                cells[i] = new MemoryCell { Address = i, Value = 0xFF };
            }

            int baseAddress = 0;
            foreach (var rawLine in File.ReadLines(_path))
            {
                var line = rawLine.Trim();
                if (line.Length == 0) continue;
                if (line[0] != ':' || line.Length < 11 || line.Length % 2 == 0)
                    throw new FormatException("Not an Intel HEX record: " + line);

                var bytes = new byte[(line.Length - 1) / 2];
                int checksum = 0;
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = byte.Parse(line.Substring(1 + 2 * i, 2), NumberStyles.HexNumber);
                    checksum += bytes[i];
                }
                int length = bytes[0];
                if (bytes.Length != length + 5 || (checksum & 0xFF) != 0)
                    throw new FormatException("Bad length or checksum: " + line);

                int offset = (bytes[1] << 8) | bytes[2];
                switch (bytes[3])
                {
                    case DataRecord:
                        for (int i = 0; i < length; i++)
                        {
                            int address = baseAddress + offset + i;
                            if (address >= _memorySize)
                                throw new FormatException("Address " + address + " is outside the memory of " + _memorySize + " bytes");
                            cells[address].Value = bytes[4 + i];
                        }
                        break;
                    case ExtendedSegmentAddressRecord:
                        baseAddress = ((bytes[4] << 8) | bytes[5]) << 4;
                        break;
                    case ExtendedLinearAddressRecord:
                        baseAddress = ((bytes[4] << 8) | bytes[5]) << 16;
                        break;
                    case EndOfFileRecord:
                        return new MemoryBlock { Cells = cells };
                }
            }
            return new MemoryBlock { Cells = cells };
        }
    }
}
