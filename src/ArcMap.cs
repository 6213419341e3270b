using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Framework;

namespace SkylineXLGIS
{
    //the running ArcMap that loaded the add-in
    internal static class ArcMap
    {
        // Handed to the add-in by ArcMap; null when ArcMap is not running.
        public static IApplication Application
        {
            get { return ESRI.ArcGIS.Desktop.AddIns.Button.Hook as IApplication; }
        }

        public static IMxDocument Document
        {
            get { return Application == null ? null : Application.Document as IMxDocument; }
        }
    }
}
