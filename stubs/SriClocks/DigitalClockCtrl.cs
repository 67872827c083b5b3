// Replacement for the SriClocks digital clock control, which is not to be had: a small
// seven-segment clock written from what the program calls (colour, 12/24-hour format,
// brightness of the unlit segments, fraction of the second, blinking colons).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SriClocks
{
    public enum DigitalColor
    {
        Red,
        Green,
        Blue
    }

    public enum ClockFormat
    {
        Twelves,
        TwentyFour
    }

    public class DigitalClockCtrl : UserControl
    {
        // Segments a to g of the digits 0 to 9, one bit a segment (a = bit 0).
        private static readonly int[] SegmentsOfDigit = { 0x3F, 0x06, 0x5B, 0x4F, 0x66, 0x6D, 0x7D, 0x07, 0x7F, 0x6F };

        private readonly Timer refreshTimer = new Timer();
        private bool colonBlink;

        public DigitalClockCtrl()
        {
            SetDigitalColor = DigitalColor.Red;
            ClockDisplayFormat = ClockFormat.TwentyFour;
            SetAnChuLiangDu = 60;
            BackColor = Color.Black;
            DoubleBuffered = true;
            refreshTimer.Interval = 100;
            refreshTimer.Tick += (sender, e) => Invalidate();
            refreshTimer.Start();
        }

        /// <summary>The colour of the lit segments.</summary>
        public DigitalColor SetDigitalColor { get; set; }

        public ClockFormat ClockDisplayFormat { get; set; }

        /// <summary>The grey level (0-255) of the unlit segments drawn behind the digits.</summary>
        public byte SetAnChuLiangDu { get; set; }

        /// <summary>Also shows the tenths of the second.</summary>
        public bool ShowMicroSec { get; set; }

        public void ColonBlink(bool bBlink)
        {
            colonBlink = bBlink;
        }

        /// <summary>The text the clock shows now: digits, ':' and '.'; a blank stands for a dark colon.</summary>
        private string DisplayText(DateTime dt)
        {
            string sText = dt.ToString(ClockDisplayFormat == ClockFormat.Twelves ? "hh:mm:ss" : "HH:mm:ss");
            if (ShowMicroSec)
            {
                sText += "." + (dt.Millisecond / 100).ToString();
            }
            if (colonBlink && dt.Millisecond >= 500)
            {
                sText = sText.Replace(':', ' ');
            }
            return sText;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DateTime dt = DateTime.Now;
            string sText = DisplayText(dt);
            Color litColor = SetDigitalColor == DigitalColor.Red ? Color.Red
                : SetDigitalColor == DigitalColor.Green ? Color.Lime : Color.DeepSkyBlue;
            Color darkColor = Color.FromArgb(SetAnChuLiangDu, SetAnChuLiangDu, SetAnChuLiangDu);

            int nDigits = 0;
            foreach (char c in sText)
            {
                if (char.IsDigit(c)) nDigits++;
            }
            float fHeight = Math.Max(10, ClientSize.Height * 0.7f);
            float fWidth = Math.Min(fHeight * 0.55f, ClientSize.Width / (nDigits * 1.3f + (sText.Length - nDigits) * 0.5f + 2));
            fHeight = Math.Min(fHeight, fWidth / 0.55f);
            float fThick = Math.Max(2, fWidth / 6);
            float x = (ClientSize.Width - fWidth * (nDigits * 1.3f + (sText.Length - nDigits) * 0.5f)) / 2;
            float y = (ClientSize.Height - fHeight) / 2;

            using (SolidBrush litBrush = new SolidBrush(litColor))
            using (SolidBrush darkBrush = new SolidBrush(darkColor))
            {
                foreach (char c in sText)
                {
                    if (char.IsDigit(c))
                    {
                        int nSegments = SegmentsOfDigit[c - '0'];
                        RectangleF[] segments =
                        {
                            new RectangleF(x + fThick, y, fWidth - 2 * fThick, fThick),
                            new RectangleF(x + fWidth - fThick, y + fThick, fThick, fHeight / 2 - 1.5f * fThick),
                            new RectangleF(x + fWidth - fThick, y + fHeight / 2 + fThick / 2, fThick, fHeight / 2 - 1.5f * fThick),
                            new RectangleF(x + fThick, y + fHeight - fThick, fWidth - 2 * fThick, fThick),
                            new RectangleF(x, y + fHeight / 2 + fThick / 2, fThick, fHeight / 2 - 1.5f * fThick),
                            new RectangleF(x, y + fThick, fThick, fHeight / 2 - 1.5f * fThick),
                            new RectangleF(x + fThick, y + fHeight / 2 - fThick / 2, fWidth - 2 * fThick, fThick)
                        };
                        for (int i = 0; i < segments.Length; i++)
                        {
                            e.Graphics.FillRectangle((nSegments & (1 << i)) != 0 ? litBrush : darkBrush, segments[i]);
                        }
                        x += fWidth * 1.3f;
                    }
                    else
                    {
                        float fDot = fThick;
                        SolidBrush brush = c == ' ' ? darkBrush : litBrush;
                        if (c == '.')
                        {
                            e.Graphics.FillRectangle(brush, x, y + fHeight - fDot, fDot, fDot);
                        }
                        else
                        {
                            e.Graphics.FillRectangle(brush, x, y + fHeight / 3 - fDot / 2, fDot, fDot);
                            e.Graphics.FillRectangle(brush, x, y + fHeight * 2 / 3 - fDot / 2, fDot, fDot);
                        }
                        x += fWidth * 0.5f;
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                refreshTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
