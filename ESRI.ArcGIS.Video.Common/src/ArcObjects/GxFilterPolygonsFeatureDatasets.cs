/*
 * Limits a catalog browse dialog to feature datasets and polygon feature classes. CanDisplayObject
 * decides which items are listed. It also lets folders and databases through so the user can
 * navigate into them. CanChooseObject decides which listed items may be picked, and folders and
 * databases are shown but never choosable. Both methods check the item's dataset type and, for
 * feature classes, the shape type read from the dataset's full name.
 */
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Video.Common.ArcObjects
{
    /// <summary>
    /// Filters results based on geodatabase feature classes and feature datasets of polygon geometry type 
    /// That can be used for selectors by using SelectorGxOpenDialogClass code
    /// </summary>
    public class GxFilterPolygonsFeatureDatasets : IGxObjectFilter
    {
        #region IGxObjectFilter Members
        bool IGxObjectFilter.CanChooseObject(IGxObject gxObject, ref esriDoubleClickResult result)
        {
            // The as-cast gives null for items that are not datasets, such as folders, so they
            // skip both branches and reach the final false.
            IGxDataset gxDataset = gxObject as IGxDataset;
            if (gxDataset != null && gxDataset.Type == esriDatasetType.esriDTFeatureDataset)
            {
                IFeatureDatasetName2 fdName = gxDataset.Dataset.FullName as IFeatureDatasetName2;
                if (fdName != null)
                {
                    return true;
                }
            }

            if (gxDataset != null && gxDataset.Type == esriDatasetType.esriDTFeatureClass)
            {
                // Only polygon feature classes pass the shape check; a feature class whose full
                // name is not an IFeatureClassName is accepted without any shape check.
                IFeatureClassName fcName = gxDataset.Dataset.FullName as IFeatureClassName;
                if (fcName != null)
                {
                    if (fcName.ShapeType == esriGeometryType.esriGeometryPolygon) { return true; }
                    return false;
                }
                else return true;
            }
            return false;
        }

        bool IGxObjectFilter.CanDisplayObject(IGxObject gxObject)
        {
            if (gxObject is IGxFolder) { return true; }
            // Databases are listed so that the datasets inside them can be browsed.
            if (gxObject is IGxDatabase || gxObject is IGxDatabase2) { return true; }

            if (gxObject is IGxDataset)
            {
                IGxDataset gxDataset = gxObject as IGxDataset;
                if (gxDataset != null)
                {
                    if (gxDataset.Type == esriDatasetType.esriDTFeatureDataset) { return true; }

                    // Here a feature class whose full name is not an IFeatureClassName falls
                    // through to the final false and is hidden, although CanChooseObject would
                    // accept it.
                    if (gxDataset.Type == esriDatasetType.esriDTFeatureClass)
                    {
                        IFeatureClassName fcName = gxDataset.Dataset.FullName as IFeatureClassName;
                        if (fcName != null)
                        {
                            if (fcName.ShapeType == esriGeometryType.esriGeometryPolygon) { return true; }
                            return false;
                        }
                    }
                    else { return false; }
                }
            }
            return false;
        }

        /// <summary>
        /// Saving is allowed for every location and name, including an empty name.
        /// </summary>
        bool IGxObjectFilter.CanSaveObject(IGxObject Location, string newObjectName, ref bool objectAlreadyExists)
        {
            return true;
        }

        string IGxObjectFilter.Description
        {
            get { return ("Feature Datasets and Polygon Feature Classes"); }
        }

        string IGxObjectFilter.Name
        {
            get { return ("GxFilterFeatureDatasetsAndPolygonFeatureClasses"); }
        }
        #endregion
    }
}
