// Stand-in for Avalonia.Svg.Skia.SvgImage (package Avalonia.Svg.Skia, made for Avalonia 11): an
// Avalonia IImage that draws an SvgSource's picture on the Skia canvas of the renderer.

using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Rendering.SceneGraph;
using Avalonia.Skia;
using SkiaSharp;

namespace Avalonia.Svg.Skia;

public class SvgImage : AvaloniaObject, IImage
{
    public static readonly StyledProperty<SvgSource?> SourceProperty =
        AvaloniaProperty.Register<SvgImage, SvgSource?>(nameof(Source));

    public SvgSource? Source
    {
        get => GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    /// <summary>The SVG's own size (its picture's bounds).</summary>
    public Size Size => Source?.Picture is { } picture ? new Size(picture.CullRect.Width, picture.CullRect.Height) : default;

    void IImage.Draw(DrawingContext context, Rect sourceRect, Rect destRect)
    {
        if (Source?.Picture is not { } picture || sourceRect.Width <= 0 || sourceRect.Height <= 0)
            return;
        context.Custom(new SvgDrawOperation(destRect, sourceRect, picture));
    }

    private sealed class SvgDrawOperation : ICustomDrawOperation
    {
        private readonly Rect _source;
        private readonly SKPicture _picture;

        public SvgDrawOperation(Rect bounds, Rect source, SKPicture picture)
        {
            Bounds = bounds;
            _source = source;
            _picture = picture;
        }

        public Rect Bounds { get; }

        public bool HitTest(Point p) => Bounds.Contains(p);

        public bool Equals(ICustomDrawOperation? other) =>
            other is SvgDrawOperation o && o.Bounds == Bounds && o._source == _source && ReferenceEquals(o._picture, _picture);

        public void Render(ImmediateDrawingContext context)
        {
            if (context.TryGetFeature<ISkiaSharpApiLeaseFeature>() is not { } leaseFeature)
                return;
            using var lease = leaseFeature.Lease();
            var canvas = lease.SkCanvas;
            canvas.Save();
            canvas.ClipRect(new SKRect((float)Bounds.X, (float)Bounds.Y, (float)Bounds.Right, (float)Bounds.Bottom));
            canvas.Translate((float)Bounds.X, (float)Bounds.Y);
            canvas.Scale((float)(Bounds.Width / _source.Width), (float)(Bounds.Height / _source.Height));
            canvas.Translate((float)-_source.X, (float)-_source.Y);
            canvas.DrawPicture(_picture);
            canvas.Restore();
        }

        public void Dispose()
        {
        }
    }
}
