// Stand-in for a running ArcMap session: an in-memory application, document and map whose layers,
// feature classes, rasters and coordinate systems do the work behind the ArcObjects interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ArcMapStandIn
{
    public class Application : IApplication
    {
        public Application(IDocument document) { Document = document; }
        public IDocument Document { get; private set; }
        public object CurrentTool { get; set; }
    }

    public class MxDocument : IMxDocument
    {
        public MxDocument(IMap map) { FocusMap = map; }
        public IMap FocusMap { get; private set; }
    }

    public class Map : IMap
    {
        public readonly List<ILayer> Layers = new List<ILayer>();

        // The layers that implement the interface whose GUID the uid holds, in map order; group
        // layers are entered only when recursive.
        public IEnumLayer get_Layers(UID uid, bool recursive)
        {
            Guid wanted = new Guid((string)uid.Value);
            List<ILayer> found = new List<ILayer>();
            Collect(Layers, wanted, recursive, found);
            return new EnumLayer(found);
        }

        private static void Collect(List<ILayer> layers, Guid wanted, bool recursive, List<ILayer> found)
        {
            foreach (ILayer layer in layers)
            {
                if (layer.GetType().GetInterfaces().Any(i => i.GUID == wanted))
                    found.Add(layer);
                if (recursive && layer is GroupLayer)
                    Collect(((GroupLayer)layer).Layers, wanted, recursive, found);
            }
        }
    }

    public class EnumLayer : IEnumLayer
    {
        private readonly List<ILayer> layers;
        private int next;
        public EnumLayer(List<ILayer> layers) { this.layers = layers; }
        public void Reset() { next = 0; }
        public ILayer Next() { return next < layers.Count ? layers[next++] : null; }
    }

    public class GroupLayer : ILayer
    {
        public readonly List<ILayer> Layers = new List<ILayer>();
        public GroupLayer(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class FeatureLayer : IFeatureLayer, IDataLayer
    {
        public FeatureLayer(string name, IFeatureClass featureClass) { Name = name; FeatureClass = featureClass; }
        public string Name { get; private set; }
        public IFeatureClass FeatureClass { get; private set; }
    }

    public class RasterLayer : IRasterLayer, IDataLayer
    {
        public RasterLayer(string name, IRaster raster) { Name = name; Raster = raster; }
        public string Name { get; private set; }
        public IRaster Raster { get; private set; }
    }

    public class LinearUnit : ILinearUnit
    {
        public LinearUnit(double metersPerUnit) { MetersPerUnit = metersPerUnit; }
        public double MetersPerUnit { get; private set; }
        public double ConversionFactor { get { return MetersPerUnit; } }
    }

    public class ProjectedCoordinateSystem : IProjectedCoordinateSystem5
    {
        public ProjectedCoordinateSystem(string name, ILinearUnit unit) { Name = name; CoordinateUnit = unit; }
        public string Name { get; private set; }
        public ILinearUnit CoordinateUnit { get; private set; }
    }

    // Angles, not lengths: its unit is no ILinearUnit.
    public class GeographicCoordinateSystem : ISpatialReference3
    {
        public GeographicCoordinateSystem(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class Feature : IFeature
    {
        public Feature(int oid, object shape) { OID = oid; Shape = shape; }
        public object Shape { get; private set; }
        public int OID { get; private set; }
    }

    // Features are returned in the order they were added; a filter is not applied.
    public class FeatureClass : IFeatureClass, IGeoDataset
    {
        public readonly List<IFeature> Features = new List<IFeature>();
        public FeatureClass(ISpatialReference spatialReference) { SpatialReference = spatialReference; }
        public ISpatialReference SpatialReference { get; private set; }
        public IFeatureCursor Search(IQueryFilter filter, bool recycling) { return new FeatureCursor(Features.GetEnumerator()); }
    }

    public class FeatureCursor : IFeatureCursor
    {
        private List<IFeature>.Enumerator features;
        public FeatureCursor(List<IFeature>.Enumerator features) { this.features = features; }
        public IFeature NextFeature() { return features.MoveNext() ? features.Current : null; }
    }

    public class PntClass : IPnt
    {
        public PntClass(double x, double y) { X = x; Y = y; }
        public double X { get; private set; }
        public double Y { get; private set; }
    }

    // A grid of square cells whose upper-left corner lies at (left, top); values[row, column].
    public class Raster : IRaster2, IRasterProps, IGeoDataset
    {
        private readonly double left, top, cellSize;
        private readonly double[,] values;

        public Raster(double left, double top, double cellSize, double[,] values, ISpatialReference spatialReference)
        {
            this.left = left;
            this.top = top;
            this.cellSize = cellSize;
            this.values = values;
            SpatialReference = spatialReference;
        }

        public ISpatialReference SpatialReference { get; private set; }

        public void MapToPixel(double x, double y, out int column, out int row)
        {
            column = (int)Math.Floor((x - left) / cellSize);
            row = (int)Math.Floor((top - y) / cellSize);
        }

        // A cell outside the grid throws.
        public object GetPixelValue(int band, int column, int row) { return values[row, column]; }

        public IPnt MeanCellSize() { return new PntClass(cellSize, cellSize); }
    }

    // A line through its vertices, measured along its segments.
    public class Polyline : IPolyline
    {
        private readonly IPoint[] vertices;

        public Polyline(params IPoint[] vertices) { this.vertices = vertices; }

        public double Length
        {
            get
            {
                double length = 0;
                for (int i = 1; i < vertices.Length; i++)
                    length += Distance(vertices[i - 1], vertices[i]);
                return length;
            }
        }

        public IPoint FromPoint { get { return new PointClass { X = vertices[0].X, Y = vertices[0].Y }; } }

        // Without extension a distance past either end gives that end.
        public void QueryPoint(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, IPoint outPoint)
        {
            double distance = Math.Max(0, asRatio ? distanceAlongCurve * Length : distanceAlongCurve);
            IPoint from = vertices[0], to = vertices[0];
            double segment = 0;
            for (int i = 1; i < vertices.Length; i++)
            {
                from = vertices[i - 1];
                to = vertices[i];
                segment = Distance(from, to);
                if (distance <= segment || i == vertices.Length - 1)
                    break;
                distance -= segment;
            }
            double part = segment == 0 ? 0 : Math.Min(1, distance / segment);
            outPoint.X = from.X + (to.X - from.X) * part;
            outPoint.Y = from.Y + (to.Y - from.Y) * part;
        }

        private static double Distance(IPoint a, IPoint b)
        {
            return Math.Sqrt(Math.Pow(b.X - a.X, 2) + Math.Pow(b.Y - a.Y, 2));
        }
    }
}
