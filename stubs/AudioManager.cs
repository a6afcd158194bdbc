// Stand-in for KanKikuchi.AudioManager's sound output, a device that is not rebuilt here: each
// sound is printed as a line instead of played.
using System;

namespace KanKikuchi.AudioManager
{
    /// <summary>
    /// Music: prints "BGM path", with " once" when it does not loop.
    /// </summary>
    public class BGMManager
    {
        public static readonly BGMManager Instance = new BGMManager();

        public void Play(string audioPath, float volumeRate = 1, float delay = 0, float pitch = 1, bool isLoop = true)
        {
            Console.WriteLine("BGM " + audioPath + (isLoop ? "" : " once"));
        }
    }

    /// <summary>
    /// Sound effects: prints "SE path".
    /// </summary>
    public class SEManager
    {
        public static readonly SEManager Instance = new SEManager();

        public void Play(string audioPath) => Console.WriteLine("SE " + audioPath);
    }
}
