/*
 * Turns a filter's render image into three 256-entry R, G and B lookup tables, caches them by
 * filter id until initEffectTables clears them, and applies a table to the pixels Filter holds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace ImageData.ImageFilter
{
    //滤镜的颜色查找表：render.png的第一行从左到右是输入0到255，每个像素的R、G、B就是三个通道的输出
    public class EffectFactory : Filter
    {
        private static Dictionary<string, byte[][]> effectTables = new Dictionary<string, byte[][]>();

        //清空已读出的查找表
        public static void initEffectTables()
        {
            effectTables.Clear();
        }

        //滤镜的查找表，第一次用时从render读出
        public static byte[][] getEffectTable(string id, BitmapSource render)
        {
            byte[][] table;
            // A cached id wins, so a different render passed later with the same id is ignored.
            if (effectTables.TryGetValue(id, out table))
            {
                return table;
            }
            int[] row = new WriteableBitmap(render).Pixels;
            int w = render.PixelWidth;
            table = new byte[][] { new byte[256], new byte[256], new byte[256] };
            for (int i = 0; i < 256; i++)
            {
                // Spreads the 256 inputs across the row: for w = 512, input 128 reads pixel
                // 128*511/255 = 256 and input 255 reads pixel 511.
                int rgb = row[i * (w - 1) / 255];
                table[0][i] = (byte)((rgb >> 16) & 0xff);
                table[1][i] = (byte)((rgb >> 8) & 0xff);
                table[2][i] = (byte)(rgb & 0xff);
            }
            effectTables[id] = table;
            return table;
        }

        //按查找表处理Filter中的像素
        public static void filterByTable(byte[][] table)
        {
            adjustBtimapByTable(table[0], table[1], table[2]);
        }
    }
}
