/*
 * Exports terrain profiles from ArcMap into an Excel workbook. A click collects the map's feature
 * and raster layers, lets the user pick a profile layer, a terrain raster and output options in a
 * dialog, and checks that both layers share a coordinate system. It then walks every profile
 * polyline. Each line is sampled at the raster cell size, and elevations are read from the raster
 * and scaled. The samples are thinned, either at fixed spacing or at slope breaks, into
 * TerrainPoint legs, which are written into the workbook and saved once per feature.
 * ConversionFactor must set the unit fields before any raster value is read.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Desktop.AddIns;
using ESRI.ArcGIS.DataSourcesRaster;

//Excel Directives
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
using System.Reflection;

namespace SkylineXLGIS
{
    /// <summary>
    /// Fields carry the dialog choices and layer lists from OnClick into the analysis methods, so
    /// they hold meaning only during a click.
    /// </summary>
    public class SkylineXLButton : ESRI.ArcGIS.Desktop.AddIns.Button
    {
        //Globals
        //--SkylineXL
        IFeatureClass p_profileClass;
        IRaster p_terrainRaster;
        private bool p_outputFeet;
        private bool p_terrainMeters;
        private bool p_fixed;
        private string p_skylinexl;
        /// <summary>
        /// p_linearFactor first receives the projection unit's conversion factor, then is replaced
        /// by the multiplier from map units to output units; p_elevationFactor multiplies raw
        /// raster values into output units.
        /// </summary>
        private double p_linearFactor;
        private double p_elevationFactor;
        private string p_savetofolder;
        private string p_savetoname;

        /// <summary>
        /// Layer and name lists are filled together, so index i of a name shown in the dialog
        /// selects index i of the matching layer list.
        /// </summary>
        List<IRasterLayer> rasterLayers;
        List<IFeatureLayer> featureLayers;

        List<string> rasterNames;
        List<string> featureNames;




        public SkylineXLButton()
        {
        }

        protected override void OnClick()
        {
            rasterLayers = new List<IRasterLayer>();
            featureLayers = new List<IFeatureLayer>();

            GetMapLayers();
            
            DataInputForm form = new DataInputForm(featureNames, rasterNames);
            form.ShowDialog();
            // Only an OK result copies the choices; any other result returns before analysis.
            if (form.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                p_fixed = form.p_fixed;
                p_terrainMeters = form.p_meterunits;
                p_outputFeet = form.p_outputfeet;
                // The form reports -1 for a list with no selection.
                if (form.p_terrain == -1 || form.p_profiles == -1) //See if names were selected
                {
                    System.Windows.Forms.MessageBox.Show("You did not select a profile layer or a terrain raster.");
                    return;
                }
                // The form's indexes are used directly into the lists built by GetMapLayers, which
                // relies on the form listing names in the same order.
                p_profileClass = featureLayers[form.p_profiles].FeatureClass;
                p_terrainRaster = rasterLayers[form.p_terrain].Raster;
                p_skylinexl = form.p_skylinexl;
                p_savetofolder = form.p_folder;
                p_savetoname = form.p_filename;
            }
            else
                return;

            // p_skylinexl is the workbook path later handed to OpenWorkbook for every feature.
            if(p_skylinexl == null)
            {
                System.Windows.Forms.MessageBox.Show("No SkylineXL application was indicated.");
                return;
            }
            if (!CoordinateSystemsMatch())
            {
                System.Windows.Forms.MessageBox.Show("The coordinate systems are different. Reproject one of the data layers to match the other.");
                return;
            }

            PerformAnalysis();
            ArcMap.Application.CurrentTool = null;
        }
        protected override void OnUpdate()
        {
            // The button is enabled whenever the ArcMap application object is available.
            Enabled = ArcMap.Application != null;
        }


        private void GetMapLayers()
        {
            featureLayers = new List<IFeatureLayer>();
            rasterLayers = new List<IRasterLayer>();

            rasterNames = new List<string>();
            featureNames = new List<string>();

            IMxDocument document = ArcMap.Document; //Get the current document from Arcmap

            UID uid = new UIDClass(); //Get the layers in the current map
            uid.Value = "{6CA416B1-E160-11D2-9F4E-00C04F6BC78E}";//CLSID of IDataLayer interface
            // The second argument requests a recursive search, so layers nested in group layers
            // are also returned.
            IEnumLayer layers = document.FocusMap.get_Layers(uid, true);
            layers.Reset();

            ILayer layer = null;
            //Cycle through each layer
            while ((layer = layers.Next()) != null)
            {
                // Data layers that are neither feature nor raster layers are skipped and never
                // offered in the dialog.
                if (layer is IFeatureLayer)
                {
                    featureLayers.Add((IFeatureLayer)layer);
                    featureNames.Add(layer.Name);
                }
                else if (layer is IRasterLayer)
                {
                    rasterLayers.Add((IRasterLayer)layer);
                    rasterNames.Add(layer.Name);
                }
            }
        }
        /// <summary>
        /// Only the spatial reference names are compared, so two references with equal names count
        /// as a match. A failure, such as a layer that is not a geodataset giving null, is rethrown
        /// with the message prefixed.
        /// </summary>
        private bool CoordinateSystemsMatch()
        {
            try
            {
                IGeoDataset gpRaster = p_terrainRaster as IGeoDataset;
                IGeoDataset gpFeature = p_profileClass as IGeoDataset;
                string cs1 = gpFeature.SpatialReference.Name;
                string cs2 = gpRaster.SpatialReference.Name;
                if (cs1 != cs2)
                    return false;
                return true;
            }
            catch(Exception err)
            {
                throw new Exception("Unable to check coordinate systems, " + err.Message);
            }
        }
        /// <summary>
        /// Uses the mean cell width in map units with a floor of 5. A 1-unit cell gives 5 and a
        /// 10-unit cell gives 10; this becomes the sampling step along each profile.
        /// </summary>
        private double RasterResolution()
        {
            IRasterProps rasterProps = p_terrainRaster as IRasterProps;
            IPnt pnt = rasterProps.MeanCellSize();
            if (pnt.X < 5)
                return 5;
            return pnt.X;
        }
        /// <summary>
        /// Derives both factors from three inputs: projection unit (a factor of exactly 1 is
        /// treated as meters, anything else as feet), terrain units, and output units. Example: a
        /// feet projection, meter terrain and feet output give elevation 3.28083 and linear 1.
        /// </summary>
        private void ConversionFactor()
        {
            //Get the factor to convert vertical and horizontal to same units as SkylineXL
            IGeoDataset gds = p_profileClass as IGeoDataset;
            ISpatialReference3 sr = gds.SpatialReference as ISpatialReference3;

            // Requires a projected coordinate system; with a geographic one the cast gives null
            // and the analysis stops with a message.
            IProjectedCoordinateSystem5 pcs = sr as IProjectedCoordinateSystem5;
            if (pcs == null)
                throw new Exception("The profile layer is not in a projected coordinate system. Reproject the data layers to one.");
            // ConversionFactor is meters per unit, so 1 for a meter projection and 0.3048 for
            // international feet.
            ILinearUnit lunit = pcs.CoordinateUnit;
            double lmeters = lunit.MetersPerUnit; //should always be 1
            p_linearFactor = lunit.ConversionFactor;
            
            // Where a branch does not assign p_linearFactor, it keeps the 1 it already holds.
            if(!p_outputFeet)//METERS
            {
                if( p_linearFactor == 1 && p_terrainMeters == true) //Meters, Meters
                {
                    p_elevationFactor = 1;
                    return;
                }
                if (p_linearFactor == 1 && p_terrainMeters == false) //Meters, Feet
                {
                    p_elevationFactor = .3048;
                    return;
                }
                if (p_linearFactor != 1 && p_terrainMeters == true) //Feet, Meters
                {
                    p_elevationFactor = 1;
                    p_linearFactor = .3048;
                    return;
                }
                if (p_linearFactor != 1 && p_terrainMeters == false) //Feet, Feet
                {
                    p_elevationFactor = .3048;
                    p_linearFactor = .3048;
                    return;
                }
            }
            else if(p_outputFeet)//FEET
            {
                // 3.28083 converts meters to feet for both distance and elevation.
                if (p_linearFactor == 1 && p_terrainMeters == true) //Meters, Meters
                {
                    p_elevationFactor = 3.28083;
                    p_linearFactor = 3.28083;
                    return;
                }
                if (p_linearFactor == 1 && p_terrainMeters == false) //Meters, Feet
                {
                    p_elevationFactor = 1;
                    p_linearFactor = 3.28083;
                    return;
                }
                if (p_linearFactor != 1 && p_terrainMeters == true) //Feet, Meters
                {
                    p_elevationFactor = 3.28083;
                    p_linearFactor = 1;
                    return;
                }
                if (p_linearFactor != 1 && p_terrainMeters == false) //Feet, Feet
                {
                    p_elevationFactor = 1;
                    p_linearFactor = 1;
                    return;
                }

            }
        }
        /// <summary>
        /// ConversionFactor runs first because RasterValue and the TerrainPoint legs both use the
        /// factors it sets. A null filter makes the cursor return every feature in the class.
        /// </summary>
        private  void PerformAnalysis()
        {
            ConversionFactor();
            IFeatureCursor cursor = p_profileClass.Search(null, false);
            IFeature feature = cursor.NextFeature();

            while (feature != null)
            {
                IPolyline profile = feature.Shape as IPolyline;
                List<IPoint> points = GetProfilePoints(profile);

                List<TerrainPoint> Terrainpoints = new List<TerrainPoint>();
                double startht;
                // Slope breaks start at a 0.1 threshold; a result of three or fewer legs is
                // replaced by fixed spacing just below.
                if(p_fixed)
                    Terrainpoints = FixedDistanceTerrainPoints(points, out startht);
                else
                    Terrainpoints = SlopeBreakTerrainPoints(points, .1, out startht);

                //Check to make sure have enough points
                if (Terrainpoints.Count <= 3 && !p_fixed) //Slope breaks didn't produce enough points
                    Terrainpoints = FixedDistanceTerrainPoints(points, out startht);

                // Each feature produces its own saved workbook, with its OID in the file name and
                // in the sheet.
                TransferToExcel(Terrainpoints, startht, feature.OID);
                feature = cursor.NextFeature();
            }
            // Releasing the cursor frees the underlying COM object now rather than at garbage
            // collection.
            Marshal.ReleaseComObject(cursor);
        }
        /// <summary>
        /// Samples the polyline at equal fractions of its length, with one raster cell as the step.
        /// Example: a 40-unit line with 10-unit cells gives step 0.25, so the points are the start
        /// and fractions 0.25, 0.5 and 0.75; the loop stops at 1.0, so the last sample is the final
        /// fraction below 1.
        /// </summary>
        private List<IPoint> GetProfilePoints(IPolyline profile)
        {
            List<IPoint> points = new List<IPoint>();
            // The step is a ratio because QueryPoint is called with asRatio set to true.
            double step = (RasterResolution() / profile.Length);

            points.Add(profile.FromPoint); //Get start point
            double fraction = step;
            while (fraction < 1)
            {
                IPoint newPoint = new PointClass();
                profile.QueryPoint(esriSegmentExtension.esriNoExtension, fraction, true, newPoint);
                points.Add(newPoint);
                fraction += step;
            }
            return points;
        }
        /// <summary>
        /// Picks the smallest skip for which Count/skip is at most 45 and keeps every skip-th
        /// sample plus the last one. Example: 120 samples give skip 3, indexes 3 to 117 (39 legs),
        /// and index 119, so 40 legs.
        /// </summary>
        private List<TerrainPoint> FixedDistanceTerrainPoints(List<IPoint> points,  out double startht)
        {
            try
            {
                //Get Skip Factor
                int skip = 1;
                int count = points.Count / skip;
                while (count > 45)
                {
                    skip++;
                    count = points.Count / skip;
                }
                
                //Set up the point array
                List<TerrainPoint> list = new List<TerrainPoint>();
                // The start point never enters the list; it only seeds prevTP with zero slope and
                // distance and supplies startht, which is written to its own cell.
                IPoint startPoint = points[0];
                TerrainPoint prevTP = new TerrainPoint();
                prevTP.Slope = 0;
                prevTP.SlopeDistance = 0;
                prevTP.X = startPoint.X;
                prevTP.Y = startPoint.Y;
                // startht is already scaled by p_elevationFactor, since RasterValue applies it.
                startht = RasterValue(startPoint);
                prevTP.Elevation = startht;
                TerrainPoint newTP = new TerrainPoint();

                for (int ptNumber = skip; ptNumber < points.Count - 1; ptNumber += skip) //Subtract 1 on the high end so we don't get the last point
                {
                    IPoint ptNew = points[ptNumber];
                    double elvNew = RasterValue(ptNew);
                    // Each leg is built against the previously kept point and carries its sample
                    // index.
                    newTP = new TerrainPoint(ptNew, elvNew, prevTP, p_linearFactor, ptNumber);
                    list.Add(newTP);
                    prevTP = newTP;
                }
                IPoint lastPoint = points[points.Count - 1];
                newTP = new TerrainPoint(lastPoint, RasterValue(lastPoint), prevTP, p_linearFactor, points.Count - 1);
                list.Add(newTP);
                return list;
            }
            catch(Exception e)
            {
                // Any failure is rethrown with a prefix, so the message reaches the caller of
                // OnClick.
                throw new Exception("Unable to Build Terrain Points, " + e.Message);
            }
        }
        /// <summary>
        /// For each interior sample, compares the slope from the adjacent previous sample with the
        /// slope to the next one. The sample is kept when the absolute change reaches the threshold
        /// or when it lies more than 100 output units from the last kept point. Example: slopes
        /// 0.05 and 0.2 differ by 0.15, which is at least 0.1, so the sample is kept.
        /// </summary>
        private List<TerrainPoint> SlopeBreakTerrainPoints(List<IPoint> points, double slopebreak, out double startht)
        {
            try
            {


                //Set up the point array
                List<TerrainPoint> list = new List<TerrainPoint>();
                IPoint pPoint = points[0];
                TerrainPoint prevTP = new TerrainPoint();
                prevTP.Slope = 0;
                prevTP.SlopeDistance = 0;
                prevTP.X = pPoint.X;
                prevTP.Y = pPoint.Y;
                startht = RasterValue(pPoint);
                prevTP.Elevation = startht;
                TerrainPoint newTP = new TerrainPoint();

                for (int ptNumber = 1; ptNumber < points.Count - 1; ptNumber++) //Subtract 1 on the high end so we don't get the last point
                {
                    //Analyze current point for slope breaks    
                    IPoint cPoint = points[ptNumber];
                    IPoint nPoint = points[ptNumber + 1];
                    pPoint = points[ptNumber - 1];

                    // Slopes use adjacent samples, while cSlopeDistance uses the last kept point
                    // in prevTP.
                    double pElevation = RasterValue(pPoint);
                    double nElevation = RasterValue(nPoint);
                    double cElevation = RasterValue(cPoint);

                    double cSlopeDistance = Math.Sqrt(Math.Pow(cPoint.X - prevTP.X, 2) + Math.Pow(cPoint.Y - prevTP.Y, 2)) * p_linearFactor; //convert to output units
                    double preSlope = (cElevation - pElevation) / (Math.Sqrt(Math.Pow(cPoint.X - pPoint.X, 2) + Math.Pow(cPoint.Y - pPoint.Y, 2)) * p_linearFactor); //Convert to output units
                    double postSlope = (nElevation - cElevation) / (Math.Sqrt(Math.Pow(cPoint.X - nPoint.X, 2) + Math.Pow(cPoint.Y - nPoint.Y, 2)) * p_linearFactor);//Convert to output units
                    double SlopeChange = Math.Abs(preSlope - postSlope);
                    // Both the 100 limit and the slopes are in output units, feet or meters
                    // depending on p_outputFeet.
                    if (SlopeChange >= slopebreak || cSlopeDistance > 100) //No limit on straight distance, so 100 foot legs are possible
                    {
                        newTP = new TerrainPoint(cPoint, cElevation, prevTP, p_linearFactor, ptNumber);
                        list.Add(newTP);
                        prevTP = newTP;
                    }
                }
                IPoint lastPoint = points[points.Count - 1];
                newTP = new TerrainPoint(lastPoint, RasterValue(lastPoint), prevTP, p_linearFactor, points.Count - 1);
                list.Add(newTP);
                // Reached only through recursion: the first call passes 0.1, and enough increments
                // push the threshold past 1, at which point this throws before the count is
                // checked.
                if(slopebreak > 1)
                    throw new Exception("Unable to use slope breaks to get below 50 points.  Use fixed distance.");

                // Each recursion widens the break threshold by 0.1 until fewer than 50 points
                // remain; the check above stops this once the threshold passes 1.
                if (list.Count >= 50) //Too many points, up the slope factor and recursively call  
                {
                    slopebreak += .1;
                    return SlopeBreakTerrainPoints(points, slopebreak, out startht);
                }
                // Too few points narrows the threshold instead, but only while keeping every sample
                // gives fewer than 50 points, so it never returns to a threshold that gave too many.
                if (list.Count <= 3 && slopebreak > 0 && points.Count <= 50) //Too few points, decrease the slope factor and recursively call
                {
                    slopebreak -= .1;
                    return SlopeBreakTerrainPoints(points, slopebreak, out startht);
                }
                return list;
            }
            catch (Exception e)
            {
                throw new Exception("Unable to Build Terrain Points, " + e.Message);
            }
        }
        /// <summary>
        /// Opens the workbook and clears its input cells. It writes the unit system to D2 and each
        /// leg on every other row from row 6, with the distance rounded to one decimal in C and the
        /// slope in D (the third leg goes to row 10). It then adds a coordinate sheet and saves.
        /// </summary>
        private void TransferToExcel(List<TerrainPoint> points, double startel, int lineid)
        {
            Excel.Workbook skylinexl = OpenWorkbook(p_skylinexl);
            if(skylinexl == null)
            {
                System.Windows.Forms.MessageBox.Show("Unable to open the SkylineXL application.");
                return;
            }
            // Maximizes the window that OpenWorkbook left minimized.
            skylinexl.Application.WindowState = Excel.XlWindowState.xlMaximized;
            ClearSkylineXL(skylinexl);

            Excel._Worksheet sheet =  skylinexl.Worksheets["Profile input"];
            // The sheet is protected, so it is unprotected with its password before any cell is
            // written.
            sheet.Unprotect("<sheet-password>");
            sheet.Activate();
            if(!p_outputFeet) //Output Meters => SET THE METERS
            {
                sheet.Cells[2, "D"] = "Metric";
            }
            else //Output Feet => SET THE ENGLISH
            {
                sheet.Cells[2, "D"] = "English";
            }
            // Legs stay under 50, so rows reach at most 102, inside the C6:D103 range that
            // ClearSkylineXL empties.
            for (int i = 0; i < points.Count; i++)
            {
                sheet.Cells[6 + (i * 2), "C"] =Math.Round(points[i].SlopeDistance,1);
                sheet.Cells[6 + (i * 2), "D"] = points[i].Slope;
            }
            // I5 takes the feature OID and I13 the scaled start elevation, matching cells cleared
            // in ClearSkylineXL.
            sheet.Cells[5, "I"] = lineid;
            sheet.Cells[13, "I"] = startel;

            Object missing = System.Type.Missing;
            // The path is folder, backslash, name, underscore and OID, so each feature saves to a
            // different file.
            string save = p_savetofolder + "\\" + p_savetoname + "_" + lineid.ToString();
            // Adding with all arguments missing places the new sheet before the active sheet.
            Excel._Worksheet newsheet = skylinexl.Worksheets.Add(missing, missing, missing, missing);
            newsheet.Name = "Point Coordinates";
            newsheet.Activate();
            newsheet.Cells[1, "A"] = "Point";
            newsheet.Cells[1, "B"] = "UTM X";
            newsheet.Cells[1, "C"] = "UTM Y";
            for (int i = 0; i < points.Count; i++)
            {
                newsheet.Cells[i + 2, "A"] = i+1;
                newsheet.Cells[i + 2, "B"] = points[i].X;
                newsheet.Cells[i + 2, "C"] = points[i].Y;
            }
            skylinexl.SaveAs(save, missing, missing, missing, missing, missing,Excel.XlSaveAsAccessMode.xlNoChange,missing,missing,missing,missing,missing);
        }
        /// <summary>
        /// Converts map coordinates to a column and row, reads band 0 at that pixel and scales the
        /// value into output elevation units; MapToPixel returns the column before the row.
        /// </summary>
        private double RasterValue(IPoint point)
        {
            IRaster2 rast2 = p_terrainRaster as IRaster2;
            int r, c;
            rast2.MapToPixel(point.X, point.Y, out c, out r);
            double pixlevel = Convert.ToDouble(rast2.GetPixelValue(0, c, r));
            return pixlevel * p_elevationFactor;
        }
        /// <summary>
        /// Starts an Excel application from its COM class id on each call and makes it visible but
        /// minimized. It then opens the file with ReadOnly set to false so that SaveAs can write
        /// it.
        /// </summary>
        private Excel.Workbook OpenWorkbook(string file)
        {
            Excel.Application excelapp = (Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new
            System.Guid("00024500-0000-0000-C000-000000000046")));
            if (excelapp == null)
            {
                return null;
            }
            excelapp.Visible = true;
            excelapp.WindowState = Excel.XlWindowState.xlMinimized;

            object missing = System.Type.Missing;

            Excel.Workbook wb = excelapp.Workbooks.Open(file, missing,false, missing, missing, missing, missing, missing, missing, missing, missing,
            missing, missing, missing, missing);
            return wb;
        }
        /// <summary>
        /// Empties the cells on "Profile input" and "Analysis" that a previous run may have filled,
        /// so a shorter profile does not keep older legs below its own rows.
        /// </summary>
        private void ClearSkylineXL(Excel.Workbook skylinexl)
        {
            Excel.Worksheet sheet = skylinexl.Worksheets["Profile input"];
            sheet.Unprotect("<sheet-password>");
            Excel.Range range = sheet.Cells.get_Range("C6", "D103");
            range.ClearContents();
            range = sheet.Cells.get_Range("I5", "I5");
            range.ClearContents();
            range = sheet.Cells.get_Range("I7", "I7");
            range.ClearContents();
            range = sheet.Cells.get_Range("I9", "I9");
            range.ClearContents();
            range = sheet.Cells.get_Range("I11", "I11");
            range.ClearContents();
            range = sheet.Cells.get_Range("I13", "I13");
            range.ClearContents();
            range = sheet.Cells.get_Range("I15", "I15");
            range.ClearContents();
            range = sheet.Cells.get_Range("AA5", "AB54");
            range.ClearContents();
            range = sheet.Cells.get_Range("AD5", "AE103");
            range.ClearContents();


            Excel.Worksheet sheet2 = skylinexl.Worksheets["Analysis"];
            sheet2.Unprotect("<sheet-password>");
            range = sheet2.Cells.get_Range("F7", "F11");
            range.ClearContents();
            range = sheet2.Cells.get_Range("G7", "G11");
            range.ClearContents();
            range = sheet2.Cells.get_Range("K7", "L7");
            range.ClearContents();
        }
        /// <summary>
        /// Adds a "Point Coords" sheet with a header row, positioned using the "Database" and
        /// "Help" sheets, which must exist for the indexers to succeed.
        /// </summary>
        private Excel.Worksheet CreateWorksheet(Excel.Workbook wb)
        {
            object missing = System.Type.Missing;
            Excel.Worksheet sheet = (Excel.Worksheet)wb.Sheets.Add(wb.Worksheets["Database"],
                wb.Worksheets["Help"], missing, missing);

            sheet.Name = "Point Coords";
            sheet.Cells[1, "A"] = "Point";
            sheet.Cells[1, "B"] = "X Coordinate";
            sheet.Cells[1, "C"] = "Y Coordinate";

            return sheet;
        }

    }
}
