// Stand-in for Windows Media Player's type library (WMPLib), which does not exist here.
// Only the members the program calls: play states, media, playlists, settings and controls.
// No sound is made: AxWindowsMediaPlayer times each item instead.
using System;
using System.Collections.Generic;
using System.IO;

namespace WMPLib
{
    /// <summary>The play states the program uses, with the numbers of the real enum.</summary>
    public enum WMPPlayState
    {
        wmppsStopped = 1,
        wmppsPlaying = 3,
        wmppsMediaEnded = 8,
        wmppsTransitioning = 9,
        wmppsReady = 10
    }

    /// <summary>One music file.</summary>
    public class WMPMedia
    {
        public WMPMedia(string sourceURL)
        {
            this.sourceURL = sourceURL;
        }

        public string sourceURL { get; private set; }

        public string name
        {
            get { return Path.GetFileName(sourceURL); }
        }

        /// <summary>
        /// The playing time in milliseconds, read from a WAV file's header; -1 when it cannot be
        /// read (the item then plays until stopped).
        /// </summary>
        public int LengthMilliseconds()
        {
            try
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(sourceURL)))
                {
                    if (new string(reader.ReadChars(4)) != "RIFF") return -1;
                    reader.ReadInt32();
                    if (new string(reader.ReadChars(4)) != "WAVE") return -1;
                    int nByteRate = 0;
                    while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                    {
                        string sChunk = new string(reader.ReadChars(4));
                        int nSize = reader.ReadInt32();
                        if (sChunk == "fmt ")
                        {
                            reader.ReadBytes(8);
                            nByteRate = reader.ReadInt32();
                            reader.ReadBytes(nSize - 12);
                        }
                        else if (sChunk == "data")
                        {
                            return nByteRate > 0 ? (int)(nSize * 1000L / nByteRate) : -1;
                        }
                        else
                        {
                            reader.BaseStream.Seek(nSize + (nSize & 1), SeekOrigin.Current);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return -1;
        }
    }

    /// <summary>An ordered list of media.</summary>
    public class WMPPlaylist
    {
        private readonly List<WMPMedia> items = new List<WMPMedia>();

        public WMPPlaylist(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }

        public int count
        {
            get { return items.Count; }
        }

        public WMPMedia get_Item(int lIndex)
        {
            return items[lIndex];
        }

        public void appendItem(WMPMedia pIWMPMedia)
        {
            items.Add(pIWMPMedia);
        }
    }

    /// <summary>Volume, balance and the shuffle and loop modes.</summary>
    public class WMPSettings
    {
        private readonly Dictionary<string, bool> modes = new Dictionary<string, bool>();

        public int volume { get; set; } = 100;

        public int balance { get; set; }

        public void setMode(string bstrMode, bool varfMode)
        {
            modes[bstrMode.ToLower()] = varfMode;
        }

        public bool getMode(string bstrMode)
        {
            bool bMode;
            return modes.TryGetValue(bstrMode.ToLower(), out bMode) && bMode;
        }
    }

    /// <summary>The player's play and stop buttons.</summary>
    public class WMPControls
    {
        private readonly Action playAction;
        private readonly Action stopAction;

        public WMPControls(Action playAction, Action stopAction)
        {
            this.playAction = playAction;
            this.stopAction = stopAction;
        }

        public void play()
        {
            playAction();
        }

        public void stop()
        {
            stopAction();
        }
    }
}
