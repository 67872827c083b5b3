// Stand-in for Windows Media Player's ActiveX control (AxWMPLib.AxWindowsMediaPlayer), a Windows
// renderer that does not exist here. It makes no sound: each item "plays" for its real length
// (read from a WAV header; unknown lengths play until stopped), raises PlayStateChange on the UI
// thread as the real control does, and shows its state and the current file name as text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WMPLib;

namespace AxWMPLib
{
    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public int newState;

        public _WMPOCXEvents_PlayStateChangeEvent(int newState)
        {
            this.newState = newState;
        }
    }

    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

    public class AxWindowsMediaPlayer : Control
    {
        private const string StoppedStatus = "已停止";

        private readonly Timer itemTimer = new Timer();
        private readonly Random random = new Random();
        private string url = "";
        private List<WMPMedia> order = new List<WMPMedia>();
        private int position;
        // Every play and stop starts a new generation; a sequence whose generation has passed
        // does not go on (a PlayStateChange handler may stop or restart the player).
        private int generation;

        public AxWindowsMediaPlayer()
        {
            settings = new WMPSettings();
            Ctlcontrols = new WMPControls(Play, Stop);
            currentPlaylist = new WMPPlaylist("");
            status = StoppedStatus;
            itemTimer.Tick += ItemTimer_Tick;
        }

        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

        public WMPSettings settings { get; private set; }

        public WMPControls Ctlcontrols { get; private set; }

        public WMPPlaylist currentPlaylist { get; set; }

        public string status { get; private set; }

        /// <summary>Setting a URL makes a playlist of that one item.</summary>
        public string URL
        {
            get { return url; }
            set
            {
                url = value ?? "";
                currentPlaylist = newPlaylist("", url);
            }
        }

        public WMPPlaylist newPlaylist(string bstrName, string bstrURL)
        {
            WMPPlaylist playlist = new WMPPlaylist(bstrName);
            if (!string.IsNullOrEmpty(bstrURL))
            {
                playlist.appendItem(newMedia(bstrURL));
            }
            return playlist;
        }

        public WMPMedia newMedia(string bstrURL)
        {
            return new WMPMedia(bstrURL);
        }

        private void Play()
        {
            int nGeneration = ++generation;
            itemTimer.Stop();
            order = new List<WMPMedia>();
            for (int i = 0; i < currentPlaylist.count; i++)
            {
                order.Add(currentPlaylist.get_Item(i));
            }
            if (settings.getMode("shuffle"))
            {
                for (int i = order.Count - 1; i > 0; i--)
                {
                    int j = random.Next(i + 1);
                    WMPMedia media = order[i];
                    order[i] = order[j];
                    order[j] = media;
                }
            }
            if (order.Count == 0) return;
            StartItem(0, nGeneration);
        }

        private void Stop()
        {
            ++generation;
            itemTimer.Stop();
            SetStatus(StoppedStatus);
            Raise(WMPPlayState.wmppsStopped);
        }

        /// <summary>Starts the first existing item from index nFrom on; after the last, the list ends.</summary>
        private void StartItem(int nFrom, int nGeneration)
        {
            position = nFrom;
            while (position < order.Count && !File.Exists(order[position].sourceURL))
            {
                position++;
            }
            if (position >= order.Count)
            {
                bool bAnyExists = order.Exists(m => File.Exists(m.sourceURL));
                if (settings.getMode("loop") && bAnyExists)
                {
                    StartItem(0, nGeneration);
                    return;
                }
                if (!Raise(WMPPlayState.wmppsTransitioning, nGeneration)) return;
                SetStatus(StoppedStatus);
                Raise(WMPPlayState.wmppsStopped, nGeneration);
                return;
            }

            WMPMedia media = order[position];
            SetStatus("正在播放：" + media.name);
            if (!Raise(WMPPlayState.wmppsTransitioning, nGeneration)) return;
            if (!Raise(WMPPlayState.wmppsPlaying, nGeneration)) return;
            int nLength = media.LengthMilliseconds();
            if (nLength >= 0)
            {
                itemTimer.Interval = Math.Max(1, nLength);
                itemTimer.Start();
            }
        }

        private void ItemTimer_Tick(object sender, EventArgs e)
        {
            itemTimer.Stop();
            int nGeneration = generation;
            if (!Raise(WMPPlayState.wmppsMediaEnded, nGeneration)) return;
            StartItem(position + 1, nGeneration);
        }

        /// <summary>Raises PlayStateChange; false when a handler has stopped or restarted the player.</summary>
        private bool Raise(WMPPlayState state, int nGeneration = -1)
        {
            if (nGeneration != -1 && nGeneration != generation) return false;
            PlayStateChange?.Invoke(this, new _WMPOCXEvents_PlayStateChangeEvent((int)state));
            return nGeneration == -1 || nGeneration == generation;
        }

        private void SetStatus(string sStatus)
        {
            status = sStatus;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.Clear(Color.Black);
            TextRenderer.DrawText(e.Graphics, "媒体播放器（替身）\r\n" + status, Font, ClientRectangle, Color.White,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                itemTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
