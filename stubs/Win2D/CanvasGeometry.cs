// Stand-in for Win2D's path geometry (Microsoft.Graphics.Win2D, not served): the members the Hub
// app's animated visuals call. It makes no Direct2D geometry, so composition has nothing to draw.
using System;
using System.Numerics;
using Windows.Graphics;

namespace Microsoft.Graphics.Canvas
{
    public interface ICanvasResourceCreator
    {
    }
}

namespace Microsoft.Graphics.Canvas.Geometry
{
    public enum CanvasFilledRegionDetermination
    {
        Alternate,
        Winding
    }

    public enum CanvasFigureLoop
    {
        Open,
        Closed
    }

    public sealed class CanvasPathBuilder : IDisposable
    {
        public CanvasPathBuilder(ICanvasResourceCreator resourceCreator)
        {
        }

        public void SetFilledRegionDetermination(CanvasFilledRegionDetermination filledRegionDetermination)
        {
        }

        public void BeginFigure(Vector2 startPoint)
        {
        }

        public void AddLine(Vector2 endPoint)
        {
        }

        public void AddCubicBezier(Vector2 controlPoint1, Vector2 controlPoint2, Vector2 endPoint)
        {
        }

        public void EndFigure(CanvasFigureLoop figureLoop)
        {
        }

        public void Dispose()
        {
        }
    }

    public sealed class CanvasGeometry : IGeometrySource2D, IDisposable
    {
        public static CanvasGeometry CreatePath(CanvasPathBuilder pathBuilder)
        {
            return new CanvasGeometry();
        }

        public void Dispose()
        {
        }
    }
}
