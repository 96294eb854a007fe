/*
 * Loads a .sev or .clt region file into a Region, lists its regions and transport records by
 * number, and lets the user edit the selected region's points and the selected transport record
 * through text boxes. Each edit changes the in-memory Reg, then calls Update with a code that
 * either rebuilds one list or refills one set of boxes. Saving writes the whole Reg out in either
 * format. Coordinates can be read from a running client process by following a pointer chain taken
 * from offsets.txt, whose entries line up by index with the client version combo box. Handlers
 * index Reg through the current list selections, so the lists are rebuilt after every add or
 * delete.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;

using System.Globalization;
using System.Diagnostics;
using System.Drawing;

namespace RegionEditor
{


    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// The loaded region file. It is null until a file is opened, and each open replaces it
        /// whole, so unsaved edits to the previous file are dropped.
        /// </summary>
        public Region Reg;
        /// <summary>
        /// Holds one entry per 'name:' block in offsets.txt, in the same order as the
        /// clientVersionBox items, so that box's SelectedIndex picks the entry.
        /// </summary>
        List<CoordRecipient.offsets> sliOfsetList;
        /// <summary>
        /// Reader for the named process, created again on every coordinate request.
        /// </summary>
        private VAMemory memory;

        public MainWindow()
        {
            InitializeComponent();
            
            // Only files directly in this folder whose names end in 'entered.cef' are listed;
            // subfolders are not searched.
            foreach (string dirEntr in Directory.GetFiles(@"Data/ModelZones/ModelZone_ICZ_News", "*entered.cef", SearchOption.TopDirectoryOnly))
            {
                // Drops the first 16 characters, which is the length of 'Data/ModelZones/', so the
                // folder name and file name remain in the map box.
                string shortName = dirEntr.Remove(0, 16);
                mapBox.Items.Add(shortName);
            }

            //Init SLI lists
            this.sliOfsetList = new List<CoordRecipient.offsets>();
            CoordRecipient.offsets offdef = new CoordRecipient.offsets();
            // offsets.txt is read relative to the working directory. Each block is a 'name:' line,
            // a line of comma-separated hex base offsets, then six hex lines in the order dirX,
            // dirY, dirZ, posX, posY, posZ. Lines outside a block are skipped.
            StreamReader file = new StreamReader(@"offsets.txt");
            while (!file.EndOfStream)
            {
                string line = file.ReadLine();
                if (line.StartsWith("name:"))
                {
                    // Substring(6) skips 'name:' and the one character after it, so 'name: v1' is
                    // listed as 'v1'.
                    clientVersionBox.Items.Add(line.Substring(6));
                    string tmp = file.ReadLine();
                    string[] sa = tmp.Split(new char[1] { ',' });
                    offdef.baseChain = new Int32[sa.Length];
                    for (int x = 0; x < sa.Length; x += 1)
                    {
                        // Values are hex with no 0x prefix: '1A2B' parses to 6699, while '0x1A2B'
                        // throws a FormatException.
                        offdef.baseChain[x] = Int32.Parse(sa[x], NumberStyles.HexNumber);
                    }
                    offdef.dirX = Int32.Parse(file.ReadLine(), NumberStyles.HexNumber);
                    offdef.dirY = Int32.Parse(file.ReadLine(), NumberStyles.HexNumber);
                    offdef.dirZ = Int32.Parse(file.ReadLine(), NumberStyles.HexNumber);
                    offdef.posX = Int32.Parse(file.ReadLine(), NumberStyles.HexNumber);
                    offdef.posY = Int32.Parse(file.ReadLine(), NumberStyles.HexNumber);
                    offdef.posZ = Int32.Parse(file.ReadLine(), NumberStyles.HexNumber);
                    this.sliOfsetList.Add(offdef);
                }
            }
            file.Close();
        }

        //opn sev
        private void Open_SEV_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "pc region file|*.sev";
                // The dialog result is not checked. On cancel FileName stays empty, File.Exists
                // returns false, and nothing changes.
                openFileDialog.ShowDialog();

                if (File.Exists(openFileDialog.FileName))
                {
                    sevPathBox.Text = openFileDialog.FileName;
                    Reg = new Region(openFileDialog.FileName);
                    Reg.readRegionSev();
                    versionLabel.Content = "Version: " + Reg.version.ToString();
                    timestampBox.Text = Reg.timestamp.ToString();
                    // Rebuilding both lists clears their selections, so the point and transport
                    // boxes refresh only when the user picks again.
                    this.Update(4);
                    this.Update(6);
                }
            }  catch (Exception ex1)      {Fail(ex1);}
        }

        //Open CLT
        private void Open_CLT_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "client region file|*.clt";
                openFileDialog.ShowDialog();
                
                if (File.Exists(openFileDialog.FileName))
                {
                    cltPathBox.Text = openFileDialog.FileName;
                    // Same flow as opening a .sev, except a fresh Region is filled from the client
                    // format.
                    Reg = new Region(openFileDialog.FileName);
                    Reg.readRegionClt();
                    versionLabel.Content = "Version: " + Reg.version.ToString();
                    timestampBox.Text = Reg.timestamp.ToString();
                    this.Update(4);
                    this.Update(6);
                }
            } catch (Exception ex1)      {Fail(ex1);}
        }

        //Selectionchanged
        private void Regions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the list raises SelectionChanged with -1; the points of the lost selection
            // are cleared then.
            if(regionsList.SelectedIndex != -1){ this.Update(0); }
            else { pointsList.Items.Clear(); }
        }

        //Points SelectionChanged
        private void Points_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(pointsList.SelectedIndex != -1) { this.Update(1); }
        }

        //Add Region
        private void Region_Add_Click(object sender, RoutedEventArgs e)
        {        
            // Needs an opened region file.
            if (Reg != null)
            {
                // A new region starts with one point at 0.1 on each axis; count only sets the
                // list's starting capacity here.
                RegionStruct temo = new RegionStruct();
                temo.count = 1;
                temo.points = new List<Point>(temo.count);
                temo.points.Add(new Point(0.1f, 0.1f, 0.1f));
                Reg.region.Add(temo);
                this.Update(4);
            }
        }

        //Add Region by master
        private void Region_AddByMaster_Click(object sender, RoutedEventArgs e)
        {

            try
            {

                // Needs both a chosen map and an open file; otherwise the click does nothing.
                if (mapBox.SelectedIndex != -1 && Reg != null)
                {
                    progressRing.IsActive = true;
                    // The main window is disabled and the ring started before MapMaster opens.
                    // This handler does not undo either; MapMaster receives this window.
                    IsEnabled = false;
                    MapMaster map_master = new MapMaster(this, mapBox.SelectedItem.ToString());
                    map_master.Show();
                }

            }
            catch (Exception ex1) { Fail(ex1); }
            
        }

        //add points
        private void Points_Add_Click(object sender, RoutedEventArgs e)
        {
            if (regionsList.SelectedIndex != -1)
            {
                // points is a List, so adding through the indexer changes the stored region even
                // if RegionStruct is a value type. Update(0) then renumbers the points list.
                Reg.region[regionsList.SelectedIndex].points.Add(new Point(0.1f, 0.1f, 0.1f));
                this.Update(0);
            }
        }

        //delete point
        private void Points_Del_Click(object sender, RoutedEventArgs e)
        {
            if (pointsList.SelectedIndex != -1)
            {
                RegionStruct t1 = Reg.region[regionsList.SelectedIndex];
                // t1 may be a copy, but its points list is the same object, so the removal reaches
                // Reg. A region can be left with no points this way.
                t1.points.RemoveAt(pointsList.SelectedIndex);
                this.Update(0);
            }
        }

        //delete Region
        private void Region_Del_Click(object sender, RoutedEventArgs e)
        {
            if (regionsList.SelectedIndex != -1)
            {
                // The last remaining region cannot be deleted here, so this button always leaves
                // at least one region.
                if (regionsList.Items.Count > 1)
                {
                    Reg.region.RemoveAt(regionsList.SelectedIndex);
                    this.Update(4);
                }
            }
        }

        //update Zone structure, triggered when any point textbox loses focus
        private void RegionPointsUpdate(object sender, RoutedEventArgs e)
        {
            if(pointsList.SelectedIndex != -1)
            {            
                // As with deletion, the points list inside t1 is shared with Reg, so assigning
                // into it updates the stored region.
                RegionStruct t1 = Reg.region[regionsList.SelectedIndex];
                // float.Parse uses the current culture, so the decimal separator must match it.
                // Text that is empty or not a number puts the stored point back in the boxes.
                try
                {
                    // The point is replaced whole only after all three values parse, so a bad box
                    // leaves x, y and z unchanged.
                    t1.points[pointsList.SelectedIndex] = new Point(float.Parse(pointXBox.Text), float.Parse(pointYBox.Text), float.Parse(pointZBox.Text));
                }
                catch (FormatException) { Update(1); }
                catch (OverflowException) { Update(1); }
            }
        }

        //Show Map
        private void RegionsShowMap_Click(object sender, RoutedEventArgs e)
        {
            // Needs a selected region.
            if (regionsList.SelectedIndex != -1)
            {
                RegionStruct t1 = Reg.region[regionsList.SelectedIndex];

                // A non-empty point list and a chosen map are both required; otherwise nothing
                // opens.
                if (t1.points.Count > 0)
                {
                    if (mapBox.SelectedIndex != -1)
                    {
                        System.Drawing.Point[] arrays = new System.Drawing.Point[Reg.region[regionsList.SelectedIndex].points.Count];

                        for (int i = 0; i < Reg.region[regionsList.SelectedIndex].points.Count; i++)
                        {
                            // Projects each point onto the x/z plane and drops y. Values round to
                            // the nearest integer, with midpoints going to the even one: x 12.6
                            // and z -3.5 become (13, -4).
                            arrays[i] = new System.Drawing.Point(Convert.ToInt32(Math.Round(Reg.region[regionsList.SelectedIndex].points[i].x)), Convert.ToInt32(Math.Round(Reg.region[regionsList.SelectedIndex].points[i].z)));
                        }
                        // The map window receives the map name, the projected points and their
                        // count.
                        Maps maps_form = new Maps(mapBox.SelectedItem.ToString(), arrays, Reg.region[regionsList.SelectedIndex].points.Count);
                        maps_form.Show();
                    }
                }
            }
        }

        //Add TP Item
        private void TP_Add_Click(object sender, RoutedEventArgs e)
        {
            // Needs an opened region file.
            if (Reg != null)
            {
                // A new transport record starts with zero ids and level, and with 0.1 on each axis
                // of its three points.
                TransStruct temt = new TransStruct();
                temt.idStart = 0;
                temt.idEnd = 0;
                temt.levelRequired = 0;
                temt.startPoint = new Point(0.1f, 0.1f, 0.1f);
                temt.size = new Point(0.1f, 0.1f, 0.1f);
                temt.endPoint = new Point(0.1f, 0.1f, 0.1f);
                Reg.trans.Add(temt);
                Update(6);
            }
        }

        //Del TP Item
        private void TP_Del_Click(object sender, RoutedEventArgs e)
        {
            if(transList.SelectedIndex != -1)
            {
                // Update(6) clears the selection, so the text boxes keep the deleted record's
                // values until another record is selected.
                Reg.trans.RemoveAt(transList.SelectedIndex);
                Update(6);
            }
        }

        //Save to SEV
        private void Save_ToSev_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "pc region file|*.sev";
                // Only an OK result saves; cancelling returns false or null.
                bool? br = saveFileDialog.ShowDialog();
                if (br == true)
                {
                    // The whole Reg is passed to its own writer along with the chosen path.
                    Reg.writeRegionSev(Reg, saveFileDialog.FileName);
                }
            } catch (Exception ex1)            {Fail(ex1);}
        }

        //On selection change in trans list
        private void TPList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(transList.SelectedIndex != -1)
            {
                Update(2);
            }
        }
        
        //Save to clt
        private void Save_ToClt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "client region file|*.clt";
                bool? br = saveFileDialog.ShowDialog();
                if (br == true)
                {
                    // Any exception while writing goes to Fail, which closes this window.
                    Reg.writeRegionClt(Reg, saveFileDialog.FileName);
                }
            } catch (Exception ex1)            {Fail(ex1);}
        }

        //transportInfo update, triggers when any field on main trans screen loses focus
        private void UpdateTrans(object sender, RoutedEventArgs e)
        {
            if(transList.SelectedIndex != -1)
            {
                // The whole record is rebuilt from all twelve boxes whenever any one of them loses
                // focus; a box that holds no number puts the stored record back in the boxes.
                try
                {
                    TransStruct tmpTr = new TransStruct();
                    tmpTr.idStart = int.Parse(idStartBox.Text);
                    tmpTr.idEnd = int.Parse(idEndBox.Text);
                    tmpTr.levelRequired = int.Parse(levelBox.Text);
                    tmpTr.startPoint = new Point(float.Parse(startXBox.Text), float.Parse(startYBox.Text), float.Parse(startZBox.Text));
                    tmpTr.size = new Point(float.Parse(sizeXBox.Text), float.Parse(sizeYBox.Text), float.Parse(sizeZBox.Text));
                    tmpTr.endPoint = new Point(float.Parse(endXBox.Text), float.Parse(endYBox.Text), float.Parse(endZBox.Text));
                    // The record is written only after all twelve parses succeed, so one bad box
                    // leaves the stored record unchanged.
                    Reg.trans[transList.SelectedIndex] = tmpTr;
                }
                catch (FormatException) { Update(2); }
                catch (OverflowException) { Update(2); }
            }
        }

        //Set Zone Xyz
        private void SetZoneCoord(object sender, MouseButtonEventArgs e)
        {
            // Fills only the text boxes; the selected point changes when RegionPointsUpdate later
            // parses them. With no client version chosen, the boxes get zeros.
            Point temp = GetCoordFromClient();
            pointXBox.Text = temp.x.ToString();
            pointYBox.Text = temp.y.ToString();
            pointZBox.Text = temp.z.ToString();
        }

        //Get coordinates from the client process
        public Point GetCoordFromClient()
        {
            if(clientVersionBox.SelectedIndex != -1)
            {
                // Opens the process named in processNameBox each time, so the name can change
                // between reads.
                memory = new VAMemory(processNameBox.Text);
                Int32 ofst_base_address = 0;
                // Follows the pointer chain. Starting from 0, each step reads a 32-bit value at
                // the previous value plus the next chain offset. With chain {0x100, 0x8}, the
                // first read is at 0x100; if it yields 0x5000, the second read is at 0x5008, and
                // that result becomes the base.
                for (Int32 j = 0; j < this.sliOfsetList[clientVersionBox.SelectedIndex].baseChain.Length; j += 1)
                {
                    ofst_base_address = memory.ReadInt32((IntPtr)(ofst_base_address + this.sliOfsetList[clientVersionBox.SelectedIndex].baseChain[j]));
                }
                // The position is three floats read at the final base plus posX, posY and posZ.
                return new Point(
                    memory.ReadFloat((IntPtr)ofst_base_address + this.sliOfsetList[clientVersionBox.SelectedIndex].posX),
                    memory.ReadFloat((IntPtr)ofst_base_address + this.sliOfsetList[clientVersionBox.SelectedIndex].posY),
                    memory.ReadFloat((IntPtr)ofst_base_address + this.sliOfsetList[clientVersionBox.SelectedIndex].posZ)
                    );
            }
            else
            {
                // Without a selected client version the origin is returned and no process is
                // opened.
                return new Point(0.0f, 0.0f, 0.0f);
            }
        }

        //Set From coordinates from client
        private void SetFromCoord(object sender, MouseButtonEventArgs e)
        {
            Point temp = GetCoordFromClient();
            // Fills only the start boxes; the transport record changes when UpdateTrans parses
            // them.
            startXBox.Text = temp.x.ToString();
            startYBox.Text = temp.y.ToString();
            startZBox.Text = temp.z.ToString();
        }

        //Set To coordinates from client
        private void SetToCoord(object sender, MouseButtonEventArgs e)
        {
            Point temp = GetCoordFromClient();
            // Fills only the end boxes, the same way as SetFromCoord.
            endXBox.Text = temp.x.ToString();
            endYBox.Text = temp.y.ToString();
            endZBox.Text = temp.z.ToString();
        }

        //general Errorhandling
        private void Fail(Exception ex1)
        {
            //Message Box for unexpected Errors
            MessageBox.Show(ex1.Message + "\r\n" + ex1.Source + "\r\n" + ex1.StackTrace + "\r\nThe program will quit after this warning.");
            // The message says the program quits; this handler itself only closes this window.
            this.Close();
        }

        /// <summary>
        /// Codes 0, 1, 2, 4 and 6 each refresh one part of the view, and any other value does
        /// nothing. Every code needs Reg to be set. Codes 0 and 1 also need a selected region, code
        /// 1 a selected point, and code 2 a selected transport record.
        /// </summary>
        public void Update(int type)
        {
            //Type0 = update points list
            if (type == 0)
            {
                pointsList.Items.Clear();
                for (int i = 0; i < Reg.region[regionsList.SelectedIndex].points.Count; i += 1)
                {
                    // Items are 1-based display numbers, so item i + 1 stands for list index i,
                    // which matches the SelectedIndex used elsewhere.
                    pointsList.Items.Add(i + 1);
                }
            }

            //Type1 = update points textboxes
            else if (type == 1)
            {
                // Values are written with the current culture, the same culture float.Parse uses
                // when the boxes are read back.
                pointXBox.Text = Reg.region[regionsList.SelectedIndex].points[pointsList.SelectedIndex].x.ToString();
                pointYBox.Text = Reg.region[regionsList.SelectedIndex].points[pointsList.SelectedIndex].y.ToString();
                pointZBox.Text = Reg.region[regionsList.SelectedIndex].points[pointsList.SelectedIndex].z.ToString();
            }

            //Type2 = update trans textboxes
            else if (type == 2)
            {
                idStartBox.Text = Reg.trans[transList.SelectedIndex].idStart.ToString();
                idEndBox.Text = Reg.trans[transList.SelectedIndex].idEnd.ToString();
                levelBox.Text = Reg.trans[transList.SelectedIndex].levelRequired.ToString();
                startXBox.Text = Reg.trans[transList.SelectedIndex].startPoint.x.ToString();
                startYBox.Text = Reg.trans[transList.SelectedIndex].startPoint.y.ToString();
                startZBox.Text = Reg.trans[transList.SelectedIndex].startPoint.z.ToString();
                endXBox.Text = Reg.trans[transList.SelectedIndex].endPoint.x.ToString();
                endYBox.Text = Reg.trans[transList.SelectedIndex].endPoint.y.ToString();
                endZBox.Text = Reg.trans[transList.SelectedIndex].endPoint.z.ToString();
                sizeXBox.Text = Reg.trans[transList.SelectedIndex].size.x.ToString();
                sizeYBox.Text = Reg.trans[transList.SelectedIndex].size.y.ToString();
                sizeZBox.Text = Reg.trans[transList.SelectedIndex].size.z.ToString();
            }

            //Type 4 = update regions list
            else if (type == 4)
            {
                // Clearing raises Regions_SelectionChanged with -1, which also empties the points
                // list.
                regionsList.Items.Clear();
                for (int i = 0; i < Reg.region.Count; i += 1)
                {
                    regionsList.Items.Add(i + 1);
                }
            }

            //Type 6 = update tplist
            else if (type == 6)
            {
                // Clearing drops the transport selection; the transport boxes keep their text
                // until another record is selected.
                transList.Items.Clear();
                for (int i = 0; i < Reg.trans.Count; i += 1)
                {
                    transList.Items.Add(i + 1);
                }
            }
        }


    }
}
