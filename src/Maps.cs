/*
 * Opens a window that loads the named picture from Data/ModelZones and draws the first count
 * points as a red closed outline over it; subclasses add to the protected outline and invalidate
 * the picture to have it redrawn.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RegionEditor
{
    /// <summary>
    /// Shows the map picture of mapName with a region drawn over it as a closed outline.
    /// </summary>
    public class Maps : Form
    {
        protected PictureBox mapPicture;
        // Outline in picture pixels
        protected List<System.Drawing.Point> outline;

        public Maps(string mapName, System.Drawing.Point[] points, int count)
        {
            this.Text = mapName;
            this.AutoScroll = true;
            // Only the first count points are kept; a count larger than the array makes GetRange
            // throw.
            this.outline = new List<System.Drawing.Point>(points).GetRange(0, count);

            mapPicture = new PictureBox();
            // AutoSize sizes the box to the image, so the client area matches the picture.
            mapPicture.SizeMode = PictureBoxSizeMode.AutoSize;
            mapPicture.Image = Image.FromFile("Data/ModelZones/" + mapName);
            mapPicture.Paint += new PaintEventHandler(MapPicture_Paint);
            this.Controls.Add(mapPicture);
            this.ClientSize = mapPicture.Size;
        }

        private void MapPicture_Paint(object sender, PaintEventArgs e)
        {
            // A single point has no edge to draw.
            if (outline.Count > 1)
            {
                e.Graphics.DrawPolygon(Pens.Red, outline.ToArray());
            }
        }
    }
}
