/*
 * A mutable rectangle with public integer fields, used by VistaClock as its drawing area. Its
 * TypeConverter lets the designer and resource loading build it from a comma-separated string "X,
 * Y, Width, Height". Only conversion from string is added; every other conversion falls back to
 * the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace MyControls
{
    /// <summary>
    /// 控件内的绘制区域；设计器资源中以 "X, Y, Width, Height" 保存
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(CustomRectangleConverter))]
    public class CustomRectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public CustomRectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    public class CustomRectangleConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Strings are accepted here; other source types depend on the base implementation.
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                // Values that are not strings go to the base, which throws NotSupportedException.
                return base.ConvertFrom(context, culture, value);
            }
            // "10, 20, 150, 150" gives X=10, Y=20, Width=150, Height=150, each part trimmed first.
            // Fewer than four parts or non-numeric text throws, and any parts after the fourth are
            // ignored.
            string[] parts = text.Split(',');
            return new CustomRectangle(int.Parse(parts[0].Trim()), int.Parse(parts[1].Trim()), int.Parse(parts[2].Trim()), int.Parse(parts[3].Trim()));
        }
    }
}
