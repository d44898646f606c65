/*
 * Applies a filter's render lookup table to a photo through Filter's shared bitmap.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ImageData.ImageFilter;

namespace syvinor.ImageFilter
{
    /// <summary>
    /// 新滤镜：照片的每个像素经过滤镜render.png的查找表
    /// </summary>
    public class FilterNew
    {
        /// <summary>
        /// 返回照片加上滤镜后的新图片，照片本身不变；没有render时返回原照片
        /// </summary>
        public static ImageSource SetFilter(BitmapImage render, ImageSource photo, string id)
        {
            // A BitmapImage reports PixelWidth 0 until it is decoded, so an unloaded render leaves
            // the photo as it is.
            if (render == null || render.PixelWidth == 0)
            {
                return photo;
            }
            byte[][] table = EffectFactory.getEffectTable(id, render);
            // setBitmap must come first, since filterByTable works on the bitmap that Filter
            // holds.
            Filter.setBitmap(photo);
            EffectFactory.filterByTable(table);
            return Filter.getBitmap_Clone();
        }
    }
}
