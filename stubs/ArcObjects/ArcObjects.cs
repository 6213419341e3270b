// Stand-in for the ArcObjects assemblies of ArcGIS Desktop: the types that the add-in uses, in the
// namespaces that its using lines name, with only the members that it calls. The in-memory ArcMap
// session behind them is in ArcMapSession.cs.
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.ADF.BaseClasses
{
    // Imported by the add-in, nothing in it used.
    public abstract class BaseCommand { }
}

namespace ESRI.ArcGIS.ADF.CATIDs
{
    // Imported by the add-in, nothing in it used.
    public static class MxCommands { }
}

namespace ESRI.ArcGIS.SystemUI
{
    // Imported by the add-in, nothing in it used.
    public interface ICommand { }
}

namespace ESRI.ArcGIS.Desktop.AddIns
{
    // Base of an add-in button. The host hands the running application to Hook and calls the
    // button through Click and Update.
    public abstract class Button
    {
        public static object Hook { get; set; }

        public bool Enabled { get; set; }

        protected virtual void OnClick() { }

        protected virtual void OnUpdate() { }

        public void Click() { OnClick(); }

        public void Update() { OnUpdate(); }
    }
}

namespace ESRI.ArcGIS.Framework
{
    public interface IDocument { }

    public interface IApplication
    {
        IDocument Document { get; }
        object CurrentTool { get; set; }
    }
}

namespace ESRI.ArcGIS.ArcMapUI
{
    public interface IMxDocument : ESRI.ArcGIS.Framework.IDocument
    {
        IMap FocusMap { get; }
    }
}

namespace ESRI.ArcGIS.esriSystem
{
    public interface UID
    {
        object Value { get; set; }
    }

    public class UIDClass : UID
    {
        public object Value { get; set; }
    }
}

namespace ESRI.ArcGIS.Carto
{
    public interface ILayer
    {
        string Name { get; }
    }

    // The layers that hold data; get_Layers finds them by this GUID.
    [Guid("6CA416B1-E160-11D2-9F4E-00C04F6BC78E")]
    public interface IDataLayer { }

    public interface IFeatureLayer : ILayer
    {
        IFeatureClass FeatureClass { get; }
    }

    public interface IRasterLayer : ILayer
    {
        IRaster Raster { get; }
    }

    public interface IEnumLayer
    {
        void Reset();
        ILayer Next();
    }

    public interface IMap
    {
        IEnumLayer get_Layers(ESRI.ArcGIS.esriSystem.UID uid, bool recursive);
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    public interface IGeoDataset
    {
        ISpatialReference SpatialReference { get; }
    }

    public interface IQueryFilter { }

    public interface IFeature
    {
        object Shape { get; }
        int OID { get; }
    }

    public interface IFeatureCursor
    {
        IFeature NextFeature();
    }

    public interface IFeatureClass
    {
        IFeatureCursor Search(IQueryFilter filter, bool recycling);
    }

    public interface IRaster { }

    public interface IPnt
    {
        double X { get; }
        double Y { get; }
    }
}

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public interface IRaster2 : IRaster
    {
        void MapToPixel(double x, double y, out int column, out int row);
        object GetPixelValue(int band, int column, int row);
    }

    public interface IRasterProps
    {
        IPnt MeanCellSize();
    }
}

namespace ESRI.ArcGIS.Geometry
{
    public enum esriSegmentExtension { esriNoExtension }

    public interface IPoint
    {
        double X { get; set; }
        double Y { get; set; }
    }

    public class PointClass : IPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public interface IPolyline
    {
        double Length { get; }
        IPoint FromPoint { get; }
        void QueryPoint(esriSegmentExtension extension, double distanceAlongCurve, bool asRatio, IPoint outPoint);
    }

    public interface ILinearUnit
    {
        double MetersPerUnit { get; }
        double ConversionFactor { get; }
    }

    public interface ISpatialReference
    {
        string Name { get; }
    }

    public interface ISpatialReference3 : ISpatialReference { }

    public interface IProjectedCoordinateSystem5 : ISpatialReference3
    {
        ILinearUnit CoordinateUnit { get; }
    }
}
