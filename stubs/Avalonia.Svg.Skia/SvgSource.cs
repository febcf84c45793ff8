// Stand-in for Avalonia.Svg.Skia.SvgSource (package Avalonia.Svg.Skia, made for Avalonia 11):
// an SVG document loaded with Svg.Skia and recorded as an SKPicture.

using System;
using System.IO;
using SkiaSharp;
using Svg.Skia;

namespace Avalonia.Svg.Skia;

public class SvgSource : IDisposable
{
    private SvgSource(SKSvg svg) => Svg = svg;

    public SKSvg Svg { get; }

    public SKPicture? Picture => Svg.Picture;

    public static SvgSource LoadFromStream(Stream stream)
    {
        var svg = new SKSvg();
        svg.Load(stream);
        return new SvgSource(svg);
    }

    public void Dispose()
    {
        Svg.Dispose();
        GC.SuppressFinalize(this);
    }
}
