using System;
using System.IO;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    public class GeoprocessingExtensionsTests
    {
        [Fact]
        public void Wgs1984IsMadeFromTheDefinitionInTheResources()
        {
            Assert.Equal("GCS_WGS_1984", SpatialReferenceExtensions.CreateSpatialReferenceWgs1984().Name);
        }

        [Fact]
        public void ReferencesFromACodeGetTheDefaultToleranceAndTheDomainOfTheirHorizon()
        {
            // A code gives a geographic coordinate system object, with the defaults applied that
            // are checked below.
            var reference = (GeographicCoordinateSystemClass)SpatialReferenceExtensions.CreateSpatialReference(4326);

            Assert.Equal(4326, reference.FactoryCode);
            Assert.True(reference.HasDefaultXYTolerance);
            Assert.True(reference.HasDomainFromHorizon);
        }

        [Fact]
        public void ReferencesFromAPrjFileReadItsDefinition()
        {
            string path = Path.GetTempFileName();
            try
            {
                // A minimal definition is enough, because only the name is read back.
                File.WriteAllText(path, "GEOGCS[\"GCS_North_American_1983\",DATUM[\"D_North_American_1983\"]]");
                Assert.Equal("GCS_North_American_1983", SpatialReferenceExtensions.CreateSpatialReferenceFromPrj(new FileInfo(path)).Name);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void SpatialReferenceCreationRejectsMissingInput()
        {
            Assert.Throws<ArgumentNullException>(() => SpatialReferenceExtensions.CreateSpatialReferenceFromPrj((string)null));
            // A null FileInfo gives NullReferenceException, while a null path string gives
            // ArgumentNullException.
            Assert.Throws<NullReferenceException>(() => SpatialReferenceExtensions.CreateSpatialReferenceFromPrj((FileInfo)null));
            Assert.Throws<FileNotFoundException>(() => SpatialReferenceExtensions.CreateSpatialReferenceFromPrj(new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prj"))));
            Assert.Throws<ArgumentException>(() => SpatialReferenceExtensions.CreateSpatialReferenceFromWkid(""));
        }

        [Fact]
        public void SpatialReferencesAreEqualOnlyWhenBothArePresent()
        {
            ISpatialReference reference = SpatialReferenceExtensions.CreateSpatialReference(4326);

            Assert.True(SpatialReferenceExtensions.Equals(reference, reference));
            Assert.True(SpatialReferenceExtensions.Equals(reference, SpatialReferenceExtensions.CreateSpatialReference(4326)));
            // Unlike object.Equals, a null on either side gives false, even when both are null.
            Assert.False(SpatialReferenceExtensions.Equals(reference, null));
            Assert.False(SpatialReferenceExtensions.Equals(null, null));
        }

        // On this platform '/' and '\0' may not stand in a file name, and only '\0' may not stand in a path.
        [Theory]
        [InlineData("clip 1.ts", true, true)]
        [InlineData("clips/clip 1.ts", false, true)]
        [InlineData("clip\0.ts", false, false)]
        public void NamesAreCheckedAgainstTheirOwnCharacterSet(string name, bool validFileName, bool validPathName)
        {
            Assert.Equal(validFileName, name.IsValidFileName());
            Assert.Equal(validPathName, name.IsValidPathName());
        }

        [Theory]
        [InlineData("clips//clip.csv", "clips_clip.csv")]
        [InlineData("run/1\0/x.csv", "run_1_x.csv")]
        [InlineData("clip.csv", "clip.csv")]
        public void MakeValidFileNameReplacesEachRunOfInvalidCharacters(string name, string expected)
        {
            Assert.Equal(expected, name.MakeValidFileName("_"));
            // The result must itself pass IsValidFileName.
            Assert.True(name.MakeValidFileName("_").IsValidFileName());
        }

        [Fact]
        public void NamesAreCleanedAndCut()
        {
            // Without an argument the replacement is "_", and the two '\0' become one.
            Assert.Equal("a_b", "a\0\0b".MakeValidPathName());
            Assert.Equal("abc", "a/b\0c".RemoveInvalidFileNameChars());
            Assert.Equal("abcd", "abcdef".Truncate(4));
            // Text shorter than the limit comes back unchanged.
            Assert.Equal("abc", "abc".Truncate(4));
            Assert.Equal("ac", "a b c".RemoveChars(new[] { ' ', 'b' }));
        }

        /// <summary>
        /// Every name helper must refuse null with ArgumentNullException and empty text with
        /// ArgumentException, as exact types.
        /// </summary>
        public static TheoryData<Func<string, object>> NameChecks = new TheoryData<Func<string, object>>
        {
            s => s.IsValidFileName(), s => s.IsValidPathName(), s => s.MakeValidFileName(), s => s.MakeValidPathName(),
            s => s.RemoveInvalidFileNameChars(), s => s.Truncate(3)
        };

        [Theory]
        [MemberData(nameof(NameChecks))]
        public void NameChecksRejectNullAndEmptyText(Func<string, object> check)
        {
            Assert.Throws<ArgumentNullException>(() => check(null));
            Assert.Throws<ArgumentException>(() => check(""));
        }

        [Fact]
        public void DirectoriesAndFilesAreFoundBelowAParent()
        {
            var parent = new DirectoryInfo(Path.GetTempPath());

            // With no names, the same instance comes back.
            Assert.Same(parent, parent.GetDirectory());
            // The names are joined in order as nested folders below the parent.
            Assert.Equal(Path.Combine(parent.FullName, "a", "b"), parent.GetDirectory("a", "b").FullName);
            Assert.Equal(Path.Combine(parent.FullName, "f.csv"), parent.GetFile("f.csv").FullName);
            // A null parent gives NullReferenceException in GetDirectory but ArgumentNullException
            // in GetFile.
            Assert.Throws<NullReferenceException>(() => ((DirectoryInfo)null).GetDirectory("a"));
            Assert.Throws<ArgumentNullException>(() => ((DirectoryInfo)null).GetFile("f.csv"));
            // An empty file name gives ArgumentNullException, not ArgumentException.
            Assert.Throws<ArgumentNullException>(() => parent.GetFile(""));
        }
    }
}
