/*
 * Builds and parses the framed packets of a binary scale protocol: a three-byte header, a
 * little-endian 16-bit length, a command byte with its payload, and a trailing 16-bit CRC. Request
 * classes fill their payload at fixed offsets in Data and then call the base Serialize, which
 * writes the header, length, command and, last, the CRC. Incoming bytes go through the static
 * Deserialize, which validates the frame, picks a reply subclass by command code, hands it the
 * buffer and lets its Deserialize override read the fields. A null return means the bytes so far
 * are a valid but incomplete frame.
 */
using System;
using System.Linq;
using Brarovo.Front.Localization.Resources;
using log4net;
using Brarovo.Framework.Common;

namespace Brarovo.CashServer.Devices.Scales.MassaVpm
{
    public class MassaVpmPacket
    {
        private static readonly ILog Log = LogFactory.Instance.GetLogger(typeof(MassaVpmPacket));

        // 0xF8 0x55 0xCE
        private static readonly byte[] PacketHeader = { 0xF8, 0x55, 0xCE };

        protected const int MinDataLength = 1;
        /// <summary>
        /// Seven bytes lie outside the counted length: three of header, two of length and two of
        /// CRC. The length field counts the command byte plus the payload, so the smallest frame, a
        /// bare command, is 8 bytes.
        /// </summary>
        private const int ControlBytesLength = 7;
        /// <summary>
        /// Negative offset taken from the frame end: the CRC occupies the last two bytes.
        /// </summary>
        private const int CrcOffset = -2;
        private const int DataLengthOffset = 3;
        private const int CmdOffset = 5;
        /// <summary>
        /// Payload layout of the file packets: the file type byte at 6, then 16-bit total and
        /// current numbers at 7 and 9, a 16-bit file data length at 11 and the file data from 13.
        /// The reset-files packets reuse offset 6 for a 32-bit mask.
        /// </summary>
        protected const int FileTypeOffset = 6;
        protected const int TotalNumberOffset = 7;
        protected const int CurrentNumberOffset = 9;
        protected const int FileDataLengthOffset = 11;
        protected const int FileDataOffset = 13;

        /// <summary>
        /// The whole frame, from header through CRC. Built requests own an array sized by the
        /// constructor, while parsed replies hold a reference to the caller's buffer itself.
        /// </summary>
        protected byte[] Data { get; private set; }

        public MassaVpmCommand Cmd { get; private set; }

        protected MassaVpmPacket() {}

        /// <summary>
        /// recordLength is the counted length with the command byte included, so the array is
        /// recordLength + 7 bytes; for example, MassaVpmPoll passes 1 and gets an 8-byte frame.
        /// </summary>
        protected MassaVpmPacket(MassaVpmCommand cmd, ushort recordLength)
        {
            Data = new byte[recordLength + ControlBytesLength];
            Cmd = cmd;
        }

        /// <summary>
        /// Must run after the subclass has written its payload, because the CRC is computed over
        /// the finished bytes from offset 5 up to the CRC. It returns Data itself, so later calls
        /// rewrite the same array.
        /// </summary>
        public virtual byte[] Serialize()
        {
            Array.Copy(PacketHeader, Data, PacketHeader.Length);
            WriteUInt16(Data, DataLengthOffset, (ushort)(Data.Length - ControlBytesLength));
            Data[CmdOffset] = (byte)Cmd;
            var crc = CalcCrc(Data, CmdOffset, Data.Length - ControlBytesLength);
            WriteUInt16(Data, Data.Length + CrcOffset, crc);
            return Data;
        }

        /// <summary>
        /// Multi-byte fields are little-endian, with the byte at startIndex lowest; for example,
        /// bytes 0x34 0x12 read as 0x1234.
        /// </summary>
        protected static UInt32 ReadUInt32(byte[] sourceArray, int startIndex)
        {
            return (UInt32)(sourceArray[startIndex] | (sourceArray[startIndex + 1] << 8) | (sourceArray[startIndex + 2] << 16) | (sourceArray[startIndex + 3] << 24));
        }

