/*
 * Box-blurs in place the image held in Filter's shared pixels, width and height. It runs one
 * sliding-window pass along the rows and a second along the columns, and the transposed write in
 * blur lets one routine do both passes.
 */
using System;

namespace ImageData.ImageFilter
{
    //模糊滤镜，处理Filter中的像素
    public class BlurFilter : Filter
    {
        //均值模糊：先横向再纵向，radius为半径
        public static void filter(int radius)
        {
            // blur writes its output transposed, so tmp holds a height-wide image whose rows are
            // the original columns; the second call blurs those rows and transposes them back into
            // pixels in the original layout.
            int[] tmp = new int[pixels.Length];
            blur(pixels, tmp, width, height, radius);
            blur(tmp, pixels, height, width, radius);
        }

        //每行做一次滑动平均，结果转置写入outPixels
        private static void blur(int[] inPixels, int[] outPixels, int w, int h, int radius)
        {
            // Window size: radius 2 averages 5 pixels, while radius 0 just copies the row,
            // transposed.
            int count = 2 * radius + 1;
            for (int y = 0; y < h; y++)
            {
                int index = y * w;
                int ta = 0, tr = 0, tg = 0, tb = 0;
                // Seeds the four channel sums with the window centred on x = 0, taking positions
                // -radius to radius through clamp.
                for (int i = -radius; i <= radius; i++)
                {
                    int rgb = inPixels[index + clamp(i, 0, w - 1)];
                    ta += (rgb >> 24) & 0xff;
                    tr += (rgb >> 16) & 0xff;
                    tg += (rgb >> 8) & 0xff;
                    tb += rgb & 0xff;
                }
                for (int x = 0; x < w; x++)
                {
                    // Integer division truncates each channel mean: for example, a red sum of 182
                    // over a count of 3 gives 60.
                    outPixels[x * h + y] = ((ta / count) << 24) | ((tr / count) << 16) | ((tg / count) << 8) | (tb / count);
                    // Slides the window one step right by adding the pixel entering at x + radius
                    // + 1 and dropping the one at x - radius. Both ends are held at the row edges,
                    // so edge pixels repeat.
                    int rgb1 = inPixels[index + Math.Min(x + radius + 1, w - 1)];
                    int rgb2 = inPixels[index + Math.Max(x - radius, 0)];
                    ta += ((rgb1 >> 24) & 0xff) - ((rgb2 >> 24) & 0xff);
                    tr += ((rgb1 >> 16) & 0xff) - ((rgb2 >> 16) & 0xff);
                    tg += ((rgb1 >> 8) & 0xff) - ((rgb2 >> 8) & 0xff);
                    tb += (rgb1 & 0xff) - (rgb2 & 0xff);
                }
            }
        }
    }

    //模糊区域的圆：圆心和半径
    public class _Circle
    {
        public int x;
        public int y;
        public int radius;

        public _Circle(int x, int y, int radius)
        {
            this.x = x;
            this.y = y;
            this.radius = radius;
        }
    }

    //模糊区域的矩形
    public class _Rect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public _Rect(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
    }
}
