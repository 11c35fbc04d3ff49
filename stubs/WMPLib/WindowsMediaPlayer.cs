// Stand-in for Windows Media Player's COM interop (WMPLib), which is not on NuGet. Only the
// members Alert calls; playback is handed on to System.Media.SoundPlayer, so a WAV file plays.
// The volume is kept and not applied.
using System.Media;

namespace WMPLib
{
    public class WindowsMediaPlayer
    {
        private readonly SoundPlayer soundPlayer = new SoundPlayer();

        public WindowsMediaPlayer()
        {
            controls = new Controls(this);
        }

        public Settings settings { get; } = new Settings();

        public Controls controls { get; }

        public string URL { get; set; }

        public class Settings
        {
            internal bool loop;

            public int volume { get; set; }

            public void setMode(string mode, bool value)
            {
                if (mode == "loop")
                {
                    loop = value;
                }
            }
        }

        public class Controls
        {
            private readonly WindowsMediaPlayer player;

            internal Controls(WindowsMediaPlayer player)
            {
                this.player = player;
            }

            /// <summary>
            /// Like the player it stands for, a file that can't be played plays nothing and throws
            /// nothing.
            /// </summary>
            public void play()
            {
                try
                {
                    player.soundPlayer.SoundLocation = player.URL;
                    if (player.settings.loop)
                    {
                        player.soundPlayer.PlayLooping();
                    }
                    else
                    {
                        player.soundPlayer.Play();
                    }
                }
                catch (System.Exception)
                {
                }
            }

            public void stop()
            {
                player.soundPlayer.Stop();
            }
        }
    }
}
