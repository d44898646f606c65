/*
 * Writes and patches the 44-byte RIFF header of an 8-bit mono PCM WAV. WriteWavHeader goes first
 * with zero lengths, the samples are appended after it, and UpdateWavHeader then fills both
 * lengths from the stream's final size.
 */
using System;
using System.IO;
using System.Text;

namespace syvinor.Misc
{
    /// <summary>
    /// 录音文件的WAV头：8位单声道PCM
    /// </summary>
    public class WavHeader
    {
        private const short NumChannels = 1;
        private const short BitsPerSample = 8;

        /// <summary>
        /// 写入44字节的WAV头，数据长度先写0，写完数据后由UpdateWavHeader补上
        /// </summary>
        public static void WriteWavHeader(Stream stream, int sampleRate)
        {
            // The writer is not disposed, so the caller's stream stays open; BinaryWriter writes
            // little-endian, as WAV needs.
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Encoding.UTF8.GetBytes("RIFF"));
            writer.Write(0);
            writer.Write(Encoding.UTF8.GetBytes("WAVE"));
            writer.Write(Encoding.UTF8.GetBytes("fmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write(NumChannels);
            writer.Write(sampleRate);
            // Byte rate: 16000 Hz gives 16000 * 1 * 8 / 8 = 16000 bytes per second, and the block
            // align is 1.
            writer.Write(sampleRate * NumChannels * BitsPerSample / 8);
            writer.Write((short)(NumChannels * BitsPerSample / 8));
            writer.Write(BitsPerSample);
            writer.Write(Encoding.UTF8.GetBytes("data"));
            writer.Write(0);
            writer.Flush();
        }

        /// <summary>
        /// 按流的长度补上RIFF块和data块的长度
        /// </summary>
        public static void UpdateWavHeader(Stream stream)
        {
            long position = stream.Position;
            BinaryWriter writer = new BinaryWriter(stream);
            stream.Seek(4, SeekOrigin.Begin);
            // Offset 4 holds the size of everything after the first 8 bytes, and offset 40 holds
            // the sample bytes; a 16044-byte stream gives 16036 and 16000.
            writer.Write((int)(stream.Length - 8));
            stream.Seek(40, SeekOrigin.Begin);
            writer.Write((int)(stream.Length - 44));
            writer.Flush();
            // Restores the position so that recording can keep appending samples.
            stream.Position = position;
        }
    }
}