        protected static UInt16 ReadUInt16(byte[] sourceArray, int startIndex)
        {
            return (UInt16)(sourceArray[startIndex] | (sourceArray[startIndex + 1] << 8));
        }

        /// <summary>
        /// Writes the value low byte first, matching ReadUInt32 and ReadUInt16.
        /// </summary>
        protected static void WriteUInt32(byte[] destArray, int startIndex, UInt32 value)
        {
            destArray[startIndex + 0] = (byte)(value);
            destArray[startIndex + 1] = (byte)(value >> 8);
            destArray[startIndex + 2] = (byte)(value >> 16);
            destArray[startIndex + 3] = (byte)(value >> 24);
        }

        protected static void WriteUInt16(byte[] destArray, int startIndex, UInt16 value)
        {
            destArray[startIndex + 0] = (byte)(value);
            destArray[startIndex + 1] = (byte)(value >> 8);
        }

        /// <summary>
        /// Overrides call this first so that Cmd is set before they read their own fields from
        /// Data.
        /// </summary>
        protected virtual void Deserialize()
        {
            Cmd = (MassaVpmCommand)Data[CmdOffset];
        }

        /// <summary>
        /// Checks run in this order: header, minimum size, length field, exact total size, CRC,
        /// then command. Only the bytes present are compared with the header, so a buffer holding
        /// just the first two header bytes passes and, being under 7 bytes, returns null. A wrong
        /// first byte throws at once.
        /// </summary>
        public static MassaVpmPacket Deserialize(byte[] buffer)
        {
            // Проверяем правильность начала посылки
            var minHeaderSize = Math.Min(buffer.Length, PacketHeader.Length);
            if (!buffer.Take(minHeaderSize).SequenceEqual(PacketHeader.Take(minHeaderSize)))
            {
                Log.ErrorFormat("Failed to deserialize data - invalid header");
                throw new MassaVpmException(MassaVpmResultCode.IncorrectRespose, DevicesLocalResources.IncorrectReponse);
            }
            // Если не получили весь пакет - ждем еще
            if (buffer.Length < ControlBytesLength)
            {
                return null;
            }
            // В поле длины дополнительных данных проверяем, достаточно ли 
            var dataLength = ReadUInt16(buffer, DataLengthOffset);
            if (dataLength < MinDataLength)
            {
                Log.ErrorFormat("Failed to deserialize data - invalid length: {0}", dataLength);
                throw new MassaVpmException(MassaVpmResultCode.IncorrectRespose, DevicesLocalResources.IncorrectReponse);
            }
            // Если не получили весь пакет - ждем еще
            if (buffer.Length < dataLength + ControlBytesLength)
            {
                return null;
            }
            // Если получили лишние данные - ошибка
            if (buffer.Length > dataLength + ControlBytesLength)
            {
                Log.ErrorFormat("Failed to deserialize data - buffer too long: {0} received, {1} expected", buffer.Length, dataLength + ControlBytesLength);
                throw new MassaVpmException(MassaVpmResultCode.IncorrectRespose, DevicesLocalResources.IncorrectReponse);
            }
            // Проверяем CRC
            var messageCrc = ReadUInt16(buffer, buffer.Length + CrcOffset);
            var calculatedCrc = CalcCrc(buffer, CmdOffset, dataLength);
            if (messageCrc != calculatedCrc)
            {
                Log.Error("Failed to deserialize data - wrong crc");
                throw new MassaVpmException(MassaVpmResultCode.WrongCrc, DevicesLocalResources.WrongCrc);
            }
            // Создаем требуемый объект
            var cmd = (MassaVpmCommand)buffer[CmdOffset];
            // Only reply codes are mapped; request codes, CmdBadFile and unlisted values throw.
            // CmdErrFile yields a plain MassaVpmPacket that carries just Cmd.
            MassaVpmPacket res;
            switch (cmd)
            {
                case MassaVpmCommand.CmdAckPoll:
                    res = new MassaVpmAckPoll();
                    break;
                case MassaVpmCommand.CmdNack:
                    res = new MassaVpmNack();
                    break;
                case MassaVpmCommand.CmdAckResetFiles:
                    res = new MassaVpmAckResetFiles();
                    break;
                case MassaVpmCommand.CmdAckSendFile:
                    res = new MassaVpmAckSendFile();
                    break;
                case MassaVpmCommand.CmdAckReceiveFile:
                    res = new MassaVpmAckReceiveFile();
                    break;
                case MassaVpmCommand.CmdErrFile:
                    res = new MassaVpmPacket();
                    break;
                default:
                    Log.ErrorFormat("Failed to deserialize data - unknown command: {0}", cmd);
                    throw new MassaVpmException(MassaVpmResultCode.IncorrectRespose, DevicesLocalResources.IncorrectReponse);
            }
            // The new packet takes the caller's array as its Data rather than a copy, and then its
            // override parses it.
            res.Data = buffer;
            res.Deserialize();
            return res;
        }

