/*
 * Checks that a set of regions and teleports survives being written and read back in both the .sev
 * and the .clt format. It also checks that .clt numbers keep a dot when the current culture's
 * decimal separator is a comma. Sample builds two regions, of two and three points, and two
 * teleports. AssertSame then compares every field of the expected and actual sets.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Xunit;

namespace RegionEditor.Tests
{
    public class RegionTests
    {
        static Region Sample()
        {
            // No read method is called on this instance, so the path is only a placeholder.
            Region reg = new Region("unused");
            reg.version = 7;
            reg.timestamp = 1234567;
            reg.region.Add(NewRegion(new Point(1.5f, 0, -2.25f), new Point(100.125f, 3, 40)));
            reg.region.Add(NewRegion(new Point(-7, 0.5f, 8), new Point(9, 10, 11.75f), new Point(12, 13, 14)));
            reg.trans.Add(NewTrans(11, 22, 33, 1.5f));
            reg.trans.Add(NewTrans(44, 55, 66, -20.25f));
            return reg;
        }

        static RegionStruct NewRegion(params Point[] points)
        {
            RegionStruct r = new RegionStruct();
            r.count = points.Length;
            r.points = new List<Point>(points);
            return r;
        }

        static TransStruct NewTrans(int idStart, int idEnd, int level, float v)
        {
            TransStruct t = new TransStruct();
            t.idStart = idStart;
            t.idEnd = idEnd;
            t.levelRequired = level;
            // With v = 1.5 this gives start (1.5, 2.5, 3.5), size (4.5, 5.5, 6.5) and end (7.5,
            // 8.5, 9.5). All nine floats differ, so two swapped fields would fail the comparison.
            t.startPoint = new Point(v, v + 1, v + 2);
            t.size = new Point(v + 3, v + 4, v + 5);
            t.endPoint = new Point(v + 6, v + 7, v + 8);
            return t;
        }

        static void AssertSame(Region expected, Region actual)
        {
            Assert.Equal(expected.version, actual.version);
            Assert.Equal(expected.timestamp, actual.timestamp);
            Assert.Equal(expected.region.Count, actual.region.Count);
            for (int i = 0; i < expected.region.Count; i++)
            {
                Assert.Equal(expected.region[i].count, actual.region[i].count);
                // The lists are compared element by element, and Point is a struct, so its x, y
                // and z are compared by value.
                Assert.Equal(expected.region[i].points, actual.region[i].points);
            }
            // Teleports are compared as whole lists, each TransStruct field by field.
            Assert.Equal(expected.trans, actual.trans);
        }

        static Region SaveAndOpenClt(Region reg)
        {
            // The temporary file is deleted in finally, even when writing or reading throws.
            string path = Path.GetTempFileName();
            try
            {
                reg.writeRegionClt(reg, path);
                Region read = new Region(path);
                read.readRegionClt();
                return read;
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void SaveSevThenOpenSev()
        {
            Region reg = Sample();
            string path = Path.GetTempFileName();
            try
            {
                // For Sample the expected length is 16 + 32 + 44 + 104 = 196 bytes.
                reg.writeRegionSev(reg, path);
                // 16 header bytes; a region is tag, count and 12 bytes a point; a teleport is tag and 48 bytes
                Assert.Equal(16 + (8 + 2 * 12) + (8 + 3 * 12) + 2 * 52, new FileInfo(path).Length);
                Region read = new Region(path);
                read.readRegionSev();
                Assert.Equal(2, read.RegionsCount);
                Assert.Equal(2, read.TransCount);
                AssertSame(reg, read);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void SaveCltThenOpenClt()
        {
            Region reg = Sample();
            AssertSame(reg, SaveAndOpenClt(reg));
        }

        [Fact]
        public void CltUsesDotUnderCommaCulture()
        {
            CultureInfo before = CultureInfo.CurrentCulture;
            // Cloning the invariant culture and changing only the separator means that formatting
            // with the current culture would write "1,5" rather than "1.5".
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            CultureInfo.CurrentCulture = comma;
            try
            {
                Region reg = Sample();
                string path = Path.GetTempFileName();
                reg.writeRegionClt(reg, path);
                string text = File.ReadAllText(path);
                File.Delete(path);
                // This is the first point of the first region, (1.5, 0, -2.25), in F6 format.
                Assert.Contains("1.500000 0.000000 -2.250000", text);
                // No comma may appear anywhere, including as a separator between values.
                Assert.DoesNotContain(",", text);
                AssertSame(reg, SaveAndOpenClt(reg));
            }
            finally { CultureInfo.CurrentCulture = before; }
        }
    }
}
