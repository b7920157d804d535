using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Video.Integration.Model
{
    /// <summary>
    /// A feature class or feature dataset loaded as a video search index, with the catalog path
    /// it was chosen from.
    /// </summary>
    public class EsriDatasetWrapper
    {
        public EsriDatasetWrapper(IDataset dataset, string fullPath)
        {
            Dataset = dataset;
            FullPath = fullPath;
        }

        public IDataset Dataset { get; private set; }

        public string FullPath { get; private set; }

        public string Name
        {
            get { return Dataset.Name; }
        }
    }
}