        /// <summary>
        /// CRC-16 with polynomial 0x1021 and initial value 0, fed one byte per step. The inner loop
        /// derives, bit by bit, the table term for the current high byte of crc16, which is then
        /// combined with crc16 shifted left by 8 and the next data byte. Throws
        /// ArgumentOutOfRangeException when the span runs past the end of the array.
        /// </summary>
        private static UInt16 CalcCrc(byte[] data, int startPos, int length)
        {
            if (startPos + length > data.Length)
            {
                throw new ArgumentOutOfRangeException("data");
            }
            const UInt16 polynom = 0x1021;
            UInt16 crc16 = 0x0000;
            for (var i = startPos; i < startPos + length; i++)
            {
                UInt16 tableValue = 0;
                var highBits = (UInt16)(crc16 & 0xFF00);
                for (var j = 0; j < 8; j++)
                {
                    if (((highBits ^ tableValue) & 0x8000) != 0)
                    {
                        tableValue = (UInt16)((tableValue << 1) ^ polynom);
                    }
                    else
                    {
                        tableValue = (UInt16)(tableValue << 1);
                    }
                    highBits <<= 1;
                }
                crc16 = (UInt16)(tableValue ^ (crc16 << 8) ^ (data[i] & 0xFF));
            }
            return crc16;
        }

        /// <summary>
        /// Command codes carried in byte 5. The request classes here send CmdPoll, CmdResetFiles,
        /// CmdSendFile and CmdReceiveFile.
        /// </summary>
        public enum MassaVpmCommand : byte
        {
            CmdPoll = 0x00,
            CmdAckPoll = 0x01,
            CmdAckResetFiles = 0x41,
            CmdAckSendFile = 0x42,
            CmdBadFile = 0x43,
            CmdAckReceiveFile = 0x45,
            CmdErrFile = 0x46,
            CmdResetFiles = 0x81,
            CmdSendFile = 0x82,
            CmdReceiveFile = 0x85,
            CmdNack = 0xF0
        }
    }

    public sealed class MassaVpmPoll : MassaVpmPacket
    {
        /// <summary>
        /// A poll carries no payload: counted length 1, so the frame is 8 bytes.
        /// </summary>
        public MassaVpmPoll()
            : base(MassaVpmCommand.CmdPoll, MinDataLength) {}
    }

    public sealed class MassaVpmAckPoll : MassaVpmPacket
    {
        public UInt16 WeightType { get; private set; }

        public UInt32 MaskFile { get; private set; }

        /// <summary>
        /// WeightType and MaskFile sit at fixed positions 6 and 28 rather than at the file offsets,
        /// so these reads need a reply at least 32 bytes long.
        /// </summary>
        protected override void Deserialize()
        {
            base.Deserialize();
            WeightType = ReadUInt16(Data, 6);
            MaskFile = ReadUInt32(Data, 28);
        }
    }

    public sealed class MassaVpmNack : MassaVpmPacket
    {
    }

    public sealed class MassaVpmSendFile : MassaVpmPacket
    {
        private readonly byte fileType;
        private readonly ushort totalNumber;
        private readonly ushort currentNumber;
        private readonly byte[] fileData;

