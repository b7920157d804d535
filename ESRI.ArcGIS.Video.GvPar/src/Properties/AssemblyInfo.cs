using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ESRI.ArcGIS.Video.Tests")]
