using System.Collections.Generic;
using System.Windows.Forms;

namespace RegionEditor
{
    /// <summary>
    /// Builds a region by clicking on the map picture. On close the clicked points become a new
    /// region of the main window, which is enabled again.
    /// </summary>
    public class MapMaster : Maps
    {
        MainWindow main;

        public MapMaster(MainWindow main, string mapName) : base(mapName, new System.Drawing.Point[0], 0)
        {
            this.main = main;
            mapPicture.MouseClick += new MouseEventHandler(MapPicture_MouseClick);
            this.FormClosed += new FormClosedEventHandler(MapMaster_FormClosed);
        }

        private void MapPicture_MouseClick(object sender, MouseEventArgs e)
        {
            outline.Add(e.Location);
            mapPicture.Invalidate();
        }

        private void MapMaster_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (outline.Count > 0)
            {
                // Picture x and y are the map's x and z, as in Show on map
                RegionStruct temo = new RegionStruct();
                temo.count = outline.Count;
                temo.points = new List<Point>(temo.count);
                for (int i = 0; i < outline.Count; i++)
                {
                    temo.points.Add(new Point(outline[i].X, 0, outline[i].Y));
                }
                main.Reg.region.Add(temo);
                main.Update(4);
            }
            main.progressRing.IsActive = false;
            main.IsEnabled = true;
        }
    }
}
