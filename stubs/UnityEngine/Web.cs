// Stand-in for Unity's WWW, WWWForm and Texture2D, written from the callers and Unity's
// documentation. Requests run on a background task over one HttpClient (which takes http_proxy from
// the environment); file:// URLs read the file. Images are decoded and encoded by the Stb packages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        /// <summary>The form as application/x-www-form-urlencoded bytes.</summary>
        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in m_fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value ?? string.Empty));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public class WWW
    {
        volatile bool m_isDone;
        string m_error;
        byte[] m_bytes = new byte[0];

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                string path = "/" + url.Substring(5).TrimStart('/');
                try { m_bytes = File.ReadAllBytes(path); }
                catch (Exception e) { m_error = e.Message; }
                m_isDone = true;
                return;
            }
            HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
            Console.WriteLine("(www) " + request.Method + " " + url);
            if (form != null)
            {
                request.Content = new ByteArrayContent(form.data);
                request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await Engine.Http.SendAsync(request))
                    {
                        m_bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e) { m_error = e.Message; }
                m_isDone = true;
            });
        }

        public bool isDone { get { return m_isDone; } }
        public string error { get { return m_isDone ? m_error : null; } }
        public byte[] bytes { get { return m_bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }

        /// <summary>A new texture decoded from the bytes at each call; null when they are no image.</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                return tex.LoadImage(m_bytes) ? tex : null;
            }
        }
    }

    public class Texture2D : Texture
    {
        byte[] m_rgba;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// format is only recorded and the mipmap flag is ignored, since pixels are always kept as
        /// four bytes each. Unity stores the texture in the given format, with mip levels when
        /// asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            m_rgba = new byte[width * height * 4];
        }

        public TextureFormat format { get; private set; }

        /// <summary>Decodes a PNG or JPG; the texture takes the image's size.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null) return false;
            width = img.Width;
            height = img.Height;
            format = TextureFormat.RGBA32;
            // Stb decodes rows from the top of the image, so pixel index 0 and v = 0 in
            // GetPixelBilinear are the top-left here, while Unity's textures count rows from the
            // bottom.
            m_rgba = img.Data;
            return true;
        }

        /// <summary>
        /// miplevel is ignored, and the full-size pixels are returned whatever level is asked for.
        /// </summary>
        public Color[] GetPixels(int miplevel)
        {
            Color[] colors = new Color[width * height];
            for (int i = 0; i < colors.Length; i++)
                colors[i] = new Color(m_rgba[i * 4] / 255f, m_rgba[i * 4 + 1] / 255f, m_rgba[i * 4 + 2] / 255f, m_rgba[i * 4 + 3] / 255f);
            return colors;
        }

        public void SetPixels(Color[] colors, int miplevel)
        {
            for (int i = 0; i < colors.Length && i < width * height; i++)
            {
                m_rgba[i * 4] = ToByte(colors[i].r);
                m_rgba[i * 4 + 1] = ToByte(colors[i].g);
                m_rgba[i * 4 + 2] = ToByte(colors[i].b);
                m_rgba[i * 4 + 3] = ToByte(colors[i].a);
            }
        }

        static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp(f, 0f, 1f) * 255f); }

        /// <summary>Filtered colour at normalized coordinates, clamped at the edges.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            float[] c = new float[4];
            for (int k = 0; k < 4; k++)
            {
                float top = Lerp(Sample(x0, y0, k), Sample(x0 + 1, y0, k), fx);
                float bottom = Lerp(Sample(x0, y0 + 1, k), Sample(x0 + 1, y0 + 1, k), fx);
                c[k] = Lerp(top, bottom, fy) / 255f;
            }
            return new Color(c[0], c[1], c[2], c[3]);
        }

        float Sample(int x, int y, int k)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return m_rgba[(y * width + x) * 4 + k];
        }

        static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        /// <summary>
        /// Does nothing here, since reads and encodes use the same pixel array. In Unity, Apply
        /// uploads changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToJPG() { return EncodeToJPG(75); }

        public byte[] EncodeToJPG(int quality)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new ImageWriter().WriteJpg(m_rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new ImageWriter().WritePng(m_rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
    }
}
