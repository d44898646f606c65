/*
 * Image filters that work on one shared image, stored as a buffer of packed 0xAARRGGBB ints with
 * static width and height. A caller loads the image with a setBitmap overload, runs one or more
 * filter methods, and reads the result back with getBitmap_Clone or getPixels. Each filter method
 * walks the buffer in row order and replaces every pixel with the result of an adjust function;
 * these functions unpack the channels, change the colour and repack the pixel with its alpha
 * unchanged. LomoLomo also needs a mask image loaded first through setLomoBitmap, indexed in the
 * same way. Because all state is static, only one image can be processed at a time.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace ImageData.ImageFilter
{
    public class Filter
    {
        /// <summary>
        /// Row-major: the pixel at row i and column j is at index i * width + j.
        /// </summary>
        public static int[] pixels;//图片的像素列表
        public static int width;//宽度
        public static int height;//高度
        /// <summary>
        /// The mask image for LomoLomo; it is read with the same index as pixels, so it must hold
        /// at least width * height entries.
        /// </summary>
        public static int[] pixelsLomo = null;

        //为滤镜函数提供底片位图
        public static void setLomoBitmap(ImageSource src)
        {
            WriteableBitmap wbmp = new WriteableBitmap(src as BitmapSource);
            pixelsLomo = new int[width * height];
            // pixelsLomo refers to the new bitmap's own Pixels array.
            pixelsLomo = wbmp.Pixels;
        }

        //新建存储像素数组
        public static void setBitmap(WriteableBitmap src)
        {
            width = src.PixelWidth;
            height = src.PixelHeight;
            pixels = new int[width * height];
            // pixels becomes the bitmap's own Pixels array, so later filters write directly into
            // src's pixel data.
            pixels = src.Pixels;
        }
        public static void setBitmap(ImageSource src)
        {
            // A source that is not a BitmapSource is passed on as null.
            WriteableBitmap wbmp = new WriteableBitmap(src as BitmapSource);
            width = wbmp.PixelWidth;
            height = wbmp.PixelHeight;

            pixels = new int[width * height];
            pixels = wbmp.Pixels;
        }
        public static void setBitmap(int[] pixs, int w, int h)
        {
            int length = pixs.Length;
            // The caller's array is copied, so later filtering leaves it unchanged.
            pixels = new int[length];
            pixs.CopyTo(pixels, 0);
            width = w;
            height = h;
        }
        public static WriteableBitmap getBitmap_Clone()
        {
            // A new bitmap holding a copy of the current pixels; later filtering does not change
            // it.
            WriteableBitmap wbmp = new WriteableBitmap(width, height);
            pixels.CopyTo(wbmp.Pixels, 0);
            return wbmp;
        }
        public static int[] getPixels_Clone()
        {
            int length = pixels.Length;
            int[] pixs = new int[length];
            pixels.CopyTo(pixs, 0);
            return pixs;
        }
        public static int[] getPixels()
        {
            // Returns the live buffer itself, so changes to it affect the current image.
            return pixels;
        }
        public static int getHeight()
        {
            return height;
        }
        public static int getWidth()
        {
            return width;
        }

        //--------------------以下为动作函数，具体处理该表示每一个像素--------
        //验证像素int是否为8位颜色
        public static int clamp(int c)
        {
            if (c < 0)
            {
                return 0;
            }
            else if (c > 255)
            {
                return 255;
            }
            return c;
        }
        public static float clamp(float x, float a, float b)
        {
            if (x < a)
            {
                return a;
            }
            if (x > b)
            {
                return b;
            }
            return x;
        }
        public static int clamp(int x, int a, int b)
        {
            if (x < a)
            {
                return a;
            }
            if (x > b)
            {
                return b;
            }
            return x;
        }
        //陈旧相片
        public static int adjustSepia(int rgb, float f)
        {
            // Each adjust function unpacks the pixel the same way: alpha from bits 24-31, red from
            // 16-23, green from 8-15 and blue from 0-7.
            int alpha = (rgb >> 24) & 0xff;
            int newpx = alpha << 24;
            int r = (rgb >> 16) & 0xff;
            int g = (rgb >> 8) & 0xff;
            int b = rgb & 0xff;
            // Brightness computed with the BT.601 luma weights.
            float l = r * 0.299f + g * 0.587f + b * 0.114f;
            float red = 45.9f;
            float green = -0.25500003f;
            // Each channel is f times the luma plus fixed offsets, clamped to 0..255. Example: for
            // luma 128 and f = 1 the result is (171, 115, 76).
            r = clamp((int)(f * l + 0.956f * red + 0.621f * green));
            g = clamp((int)(f * l - 0.272f * red - 0.647f * green));
            b = clamp((int)(f * l - 1.105f * red + 1.702f * green));
            return newpx | (r << 16) | (g << 8) | b;
        }
        //灰雾相片
        public static int adjustGray(int rgb)
        {
            int alpha = (rgb >> 24) & 0xff;
            int newpx = alpha << 24;
            int r = (rgb >> 16) & 0xff;
            int g = (rgb >> 8) & 0xff;
            int b = rgb & 0xff;

            // Red, green and blue are all set to the luma, which gives a gray pixel.
            rgb = (int)((0.299 * r) + (0.587 * g) + (0.114 * b));
            rgb = rgb < 0 ? 0 : (rgb > 255 ? 255 : rgb);
            return newpx | (rgb << 16) | (rgb << 8) | rgb;
        }
        //结合底片处理LOMO
        public static int adjustLomo(int rgb, int lrgb)
        {
            int alpha = (rgb >> 24) & 0xff;
            int newpx = alpha << 24;
            int r = (rgb >> 16) & 0xff;
            int g = (rgb >> 8) & 0xff;
            int b = rgb & 0xff;

            int lalpha = (lrgb >> 24) & 0xff;
            int lr = (lrgb >> 16) & 0xff;
            int lg = (lrgb >> 8) & 0xff;
            int lb = lrgb & 0xff;

            // Adds the mask channel minus 255, then clamps: a white mask (255) leaves the pixel as
            // it is and a black one makes it 0. Example: r 200 with mask 180 gives 125.
            r = r + lr - 255;
            g = g + lg - 255;
            b = b + lb - 255;

            r = clamp(r);
            g = clamp(g);
            b = clamp(b);
            return newpx | (r << 16) | (g << 8) | b;
        }
        public static double clampFloat(double num)
        {
            if (num > 1.0)
            {
                num = 1.0;
            }
            else if (num < 0.0)
            {
                num = 0.0;
            }
            return num;
        }
        //美白相片
        public static int adjustMeibai(int rgb)
        {
            int alpha = (rgb >> 24) & 0xff;
            int r = (rgb >> 16) & 0xff;
            int g = (rgb >> 8) & 0xff;
            int b = rgb & 0xff;

            double rr = (double)r / 255.0;
            double gg = (double)g / 255.0;
            double bb = (double)b / 255.0;

            // Each channel is scaled by 1.2 and clamped to 0..1.
            rr = rr * 1.2;
            rr = clampFloat(rr);
            gg = gg * 1.2;
            bb = bb * 1.2;
            gg = clampFloat(gg);
            bb = clampFloat(bb);

            // When the scaled red is above 0.5, each channel becomes a weighted mix of sqrt(c) and
            // 2c with weights (2rr-1) and (1-rr). rr is updated last because the green and blue
            // formulas use its old value. Example: rr = 1 turns every channel into its square
            // root.
            if (rr > 0.5)
            {
                gg = Math.Sqrt(gg) * (2.0 * rr - 1.0) + 2.0 * gg * (1.0 - rr);
                bb = Math.Sqrt(bb) * (2.0 * rr - 1.0) + 2.0 * bb * (1.0 - rr);
                rr = Math.Sqrt(rr) * (2.0 * rr - 1.0) + 2.0 * rr * (1.0 - rr);
            }

            // All values here lie in 0..1, so scaling by 255 stays within one byte.
            r = ((int)(rr * 255)) & 0xff;
            g = ((int)(gg * 255)) & 0xff;
            b = ((int)(bb * 255)) & 0xff;

            return (alpha << 24) | (r << 16) | (g << 8) | b;
        }
        //调亮调暗
        public static int adjustRGB(int rgb, int rf, int gf, int bf)
        {
            // Each channel is multiplied by its factor plus 1: 0 leaves it as it is, 1 doubles it
            // and -1 makes it zero. Example: red 200 with rf 1 gives 400, which is clamped to 255.
            int r = rf + 1;
            int g = gf + 1;
            int b = bf + 1;
            int alpha = (rgb >> 24) & 0xff;
            int newpx = alpha << 24;
            int r0 = (rgb >> 16) & 0xff;
            int g0 = (rgb >> 8) & 0xff;
            int b0 = rgb & 0xff;
            r0 = clamp(r0 * r);
            g0 = clamp(g0 * g);
            b0 = clamp(b0 * b);
            return newpx | (r0 << 16) | (g0 << 8) | (b0);
        }
        //调整亮暗
        public static int adjustHSV(int rgb, int hf, float sf, float vf)
        {
            int alpha = (rgb >> 24) & 0xff;
            int newpx = alpha << 24;
            int r0 = (rgb >> 16) & 0xff;
            int g0 = (rgb >> 8) & 0xff;
            int b0 = rgb & 0xff;
            float H, S, V;
            rgb_to_hsv(r0, g0, b0, out H, out S, out V);
            // The hue shift is wrapped into 0..360: negative values are raised by 360, and values
            // of 360 or more are reduced with the modulo. Example: 350 + 20 gives 10.
            H = H + hf;
            for (; H < 0; H = H + 360)
                ;
            H = H % 360;
            // Saturation and value are shifted by adding to them and are clamped to 0..1.
            S = S + sf;
            if (S < 0)
            {
                S = 0;
            }
            else if (S > 1.0f)
            {
                S = 1f;
            }
            V = V + vf;
            if (V < 0)
            {
                V = 0;
            }
            else if (V > 1.0f)
            {
                V = 1f;
            }
            HsvToRgb(out r0, out g0, out b0, H, S, V);
            return newpx | (r0 << 16) | (g0 << 8) | b0;
        }
        /// <summary>
        /// Converts to hue in degrees (0..360), with saturation and value in 0..1.
        /// </summary>
        private static void rgb_to_hsv(int r, int g, int b, out float h, out float s, out float v)
        {
            float rr = (float)(r / 255.0);
            float gg = (float)(g / 255.0);
            float bb = (float)(b / 255.0);

            float maxValue = Math.Max(rr, Math.Max(gg, bb));//获取最大值
            float minValue = Math.Min(rr, Math.Min(gg, bb));//获取最小值

            float deltaValue = maxValue - minValue;//差值
            v = maxValue;
            h = 0;
            // The comparison tests that the maximum is not zero; a black pixel gets saturation 0,
            // which avoids dividing by zero.
            if (maxValue > 0 || maxValue < 0)
            {
                s = deltaValue / maxValue;
            }
            else
            {
                s = 0;
            }

            // This is true only when s is exactly 0: a gray pixel gets hue 0 and returns early,
            // before the division by deltaValue.
            if (s >= 0 && s <= 0)
            {
                h = 0;
                return;
            }
            else
            {
                // Each branch handles a different maximum channel: red gives a hue near 0, green
                // adds 2 (120°) and blue adds 4 (240°). Example: pure green (0, 1, 0) gives h = 2
                // * 60 = 120.
                if (rr == maxValue)
                {
                    h = (gg - bb) / deltaValue;
                }
                else if (gg == maxValue)
                {
                    h = 2 + (bb - rr) / deltaValue;
                }
                else if (bb == maxValue)
                {
                    h = 4 + (rr - gg) / deltaValue;
                }
                h = h * 60;
                if (h < 0)
                {
                    h = h + 360;
                }
            }
        }
        private static void HsvToRgb(out int r, out int g, out int b, float h, float s, float v)
        {
            float rr = 0, gg = 0, bb = 0;
            float f, p, q, t;
            int hi;
            // hi is the 60° sector (0..5 for a hue in 0..360) and f is the position within it.
            // Example: h = 90 gives hi = 1 and f = 0.5, so the result is (q, v, p).
            hi = (int)(h / 60);
            f = (float)(h / 60 - hi);
            p = v * (1 - s);
            q = v * (1 - f * s);
            t = v * (1 - (1 - f) * s);
            if (hi == 0)
            {
                rr = v;
                gg = t;
                bb = p;
            }
            else if (hi == 1)
            {
                rr = q;
                gg = v;
                bb = p;
            }
            else if (hi == 2)
            {
                rr = p;
                gg = v;
                bb = t;
            }
            else if (hi == 3)
            {
                rr = p;
                gg = q;
                bb = v;
            }
            else if (hi == 4)
            {
                rr = t;
                gg = p;
                bb = v;
            }
            else if (hi == 5)
            {
                rr = v;
                gg = p;
                bb = q;
            }
            // The float values are truncated to integers, not rounded.
            r = (int)(rr * 255.0);
            g = (int)(gg * 255.0);
            b = (int)(bb * 255.0);
        }

        //ColorMatrix调节
        protected static int adjustPixelByTable(int rgb, byte[] rTable, byte[] gTable, byte[] bTable)
        {
            // Each channel that has a table is replaced by the table entry at its own value, so a
            // table needs at least 256 entries; a null table leaves that channel as it is.
            int alpha = (rgb >> 24) & 0xff;
            int newpx = alpha << 24;
            int r = (rgb >> 16) & 0xff;
            int g = (rgb >> 8) & 0xff;
            int b = rgb & 0xff;
            if (rTable != null)
            {
                r = rTable[r] & 0xff;
            }
            if (gTable != null)
            {
                g = gTable[g] & 0xff;
            }
            if (bTable != null)
            {
                b = bTable[b] & 0xff;
            }
            int px = newpx | (r << 16) | (g << 8) | b;
            Color color = Int32ToColor(px);
            return newpx | (r << 16) | (g << 8) | b;
        }
        public static Color Int32ToColor(int v)
        {
            Color color = new Color();
            color.A = Convert.ToByte((v >> 24) & 0xff);
            color.R = Convert.ToByte((v >> 16) & 0xff);
            color.G = Convert.ToByte((v >> 8) & 0xff);
            color.B = Convert.ToByte(v & 0xff);
            return color;
        }
        public static int ColorToInt32(Color cl)
        {
            // For alpha values of 128 or more, the shift sets the sign bit, which matches how the
            // packed pixels are stored.
            int result = cl.A << 24;
            result += cl.R << 16;
            result += cl.G << 8;
            result += cl.B;
            return result;
        }
        protected static void adjustBtimapByTable(int[] pixs, byte[] rtable, byte[] gtable, byte[] btable)
        {
            // The loops use the static width and height, so pixs must hold at least width * height
            // entries.
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int index = i * width + j;
                    int newpx = adjustPixelByTable(pixs[index], rtable, gtable, btable);
                    pixs[index] = newpx;
                }
            }
        }
        protected static void adjustBtimapByTable(byte[] rtable, byte[] gtable, byte[] btable)
        {
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int index = i * width + j;
                    int newpx = adjustPixelByTable(pixels[index], rtable, gtable, btable);
                    pixels[index] = newpx;
                }
            }
        }

        public static float distance(int x1, int y1, int x2, int y2)
        {
            return (float)Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
        }
        public static float distance(float x1, float y1, float x2, float y2)
        {
            return (float)Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
        }
        /// <summary>
        /// An inverted smoothstep: it returns 1 below a and 0 at b or above; in between it falls
        /// along 1 - (3x² - 2x³). Example: the midpoint gives 0.5.
        /// </summary>
        public static float smoothStep(float a, float b, float x)
        {
            if (x < a)
                return 1;
            if (x >= b)
                return 0;
            x = (x - a) / (b - a);
            return 1 - x * x * (3 - 2 * x);
        }

        public static void darkenCorner(float range, float opacity)
        {

        }
        public static void darkenCorner(int[] pixs, int w, int h, float range, float opacity)
        {
            // radius is half the image diagonal. Pixels further than radius * (1 - range) from the
            // centre are darkened in proportion to how far into that outer band they lie. Example:
            // 200×100 with range 0.3 gives radius ≈ 111.8, band width ≈ 33.5 and inner radius ≈
            // 78.3.
            float radius = distance(0f, 0f, w / 2f, h / 2f);
            float outerRadius = radius * range;
            float innerRadius = radius - outerRadius;
            int index = 0;
            float cx = w / 2f;
            float cy = h / 2f;
            for (int i = 0; i < h; i++)
            {
                for (int j = 0; j < w; j++)
                {
                    float dist = distance((float)j, (float)i, cx, cy);
                    float d = dist - innerRadius;
                    if (d > 0)
                    {
                        float o = opacity * d / outerRadius;
                        // Only the fractional part of o is kept; for example, 1.25 becomes 0.25.
                        o %= 1.0f;
                        int px = pixs[index];
                        int a = (px >> 24) & 0xff;
                        int r = (px >> 16) & 0xff;
                        int g = (px >> 8) & 0xff;
                        int b = px & 0xff;
                        r = clamp((int)(r - r * o));
                        g = clamp((int)(g - g * o));
                        b = clamp((int)(b - b * o));
                        int newpx = a << 24 | r << 16 | g << 8 | b;
                        // The original pixel is kept whenever the darkened value compares greater
                        // as a signed int.
                        newpx = newpx > px ? px : newpx;
                        pixs[index] = newpx;
                    }
                    index = index + 1;
                }
            }
        }

        //打灰色
        public static void filterGray()
        {
            // The running index matches the row-major position i * width + j.
            int index = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int newpx = adjustGray(pixels[index]);
                    pixels[index] = newpx;
                    index = index + 1;
                }
            }
        }
        //美白
        public static void Meibai()
        {
            int index = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int newpx = adjustMeibai(pixels[index]);
                    pixels[index] = newpx;
                    index = index + 1;
                }
            }
        }
        //lomo效果处理
        public static void LomoLomo()
        {
            int index = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    // setLomoBitmap must have been called first so that pixelsLomo exists.
                    int newpx = adjustLomo(pixels[index], pixelsLomo[index]);
                    pixels[index] = newpx;
                    index = index + 1;
                }
            }
        }
        //RGB色调效果
        public static void filterRGB(int rf, int gf, int bf)
        {
            int index = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int newpx = adjustRGB(pixels[index], rf, gf, bf);
                    pixels[index] = newpx;
                    index = index + 1;
                }
            }
        }
        //HSV判定法
        public static void filterHSV(int hf, float sf, float vf)
        {
            int index = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int newpx = adjustHSV(pixels[index], hf, sf, vf);
                    pixels[index] = newpx;
                    index = index + 1;
                }
            }
        }
        //陈旧相片
        public static void filterSepia(float vf)
        {
            int index = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int newpx = adjustSepia(pixels[index], vf);
                    pixels[index] = newpx;
                    index = index + 1;
                }
            }
        }
        //饱和度调整 mount在[0-1]之间
        public static int SaturationAdjust(int rgb, float amount)
        {
            // With amount 1 the pixel is returned unchanged. Each channel moves towards or away
            // from the plain average of its three channels: 0 gives gray, and values above 1
            // increase saturation, with the result clamped. Example: (200, 100, 0) with amount 0.5
            // gives (150, 100, 50).
            if (amount != 1f)
            {
                int alpha = (rgb >> 24) & 0xff;
                int newpx = alpha << 24;
                int r = (rgb >> 16) & 0xff;
                int g = (rgb >> 8) & 0xff;
                int b = rgb & 0xff;
                int l = (r + g + b) / 3;
                r = clamp((int)(l + amount * (r - l)));
                g = clamp((int)(l + amount * (g - l)));
                b = clamp((int)(l + amount * (b - l)));
                return newpx | (r << 16) | (g << 8) | (b);
            }
            return rgb;
        }
        public static void filterSaturation(float amount)
        {
            int index = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int newpx = SaturationAdjust(pixels[index], amount);
                    pixels[index] = newpx;
                    index = index + 1;
                }
            }
        }
    }
}
