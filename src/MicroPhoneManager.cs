/*
 * Loads a 16-bit PCM WAV file into an AudioClip. LoadAudioClip reads the file at once, waits one
 * frame, then hands the clip, or null, to its callback. ReadWav walks the RIFF chunks after the
 * header, takes the format from "fmt " and turns the "data" samples into floats.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;

public class MicroPhoneManager : MonoBehaviour
{
    /// <summary>
    /// Reads the 16-bit PCM WAV file at path into a clip named after the file; handleLoadFinish gets null when the
    /// file is missing or is not such a WAV.
    /// </summary>
    public IEnumerator LoadAudioClip(string path, Action<AudioClip> handleLoadFinish)
    {
        AudioClip audioClip = ReadWav(path);

        yield return null;

        handleLoadFinish(audioClip);
    }

    private static AudioClip ReadWav(string path)
    {
        if (!File.Exists(path))
        {
            Debug.LogErrorFormat("MicroPhoneManager::LoadAudioClip file not exist => {0}", path);
            return null;
        }

        byte[] bytes = File.ReadAllBytes(path);
        // Rejects a file shorter than the 12-byte header, or one without RIFF and WAVE at offsets
        // 0 and 8, before any chunk is read.
        if (bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE")
        {
            Debug.LogErrorFormat("MicroPhoneManager::LoadAudioClip not a wav file => {0}", path);
            return null;
        }

        // Chunks follow the header: "fmt " tells the format, "data" holds the samples.
        int format = 0, channels = 0, frequency = 0, bits = 0;
        int pos = 12;
        while (pos + 8 <= bytes.Length)
        {
            string chunkId = Encoding.ASCII.GetString(bytes, pos, 4);
            // The size counts only the chunk body, not its 8-byte id and size.
            int chunkSize = BitConverter.ToInt32(bytes, pos + 4);
            if (chunkId == "fmt " && pos + 24 <= bytes.Length)
            {
                format = BitConverter.ToInt16(bytes, pos + 8);
                channels = BitConverter.ToInt16(bytes, pos + 10);
                frequency = BitConverter.ToInt32(bytes, pos + 12);
                bits = BitConverter.ToInt16(bytes, pos + 22);
            }
            else if (chunkId == "data")
            {
                // A data chunk that comes before any fmt chunk leaves format at 0, so it is
                // rejected here too.
                if (format != 1 || bits != 16 || channels <= 0)
                {
                    break;
                }

                // A size beyond the bytes left is clamped, so a cut-off file still loads: 1000
                // bytes left with size 4000 gives 500 samples.
                int sampleCount = Math.Min(chunkSize, bytes.Length - pos - 8) / 2;
                float[] data = new float[sampleCount];
                for (int i = 0; i < sampleCount; i++)
                {
                    // Dividing by 32768 maps -32768..32767 onto -1 to just under 1.
                    data[i] = BitConverter.ToInt16(bytes, pos + 8 + i * 2) / 32768f;
                }

                // The length is in frames per channel: 500 interleaved samples over 2 channels
                // make 250.
                AudioClip audioClip = AudioClip.Create(System.IO.Path.GetFileNameWithoutExtension(path), sampleCount / channels, channels, frequency, false);
                audioClip.SetData(data, 0);
                return audioClip;
            }

            // An odd-sized chunk is followed by one padding byte, which is skipped.
            pos += 8 + chunkSize + (chunkSize & 1);
        }

        Debug.LogErrorFormat("MicroPhoneManager::LoadAudioClip not a 16-bit PCM wav => {0}", path);
        return null;
    }
}
