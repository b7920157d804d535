using System.IO;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.Video.Common.Text;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    public class CsvEnumeratorTests
    {
        [Fact]
        public void SplitsLinesAndRestartsOnEachEnumeration()
        {
            var text = "time,lat,\"name, full\"\n1,34.5,\"a \"\"b\"\"\"\n\nlast";
            using (var csv = new CsvEnumerator(new MemoryStream(Encoding.UTF8.GetBytes(text))))
            {
                var rows = csv.ToList();

                // The quotes are kept, and a doubled quote is not unescaped. A comma inside quotes
                // does not split the field.
                Assert.Equal(new[] { "time", "lat", "\"name, full\"" }, rows[0]);
                Assert.Equal(new[] { "1", "34.5", "\"a \"\"b\"\"\"" }, rows[1]);
                Assert.Equal(new[] { "" }, rows[2]);
                Assert.Equal(new[] { "last" }, rows[3]);
                // A second enumeration restarts at the start of the stream.
                Assert.Equal(rows, csv.ToList());
            }
        }
    }
}
