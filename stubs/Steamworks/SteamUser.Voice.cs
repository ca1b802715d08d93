// Stand-in for Steamworks.NET: SteamUser's voice. The microphone is a device that hears the file STEAM_MIC names (a WAV file
// of 16-bit samples, its first channel, or raw 16-bit little-endian mono samples at 11025 Hz): recording hears it from its
// start at the pace of the engine's time, then silence, which gives no voice; with no microphone set, no voice at all.
// The "compressed" voice is each sample's difference from the one before, zigzag-coded in 7-bit groups; DecompressVoice
// gives back the 16-bit samples.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Steamworks
{
    public static partial class SteamUser
    {
        /// <summary>The rate the microphone's samples are taken at.</summary>
        private const int MicRate = 11025;
        private static short[] heard = new short[0];
        private static bool recording;
        private static float recordingSince;
        private static int handedOut;

        public static void StartVoiceRecording()
        {
            if (recording) return;
            recording = true;
            recordingSince = Time.realtimeSinceStartup;
            handedOut = 0;
            heard = Microphone(Environment.GetEnvironmentVariable("STEAM_MIC"));
            Console.WriteLine("[Steam voice] recording" + (heard.Length > 0 ? ", the microphone hears " + Environment.GetEnvironmentVariable("STEAM_MIC") : ", no microphone"));
        }

        public static void StopVoiceRecording()
        {
            if (recording) Console.WriteLine("[Steam voice] recording stopped");
            recording = false;
        }

        /// <summary>The samples recorded by now that are not handed out yet.</summary>
        private static int Waiting { get { return Math.Max(0, Math.Min(heard.Length, (int)((Time.realtimeSinceStartup - recordingSince) * MicRate)) - handedOut); } }

        public static EVoiceResult GetAvailableVoice(out uint pcbCompressed)
        {
            int taken;
            pcbCompressed = 0;
            if (!recording) return EVoiceResult.k_EVoiceResultNotRecording;
            if (Waiting == 0) return EVoiceResult.k_EVoiceResultNoData;
            pcbCompressed = (uint)Compress(Waiting, int.MaxValue, out taken).Length;
            return EVoiceResult.k_EVoiceResultOK;
        }

        /// <summary>The voice recorded since the last call, as much as the buffer holds (the rest waits for the next call).</summary>
        public static EVoiceResult GetVoice(bool bWantCompressed, byte[] pDestBuffer, uint cbDestBufferSize, out uint nBytesWritten)
        {
            int taken;
            nBytesWritten = 0;
            if (!recording) return EVoiceResult.k_EVoiceResultNotRecording;
            if (Waiting == 0) return EVoiceResult.k_EVoiceResultNoData;
            byte[] voice = Compress(Waiting, (int)Math.Min(cbDestBufferSize, pDestBuffer.Length), out taken);
            Array.Copy(voice, pDestBuffer, voice.Length);
            handedOut += taken;
            nBytesWritten = (uint)voice.Length;
            return EVoiceResult.k_EVoiceResultOK;
        }

        /// <summary>The waiting samples (up to count) coded in at most limit bytes; taken says how many went in.</summary>
        private static byte[] Compress(int count, int limit, out int taken)
        {
            var voice = new List<byte>();
            var one = new List<byte>();
            int last = 0;
            for (taken = 0; taken < count; taken++)
            {
                int sample = heard[handedOut + taken], difference = sample - last;
                uint code = (uint)((difference << 1) ^ (difference >> 31));
                one.Clear();
                do { one.Add((byte)((code & 0x7f) | (code > 0x7f ? 0x80 : 0))); code >>= 7; } while (code != 0);
                if (voice.Count + one.Count > limit) break;
                voice.AddRange(one);
                last = sample;
            }
            return voice.ToArray();
        }

        /// <summary>The voice as 16-bit little-endian samples at the rate asked.</summary>
        public static EVoiceResult DecompressVoice(byte[] pCompressed, uint cbCompressed, byte[] pDestBuffer, uint cbDestBufferSize, out uint nBytesWritten, uint nDesiredSampleRate)
        {
            var samples = new List<short>();
            int sample = 0, shift = 0;
            uint code = 0;
            for (int i = 0; i < cbCompressed; i++)
            {
                code |= (uint)(pCompressed[i] & 0x7f) << shift;
                shift += 7;
                if ((pCompressed[i] & 0x80) != 0) continue;
                sample += (int)(code >> 1) ^ -(int)(code & 1);
                samples.Add((short)sample);
                code = 0;
                shift = 0;
            }
            int n = (int)((long)samples.Count * nDesiredSampleRate / MicRate);
            nBytesWritten = (uint)(n * 2);
            if (nBytesWritten > Math.Min(cbDestBufferSize, pDestBuffer.Length)) return EVoiceResult.k_EVoiceResultBufferTooSmall;
            for (int i = 0; i < n; i++)
            {
                short s = samples[(int)((long)i * MicRate / nDesiredSampleRate)];
                pDestBuffer[2 * i] = (byte)s;
                pDestBuffer[2 * i + 1] = (byte)(s >> 8);
            }
            return n > 0 ? EVoiceResult.k_EVoiceResultOK : EVoiceResult.k_EVoiceResultNoData;
        }

        public static uint GetVoiceOptimalSampleRate() { return MicRate; }

        /// <summary>What the microphone hears, at MicRate: the file's samples (none without a file).</summary>
        private static short[] Microphone(string path)
        {
            if (string.IsNullOrEmpty(path)) return new short[0];
            byte[] file;
            try { file = File.ReadAllBytes(path); }
            catch (IOException) { Console.WriteLine("[Steam voice] no microphone at " + path); return new short[0]; }
            int start = 0, length = file.Length, channels = 1, rate = MicRate;
            if (file.Length >= 12 && Encoding.ASCII.GetString(file, 0, 4) == "RIFF")
            {
                length = 0;
                for (int at = 12; at + 8 <= file.Length; at += 8 + BitConverter.ToInt32(file, at + 4) + (BitConverter.ToInt32(file, at + 4) & 1))
                {
                    string chunk = Encoding.ASCII.GetString(file, at, 4);
                    if (chunk == "fmt ") { channels = BitConverter.ToInt16(file, at + 10); rate = BitConverter.ToInt32(file, at + 12); }
                    if (chunk == "data") { start = at + 8; length = Math.Min(BitConverter.ToInt32(file, at + 4), file.Length - start); }
                }
            }
            var samples = new short[(long)(length / (2 * channels)) * MicRate / rate];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = BitConverter.ToInt16(file, start + (int)((long)i * rate / MicRate) * 2 * channels);
            return samples;
        }
    }
}
