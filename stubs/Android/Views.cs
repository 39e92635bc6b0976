// Stand-in for Android.Views, Android.Widget and Android.Graphics: views, keys, touches, toasts,
// colours and the blank bitmaps that stand for what a view draws.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Android.Content;
using AndroidStandIn;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int ScrollX { get; protected set; }

        public int ScrollY { get; protected set; }

        public void Layout(int l, int t, int r, int b)
        {
            Width = r - l;
            Height = b - t;
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
        }

        /// <summary>The stand-in draws nothing: the canvas stays blank.</summary>
        public virtual void Draw(Android.Graphics.Canvas canvas)
        {
        }
    }

    public enum Keycode
    {
        Back = 4,
    }

    public enum KeyEventActions
    {
        Down = 0,
    }

    public sealed class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    public enum MotionEventActions
    {
        Down = 0,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; set; }
    }

    [Flags]
    public enum GravityFlags
    {
        Center = 17,
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Long = 1,
    }

    public sealed class Toast : Java.Lang.Object
    {
        readonly Context context;
        readonly string text;

        Toast(Context context, string text)
        {
            this.context = context;
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // The duration is dropped, so the toast has no display time in this stub, unlike
            // Android.
            return new Toast(context, text);
        }

        public void SetGravity(Android.Views.GravityFlags gravity, int xOffset, int yOffset)
        {
        }

        public void Show()
        {
            // A toast of an earlier launch's activity is not this phone's to show.
            if (context.Launch == DeviceState.Launch)
            {
                DeviceState.Show("toast", text);
            }
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public byte A { get; }

        public static Color Rgb(int red, int green, int blue)
        {
            return new Color(red, green, blue, 255);
        }
    }

    public sealed class Canvas : Java.Lang.Object
    {
        /// <summary>
        /// The bitmap is not kept, so nothing drawn reaches it; on Android the canvas draws into
        /// its bitmap.
        /// </summary>
        public Canvas(Bitmap bitmap)
        {
        }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        public enum Config
        {
            Argb8888,
        }

        public enum CompressFormat
        {
            Png,
        }

        Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(width, height);
        }

        /// <summary>Writes the bitmap, fully transparent, as a PNG.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // The format and quality are ignored: the output is always a PNG with every pixel
            // zero, whatever was drawn, where Android encodes the bitmap's real pixels in the
            // asked format.
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + Width * 4];
                for (int y = 0; y < Height; y++)
                {
                    zlib.Write(row, 0, row.Length);
                }
            }
            stream.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            WriteChunk(stream, "IHDR", BigEndian(Width).Concat(BigEndian(Height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            WriteChunk(stream, "IDAT", pixels.ToArray());
            WriteChunk(stream, "IEND", new byte[0]);
            return true;
        }

        static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var typed = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            stream.Write(BigEndian(data.Length), 0, 4);
            stream.Write(typed, 0, typed.Length);
            stream.Write(BigEndian((int)Crc32(typed)), 0, 4);
        }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return ~crc;
        }

        static byte[] BigEndian(int value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
