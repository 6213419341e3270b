// Does ArcMap's part for the add-in and no more: builds a map on the ArcMap stand-in, loads the
// button that Config.esaddin names, hands it the application, then updates and clicks it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ArcMapStandIn;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geometry;
using AddInButton = ESRI.ArcGIS.Desktop.AddIns.Button;

namespace SkylineXLGIS.Example
{
    public static class Program
    {
        const double Left = 500000, Top = 4000000, Cell = 10;
        const int Cells = 200;

        [STAThread]
        static void Main()
        {
            AddInButton.Hook = BuildSession();
            AddInButton button = LoadAddIn();
            button.Update();
            Console.WriteLine("Enabled: " + button.Enabled);
            try
            {
                button.Click();
            }
            catch (Exception e)
            {
                Console.WriteLine("The add-in SkylineXLGIS raised an error: " + e);
            }
        }

        // A map with two profile lines and, in a group layer, a hilly terrain raster in the lines'
        // coordinate system and the same terrain in another one.
        public static IApplication BuildSession()
        {
            var utm = new ProjectedCoordinateSystem("WGS_1984_UTM_Zone_17N", new LinearUnit(1));
            var statePlane = new ProjectedCoordinateSystem("NAD_1983_StatePlane_North_Carolina_FIPS_3200_Feet", new LinearUnit(0.3048006096012192));
            var lines = new FeatureClass(utm);
            lines.Features.Add(new Feature(1, Line(300, 400, 1300, 1100)));
            lines.Features.Add(new Feature(2, Line(300, 1800, 900, 1000, 1700, 200)));

            var map = new Map();
            map.Layers.Add(new FeatureLayer("Profile lines", lines));
            var elevation = new GroupLayer("Elevation");
            elevation.Layers.Add(new RasterLayer("Terrain", Terrain(utm)));
            elevation.Layers.Add(new RasterLayer("Terrain (State Plane)", Terrain(statePlane)));
            map.Layers.Add(elevation);
            return new ArcMapStandIn.Application(new MxDocument(map));
        }

        // The button class that Config.esaddin declares, from the library that it names.
        public static AddInButton LoadAddIn()
        {
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            XNamespace ns = "http://schemas.esri.com/Desktop/AddIns";
            XElement addIn = XDocument.Load(Path.Combine(folder, "Config.esaddin")).Descendants(ns + "AddIn").First();
            string name = (string)addIn.Attribute("namespace") + "." + (string)addIn.Descendants(ns + "Button").First().Attribute("class");
            Assembly library = Assembly.LoadFrom(Path.Combine(folder, (string)addIn.Attribute("library")));
            return (AddInButton)Activator.CreateInstance(library.GetType(name, true));
        }

        // Offsets from the raster's left and bottom edges, in meters.
        static Polyline Line(params double[] offsets)
        {
            var vertices = new IPoint[offsets.Length / 2];
            for (int i = 0; i < vertices.Length; i++)
                vertices[i] = new PointClass { X = Left + offsets[2 * i], Y = Top - Cells * Cell + offsets[2 * i + 1] };
            return new Polyline(vertices);
        }

        // Two hills on a plain at 300 m.
        static Raster Terrain(ISpatialReference spatialReference)
        {
            var values = new double[Cells, Cells];
            for (int row = 0; row < Cells; row++)
                for (int column = 0; column < Cells; column++)
                {
                    double x = (column + 0.5) * Cell, y = Cells * Cell - (row + 0.5) * Cell;
                    values[row, column] = Math.Round(300 + Hill(x, y, 700, 800, 150, 200) + Hill(x, y, 1400, 1100, 90, 150), 1);
                }
            return new Raster(Left, Top, Cell, values, spatialReference);
        }

        static double Hill(double x, double y, double centerX, double centerY, double height, double radius)
        {
            return height * Math.Exp(-(Math.Pow(x - centerX, 2) + Math.Pow(y - centerY, 2)) / (2 * radius * radius));
        }
    }
}
