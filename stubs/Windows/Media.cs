// Stand-in for Silverlight's System.Windows.Media and .Media.Animation on Windows Phone 7.1:
// colours, brushes, the transforms WriteableBitmap.Render draws through, and storyboards (which
// animate nothing without a renderer).
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.Devices;

namespace System.Windows.Media
{
    /// <summary>
    /// Colours compare by their four channels. Each transform folds itself into one scale and
    /// offset per axis through Append, and WriteableBitmap.Render reads that result.
    /// </summary>
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public static bool operator ==(Color left, Color right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Color left, Color right)
        {
            return !left.Equals(right);
        }

        public override bool Equals(object obj)
        {
            return obj is Color other && A == other.A && R == other.R && G == other.G && B == other.B;
        }

        public override int GetHashCode()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public abstract class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        /// <summary>
        /// Unlike Silverlight's SolidColorBrush, which also has a parameterless constructor and a
        /// settable Color, this one takes its colour only here and keeps it.
        /// </summary>
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }
    }

    /// <summary>Shows a camera's viewfinder, which needs a renderer: here it shows nothing.</summary>
    public class VideoBrush : Brush
    {
        public void SetSource(Camera camera)
        {
        }
    }

    public abstract class ImageSource : DependencyObject
    {
    }

    public abstract class Transform : DependencyObject
    {
        /// <summary>
        /// Adds this transform after the one given as x' = scaleX * x + offsetX (likewise y).
        /// </summary>
        internal abstract void Append(ref double scaleX, ref double scaleY, ref double offsetX, ref double offsetY);
    }

    public class ScaleTransform : Transform
    {
        public double ScaleX { get; set; } = 1;

        public double ScaleY { get; set; } = 1;

        internal override void Append(ref double scaleX, ref double scaleY, ref double offsetX, ref double offsetY)
        {
            scaleX *= ScaleX;
            offsetX *= ScaleX;
            scaleY *= ScaleY;
            offsetY *= ScaleY;
        }
    }

    public class TranslateTransform : Transform
    {
        public double X { get; set; }

        public double Y { get; set; }

        internal override void Append(ref double scaleX, ref double scaleY, ref double offsetX, ref double offsetY)
        {
            offsetX += X;
            offsetY += Y;
        }
    }

    public class TransformGroup : Transform
    {
        public List<Transform> Children { get; } = new List<Transform>();

        internal override void Append(ref double scaleX, ref double scaleY, ref double offsetX, ref double offsetY)
        {
            foreach (var child in Children)
            {
                child.Append(ref scaleX, ref scaleY, ref offsetX, ref offsetY);
            }
        }
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard : DependencyObject
    {
        public void Begin()
        {
        }
    }

    public class DoubleAnimation : DependencyObject
    {
    }
}
