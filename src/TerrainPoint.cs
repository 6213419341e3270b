/*
 * Holds one sampled point on a profile line: its map position, its ground elevation and values
 * derived from the point before it. The full constructor needs the previous TerrainPoint, so
 * points are built in order along the line. The first point is presumably created with the empty
 * constructor and has its properties set directly. linearConversion scales horizontal map units
 * into elevation units.
 */
using System;

using ESRI.ArcGIS.Geometry;

namespace SkylineXLGIS
{
    //define point structure
    public class TerrainPoint
    {
        public TerrainPoint()
        { }

        public TerrainPoint(IPoint currentPnt, double curht,
            TerrainPoint prevTP, double linearConversion, int pntindex)
        {
            x = currentPnt.X;
            y = currentPnt.Y;
            // Rise over horizontal run. For example, with prev at (0,0) elevation 100, current at
            // (3,4) height 106 and conversion 1, the run is 5 and the slope is 1.2. If both points
            // share X and Y, the double division gives Infinity or NaN.
            slope = (curht - prevTP.Elevation) / (Math.Sqrt(Math.Pow(currentPnt.X - prevTP.X, 2)
                + Math.Pow(currentPnt.Y - prevTP.Y, 2)) * linearConversion);
            // Straight 3D distance to the previous point. The example above gives sqrt(36+9+16),
            // which is about 7.81.
            slopedist = Math.Sqrt(Math.Pow(prevTP.Elevation - curht, 2) + Math.Pow(prevTP.X - currentPnt.X, 2) * Math.Pow(linearConversion, 2) + Math.Pow(prevTP.Y - currentPnt.Y, 2) * Math.Pow(linearConversion, 2));
            elevation = curht;
            pointindex = pntindex;
            // The slope is negated, so rising ground gives a negative angle; a slope of 1.2 gives
            // about -0.876 radians.
            Theta = Math.Atan(-slope);
        }

        public double HLeft { get; set; }
        public double HRight { get; set; }
        public double Alpha { get; set; }
        public double LineLength { get; set; }
        public double Clearance { get; set; }
        public double DistanceRight { get; set; }
        public double DistanceLeft { get; set; }
        public double FrontEndClearance { get; set; }
        public double Vertical1 { get; set; }
        public double Horizontal1 { get; set; }
        public double Vertical2 { get; set; }
        public double Horizontal2 { get; set; }
        public double Theta { get; private set; }

        
        /// <summary>
        /// Planar distance in raw map units, without linearConversion.
        /// </summary>
        public double Horizontal(IPoint headspar)
        {
            return Math.Sqrt(Math.Pow(headspar.X - X, 2) + Math.Pow(headspar.Y - Y, 2));
        }

        public int SpanLocation { get; set; }
        private int pointindex;
        public int PointIndex
        {  get { return pointindex; } set {pointindex = value;}}
        
        private double elevation;
        public double Elevation
        { get { return elevation; } set { elevation = value; }}
        
        private double x;
        public double X
        { get { return x; } set { x = value; }}

        private double y;
        public double Y
        { get { return y; } set { y = value; }}

        private double slopedist;
        public double SlopeDistance
        { get { return slopedist; } set { slopedist = value; } }

        private double slope;
        public double Slope
        { get { return slope; } set { slope = value; } }
    }
}