        /// <summary>
        /// The counted length is the file data plus 8 bytes: command, file type, two 16-bit numbers
        /// and the 16-bit data length. For example, 100 data bytes give a 115-byte frame, and the
        /// sum must fit in a ushort.
        /// </summary>
        public MassaVpmSendFile(byte fileType, ushort totalNumber, ushort currentNumber, byte[] fileData)
            : base(MassaVpmCommand.CmdSendFile, (ushort)(fileData.Length + 8))
        {
            this.fileType = fileType;
            this.totalNumber = totalNumber;
            this.currentNumber = currentNumber;
            this.fileData = fileData;
        }

        public override byte[] Serialize()
        {
            // Ставим значения 
            Data[FileTypeOffset] = fileType;
            WriteUInt16(Data, TotalNumberOffset, totalNumber);
            WriteUInt16(Data, CurrentNumberOffset, currentNumber);
            WriteUInt16(Data, FileDataLengthOffset, (ushort)fileData.Length);
            Array.Copy(fileData, 0, Data, FileDataOffset, fileData.Length);
            // Считаем CRC и ставим
            return base.Serialize();
        }
    }

    public sealed class MassaVpmReceiveFile : MassaVpmPacket
    {
        private readonly byte fileType;
        private readonly ushort currentNumber;

        /// <summary>
        /// Counted length 6 covers the command, the file type and the two 16-bit numbers, for a
        /// 13-byte frame with no file data.
        /// </summary>
        public MassaVpmReceiveFile(byte fileType, ushort currentNumber)
            : base(MassaVpmCommand.CmdReceiveFile, 6)
        {
            this.fileType = fileType;
            this.currentNumber = currentNumber;
        }

        public override byte[] Serialize()
        {
            // Ставим значения 
            Data[FileTypeOffset] = fileType;
            // The total number is always sent as zero in a receive request.
            WriteUInt16(Data, TotalNumberOffset, 0);
            WriteUInt16(Data, CurrentNumberOffset, currentNumber);
            // Считаем CRC и ставим
            return base.Serialize();
        }
    }

    public sealed class MassaVpmAckReceiveFile : MassaVpmPacket
    {
        public byte FileType { get; private set; }

        public ushort TotalNumber { get; private set; }

        public ushort CurrentNumber { get; private set; }

        public byte[] FileData { get; private set; }

        protected override void Deserialize()
        {
            base.Deserialize();
            FileType = Data[FileTypeOffset];
            TotalNumber = ReadUInt16(Data, TotalNumberOffset);
            CurrentNumber = ReadUInt16(Data, CurrentNumberOffset);
            // Читаем данные файла
            var size = ReadUInt16(Data, FileDataLengthOffset);
            FileData = new byte[size];
            Array.Copy(Data, FileDataOffset, FileData, 0, size);
        }
    }

    public sealed class MassaVpmAckSendFile : MassaVpmPacket
    {
        public byte FileType { get; private set; }

        public ushort TotalNumber { get; private set; }

        public ushort CurrentNumber { get; private set; }

        protected override void Deserialize()
        {
            base.Deserialize();
            FileType = Data[FileTypeOffset];
            TotalNumber = ReadUInt16(Data, TotalNumberOffset);
            CurrentNumber = ReadUInt16(Data, CurrentNumberOffset);
        }
    }

    public sealed class MassaVpmResetFiles : MassaVpmPacket
    {
        private readonly uint maskFile;

        /// <summary>
        /// Counted length 5 covers the command byte plus the 32-bit mask written at offset 6, for a
        /// 12-byte frame.
        /// </summary>
        public MassaVpmResetFiles(UInt32 maskFile)
            : base(MassaVpmCommand.CmdResetFiles, 5)
        {
            this.maskFile = maskFile;
        }

        public override byte[] Serialize()
        {
            // Ставим значения 
            WriteUInt32(Data, FileTypeOffset, maskFile);
            // Считаем CRC и ставим
            return base.Serialize();
        }
    }

    public sealed class MassaVpmAckResetFiles : MassaVpmPacket
    {
        public UInt32 MaskFile { get; private set; }

        protected override void Deserialize()
        {
            base.Deserialize();
            // The mask is read from the same offset where MassaVpmResetFiles writes it.
            MaskFile = ReadUInt32(Data, FileTypeOffset);
        }
    }
}
