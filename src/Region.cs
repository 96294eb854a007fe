/*
 * Loads and saves a list of polygonal regions and a list of transitions, each holding 3D points,
 * in two formats: a binary one (readRegionSev/writeRegionSev) and a UTF-16 text one
 * (readRegionClt/writeRegionClt). The constructor fixes the path the readers open. The writers
 * take any Region and output path, so a file read in one format can be written in the other by
 * passing the loaded instance. The readers fill the public version, timestamp and lists, and the
 * writers take their counts from the lists. The transReplace helpers swap ValueStrings tokens in
 * numeric text on the way into and out of the text format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RegionEditor
{
    public class Region
    {
        string filePath;

        public int version;
        public int timestamp;
        /// <summary>
        /// Header counts as read by readRegionSev. The writers ignore these and use region.Count
        /// and trans.Count instead, so after edits these fields can differ from the lists.
        /// </summary>
        public int RegionsCount;
        public int TransCount;
        public List<RegionStruct> region;
        public List<TransStruct> trans;

        /// <summary>
        /// Scratch holders shared by both readers. Each entry gets a fresh instance before it is
        /// added to its list.
        /// </summary>
        RegionStruct reg;
        TransStruct tran;

        public Region(string filepath)
        {
            this.filePath = filepath;
            this.region = new List<RegionStruct>();
            this.trans = new List<TransStruct>();
        }

        /// <summary>
        /// Binary layout, little-endian as BinaryReader reads it: a 16-byte header of four int32
        /// (version, region count, transition count, timestamp), then entries each led by an int32
        /// type tag. A region with 2 points takes 4 + 4 + 2*12 = 32 bytes, and a transition takes 4
        /// + 12 + 36 = 52 bytes. Entries are appended to the existing lists, so a second call on
        /// one instance adds to them.
        /// </summary>
        public void readRegionSev()
        {
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);

            //read region file heder
            this.version = br.ReadInt32();
            this.RegionsCount = br.ReadInt32();
            this.TransCount = br.ReadInt32();
            this.timestamp = br.ReadInt32();

            // Regions and transitions may come in any order because only their total bounds the
            // loop. Any tag other than 0 is read as a transition.
            for (int i = 0; i < RegionsCount + TransCount; i += 1)
            {
                int type = br.ReadInt32();
                if (type == 0)
                {
                    reg = new RegionStruct();
                    reg.count = br.ReadInt32();
                    // Sets capacity only; the list starts empty and the loop below fills it.
                    reg.points = new List<Point>(reg.count);
                    for (int j = 0; j < reg.count; j += 1)
                    {
                        // C# evaluates arguments left to right, so the three floats map to x, y, z
                        // in file order.
                        reg.points.Add(new Point(br.ReadSingle(), br.ReadSingle(), br.ReadSingle())); // Read points
                    }
                    this.region.Add(reg);
                }
                else
                {
                    tran = new TransStruct();

                    // idEnd precedes idStart on disk, and writeRegionSev writes them in the same
                    // order.
                    tran.idEnd = br.ReadInt32();
                    tran.idStart = br.ReadInt32();
                    tran.levelRequired = br.ReadInt32();

                    tran.startPoint = new Point(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());

                    // size is stored between the two points as three floats, the same shape as a
                    // point.
                    tran.size = new Point(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());

                    tran.endPoint = new Point(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());

                    this.trans.Add(tran);
                }
            }

            br.Close();
            fs.Close();
        }

        /// <summary>
        /// Writes Reg, not this instance, to path and overwrites any existing file. All regions are
        /// written before all transitions, so a file with interleaved entries comes back grouped,
        /// which readRegionSev still loads the same way.
        /// </summary>
        public void writeRegionSev(Region Reg,string path)
        {
            BinaryWriter bw = new BinaryWriter(new FileStream(path, FileMode.Create, FileAccess.Write));

            // Write file headers
            bw.Write(Reg.version);
            // Counts come from the lists, so the header matches the entries that follow.
            bw.Write(Reg.region.Count);
            bw.Write(Reg.trans.Count);
            bw.Write(Reg.timestamp);

            // write regions
            for (int i = 0; i < Reg.region.Count; i++)
            {
                bw.Write(0); // region type 0

                bw.Write(Reg.region[i].points.Count); // write points count
                for (int j = 0; j < Reg.region[i].points.Count; j++)
                {
                    bw.Write(Reg.region[i].points[j].x);
                    bw.Write(Reg.region[i].points[j].y);
                    bw.Write(Reg.region[i].points[j].z);
                }
            }

            // write transitions
            for (int i = 0; i < Reg.trans.Count; i++)
            {
                bw.Write(1); // transition type 1

                bw.Write(Reg.trans[i].idEnd);
                bw.Write(Reg.trans[i].idStart);
                bw.Write(Reg.trans[i].levelRequired);

                bw.Write(Reg.trans[i].startPoint.x);
                bw.Write(Reg.trans[i].startPoint.y);
                bw.Write(Reg.trans[i].startPoint.z);

                bw.Write(Reg.trans[i].size.x);
                bw.Write(Reg.trans[i].size.y);
                bw.Write(Reg.trans[i].size.z);

                bw.Write(Reg.trans[i].endPoint.x);
                bw.Write(Reg.trans[i].endPoint.y);
                bw.Write(Reg.trans[i].endPoint.z);
            }

            // Closing the writer also closes the FileStream created inline above.
            bw.Close();
        }

        /// <summary>
        /// Text layout: the first line is skipped, then blocks are found by scanning each line for
        /// the marker strings that Returns.module makes from "0", "1" and "2". Block 0 takes the
        /// version from the second space-separated token and the timestamp from the next line.
        /// Block 1 skips one line, takes the point count from the second token of the next line,
        /// then reads that many "x y z" lines. Block 2 reads an "idEnd idStart levelRequired" line
        /// and then three point lines. Lines that match no marker are passed over.
        /// </summary>
        public void readRegionClt() //read regions file region[Idx].RgConfig
        {
            StreamReader reader = new StreamReader(new FileStream(this.filePath, FileMode.Open, FileAccess.Read), Encoding.Unicode);
            reader.ReadLine();

            do
            {
                String ln = reader.ReadLine();

                if (ln.IndexOf(Returns.module(0.ToString())) != -1)
                {
                    string[] data = ln.Split(new char[] { ' ' });
                    this.version = int.Parse(data[1]);
                    // The timestamp must sit alone on the line directly after the version line.
                    this.timestamp = int.Parse(reader.ReadLine());
                }
                else if (ln.IndexOf(Returns.module(1.ToString())) != -1)
                {
                    reader.ReadLine();
                    string linePointCount = reader.ReadLine();
                    string[] pCount = linePointCount.Split(new char[] { ' ' });
                    reg = new RegionStruct();
                    reg.count = int.Parse(pCount[1]);
                    this.reg.points = new List<Point>(this.reg.count);
                    for (int i = 0; i < reg.count; i += 1)
                    {
                        string linePoint = reader.ReadLine();
                        string[] pData = linePoint.Split(new char[] { ' ' });
                        // Tokens are rewritten by transReplace before float.Parse, which parses
                        // using the current culture.
                        pData = transReplace(pData, pData.Length);
                        reg.points.Add(new Point(float.Parse(pData[0]), float.Parse(pData[1]), float.Parse(pData[2])));
                    }
                    this.region.Add(reg);
                }
                else if (ln.IndexOf(Returns.module(2.ToString())) != -1)
                {
                    string lineIdEnd = reader.ReadLine();
                    string[] idds = lineIdEnd.Split(new char[] { ' ' });
                    tran = new TransStruct();
                    tran.idEnd = int.Parse(idds[0]);
                    tran.idStart = int.Parse(idds[1]);
                    tran.levelRequired = int.Parse(idds[2]);

                    string lineStartPoint = reader.ReadLine();
                    string[] sp = lineStartPoint.Split(new char[] { ' ' });
                    sp = transReplace(sp, sp.Length);
                    tran.startPoint = new Point(float.Parse(sp[0]), float.Parse(sp[1]), float.Parse(sp[2]));

                    string lineSize = reader.ReadLine();
                    string[] sz = lineSize.Split(new char[] { ' ' });
                    sz = transReplace(sz, sz.Length);
                    tran.size = new Point(float.Parse(sz[0]), float.Parse(sz[1]), float.Parse(sz[2]));

                    string lineEndPoint = reader.ReadLine();
                    string[] ep = lineEndPoint.Split(new char[] { ' ' });
                    ep = transReplace(ep, ep.Length);
                    tran.endPoint = new Point(float.Parse(ep[0]), float.Parse(ep[1]), float.Parse(ep[2]));
                    this.trans.Add(tran);
                }
            }while(!reader.EndOfStream);

            reader.Close();
        }

        /// <summary>
        /// Produces the layout readRegionClt expects. The first line "version 2" is the one that
        /// reader skips, and each region's "#linePoints" line is the line it skips before
        /// "#point_count N". Output is UTF-16 through Encoding.Unicode and overwrites path.
        /// </summary>
        public void writeRegionClt(Region Reg,string path)
        {
            StreamWriter stream = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write), Encoding.Unicode);

            stream.WriteLine("version 2"); // write header
            stream.WriteLine("#version " + Reg.version);
            stream.WriteLine(Reg.timestamp);

            // write regions
            for (int i = 0; i < Reg.region.Count; i++)
            {
                stream.WriteLine("#region");
                stream.WriteLine("#linePoints");

                stream.WriteLine("#point_count " + Reg.region[i].points.Count); // write points count

                // Each point becomes one "x y z" line formatted with ValueStrings.NumberFormat.
                // transReplaceBack runs over the whole joined line, and the reader splits it on
                // single spaces.
                for (int j = 0; j < Reg.region[i].points.Count; j++)
                {
                    // write points
                    stream.WriteLine(transReplaceBack(Reg.region[i].points[j].x.ToString(ValueStrings.NumberFormat) + " " + Reg.region[i].points[j].y.ToString(ValueStrings.NumberFormat) + " " + Reg.region[i].points[j].z.ToString(ValueStrings.NumberFormat)));
                }
            }

            // write transitions
            for (int i = 0; i < Reg.trans.Count; i++)
            {
                stream.WriteLine("#transition"); // write transition module

                // Keeps the order idEnd, idStart, levelRequired, because readRegionClt parses
                // these by index.
                stream.WriteLine(Reg.trans[i].idEnd + " " + Reg.trans[i].idStart + " " + Reg.trans[i].levelRequired);

                // Here transReplaceBack runs on each component separately before the components
                // are joined.
                stream.WriteLine(transReplaceBack(Reg.trans[i].startPoint.x.ToString(ValueStrings.NumberFormat)) + " " + transReplaceBack(Reg.trans[i].startPoint.y.ToString(ValueStrings.NumberFormat)) + " " + transReplaceBack(Reg.trans[i].startPoint.z.ToString(ValueStrings.NumberFormat)));

                stream.WriteLine(transReplaceBack(Reg.trans[i].size.x.ToString(ValueStrings.NumberFormat)) + " " + transReplaceBack(Reg.trans[i].size.y.ToString(ValueStrings.NumberFormat)) + " " + transReplaceBack(Reg.trans[i].size.z.ToString(ValueStrings.NumberFormat)));

                stream.WriteLine(transReplaceBack(Reg.trans[i].endPoint.x.ToString(ValueStrings.NumberFormat)) + " " + transReplaceBack(Reg.trans[i].endPoint.y.ToString(ValueStrings.NumberFormat)) + " " + transReplaceBack(Reg.trans[i].endPoint.z.ToString(ValueStrings.NumberFormat)));
            }

            stream.Close();
        }

        /// <summary>
        /// Rewrites the first l entries in place and returns the same array, so callers pass
        /// arr.Length. An l larger than the array throws IndexOutOfRangeException.
        /// </summary>
        public string[] transReplace(string[] arr, int l)
        {
            for (int i = 0; i < l; i += 1)
            {
                arr[i] = arr[i].Replace(ValueStrings.ValueStr, ValueStrings.ValueNum);
            }
            return arr;
        }

        /// <summary>
        /// Same in-place contract over the first l entries as transReplace, with the replacement
        /// direction reversed.
        /// </summary>
        public string[] transReplaceBack(string[] arr, int l)
        {
            for (int i = 0; i < l; i += 1)
            {
                arr[i] = arr[i].Replace(ValueStrings.ValueNum, ValueStrings.ValueStr);
            }
            return arr;
        }

        /// <summary>
        /// Replaces every occurrence of ValueStrings.ValueStr with ValueStrings.ValueNum.
        /// string.Replace returns a new string and leaves the input unchanged.
        /// </summary>
        public string transReplace(string input)
        {
            return input.Replace(ValueStrings.ValueStr, ValueStrings.ValueNum);
        }

        /// <summary>
        /// The inverse swap, applied by writeRegionClt to formatted numbers so that readRegionClt's
        /// transReplace can restore them.
        /// </summary>
        public string transReplaceBack(string input)
        {
            return input.Replace(ValueStrings.ValueNum, ValueStrings.ValueStr);
        }
    }
}
